/*
 * Shows a colony information popup in one of two modes: a globe mode with the colony's picture and
 * a rewarded-ad button, and an entered-colony mode with the player's current bird and income from
 * titles. Init finds the child objects under the page by path, wires the click handlers and then
 * hides the page, so it must run before Show. Show fills the popup in entered-colony mode and
 * subscribes to the timer manager's server-time event, which Hide and Dispose remove again. Each
 * server-time tick reads the ad cooldown string and switches the expiry labels and the ad button's
 * look. Pressing the ad button starts a click animation, waits 0.2 seconds through a timer, then
 * shows a rewarded ad and stores the server time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace CockFighter.Client
{
    public class InformationAboutColonyChosenPopUp: UIElement
    {
        private GameObject _canvas;
        private GameObject _panelST_Text;
        private GameObject _page;
        private GameObject _birdBack;
        private GameObject _panelColonyPicture;
        /// <summary>
        /// Five colony pictures, filled by Init from children named Image_ColonyPicture1 to
        /// Image_ColonyPicture5. Indexes 0–4 match the wrapped index that SetInformation passes to
        /// ShowColonyPicture.
        /// </summary>
        private GameObject[] _colonyPicture = new GameObject[5];
        private GameObject _textTimeLebel;
        private BirdsPanel PanelBirdPlayer;
        private Text _colonyName;
        private Text _colonyCounter;
        private Text _incomeValue;
        private Text _textFcScore;
        private Text _textTimeExpires;
        private Text _textfree;
        private Text _textWatchVideo;
        private Button _buttonSettings;
        private Button _buttonGlobeIconGlobe;
        private Button _buttonFreeFC;
        private Image _fcImage;
        private Image _frontImage;
        /// <summary>
        /// Compared with the ad cooldown string. When the string equals this marker or is empty,
        /// the cooldown counts as over and the ad button is enabled.
        /// </summary>
        private const string STR_EMPTY = "<size=39><b><color=#FF0000FF>PROCESSING</color></b></size>";

        public InformationAboutColonyChosenPopUp()
        {
        }

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("InformationAboutColonyChosenPopUp");
            PanelBirdPlayer = new BirdsPanel(_page.transform.Find("Image_BirdBackYou/Panel_Bird").gameObject, false, false, false);
            _panelST_Text = _page.transform.Find("Panel_ColonyInfo/Panel_SponsorshipText").gameObject;
            _colonyName = _page.transform.Find("Panel_ColonyInfo/Text_NameColony").GetComponent<Text>();
            _colonyCounter = _page.transform.Find("Panel_ColonyInfo/Text_NumberColony").GetComponent<Text>();
            _incomeValue = _page.transform.Find("Panel_ColonyInfo/Panel_SponsorshipText/Text_IncomeValue").GetComponent<Text>();
            _birdBack = _page.transform.Find("Image_BirdBackYou").gameObject;
            _panelColonyPicture = _page.transform.Find("Panel_ColonyInfo/Panel_ColonyPicture").gameObject;
            _buttonSettings = _page.transform.Find("Button_Settings").GetComponent<Button>();
            _buttonGlobeIconGlobe = _page.transform.Find("Button_GlobeIconGlobe").GetComponent<Button>();
            _buttonFreeFC = _page.transform.Find("Button_FreeFC").GetComponent<Button>();
            _textFcScore = _page.transform.Find("Button_FreeFC/Text_FcScore").GetComponent<Text>();
            _textTimeExpires = _page.transform.Find("Button_FreeFC/Text_TimeExpires").GetComponent<Text>();
            _textTimeLebel = _page.transform.Find("Button_FreeFC/Text_ExpiresIn").gameObject;

            _buttonFreeFC.onClick.AddListener(OnClickFreeFC);
            _buttonSettings.onClick.AddListener(OnClickSettings);

            _textfree = _page.transform.Find("Button_FreeFC/Text_Free").GetComponent<Text>();
            _textWatchVideo = _page.transform.Find("Button_FreeFC/Text_WatchVideo").GetComponent<Text>();
            _fcImage = _page.transform.Find("Button_FreeFC/Image_Fc").GetComponent<Image>();
            _frontImage = _page.transform.Find("Button_FreeFC/FrontImage").GetComponent<Image>();

            // The click animation stays off until the button is pressed, and OnClickFreeFC
            // switches it on.
            _buttonFreeFC.GetComponent<ButtonClickAnim>().enabled = false;

            // OnClickGlobe ignores its argument, so the value passed here has no effect.
            _buttonGlobeIconGlobe.onClick.AddListener(()=> { OnClickGlobe(true); });
            // The child names are numbered from 1 while the array starts at 0, so child i goes
            // into slot i - 1.
            for (int i = 1; i < 6; i++)
            {
                _colonyPicture[i - 1] = _page.transform.Find("Panel_ColonyInfo/Panel_ColonyPicture/Image_ColonyPicture" + i).gameObject;
            }
            // The bird background gets a pointer-down EventTrigger, so touching it calls
            // OnClickBirdPopup.
            EventTrigger trigger = _birdBack.AddComponent<EventTrigger>();
            EventTrigger.Entry pointerEntry = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerDown
            };
            pointerEntry.callback.AddListener((eventData) => { OnClickBirdPopup(); });
            trigger.triggers.Add(pointerEntry);

            // Removing a handler that was never added does nothing, so hiding here before any Show
            // is harmless.
            Hide();
        }

        public void Update() { }

        public void Show()
        {
            _page.SetActive(true);
            SetInformation(0, false);
            // Runs the tick handler once right away, so the labels and button state match the
            // current cooldown before the first event arrives.
            OnServerTimeUpdate(MM_Client.TimerManager.ServerTime);
            MM_Client.TimerManager.ServerTimeUpdate += OnServerTimeUpdate;
        }

        public void Hide()
        {
            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
            _page.SetActive(false);
        }

        public void Dispose()
        {
            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
        }

        /// <summary>
        /// Shows only the picture at index i and hides the rest. An index outside 0–4 would go past
        /// the end of the array.
        /// </summary>
        public void ShowColonyPicture(int i)
        {
            foreach (var item in _colonyPicture)
            {
                item.SetActive(false);
            }
            _colonyPicture[i].SetActive(true);
        }

        /// <summary>
        /// Indexes above 4 wrap modulo 5. For example, i = 7 gives 7 - 7/5*5 = 2, which shows
        /// picture 2 and "COLONY 3" in globe mode. Negative indexes are not wrapped. When isGlobe
        /// is false, i is ignored for the text, and the entered colony ID picks the colony.
        /// </summary>
        public void SetInformation(int i, bool isGlobe = false)
        {
            if (i > 4)
            {
                i -= i / 5 * 5;
            }
            // Both sources are zero-based indexes, shown one-based. Colony 0 is displayed as
            // "COLONY 1".
            _colonyCounter.text = "COLONY " + ((isGlobe == true) ? i + 1 : MM_Client.GameManager.EnteredColonyID + 1).ToString(); ;
            _colonyName.text = MM_Client.PlayerManager.GetPlayerData.Colonies[(isGlobe == true) ? i : MM_Client.GameManager.EnteredColonyID].name;

            if (isGlobe == true)
            {
                PanelBirdPlayer.SetActive(false);
                _birdBack.SetActive(false);
                _panelColonyPicture.SetActive(true);
                _panelST_Text.gameObject.SetActive(false);
                ShowColonyPicture(i);
                _buttonGlobeIconGlobe.gameObject.SetActive(false);
                _buttonFreeFC.gameObject.SetActive(true);
            }
            else
            {
                _buttonFreeFC.gameObject.SetActive(false);
                _buttonGlobeIconGlobe.gameObject.SetActive(true);
                _panelST_Text.gameObject.SetActive(true);
                float incomeValue = 0;
                // isGlobe is always false in this branch, so the lookup always uses
                // EnteredColonyID.
                foreach (var item in MM_Client.PlayerManager.GetPlayerData.Colonies[(isGlobe == true) ? i : MM_Client.GameManager.EnteredColonyID].titles)
                {
                    // Only titles whose holder's name equals the player's name add to the income.
                    if (string.Equals(item.titleHolder.playerName, MM_Client.PlayerManager.GetPlayerData.playerName))
                    {
                        incomeValue = incomeValue + item.income;
                    }
                }
                // The cast applies before the multiplication, so the fraction is dropped first.
                // For example, 2.7 becomes 2, and 2 * 24 = 48.
                _incomeValue.text = Utilites.GetComaFormat((int)incomeValue * 24);
                Bird bird = MM_Client.PlayerManager.GetCurrentBird;
                PanelBirdPlayer.SetBirdStat(bird, -1, false, true);
                PanelBirdPlayer.SetActive(true);
                _birdBack.SetActive(true);
                _panelColonyPicture.SetActive(false);
            }
        }

        /// <summary>
        /// Enables the button with cyan text and white images, or disables it with everything
        /// tinted gray.
        /// </summary>
        void ButtonActivation(bool isActive)
        {
            if(isActive == true)
            {
                _buttonFreeFC.interactable = true;
                _textfree.color = Color.cyan;
                _textWatchVideo.color = Color.cyan;
                _textFcScore.color = Color.cyan;
                _fcImage.color = Color.white;
                _frontImage.color = Color.white;
            }
            else
            {
                _buttonFreeFC.interactable = false;
                _textfree.color = Color.gray;
                _textWatchVideo.color = Color.gray;
                _textFcScore.color = Color.gray;
                _fcImage.color = Color.gray;
                _frontImage.color = Color.gray;
            }
        }

        /// <summary>
        /// Stops all audio, plays the navigation sound, then opens the globe page, the menu popup
        /// and this popup in that order.
        /// </summary>
        public void OnClickGlobe(bool state)
        {
            MM_Client.SoundManager.StopAllMusicAndSound();
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            MM_Client.UIManager.ShowPage(Enumerators.UIElementEnum.PAGE_GLOBE_VIEW);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MENU);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN);
        }

        public void OnClickBirdPopup()
        {
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_PROGRAM);
        }

        private void OnClickSettings()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_SETTINGS);
        }

        private void OnClickFreeFC()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonFreeFC.GetComponent<ButtonClickAnim>().enabled = true;
            // The 0.2-second delay lets the click animation play before the ad opens. No
            // parameters are passed.
            MM_Client.TimerManager.AddTimer(OnClickFreeFCCont, null, 0.2f);
        }

        void OnClickFreeFCCont(object[] param)
        {
            MM_Client.ADManager.ShowAD(Enumerators.AdsType.REWARDED, Enumerators.AdsCaller.GET_FC_ADS);
            // Stores the current server time as the ad time, then disables the button. Later ticks
            // re-enable it once the cooldown string reports it has ended.
            MM_Client.PlayerManager.FCAdsTime = MM_Client.TimerManager.ServerTime;
            ButtonActivation(false);
        }

        private void OnServerTimeUpdate(DateTime serverTime)
        {
            string timer = MM_Client.ADManager.GetCooldownTime(Enumerators.AdsCaller.GET_FC_ADS);
            if (timer == STR_EMPTY || timer == string.Empty)
            {
                // Acts only while the expiry label is visible, so the labels are hidden and the
                // button enabled once, when the cooldown ends, not on every tick.
                if (_textTimeLebel.activeInHierarchy)
                {
                    _textTimeExpires.gameObject.SetActive(false);
                    _textTimeLebel.SetActive(false);
                    ButtonActivation(true);
                }
            }
            else
            {
                // Switches into the cooldown state only on the first tick that sees a running
                // timer. After that, each tick just refreshes the countdown text.
                if (!_textTimeLebel.activeInHierarchy)
                {
                    _textTimeExpires.gameObject.SetActive(true);
                    _textTimeLebel.SetActive(true);
                    ButtonActivation(false);
                }
                _textTimeExpires.text = timer;
            }
        }
    }
}
