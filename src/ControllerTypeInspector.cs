/*
 * A component that stores one Rewired ControllerType value set in the inspector, with no behaviour
 * of its own.
 */
using Rewired;
using UnityEngine;

public class ControllerTypeInspector : MonoBehaviour
{
    public ControllerType controllerType;
}
