/*
 * Moves a vertical list of menu buttons apart around whichever one holds the EventSystem
 * selection. Update checks the selection every frame and lays the buttons out again when it
 * changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuButtonsArrangement : MonoBehaviour
{
	public Transform[] buttons;
	public EventSystem eventSystem;
	[SerializeField] private float _offset;

	private GameObject _currentSelectedObject;

	private void Start()
	{
		_currentSelectedObject = eventSystem.currentSelectedGameObject;
		if(_currentSelectedObject != null)
		{
			ButtonSelected(_currentSelectedObject.transform.parent);
		}
	}

	private void Update()
	{
		if(eventSystem.currentSelectedGameObject != _currentSelectedObject)
		{
			_currentSelectedObject = eventSystem.currentSelectedGameObject;
			if (_currentSelectedObject != null)
			{
				ButtonSelected(_currentSelectedObject.transform.parent);
			}
		}
    }

	/// <summary>
	/// Receives the parent of the selected object. Each button's base y is 2.3 - 2.3 * (i +
	/// _offset). Buttons before the selected one rise by 1 and buttons after it drop by 1. Example
	/// with _offset 0 and button 1 selected: 3.3, 0, -3.3. If no button matches, all of them rise.
	/// </summary>
	public void ButtonSelected(Transform selected)
	{
		int selectedIndex = buttons.Length;
		for (int i = 0; i < buttons.Length; i++)
		{
			Vector3 tempPosition = buttons[i].localPosition;
			if (buttons[i] == selected)
			{
				tempPosition.y = 2.3f - (2.3f * (i + _offset));
				buttons[i].localPosition = tempPosition;
				selectedIndex = i;
			}
			else if(selectedIndex > i)
			{
				tempPosition.y = 2.3f - (2.3f * (i + _offset)) + 1;
				buttons[i].localPosition = tempPosition;
            }
			else
			{
				tempPosition.y = 2.3f - (2.3f * (i + _offset)) - 1;
				buttons[i].localPosition = tempPosition;
			}
		}
	}
}
