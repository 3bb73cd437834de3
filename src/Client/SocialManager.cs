/*
 * Wraps sign-in to the Play Games social platform. Init activates PlayGamesPlatform as Unity's
 * Social backend, and this must happen before LogIn or OnLogOut use Social.localUser or cast
 * Social.Active. LogIn authenticates asynchronously and, in the callback, stores or clears the
 * player's id in the player manager and may pass the user name to the tutorial popup. It then
 * raises IsLoginSuccess with the outcome. OnLogOut signs out, clears the stored id and raises
 * IsLoginSuccess with false.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

namespace CockFighter.Client
{
    public class SocialManager : ISocialManager, IService
    {
        public event Login IsLoginSuccess;

        public void Init()
        {
            PlayGamesPlatform.Activate();
        }

        public void Update()
        {

        }

        public void FixedUpdate()
        {

        }

        public void LogIn()
        {
            // An already authenticated user gets no callback, so IsLoginSuccess is not raised
            // again in that case.
            if (!Social.localUser.authenticated)
            {
                Social.localUser.Authenticate((bool success) =>
                {
                    // handle success or failure
                    if (success)
                    {
                        MM_Client.DebugManager.Log("GPG Login Sucess " + Social.localUser.userName);
                        // The id is stored only when login completes while the globe menu state is
                        // active; in other states the stored id is left unchanged.
                        if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_MENU_GLOBE)
                        {
                            MM_Client.PlayerManager.SetPlayerAndroidid(Social.localUser.id);
                        }

                        // During the tutorial the user name fills the name field, unless the
                        // retrieve-data popup is currently shown.
                        if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_TUTORIAL && !((RetrieveDataPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_RETRIEVE_DATA))._popup.activeInHierarchy)
                        {
                            ((TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL)).OnEndEditName(Social.localUser.userName);
                        }

                        if (IsLoginSuccess != null)
                        {
                            IsLoginSuccess.Invoke(true);
                        }
                    }
                    else
                    {
                        MM_Client.DebugManager.Log("Login failed");
                        MM_Client.PlayerManager.SetPlayerAndroidid(string.Empty);
                        if (IsLoginSuccess != null)
                        {
                            IsLoginSuccess.Invoke(false);
                        }
                    }
                });
            }
        }

        public void OnLogOut()
        {
            ((PlayGamesPlatform)Social.Active).SignOut();
            MM_Client.PlayerManager.SetPlayerAndroidid(string.Empty);
            if (IsLoginSuccess != null)
            {
                IsLoginSuccess.Invoke(false);
            }
        }
    }
}
