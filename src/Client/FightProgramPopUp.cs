/*
 * Lists the player's fight programs as toggle rows, shows the selected one with its energy cost
 * against the current bird's power, and routes buttons to create, load, edit, share or delete a
 * program. Init looks up every scene object once and ends hidden. Show subscribes to
 * player-manager and network events and rebuilds the rows, and Hide removes those subscriptions.
 * The New, Load, Edit, Share and Delete buttons each play a sound, start a click animation and
 * hand the real work to a matching Cont method through a 0.2 s timer. The selected program and its
 * row number live in PlayerManager, where the nested rows write them and this popup reads them. In
 * share mode, turning a row on opens the friends panel, which is filled from the server's friends
 * response; SendFightProgramToServer then sends the cached program and leaves through
 * OnClickHomeIcon.
 */
namespace CockFighter.Client
{
    using System.Collections.Generic;
    using System.Linq;
    using static CockFighter.Client.MM_Client;
    using UnityEngine;
    using UnityEngine.UI;

    public class FightProgramPopUp : UIElement
    {
        /// <summary>
        /// One cloned toggle row that displays a program; turning its toggle writes the selection
        /// into PlayerManager and, in share mode, opens the friends panel for its program.
        /// </summary>
        public class Programs
        {
            /// <summary>
            /// Root of the cloned row; RefreshPrograms destroys it when it rebuilds the list.
            /// </summary>
            public GameObject objectProgram;
            private Toggle _toggleProgramName;
            private GameObject _imageArrow;
            private GameObject _imageSmallBirdPanelBack;
            private Text _textProgLabel;
            private BirdsPanel _panelProgram;
            /// <summary>
            /// The program this row displays, handed to OpenFriendsPanel when the row is picked in
            /// share mode.
            /// </summary>
            private FightProgramm _fightProgramCache;

            /// <summary>
            /// For popup FightProgram
            /// </summary>
            public Programs(GameObject Program, Transform parent, FightProgramm fightProgram, int num)
            {
                // SetParent with false keeps the clone's local layout values under the grid
                // instead of preserving its world position, and SetActive is needed because the
                // template is hidden in Init.
                objectProgram = Program;
                Program.transform.SetParent(parent, false);
                objectProgram.SetActive(true);
                _imageArrow = Program.transform.Find("Image_Arrow").gameObject;
                _textProgLabel = Program.transform.Find("Text_ProgLabel").GetComponent<Text>();
                _panelProgram = new BirdsPanel(Program.transform.Find("Panel_Program").gameObject, false, true, false);
                _imageSmallBirdPanelBack = Program.transform.Find("Image_SmallBirdPanelBack").gameObject;

                _toggleProgramName = Program.GetComponent<Toggle>();

                _fightProgramCache = fightProgram;

                // num is the zero-based list index from RefreshPrograms, so the first row reads
                // "PROG. <b> 0 </b>", with the number shown in bold as rich text.
                _textProgLabel.text = "PROG. <b> " + num + " </b>";
                

                // Runs on every value change, both on and off, because the bool argument is
                // ignored; only SetProgramForShare looks at isOn.
                _toggleProgramName.onValueChanged.AddListener(delegate (bool a) 
                {
                    // The selection is stored in PlayerManager, where RefreshPrograms,
                    // AnimColorButton, CheckEnergy and the Load and Edit checks read it.
                    MM_Client.PlayerManager.SelectProgram = fightProgram;
                    MM_Client.PlayerManager.SelectProgramNum = num;
                    SetProgramForShare();
                });

                _panelProgram.SetProgram(fightProgram, true, -1);
            }

            /// <summary>
            /// Returns the row to the normal library view; SharedOff calls it for every row.
            /// </summary>
            public void Reset()
            {
                _imageArrow.SetActive(false);
                _imageSmallBirdPanelBack.SetActive(true);
                _textProgLabel.gameObject.SetActive(true);
            }

            /// <summary>
            /// Switches the row to the share view, showing the arrow and hiding the label and
            /// backing image; OnClickButtonShareCont calls it for every row.
            /// </summary>
            public void SetToShare()
            {
                _imageArrow.SetActive(true);
                _imageSmallBirdPanelBack.SetActive(false);
                _textProgLabel.gameObject.SetActive(false);
               
            }

            /// <summary>
            /// The sound plays on each call, so RefreshPrograms plays one sound per row and one
            /// more for the restored row. Setting isOn raises onValueChanged when the value
            /// actually changes, so turning a row on here also updates the PlayerManager selection.
            /// </summary>
            public void SetToggle(bool isOn)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0, false);
                _toggleProgramName.isOn = isOn;
            }

            /// <summary>
            /// The popup is fetched through UIManager because this nested class holds no reference
            /// to it. Nothing happens unless the toggle is on and share mode is active.
            /// </summary>
            private void SetProgramForShare()
            {
                if (_toggleProgramName.isOn)
                {
                    if (((FightProgramPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM)).IsShareActive())
                        ((FightProgramPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM)).OpenFriendsPanel(_fightProgramCache);                
                }
            }
        }

        private GameObject _canvas;
        private GameObject _page;
        public GameObject particleLoadLeft;
        private GameObject _friendsPanelPrefab;
        private GameObject _friendsHolder;
                
        private Button _buttonHomeIcon;
        private Button _buttonNew;
        private Button _buttonLoad;
        private Button _buttonEdit;
        private Button _buttonShare;
        private Button _buttonDelete;
        private Button _programObjectButton;
        private Text _textInfo;
        private Text _textCrovnValue;
        private GameObject _programsMask;
        private GameObject _particleLoadRight;
        private GameObject _panelOpenProgramm;
        private GameObject _panelFriendsAll;        
        private FightProgramFriendsPanel _friendsPanel;
        private GameObject _programObject;        
        private GameObject _gridLayoutGrour;
        private BirdsPanel _panelProgramSelect;
        /// <summary>
        /// True from OnClickButtonShareCont until SharedOff; read by IsShareActive and
        /// OnClickHomeIcon.
        /// </summary>
        private bool _share = false;
        /// <summary>
        /// Direction flags for the pulsing blue channel of Load and New: false means the value is
        /// rising, true means it is falling.
        /// </summary>
        private bool _colorBackLoad;
        private bool _colorBackNEW;
        /// <summary>
        /// Index 0 is used for the normal layout and index 1 for the empty or share layout; both
        /// are 315, so the New button's y stays the same.
        /// </summary>
        private int[] _posNewButton = new int[] { 315, 315 };       
        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Six waypoint positions that RectsMoover moves the three dot images between.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[] {new Vector2(-272f, 388f), new Vector2(-205f, 456f), new Vector2(273f, 456f),
            new Vector2(273f, -434f), new Vector2(213f, -500f), new Vector2(-272, -500f)};
        /// <summary>
        /// The program being shared; set by OpenFriendsPanel and sent by SendFightProgramToServer.
        /// </summary>
        private FightProgramm _fightProgramCache;

        /// <summary>
        /// Pool of friend panels reused across friends responses; the code here only hides and
        /// clears them and never destroys them.
        /// </summary>
        private List<FightProgramFriendsPanel> playerFriendsList;
        private List<Programs> _programs = new List<Programs>();

        /// <summary>
        /// All scene setup happens in Init, so Init must run before Show, Update or any click
        /// handler.
        /// </summary>
        public FightProgramPopUp()
        {                        
        }

        public void Init()
        {                      
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("FightProgramPopUp", false);
            
            _buttonHomeIcon = _page.transform.Find("Panel_Right/Button_HomeIcon").GetComponent<Button>();
            _buttonNew = _page.transform.Find("Panel_Right/Button_New").GetComponent<Button>();
            _buttonLoad = _page.transform.Find("Panel_Right/Panel_OpenProgram/Button_Load").GetComponent<Button>();
            _buttonEdit = _page.transform.Find("Panel_Right/Panel_OpenProgram/Button_Edit").GetComponent<Button>();
            _buttonShare = _page.transform.Find("Panel_Right/Panel_OpenProgram/Button_Share").GetComponent<Button>();
            _buttonDelete = _page.transform.Find("Panel_Right/Panel_OpenProgram/Button_Delete").GetComponent<Button>();
            _particleLoadRight = _page.transform.Find("Panel_Right/LoadProgrammParticle").gameObject;
            particleLoadLeft = _page.transform.Find("ParticleLeft").gameObject;

            _textInfo = _page.transform.Find("Panel_Right/Text_Info").GetComponent<Text>();
            _textCrovnValue = _page.transform.Find("Panel_Left/Text_CrownValue").GetComponent<Text>();

            _panelProgramSelect = new BirdsPanel(_page.transform.Find("Panel_Right/Panel_OpenProgram/Panel_ProgramName/Panel_Program").gameObject, false, true, false);

            _programsMask = _page.transform.Find("Panel_Right/Image_MaskProgramsName").gameObject;
            _panelOpenProgramm = _page.transform.Find("Panel_Right/Panel_OpenProgram").gameObject;
            // The first row under the grid serves as the template for RefreshPrograms; it is
            // hidden here, and each clone is activated in the Programs constructor.
            _programObject = _page.transform.Find("Panel_Right/Image_MaskProgramsName/ScrollRect_ProgramsName/GridLayoutGrour_ProgramsName/Toggle_ProgramName").gameObject;
            _gridLayoutGrour = _page.transform.Find("Panel_Right/Image_MaskProgramsName/ScrollRect_ProgramsName/GridLayoutGrour_ProgramsName").gameObject;
            _programObject.SetActive(false);

            _panelFriendsAll = _page.transform.Find("Panel_Right/Panel_FriendsAll").gameObject;
            _friendsPanel = new FightProgramFriendsPanel(_page.transform.Find("Panel_Right/Panel_FriendsAll/ScrollRect_Friends/Panel_Friends/Panel_Friend").gameObject);
            // The friend panel template is hidden, and OnShowFriendsEventHandler clones it into
            // _friendsHolder when the pool runs short.
            _friendsPanelPrefab = _page.transform.Find("Panel_Right/Panel_FriendsAll/ScrollRect_Friends/Panel_Friends/Panel_Friend").gameObject;
            _friendsPanelPrefab.SetActive(false);
            _friendsHolder = _page.transform.Find("Panel_Right/Panel_FriendsAll/ScrollRect_Friends/Panel_Friends").gameObject;

            _buttonHomeIcon.onClick.AddListener(OnClickHomeIcon);
            _buttonNew.onClick.AddListener(OnClickButtonNew);
            _buttonLoad.onClick.AddListener(OnClickButtonLoad);
            _buttonEdit.onClick.AddListener(OnClickButtonEdit);
            _buttonShare.onClick.AddListener(OnClickButtonShare);
            _buttonDelete.onClick.AddListener(OnClickButtonDelete);
            
            // Click animations start disabled, and each click handler enables its own before
            // deferring the action.
            _buttonNew.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonLoad.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonEdit.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonShare.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonDelete.GetComponent<ButtonClickAnim>().enabled = false;           

            playerFriendsList = new List<FightProgramFriendsPanel>();
            particleLoadLeft.SetActive(false);
            _particleLoadRight.SetActive(false);

            _imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Until the tutorial is complete, only Load can be made interactable, by
            // AnimColorButton; the Home icon still plays its sound but returns early.
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                _buttonNew.interactable = false;
                _buttonEdit.interactable = false;
                _buttonShare.interactable = false;
                _buttonDelete.interactable = false;
            }
            // Ends hidden. Hide's unsubscriptions do nothing for handlers that were never added,
            // and playerFriendsList already exists, so ClearFriendsPanels runs on an empty list.
            Hide();
        }       

        /// <summary>
        /// Dots move only while the page is active in the hierarchy; AnimColorButton does its own
        /// activeSelf check.
        /// </summary>
        public void Update()
        {
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
            AnimColorButton();
        }

        /// <summary>
        /// Pulses the blue channel of Load when the selected program's name differs from the
        /// current bird's program, and otherwise pulses New after the tutorial. Names are compared
        /// by fpName only. The channel moves 2 per unscaled second, so at 60 fps it changes by
        /// about 0.033 per frame and takes about 0.4 s to go from 0.2 to 1. With no selection
        /// neither branch runs and the colors stay as they are.
        /// </summary>
        private void AnimColorButton()
        {
             if (_page.activeSelf && _buttonLoad != null)
             {
                  if (MM_Client.PlayerManager.SelectProgram != null && MM_Client.PlayerManager.SelectProgram.fpName != MM_Client.PlayerManager.GetCurrentBird.program.fpName)
                  {
                       if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete) { _buttonLoad.interactable = true; }
                       if (!_colorBackLoad)
                       {
                            _buttonLoad.targetGraphic.color += new Color(0, 0, Time.unscaledDeltaTime * 2, 0);
                            if (_buttonLoad.targetGraphic.color.b >= 1f) { _colorBackLoad = true; }
                       }                      
                       else
                       {
                            _buttonLoad.targetGraphic.color -= new Color(0, 0, Time.unscaledDeltaTime * 2, 0);
                            if (_buttonLoad.targetGraphic.color.b < 0.2f) { _colorBackLoad = false; }
                       }
                       _colorBackNEW = false;
                       // Forces New back to white so only one button pulses at a time.
                       _buttonNew.targetGraphic.color = new Color(1, 1, 1, 1);

                  } else if (MM_Client.PlayerManager.SelectProgram != null && MM_Client.PlayerManager.SelectProgram.fpName == MM_Client.PlayerManager.GetCurrentBird.program.fpName)
                  {
                       _buttonLoad.targetGraphic.color = new Color(1, 1, 1, 1);
                       _colorBackLoad = false;
                       if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                       {
                            // After the tutorial, Load is disabled when the selection is already
                            // the loaded program; during the tutorial its interactable state is
                            // not changed here.
                            _buttonLoad.interactable = false;
                            if (!_colorBackNEW)
                            {                                 
                                 _buttonNew.targetGraphic.color += new Color(0, 0, Time.unscaledDeltaTime * 2, 0);
                                 if (_buttonNew.targetGraphic.color.b >= 1f) { _colorBackNEW = true; }
                            }
                            else
                            {
                                 _buttonNew.targetGraphic.color -= new Color(0, 0, Time.unscaledDeltaTime * 2, 0);
                                 if (_buttonNew.targetGraphic.color.b < 0.2f) { _colorBackNEW = false; }
                            }
                       }
                  }
             }
        }

        /// <summary>
        /// The three subscriptions below are undone by Hide and Dispose, and CheckPrograms builds
        /// the rows before the page becomes visible.
        /// </summary>
        public void Show()
        {
            _textInfo.text = "SELECT A FIGHT PROGRAM FROM YOUR\nLIBARY OR CREATE A NEW ONE";
            _textInfo.rectTransform.sizeDelta = new Vector2(_textInfo.rectTransform.sizeDelta.x, 68);
            particleLoadLeft.SetActive(false);
            _particleLoadRight.SetActive(false);

            if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.fight_programming))
                MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.fight_programming, true, 0);

            MM_Client.PlayerManager.ChangeSelectFightProgram += SetSelectFightProgram;
            MM_Client.NetworkManager.Event_GetFriends += OnShowFriendsEventHandler;
            MM_Client.PlayerManager.ChangeCurrentBirdEvent += CheckPrograms;
            CheckPrograms(null);
            ClearFriendsPanels();

            if (MM_Client.PlayerManager.GetPlayerData.fightProgramms.Count > 0)
            {
                _programsMask.SetActive(true);

            }
            else
            {
                _programsMask.SetActive(false);
            }
            _page.SetActive(true);
        }

        /// <summary>
        /// Clears the friend panels and unsubscribes so that hidden-popup events do not rebuild
        /// rows or fill friend panels.
        /// </summary>
        public void Hide()
        {
            MM_Client.PlayerManager.ChangeSelectFightProgram -= SetSelectFightProgram;
            MM_Client.NetworkManager.Event_GetFriends -= OnShowFriendsEventHandler;
            MM_Client.PlayerManager.ChangeCurrentBirdEvent -= CheckPrograms;
            ClearFriendsPanels();
            _programsMask.SetActive(true);
            _page.SetActive(false);
        }

        /// <summary>
        /// Signature matches ChangeCurrentBirdEvent; obj is ignored. With programs it shows the
        /// open-program panel and rebuilds the rows, and with none it hides both panels and skips
        /// RefreshPrograms.
        /// </summary>
        private void CheckPrograms(object obj)

        {
            if (MM_Client.PlayerManager.GetPlayerData.fightProgramms.Count > 0)
            {
                _buttonNew.transform.localPosition = new Vector2(_buttonNew.transform.localPosition.x, _posNewButton[0]);
                _panelOpenProgramm.gameObject.SetActive(true);
                _programsMask.gameObject.SetActive(true);
                RefreshPrograms();
            }
            else
            {
                _buttonNew.transform.localPosition = new Vector2(_buttonNew.transform.localPosition.x, _posNewButton[1]);
                _panelOpenProgramm.gameObject.SetActive(false);
                _programsMask.gameObject.SetActive(false);              
            }
        }

        /// <summary>
        /// GameObject.Destroy takes effect at the end of the frame, so old rows may still sit in
        /// the grid while the new ones are added. Row i shows fightProgramms[i] and is labelled i.
        /// The caller must ensure at least one program exists, because of the _programs[0]
        /// fallback.
        /// </summary>
        private void RefreshPrograms()
        {
            foreach (Programs obj in _programs)
                GameObject.Destroy(obj.objectProgram);

            _programs.Clear();

            for (int i = 0; i < MM_Client.PlayerManager.GetPlayerData.fightProgramms.Count; i++)
            {
                _programs.Add(new Programs(GameObject.Instantiate( _programObject), _programObject.transform.parent, MM_Client.PlayerManager.GetPlayerData.fightProgramms[i], i));
                _programs[i].SetToggle(false);
            }

            // Restores the stored selection if it is still in range and otherwise falls back to
            // row 0. For example, with 3 programs and SelectProgramNum 5 after a deletion, row 0
            // is turned on, and its listener resets SelectProgramNum to 0.
            if (MM_Client.PlayerManager.SelectProgramNum < _programs.Count)
                _programs[MM_Client.PlayerManager.SelectProgramNum].SetToggle(true);
            else
                _programs[0].SetToggle(true);
        }

        /// <summary>
        /// Reverses OnClickButtonShareCont: the mask goes back to y -355 and 544x293, and the grid
        /// to 3 columns at scale 0.45. It does not resubscribe ChangeCurrentBirdEvent;
        /// OnClickHomeIcon does that before calling it.
        /// </summary>
        private void SharedOff()
        {
            _share = false;
            _panelFriendsAll.SetActive(false);    
            _buttonNew.gameObject.SetActive(true);
            _panelOpenProgramm.SetActive(true);

            _buttonNew.transform.localPosition = new Vector2(_buttonNew.transform.localPosition.x, _posNewButton[0]);
            _programsMask.transform.localPosition = new Vector3(_programsMask.transform.localPosition.x, -355);
            _programsMask.GetComponent<RectTransform>().sizeDelta = new Vector2(544, 293);
            _gridLayoutGrour.GetComponent<GridLayoutGroup>().constraintCount = 3;
            _gridLayoutGrour.GetComponent<GridLayoutGroup>().cellSize = new Vector2(380, 552);
            _gridLayoutGrour.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, -60);
            _gridLayoutGrour.transform.localScale = new Vector3(0.45f, 0.45f, 1);

            foreach (Programs obj in _programs)
                obj.Reset();
        }

        /// <summary>
        /// First writes a placeholder cost of 0 over the bird's power, shown in red only when power
        /// is negative, so the label is correct even when nothing is selected.
        /// </summary>
        private void CheckEnergy()
        {           
            if (0 > MM_Client.PlayerManager.GetCurrentBird.power)
                _textCrovnValue.text = "<size=50><color=#FF0000FF>" + 0 + "</color></size>/" + MM_Client.PlayerManager.GetCurrentBird.power;
            else
                _textCrovnValue.text = "<size=38><color=#FFFFFFFF>" + 0 + "</color></size>/" + MM_Client.PlayerManager.GetCurrentBird.power;

            if (MM_Client.PlayerManager.SelectProgram == null)
                return;

            // Works on a new FightProgramm built from the selection, then removes Special moves
            // from that object's list when the bird type is at or below Stork in enum order.
            FightProgramm newProgram = new FightProgramm(MM_Client.PlayerManager.SelectProgram);

            if (MM_Client.PlayerManager.GetCurrentBird.birdType <= Enumerators.BirdType.Stork)
            {
                for (int i = 0; i < newProgram.moves.Count; i++)
                {
                    if (newProgram.moves[i].type == Enumerators.MoveType.Special)
                    {
                        newProgram.moves.RemoveAt(i);
                        // Steps the index back after RemoveAt so the move that shifted into slot i
                        // is checked too.
                        i--;
                    }
                }
            }

            newProgram.CalculateProgram(MM_Client.PlayerManager.GetCurrentBird.birdType);

            // Red at size 50 when the cost exceeds power, otherwise white at size 38; for example,
            // cost 12 against power 10 gives "<size=50><color=#FF0000FF>12</color></size>/10".
            if (newProgram.totalEnergyCost > MM_Client.PlayerManager.GetCurrentBird.power)
                _textCrovnValue.text = "<size=50><color=#FF0000FF>" + newProgram.totalEnergyCost + "</color></size>/" + MM_Client.PlayerManager.GetCurrentBird.power;
            else
                _textCrovnValue.text = "<size=38><color=#FFFFFFFF>" + newProgram.totalEnergyCost + "</color></size>/" + MM_Client.PlayerManager.GetCurrentBird.power;
        }

        /// <summary>
        /// Handler for ChangeSelectFightProgram; param is ignored, and the selection is read from
        /// PlayerManager instead.
        /// </summary>
        private void SetSelectFightProgram(object param)
        {
            _panelProgramSelect.SetProgram(MM_Client.PlayerManager.SelectProgram, true, -1);
            CheckEnergy();            
        }

        /// <summary>
        /// The cancel sound plays even during the tutorial before the early return. In share mode
        /// it restores the library view and resubscribes the bird-change handler that
        /// OnClickButtonShare removed; otherwise it leaves for the workshop behind the loading
        /// popup.
        /// </summary>
        private void OnClickHomeIcon()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false, null, 0, false);
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete) { return; }
            if (_share)
            {             
                MM_Client.PlayerManager.ChangeCurrentBirdEvent += CheckPrograms;
                SharedOff();
                CheckPrograms(null);
                _textInfo.text = "SELECT A FIGHT PROGRAM FROM YOUR\nLIBARY OR CREATE A NEW ONE";
                _textInfo.rectTransform.sizeDelta = new Vector2(_textInfo.rectTransform.sizeDelta.x, 68);
            }
            else
            {
                MM_Client.PlayerManager.GetCurrentBirdModel().GetComponentInChildren<ParticlesTransform>().DisActivate();
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_LOADING);
                MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_WORKSHOP);
            }
        }

        private void WaitLoad(object[] param)
        {            
        }

        /// <summary>
        /// Deferring by 0.2 s gives the click animation time to play before the popup changes.
        /// </summary>
        private void OnClickButtonNew()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0, false);
            _buttonNew.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonNewCont, null, 0.2f);
        }

        /// <summary>
        /// Enforces the Main.maxFightPrograms cap. It then clears the selection and sets
        /// EditProgram to false, so the editor popup starts a new program, and calls SharedOff so
        /// the layout is normal when this popup next opens.
        /// </summary>
        private void OnClickButtonNewCont(object[] param)
        {
            if (MM_Client.PlayerManager.GetPlayerData.fightProgramms.Count >= Main.maxFightPrograms)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.MAX_FIGHT_PROGRAMS);
                return;
            }
            MM_Client.PlayerManager.SelectProgram = null;
            MM_Client.PlayerManager.EditProgram = false;           

            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_PROGRAM_A_FIGHT_NEW);
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM);
            SharedOff();
        }

        private void OnClickButtonLoad()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.load_fight_prog, false, null, 0, false);     
            _buttonLoad.GetComponent<ButtonClickAnim>().enableAfterFinish = false;
            _buttonLoad.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonLoadCont, null, 0.2f);
        }

        /// <summary>
        /// A reserved bird cannot load. The power check uses the stored totalEnergyCost of the
        /// selection, not the recalculated value shown by CheckEnergy, and applies only after the
        /// tutorial.
        /// </summary>
        private void OnClickButtonLoadCont(object[] param)
        {
            if (MM_Client.PlayerManager.GetCurrentBird.isReserved != Enumerators.Reserved.NONE)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_IS_RESERVED);
                return;
            }

            if (MM_Client.PlayerManager.GetCurrentBird.power < MM_Client.PlayerManager.SelectProgram.totalEnergyCost && MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.DO_NOT_HAVE_ENOUGH_POWER_UNITS);                

                return;
            }

            MM_Client.PlayerManager.LoadProgram();
            // The particle objects are turned off before being turned on, so an effect that is
            // already active is re-enabled rather than left as is.
            particleLoadLeft.SetActive(false);
            _particleLoadRight.SetActive(false);
            particleLoadLeft.SetActive(true);
            _particleLoadRight.SetActive(true);
                
            _buttonLoad.interactable = false;
            
            // During the tutorial the tutorial popup is told that the load step is done.
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete) { ((TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL)).AfterLoadProgramTutor(); }
        }

        private void OnClickButtonEdit()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0, false);
            _buttonEdit.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonEditCont, null, 0.2f);
        }

        /// <summary>
        /// EditProgram set to true makes the editor open the current selection, which is the
        /// reverse of OnClickButtonNewCont.
        /// </summary>
        private void OnClickButtonEditCont(object[] param)
        {           
            if (CheckAvalibilityToEditProgram())
            {
                MM_Client.PlayerManager.EditProgram = true;

                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_PROGRAM_A_FIGHT_NEW);
                MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM);
            }
            else
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.THE_PROGRAM_IS_RESERVED);
            }            
        }

        /// <summary>
        /// Removes the bird-change handler first, so a bird switch during share mode cannot rebuild
        /// rows in the normal view; OnClickHomeIcon adds it back.
        /// </summary>
        private void OnClickButtonShare()
        {
            MM_Client.PlayerManager.ChangeCurrentBirdEvent -= CheckPrograms;
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0, false);
            _buttonShare.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonShareCont, null, 0.2f);
        }

        /// <summary>
        /// Share layout: the mask moves to y -95 at 545x811, and the grid shows 2 columns at scale
        /// 0.75, so rows are larger and the open-program panel and New are hidden.
        /// </summary>
        private void OnClickButtonShareCont(object[] param)
        {           
            _share = true;
            _buttonNew.gameObject.SetActive(false);
            _panelOpenProgramm.SetActive(false);

            _buttonNew.transform.localPosition = new Vector2(_buttonNew.transform.localPosition.x, _posNewButton[1]);
            _programsMask.transform.localPosition = new Vector3(_programsMask.transform.localPosition.x, -95);
            _programsMask.GetComponent<RectTransform>().sizeDelta = new Vector2(545, 811);
            _gridLayoutGrour.GetComponent<GridLayoutGroup>().constraintCount = 2;
            _gridLayoutGrour.GetComponent<GridLayoutGroup>().cellSize = new Vector2(380, 405);
            _gridLayoutGrour.GetComponent<GridLayoutGroup>().spacing = new Vector2(-55, 0);
            _gridLayoutGrour.transform.localScale = new Vector3(0.75f, 0.75f, 1);

            _textInfo.text = "SELECT THE FIGHT PROGRAM\nYOU WANT TO SEND.";
            _textInfo.rectTransform.sizeDelta = new Vector2(_textInfo.rectTransform.sizeDelta.x, 68);

            foreach (Programs obj in _programs)
                obj.SetToShare();            
        }

        private void OnClickButtonDelete()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false, null, 0, false);
            _buttonDelete.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonDeleteCont, null, 0.2f);
        }

        /// <summary>
        /// The same reservation check as Edit. Only the delete popup is opened here, and
        /// DeleteProgramm rebuilds the list afterwards.
        /// </summary>
        private void OnClickButtonDeleteCont(object[] param)
        {
            if (CheckAvalibilityToEditProgram())
            {
                if (MM_Client.PlayerManager.GetPlayerData.fightProgramms.Count > 0)
                    MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_DELETE_PROGRAMM);
            }
            else
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.THE_PROGRAM_IS_RESERVED);
            }            
        }

        /// <summary>
        /// Rebuilds or hides the rows to match the program list after a program is removed.
        /// </summary>
        public void DeleteProgramm()
        {
            CheckPrograms(null);
        }

        /// <summary>
        /// Besides unsubscribing, it stops any pending deferred click actions so they do not fire
        /// after disposal.
        /// </summary>
        public void Dispose()
        {
            MM_Client.PlayerManager.ChangeSelectFightProgram -= SetSelectFightProgram;
            MM_Client.NetworkManager.Event_GetFriends -= OnShowFriendsEventHandler;
            MM_Client.PlayerManager.ChangeCurrentBirdEvent -= CheckPrograms;

            MM_Client.TimerManager.StopTimer(OnClickButtonDeleteCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonEditCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonLoadCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonNewCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonShareCont);
        }

        /// <summary>
        /// Read by each Programs row to decide whether picking it opens the friends panel.
        /// </summary>
        public bool IsShareActive()
        {
            return _share;
        }

        /// <summary>
        /// Replaces the program grid with the friends panel and remembers which program will be
        /// sent.
        /// </summary>
        public void OpenFriendsPanel(FightProgramm fProg)
        {
            _fightProgramCache = fProg;
            _panelFriendsAll.SetActive(true);
            _programsMask.SetActive(false);
            _buttonNew.gameObject.SetActive(false);
            SendFriendsRequest();           
        }               

        /// <summary>
        /// Clears the data in the pooled panels, but their active state is left to the response
        /// handler. When Main.IsUseSever is false no request is sent, so no response arrives and
        /// the info text stays as it was.
        /// </summary>
        private void SendFriendsRequest()
        {
            for (int i = 0; i < playerFriendsList.Count; i++) {
                playerFriendsList[i].ClearData();
            }

            if (!Main.IsUseSever)
                return;

            MM_Client.NetworkManager.Request_GetFriends();
        }

        /// <summary>
        /// A null payload means an empty friends list. Otherwise obj[0] is read as a dictionary
        /// whose key and value go to UpdatePanel. Each entry takes the first pooled panel not in
        /// use, or a new clone of the template added to the pool.
        /// </summary>
        private void OnShowFriendsEventHandler(object[] obj) {
            if (obj == null) {
                _textInfo.text = "YOUR FRIENDS LIST IS EMPTY.\nTO SHARE FIGHT PROGRAMS YOU MUST ADD FRIENDS FIRST.";
                _textInfo.rectTransform.sizeDelta = new Vector2(_textInfo.rectTransform.sizeDelta.x, 115);
            } else {
                _textInfo.text = "SELECT FRIEND \nTO SEND PROGRAM TO.";
                _textInfo.rectTransform.sizeDelta = new Vector2(_textInfo.rectTransform.sizeDelta.x, 68);

                ClearFriendsPanels();

                Dictionary<string, string> dicData = obj[0] as Dictionary<string, string>;
                if (dicData != null) {
                    foreach (var r in dicData) {
                        FightProgramFriendsPanel freePanel = playerFriendsList.FirstOrDefault(x => !x.IsInUse());
                        if (freePanel == null) {
                            GameObject newPanel = GameObject.Instantiate(_friendsPanelPrefab);
                            newPanel.SetActive(false);
                            newPanel.transform.SetParent(_friendsHolder.transform, false);
                            playerFriendsList.Add(new FightProgramFriendsPanel(newPanel));
                            freePanel = playerFriendsList.LastOrDefault();
                        }
                        freePanel.UpdatePanel(r.Key, r.Value);
                        freePanel.SetActive(true);
                    }
                }

                // Removes duplicate friends by cached id: for each in-use pair with the same id,
                // the panel at index b is cleared and hidden. For example, with ids X, Y, X, pass
                // a=0 clears and hides panel 2.
                for (int a = 0; a < playerFriendsList.Count; a++) {
                    if (playerFriendsList[a].IsInUse()) {
                        for (int b = 0; b < playerFriendsList.Count; b++) {
                            if (playerFriendsList[b].IsInUse() && a != b && playerFriendsList[a].GetIdCache() == playerFriendsList[b].GetIdCache())
                            {
                                playerFriendsList[b].ClearData();
                                playerFriendsList[b].SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns quietly if Init has not yet created the pool; otherwise every panel is cleared
        /// and hidden, but kept for reuse.
        /// </summary>
        private void ClearFriendsPanels()
        {
            if (playerFriendsList == null)
                return;

            for (int i = 0; i < playerFriendsList.Count; i++) {
                playerFriendsList[i].ClearData();
                playerFriendsList[i].SetActive(false);
            }
        }

        /// <summary>
        /// After sending, OnClickHomeIcon takes the popup out of share mode, but during the
        /// tutorial its early return leaves share mode on.
        /// </summary>
        public void SendFightProgramToServer(string opponentId)
        {
            MM_Client.NetworkManager.Request_ShareProgramm(opponentId, _fightProgramCache);
            OnClickHomeIcon();
        }

        /// <summary>
        /// Collects the program names of every reserved bird and returns false if the selection's
        /// fpName matches any of them. The match is by name only, SelectProgram must be non-null,
        /// and with no reserved birds the result is true.
        /// </summary>
        private bool CheckAvalibilityToEditProgram ()
        {
            List<string> listPrograms = new List<string>();            
            for (int i = 0; i < MM_Client.PlayerManager.GetPlayerData.playerBirds.Count; i++)
            {
                if (MM_Client.PlayerManager.GetPlayerData.playerBirds[i].isReserved != Enumerators.Reserved.NONE)
                    listPrograms.Add(MM_Client.PlayerManager.GetPlayerData.playerBirds[i].program.fpName);
            }

            bool isAvailable = true;

            for (int i = 0; i < listPrograms.Count; i++)
            {
                if (listPrograms[i] == MM_Client.PlayerManager.SelectProgram.fpName)
                    isAvailable = false;
            }
            return isAvailable;
        }
    }
}
