using UnityEngine;

/// <summary>
/// Scene component referenced by InitialLogosUIController, which does not use it.
/// </summary>
public class IconChanger : MonoBehaviour
{
}
