// The host's side of the PlayMaker stand-in (not a PlayMaker API): makes events for actions and reads what FSMs and actions got.
using System.Collections.Generic;
using HutongGames.PlayMaker;

namespace UnityHost
{
    public static class PlayMakerHost
    {
        /// <summary>An FSM event of that name, as the graph would give an action.</summary>
        public static FsmEvent Event(string name) => new FsmEvent(name);

        /// <summary>The events sent to the FSM (SendEvent), in order.</summary>
        public static IReadOnlyList<string> Received(PlayMakerFSM fsm) => fsm.Fsm.Events;

        /// <summary>The events the action raised through Fsm.Event, in order.</summary>
        public static IReadOnlyList<string> Raised(FsmStateAction action) => action.Fsm.Events;

        public static bool IsFinished(FsmStateAction action) => action.Finished;
    }
}
