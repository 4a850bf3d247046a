using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This will set the navigation of the given selectable. Can set the target so that we control the navigation,
/// and also can set an alternate. This is useful in certain things since if the target button isn't found, unity stops doing controller navigation.
///
/// A good example of needing this is the traditional initial setup that allows you to use the menu without loading data.
/// If we designate the 'New Game' button into the Save and Load menu, navigation wont work properly, but with this we can.
/// </summary>
public class DirectionButtonNavigation : MonoBehaviour
{
  [Serializable]
  private enum UIDirection
  {
    Left,
    Right,
    Down,
    Up,
  }
  #pragma warning disable CS0649
  [SerializeField] private UIDirection _direction;
  [SerializeField] private Button _currentButton;
  [SerializeField] private Button _targetButton;
  [SerializeField] private Button _secondaryTarget;
  #pragma warning restore CS0649

  // Start is called before the first frame update
  void Start()
  {
    var targetButton = _targetButton;
    // activeInHierarchy is also false when any parent is inactive, so a button hidden through a
    // disabled parent switches to the secondary target too.
    if (!_targetButton.gameObject.activeInHierarchy)
    {
      targetButton = _secondaryTarget;
    }

    //assign the selection
    var formerNavigation = _currentButton.navigation;
    // Only the chosen direction is changed; the other three keep their existing targets.
    switch (_direction)
    {
      case UIDirection.Left:
        formerNavigation.selectOnLeft = targetButton;
        break;
      case UIDirection.Right:
        formerNavigation.selectOnRight = targetButton;
        break;
      case UIDirection.Down:
        formerNavigation.selectOnDown = targetButton;
        break;
      case UIDirection.Up:
        formerNavigation.selectOnUp = targetButton;
        break;
    }
    // Navigation is a struct, so edits to the copy only apply once assigned back.
    _currentButton.navigation = formerNavigation;
  }
}
