/*
 * Makes a mouse hover select this object in the current EventSystem, so mouse and controller share
 * one selection. It acts only when Rewired reports the mouse as the last active controller and the
 * EventSystem's object is in this object's scene.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSelectedOnMouseDown : MonoBehaviour, IPointerEnterHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (ReInput.controllers.GetLastActiveControllerType() != ControllerType.Mouse)
            return;

        if (!_sceneMatches())
            return;
        
        EventSystem.current.SetSelectedGameObject(this.gameObject);
    }
    
    private bool _sceneMatches() {
        if (EventSystem.current == null) 
            return false;
        if (EventSystem.current.gameObject == null) 
            return false;
        if (this.gameObject.scene != EventSystem.current.gameObject.scene) 
            return false;
        return true;
    }
}
