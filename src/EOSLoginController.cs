/*
 * Logs the local player into Epic Online Services and reports the outcome through the LoginSuccess
 * and LoginFailed events. StartLogin succeeds at once when Auth or Connect already reports a
 * login. Otherwise LogIn branches on the current store: Epic accepts only an existing login, while
 * Steam requests a session ticket and half a second later logs into Connect with it. Every result
 * reaches StartLoginWithLoginTypeAndTokenCallback, which creates a connect user when none exists
 * and, on success, registers once for connect-token expiration. Failures show through
 * EOSLobby.Instance for three seconds before LoginFailed fires, so EOSLobby must already have run
 * Start.
 */
using System.Collections;
using System.Collections.Generic;
using Epic.OnlineServices;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Lobby;
using PlayEveryWare.EpicOnlineServices;
using PlayEveryWare.EpicOnlineServices.Samples;
using PlayEveryWare.EpicOnlineServices.Samples.Steam;
using UnityEngine;
using UnityEngine.Events;

public class EOSLoginController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Start; later instances leave it unchanged.
    /// </summary>
    public static EOSLoginController Instance;

    public UnityEvent LoginSuccess = new UnityEvent();
    public UnityEvent LoginFailed = new UnityEvent();

    /// <summary>
    /// Static, so the expiration notification is registered at most once across all instances;
    /// Expiration checks it for null.
    /// </summary>
    private static NotifyEventHandle s_notifyConnectAuthExpirationCallbackHandle;

    private void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }




    /// <summary>
    /// Either login is enough: Auth is checked with the Epic account id and Connect with the
    /// product user id.
    /// </summary>
    public bool CheckIfLoggedIn()
    {
        bool _isLoggedIn = false;
        
        if (EOSManager.Instance.GetEOSPlatformInterface().GetAuthInterface()
                .GetLoginStatus(EOSManager.Instance.GetLocalUserId()) == LoginStatus.LoggedIn)
        {
            _isLoggedIn = true;
        }

        if (EOSManager.Instance.GetEOSPlatformInterface().GetConnectInterface()
                .GetLoginStatus(EOSManager.Instance.GetProductUserId()) == LoginStatus.LoggedIn)
        {
            _isLoggedIn = true;
        }

        
        return _isLoggedIn;
    }

    public void StartLogin()
    {
        if (CheckIfLoggedIn())
        {
            LoginSuccess.Invoke();
            return;
        }
        
        LogIn();
    }

    private void LogIn()
    {
        switch (StaticInstance<ShopSelector>.Instance.CurrentShop)
        {
            case ShopSelector.Shops.Epic:
                // Epic relies on an existing login. Without one, the login fails.
                if (CheckIfLoggedIn())
                {
                    LoginSuccess.Invoke();
                }
                else
                {
                    // A NoConnection result is passed to the shared handler so the usual failure
                    // path runs: the error shows, then LoginFailed fires.
                    StartLoginWithLoginTypeAndTokenCallback(new LoginCallbackInfo { ResultCode = Result.NoConnection });
                }
                break;
            case ShopSelector.Shops.Steam:
                // The ticket is requested first; the Connect login using it runs half a second
                // later in ConnectSteamWithDelay.
                SteamManagerEOS.Instance.GetSessionTicket();
                StartCoroutine(ConnectSteamWithDelay());
                break;
            case ShopSelector.Shops.GOG:
                break;
        }
    }

    public void StartLoginWithLoginTypeAndTokenCallback(LoginCallbackInfo loginCallbackInfo)
    {
        // MFA is only logged here and then handled by the failure block below.
        if (loginCallbackInfo.ResultCode == Result.AuthMFARequired)
        {
            Debug.LogError($"MFA Authentication not supported in sample. [{loginCallbackInfo.ResultCode.ToString()}]");
        }
        else if (loginCallbackInfo.ResultCode == Result.Success)
        {
            Debug.Log("Connect Succesfully");
            LoginSuccess.Invoke();
            // Runs after LoginSuccess listeners have been invoked.
            Expiration();
        } 
        else if(loginCallbackInfo.ResultCode == Result.InvalidUser)
        {
            print("Creating new connect user");
            // An InvalidUser result means no connect user exists for this external account yet, so
            // one is created from the continuance token, which logs it in. The creation's result is
            // handed on as the login's result.
            EOSManager.Instance.CreateConnectUserWithContinuanceToken(loginCallbackInfo.ContinuanceToken, createUserCallbackInfo =>
            {
                if (createUserCallbackInfo.ResultCode != Result.Success)
                    Debug.LogError("Failed to create user with continuance token");
                StartLoginWithLoginTypeAndTokenCallback(new LoginCallbackInfo { ResultCode = createUserCallbackInfo.ResultCode });
            });
            // Returning skips the failure block; the nested call reports the real outcome once the
            // user has been created.
            return;
        }
        else if(loginCallbackInfo.ResultCode == Result.ConnectExternalTokenValidationFailed)
        {
            Debug.LogError($"Error logging in. [{loginCallbackInfo.ResultCode.ToString()}]");
        }
        else
        {
            Debug.LogError($"Error logging in. [{loginCallbackInfo.ResultCode.ToString()}]");
        }

        // Every other non-success result, including MFA, shows the error for three seconds and
        // then raises LoginFailed.
        if (loginCallbackInfo.ResultCode != Result.Success)
        {
            Debug.LogError("Failed to login");
            
            // Hides all lobby UI and shows the numeric result code in the connection-lost message.
            EOSLobby.Instance.ConnectionLost((int)loginCallbackInfo.ResultCode, true);
            StartCoroutine(HideConnectionLost());
        }
    }

    private IEnumerator HideConnectionLost()
    {
        yield return new WaitForSeconds(3);
        EOSLobby.Instance.InstantHideConnectionLostError();
        LoginFailed.Invoke();
    }

    /// <summary>
    /// The first successful login registers the handler; later logins reuse it. The second delegate
    /// given to NotifyEventHandle removes the notification by its handle.
    /// </summary>
    private void Expiration()
    {
        if (s_notifyConnectAuthExpirationCallbackHandle == null)
        {
            var addNotifyAuthExpirationOptions = new AddNotifyAuthExpirationOptions();

            // Set up to catch the notification that comes in when the connect token expires to
            // know when to log out.
            s_notifyConnectAuthExpirationCallbackHandle =
                new NotifyEventHandle(EOSManager.Instance.GetEOSPlatformInterface().GetConnectInterface()
                        .AddNotifyAuthExpiration(
                            ref addNotifyAuthExpirationOptions,
                            null,
                            (ref AuthExpirationCallbackInfo callbackInfo) =>
                            {
                                Debug.LogError("-------------CODE EXPIRED-------------");
                                // Re-login on expiry goes straight to LogIn, skipping StartLogin's
                                // logged-in check.
                                LogIn();
                            }), (ulong handle) =>
                    {
                        EOSManager.Instance
                            .GetEOSPlatformInterface().GetConnectInterface()?.RemoveNotifyAuthExpiration(handle);
                    });
        }
    }

    private IEnumerator ConnectSteamWithDelay()
    {
        yield return new WaitForSeconds(0.5f);
        // The handler receives the Connect login result, including InvalidUser for a Steam account
        // without a connect user.
        SteamManagerEOS.Instance.StartConnectLoginWithSteamSessionTicket(StartLoginWithLoginTypeAndTokenCallback);
    }

    private IEnumerator ConnectGOGWithDelay()
    {
        yield return new WaitForSeconds(1f);
        ConnectGOG();
    }

    private void ConnectGOG()
    {
    }
}
