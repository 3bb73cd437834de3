using UnityEngine;
using UnityEngine.UI;
using static CockFighter.Client.MM_Client;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
	public class InformationPopUp : UIElement
	{
        #region Classes Methods
        private GameObject _canvas;

        private GameObject _popup;
        private GameObject _panelWager;
        private GameObject _buttonHolder;

        private Text _popupMessage;

        private CanvasGroup _tutorialCG;
		private Image _backgroundImage;
		private Image _panelImage;

        private Button _accaptButton;
        private Button _refuseButton;
        private Button _okButton;

        private CallerType _callerType = CallerType.NONE;
        private string _msgId;

        public enum CallerType
        {
            NONE,
            FRIENDSHIP,
            FIGHT_PROGRAM
        }

		public InformationPopUp()
		{
		}

		public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("InformationPopUp", false);

			_popupMessage = _popup.transform.Find("Panel_Cloud/Text_Label").GetComponent<Text>();
			_backgroundImage = _popup.transform.Find("Image_Fade").GetComponent<Image>();
			_panelImage = _popup.transform.Find("Panel_Cloud/Image_Cloud").GetComponent<Image>();

			EventTrigger trigger = _backgroundImage.gameObject.AddComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry() { eventID = EventTriggerType.PointerDown };
			entry.callback.AddListener((eventData) => { OnClickClose(); });
			trigger.triggers.Add(entry);

			EventTrigger panelTrigger = _panelImage.gameObject.AddComponent<EventTrigger>();
			EventTrigger.Entry panelEntry = new EventTrigger.Entry() { eventID = EventTriggerType.PointerDown };
			panelEntry.callback.AddListener((eventData) => { OnClickClose(); });
			panelTrigger.triggers.Add(panelEntry);

            _buttonHolder = _popup.transform.Find("Panel_Cloud/Buttons").gameObject;
            _accaptButton = _popup.transform.Find("Panel_Cloud/Buttons/Button_Accept").GetComponent<Button>();
            _refuseButton = _popup.transform.Find("Panel_Cloud/Buttons/Button_Refuse").GetComponent<Button>();
            _okButton = _popup.transform.Find("Panel_Cloud/Button_Ok").GetComponent<Button>();
            _panelWager = _popup.transform.Find("Panel_Cloud/Panel_Wager").gameObject;

            _accaptButton.onClick.RemoveAllListeners();
            _refuseButton.onClick.RemoveAllListeners();

            _buttonHolder.SetActive(false);

            _accaptButton.onClick.AddListener(OnclickAcceptButtonEventHandler);
            _refuseButton.onClick.AddListener(OnclickRefuseButtonEventHandler);
            _okButton.onClick.AddListener(OnClickClose);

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
            _callerType = CallerType.NONE;
            _popupMessage.gameObject.SetActive(true);
            _panelWager.SetActive(false);
        }

        public void SetTextMessage(string text)
        {
            _popupMessage.text = text;
            if (text == "Wager")
            {
                _popupMessage.gameObject.SetActive(false);
                _panelWager.SetActive(true);
            }
            else
            {
                _popupMessage.gameObject.SetActive(true);
                _panelWager.SetActive(false);
            }
        }

        public void DestroyPopUp()
        {
            MM_Client.UIManager.DestroyPage(_popup, Enumerators.UIElementEnum.POPUP_NOINTERNET);
        }

        public void SetSibling()
        {
            _popup.transform.SetAsLastSibling();
        }

        private void OnClickClose()
        {
            Hide();
        }

        private void OnclickAcceptButtonEventHandler()
        {
            switch (_callerType)
            {
                case CallerType.NONE:

                    break;

                case CallerType.FRIENDSHIP:
                    MM_Client.NetworkManager.Request_OnFriendInviteAction(_msgId, true);
                    break;
                case CallerType.FIGHT_PROGRAM:
                    if (MM_Client.PlayerManager.GetPlayerData.fightProgramms.Count >= Main.maxFightPrograms)
                    {
                        MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.MAX_FIGHT_PROGRAMS);
                        return;
                    }
                    else
                    {
                        MM_Client.NetworkManager.Request_OnGetProgramAction(_msgId, true);
                    }
                    break;
            }

            OnClickClose();
        }

        private void OnclickRefuseButtonEventHandler()
        {
            switch (_callerType)
            {
                case CallerType.NONE:

                    break;

                case CallerType.FRIENDSHIP:
                    MM_Client.NetworkManager.Request_OnFriendInviteAction(_msgId, false);
                    break;
                case CallerType.FIGHT_PROGRAM:
                    MM_Client.NetworkManager.Request_OnGetProgramAction(_msgId, false);
                    break;
            }

            OnClickClose();
        }

        public void SetCaller(CallerType type)
        {
            _callerType = type;

            switch (_callerType)
            {
                case CallerType.NONE:

                    _buttonHolder.SetActive(false);
                    _okButton.gameObject.SetActive(true);

                    break;

                case CallerType.FRIENDSHIP:
                case CallerType.FIGHT_PROGRAM:

                    _buttonHolder.SetActive(true);
                    _okButton.gameObject.SetActive(false);

                    break;
            }
        }

        public void SetMsgId(string msgId)
        {
            _msgId = msgId;
        }

        public void Dispose()
        {

        }
        #endregion
	}
}
