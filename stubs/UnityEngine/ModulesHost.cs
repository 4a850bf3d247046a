// The host's side of the engine modules' stand-ins (not a Unity API): what tests and the start set or read that src never calls.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;

namespace UnityHost
{
    public static class RenderingHost
    {
        /// <summary>A material asset, as the scene would reference it.</summary>
        public static Material NewMaterial(string name) => new Material { name = name };

        /// <summary>The float (or int) last set under that name; null when none was.</summary>
        public static float? GetFloat(Material material, string name) =>
            material.Floats.TryGetValue(name, out float value) ? value : null;

        /// <summary>The renderer comes into or leaves a camera's view; its scripts get
        /// OnBecameVisible or OnBecameInvisible, as Unity sends them.</summary>
        public static void SetVisible(Renderer renderer, bool visible)
        {
            if (renderer._visible == visible) return;
            renderer._visible = visible;
            renderer._drawn |= visible;
            renderer.gameObject.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible");
        }

        public static bool IsPlaying(ParticleSystem particles) => particles._playing;

        /// <summary>The parameter last set on the animator (an int or a float); null when none was.</summary>
        public static object GetParameter(Animator animator, string name) =>
            animator.Parameters.TryGetValue(name, out object value) ? value : null;
    }

    public static class PhysicsHost
    {
        /// <summary>How the physics world answers a 2D raycast (origin, direction, distance, layer mask): the
        /// collider hit with the point and distance, or null for no hit. Cleared on Quit.</summary>
        public static Func<Vector2, Vector2, float, int, (Collider2D collider, Vector2 point, float distance)?> Raycast
        {
            set => Physics2D.Caster = value == null ? null : (o, d, l, m) =>
                value(o, d, l, m) is { } hit ? new RaycastHit2D(hit.collider, hit.point, hit.distance) : default;
        }

        /// <summary>Whether Physics2D.IgnoreCollision last left these two colliders passing through each other.</summary>
        public static bool IsIgnored(Collider2D a, Collider2D b) =>
            Physics2D.Ignored.Contains((a, b)) || Physics2D.Ignored.Contains((b, a));
    }

    public static class PlayablesHost
    {
        /// <summary>The length of the director's timeline asset, in seconds.</summary>
        public static void SetDuration(PlayableDirector director, double seconds) => director.duration = seconds;

        public static bool IsPlaying(PlayableDirector director) => director.IsPlaying;
    }

    public static class InputHost
    {
        /// <summary>Whether a key or button is held (Input.anyKey); false again after Quit.</summary>
        public static bool AnyKey { get => Input.anyKey; set => Input.anyKey = value; }

        /// <summary>An input actions asset with one action map per array of bindings.</summary>
        public static InputActionAsset NewActionAsset(params InputBinding[][] maps) => new InputActionAsset
        {
            name = "InputActions",
            Maps = maps.Select(b => new InputActionMap { Bindings = (InputBinding[])b.Clone() }).ToArray(),
        };
    }
}
