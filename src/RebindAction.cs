using UnityEngine;

/// <summary>
/// A rebinding button; UpdateBindingUIEvent passes it along with the binding texts.
/// </summary>
public class RebindAction : MonoBehaviour
{
}
