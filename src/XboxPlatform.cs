using UnityEngine;

/// <summary>
/// Marks the Xbox-only object of the action screen. ActionScreenSkip fetches it and does not use it.
/// </summary>
public class XboxPlatform : MonoBehaviour
{
}
