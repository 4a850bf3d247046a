/*
 * Exposes whether this object's Renderer is currently visible to any camera.
 */
using UnityEngine;

public class RotatorioVisible : MonoBehaviour
{
    public bool IsVisible;


    private void OnBecameVisible()
    {
        IsVisible = true;
    }

    private void OnBecameInvisible()
    {
        IsVisible = false;
    }
}
