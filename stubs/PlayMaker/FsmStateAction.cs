// Stand-in for PlayMaker's FsmStateAction, Fsm and FsmEvent: an action runs as its caller calls it and records what it finishes and raises.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        Fsm _fsm;

        internal bool Finished;

        /// <summary>The FSM the action runs in; the graph is scene data, so each action has its own.</summary>
        public Fsm Fsm => _fsm ??= new Fsm();

        public virtual void Reset() { }
        public virtual void Awake() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }

        public void Finish() => Finished = true;

        public void LogError(string text) => UnityEngine.Debug.LogError($"{GetType().Name}: {text}");
    }

    public class Fsm
    {
        /// <summary>The names of the events raised in this FSM, in order.</summary>
        internal readonly List<string> Events = new List<string>();

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null) Events.Add(fsmEvent.Name);
        }
    }

    public class FsmEvent
    {
        internal readonly string Name;

        internal FsmEvent(string name) { Name = name; }

        public static bool IsNullOrEmpty(FsmEvent fsmEvent) => fsmEvent == null || string.IsNullOrEmpty(fsmEvent.Name);
    }
}
