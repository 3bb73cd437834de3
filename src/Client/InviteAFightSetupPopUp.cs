/*
 * Runs the popup where the player sets up a fight invitation to another player by choosing one of
 * their own birds, a title to risk, a wager and an entry fee, then sending the request. Init looks
 * up every child object by path, wires the buttons and the fade overlay, builds the bird and wager
 * panels, subscribes to the network invite-filter event and finishes hidden. Show and Hide both
 * reset the choices through ClearPopup and toggle the player manager's swipe block. The public
 * SelectBirdType, SelectTitle and SetEntryFeeWager receive the choices, and the send button
 * becomes interactable once a bird is set. Sending waits 0.2 seconds on a timer, checks the chosen
 * bird's state and then posts a GlobalInviteMessage.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class InviteAFightSetupPopUp : UIElement
    {
        private GameObject _canvas;

        private GameObject _popup;

        /// <summary>
        /// Parent of the bird icons; ShowBirdIcon matches each child's sibling index against the
        /// integer value of a BirdType.
        /// </summary>
        private GameObject _birdsIconsHolder;

        /// <summary>
        /// Parent of the title icons, indexed the same way against TitlesColorType values by
        /// ShowTitleIcon.
        /// </summary>
        private GameObject _titlesIconsHolder;

        private Button _buttonSelectBirdType;

        private Button _buttonTitleToRisk;

        private Button _buttonWager;

        private Button _buttonEntryFee;

        private Button _buttonSendFightChallenge;

        private Button _buttonChangeBird;

        private Button _buttonClose;

        private Image _imageFade;

        private BirdsPanel _panelBirdPlayer;
        private Text _playerName;
        private Text _birdSelectText;
        private Text _titleSelectText;

        private Text _birdTypeText;
        private Text _titleTypeText;
        private Text _titleTypeText2;

        private Text _textWagerSelect;
        private Text _textWagerValue;

        private Text _textEntryFeeSelect;
        private Text _textEntryFeeValue;

        /// <summary>
        /// Three dot images collected in Init and animated by _dotsMoover while the popup is
        /// visible.
        /// </summary>
        private RectTransform[] _imagesDots = new RectTransform[3];

        /// <summary>
        /// Six waypoints handed to RectsMoover together with the three dots.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[6]
        {
            new Vector2(-696f, 323f),
            new Vector2(-611f, 407.5f),
            new Vector2(670f, 407.5f),
            new Vector2(670f, -330f),
            new Vector2(586.5f, -413.5f),
            new Vector2(-696f, -413.5f)
        };

        private RiskWagerSetPanel _riskWagerPanel;
        private RectsMoover _dotsMoover;

        /// <summary>
        /// Opponent id from SetBaseInviteInformation; the invite message places it right after the
        /// local player's uniqID.
        /// </summary>
        private string _opponentIdCache;
        private string _opponentName;

        /// <summary>
        /// Both opponent collections are replaced as a whole by OnGetOpponentData.
        /// </summary>
        private List<Enumerators.BirdType> _opponentBirds;
        private Dictionary<Enumerators.TitlesColorType, int> _opponentTitleInformation;

        private int _wager;
        private int _entryFee;
        /// <summary>
        /// Holds -1 after ClearPopup until SelectTitle stores the index it is given.
        /// </summary>
        private int _titleIndex;

        /// <summary>
        /// Only the bird flag gates the send button; the title flag is set and cleared but not
        /// checked.
        /// </summary>
        private bool _isBirdSelected;
        private bool _isTitleSelected;

        private Enumerators.BirdType _selectedBirdType;
        private Enumerators.TitlesColorType _selectedTitle;

        private List<GameObject> _birdsIcons = new List<GameObject>();
        private List<GameObject> _titlesIcons = new List<GameObject>();

        public InviteAFightSetupPopUp()
        {

        }

        #region Base PopUp Logic

        /// <summary>
        /// Must run before Show, Hide or Update, since those dereference the objects found here; a
        /// missing child path fails at that lookup.
        /// </summary>
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");

            _popup = Utilites.Find("InviteAFightSetupPopUp", false);
            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            // Clicking the fade overlay behind the window does the same as the close button, sound
            // included.
            EventTrigger fadeTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry fadeEntry = new EventTrigger.Entry()
            {
                eventID = EventTriggerType.PointerClick
            };

            fadeEntry.callback.AddListener(delegate
            {
                OnClickButtonClose();
            });
            fadeTrigger.triggers.Add(fadeEntry);

            _buttonSelectBirdType = _popup.transform.Find("Botton_BirdType").GetComponent<Button>();
            _buttonTitleToRisk = _popup.transform.Find("Botton_Title").GetComponent<Button>();
            _buttonWager = _popup.transform.Find("Botton_Wager").GetComponent<Button>();
            _buttonEntryFee = _popup.transform.Find("Botton_EntryFee").GetComponent<Button>();
            _buttonSendFightChallenge = _popup.transform.Find("Button_SendFightChallenge").GetComponent<Button>();
            _buttonChangeBird = _popup.transform.Find("Button_ChangeBird").GetComponent<Button>();
            _buttonClose = _popup.transform.Find("Image_Back/Button_Close").GetComponent<Button>();

            _playerName = _popup.transform.Find("Text_Name").GetComponent<Text>();

            // The bird stats panel stays hidden until a bird is chosen.
            _panelBirdPlayer = new BirdsPanel(_popup.transform.Find("Panel_Bird").gameObject, true, true, false);
            _panelBirdPlayer.SetActive(false);

            _buttonSelectBirdType.onClick.AddListener(OnClickButtonSelectBirdType);
            _buttonTitleToRisk.onClick.AddListener(OnClickButtonSelectTitleToRisk);
            _buttonWager.onClick.AddListener(OnClickButtonWager);
            _buttonEntryFee.onClick.AddListener(OnClickButtonEntryFee);
            _buttonSendFightChallenge.onClick.AddListener(OnClickButtonSendFightChallenge);
            // The click animation stays off until the send button is actually pressed, when
            // OnClickButtonSendFightChallenge turns it on.
            _buttonSendFightChallenge.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonChangeBird.onClick.AddListener(OnClickButtonChangeBird);
            _buttonClose.onClick.AddListener(OnClickButtonClose);

            _birdSelectText = _popup.transform.Find("Botton_BirdType/Text_Select").GetComponent<Text>();
            _birdTypeText = _popup.transform.Find("Botton_BirdType/Text_BirdType").GetComponent<Text>();
            _titleSelectText = _popup.transform.Find("Botton_Title/Text_Select").GetComponent<Text>();
            _titleTypeText = _popup.transform.Find("Botton_Title/Text_Title").GetComponent<Text>();
            _titleTypeText2 = _popup.transform.Find("Botton_Title/Text_ToRisk").GetComponent<Text>();
            _textWagerSelect = _popup.transform.Find("Botton_Wager/Text_Select").GetComponent<Text>();
            _textWagerValue = _popup.transform.Find("Botton_Wager/Text_Wager").GetComponent<Text>();
            _textEntryFeeSelect = _popup.transform.Find("Botton_EntryFee/Text_Select").GetComponent<Text>();
            _textEntryFeeValue = _popup.transform.Find("Botton_EntryFee/Text_EntryFee").GetComponent<Text>();

            // A single panel serves both wager and entry fee input; the two button handlers only
            // change the second argument of SetActive.
            _riskWagerPanel = new RiskWagerSetPanel(_popup.transform.Find("Panel_SetRisk"));
            _riskWagerPanel.SetActive(false, false, false);

            _birdsIconsHolder = _popup.transform.Find("Botton_BirdType/Selected").gameObject;
            // Each child is stored in sibling order and hidden, so the list index lines up with
            // the enum value compared in ShowBirdIcon.
            for (int i = 0; i < _birdsIconsHolder.transform.childCount; i++)
            {
                _birdsIcons.Add(_birdsIconsHolder.transform.GetChild(i).gameObject);
                _birdsIcons.LastOrDefault().SetActive(false);
            }

            _titlesIconsHolder = _popup.transform.Find("Botton_Title/Selected").gameObject;
            for (int i = 0; i < _titlesIconsHolder.transform.childCount; i++)
            {
                _titlesIcons.Add(_titlesIconsHolder.transform.GetChild(i).gameObject);
                _titlesIcons.LastOrDefault().SetActive(false);
            }

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Dispose removes this handler; without that the network manager would keep calling
            // into a disposed popup.
            MM_Client.NetworkManager.Event_GetInviteFilter += GetBirdsAndTitlesResponse;

            // Hide also runs ClearPopup, so the popup starts with placeholder texts and a disabled
            // send button.
            Hide();
        }

        /// <summary>
        /// Dots only advance while the popup is active in the hierarchy, so nothing moves while it
        /// is hidden.
        /// </summary>
        public void Update()
        {
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        /// <summary>
        /// Activates first and then resets, so every opening starts with empty choices; bird
        /// swiping stays blocked until Hide or Dispose.
        /// </summary>
        public void Show()
        {
            _popup.SetActive(true);
            _panelBirdPlayer.SetActive(false);
            ClearPopup();
            MM_Client.PlayerManager.IsBlockSwipeBird = true;
        }

        /// <summary>
        /// Releases the swipe block and resets the choices, so a later Show never inherits a
        /// previous setup.
        /// </summary>
        public void Hide()
        {
            MM_Client.PlayerManager.IsBlockSwipeBird = false;
            _popup.SetActive(false);
            ClearPopup();
        }
        #endregion

        #region Buttons
        private void OnClickButtonSelectBirdType()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_SELECT_BIRD);
        }

        private void OnClickButtonSelectTitleToRisk()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_SELECT_TITLE);
        }

        /// <summary>
        /// Opens the shared panel with true as the second argument; the entry fee handler below
        /// passes false.
        /// </summary>
        private void OnClickButtonWager()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _riskWagerPanel.SetActive(true, true, false);
        }

        private void OnClickButtonEntryFee()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _riskWagerPanel.SetActive(true, false, false);
        }

        /// <summary>
        /// The real send logic runs in OnClickButtonSendFightChallengeCont after a 0.2 second
        /// timer; Dispose stops that timer if it is still pending.
        /// </summary>
        private void OnClickButtonSendFightChallenge()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonSendFightChallenge.GetComponent<ButtonClickAnim>().enabled = true;

            MM_Client.TimerManager.AddTimer(OnClickButtonSendFightChallengeCont, null, 0.2f);
        }

        /// <summary>
        /// Validates the selected bird in the player's bird list in a fixed order: reserved, health
        /// below max, power below the program's totalEnergyCost, then currentPower below that cost.
        /// The first failure shows its error and returns with the popup still open. For example,
        /// power 10 against a cost of 12 gives CREATE_NEW_FIGHT_PROGRAM before currentPower is even
        /// checked.
        /// </summary>
        private void OnClickButtonSendFightChallengeCont(object[] param)
        {
            if (MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _selectedBirdType).isReserved != 0)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_IS_RESERVED);
                return;
            }

            if (MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _selectedBirdType).currentHealth != MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _selectedBirdType).maxHealth)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NEED_REPAIR);
                return;
            }

            if (MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _selectedBirdType).power < MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _selectedBirdType).program.totalEnergyCost)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.CREATE_NEW_FIGHT_PROGRAM);
                return;
            }

            if (MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _selectedBirdType).currentPower < MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _selectedBirdType).program.totalEnergyCost)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LOW_POWER_UNITS);
                return;
            }

            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetCaller(InformationPopUp.CallerType.NONE);
            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetTextMessage("<size=50>INVITE-A-FIGHT SENT TO <color=#00ffffff>" +
                _opponentName +
                "</color></size>" +
                "<size=40>\n\nBIRD TYPE: <color=#00ffffff>" +
                Main.birdsNames[_selectedBirdType] +
                "</color>" +
                "\n\nTITLE RISKED: <color=#00ffffff> " +
                Main.colonyNames[_selectedTitle] +
                " </color>" +
                "\n\nFC WAGER: <color=#00ffffff>" +
                _wager +
                "</color>" +
                "\n\nENTRY FEE: <color=#00ffffff>$" +
                Utilites.GetComaFormat(_entryFee) +
                "</color></size>");

            // The information popup was given caller NONE and a summary of opponent, bird, title,
            // wager and entry fee just above; it is shown before the request goes out.
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INFORMATION);

            // The message is stamped with server time, marked as a waiting challenge invite and
            // carries bird, title, title index, wager and fee. The empty strings and nulls fill
            // fields this popup has no value for.
            MM_Client.NetworkManager.Requst_InviteAFight(
                new GlobalInviteMessage(
                        string.Empty,
                        Enumerators.GlobalMessageType.CHALENGE_INVITE,
                        Enumerators.GlobalMessageStatus.WAITING,
                        MM_Client.TimerManager.ServerTime,
                        string.Empty,
                        string.Empty,
                        _selectedBirdType,
                        _selectedTitle,
                        _titleIndex,
                        _wager,
                        _entryFee,
                        string.Empty,
                        null,
                        null,
                        MM_Client.DataManager.GetData.uniqID,
                        _opponentIdCache,
                false
                    ));

            // Hiding after a successful send clears every choice, so the next invite starts fresh.
            Hide();
        }

        /// <summary>
        /// Only plays the navigation sound; no bird change happens here.
        /// </summary>
        private void OnClickButtonChangeBird()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
        }

        private void OnClickButtonClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            Hide();
        }
        #endregion

        #region Methdos
        /// <summary>
        /// Undoes what Init registered: the swipe block, the invite-filter subscription and any
        /// send continuation still waiting on the timer.
        /// </summary>
        public void Dispose()
        {
            MM_Client.PlayerManager.IsBlockSwipeBird = false;
            MM_Client.NetworkManager.Event_GetInviteFilter -= GetBirdsAndTitlesResponse;
            MM_Client.TimerManager.StopTimer(OnClickButtonSendFightChallengeCont);
        }

        /// <summary>
        /// Caches the opponent and shows their name, then fills the opponent data through
        /// SendAdditionalDataRequest.
        /// </summary>
        public void SetBaseInviteInformation(string id, string name)
        {
            _opponentIdCache = id;
            _opponentName = name;
            _playerName.text = _opponentName;

            SendAdditionalDataRequest(_opponentIdCache);
        }

        /// <summary>
        /// Stores the given references directly and replaces whatever the previous opponent had.
        /// </summary>
        public void OnGetOpponentData(List<Enumerators.BirdType> birdsType, Dictionary<Enumerators.TitlesColorType, int> titleInformation)
        {

            _opponentBirds = birdsType;
            _opponentTitleInformation = titleInformation;
        }

        /// <summary>
        /// Builds a fixed set of three bird types and five title counts and passes them straight to
        /// OnGetOpponentData; no network call is made and the id is not read.
        /// </summary>
        private void SendAdditionalDataRequest(string id)
        {
            List<Enumerators.BirdType> birds = new List<Enumerators.BirdType>() { Enumerators.BirdType.SmallBird, Enumerators.BirdType.MedBird, Enumerators.BirdType.HugeBird };
            Dictionary<Enumerators.TitlesColorType, int> titles = new Dictionary<Enumerators.TitlesColorType, int>();

            titles.Add(Enumerators.TitlesColorType.RED, 3);
            titles.Add(Enumerators.TitlesColorType.YELLOW, 1);
            titles.Add(Enumerators.TitlesColorType.GREEN, 3);
            titles.Add(Enumerators.TitlesColorType.BLUE, 5);
            titles.Add(Enumerators.TitlesColorType.PINK, 9);

            OnGetOpponentData(birds, titles);
        }

        /// <summary>
        /// Also writes the enum's integer value into the player's currentBirdIndex and refreshes
        /// the birds, so the choice affects the rest of the client, not just this popup.
        /// </summary>
        public void SelectBirdType(Enumerators.BirdType type)
        {
            _isBirdSelected = true;
            _selectedBirdType = type;
            SetBirdVizualization(_selectedBirdType);
            ShowBirdIcon(type);
            CheckSendInviteCondition();

            MM_Client.PlayerManager.GetPlayerData.currentBirdIndex = (int)type;
            MM_Client.PlayerManager.RefreshBirds();
        }
        /// <summary>
        /// _titleIndex is assigned after CheckSendInviteCondition, which does not read it, so that
        /// order has no effect.
        /// </summary>
        public void SelectTitle(Enumerators.TitlesColorType type, int index)
        {
            _isTitleSelected = true;
            _selectedTitle = type;
            SetVizualizationOfTitle(type);
            CheckSendInviteCondition();
            _titleIndex = index;
        }

        /// <summary>
        /// Reads stats from DataManager's playerBirds, while the send checks read PlayerManager's
        /// player data; both are searched by bird type.
        /// </summary>
        private void SetBirdVizualization(Enumerators.BirdType type)
        {
            _panelBirdPlayer.SetActive(true);
            _panelBirdPlayer.SetBirdStat(MM_Client.DataManager.GetData.playerBirds.FirstOrDefault(x => x.birdType == type), -1, true, false);
        }

        private void SetVizualizationOfTitle(Enumerators.TitlesColorType type)
        {
            ShowTitleIcon(type);
        }

        /// <summary>
        /// Returns every label to its placeholder, zeroes wager and fee, disables sending and sets
        /// the title back to NONE with index -1. _selectedBirdType is left as it was, but the
        /// cleared bird flag keeps the send button off until a new bird is chosen.
        /// </summary>
        private void ClearPopup()
        {
            _panelBirdPlayer.SetActive(false);
            _birdSelectText.gameObject.SetActive(true);
            _titleSelectText.gameObject.SetActive(true);

            _birdTypeText.gameObject.SetActive(true);
            _titleTypeText.gameObject.SetActive(true);
            _titleTypeText2.gameObject.SetActive(true);

            _birdsIconsHolder.SetActive(false);
            _titlesIconsHolder.SetActive(false);

            _textWagerSelect.gameObject.SetActive(true);
            _textWagerValue.text = "WAGER";

            _textEntryFeeSelect.gameObject.SetActive(true);
            _textEntryFeeValue.text = "ENTRY FEE";

            _isBirdSelected = false;
            _isTitleSelected = false;
            _wager = 0;
            _entryFee = 0;

            _buttonSendFightChallenge.interactable = false;

            _titleIndex = -1;
            _selectedTitle = Enumerators.TitlesColorType.NONE;
        }

        /// <summary>
        /// Exactly the icon whose index equals the type's integer value is shown. A type of value 1
        /// shows the second child and hides the rest, and a value past the icon count shows none.
        /// </summary>
        private void ShowBirdIcon(Enumerators.BirdType type)
        {
            _birdsIconsHolder.SetActive(true);
            _birdSelectText.gameObject.SetActive(false);
            _birdTypeText.gameObject.SetActive(false);

            for (int i = 0; i < _birdsIcons.Count; i++)
            {
                if (i != (int)type)
                {
                    _birdsIcons[i].SetActive(false);
                }
                else
                {
                    _birdsIcons[i].SetActive(true);
                }
            }
        }

        /// <summary>
        /// Uses the same index rule as ShowBirdIcon, with the title's integer value against the
        /// title icons and both title labels hidden.
        /// </summary>
        private void ShowTitleIcon(Enumerators.TitlesColorType type)
        {
            _titlesIconsHolder.SetActive(true);
            _titleSelectText.gameObject.SetActive(false);
            _titleTypeText.gameObject.SetActive(false);
            _titleTypeText2.gameObject.SetActive(false);

            for (int i = 0; i < _titlesIcons.Count; i++)
            {
                if (i != (int)type)
                {
                    _titlesIcons[i].SetActive(false);
                }
                else
                {
                    _titlesIcons[i].SetActive(true);
                }
            }
        }

        /// <summary>
        /// A failed TryParse sets the target field to 0. The wager label shows the raw string,
        /// while the entry fee label shows the parsed number, so input "abc" for the fee gives 0
        /// and a formatted 0.
        /// </summary>
        public void SetEntryFeeWager(string value, bool isWager)
        {
            if (isWager)
            {
                int.TryParse(value, out _wager);
                _textWagerSelect.gameObject.SetActive(false);
                _textWagerValue.text = value;

            }
            else
            {
                int.TryParse(value, out _entryFee);
                _textEntryFeeSelect.gameObject.SetActive(false);
                _textEntryFeeValue.text = Utilites.GetComaFormat(_entryFee);
            }
        }

        /// <summary>
        /// Enables sending as soon as a bird is chosen, with no need for title, wager or fee. It
        /// never disables the button; only ClearPopup does.
        /// </summary>
        private void CheckSendInviteCondition()
        {
            if (!_isBirdSelected)
            {
                return;
            }

            _buttonSendFightChallenge.interactable = true;
        }

        /// <summary>
        /// Expects an array with at least three items: owner birds and owner titles as int-to-list
        /// dictionaries, then a BirdType list. A wrong type becomes null through the as casts. The
        /// list goes to the bird selection popup and both dictionaries go to the title selection
        /// popup.
        /// </summary>
        void GetBirdsAndTitlesResponse(object[] obj)
        {
            Dictionary<int, List<int>> ownerBirds = obj[0] as Dictionary<int, List<int>>;
            Dictionary<int, List<int>> ownerTitles = obj[1] as Dictionary<int, List<int>>;
            List<Enumerators.BirdType> division = obj[2] as List<Enumerators.BirdType>;
            ((SelectBirdPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_SELECT_BIRD)).SetOpponentData(division);
            ((SelectTitlePopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_SELECT_TITLE)).SetOpponentData(ownerBirds, ownerTitles);
        }
        #endregion
    }
}
