/*
 * Runs the "send a friend request" confirmation dialog. SetFriendData stores the target name and
 * id and writes the question text. Send issues the invite request, shows an information popup
 * naming the player and closes. Cancel, or a click on the fade or cloud images, just closes.
 * Hiding always clears the cached name, id and label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class FriendsRequestPanel
    {
        private GameObject _friendRequestPanel;

        private Text _textRequestWithPlayerName;

        private Button _buttonCancel;
        private Button _buttonSend;

        private string _idCache;
        private string _nameCache;

        private Image _backgroundImage;
        private Image _panelImage;

        public FriendsRequestPanel(GameObject panel)
        {
            _friendRequestPanel = panel;

            _backgroundImage = _friendRequestPanel.transform.Find("Image_Fade").GetComponent<Image>();
            _panelImage = _friendRequestPanel.transform.Find("Panel_Cloud/Image_Cloud").GetComponent<Image>();

            // An EventTrigger is added at runtime, so a pointer click on the fade background
            // cancels the dialog like the cancel button.
            UnityEngine.EventSystems.EventTrigger trigger = _backgroundImage.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            UnityEngine.EventSystems.EventTrigger.Entry entry = new UnityEngine.EventSystems.EventTrigger.Entry() { eventID = UnityEngine.EventSystems.EventTriggerType.PointerClick };
            entry.callback.AddListener((eventData) => { OnClickCancel(); });
            trigger.triggers.Add(entry);

            // A click on the cloud image also cancels. Only the buttons drawn over it perform
            // other actions.
            UnityEngine.EventSystems.EventTrigger panelImageTrigger = _panelImage.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            UnityEngine.EventSystems.EventTrigger.Entry panelEntry = new UnityEngine.EventSystems.EventTrigger.Entry() { eventID = UnityEngine.EventSystems.EventTriggerType.PointerClick };
            panelEntry.callback.AddListener((eventData) => { OnClickCancel(); });
            panelImageTrigger.triggers.Add(panelEntry);

            _textRequestWithPlayerName = _friendRequestPanel.transform.Find("Panel_Cloud/Text_Label").GetComponent<Text>();

            _buttonSend = _friendRequestPanel.transform.Find("Panel_Cloud/Buttons/Button_Send").GetComponent<Button>();
            _buttonCancel = _friendRequestPanel.transform.Find("Panel_Cloud/Buttons/Button_Cancel").GetComponent<Button>();

            _buttonSend.onClick.AddListener(OnClickSend);
            _buttonCancel.onClick.AddListener(OnClickCancel);
        }

        /// <summary>
        /// The request and the popup text read the cached id and name before SetActive(false).
        /// Hiding clears both, so the dialog must close last.
        /// </summary>
        private void OnClickSend()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            MM_Client.NetworkManager.Request_SendFriendInvite(_idCache);
            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetCaller(InformationPopUp.CallerType.NONE);
            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetTextMessage("REQUEST WAS SENT TO PLAYER " + _nameCache);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INFORMATION);
            SetActive(false);
        }

        private void OnClickCancel()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            SetActive(false);
        }

        /// <summary>
        /// The arguments come in the order name then id. The label reads, for example, "Send Alex a
        /// friend request?".
        /// </summary>
        public void SetFriendData(string name, string id)
        {
            _idCache = id;
            _nameCache = name;
            _textRequestWithPlayerName.text = "Send " + name + " a friend request?";
        }

        /// <summary>
        /// Only hiding clears the data. Showing the dialog relies on SetFriendData having been
        /// called first.
        /// </summary>
        public void SetActive(bool value)
        {
            _friendRequestPanel.SetActive(value);

            if (!value)
                ClearData();
        }

        public void ClearData()
        {
            _idCache = string.Empty;
            _nameCache = string.Empty;
            _textRequestWithPlayerName.text = string.Empty;
        }
    }
}
