// Stand-in for UnityEngine.Events: UnityEvent with 0, 1, 2 or 4 arguments and the UnityAction delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added in code are kept; Unity's events also store and call listeners set
        /// in the inspector, which this stub does not.
        /// </summary>
        readonly List<Delegate> _listeners = new List<Delegate>();

        protected void Add(Delegate d) => _listeners.Add(d);
        protected void Remove(Delegate d) => _listeners.Remove(d);
        public void RemoveAllListeners() => _listeners.Clear();

        /// <summary>As in Unity, a listener whose target object was destroyed is skipped.</summary>
        protected void Raise(Action<Delegate> call)
        {
            foreach (Delegate d in _listeners.ToArray())
            {
                if (d.Target is Object o && !o) continue;
                call(d);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Raise(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 a0) => Raise(d => ((UnityAction<T0>)d)(a0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 a0, T1 a1) => Raise(d => ((UnityAction<T0, T1>)d)(a0, a1));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => Remove(call);
        public void Invoke(T0 a0, T1 a1, T2 a2, T3 a3) => Raise(d => ((UnityAction<T0, T1, T2, T3>)d)(a0, a1, a2, a3));
    }
}
