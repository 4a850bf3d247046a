using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;

namespace UIControllers
{
    /// <summary>
    /// Encapsulates all the logic of the halloween event that features Bread, Fred, 
    /// the first night shift detective PolAI and the four suspects.
    /// </summary>
    public class HalloweenEventController : UIController
    {
        public enum Suspects
        {
            /// <summary>
            /// Stays None for unrecognised names, and those calls return early.
            /// </summary>
            None,
            Jeff,
            Greg,
            Pol,
            Maggie,
            Charlie
        }

        /// <summary>
        /// Each suspect appears here at most once, because duplicates are rejected before adding.
        /// </summary>
        private List<Suspects> _suspectsTalked = new List<Suspects>();

        /// <summary>
        /// The cinematic that plays at the beginning of the event.
        /// </summary>
        [SerializeField]
        private PlayableDirector _initialCinematic;
        /// <summary>
        /// The follow point of the camera in the initial cinematic.
        /// </summary>
        [SerializeField]
        private Transform _initialCinematicCameraFollowPoint;
        /// <summary>
        /// The cinematic that plays after you have talked to all four suspects.
        /// </summary>
        [SerializeField]
        private PlayableDirector _allSuspectsTalkedCinematic;
        /// <summary>
        /// The follow point of the camera in the cinematic
        /// where you have talked to the four suspects and you are ready to see the best ending.
        /// </summary>
        [SerializeField]
        private Transform _allSuspectsTalkedCinematicCameraFollowPoint;
        /// <summary>
        /// List of the possible endings. Each one has
        /// a Playables Director reference and the camera follow point to focus on the cinematic.
        /// </summary>
        [SerializeField]
        private List<EventEnding> _endings;

        /// <summary>
        /// A global FMOD parameter that is set when the event starts.
        /// </summary>
        [SerializeField]
        StudioGlobalParameterTrigger _backgroundSfx;

        public override void Start()
        {
            base.Start();
            StaticInstance<Pause>.Instance.SetEnablePause(false);
            StaticInstance<CameraController>.Instance.ChangeCameraFollowTarget(_initialCinematicCameraFollowPoint);
            StaticInstance<CameraController>.Instance.LockCamera = true;
            StaticInstance<MusicManager>.Instance.StopMusic();
            _initialCinematic.Play();
            // Set the value before TriggerParameters, which pushes it to FMOD.
            _backgroundSfx.Value = 1;
            _backgroundSfx.TriggerParameters();
            // Gameplay is re-enabled after the cinematic's duration, not when the director
            // actually stops.
            StartCoroutine(WaitForCinematicToEnd(_initialCinematic));
            // Runs alongside the wait above. Both players get the detective skin and stay frozen
            // until that wait ends.
            StartCoroutine(WaitOneFrameToChangeSkins());
        }

        private IEnumerator WaitOneFrameToChangeSkins()
        {
            // Deferred to the end of the frame, after this frame's Start and Update calls have
            // run.
            yield return new WaitForEndOfFrame();
            Bread.Instance.Penguin.ChangeSkin(Skins.Detective);
            Fred.Instance.Penguin.ChangeSkin(Skins.Detective);

            Bread.Instance.SetPlayerMobility(false);
            Fred.Instance.SetPlayerMobility(false);
            Bread.Instance.DisableInput();
            Fred.Instance.DisableInput();
        }

        /// <summary>
        /// Only Jeff, Pol, Maggie and Charlie are counted. Any other string is ignored.
        /// </summary>
        public void TalkWithCharacter(string suspects)
        {
            Suspects currentSuspect = Suspects.None;
            switch (suspects)
            {
                case "Jeff":
                    currentSuspect = Suspects.Jeff; 
                    break;
                case "Pol":
                    currentSuspect = Suspects.Pol;
                    break;
                case "Maggie":
                    currentSuspect = Suspects.Maggie;
                    break;
                case "Charlie":
                    currentSuspect = Suspects.Charlie;
                    break;
                default:
                    return;
            }

            // Talking to the same suspect again does nothing, so the count cannot be inflated.
            if(_suspectsTalked.Contains(currentSuspect))
            {
                return;
            }

            _suspectsTalked.Add(currentSuspect);

            // Duplicates never reach the list, so this is true exactly once, on the fourth
            // distinct suspect.
            if(_suspectsTalked.Count == 4)
            {
                TalkedWithAllSuspects();
            }
        }

        private void TalkedWithAllSuspects()
        {
            // Same lockdown as the opening cinematic. It is released by WaitForCinematicToEnd.
            Bread.Instance.SetPlayerMobility(false);
            Fred.Instance.SetPlayerMobility(false);
            Bread.Instance.DisableInput();
            Fred.Instance.DisableInput();
            StaticInstance<Pause>.Instance.SetEnablePause(false);
            StaticInstance<CameraController>.Instance.ChangeCameraFollowTarget(_allSuspectsTalkedCinematicCameraFollowPoint);
            StaticInstance<CameraController>.Instance.LockCamera = true;
            _allSuspectsTalkedCinematic.Play();
            StartCoroutine(WaitForCinematicToEnd(_allSuspectsTalkedCinematic));
        }

        /// <summary>
        /// Coroutine that waits for a given PlayableDirector to end so we can re-enable
        /// the gameplay.
        /// </summary>
        /// <param name="director"> The Director that controlls a cinematic.</param>
        /// <returns></returns>
        private IEnumerator WaitForCinematicToEnd(PlayableDirector director)
        {
            // WaitForSeconds uses scaled time. A 12.5 s timeline releases control after 12.5
            // scaled seconds.
            yield return new WaitForSeconds((float)director.duration);
            Bread.Instance.SetPlayerMobility(true);
            Fred.Instance.SetPlayerMobility(true);
            Bread.Instance.EnableInput();
            Fred.Instance.EnableInput();
            StaticInstance<Pause>.Instance.SetEnablePause(true);
            StaticInstance<CameraController>.Instance.LockCamera = false;
            // Unlocks the camera first, then restores its previous follow target.
            StaticInstance<CameraController>.Instance.RestoreCameraFollowTarget();
        }

        /// <summary>
        /// Plays one of the possible ending cinematics, as indicated by
        /// the parameter.
        /// </summary>
        /// <param name="suspects">
        /// Who is the suspect that Pol revealed is the culprit?
        /// </param>
        public void PlayEndingCinematic(string suspects)
        {
            Suspects currentSuspect = Suspects.None;
            switch (suspects)
            {
                case "Jeff":
                    currentSuspect = Suspects.Jeff;
                    break;
                case "Charlie":
                    currentSuspect = Suspects.Charlie;
                    break;
                case "Maggie":
                    currentSuspect = Suspects.Maggie;
                    break;
                case "Greg":
                    currentSuspect = Suspects.Greg;
                    break;
                case "Pol":
                    currentSuspect = Suspects.Pol;
                    break;
                default:
                    return;
            }

            PlayableDirector currentEnding = null;
            // Only the first ending whose Suspect matches is played.
            foreach (EventEnding ending in _endings.Where(ending => ending.Suspect == currentSuspect))
            {
                currentEnding = ending.Cinematic;
                currentEnding.Play();
                StaticInstance<CameraController>.Instance.ChangeCameraFollowTarget(ending.CameraFollowPoint);
                break;
            }

            // Movement and pause are disabled, but input stays enabled here.
            Bread.Instance.SetPlayerMobility(false);
            Fred.Instance.SetPlayerMobility(false);
            StaticInstance<Pause>.Instance.SetEnablePause(false);
            StartCoroutine(FinishEvent(currentEnding));
        }

        /// <summary>
        /// Coroutine that ends the event once the cinematic has finished.
        /// </summary>
        /// <param name="director"> The PlayableDirector of the cinematic. </param>
        /// <returns></returns>
        private IEnumerator FinishEvent(PlayableDirector director)
        {
            yield return new WaitForSeconds((float)director.duration);
            // Returns to the game state once the ending's duration has passed.
            StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.Game);
        }

        public override void OnDestroy()
        {
            // Both skins unlock whenever this controller is destroyed, however the event was left.
            StaticInstance<CollectablesManager>.Instance.UnlockMultiplayerSkin(Skins.Detective, false);
            StaticInstance<CollectablesManager>.Instance.UnlockMultiplayerSkin(Skins.Halloween, false);
            // Saved after both unlocks so that the two are persisted together.
            StaticInstance<CollectablesManager>.Instance.SaveCollectables();
            base.OnDestroy();
        }

        /// <summary>
        /// Serializable so endings can be set up as a list in the inspector.
        /// </summary>
        [System.Serializable]
        private struct EventEnding
        {
            public Suspects Suspect;
            public PlayableDirector Cinematic;
            public Transform CameraFollowPoint;
        }
    }
}
