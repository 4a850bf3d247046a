using UnityEngine;
using UnityEngine.EventSystems;

namespace UIControllers
{
    /// <summary>
    /// Base of the menu screens. A screen belongs to one game state: UIManager calls Enter when the
    /// state begins and Exit when it ends, and cancel input reaches ManageCancelInput.
    /// </summary>
    public class UIController : MonoBehaviour
    {
        [SerializeField] protected EventSystem _eventSystem;
        [SerializeField] private GameStates _state;
        [SerializeField] private GameObject _firstSelected;

        private bool _exited;
        private bool _quitting;

        public GameObject FirstSelectedGameObject => _firstSelected;

        public virtual void Awake()
        {
        }

        public virtual void Start()
        {
            StaticInstance<UIManager>.Instance.AddScreen(_state, this);
            StaticInstance<UIManager>.Instance.UICancelDown += ManageCancelInput;
            if (_eventSystem != null && _firstSelected != null)
                _eventSystem.SetSelectedGameObject(_firstSelected);
        }

        public virtual void OnDestroy()
        {
            if (StaticInstance<UIManager>.Instance == null) return;
            StaticInstance<UIManager>.Instance.RemoveScreen(_state, this);
            StaticInstance<UIManager>.Instance.UICancelDown -= ManageCancelInput;
        }

        public virtual void LateUpdate()
        {
        }

        public virtual void Enter()
        {
            _exited = false;
        }

        public virtual void Exit()
        {
            _exited = true;
        }

        public virtual void ManageCancelInput()
        {
        }

        /// <summary>
        /// True when the screen is torn down without a real exit: the game is quitting, or its scene
        /// was unloaded before Exit ran. Unloading and restoring input are then skipped.
        /// </summary>
        protected bool SkipExit()
        {
            return _quitting || (!_exited && !gameObject.scene.isLoaded);
        }

        public void EnableEventSystem(bool value)
        {
            if (_eventSystem != null) _eventSystem.enabled = value;
        }

        public void SendEvent(UIStateMachineEvents uiEvent)
        {
            StaticInstance<GameManager>.Instance.SendEvent(uiEvent);
        }

        private void OnApplicationQuit()
        {
            _quitting = true;
        }
    }
}
