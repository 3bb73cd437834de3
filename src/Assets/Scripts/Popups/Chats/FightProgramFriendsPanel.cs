/*
 * Wraps a friend entry in the fight program popup. Clicking the entry shows a confirmation popup
 * and sends the fight program to that friend's cached id. UpdatePanel fills the name and id and
 * makes the entry clickable. ClearData empties it and makes it non-clickable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class FightProgramFriendsPanel
    {
        private GameObject _friendPanel;
        private Button _buttomFriend;
        private Text _textName;
        /// <summary>
        /// Holds the target id for SendFightProgramToServer. It is empty after ClearData.
        /// </summary>
        private string _idCache;

        private bool _isInUsed;

        public FightProgramFriendsPanel(GameObject fightProgramFriendsPanel)
        {
            _friendPanel = fightProgramFriendsPanel;
            _textName = fightProgramFriendsPanel.transform.Find("Image_FriendBackInfo/Text_Name").GetComponent<Text>();
            _buttomFriend = fightProgramFriendsPanel.GetComponent<Button>();
            _buttomFriend.onClick.AddListener(OnClickFriend);
        }

        /// <summary>
        /// The confirmation popup is configured and shown before the send call, so it appears
        /// whatever the server later answers.
        /// </summary>
        private void OnClickFriend()
        {
            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetCaller(InformationPopUp.CallerType.NONE);
            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetTextMessage("FIGHT PROGRAM SUCCESSFULLY SENT!");
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INFORMATION);
            ((FightProgramPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM)).SendFightProgramToServer(_idCache);
        }

        public void SetActive(bool value)
        {
            _friendPanel.SetActive(value);
        }

        /// <summary>
        /// Marks the entry as in use and clickable. Callers can then find free entries through
        /// IsInUse.
        /// </summary>
        public void UpdatePanel(string id, string name)
        {
            _textName.text = name;
            _idCache = id;
            _isInUsed = true;
            _buttomFriend.interactable = true;
        }

        public string GetIdCache()
        {
            return _idCache;
        }

        public bool IsInUse()
        {
            return _isInUsed;
        }

        /// <summary>
        /// The button is disabled as well, so a cleared entry cannot send a program to an empty id.
        /// </summary>
        public void ClearData()
        {
            _textName.text = string.Empty;
            _idCache = string.Empty;
            _isInUsed = false;
            _buttomFriend.interactable = false;
        }
    }
}
