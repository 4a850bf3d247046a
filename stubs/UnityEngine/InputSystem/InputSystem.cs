// Stand-in for the Input System package's action assets: action maps and their bindings, with overrides kept (no device is read).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        internal InputActionMap[] Maps = new InputActionMap[0];

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(Maps);
    }

    public sealed class InputActionMap
    {
        internal InputBinding[] Bindings = new InputBinding[0];

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(Bindings);
    }

    public struct InputBinding
    {
        public Guid id { get; set; }
        public string overridePath { get; set; }
    }

    public static class InputActionRebindingExtensions
    {
        /// <summary>The binding at that index of the map takes the override's path.</summary>
        public static void ApplyBindingOverride(this InputActionMap actionMap, int bindingIndex, InputBinding bindingOverride) =>
            actionMap.Bindings[bindingIndex].overridePath = bindingOverride.overridePath;
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    /// <summary>A read-only view of the owner's array: later changes show through it.</summary>
    public readonly struct ReadOnlyArray<TValue>
    {
        readonly TValue[] _array;
        internal ReadOnlyArray(TValue[] array) { _array = array; }

        public int Count => _array.Length;
        public TValue this[int index] => _array[index];
        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)_array).GetEnumerator();
    }
}
