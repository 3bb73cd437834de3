/*
 * Represents one friend row in the messages popup, in one of two looks chosen by the popup's
 * action type. In send-message mode the row shows a selection toggle. Toggling reports the row to
 * the popup's removal list through OnSelectMessage. In the other modes the row shows an invite
 * style without the toggle. When the popup is in fight-invite mode, a click opens the fight setup
 * popup for this friend and requests the filter data. Only rows flagged as friends react to clicks
 * at all.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class FriendsPanel
    {
        private GameObject _friendPanel;
        private GameObject _inviteStylePanel;
        private GameObject _friensStylePanel;

        private Text _textInviteName;
        private Text _textFriendName;
        private Toggle _toggleSelection;
        private Button _buttomFriend;

        /// <summary>
        /// Only rows flagged as friends respond to clicks in OnClickFriend.
        /// </summary>
        private bool _isFriend;
        private bool _isInUsed;
        private string _idCache;

        public FriendsPanel(GameObject friendPanel)
        {
            _friendPanel = friendPanel;

            _inviteStylePanel = friendPanel.transform.Find("InvitePanelStyle").gameObject;
            _friensStylePanel = friendPanel.transform.Find("FriendMessagePanel").gameObject;

            _textInviteName = _inviteStylePanel.transform.Find("Image_FriendBackInfo/Text_Name").GetComponent<Text>();
            _textFriendName = _friensStylePanel.transform.Find("Image_FriendBackInfo/Text_Name").GetComponent<Text>();

            _toggleSelection = friendPanel.transform.Find("Toggle_Selection").GetComponent<Toggle>();

            _buttomFriend = friendPanel.GetComponent<Button>();
            _buttomFriend.interactable = true;
            _buttomFriend.onClick.AddListener(OnClickFriend);
            // Every change of the toggle goes through OnSelectMessage. This includes changes made
            // from code by OnClickFriend and Deselect.
            _toggleSelection.onValueChanged.AddListener(OnSelectMessage);
        }

        /// <summary>
        /// True adds this row to the messages popup's removal list and false removes it, each with
        /// its own sound.
        /// </summary>
        public void OnSelectMessage(bool isSelect)
        {
            if (isSelect)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
                ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).AddFriendToRemoveList(this, true);
            }
            else
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
                ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).AddFriendToRemoveList(this, false);
            }
        }

        /// <summary>
        /// ClearData also hides the panel, so the first line repeats that step. The toggle state is
        /// left as it is.
        /// </summary>
        public void DeleteMsg()
        {
            _friendPanel.SetActive(false);
            ClearData();
        }

        private void OnClickFriend()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            if (_isFriend)
            {
                // In fight-invite mode the friends list is closed and the setup popup is shown
                // before it receives this friend's id and name. The filter request then goes out
                // for the same id.
                if (((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).typeOfAction == Enumerators.TypeOfMessagePopupAction.SEND_FIGHT_INVITE)
                {
                    ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).ActivateFriendsPanel(false);
                    MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_SETUP);
                    ((InviteAFightSetupPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_SETUP)).SetBaseInviteInformation(_idCache, _textInviteName.text);
                    SendRequestOfBirdsAndTitles();
                }
                else
                {
                    // In any other mode a click flips the selection toggle. The toggle's listener
                    // then updates the removal list.
                    _toggleSelection.isOn = !_toggleSelection.isOn;
                }
            }
        }

        public void SetFriendship(bool isFriend)
        {
            _isFriend = isFriend;
        }

        public bool GetIsFriendButtonValue()
        {
            return _isFriend;
        }

        /// <summary>
        /// SEND_MESSAGE shows the toggle and the friend-message look. Every other action type hides
        /// the toggle and shows the invite look.
        /// </summary>
        public void SetActive(bool value, Enumerators.TypeOfMessagePopupAction actionType)
        {
            _friendPanel.SetActive(value);

            if (actionType == Enumerators.TypeOfMessagePopupAction.SEND_MESSAGE)
            {
                _toggleSelection.gameObject.SetActive(true);
                _inviteStylePanel.SetActive(false);
                _friensStylePanel.SetActive(true);
            }
            else
            {
                _toggleSelection.gameObject.SetActive(false);
                _inviteStylePanel.SetActive(true);
                _friensStylePanel.SetActive(false);
            }
        }

        /// <summary>
        /// Both name labels get the same name, so the row reads correctly in either look. isFriend
        /// defaults to false, which leaves the row unclickable unless the caller passes true.
        /// </summary>
        public void UpdatePanel(string id, string name, bool isFriend = false)
        {
            _friendPanel.SetActive(true);

            _textInviteName.text = name;
            _textFriendName.text = name;

            _isFriend = isFriend;
            _idCache = id;
            _isInUsed = true;

            // Deselect sets the toggle to off. If it was on, the value-changed listener fires,
            // plays the cancel sound and removes this row from the removal list.
            Deselect();
        }

        /// <summary>
        /// The toggle is not reset here, so a row that was selected keeps that state until
        /// UpdatePanel deselects it.
        /// </summary>
        public void ClearData()
        {
            _friendPanel.SetActive(false);

            _textInviteName.text = string.Empty;
            _textFriendName.text = string.Empty;

            _idCache = string.Empty;
            _isFriend = false;
            _isInUsed = false;
        }

        public string GetIdCache()
        {
            return _idCache;
        }

        public bool IsInUse()
        {
            return _isInUsed;
        }

        public void Deselect()
        {
            _toggleSelection.isOn = false;
        }

        /// <summary>
        /// Asks the server for invite-a-fight filter data, namely birds and titles, for the cached
        /// friend id.
        /// </summary>
        private void SendRequestOfBirdsAndTitles()
        {
            MM_Client.NetworkManager.Request_GetInviteAFightFilter(_idCache);
        }

        public Transform GetPanelTransform()
        {
            return _friendPanel.transform;
        }
    }
}
