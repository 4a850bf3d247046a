/*
 * Plays FMOD events described by AudioObject assets at this object's position. Plain events go out
 * as one-shots. Terrain-varied events are started as an instance with a "Terrain" parameter taken
 * from the ground detector, and these are throttled to one per 0.1 seconds by a flag that a
 * coroutine clears.
 */
using System.Collections;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace EVVONEX.Effects.Audio
{
    public class AudioPlayer : MonoBehaviour
    {
        [SerializeField] private StudioEventEmitter _eventEmitter;
        [SerializeField] private GroundLayerDetector _goundLayerDetector;
        private string _groundTag;
        private bool _soundJustPlayed;
        public bool AudioEnabled { get; set; }

        private void Awake()
        {
            AudioEnabled = true;
        }
    
        /// <summary>
        /// A null asset, an event with no reference or a disabled player each returns silently. If
        /// an emitter is assigned, its reference is replaced with this event, but the emitter is
        /// not played here.
        /// </summary>
        public void PlaySound(AudioObject audioObject)
        {
            if (audioObject == null)
            {
                return;
            }
            if (audioObject.EventReference.IsNull)
            {
                return;
            }

            if(!AudioEnabled) 
                return;
            
            if (_eventEmitter != null)
            {
                _eventEmitter.EventReference = audioObject.EventReference;
            }

            switch (audioObject.Variation)
            {
                case SoundVariations.None:
                    break;
                case SoundVariations.Terrain:
                    // Without a detector, the terrain variation falls back to the plain one-shot
                    // after the switch.
                    if (_goundLayerDetector == null)
                    {
                        break;
                    }
                    
                    PlayOneShotWithParameters(audioObject, nameof(SoundVariations.Terrain), 
                        (float) _goundLayerDetector.TerrainType);
                    // Returning here skips the plain one-shot even when the throttle dropped the
                    // terrain sound, so a second terrain sound within 0.1 seconds is not heard at
                    // all.
                    return;
                default:
                {
                    break;
                }
            }

            RuntimeManager.PlayOneShot(audioObject.EventReference, transform.position);
        }

        private void PlayOneShotWithParameters(AudioObject audioObject, string name, float value)
        {
            if (_soundJustPlayed)
            {
                return;
            }
            
            EventInstance instance = RuntimeManager.CreateInstance(audioObject.EventReference);
            instance.setParameterByName(name, value);
            
            instance.start();
            // release lets FMOD free the instance once it finishes, so no handle has to be kept.
            instance.release();
            StartCoroutine(SoundWaitTime());
        }

        private IEnumerator SoundWaitTime()
        {
            _soundJustPlayed = true;
            yield return new WaitForSeconds(0.1f);
            _soundJustPlayed = false;
        }
    }
}
