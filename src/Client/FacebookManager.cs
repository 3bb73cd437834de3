/*
 * Wraps the Facebook SDK. Init starts FB, and either a session restored at startup or a successful
 * LogInFaceBook leads to a Graph API request for the user's id and names. DisplayUsername stores
 * that result, passes the id to PlayerManager and raises onLogIn(true). Outside the tutorial state
 * it also asks the server, through NetworkManager, to link the account. LogOut ends the SDK
 * session and raises onLogIn(false), and errors at each stage are only logged.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.UI;

namespace CockFighter.Client
{
    class FacebookManager : IFacebookManager, IService
    {

        public delegate void OnFacebookLogin(bool isLoggedIn);
        public event OnFacebookLogin onLogIn;
        #region Private Members
        bool isInited = false;
        IResult totalResult;
        #endregion

        #region Public Members
        public IResult TotalResult { get { return totalResult; } set { totalResult = value; } }
        /// <summary>
        /// Reads the SDK's login state on each access, not a cached flag.
        /// </summary>
        public bool IsLogedIn { get { return FB.IsLoggedIn; } }
        #endregion

        #region Service Members
        public void Init()
        {
            FB.Init(FacebookInited, OnHideUnity);
        }

        public void Update()
        {
        }

        public void FixedUpdate()
        {
        }

        #endregion

        #region Private Members
        /// <summary>
        /// Called by FB.Init; when the SDK already holds a logged-in session, the profile request
        /// starts without a new login.
        /// </summary>
        void FacebookInited()
        {

            MM_Client.DebugManager.Log("FacebookInited");
            if (FB.IsLoggedIn)
                DealWithFBMenus(true);
            MM_Client.DebugManager.Log(FB.IsLoggedIn.ToString());
        }

        public void OnLogInEvent(bool state)
        {
            if (onLogIn != null)
            {
                onLogIn(state);
            }
        }

        private void OnHideUnity(bool isGameShown)
        {
        }

        public void LogInFaceBook()
        {
            // Read permissions requested at login; AuthCallBack receives the outcome.
            var permissions = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(permissions, AuthCallBack);
        }

        /// <summary>
        /// A result with no error and no session falls into the not-logged-in branch and only logs.
        /// </summary>
        void AuthCallBack(IResult result)
        {
            if (result.Error != null)
            {
                MM_Client.DebugManager.Log(result.Error + " HAS ERROR");
            }
            else
            {
                if (FB.IsLoggedIn)
                {
                    DealWithFBMenus(FB.IsLoggedIn);
                    MM_Client.DebugManager.Log("FB is logged in");
                }
                else
                {

                    MM_Client.DebugManager.Log("FB is not logged in");
                }
            }
        }

        /// <summary>
        /// Requests last_name, first_name and id for /me whatever the argument, and hands the
        /// answer to DisplayUsername.
        /// </summary>
        void DealWithFBMenus(bool isLoggedIn)
        {
            FB.API("/me?fields=last_name,first_name,id", HttpMethod.GET, DisplayUsername);
        }

        void DisplayUsername(IResult result)
        {
            MM_Client.DebugManager.Log(result.Error + " ??");
            if (result.Error == null)
            {
                totalResult = result;
                MM_Client.DebugManager.Log(result.ResultDictionary["id"].ToString());
                MM_Client.PlayerManager.SetPlayerFBid(result.ResultDictionary["id"].ToString());
                if (onLogIn != null)
                {
                    onLogIn(true);
                }

                //to login server with fb:
                if (MM_Client.StateManager.AppState != Enumerators.ApplicationState.STATE_TUTORIAL)
                {
                    MM_Client.NetworkManager.Request_PlatformIntegration(Enumerators.PlatformIntegrationType.FB, result.ResultDictionary["id"].ToString());
                }
            }
            else
            {
                MM_Client.DebugManager.Log(result.Error);
            }
        }

        /// <summary>
        /// onLogIn(false) is raised even when no session was open.
        /// </summary>
        public void LogOut()
        {
            if (FB.IsLoggedIn)
                FB.LogOut();

            if (onLogIn != null)
                onLogIn(false);
        }
        #endregion
    }
}
