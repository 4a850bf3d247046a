using UnityEngine;

namespace UIControllers
{
    /// <summary>
    /// Controls the achievements UI.
    /// </summary>
    public class AchievementsUIController : UIController
    {
        /// <summary>
        /// The camera that scrolls through the achievements.
        /// </summary>
        [SerializeField]
        private GameObject _camera;
        /// <summary>
        /// The scroll speed of the camera.
        /// </summary>
        [SerializeField]
        private float _scrollSpeed = .1f;

        /// <summary>
        /// Starts the scene.
        /// </summary>
        public override void Start()
        {
            // Subscribed here and removed in OnDestroy, so the manager never calls into this
            // destroyed controller.
            base.Start();
            StaticInstance<UIManager>.Instance.UIMovement += MoveCamera;
        }
        /// <summary>
        /// Called when the scene is destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            // The manager may already be gone when this object is destroyed, for example while the
            // application shuts down.
            if (StaticInstance<UIManager>.Instance != null)
            {
                StaticInstance<UIManager>.Instance.UIMovement -= MoveCamera;
            }
        }
        /// <summary>
        /// Method called when the Exit button is clicked.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            // Base exit runs first, while this scene is still loaded.
            StaticInstance<TransitionSystem>.Instance.UnloadScene(Scenes.Achievements);
        }
        /// <summary>
        /// Moves the camera based on right joystick.
        /// </summary>
        /// <param name="movement"> Player inputs. </param>
        private void MoveCamera(Vector2 movement)
        {
            // Only the vertical axis scrolls. With the default speed of 0.1, a full stick
            // deflection moves the camera 0.1 units per call.
            Vector3 moveDir = new(0, movement.y * _scrollSpeed, 0);
            _camera.transform.position += moveDir;
        }
    }
}
