/*
 * Plays the action screen's disappear animation the first time any controller button is pressed
 * after EndAnimation has been called, and UnloadScene then asks the GameManager to move the UI
 * state machine to the main menu.
 */
using Rewired;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ActionScreenSkip : MonoBehaviour
    {
        bool _loadingScreen = false;
        bool _animationEnded = false;
        [SerializeField] private Animator _animator;
        public GameObject XboxObject;
        public XboxPlatform platform;

        public void EndAnimation()
        {
            _animationEnded = true;
        }

        void Start()
        {
            if(XboxObject != null)
            {
                platform = XboxObject.GetComponent<XboxPlatform>();
            }
        }

        void Update()
        {
            // The _loadingScreen flag makes this fire only once, so later presses cannot restart
            // the disappear animation.
            if(ReInput.controllers.GetAnyButtonDown() && !_loadingScreen && _animationEnded)
            {
                _loadingScreen = true;
                _animator.Play("ActionScreen_Disappear");
            }
        }

        public void UnloadScene()
        {
            StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.MainMenu);
        }
    }
}
