/*
 * Asset pairing an FMOD event with a variation that tells AudioPlayer whether to add a terrain
 * parameter.
 */
using FMODUnity;
using UnityEngine;

namespace EVVONEX.Effects.Audio
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "AudioObject", menuName = "Audio/PenguinAudioObject", order = 1)]
    public class AudioObject: ScriptableObject
    {
        public EventReference EventReference;
        public SoundVariations Variation;
    }
}
