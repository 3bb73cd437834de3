/*
 * Confirmation popup for leaving the current tournament. A press on the fade image or on Cancel
 * closes it, while Exit sends the leave request for the entered colony and then closes. Each
 * button plays a sound, enables its click animation and defers the real action by 0.2 seconds
 * through a timer, which Dispose cancels. While the popup is active, Update advances three dot
 * images along six fixed points through RectsMoover.
 */
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class ExitTournamentPopUp : UIElement
    {
        GameObject _canvas;
        GameObject _popup;

        Image _imageFade;

        Button _buttonCancel;
        Button _buttonExit;

        RectsMoover _dotsMoover;

        RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Six anchored points tracing the frame; the top-left and bottom-right corners are cut,
        /// with two points each.
        /// </summary>
        Vector2[] _dotsMovesPoint = new Vector2[]{new Vector2(-517, 226), new Vector2(-453, 291), new Vector2(442, 291),
                                                    new Vector2(442, -226), new Vector2(380, -291), new Vector2(-517, -291)};
        public ExitTournamentPopUp()
        {
        }

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("ExitTournamentPopUp");

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();

            EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerDown
            };
            // Pressing the fade image behaves exactly like Cancel, including the sound, the Cancel
            // button's animation and the delay.
            entry.callback.AddListener((eventData) => { OnClickCancel(); });
            trigger.triggers.Add(entry);

            _buttonCancel = _popup.transform.Find("Button_Cancel").GetComponent<Button>();
            _buttonExit = _popup.transform.Find("Button_Exit").GetComponent<Button>();

            _buttonCancel.onClick.AddListener(OnClickCancel);
            // The click animations stay off until a button is pressed; each handler enables its
            // animation for the 0.2-second delay before acting.
            _buttonCancel.GetComponent<ButtonClickAnim>().enabled = false;

            _buttonExit.onClick.AddListener(OnClickButtonExit);
            _buttonExit.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            Hide();
        }

        public void Update()
        {
            // The dots are not moved while the popup is inactive in the hierarchy.
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            _popup.SetActive(true);
        }

        public void Hide()
        {
            _popup.SetActive(false);
        }
        void OnClickCancel()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            _buttonCancel.GetComponent<ButtonClickAnim>().enabled = true;

            MM_Client.TimerManager.AddTimer(OnClickCancelCont, null, 0.2f);
        }
        void OnClickCancelCont(object[] param)
        {
            Hide();
        }

        void OnClickButtonExit()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);

            _buttonExit.GetComponent<ButtonClickAnim>().enabled = true;

            MM_Client.TimerManager.AddTimer(OnClickButtonExitCont, null, 0.2f);
        }

        void OnClickButtonExitCont(object[] param)
        {
            // Sends the entered colony's ID together with that colony's current tournament index,
            // read from the player's data by the same ID; Hide runs right after the request call
            // returns.
            MM_Client.NetworkManager.Request_ExitTournament(MM_Client.GameManager.EnteredColonyID, MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.index);
            Hide();
        }

        /// <summary>
        /// Cancels a pending delayed Cancel or Exit action so it cannot run after disposal.
        /// </summary>
        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(OnClickCancelCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonExitCont);
        }
    }
}
