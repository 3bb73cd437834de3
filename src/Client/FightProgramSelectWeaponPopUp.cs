/*
 * Drives the popup in which the player chooses the weapon or defensive move for one slot of the
 * selected fight program. Show titles the popup with the one-based slot number and opens the
 * attack tab with the machine gun chosen. Toggles and the attack/defend tabs update a nested
 * WeaponPanel, which displays the move's stats and keeps its own copy of that move. Select plays a
 * click animation, then after a 0.2-second timer stores that copy into PlayerManager.SelectProgram
 * at SelectProgramMoveNum. It then either commits the move at once (dodge) or opens the target
 * popup. Update animates the border dots and the flashing highlight of the chosen toggle each
 * frame.
 */
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class FightProgramSelectWeaponPopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _popup;

        private CanvasGroup _cgDefend;
        private CanvasGroup _cgWeapon;

        private Text _textTitle;
        private Text _textSpecialCost;

        private Button _buttonSelect;
        private Button _buttonClose;
        private Button _buttonAttack;
        private Button _buttonDefend;

        private GameObject _imageAttackOn;
        private GameObject _imageAttackOff;
        private GameObject _imageDefendOn;
        private GameObject _imageDefendOff;
        private GameObject _imageFadeAttack;
        private GameObject _imageFadeDefend;

        private Toggle _toggleMachineGun;
        private Toggle _toggleMissiles;
        private Toggle _toggleCannon;
        private Toggle _toggleMelee;
        private Toggle _toggleSpecial;
        private Toggle _toggleGarlingGun;
        private Toggle _toggleShield;
        private Toggle _toggleDodge;

        /// <summary>
        /// Highlight image of the chosen toggle. Update pulses its alpha, and it is replaced
        /// whenever a toggle changes.
        /// </summary>
        private Image _selectFlashingImage;
        /// <summary>
        /// Direction of the pulse: false while alpha rises, true while it falls.
        /// </summary>
        private bool _alphaBack;

        /// <summary>
        /// Shows the stats of the currently chosen move; OnClickSelectCont takes the move to store
        /// from it.
        /// </summary>
        public WeaponPanel _panelWapon;


        RectsMoover _dotsMoover;
        RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Path points handed to RectsMoover together with the three dot rects found in FillUI.
        /// </summary>
        Vector2[] _dotsMovesPoint = new Vector2[6]
        {
            new Vector2(-680, 398.5f),
            new Vector2(-612.5f, 466),
            new Vector2(679.5f, 466),
            new Vector2(679.5f, -424),
            new Vector2( 613.5f, -491),
            new Vector2(-680, -491)
        };


        /// <summary>
        /// FillUI must run before Hide and before any Show or Update, since those use the fields it
        /// fills.
        /// </summary>
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("FightProgramSelectWeaponPopUp");

            FillUI();
            Hide();
        }

        public void Update()
        {
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }

            // Pulses the highlight between alpha 0.2 and 1 at 2 units per second of unscaled time,
            // so it keeps animating when Time.timeScale is 0. For example, rising from 0.2 to 1
            // takes 0.4 seconds, then the direction flips.
            if (_selectFlashingImage != null)
            {
                if (!_alphaBack)
                {
                    _selectFlashingImage.color += new Color(0, 0, 0, Time.unscaledDeltaTime * 2);
                    if (_selectFlashingImage.color.a >= 1)
                    {
                        _alphaBack = true;
                    }
                }
                else if (_alphaBack)
                {
                    _selectFlashingImage.color -= new Color(0, 0, 0, Time.unscaledDeltaTime * 2);
                    if (_selectFlashingImage.color.a <= 0.2f)
                    {
                        _alphaBack = false;
                    }
                }
            }

            // The Special toggle is shown only for bird types whose enum value is above 2. Because
            // this runs every frame, the toggle follows the current bird.
            if ((int)MM_Client.PlayerManager.GetCurrentBird.birdType > 2)
            {
                _toggleSpecial.gameObject.SetActive(true);
            }
            else
            {
                _toggleSpecial.gameObject.SetActive(false);
            }
        }

        public void Show()
        {
            // SelectProgramMoveNum is zero-based, so index 0 is shown as move 1.
            _textTitle.text = "select <color=#16FCFAFF>move " + (MM_Client.PlayerManager.SelectProgramMoveNum + 1) + "</color>";
            // Every opening resets to the attack tab with the machine gun selected, whatever was
            // chosen the last time.
            OnClickAttack();
            // The energy cost label is refreshed only while the Special toggle is active, which
            // Update decides from the bird type.
            if (_toggleSpecial.gameObject.activeSelf)
            {
                _textSpecialCost.text = Move.GetMoveType(Enumerators.MoveType.Special.ToString(), MM_Client.PlayerManager.GetCurrentBird.birdType).EnergyCost.ToString();
            }
            _popup.SetActive(true);
        }

        public void Hide()
        {
            _popup.SetActive(false);
        }

        private void OnClickSelect()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            // Enables the click animation, which FillUI disables, and defers the real work by 0.2
            // seconds through TimerManager. Dispose stops this timer if it is still pending.
            _buttonSelect.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickSelectCont, null, 0.2f);
        }
        private void OnClickSelectCont(object[] param)
        {
            // The first stored move creates the program with it, passing 0 as the second argument.
            // After that, moves are added at the current slot index.
            if (MM_Client.PlayerManager.SelectProgram == null)
            {
                MM_Client.PlayerManager.SelectProgram = new FightProgramm(_panelWapon.GetMove(), 0);
            }
            else
            {
                MM_Client.PlayerManager.SelectProgram.AddMove(_panelWapon.GetMove(), MM_Client.PlayerManager.SelectProgramMoveNum);
            }

            // A dodge needs no target, so it is committed straight away. Any other move, shield
            // included, gets BODY as its default target and goes on to the target popup, whose
            // Show reads this same slot.
            if (_toggleDodge.isOn)
            {
                MM_Client.PlayerManager.AddMoveToFightProgram();
                Hide();
            }
            else
            {
                // Hide comes before ShowPopup here, so this popup is closed before the target
                // popup opens.
                Hide();
                MM_Client.PlayerManager.SelectProgram.moves[MM_Client.PlayerManager.SelectProgramMoveNum].targetType = Enumerators.TargetType.BODY;
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM_SELECT_TARGET);
            }
        }
        /// <summary>
        /// Runs for every value change, both on and off, including the changes ToggleOnWeapon and
        /// ToggleOnShield make by setting isOn.
        /// </summary>
        private void OnChangeToggle(Toggle toggle)
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            // The toggle's first child is its highlight image; setting its alpha to 1 restarts the
            // pulse from full.
            _selectFlashingImage = toggle.transform.GetChild(0).GetComponent<Image>();
            _selectFlashingImage.color = new Color(1, 1, 1, 1);

            // The move type is the text after the first underscore in the toggle's name, so
            // Toggle_MachineGun yields MachineGun. Weapon toggles have a Panel_Weapon/Image_Weapon
            // child. Defensive ones use Panel_Defend/Image_Defend and pass isDef true, which hides
            // the shot stats.
            if (toggle.transform.Find("Panel_Weapon/Image_Weapon") != null)
            {
                _panelWapon.SetWeapon(Move.GetMoveType(toggle.name.Split('_')[1].ToString(), MM_Client.PlayerManager.GetCurrentBird.birdType), 
                    toggle.transform.Find("Panel_Weapon/Image_Weapon").GetComponent<Image>().sprite);
            }
            else
            {
                _panelWapon.SetWeapon(Move.GetMoveType(toggle.name.Split('_')[1].ToString(), MM_Client.PlayerManager.GetCurrentBird.birdType), 
                    toggle.transform.Find("Panel_Defend/Image_Defend").GetComponent<Image>().sprite, true);
            }
        }

        private void OnClickClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            Hide();
        }

        private void OnClickAttack()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            // Swaps the tab images so Attack shows as on and Defend as off, and puts the fade
            // image over the defend list only.
            _imageAttackOff.SetActive(false);
            _imageDefendOn.SetActive(false);
            _imageAttackOn.SetActive(true);
            _imageDefendOff.SetActive(true);
            _imageFadeDefend.SetActive(true);
            _imageFadeAttack.SetActive(false);
            // The inactive list is dimmed to 0.31 alpha and its ScrollRect disabled, so only the
            // active list scrolls. SetAsLastSibling draws the active list above the other.
            _cgWeapon.alpha = 1.0f;
            _cgDefend.alpha = 0.31f;

            _cgWeapon.GetComponent<ScrollRect>().enabled = true;
            _cgDefend.GetComponent<ScrollRect>().enabled = false;
            _cgWeapon.transform.SetAsLastSibling();
            // Setting isOn fires OnChangeToggle for each toggle whose value changes, and each of
            // those calls may update the panel. The explicit SetWeapon afterwards leaves the panel
            // on the machine gun, whatever order those callbacks ran in.
            ToggleOnWeapon(Enumerators.MoveType.MachineGun);
            _panelWapon.SetWeapon(Move.GetMoveType(_toggleMachineGun.name.Split('_')[1].ToString(), MM_Client.PlayerManager.GetCurrentBird.birdType), 
                _toggleMachineGun.transform.Find("Panel_Weapon/Image_Weapon").GetComponent<Image>().sprite);
        }
        private void OnClickDefend()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _imageAttackOff.SetActive(true);
            _imageDefendOn.SetActive(true);
            _imageAttackOn.SetActive(false);
            _imageDefendOff.SetActive(false);
            _imageFadeDefend.SetActive(false);
            _imageFadeAttack.SetActive(true);
            _cgDefend.alpha = 1.0f;
            _cgWeapon.alpha = 0.31f;

            _cgWeapon.GetComponent<ScrollRect>().enabled = false;
            // Resets the attack list's content to y 0, keeping its x, so the list starts at the
            // top when the attack tab is shown again.
            _cgWeapon.GetComponent<ScrollRect>().content.localPosition = new Vector3(_cgWeapon.GetComponent<ScrollRect>().content.localPosition.x, 0.0f);
            _cgDefend.GetComponent<ScrollRect>().enabled = true;
            _cgDefend.transform.SetAsLastSibling();
            // As in OnClickAttack, the explicit SetWeapon after the toggles change leaves the
            // panel on the shield, with isDef true.
            ToggleOnShield(Enumerators.MoveType.Shield);
            _panelWapon.SetWeapon(Move.GetMoveType(_toggleShield.name.Split('_')[1].ToString(), MM_Client.PlayerManager.GetCurrentBird.birdType), 
                _toggleShield.transform.Find("Panel_Defend/Image_Defend").GetComponent<Image>().sprite, true);
        }

        /// <summary>
        /// Clears all eight toggles, defensive ones included, then turns on the one for the given
        /// type and points the highlight at that toggle's first child, reset to full alpha. Only
        /// the six attack types have cases; any other type turns nothing on.
        /// </summary>
        private void ToggleOnWeapon(Enumerators.MoveType type)
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _toggleMachineGun.isOn = false;
            _toggleGarlingGun.isOn = false;
            _toggleMissiles.isOn = false;
            _toggleCannon.isOn = false;
            _toggleMelee.isOn = false;
            _toggleSpecial.isOn = false;
            _toggleDodge.isOn = false;
            _toggleShield.isOn = false;
            switch (type)
            {
                case Enumerators.MoveType.MachineGun:
                    _toggleMachineGun.isOn = true;
                    _selectFlashingImage = _toggleMachineGun.transform.GetChild(0).GetComponent<Image>();
                    break;
                case Enumerators.MoveType.GattlingGun:
                    _toggleGarlingGun.isOn = true;
                    _selectFlashingImage = _toggleGarlingGun.transform.GetChild(0).GetComponent<Image>();
                    break;
                case Enumerators.MoveType.Missiles:
                    _toggleMissiles.isOn = true;
                    _selectFlashingImage = _toggleMissiles.transform.GetChild(0).GetComponent<Image>();
                    break;
                case Enumerators.MoveType.Cannon:
                    _toggleCannon.isOn = true;
                    _selectFlashingImage = _toggleCannon.transform.GetChild(0).GetComponent<Image>();
                    break;
                case Enumerators.MoveType.Melee:
                    _toggleMelee.isOn = true;
                    _selectFlashingImage = _toggleMelee.transform.GetChild(0).GetComponent<Image>();
                    break;
                case Enumerators.MoveType.Special:
                    _toggleSpecial.isOn = true;
                    _selectFlashingImage = _toggleSpecial.transform.GetChild(0).GetComponent<Image>();
                    break;
                default:
                    break;
            }
            _selectFlashingImage.color = new Color(1, 1, 1, 1);
        }
        /// <summary>
        /// Does the same clearing as ToggleOnWeapon, then turns on Dodge or Shield. It does not set
        /// _selectFlashingImage itself, so the highlight is whichever image OnChangeToggle last set
        /// while the toggles changed.
        /// </summary>
        private void ToggleOnShield(Enumerators.MoveType type)
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _toggleMachineGun.isOn = false;
            _toggleGarlingGun.isOn = false;
            _toggleMissiles.isOn = false;
            _toggleCannon.isOn = false;
            _toggleMelee.isOn = false;
            _toggleSpecial.isOn = false;
            _toggleDodge.isOn = false;
            _toggleShield.isOn = false;
            switch (type)
            {
                case Enumerators.MoveType.Dodge:
                    _toggleDodge.isOn = true;
                    break;
                case Enumerators.MoveType.Shield:
                    _toggleShield.isOn = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Finds every child by its path under Panel_Center, so renaming or moving any of these
        /// objects in the scene breaks Init. It then builds the WeaponPanel and the dot mover and
        /// wires all listeners.
        /// </summary>
        private void FillUI()
        {
            _buttonSelect = _popup.transform.Find("Panel_Center/Button_Select").GetComponent<Button>();
            _buttonClose = _popup.transform.Find("Panel_Center/Button_Close").GetComponent<Button>();
            _buttonAttack = _popup.transform.Find("Panel_Center/Button_Attack").GetComponent<Button>();
            _buttonDefend = _popup.transform.Find("Panel_Center/Button_Defend").GetComponent<Button>();

            _imageAttackOn = _popup.transform.Find("Panel_Center/Image_AttackOn").gameObject;
            _imageAttackOff = _popup.transform.Find("Panel_Center/Image_AttackOff").gameObject;
            _imageDefendOn = _popup.transform.Find("Panel_Center/Image_DefendOn").gameObject;
            _imageDefendOff = _popup.transform.Find("Panel_Center/Image_DefendOff").gameObject;
            _imageFadeDefend = _popup.transform.Find("Panel_Center/ScrolRect_Defend/Image_Fade").gameObject;
            _imageFadeAttack = _popup.transform.Find("Panel_Center/ScrolRect_Attack/Image_Fade").gameObject;
            
            _cgDefend = _popup.transform.Find("Panel_Center/ScrolRect_Defend").GetComponent<CanvasGroup>();
            _cgWeapon = _popup.transform.Find("Panel_Center/ScrolRect_Attack").GetComponent<CanvasGroup>();

            _textTitle = _popup.transform.Find("Panel_Center/Text_Title").GetComponent<Text>();


            _panelWapon = new WeaponPanel(_popup.transform.Find("Panel_Center/Panel_Weapon").gameObject);

            _toggleShield = _popup.transform.Find("Panel_Center/ScrolRect_Defend/VerticalLayoutGroup_Defend/Toggle_Shield").GetComponent<Toggle>();
            _toggleDodge = _popup.transform.Find("Panel_Center/ScrolRect_Defend/VerticalLayoutGroup_Defend/Toggle_Dodge").GetComponent<Toggle>();
            
            _toggleMachineGun = _popup.transform.Find("Panel_Center/ScrolRect_Attack/VerticalLayoutGroup_Weapons/Toggle_MachineGun").GetComponent<Toggle>();
            _toggleMissiles = _popup.transform.Find("Panel_Center/ScrolRect_Attack/VerticalLayoutGroup_Weapons/Toggle_Missiles").GetComponent<Toggle>();
            _toggleCannon = _popup.transform.Find("Panel_Center/ScrolRect_Attack/VerticalLayoutGroup_Weapons/Toggle_Cannon").GetComponent<Toggle>();
            _toggleMelee = _popup.transform.Find("Panel_Center/ScrolRect_Attack/VerticalLayoutGroup_Weapons/Toggle_Melee").GetComponent<Toggle>();
            _toggleSpecial = _popup.transform.Find("Panel_Center/ScrolRect_Attack/VerticalLayoutGroup_Weapons/Toggle_Special").GetComponent<Toggle>();
            _toggleGarlingGun = _popup.transform.Find("Panel_Center/ScrolRect_Attack/VerticalLayoutGroup_Weapons/Toggle_GattlingGun").GetComponent<Toggle>();

            _textSpecialCost = _toggleSpecial.transform.Find("Panel_Weapon/Text_EnergyScore").GetComponent<Text>();

            _imagesDots[0] = _popup.transform.Find("Panel_Center/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Panel_Center/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Panel_Center/Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            _buttonSelect.onClick.AddListener(OnClickSelect);
            // The click animation stays off until Select is pressed; OnClickSelect switches it on.
            _buttonSelect.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonClose.onClick.AddListener(OnClickClose);
            _buttonAttack.onClick.AddListener(OnClickAttack);
            _buttonDefend.onClick.AddListener(OnClickDefend);
            // Each toggle passes itself to OnChangeToggle, which derives the move type from that
            // toggle's name.
            _toggleMachineGun.onValueChanged.AddListener(delegate { OnChangeToggle(_toggleMachineGun); });
            _toggleMissiles.onValueChanged.AddListener(delegate { OnChangeToggle(_toggleMissiles); });
            _toggleCannon.onValueChanged.AddListener(delegate { OnChangeToggle(_toggleCannon); });
            _toggleMelee.onValueChanged.AddListener(delegate { OnChangeToggle(_toggleMelee); });
            _toggleSpecial.onValueChanged.AddListener(delegate { OnChangeToggle(_toggleSpecial); });
            _toggleGarlingGun.onValueChanged.AddListener(delegate { OnChangeToggle(_toggleGarlingGun); });
            _toggleShield.onValueChanged.AddListener(delegate { OnChangeToggle(_toggleShield); });
            _toggleDodge.onValueChanged.AddListener(delegate { OnChangeToggle(_toggleDodge); });
        }

        /// <summary>
        /// Stops a pending OnClickSelectCont timer so it cannot run after the popup is disposed.
        /// </summary>
        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(OnClickSelectCont);
        }

        /// <summary>
        /// Displays one move's image, name and energy cost, and for attacks its hit count, damage
        /// per hit and up to three bullet icons. It also keeps a copy of that move for GetMove.
        /// </summary>
        public class WeaponPanel
        {
            private GameObject _panelShots;

            private Image _imageWeapon;
            private Image _imageEnergyOn;

            private Text _textShotScore;
            private Text _textHpShot;
            private Text _textEnergyScore;
            private Text _textNameWeapon;

            private GameObject[] _imageBulet = new GameObject[3];

            /// <summary>
            /// Null until the first SetWeapon call, so GetMove returns null before then.
            /// </summary>
            private Move move;

            /// <summary>
            /// Leaves every reference null; only the GameObject constructor gives a panel that
            /// SetWeapon can update.
            /// </summary>
            public WeaponPanel()
            {
                
            }

            /// <summary>
            /// Looks up fixed child paths under the given panel. The bullet icons are Image_Bulet1
            /// to Image_Bulet3 under Panel_Shots.
            /// </summary>
            public WeaponPanel(GameObject Panel_Weapon)
            {
                _panelShots = Panel_Weapon.transform.Find("Panel_Shots").gameObject;

                _imageWeapon = Panel_Weapon.transform.Find("Image_Wapon").GetComponent<Image>();
                _imageEnergyOn = Panel_Weapon.transform.Find("Panel_Energy/Image_EnergyOn").GetComponent<Image>();

                _textShotScore = Panel_Weapon.transform.Find("Panel_Shots/Text_ShotScore").GetComponent<Text>();
                _textHpShot = Panel_Weapon.transform.Find("Panel_Shots/Text_HpShotScore").GetComponent<Text>();
                _textEnergyScore = Panel_Weapon.transform.Find("Text_EnergyScore").GetComponent<Text>();
                _textNameWeapon = Panel_Weapon.transform.Find("Text_NameWeapon").GetComponent<Text>();

                for (int i = 0; i < _imageBulet.Length; i++)
                {
                    _imageBulet[i] = Panel_Weapon.transform.Find("Panel_Shots/Image_Bulet" + (i + 1)).gameObject;
                }
            }

            public void SetWeapon(Move weapon, Sprite sprite, bool isDef = false)
            {
                if (isDef)
                {
                    MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.SelectDefensiveMove);
                    _panelShots.SetActive(false);
                }
                else
                {
                    MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.SelectOffensiveMove);
                    _panelShots.SetActive(true);
                    _textShotScore.text = weapon.HitCount.ToString();
                    _textHpShot.text = weapon.DamagePerHit.ToString();
                    // Shows as many bullet icons as hits, up to three: HitCount 1 shows one icon,
                    // 2 shows two, and any other value, 0 or above 3 included, shows all three.
                    if (weapon.HitCount == 1)
                    {
                        _imageBulet[0].gameObject.SetActive(true);
                        _imageBulet[1].gameObject.SetActive(false);
                        _imageBulet[2].gameObject.SetActive(false);
                    }
                    else if (weapon.HitCount == 2)
                    {
                        _imageBulet[0].gameObject.SetActive(true);
                        _imageBulet[1].gameObject.SetActive(true);
                        _imageBulet[2].gameObject.SetActive(false);
                    }
                    else
                    {
                        _imageBulet[0].gameObject.SetActive(true);
                        _imageBulet[1].gameObject.SetActive(true);
                        _imageBulet[2].gameObject.SetActive(true);
                    }
                }
                // The fill grows by 0.0625 per energy point from a 0.017 base, so cost 8 gives
                // 0.517 and cost 16 gives 1.017, which Unity's fillAmount clamps to 1.
                _imageEnergyOn.fillAmount = 0.0625f * weapon.EnergyCost + 0.017f;
                _textEnergyScore.text = weapon.EnergyCost.ToString();
                _textNameWeapon.text = Move.GetNameByType(weapon.type);
                _imageWeapon.sprite = sprite;
                _imageWeapon.SetNativeSize();
                // Stored after the display is updated, so GetMove returns the move now shown.
                SetMove(weapon);
            }

            /// <summary>
            /// Creates a new Move and copies EnergyCost, DamagePerHit, HitCount, type and
            /// DurationMove into it, so the object GetMove returns is separate from the one passed
            /// to SetWeapon.
            /// </summary>
            private void SetMove(Move weapon)
            {
                move = new Move();
                move.EnergyCost = weapon.EnergyCost;
                move.DamagePerHit = weapon.DamagePerHit;
                move.HitCount = weapon.HitCount;
                move.type = weapon.type;
                move.DurationMove = weapon.DurationMove;
            }

            public Move GetMove()
            {
                return move;
            }
        }
    }
}
