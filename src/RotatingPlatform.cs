/*
 * Exposes a radius and platform array; Update also runs in edit mode.
 */
using Shapes;
using UnityEngine;

[ExecuteInEditMode]
public class RotatingPlatform : MonoBehaviour
{
    public float radius;

    public GameObject[] platforms;

    private GameObject toDestroy;

    void Update()
    {
    }
}
