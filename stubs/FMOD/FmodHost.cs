// Host access to the FMOD stand-in (not an FMOD API): makes event references and reads what was played.
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;

namespace UnityHost
{
    public static class FmodHost
    {
        static readonly List<(string Path, IReadOnlyDictionary<string, float> Parameters)> _started =
            new List<(string Path, IReadOnlyDictionary<string, float> Parameters)>();

        static FmodHost()
        {
            Loop.Resetting += () => _started.Clear();
        }

        /// <summary>A reference to the event at this path, as a scene or asset would hold it.</summary>
        public static EventReference Event(string path) => new EventReference { Path = path };

        /// <summary>Every event started (emitters, instances, one-shots), in order, with its parameters at start.</summary>
        public static IReadOnlyList<(string Path, IReadOnlyDictionary<string, float> Parameters)> Started => _started;

        public static bool IsPaused(EventInstance instance) => instance.IsValid && instance.State.Paused;

        /// <summary>The value the trigger last pushed to FMOD, or null if it never did.</summary>
        public static float? Pushed(StudioGlobalParameterTrigger trigger) => trigger.Pushed;

        internal static void Record(EventState state) =>
            _started.Add((state.Path, new Dictionary<string, float>(state.Parameters)));
    }
}
