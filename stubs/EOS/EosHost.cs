// Host side of the EOS stand-in (not an EOS API): a login that fails.
using Epic.OnlineServices;
using PlayEveryWare.EpicOnlineServices;

namespace UnityHost
{
    public static class EosHost
    {
        /// <summary>The next login (Epic, Connect or Steam-ticket) answers this result instead of Success; forgotten on Quit.</summary>
        public static void FailNextLogin(Result result) => EOSManager.Instance.NextLoginResult = result;
    }
}
