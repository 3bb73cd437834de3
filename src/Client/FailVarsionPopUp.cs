/*
 * Popup with a single Update button that, after a sound and a 0.2-second click animation delay,
 * opens the URL held in Main.GooglePlay.
 */
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class FailVarsionPopUp : UIElement
    {
        GameObject _canvas;
        GameObject _popup;

        Button _buttonCollect;

        public FailVarsionPopUp()
        {
        }

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("FailVersionPopUp");

            _buttonCollect = _popup.transform.Find("Panel_Cloud/Button_Update").GetComponent<Button>();

            _buttonCollect.onClick.AddListener(OnClickButtonCollect);
            _buttonCollect.GetComponent<ButtonClickAnim>().enabled = false;

            Hide();
        }

        public void Update()
        {
        }

        public void Show()
        {
            _popup.SetActive(true);
        }

        public void Hide()
        {
            _popup.SetActive(false);
        }

        /// <summary>
        /// Asks the UI manager to destroy this popup's object under the POPUP_FAIL_VERSION key,
        /// unlike Hide, which only deactivates it.
        /// </summary>
        public void DestroyPopUp()
        {
            MM_Client.UIManager.DestroyPage(_popup, Enumerators.UIElementEnum.POPUP_FAIL_VERSION);
        }

        public void OnClickButtonCollect()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonCollect.GetComponent<ButtonClickAnim>().enabled = true;

            MM_Client.TimerManager.AddTimer(OnClickButtonCollectCont, null, 0.2f);
        }

        /// <summary>
        /// Opens the link through Application.OpenURL; the popup stays open afterwards.
        /// </summary>
        public void OnClickButtonCollectCont(object[] param)
        {
            Application.OpenURL(Main.GooglePlay);
        }

        /// <summary>
        /// Cancels the delayed link opening if it is still pending.
        /// </summary>
        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(OnClickButtonCollectCont);
        }
    }
}
