using System.Linq;
using ButtonsCodesConst;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the controls screen: it shows what a player has bound to an action.
/// </summary>
public class RebindKey : MonoBehaviour
{
    [SerializeField] private int _actionId;
    [SerializeField] private Pole _axisContribution = Pole.Positive;
    [SerializeField] private Image _icon;
    [SerializeField] private TMP_Text _label;
    [SerializeField] private ControllerSprites _controllerSprites;
    [SerializeField] private KeyboardSprites _keyboardSprites;

    /// <summary>
    /// Takes the player's first binding of the action, in this row's direction, in an enabled map of
    /// that controller type. Keyboard keys and gamepad elements are shown as icons, and an element
    /// with no icon by its name. An unbound action shows nothing.
    /// </summary>
    public void ChangeInputVisuals(int player, ControllerType type)
    {
        ActionElementMap binding = ReInput.players.GetPlayer(player).controllers.maps
            .ElementMapsWithAction(type, _actionId, true)
            .FirstOrDefault(map => map.axisContribution == _axisContribution);

        Sprite sprite = null;
        if (binding != null && type == ControllerType.Keyboard)
        {
            sprite = _keyboardSprites.GetSpriteWithCode(binding.keyboardKeyCode);
        }
        else if (binding != null && type == ControllerType.Joystick)
        {
            sprite = _controllerSprites.GetSpriteWithID(binding.elementIdentifierId, binding.axisRange);
        }

        _icon.sprite = sprite;
        _icon.enabled = sprite != null;
        _label.text = binding != null && sprite == null ? binding.elementIdentifierName : string.Empty;
    }
}
