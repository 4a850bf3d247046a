// Stand-in for Unity.Netcode.Components (Netcode for GameObjects): the sync components, enabled or not, syncing nothing.
namespace Unity.Netcode.Components
{
    public class NetworkAnimator : NetworkBehaviour
    {
        protected virtual bool OnIsServerAuthoritative() => true;
    }

    public class NetworkTransform : NetworkBehaviour { }

    public class NetworkRigidbody2D : NetworkBehaviour { }
}
