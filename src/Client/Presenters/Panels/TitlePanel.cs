/*
 * Presents one title slot whose construction index is cast to a title colour type. Clicking its
 * icon plays a sound and hides the title selection popup. It then hands that colour type, plus one
 * index picked at random from the list set by SetTitlesIndexes, to the invite-a-fight setup popup.
 * UpdateData writes the owned count into the score text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class TitlePanel
    {
        private GameObject _selfPanel;

        private Text _textScore;
        private Button _buttonSponsorshipTitleIcon;

        private int _titleIndex;
        /// <summary>
        /// Must hold at least one entry before the icon is clicked, since the click picks an
        /// element from it.
        /// </summary>
        private List<int> _titleIndexes;

        public TitlePanel(GameObject TitlePanel, int index)
        {
            _selfPanel = TitlePanel;
            _titleIndex = index;

            _buttonSponsorshipTitleIcon = TitlePanel.transform.Find("Button_SponsorshipTitleIcon").GetComponent<Button>();
            _textScore = TitlePanel.transform.Find("Text_Score").GetComponent<Text>();
            _titleIndexes = new List<int>();

            _buttonSponsorshipTitleIcon.onClick.AddListener(OnClickSponsorshipTitleIcon);
        }

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so with 4 stored indexes the pick
        /// is position 0 to 3.
        /// </summary>
        public void OnClickSponsorshipTitleIcon(){
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_SELECT_TITLE);

            ((InviteAFightSetupPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_SETUP))
                .SelectTitle(TitleTypeConverter(), _titleIndexes[UnityEngine.Random.Range(0, _titleIndexes.Count)]);
        }

        private Enumerators.TitlesColorType TitleTypeConverter()
        {
            return (Enumerators.TitlesColorType)_titleIndex;
        }

        /// <summary>
        /// Empties the list held so far, then keeps the caller's list object itself. Later changes
        /// the caller makes to that list are therefore seen here.
        /// </summary>
        public void SetTitlesIndexes(List<int> indexes)
        {
            _titleIndexes.Clear();
            _titleIndexes = indexes;
        }

        public void UpdateData(int colonyCount){
            // A count of 3 shows as "3 Owned".
            _textScore.text = colonyCount + " Owned";
        }

        public void SetActive(bool value)
        {
            _selfPanel.SetActive(value);
        }

        public bool IsActive()
        {
            return _selfPanel.activeInHierarchy;
        }

        public void SetXPosition(float xPos)
        {
        }

        public GameObject GetTextObj()
        {
            return _textScore.gameObject;
        }

        public GameObject GeBtnObj()
        {
            return _buttonSponsorshipTitleIcon.gameObject;
        }
    }
}
