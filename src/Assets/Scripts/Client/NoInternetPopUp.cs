/*
 * Shows a no-connection popup whose Try Again button asks Main to check the connection again.
 * While the popup is shown, it hides a tutorial popup by setting its CanvasGroup alpha to 0. Hide
 * restores the alpha only when no wait popup is active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class NoInternetPopUp : UIElement
    {
        //---------------------------------------------------------------------
        // Variables
        //---------------------------------------------------------------------
        GameObject _canvas;
        GameObject _popup;
        GameObject _popUp;

        Button _buttonTryAgain;

        CanvasGroup _tutorialCG;
        //---------------------------------------------------------------------
        // PUBLIC FUNCTIONS
        //---------------------------------------------------------------------
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("NoInternetPopUp", false);

            _buttonTryAgain = _popup.transform.Find("Panel_Cloud/Button_TryAgain").GetComponent<Button>();

            // The wait and tutorial popups are searched for only here, so they are captured only
            // if their clones already exist under Canvas when Init runs.
            Transform popUp = _canvas.transform.Find("WaitPopUp(Clone)");
            if (popUp != null)
            {
                _popUp = popUp.gameObject;
            }

            Transform tutorialTransform = _canvas.transform.Find("GameTutorialPopUp(Clone)");
            
            if (tutorialTransform != null)
            {
                _tutorialCG = tutorialTransform.GetComponent<CanvasGroup>();
            }

            _buttonTryAgain.onClick.AddListener(CheckInternet);
            Hide();

            // The connection check starts only after the popup has been hidden and the button
            // wired.
            Main.Instance.CheckInternetConnection();
        }

        public void Update()
        {
        }

        public void Show()
        {
            MM_Client.DebugManager.Log("ShowNoInternet");

            if (_tutorialCG != null)
            {
                _tutorialCG.alpha = 0;
            }
            _popup.SetActive(true);
        }

        public void Hide()
        {
            // Keeps the tutorial invisible while a wait popup is still active, so closing this
            // popup does not reveal the tutorial over the wait screen.
            if (_tutorialCG != null && (_popUp == null || !_popUp.activeSelf))
            {
                _tutorialCG.alpha = 1F;
            }

            _popup.SetActive(false);
        }

        public void DestroyPopUp()
        {
            MM_Client.UIManager.DestroyPage(_popup, Enumerators.UIElementEnum.POPUP_NOINTERNET);
        }

        public void SetSibling()
        {
            // As the last sibling, the popup is drawn above the other children of its parent in
            // the Unity UI.
            _popup.transform.SetAsLastSibling();
        }

        //---------------------------------------------------------------------
        // EVENT HANDLERS
        //---------------------------------------------------------------------
        private void CheckInternet()
        {
            // No button sound is played while the application is still in the loading state.
            if (MM_Client.StateManager.AppState != Enumerators.ApplicationState.STATE_LOADING)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            }
            
            // A new check is requested only when Main reports no connection.
            if (!Main.Instance.InternetConnection)
            {
                Main.Instance.CheckInternetConnection();
            }
        }			

        public void Dispose ()
        {
        }
    }

}
