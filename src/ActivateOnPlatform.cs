/*
 * On Awake, deactivates its own GameObject unless the serialized platform mask includes the
 * current platform.
 */
using UnityEngine;

public class ActivateOnPlatform : MonoBehaviour
{
    [SerializeField] public Platform platforms;

    private void Awake()
    {
        SetAcitveBasedOnPlatform();
    }

    private void SetAcitveBasedOnPlatform()
    {
        gameObject.SetActive(PlatformManager.HasCurrentPlatform(platforms));
    }
}
