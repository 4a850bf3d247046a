using UnityEngine;
using UnityEngine.Playables;

namespace UIControllers
{
    public class CreditsController : UIController
    {
        /// <summary>
        /// Holds the Timeline for the multiplayer end credits
        /// </summary>
        [SerializeField]
        PlayableDirector _multiPlayerTimeline;
        /// <summary>
        /// Holds the Timeline for the singleplayer end credits
        /// </summary>
        [SerializeField]
        PlayableDirector _singlePlayerTimeline;
        /// <summary>
        /// Plays the end credits.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            //PlayEndCredits based on gamemode.
            if (StaticInstance<GameManager>.Instance.GameMode == GameModes.Cooperative)
            {
                // Any mode other than MULTI gets the single-player timeline.
                _multiPlayerTimeline.Play();
            }
            else
            {
                _singlePlayerTimeline.Play();
            }
            // Mark the game as just completed, also in the saved data.
            StaticInstance<GameManager>.Instance.GameJustCompleted = true;
            // Saved as well as set, so the completed flag outlives the current session.
            SaveSystem.SaveData("GameJustCompleted", true);
        }
        /// <summary>
        /// Called on every frame
        /// </summary>
        public override void LateUpdate()
        {
            base.LateUpdate();
            //If Any button is pressed speed up the credits.
            Time.timeScale = Input.anyKey ? 3 : 1;
        }

        /// <summary>
        /// Returns to the menu by switching states.
        /// </summary>
        public void BackToMainMenu()
        {
            StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.Game);
        }
    }
}
