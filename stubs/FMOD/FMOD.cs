// Stand-in for FMOD for Unity (FMODUnity, FMOD.Studio): events keep their state (playing, paused, parameters); no audio.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
    /// <summary>A handle: copies share one event. A default handle, or one released and stopped, does nothing.</summary>
    public struct EventInstance
    {
        internal EventState State;

        internal bool IsValid => State != null && !(State.Released && !State.Playing);

        public void setPaused(bool paused)
        {
            if (IsValid) State.Paused = paused;
        }

        public void setParameterByName(string name, float value)
        {
            if (IsValid) State.Parameters[name] = value;
        }

        public void start()
        {
            if (!IsValid) return;
            State.Playing = true;
            UnityHost.FmodHost.Record(State);
        }

        /// <summary>The event is freed once it stops; nothing ends by itself here.</summary>
        public void release()
        {
            if (IsValid) State.Released = true;
        }

        internal void Stop()
        {
            if (IsValid) State.Playing = false;
        }
    }

    internal sealed class EventState
    {
        internal readonly string Path;
        internal readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
        internal bool Playing, Paused, Released;

        internal EventState(string path) => Path = path;
    }
}

namespace FMODUnity
{
    /// <summary>Names an event of the FMOD project (the host makes one with FmodHost.Event).</summary>
    public struct EventReference
    {
        internal string Path;

        public bool IsNull => string.IsNullOrEmpty(Path);

        public override string ToString() => Path ?? "(null)";
    }

    public static class RuntimeManager
    {
        /// <summary>A null reference gives an invalid instance, which does nothing.</summary>
        public static FMOD.Studio.EventInstance CreateInstance(EventReference eventReference) =>
            eventReference.IsNull ? default : new FMOD.Studio.EventInstance { State = new FMOD.Studio.EventState(eventReference.Path) };

        public static void PlayOneShot(EventReference eventReference, Vector3 position)
        {
            FMOD.Studio.EventInstance instance = CreateInstance(eventReference);
            instance.start();
            instance.release();
        }
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        public FMOD.Studio.EventInstance EventInstance;
        public EventReference EventReference;

        /// <summary>Starts (or restarts) the event; a new instance when none is valid or the reference changed.</summary>
        public void Play()
        {
            if (EventReference.IsNull) return;
            if (!EventInstance.IsValid || EventInstance.State.Path != EventReference.Path)
            {
                Stop();
                EventInstance = RuntimeManager.CreateInstance(EventReference);
            }
            EventInstance.start();
        }

        public void Stop()
        {
            EventInstance.Stop();
            EventInstance.release();
        }

        public bool IsPlaying() => EventInstance.IsValid && EventInstance.State.Playing;

        void OnDestroy() => Stop();
    }

    /// <summary>Value is pushed to the FMOD global parameter only by TriggerParameters.</summary>
    public class StudioGlobalParameterTrigger : MonoBehaviour
    {
        public float Value;
        internal float? Pushed;

        public void TriggerParameters() => Pushed = Value;
    }
}
