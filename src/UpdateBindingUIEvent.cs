/*
 * Inspector-assignable UnityEvent that passes a RebindAction and three strings.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable] public class UpdateBindingUIEvent : UnityEvent<RebindAction, string, string, string> { }
