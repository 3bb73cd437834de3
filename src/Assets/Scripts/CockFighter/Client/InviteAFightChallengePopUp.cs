/*
 * Drives a fight-challenge popup that shows two bird panels, name and score texts, and close,
 * change-bird, fight and matchup-stats buttons. Init must run before Show or Hide: it finds the
 * popup, caches its children by path, wires the click handlers, turns off three buttons' click
 * animations and leaves the popup hidden. Show and Hide only toggle the popup's active state.
 * Every click plays a sound; close also hides the popup, and each other button switches on its own
 * click animation.
 */
using UnityEngine;
using UnityEngine.UI;
using CockFighter.Enumerators;
using static CockFighter.Client.MM_Client;

namespace CockFighter.Client
{
	public class InviteAFightChallengePopUp : UIElement
	{
        #region Classes Methods
        private GameObject _canvas;

        private GameObject _popup;

        private Button _buttonClose;
        private Button _buttonChangeBird;
        private Button _buttonFight;
        private Button _buttonViewMatchupStats;

        private Image _imageSponsorCard;

        private Text _textNameYou;
        private Text _textNameOpponent;
        private Text _textDollarScore;
        private Text _textSponsorCardScore;
        private Text _textFcScore;
        private Text _textDollarEntryFeeScore;

        private BirdsPanel _panelBirdYou;
        private BirdsPanel _panelBirdOpponent;

        public InviteAFightChallengePopUp()
        {
        }

        public void Init()
        {
            // GameObject.Find only searches active objects, so the Canvas must be active when Init
            // runs.
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("InviteAFightChallengePopUp", false);

            // Paths are relative to the popup root; if a child is renamed or moved, transform.Find
            // returns null and the GetComponent call throws, stopping Init.
            _buttonClose = _popup.transform.Find("Left_Panel/Button_Close").GetComponent<Button>();
            _buttonChangeBird = _popup.transform.Find("Left_Panel/Button_ChangeBird").GetComponent<Button>();
            _buttonFight = _popup.transform.Find("Left_Panel/Button_Fight").GetComponent<Button>();
            _buttonViewMatchupStats = _popup.transform.Find("Left_Panel/Button_ViewMatchupStats").GetComponent<Button>();

            // Each side gets its own BirdsPanel, wrapping the Panel_Bird child under that side's
            // backdrop image.
            _panelBirdYou = new BirdsPanel(_popup.transform.Find("Left_Panel/Image_BirdBackYou/Panel_Bird").gameObject, false, false, false);
            _panelBirdOpponent = new BirdsPanel(_popup.transform.Find("Left_Panel/Image_BirdBackOpponent/Panel_Bird").gameObject, false, false, false);

            _textNameYou = _popup.transform.Find("Left_Panel/Text_NameYou").GetComponent<Text>();
            _textNameOpponent = _popup.transform.Find("Left_Panel/Text_NameOpponent").GetComponent<Text>();
            _textDollarScore = _popup.transform.Find("Left_Panel/Text_DollarScore").GetComponent<Text>();
            _textSponsorCardScore = _popup.transform.Find("Left_Panel/Text_SponsorCardScore").GetComponent<Text>();
            _textFcScore = _popup.transform.Find("Left_Panel/Text_FcScore").GetComponent<Text>();
            // This text sits under the fight button, not directly under Left_Panel.
            _textDollarEntryFeeScore = _popup.transform.Find("Left_Panel/Button_Fight/Text_DollarEntryFeeScore").GetComponent<Text>();

            _imageSponsorCard = _popup.transform.Find("Left_Panel/Panel_Crystal/Image_CrystalOn").GetComponent<Image>();

            _buttonClose.onClick.AddListener(OnClickClose);
            _buttonChangeBird.onClick.AddListener(OnClickChangeBird);
            _buttonFight.onClick.AddListener(OnClickFight);
            _buttonViewMatchupStats.onClick.AddListener(OnClickViewMatchupStats);

            // The animations start off and each click handler enables its own; this class never
            // disables them again, and the close button's animation is left as it is.
            _buttonChangeBird.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonFight.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonViewMatchupStats.GetComponent<ButtonClickAnim>().enabled = false;

            // Hiding last keeps the popup inactive until Show is called.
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

        private void OnClickClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            Hide();
        }

        private void OnClickFight()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.FightButton);
            _buttonFight.GetComponent<ButtonClickAnim>().enabled = true;
        }

        private void OnClickViewMatchupStats()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonViewMatchupStats.GetComponent<ButtonClickAnim>().enabled = true;
        }

        private void OnClickChangeBird()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonChangeBird.GetComponent<ButtonClickAnim>().enabled = true;
        }

        public void Dispose()
        {

        }
        #endregion
	}
}
