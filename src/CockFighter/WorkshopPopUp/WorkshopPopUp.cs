/*
 * Runs the workshop menu pop-up, whose five buttons lead to repair, training, fight program,
 * sponsors and customizing. Init finds the buttons and wires their handlers, switches off each
 * button's click animation, sets up the moving dots and hides the page. Show activates the page,
 * queues the workshop music, and during one tutorial step leaves only Train usable. Each click
 * plays a sound and turns on that button's animation. It then queues a 0.2-second timer whose
 * continuation either swaps this pop-up for another through UIManager or changes the application
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class WorkshopPopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _page;

        private Button _buttonRepair;
        private Button _buttonTrain;
        private Button _buttonFightProgram;
        private Button _buttonSponsors;
        private Button _buttonCostomize;

        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        private Vector2[] _dotsMovesPoint = { new Vector2(-287f, 388f), new Vector2(-220f, 456f), new Vector2(291f, 456f), new Vector2(291f, -434f), new Vector2(224f, -500f), new Vector2(-287f, -500f)};

        public WorkshopPopUp() { }

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("WorkshopPopUp", false);


            _buttonRepair = _page.transform.Find("Panel_Right/VerticalLayoutGroup_Buttons/Panel_ButtonRepair/Button_Repair").GetComponent<Button>();
            _buttonTrain = _page.transform.Find("Panel_Right/VerticalLayoutGroup_Buttons/Panel_ButtonTrain/Button_Train").GetComponent<Button>();
            _buttonFightProgram = _page.transform.Find("Panel_Right/VerticalLayoutGroup_Buttons/Panel_ButtonFightProgram/Button_FightProgram").GetComponent<Button>();
            _buttonSponsors = _page.transform.Find("Panel_Right/VerticalLayoutGroup_Buttons/Panel_ButtonSponsors/Button_Sponsors").GetComponent<Button>();
            _buttonCostomize = _page.transform.Find("Panel_Right/VerticalLayoutGroup_Buttons/Panel_ButtonCostomize/Button_Costomize").GetComponent<Button>();

            _buttonRepair.onClick.AddListener(OnClickRepair);
            // The click animation stays off until its button is pressed; each OnClick handler
            // turns it back on just before queuing its continuation.
            _buttonRepair.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonTrain.onClick.AddListener(OnClickTrain);
            _buttonTrain.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonFightProgram.onClick.AddListener(OnClickFightProgram);
            _buttonFightProgram.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonSponsors.onClick.AddListener(OnClickSponsors);
            _buttonSponsors.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonCostomize.onClick.AddListener(OnClickCostomize);
            _buttonCostomize.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();
            // The dots here live under Panel_Right, with their own six points; Update moves them
            // only while the page is active.
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);    
            

            Hide();
        }

        public void Update()
        {
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            _page.SetActive(true);

            // The music check runs 0.5 seconds after showing. It starts the workshop track only if
            // that track is not already playing, so reopening the pop-up does not restart it.
            MM_Client.TimerManager.AddTimer(MusicDaley, null,0.5f);

            // During tutorial part 11 of an unfinished tutorial, the four buttons other than Train
            // are blocked. Show never changes Train's interactable state in either branch.
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete && MM_Client.PlayerManager.GetPlayerData.tutorPart == 11)
            {
                _buttonRepair.interactable = false;
                _buttonFightProgram.interactable = false;
                _buttonSponsors.interactable = false;
                _buttonCostomize.interactable = false;
            }
            else
            {
                // Every other case unblocks the same four buttons, undoing the tutorial lock from
                // an earlier Show.
                _buttonRepair.interactable = true;
                _buttonFightProgram.interactable = true;
                _buttonSponsors.interactable = true;
                _buttonCostomize.interactable = true;
            }

        }

        private void MusicDaley(object obj)
        {
            if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.Workshop_screens))
                MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.Workshop_screens, true, 0f);
        }

        public void Hide()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false, null, 0);
            _page.SetActive(false);
        }

        private void OnClickRepair()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0);
            _buttonRepair.GetComponent<ButtonClickAnim>().enabled = true;
            // The screen switch is delayed by 0.2 seconds through the timer manager, so it happens
            // after the click animation has been enabled. The other buttons follow the same
            // pattern.
            MM_Client.TimerManager.AddTimer(OnClickRepairCont, null, 0.2f);

        }

        private void OnClickRepairCont(params object[] param)
        {
            // The workshop is closed through UIManager before the next pop-up opens, so only one
            // of the two stays visible.
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_WORKSHOP);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_REPAIR);
        }

        private void OnClickTrain()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0);
            _buttonTrain.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickTrainCont, null, 0.2f);
        }

        private void OnClickTrainCont(params object[] param)
        {
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_WORKSHOP);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_TRAINING);
            // While the tutorial is unfinished, the tutorial pop-up is advanced after the training
            // pop-up opens. The cast throws InvalidCastException if the registered element is not
            // a TutorialPopUp.
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                ((TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL)).TraningTutor();
            }
        }

        private void OnClickFightProgram()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0);
            _buttonFightProgram.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickFightProgramCont, null, 0.2f);
        }

        private void OnClickFightProgramCont(params object[] param)
        {
            // This changes the application state instead of swapping pop-ups, so the workshop is
            // not hidden here through UIManager.
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_PROGRAM);
        }

        private void OnClickSponsors()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0);
            _buttonSponsors.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickSponsorsCont, null, 0.2f);
        }

        private void OnClickSponsorsCont(params object[] param)
        {
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_WORKSHOP);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_SPONSOR_CARDS);
        }

        private void OnClickCostomize()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0);
            _buttonCostomize.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickCostomizeCont, null, 0.2f);
        }

        private void OnClickCostomizeCont(params object[] param)
        {
            // Customizing also works through a state change, to the customize menu, like the fight
            // program path.
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_CUSTOMIZE);
        }

        public void Dispose()
        {
            // Pending continuation timers for customize, sponsors, fight program and train are
            // stopped, so they cannot open screens after disposal.
            MM_Client.TimerManager.StopTimer(OnClickCostomizeCont);
            MM_Client.TimerManager.StopTimer(OnClickSponsorsCont);
            MM_Client.TimerManager.StopTimer(OnClickFightProgramCont);
            MM_Client.TimerManager.StopTimer(OnClickTrainCont);
        }
    }


}
