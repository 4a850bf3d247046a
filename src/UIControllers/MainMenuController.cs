using Epic.OnlineServices.Auth;
using PlayEveryWare.EpicOnlineServices;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace UIControllers
{
    /// <summary>
    /// Main menu. Selects Play, resets game values and sets the FSM to the main menu state. When
    /// the Epic store is active and nobody is signed in, it starts Epic sign-in.
    /// </summary>
    public class MainMenuController : UIController
    {
        [SerializeField] Button _playButton;

        public override void Start()
        {
            base.Start();
            // Gives controller navigation a starting button.
            _playButton.Select();

            StaticInstance<GameManager>.Instance.ResetValues();

            // The action screen state is left untouched. Any other state is moved to the FSM state
            // found by the main menu scene name.
            if (StaticInstance<GameManager>.Instance.CurrentState!= GameStates.ActionScreen)
            {
                StaticInstance<GameManager>.Instance.SetFSMState(StaticInstance<GameManager>.Instance.GetFSMStateName(Scenes.MainMenu.ToString()));
            }
            // Restores normal time in case the game was left paused before returning here.
            Time.timeScale = 1f;
            StaticInstance<TransitionSystem>.Instance.ResetMaterial();
            _eventSystem.enabled = true;

            #region DLC TEMPORAL
            if (StaticInstance<ShopSelector>.Instance.CurrentShop==ShopSelector.Shops.Epic)
            {
                if (!EOSLoginController.Instance.CheckIfLoggedIn())
                {
                    LogInEpic();
                }
            }
            #endregion

            print(EOSManager.Instance.GetEOSP2PInterface().ToString());
        }

        private void LogInEpic()
        {
            LoginCredentialType type = LoginCredentialType.ExchangeCode;

            string[] args = Environment.GetCommandLineArgs();
            string passwordPrefix = "-AUTH_PASSWORD=";
            string usernamePrefix = "-epicusername=";

            for(int i = 0; i < args.Length; i++)
            {
                if(args[i].Contains(passwordPrefix))
                {
                    string password = args[i].Substring(args[i].IndexOf(passwordPrefix) + passwordPrefix.Length);
                }
                if(args[i].Contains(usernamePrefix))
                {
                    Debug.Log(args[i].Substring(args[i].IndexOf(usernamePrefix) + usernamePrefix.Length));
                }
            }

            Debug.LogError("Current Deployment ID = " + EOSManager.Instance.GetDeploymentID());

            string id = "";
            // Get the authentication token passed in by the launcher
            var epicLauncherArgs = EOSManager.Instance.GetCommandLineArgsFromEpicLauncher();
            // Exchange-code login uses the auth password that the Epic launcher passes on the
            // command line.
            string token = epicLauncherArgs.authPassword;

            EOSManager.Instance.StartLoginWithLoginTypeAndToken(type, id, token, StartLoginWithLoginTypeAndTokenCallback);
        }

        /// <summary>
        /// Called when login has finished.
        /// Checks the result, shows PIN grant information, links the external account with the continuance token when needed,
        /// and starts the connect login on success.
        /// </summary>
        /// <param name="loginCallbackInfo">Callback structure with login results from EOS.</param>
        public void StartLoginWithLoginTypeAndTokenCallback(LoginCallbackInfo loginCallbackInfo)
        {
            // Check if the request is MFA Request.
            if (loginCallbackInfo.ResultCode == Epic.OnlineServices.Result.AuthMFARequired)
            {
                Debug.LogError("MFA Authentication not supported in sample. [" + loginCallbackInfo.ResultCode + "]");
            }

            // Pin Grant flow.
            else if (loginCallbackInfo.ResultCode == Epic.OnlineServices.Result.AuthPinGrantCode)
            {
                Debug.LogError("------------PIN GRANT------------");
                Debug.LogError("External account is not connected to an Epic Account. Use link below");
                Debug.LogError("URL: " + loginCallbackInfo.PinGrantInfo?.VerificationURI);
                Debug.LogError("CODE: " + loginCallbackInfo.PinGrantInfo?.UserCode);
                Debug.LogError("---------------------------------");
            }

            // Successful Login.
            else if (loginCallbackInfo.ResultCode == Epic.OnlineServices.Result.Success)
            {
                // Auth login alone is not enough; a Connect login must follow for the game's
                // online features.
                StartConnectLoginWithLoginCallbackInfo(loginCallbackInfo);
            }

            // External account not found, we need to do Account Linking with Continuance Token.
            else if (loginCallbackInfo.ResultCode == Epic.OnlineServices.Result.InvalidUser)
            {
                Debug.LogError("Trying Auth link with external account: " + loginCallbackInfo.ContinuanceToken);

                // Trying to do Auth Link With Continuance Token.
                EOSManager.Instance.AuthLinkExternalAccountWithContinuanceToken(loginCallbackInfo.ContinuanceToken, Epic.OnlineServices.Auth.LinkAccountFlags.NoFlags, (linkAccountCallbackInfo) =>
                {
                    if (linkAccountCallbackInfo.ResultCode == Epic.OnlineServices.Result.Success)
                    {
                        // After linking, the original login callback info is reused for the
                        // Connect login.
                        StartConnectLoginWithLoginCallbackInfo(loginCallbackInfo);
                    }
                    else
                    {
                        Debug.LogError("Error Doing AuthLink with continuance token in. [" + linkAccountCallbackInfo.ResultCode + "]");
                    }
                });
            }
            else
            {
                Debug.LogError("Error logging in. [" + loginCallbackInfo.ResultCode + "]");
            }

            // Runs after every branch, so the InvalidUser path logs this failure even if the later
            // link succeeds.
            if (loginCallbackInfo.ResultCode != Epic.OnlineServices.Result.Success)
            {
                Debug.LogError("Failed to login");
            }
        }

        /// <summary>
        /// Connect login with the Epic account. If no Connect user exists yet, one is created from
        /// the continuance token and the login is retried once.
        /// </summary>
        private void StartConnectLoginWithLoginCallbackInfo(LoginCallbackInfo loginCallbackInfo)
        {
            EOSManager.Instance.StartConnectLoginWithEpicAccount(loginCallbackInfo.LocalUserId, (connectLoginCallbackInfo) =>
            {
                if (connectLoginCallbackInfo.ResultCode == Epic.OnlineServices.Result.Success)
                {
                    Debug.Log("Connect Login Successful. [" + connectLoginCallbackInfo.ResultCode + "]");
                }
                else if (connectLoginCallbackInfo.ResultCode == Epic.OnlineServices.Result.InvalidUser)
                {
                    EOSManager.Instance.CreateConnectUserWithContinuanceToken(connectLoginCallbackInfo.ContinuanceToken, (createUserCallbackInfo) => {
                        print("Creating new connect user");
                        // The retry's result is what gets logged.
                        EOSManager.Instance.StartConnectLoginWithEpicAccount(loginCallbackInfo.LocalUserId, (retryConnectLoginCallbackInfo) =>
                        {
                            if (retryConnectLoginCallbackInfo.ResultCode == Epic.OnlineServices.Result.Success)
                            {
                                Debug.Log("Connect login complete");
                            }
                            else
                            {
                                Debug.LogError("Connect login failed");
                            }
                        });
                    });
                }
            });
        }
    }
}
