// Stand-in for PlayMaker's PlayMakerFSM component: it keeps the active state and the events sent to it (the graph is scene data, not written).
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    internal readonly Fsm Fsm = new Fsm();

    /// <summary>The state last set; "" until one is.</summary>
    public string ActiveStateName { get; private set; } = "";

    public void SetState(string stateName) => ActiveStateName = stateName;

    public void SendEvent(string eventName) => Fsm.Event(new FsmEvent(eventName));
}
