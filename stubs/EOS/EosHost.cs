// Host side of the EOS stand-in (not an EOS API): a login that fails, and the Connect login's expiry notice.
using System.Linq;
using Epic.OnlineServices;
using Epic.OnlineServices.Connect;
using PlayEveryWare.EpicOnlineServices;

namespace UnityHost
{
    public static class EosHost
    {
        /// <summary>The next login (Epic, Connect or Steam-ticket) answers this result instead of Success; forgotten on Quit.</summary>
        public static void FailNextLogin(Result result) => EOSManager.Instance.NextLoginResult = result;

        /// <summary>Raises the Connect interface's auth-expiration notifications on the next frame.</summary>
        public static void ExpireConnectLogin()
        {
            ConnectInterface connect = EOSManager.Instance.GetEOSPlatformInterface().GetConnectInterface();
            EOSManager.Later(() =>
            {
                foreach (OnAuthExpirationCallback handler in connect.ExpirationHandlers.Values.ToList())
                {
                    var info = new AuthExpirationCallbackInfo();
                    handler(ref info);
                }
            });
        }
    }
}
