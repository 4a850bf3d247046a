// Stand-in for DOTween (DG.Tweening): punch tweens on a Transform, driven by the host loop's time.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A punch: the value swings around its start and comes back to it at the end.</summary>
    public class Tweener
    {
        readonly Transform _target;
        readonly bool _scale;
        readonly Vector3 _start, _punch;
        readonly float _duration, _elasticity;
        readonly int _vibrato;
        float _elapsed;
        internal bool IndependentUpdate;

        internal Tweener(Transform target, bool scale, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            _target = target;
            _scale = scale;
            _start = scale ? target.localScale : target.localPosition;
            _punch = punch;
            _duration = duration;
            _vibrato = vibrato < 1 ? 1 : vibrato;
            _elasticity = Mathf.Clamp01(elasticity);
            TweenRunner.Add(this);
        }

        /// <summary>Stops the tween where it is.</summary>
        public void Kill() => TweenRunner.Remove(this);

        /// <summary>Jumps to the end (the start value) and stops.</summary>
        public void Complete()
        {
            if (!TweenRunner.Remove(this)) return;
            Apply(1f);
        }

        /// <summary>Returns false once the tween has ended or its target is gone.</summary>
        internal bool Advance()
        {
            if (!_target) return false;
            _elapsed += IndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
            float t = _duration > 0f ? _elapsed / _duration : 1f;
            Apply(t);
            return t < 1f;
        }

        /// <summary>Vibrato half-swings that fade out linearly; the swings back past the start are
        /// scaled by elasticity.</summary>
        void Apply(float t)
        {
            if (!_target) return;
            t = Mathf.Clamp01(t);
            float swing = t >= 1f ? 0f : Mathf.Sin(t * _vibrato * System.MathF.PI) * (1f - t);
            if (swing < 0f) swing *= _elasticity;
            Vector3 value = _start + _punch * swing;
            if (_scale) _target.localScale = value;
            else _target.localPosition = value;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            new Tweener(target, false, punch, duration, vibrato, elasticity);

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            new Tweener(target, true, punch, duration, vibrato, elasticity);
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>True: the tween runs on unscaled time (it goes on while the game is paused).</summary>
        public static T SetUpdate<T>(this T t, bool independentUpdate) where T : Tweener
        {
            t.IndependentUpdate = independentUpdate;
            return t;
        }
    }

    /// <summary>The hidden object whose Update moves every running tween.</summary>
    internal sealed class TweenRunner : MonoBehaviour
    {
        static readonly List<Tweener> _tweens = new List<Tweener>();
        static TweenRunner _instance;

        static TweenRunner()
        {
            UnityHost.Loop.Resetting += () =>
            {
                _tweens.Clear();
                _instance = null;
            };
        }

        internal static void Add(Tweener tween)
        {
            if (!_instance)
            {
                var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideInHierarchy };
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TweenRunner>();
            }
            _tweens.Add(tween);
        }

        internal static bool Remove(Tweener tween) => _tweens.Remove(tween);

        void Update()
        {
            foreach (Tweener tween in _tweens.ToArray())
                if (_tweens.Contains(tween) && !tween.Advance()) _tweens.Remove(tween);
        }
    }
}

namespace DG.Tweening.Plugins
{
    /// <summary>src imports this namespace without using a type from it.</summary>
    internal static class NamespaceAnchor
    {
    }
}
