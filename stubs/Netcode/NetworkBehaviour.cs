// Stand-in for Unity.Netcode (Netcode for GameObjects): NetworkBehaviour, NetworkObject, NetworkVariable, RPC attributes, NetworkTransport.
using System;
using System.Collections.Generic;

namespace Unity.Netcode
{
    /// <summary>Without weaving, an RPC called here runs its body here.</summary>
    public abstract class NetworkBehaviour : UnityEngine.MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsHost => NetworkManager && NetworkManager.IsHost;
        public bool IsServer => NetworkManager && NetworkManager.IsServer;
        /// <summary>Every object is local in one process, so this peer owns it.</summary>
        public bool IsOwner => true;
        public ulong OwnerClientId => 0;

        public virtual void OnDestroy() { }
    }

    public class NetworkObject : UnityEngine.MonoBehaviour
    {
        /// <summary>Nothing to replicate in one process: the object is already there.</summary>
        public void Spawn(bool destroyWithScene = false) { }
    }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        /// <summary>Raised when Value is set to a different value.</summary>
        public OnValueChangedDelegate OnValueChanged;

        T _value;

        public NetworkVariable(T value = default) => _value = value;

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                T previous = _value;
                _value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    /// <summary>Base of the transports; it carries nothing here.</summary>
    public abstract class NetworkTransport : UnityEngine.MonoBehaviour
    {
        /// <summary>Whether the transport can connect to what it was given.</summary>
        internal virtual bool StartClient() => true;
    }
}
