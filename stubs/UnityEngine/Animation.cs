// Stand-in for UnityEngine's Animator, AnimationClip, AnimationCurve and Gradient: parameters and the played state are kept (nothing is animated; curves and gradients hold no keys here).
using System;
using System.Collections.Generic;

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

    /// <summary>Its keys are scene data that nothing here sets: an empty curve evaluates to 0, as in Unity.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public float Evaluate(float time) => 0f;
    }

    /// <summary>Its colour keys are scene data that nothing here sets: Unity's default gradient is white.</summary>
    [Serializable]
    public class Gradient
    {
        public Color Evaluate(float time) => Color.white;
    }
}
