/*
 * Drives a repair screen for the player's current bird. Init finds the widgets under the
 * "RepairPopUp" object, wires three button handlers, subscribes to the current-bird change event
 * and hides the page. While the page is active, Update animates three dot images and refreshes the
 * health, energy and repair labels every frame. Show sets the fight entry fee and refreshes the
 * display and the program-energy label. Repairing spends current power equal to the missing
 * health, Fight is enabled only at full health, and Dispose undoes the event subscription and any
 * pending fight timer.
 */
using Facebook.Unity;
using Ionic.Zlib;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class RepairPopUp : UIElement
    {
        /// <summary>
        /// Hex RRGGBBAA values that SetTextColor returns for insertion into a rich-text color tag.
        /// </summary>
        private const string RED_TEXT_COLOR   = "FF0000FF";
        private const string YELLOW_TEXT_COLOR = "FFFF00FF";
        private const string GREEN_TEXT_COLOR  = "00FF00FF";

        private GameObject _canvas;
        private GameObject _page;
        private GameObject _heartDamaged;

        private Button _buttonHomeIcon;
        private Button _buttonFight;
        private Button _buttonRepair;

        private Text _textRepairScore;
        private Text _textHealth;
        private Text _textTapToRepair;
        private Text _textCrovnValue;
        private Text _textEntryFee;

        private Image _repairEnergyOn;
        private Image _healthSlider;

        RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Six waypoints given to RectsMoover together with the three dot rects that Init fills in.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[] {
        new Vector2(-209f, 388f),new Vector2(-141f, 456f), new Vector2(271f, 456f), new Vector2(271f, -434f), new Vector2(206f, -497f), new Vector2(-209f, -497f)
   };
        private float _timer = 9f;
        private GameObject DamagedLoopSound;
        private float _currentTime;

        /// <summary>
        /// Must run before any other member, because every method uses _page or the widgets found
        /// here; a child path that is not found makes the chained GetComponent call throw.
        /// </summary>
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("RepairPopUp");

            _buttonHomeIcon = _page.transform.Find("Panel_Right/Button_HomeIcon").GetComponent<Button>();
            _buttonRepair = _page.transform.Find("Panel_Right/Button_Repair").GetComponent<Button>();
            _buttonFight = _page.transform.Find("Panel_Right/Button_Fight").GetComponent<Button>();
            _textRepairScore = _page.transform.Find("Panel_Right/Text_RepairScore").GetComponent<Text>();
            _textHealth = _page.transform.Find("Panel_Right/Text_Health").GetComponent<Text>();

            _repairEnergyOn = _page.transform.Find("Panel_Right/Panel_Energy/Image_EnergyOn").GetComponent<Image>();

            _healthSlider = _page.transform.Find("Panel_Right/Image_HealthBack/Image_SliderHealth").GetComponent<Image>();
            _textEntryFee = _page.transform.Find("Panel_Right/Button_Fight/Text_DollarScoreEntryFee").GetComponent<Text>();

            _textCrovnValue = _page.transform.Find("Panel_Left/Text_CrownValue").GetComponent<Text>();

            _textTapToRepair = _page.transform.Find("Panel_Right/Text_TapToRepair").GetComponent<Text>();

            _heartDamaged = _page.transform.Find("Panel_Right/Image_HeartIcon").gameObject;


            _buttonHomeIcon.onClick.AddListener(OnClickHomeIcon);
            _buttonRepair.onClick.AddListener(OnClickRepair);
            _buttonFight.onClick.AddListener(OnClickFight);
            // The click animation stays off until OnClickFight turns it on.
            _buttonFight.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Dispose removes this subscription.
            MM_Client.PlayerManager.ChangeCurrentBirdEvent += OnChangeBirdEventHandler;
            // Starting hidden means Update does no work until Show activates the page.
            Hide();
        }
        public void Update()
        {
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
                // This refreshes the labels and sliders every frame, so changes made elsewhere
                // show up without an event.
                UpdateData();
            }
            if (_page.activeInHierarchy)
            {
                var bird = MM_Client.PlayerManager.GetCurrentBird;
                // The sound is started again whenever it is not playing and health is below max,
                // so it keeps sounding until the bird is fully repaired.
                if (bird.maxHealth != bird.currentHealth && !MM_Client.SoundManager.CheckIsSFxPlaying(Enumerators.SFXCode.DamagedBirdLoop))
                {
                    MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.DamagedBirdLoop, false);
                }
            }
        }
        public void Show()
        {
            _page.SetActive(true);
            MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.Workshop_screens, true);
            // The Fight button is shown only when GameManager reports at least one previous page.
            _buttonFight.gameObject.SetActive(MM_Client.GameManager.GetLastPagesCount() > 0 ? true : false);
            if (_buttonFight.gameObject.activeInHierarchy)
            {
                // The fee is the entered title's income times 3, or title 0's income times 6
                // against a boss. For example, income 500 gives 1500, which the float division
                // shows as "1.5K", and income 300 gives "900".
                float income = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].income * 3f;

                if (MM_Client.GameManager.enemyBirdForFight != null && MM_Client.GameManager.enemyBirdForFight.ownerName == "BOSS")
                {
                    income = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[0].income * 6f;
                }

                _textEntryFee.text = income > 999 ? (income / 1000) + "K" : income + "";
            }
            // UpdateData calls CheckMaxHealth again, so the Fight button state is set twice in
            // this sequence.
            CheckMaxHealth();
            UpdateData();
            CheckEnergy();
        }
        private void CheckEnergy()
        {
            // This "0/power" text stays when the bird has no program; it is red only if power is
            // negative.
            if (0 > MM_Client.PlayerManager.GetCurrentBird.power)
            {
                _textCrovnValue.text = "<size=50><color=#FF0000FF>" + 0 + "</color></size>/" + MM_Client.PlayerManager.GetCurrentBird.power;
            }
            else
            {
                _textCrovnValue.text = "<size=38><color=#FFFFFFFF>" + 0 + "</color></size>/" + MM_Client.PlayerManager.GetCurrentBird.power;
            }

            if (MM_Client.PlayerManager.GetCurrentBird.program == null)
            {
                return;
            }

            // Special moves are removed for bird types up to GM_3 before the cost is calculated,
            // so they do not count toward totalEnergyCost.
            FightProgramm tmpPogramm = new FightProgramm(MM_Client.PlayerManager.GetCurrentBird.program);
            //Remove special
            if (MM_Client.PlayerManager.GetCurrentBird.birdType <= Enumerators.BirdType.GM_3)
            {
                for (int i = 0; i < tmpPogramm.moves.Count; i++)
                {
                    if (tmpPogramm.moves[i].type == Enumerators.MoveType.Special)
                    {
                        tmpPogramm.moves.RemoveAt(i);
                        // Stepping back keeps the element that shifted into slot i from being
                        // skipped. With [Special, Special, X], removing index 0 moves the second
                        // Special to 0, and i returns to 0 to check it.
                        i--;
                    }
                }
            }
            tmpPogramm.CalculateProgram(MM_Client.PlayerManager.GetCurrentBird.birdType);

            // When the cost exceeds the bird's power, the cost is drawn larger and in red.
            if (tmpPogramm.totalEnergyCost > MM_Client.PlayerManager.GetCurrentBird.power)
            {

                _textCrovnValue.text = "<size=50><color=#FF0000FF>" + tmpPogramm.totalEnergyCost + "</color></size>/" + MM_Client.PlayerManager.GetCurrentBird.power;

            }
            else
            {
                _textCrovnValue.text = "<size=38><color=#FFFFFFFF>" + tmpPogramm.totalEnergyCost + "</color></size>/" + MM_Client.PlayerManager.GetCurrentBird.power;
            }
        }
        public void Hide()
        {
            _page.SetActive(false);
        }
        private void UpdateData()
        {
            // The bird is read from playerBirds by birdType cast to int, while the power clamp
            // below reads GetCurrentBird.
            Bird bird = MM_Client.PlayerManager.GetPlayerData.playerBirds[(int)MM_Client.PlayerManager.GetCurrentBird.birdType];

            int repairScore = bird.maxHealth - bird.currentHealth;
            if (MM_Client.PlayerManager.GetCurrentBird.currentPower < repairScore)
            {
                repairScore = MM_Client.PlayerManager.GetCurrentBird.currentPower;
            }

            // The label shows the full missing health, not the amount clamped by current power.
            _textRepairScore.text = (bird.maxHealth - bird.currentHealth).ToString();
            _textTapToRepair.enabled = bird.maxHealth - bird.currentHealth > 0 ? true : false;
            _buttonRepair.interactable = bird.maxHealth - bird.currentHealth > 0 ? true : false;


            // These guards avoid division by zero. For example, 30 of 120 health gives a fill of
            // 0.25, and Bird.GetColor picks the tint from that fraction.
            if (bird.maxHealth != 0)
            {
                _healthSlider.fillAmount = (float)bird.currentHealth / (float)bird.maxHealth;
                _healthSlider.color = Bird.GetColor(_healthSlider.fillAmount);
            }
            else
            {
                _healthSlider.fillAmount = 0;
            }

            if (bird.power != 0)
            {
                _repairEnergyOn.fillAmount = (float)bird.currentPower / (float)bird.power;
            }
            else
            {
                _repairEnergyOn.fillAmount = 0;
            }

            // The color depends on absolute health, not on the fraction of max.
            _textHealth.text = "<color=#" + SetTextColor(bird.currentHealth) + ">" + bird.currentHealth +
                "</color>/" + bird.maxHealth;

            _heartDamaged.transform.GetChild(0).GetComponent<Image>().color = Bird.GetColor(_healthSlider.fillAmount);
            CheckMaxHealth();
        }
        /// <summary>
        /// Below 40 is red, above 75 is green, and 40 to 75 inclusive is yellow. So 40 gives yellow
        /// and 76 gives green.
        /// </summary>
        private string SetTextColor(int value)
        {
            if (value < 40)
            {
                return RED_TEXT_COLOR;
            }
            if (value > 75)
            {
                return GREEN_TEXT_COLOR;
            }
            return YELLOW_TEXT_COLOR;
        }
        /// <summary>
        /// The payload is ignored; both refreshes read the new current bird from PlayerManager.
        /// </summary>
        public void OnChangeBirdEventHandler(object newData)
        {
            UpdateData();
            CheckEnergy();
        }

        #region Click Handler
        private void OnClickHomeIcon()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false);
            // This also stops the damaged-bird sound that Update started.
            MM_Client.SoundManager.RemoveAllSFx();

            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_REPAIR);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_WORKSHOP);
        }
        private void OnClickRepair()
        {
            // At full health there is nothing to repair.
            if (MM_Client.PlayerManager.GetCurrentBird.maxHealth == MM_Client.PlayerManager.GetCurrentBird.currentHealth)
            {
                return;
            }
            int repairScore = MM_Client.PlayerManager.GetCurrentBird.maxHealth - MM_Client.PlayerManager.GetCurrentBird.currentHealth;

            // Repair is all or nothing. With max 100, current 70 and power 20, the replenish popup
            // opens; with power 30, the missing 30 is passed to SetCurrentBirdHealth and 30 energy
            // is deducted.
            if (MM_Client.PlayerManager.GetCurrentBird.currentPower >= repairScore)
            {
                MM_Client.PlayerManager.SetCurrentBirdHealth(repairScore);
                MM_Client.PlayerManager.DecreaseEnergy(repairScore, true);
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.InstantlyrRepairingYourBird, false);
                CheckMaxHealth();
            }
            else
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_UNIT_AUTO_REPLENISH);
            }
            // This runs on both branches so the labels reflect the outcome right away.
            UpdateData();
        }
        private void OnClickFight()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.FightButton, false);
            // Navigation waits 0.2 through TimerManager, so the button animation and sound start
            // before the menu popup takes over.
            this._buttonFight.GetComponent<ButtonClickAnim>().enabled = true;

            MM_Client.TimerManager.AddTimer(OnClickFightCont, null, 0.2f);
        }
        /// <summary>
        /// The timer parameter is unused; the call is forwarded to the menu popup's globe handler.
        /// </summary>
        private void OnClickFightCont(object[] param)
        {
            ((MenuPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MENU)).OnClickGlobe(false);
        }
        #endregion




        /// <summary>
        /// This detaches from PlayerManager's event and cancels a pending fight callback so neither
        /// reaches this element later.
        /// </summary>
        public void Dispose()
        {
            MM_Client.PlayerManager.ChangeCurrentBirdEvent -= OnChangeBirdEventHandler;
            MM_Client.TimerManager.StopTimer(OnClickFightCont);
        }
        /// <summary>
        /// Fight is enabled only when the current bird's health equals its max.
        /// </summary>
        private void CheckMaxHealth()
        {
            if (MM_Client.PlayerManager.GetCurrentBird.maxHealth != MM_Client.PlayerManager.GetCurrentBird.currentHealth)
            {
                ((Button)_buttonFight).interactable = false;
            }
            else
            {
                ((Button)_buttonFight).interactable = true;
            }
        }
    }

}
