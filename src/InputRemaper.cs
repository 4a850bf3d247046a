/*
 * Holds serialized fields for a controller type, an action ID, a sprite and an image, and declares
 * no behaviour.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InputRemaper : MonoBehaviour
{
    [SerializeField] private ControllerType _controllerType;
    [SerializeField] private int _actionID;
    [SerializeField] private Sprite _sprite;
    [SerializeField] private Image _image;
}
