/*
 * Plays a timeline when the electric object is turned on, idling both player characters and
 * disabling their input until the timeline's duration has passed. When _hasToBeSaved is set,
 * whether it has played is stored under the parent object's name plus "_TimelinePlayed", and a
 * loaded true value replays the timeline. When the client load event fires, the parent's name is
 * sent to the server through an RPC instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

namespace _Scripts.Electric_Objects
{
    public class ElectricTimelinePlayer : ElectricObject
    {
        #region Variables

        [SerializeField] protected bool _oneTimeUse = true;
        [SerializeField] protected bool _hasToBeSaved = true;
        [SerializeField] protected PlayableDirector _timeline;
        
        private bool _played = false;

        #endregion

        #region Private Methods

        private void Awake()
        {
            if (!_hasToBeSaved)
                return;
            
            SaveSystem.OnLoad.AddListener(LoadPlayed);
            SaveSystem.OnSave.AddListener(SavePlayed);
            SaveSystem.OnLoadClient.AddListener(LoadClientPlayed);
        }

        private void OnDestroy()
        {
            if (!_hasToBeSaved)
                return;
            
            SaveSystem.OnSave?.RemoveListener(SavePlayed);
            SaveSystem.OnLoad?.RemoveListener(LoadPlayed);
            SaveSystem.OnLoadClient.RemoveListener(LoadClientPlayed);
        }

        private void LoadPlayed()
        {
            // Objects whose parents share a name share this save key.
            if (!SaveSystem.KeyExist(transform.parent.name + "_TimelinePlayed"))
                return;
            
            _played = SaveSystem.LoadData<bool>(transform.parent.name + "_TimelinePlayed");
            
            if (_played)
                _timeline.Play();
        }

        private void SavePlayed()
        {
            SaveSystem.SaveData(transform.parent.name + "_TimelinePlayed", _played);
        }

        private void LoadClientPlayed()
        {
            NetworkSingleton<PlayerManager>.Instance.TimeLinePlayedServerRPC(transform.parent.name);
        }
        
        public override void TurnOn()
        {
            // A one-time player that already ran, including one marked played by a loaded save,
            // ignores further activations.
            if (_played && _oneTimeUse)
                return;
            
            Bread.Instance.SetIdle();
            Fred.Instance.SetIdle();
            Bread.Instance.DisableInput();
            Fred.Instance.DisableInput();
            
            _timeline.Play();
            _played = true;
            
            StartCoroutine(WaitEndOfTimeline());
        }
        
        private IEnumerator WaitEndOfTimeline()
        {
            // Input returns after the timeline's length in scaled game time, not when the director
            // reports that it stopped.
            yield return new WaitForSeconds((float)_timeline.duration);
            Bread.Instance.EnableInput();
            Fred.Instance.EnableInput();
        }
        
        public void PlayTimeline()
        {
            _played = true;
            _timeline.Play();
        }
        
        #endregion
    }
}
