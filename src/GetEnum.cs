/*
 * Holds one inspector-assigned UIStateMachineEvents value that other scripts can read.
 */
using UnityEngine;

public class GetEnum : MonoBehaviour
{
    [field: SerializeField] public UIStateMachineEvents State { get; private set; }
}
