// Stand-in for UnityEngine's Animator, AnimationClip, AnimationCurve and Gradient: parameters and the played state are kept, curves are evaluated (nothing is animated).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
        readonly Dictionary<int, string> _states = new Dictionary<int, string>();

        /// <summary>The state becomes the layer's current state at once (layer -1 is the base layer).</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            _states[Math.Max(layer, 0)] = stateName;

        public void SetInteger(string name, int value) => Parameters[name] = value;
        public void SetFloat(string name, float value) => Parameters[name] = value;
        public void SetBool(string name, bool value) => Parameters[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(_states.TryGetValue(layerIndex, out string state) ? state : null);
    }

    public struct AnimatorStateInfo
    {
        readonly string _name;
        internal AnimatorStateInfo(string name) { _name = name; }

        public bool IsName(string name) => _name != null && _name == name;
    }

    public class AnimationClip : Object
    {
    }

    /// <summary>Straight lines between its keys, flat beyond the first and last; no key gives 0.</summary>
    [Serializable]
    public class AnimationCurve
    {
        internal (float time, float value)[] Keys = new (float, float)[0];

        public float Evaluate(float time)
        {
            if (Keys.Length == 0) return 0f;
            if (time <= Keys[0].time) return Keys[0].value;
            for (int i = 1; i < Keys.Length; i++)
            {
                var (t0, v0) = Keys[i - 1];
                var (t1, v1) = Keys[i];
                if (time <= t1) return t1 > t0 ? v0 + (v1 - v0) * (time - t0) / (t1 - t0) : v1;
            }
            return Keys[Keys.Length - 1].value;
        }
    }

    /// <summary>Blends its colour keys linearly, flat beyond the first and last; no key gives white.</summary>
    [Serializable]
    public class Gradient
    {
        internal (float time, Color color)[] Keys = new (float, Color)[0];

        public Color Evaluate(float time)
        {
            if (Keys.Length == 0) return Color.white;
            if (time <= Keys[0].time) return Keys[0].color;
            for (int i = 1; i < Keys.Length; i++)
            {
                var (t0, c0) = Keys[i - 1];
                var (t1, c1) = Keys[i];
                if (time > t1) continue;
                float f = t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
                return new Color(c0.r + (c1.r - c0.r) * f, c0.g + (c1.g - c0.g) * f, c0.b + (c1.b - c0.b) * f, c0.a + (c1.a - c0.a) * f);
            }
            return Keys[Keys.Length - 1].color;
        }
    }
}
