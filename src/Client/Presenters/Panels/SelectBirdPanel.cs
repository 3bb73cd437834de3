/*
 * Presents one bird slot whose index, given at construction, is cast directly to a bird type.
 * Clicking its button plays a sound, hides the bird selection popup and passes that type to the
 * invite-a-fight setup popup. The remaining members let the owner show, hide and move the slot and
 * reach its button and score text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class SelectBirdPanel
    {
        private GameObject _selfPanel;

        private Text _textScore;
        private Button _buttonBird;

        private int _birdIndex;

        public SelectBirdPanel(GameObject birdPanel, int index)
        {
            _selfPanel = birdPanel;
            _birdIndex = index;

            _buttonBird = birdPanel.transform.Find("Button_Bird").GetComponent<Button>();
            _textScore = birdPanel.transform.Find("Text_Score").GetComponent<Text>();

            // The listener is added without removing earlier ones, so each instance should be
            // built once per panel object.
            _buttonBird.onClick.AddListener(OnClickBird);
        }

        public void OnClickBird(){
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_SELECT_BIRD);

            ((InviteAFightSetupPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_SETUP))
                .SelectBirdType(BirdTypeConverter());
        }

        /// <summary>
        /// The index must follow the enum's order: index 2 becomes BirdType value 2.
        /// </summary>
        private Enumerators.BirdType BirdTypeConverter(){
            return (Enumerators.BirdType) _birdIndex;
        }

        public void SetActive(bool value)
        {
            _selfPanel.SetActive(value);
        }

        public bool IsActive()
        {
            return _selfPanel.activeInHierarchy;
        }

        /// <summary>
        /// Only x changes; the current anchored y is read back and kept.
        /// </summary>
        public void SetXPosition(float xPos)
        {
            _selfPanel.GetComponent<RectTransform>().anchoredPosition = new Vector3(xPos, _selfPanel.GetComponent<RectTransform>().anchoredPosition.y);
        }

        public GameObject GetTextObj()
        {
            return _textScore.gameObject;
        }

        public GameObject GeBtnObj()
        {
            return _buttonBird.gameObject;
        }
    }
}
