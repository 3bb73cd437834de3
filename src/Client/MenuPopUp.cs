/*
 * Drives the in-game top menu overlay: a slide-out side menu, currency counters, the current
 * bird's energy bar with a countdown to the next unit, and a badge for unread messages. Init looks
 * up the popup object, wires every widget and handler in FillUI, then hides it. Show subscribes to
 * player, timer and network events and refreshes all displays, and Hide or Dispose remove those
 * same subscriptions. Animations run as callbacks registered with TimerManager: the currency gain
 * runs as a chain AddValueTimer, MoveFnCPanel, DrawValue, Delay, then MoveFnCPanel again, and the
 * side menu slides through TransformMenuShowHide.
 */
using UnityEngine;
using static CockFighter.Client.MM_Client;
using CockFighter.Enumerators;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
	public class MenuPopUp : UIElement
	{
		private GameObject _canvas;

		/// <summary>
		/// Root of the small panel that slides out to show a currency gain; panelCash and panelFC
		/// are its two alternatives, and only one is active at a time.
		/// </summary>
		private GameObject panelFCnCash;
		private GameObject panelCash;
		private GameObject _panelNextUnit;

		/// <summary>
		/// Highlight objects under the open-menu button and under the message icon, switched on
		/// while unread messages exist.
		/// </summary>
		private GameObject _redPointAnimation;
		private GameObject _redPointAnimation2;
		private GameObject panelFC;
		private GameObject _popUp;

		private GameObject _newMessagePoint;

		private GameObject _pointOnButton;

		/// <summary>
		/// Transform of the dollar icon in the slide-out currency panel, looked up in FillUI and
		/// left public for outside code.
		/// </summary>
		public Transform trForDollarParticle;

		/// <summary>
		/// Panel_Transform under Panel_Menu, the part that TransformMenuShowHide moves along x
		/// between _hideTransform and _showTransform.
		/// </summary>
		private Transform _menuShowHide;

		private RectTransform panelFCnCashRect;

		private Image _imageFade;
		private Image _fillImage;
		private Image _fillImageFront;

		private Button _buttonHome;
		private Button _buttonMessage;
		private Button _buttonShow;
		private Button _buttonGlobe;
		private Button _buttonFcIcon;
		private Button _buttonDollarIcon;
		private Button _buttonPlusEnergy;
		private Button _buttonCrownIcon;
		private Button _buttonFcPlus;
		private Button _buttonColony;
		private Button _buttonBackColony;

		private Text _textEnergyCount;
		private Text _textFCValue;
		private Text _textCashValue;
		private Text _textNexUnitTimeValue;
		private Text _textFCValueSingle;
		private Text _textCashValueSingle;
        private Text _messageCountText;
		private Text _textMessageCountOnButton;
		private Text _textColonyIndex;
		private Text _textColonyIndexOtherBtn;

        /// <summary>
        /// Hidden x position of the side menu; it stays at the default 0.
        /// </summary>
        private int _hideTransform;
		/// <summary>
		/// Shown x position of the side menu; showing moves x from 0 down to this value.
		/// </summary>
		private int _showTransform = -432;
        /// <summary>
        /// Distance in x that the side menu moves on each TransformMenuShowHide tick.
        /// </summary>
        private int _speedTransform = 40;

		/// <summary>
		/// Seconds left until the next energy unit, set in OnServerTimeUpdate and used to fill
		/// _fillImage.
		/// </summary>
		private float currentTime;
		/// <summary>
		/// Value currently displayed by the currency tally animation; cash and FC gains share this
		/// one field.
		/// </summary>
		private float currentCashValue;

		/// <summary>
		/// timeShow counts how long the currency panel has stayed fully slid out; soundValue is the
		/// tally value at which the tally sound last played.
		/// </summary>
		private float timeShow;
		private float soundValue;

		public event ChangeEvents onCheckInfo;

		public MenuPopUp()
		{

		}

		/// <summary>
		/// Order matters: _popUp must be found before FillUI because every lookup there is relative
		/// to it, and Hide needs the highlight objects that FillUI assigns.
		/// </summary>
		public void Init()
		{
			_canvas = GameObject.Find("Canvas");
			_popUp = Utilites.Find("MenuPopUp", false);

			FillUI();

			Hide();
		}

		public void Update()
		{

		}

		/// <summary>
		/// Subscribes before refreshing, so that later cash, bird, message and server-time changes
		/// keep the overlay current while it is visible.
		/// </summary>
		public void Show()
		{
            OnServerTimeUpdate(MM_Client.TimerManager.ServerTime);

            MM_Client.TimerManager.ServerTimeUpdate += this.OnServerTimeUpdate;

			MM_Client.PlayerManager.ChangeCashEvent += this.ChangeChashCount;
			MM_Client.PlayerManager.onChangeCashSingle += this.AddValueTimer;

			MM_Client.PlayerManager.ChangeCurrentBirdEvent += this.ChangeBirdEventHandler;

			MM_Client.PlayerManager.AddedNewMessageEvent += this.NewMessageAdded;

			MM_Client.PlayerManager.MessagesRemoved += this.NewMessageAdded;
			MM_Client.NetworkManager.Event_NewChatMsg += this.NewMessageAdded;

			CheckScene();

			ChangeChashCount(null);

			// Copies the freshly formatted totals into the slide-out panel so that a later gain
			// animation starts from the same text.
			_textCashValueSingle.text = _textCashValue.text;
			_textFCValueSingle.text = _textFCValue.text;

			_popUp.SetActive(true);

			ChangeBirdEventHandler(null);

			this.CheckButtons();
		}

		/// <summary>
		/// Writes the formatted Dollars and FC totals into the side menu; FC is rounded to the
		/// nearest integer first. The argument is ignored, so Show passes null.
		/// </summary>
		public void ChangeChashCount(object data)
		{
			_textCashValue.text = Utilites.GetComaFormat(MM_Client.PlayerManager.GetPlayerData.Dollars);
			_textFCValue.text = Utilites.GetComaFormat(Mathf.RoundToInt(MM_Client.PlayerManager.GetPlayerData.FC));
		}

		/// <summary>
		/// Removes the same handlers that Show adds and turns off both message highlights along
		/// with the popup.
		/// </summary>
		public void Hide()
		{
			_redPointAnimation.SetActive(false);
			_redPointAnimation2.SetActive(false);

			_popUp.SetActive(false);

			MM_Client.PlayerManager.ChangeCashEvent -= this.ChangeChashCount;
			MM_Client.PlayerManager.ChangeCurrentBirdEvent -= this.ChangeBirdEventHandler;
			MM_Client.PlayerManager.onChangeCashSingle -= this.AddValueTimer;
			MM_Client.PlayerManager.AddedNewMessageEvent -= this.NewMessageAdded;

			MM_Client.TimerManager.ServerTimeUpdate -= this.OnServerTimeUpdate;

            MM_Client.PlayerManager.MessagesRemoved -= this.NewMessageAdded;
            MM_Client.NetworkManager.Event_NewChatMsg -= this.NewMessageAdded;
		}

		/// <summary>
		/// Starts the currency gain sequence, with FinishValue as the amount to count up to. It
		/// first stops any running phase, so a new gain restarts the whole sequence. The tally step
		/// per second is (FinishValue - start) / 100 * 50. For example, from 1000 to 1500 the step
		/// is 5, which gives 250 per second, so about two seconds.
		/// </summary>
		private void AddValueTimer(bool isFC, int FinishValue)
		{
            MM_Client.TimerManager.StopTimer(this.MoveFnCPanel);
            MM_Client.TimerManager.StopTimer(this.DrawValue);
            MM_Client.TimerManager.StopTimer(this.Delay);

            if (!isFC)
			{
                // The shared display value is raised to the stored total when it is below or equal
                // to it, and is never lowered, so the tally starts from whichever is greater.
                if (currentCashValue <= MM_Client.PlayerManager.GetPlayerData.Dollars)
                {
                    currentCashValue = MM_Client.PlayerManager.GetPlayerData.Dollars;
                }
			}
			else
			{
				if (currentCashValue <= MM_Client.PlayerManager.GetPlayerData.FC)
				{
					currentCashValue = MM_Client.PlayerManager.GetPlayerData.FC;
				}
            }

			// Puts the panel back at y 360 if it sits lower, so that the slide in MoveFnCPanel
			// works on x alone.
			if (panelFCnCashRect.anchoredPosition.y < 360)
			{
				panelFCnCashRect.anchoredPosition = new Vector3(0, 360, 0);
			}

			panelCash.SetActive(!isFC);
			panelFC.SetActive(isFC);

			Text input;

			if (isFC)
			{
				input = _textFCValueSingle;
			}
			else
			{
				input = _textCashValueSingle;
			}

			float number = (float)FinishValue;

			// Can be zero or negative when the start already meets FinishValue; in that case the
			// first DrawValue tick snaps straight to the target.
			float CountingTime = (number - currentCashValue) / 100;

			soundValue = currentCashValue;
			timeShow = 0;

            MM_Client.TimerManager.AddTimer(this.MoveFnCPanel, new object[] { true, input, number, CountingTime});
		}

		/// <summary>
		/// Runs each timer tick in one of two modes chosen by param[0]. With true it slides the
		/// panel left at 500 units per second of unscaled time until x reaches -200. It then holds
		/// there until timeShow passes 0.5 and hands the same param array to DrawValue. With false
		/// it slides the panel back right until x reaches 0 and stops.
		/// </summary>
		private void MoveFnCPanel(object[] param)
		{
			if ((bool)param[0])
			{
				if (panelFCnCashRect != null)
				{
					if (timeShow < 0.5f)
					{
						if (panelFCnCashRect.anchoredPosition.x > -200)
						{
							panelFCnCashRect.anchoredPosition -= (Vector2.right * Time.unscaledDeltaTime) * 500;
						}
						else
						{
							// Snaps to the exact resting point and adds scaled frame time toward
							// the 0.5 hold; this counts only while the panel is fully out.
							panelFCnCashRect.anchoredPosition = new Vector3(-200, 360, 0);
							timeShow += Time.deltaTime;
						}
					}
					else
					{
                        MM_Client.TimerManager.StopTimer(this.MoveFnCPanel);
                        MM_Client.TimerManager.AddTimer(this.DrawValue, param);
					}
				}
			}
			else
			{
				if (panelFCnCashRect != null)
				{
					if (panelFCnCashRect.anchoredPosition.x < 0)
					{
						panelFCnCashRect.anchoredPosition += (Vector2.right * Time.unscaledDeltaTime) * 500;
					}
					else
					{
						panelFCnCashRect.anchoredPosition = new Vector3(0, 360, 0);

                        MM_Client.TimerManager.StopTimer(this.MoveFnCPanel);
					}
				}
			}
		}

		/// <summary>
		/// Each tick adds param[3] * 50 * unscaled delta to the display and writes it as a
		/// truncated integer. The tally sound plays whenever the value has moved at least five
		/// steps since the last sound. With a step of 5, it plays about every 25 units.
		/// </summary>
		private void DrawValue(object[] param)
		{
			float buf = soundValue + ((float)param[3] * 5);

			if (currentCashValue >= buf)
			{
				soundValue = currentCashValue;
				MM_Client.SoundManager.PlaySound(SFXCode.IncomeTallyingUp);
			}

			currentCashValue += ((float)param[3] * Time.unscaledDeltaTime) * 50;

			((Text)param[1]).text = Utilites.GetComaFormat((int)currentCashValue);

			// Clamps to the target so the final text is exact, then stops itself and schedules
			// Delay.
			if (currentCashValue >= (float)param[2])
			{
				currentCashValue = (float)param[2];

				((Text)param[1]).text = Utilites.GetComaFormat((int)currentCashValue);

                MM_Client.TimerManager.StopTimer(this.DrawValue);
                MM_Client.TimerManager.AddTimer(this.Delay, null, 2f, false);
			}
		}

		/// <summary>
		/// Restarts MoveFnCPanel in return mode, which slides the currency panel back to x 0.
		/// </summary>
		private void Delay(object[] param)
		{
            MM_Client.TimerManager.AddTimer(this.MoveFnCPanel, new object[] { false });
		}

		private void CheckScene()
		{
			// The globe button is turned off only in the tutorial scene and turned on again in
			// every other scene.
			if (MM_Client.StateManager.Scene == Scene.SCENE_TUTORIAL)
			{
				_buttonGlobe.interactable = false;
			}
			else
			{
				_buttonGlobe.interactable = true;
			}
		}

		/// <summary>
		/// One timer tick of the side menu slide, with param[0] true to show and false to hide. The
		/// panel moves 40 per tick and fade alpha changes by 0.01 per tick until x passes the
		/// limit, and then both snap. For example, when showing from 0, x goes through -40 to -440
		/// in 11 ticks, then snaps to -432 with alpha 0.8. When hiding from -432 it takes 11 ticks
		/// to reach 8, then snaps to 0 with alpha 0 and the fade is switched off.
		/// </summary>
		private void TransformMenuShowHide(object[] param)
		{
			if (!(bool)param[0])
			{
				if (_menuShowHide.localPosition.x <= _hideTransform)
				{
					_menuShowHide.localPosition += new Vector3(_speedTransform, 0, 0);
					_imageFade.color = new Color(0, 0, 0, _imageFade.color.a - 0.01f);
				}
				else
				{
					MM_Client.TimerManager.StopTimer(this.TransformMenuShowHide);
					_menuShowHide.localPosition = new Vector3(_hideTransform, 0, 0);
					_imageFade.color = new Color(0, 0, 0, 0);
					_imageFade.gameObject.SetActive(false);
				}
			}
			else
			{
				if (_menuShowHide.localPosition.x >= _showTransform)
				{
					_menuShowHide.localPosition -= new Vector3(_speedTransform, 0, 0);
					_imageFade.color = new Color(0, 0, 0, _imageFade.color.a + 0.01f);
				}
				else
				{
					MM_Client.TimerManager.StopTimer(this.TransformMenuShowHide);
					_menuShowHide.localPosition = new Vector3(_showTransform, 0, 0);
					_imageFade.color = new Color(0, 0, 0, 0.8f);
				}
			}

			_redPointAnimation.SetActive(false);

			// Runs on every tick: until the tutorial is complete, the fade is switched off and the
			// store, message and energy buttons are disabled.
			if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
			{
				_buttonMessage.interactable = true;
				_buttonFcIcon.interactable = true;
				_buttonDollarIcon.interactable = true;
				_buttonPlusEnergy.interactable = true;
				_buttonCrownIcon.interactable = true;
				_buttonFcPlus.interactable = true;
			}
			else
			{
				_imageFade.gameObject.SetActive(false);

				_buttonMessage.interactable = false;
				_buttonFcIcon.interactable = false;
				_buttonDollarIcon.interactable = false;
				_buttonPlusEnergy.interactable = false;
				_buttonCrownIcon.interactable = false;
				_buttonFcPlus.interactable = false;
			}
		}

		private void OnClickMessage()
		{
            MM_Client.SoundManager.StopAllMusicAndSound();
			MM_Client.SoundManager.PlaySound(SFXCode.NavigationButtonV1);

            MM_Client.StateManager.ChangeApplicationState(ApplicationState.STATE_MENU_MESSAGE);
		}

		/// <summary>
		/// A true state clears the stored globe coordinates. In the globe or colony view state the
		/// pages are shown again in place and the menu collapses. In any other state the loading
		/// popup is shown and the change to STATE_MENU_GLOBE is left to WaitLoad, which
		/// TimerManager calls with a 0.1f value.
		/// </summary>
		public void OnClickGlobe(bool state)
		{
			MM_Client.SoundManager.StopAllMusicAndSound();
			MM_Client.SoundManager.PlaySound(SFXCode.NavigationButtonV1);

			if (state)
			{
				MM_Client.GameManager.lastCoordinates = Vector2.zero;
			}

			switch (MM_Client.StateManager.AppState)
			{
				case ApplicationState.STATE_MENU_GLOBE:
				case ApplicationState.STATE_MENU_COLONY_VIEW_PAGE:
					{
						MM_Client.UIManager.ShowPage(UIElementEnum.PAGE_GLOBE_VIEW);
						MM_Client.UIManager.ShowPopup(UIElementEnum.POPUP_MENU);
						MM_Client.UIManager.ShowPopup(UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN);

						this.OnClickHideMenu();
					}
					break;

				default:
					{
						if (MM_Client.StateManager.AppState == ApplicationState.STATE_MENU_PROGRAM)
						{
							// Before leaving the program state, DisActivate is called on the
							// ParticlesTransform found in the current bird model's children.
							MM_Client.PlayerManager.GetCurrentBirdModel().GetComponentInChildren<ParticlesTransform>().DisActivate();
						}
						MM_Client.UIManager.ShowPopup(UIElementEnum.POPUP_LOADING);
						MM_Client.TimerManager.AddTimer(this.WaitLoad, null, 0.1f, false);
					}
					break;
			}
		}

		private void WaitLoad(object[] param)
		{
			MM_Client.StateManager.ChangeApplicationState(ApplicationState.STATE_MENU_GLOBE);
		}

		private void OnClickHome()
		{
			// Before the tutorial is complete, the button only advances the tutorial, and only at
			// the PROGRAM_HOW_TO or TUTOR_WORKSHOP steps; at any other step it does nothing.
			if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
			{
				
				if (MM_Client.StateManager.AppState != ApplicationState.STATE_MENU_WORKSHOP)
				{
					MM_Client.SoundManager.StopAllMusicAndSound();

					// When an object named VsScreenPopUp exists in the scene, the globe and colony
					// pages are recorded through SetLastPages. Otherwise the stored coordinates
					// are cleared.
					if (GameObject.Find("VsScreenPopUp"))
					{
						MM_Client.GameManager.SetLastPages(
							new List<UIElementEnum>(){
								UIElementEnum.POPUP_MENU,
								UIElementEnum.POPUP_VS_SCREEN,
								UIElementEnum.PAGE_COLONY_VIEW,
								UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN,
							}, 
							ApplicationState.STATE_MENU_GLOBE, 
							true);
					}
					else
					{
						MM_Client.GameManager.lastCoordinates = Vector2.zero;
					}

					MM_Client.StateManager.ChangeApplicationState(ApplicationState.STATE_MENU_WORKSHOP);
				}
				else
				{
                    MM_Client.SoundManager.StopAllMusicAndSound();
					// Already in the workshop: the workshop pages are shown again without a state
					// change, and the menu collapses.
					MM_Client.UIManager.ShowPage(UIElementEnum.POPUP_WORKSHOP);
					MM_Client.UIManager.ShowPopup(UIElementEnum.POPUP_MENU);
					MM_Client.UIManager.ShowPopup(UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL);
					MM_Client.UIManager.ShowPopup(UIElementEnum.PAGE_BIRD);

					this.OnClickHideMenu();
				}
			}
			else
			{
				if (MM_Client.PlayerManager.GetPlayerData.tutorPart == (int)TutorialStep.PROGRAM_HOW_TO)
				{
					((TutorialPopUp)MM_Client.UIManager.GetElement(UIElementEnum.POPUP_TUTORIAL)).BeforeLoadProgrammTutor();
				}
				else if (MM_Client.PlayerManager.GetPlayerData.tutorPart == (int)TutorialStep.TUTOR_WORKSHOP)
				{
					((TutorialPopUp)MM_Client.UIManager.GetElement(UIElementEnum.POPUP_TUTORIAL)).WorkShopTutor();
				}
			}
		}

		/// <summary>
		/// Refreshes the energy display before the menu opens. The running slide timer is stopped
		/// first, so a show and a hide never run at the same time.
		/// </summary>
		public void OnClickShowMenu()
		{
			MM_Client.SoundManager.PlaySound(SFXCode.NavigationButtonV1);

            OnServerTimeUpdate(MM_Client.TimerManager.ServerTime);

			_buttonShow.gameObject.SetActive(false);
			_imageFade.gameObject.SetActive(true);

            MM_Client.TimerManager.StopTimer(this.TransformMenuShowHide);
            MM_Client.TimerManager.AddTimer(this.TransformMenuShowHide, new object[] { true }, 0.001f);
			
		}

		/// <summary>
		/// Can be reached from the fade click, the globe and home buttons, and directly; it always
		/// replaces any slide that is in progress.
		/// </summary>
		public void OnClickHideMenu()
		{
			MM_Client.SoundManager.PlaySound(SFXCode.NavigationButtonV1);

			_buttonShow.gameObject.SetActive(true);

            MM_Client.TimerManager.StopTimer(this.TransformMenuShowHide);
            MM_Client.TimerManager.AddTimer(this.TransformMenuShowHide, new object[] { false }, 0.001f);
		}

		private void OnClickFcIcon()
		{
			MM_Client.SoundManager.PlaySound(SFXCode.NavigationButtonV1);
			MM_Client.UIManager.ShowPopup(UIElementEnum.POPUP_FC_STORE);
		}

		private void OnClickDollarIcon()
		{
			MM_Client.SoundManager.PlaySound(SFXCode.NavigationButtonV1);
			MM_Client.UIManager.ShowPopup(UIElementEnum.POPUP_WATCH_QIUCK_VIDEO_FOR_REWARD);
		}

		private void OnClickPlusEnergy()
		{
			MM_Client.SoundManager.PlaySound(SFXCode.NavigationButtonV1);
			MM_Client.UIManager.ShowPopup(UIElementEnum.POPUP_UNIT_AUTO_REPLENISH);
		}

		private void OnClickCrownIcon()
		{
			MM_Client.SoundManager.PlaySound(SFXCode.NavigationButtonV1);
		}

		private void OnClickFcPlus()
		{
			MM_Client.SoundManager.PlaySound(SFXCode.NavigationButtonV1);
		}

		private void OnClickSettings()
		{
			MM_Client.SoundManager.PlaySound(SFXCode.NavigationButtonV1);
			MM_Client.UIManager.ShowPopup(UIElementEnum.POPUP_SETTINGS);
		}

		private void OnClickGoToColony()
		{
			MM_Client.GameManager.lastCoordinates = Vector2.zero;
			MM_Client.StateManager.ChangeApplicationState(ApplicationState.STATE_MENU_COLONY_VIEW_PAGE);
		}

		/// <summary>
		/// Chooses between the home button and the two colony buttons based on the application
		/// state. Workshop-type states show the colony buttons only when EnteredColonyID is not -1,
		/// and they label those buttons with the ID plus one, so an ID of 0 shows "1". States not
		/// listed leave the buttons as they were.
		/// </summary>
		public void CheckButtons()
		{
			switch (MM_Client.StateManager.AppState)
			{
				case ApplicationState.NONE:
				case ApplicationState.STATE_START_LOADING:
				case ApplicationState.STATE_TUTORIAL:
				case ApplicationState.STATE_LOADING:
				case ApplicationState.STATE_MENU_GLOBE:
				case ApplicationState.STATE_MENU_MESSAGE:
				case ApplicationState.STATE_GAME:
				case ApplicationState.STATE_MENU_VICTORY:
				case ApplicationState.STATE_MENU_TOURNAMENT:
				case ApplicationState.STATE_MENU_COLONY_VIEW_PAGE:
				case ApplicationState.STATE_MENU_WAGER_MESSAGE_RESULT:
					{
						_buttonColony.gameObject.SetActive(false);
						_buttonBackColony.gameObject.SetActive(false);

						_buttonHome.gameObject.SetActive(true);
					}
					break;

				case ApplicationState.STATE_MENU_WORKSHOP:
				case ApplicationState.STATE_MENU_PROGRAM:
				case ApplicationState.STATE_MENU_CUSTOMIZE:
				case ApplicationState.STATE_MENU_WORKSHOP_BIRDSTATS:
				case ApplicationState.STATE_MENU_WORKSHOP_REPAIR:
				case ApplicationState.STATE_MENU_TRAINING_UPGRADE:
				case ApplicationState.STATE_MENU_SPONSORS:
					{
						if (MM_Client.GameManager.EnteredColonyID == -1)
						{
							_buttonColony.gameObject.SetActive(false);
							_buttonBackColony.gameObject.SetActive(false);
							_buttonHome.gameObject.SetActive(true);
						}
						else
						{
							_buttonColony.gameObject.SetActive(true);
							_buttonBackColony.gameObject.SetActive(true);
							_buttonHome.gameObject.SetActive(false);

							_textColonyIndex.text = (MM_Client.GameManager.EnteredColonyID + 1).ToString();
							_textColonyIndexOtherBtn.text = (MM_Client.GameManager.EnteredColonyID + 1).ToString();
						}
						
					}
					break;

				default:
					break;
			}
		}

        /// <summary>
        /// Every path below is resolved under _popUp. If a name changes in the hierarchy, Find
        /// returns null and the following GetComponent or gameObject access throws.
        /// </summary>
        private void FillUI()
        {
			_imageFade = _popUp.transform.Find("Image_Fade").GetComponent<Image>();
			// Adds an EventTrigger at run time so that a click on the dark fade behind the open
			// menu closes it.
			EventTrigger evTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
			EventTrigger.Entry Fade = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
			Fade.callback.AddListener((eventData) =>
			{
				this.OnClickHideMenu();
			});
			evTrigger.triggers.Add(Fade);

			_menuShowHide = _popUp.transform.Find("Panel_Menu/Panel_Transform").transform;
			trForDollarParticle = _popUp.transform.Find("Panel_FCnCash/Image_RightBorder/Panel_MenuButtonsDollarIcon/Image_DollarIcon").transform;

			panelFCnCash = _popUp.transform.Find("Panel_FCnCash").gameObject;
			panelFCnCashRect = panelFCnCash.GetComponent<RectTransform>();
			panelCash = _popUp.transform.Find("Panel_FCnCash/Image_RightBorder/Panel_MenuButtonsDollarIcon").gameObject;
			panelFC = _popUp.transform.Find("Panel_FCnCash/Image_RightBorder/Panel_MenuButtonsFcIcon").gameObject;

			_buttonShow = _popUp.transform.Find("Button_OpenMenu").GetComponent<Button>();
			_pointOnButton = _popUp.transform.Find("Button_OpenMenu/MessagesPoint").gameObject;
			_textMessageCountOnButton = _popUp.transform.Find("Button_OpenMenu/MessagesPoint/Text_NewMessageScore").GetComponent<Text>();
			_textCashValue = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsDollarIcon/Text_DollarValue").GetComponent<Text>();
			_textNexUnitTimeValue = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsEnergy/Button_PlusEnergy/Text_NextUnitIn/Text_NexUnitTimeValue").GetComponent<Text>();
			_panelNextUnit = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsEnergy/Button_PlusEnergy/Text_NextUnitIn/").gameObject;
			_redPointAnimation = _popUp.transform.Find("Button_OpenMenu/MessagesPoint/Image_YellowPoint/Image_PointRadial").gameObject;
			_redPointAnimation2 = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsMessageIcon/Image_YellowPoint/Image_PointRadial").gameObject;
			_textFCValue = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsFcIcon/Text_FcValue").GetComponent<Text>();
			_textEnergyCount = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsEnergy/Text_CrownValue").GetComponent<Text>();
			_buttonFcIcon = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsFcIcon/Button_FcIcon").GetComponent<Button>();
			_buttonDollarIcon = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsDollarIcon/Button_DollarIcon").GetComponent<Button>();
			_buttonPlusEnergy = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsEnergy/Button_PlusEnergy").GetComponent<Button>();
			_buttonCrownIcon = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsCrownIcon/Button_CrownIcon").GetComponent<Button>();
			_buttonFcPlus = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsFcIcon/Button_Plus").GetComponent<Button>();

			_buttonHome = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsHomeIcon/Button_HomeIcon").GetComponent<Button>();
			_buttonColony = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsHomeIcon/Button_ColonyView").GetComponent<Button>();
			_textColonyIndex = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsHomeIcon/Button_ColonyView/Text_ColonyNum").GetComponent<Text>();
			_buttonGlobe = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsHomeIcon/Button_GlobeIcon").GetComponent<Button>();
			_buttonMessage = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsMessageIcon/Button_MessageIcon").GetComponent<Button>();
			_textCashValueSingle = _popUp.transform.Find("Panel_FCnCash/Image_RightBorder/Panel_MenuButtonsDollarIcon/Text_DollarValue").GetComponent<Text>();
			_textFCValueSingle = _popUp.transform.Find("Panel_FCnCash/Image_RightBorder/Panel_MenuButtonsFcIcon/Text_FcValue").GetComponent<Text>();

			_fillImage = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsEnergy/Image_EnergyOn").GetComponent<Image>();
			_fillImageFront = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsEnergy/Image_EnergyOn1").GetComponent<Image>();

			// The second colony button lives directly under the popup, outside the sliding panel,
			// so it stays visible while the menu is hidden.
			_textColonyIndexOtherBtn = _popUp.transform.Find("Button_ColonyView/Text_ColonyNum").GetComponent<Text>();
			_buttonBackColony = _popUp.transform.Find("Button_ColonyView").GetComponent<Button>();

			_buttonShow.onClick.AddListener(OnClickShowMenu);

			_buttonMessage.onClick.AddListener(OnClickMessage);
			_buttonGlobe.onClick.AddListener(() => { OnClickGlobe(true); });
			_buttonHome.onClick.AddListener(OnClickHome);

			_buttonFcIcon.onClick.AddListener(OnClickFcIcon);
			_buttonDollarIcon.onClick.AddListener(OnClickDollarIcon);
			_buttonPlusEnergy.onClick.AddListener(OnClickPlusEnergy);
			_buttonCrownIcon.onClick.AddListener(OnClickCrownIcon);
			_buttonFcPlus.onClick.AddListener(OnClickFcPlus);

			// Both colony buttons do the same thing and switch to the colony view page with the
			// stored coordinates cleared.
			_buttonColony.onClick.AddListener(OnClickGoToColony);
			_buttonBackColony.onClick.AddListener(OnClickGoToColony);

			_newMessagePoint = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsMessageIcon/Image_YellowPoint").gameObject;
			_messageCountText = _popUp.transform.Find("Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsMessageIcon/Text_NewMessageScore").GetComponent<Text>();

			// Messages may not be loaded yet when the UI is built; in that case the badge stays as
			// authored until NewMessageAdded runs.
			if (MM_Client.PlayerManager.GetPlayerData.globalMassagesPack != null)
			{
				UpdateMessages();
			}
		}

        /// <summary>
        /// Runs OnServerTimeUpdate first and then overwrites its energy text with a compact form in
        /// which values of 1000 or more are divided by 1000 and get a K. For example, 1500 of 2000
        /// shows as 1.5K/2K. The next server time tick writes plain numbers again.
        /// </summary>
        private void ChangeBirdEventHandler(object newData)
		{
            OnServerTimeUpdate(MM_Client.TimerManager.ServerTime);
            _textEnergyCount.text = (MM_Client.PlayerManager.GetCurrentBird.currentPower >= 1000 ? ((float)MM_Client.PlayerManager.GetCurrentBird.currentPower / 1000.0f).ToString() + 'K' : MM_Client.PlayerManager.GetCurrentBird.currentPower.ToString()) +
                                    '/' + (MM_Client.PlayerManager.GetCurrentBird.power >= 1000 ? ((float)MM_Client.PlayerManager.GetCurrentBird.power / 1000.0f).ToString() + 'K' : MM_Client.PlayerManager.GetCurrentBird.power.ToString());

			// A currentPower of zero gives an empty bar directly; otherwise the bar is
			// currentPower divided by power, for example 30 of 60 gives 0.5.
			_fillImageFront.fillAmount = MM_Client.PlayerManager.GetCurrentBird.currentPower == 0 ? 0 : (float)MM_Client.PlayerManager.GetCurrentBird.currentPower / (float)MM_Client.PlayerManager.GetCurrentBird.power;
        }

		private void AddedNewMessageEventGandler(object newData)
		{
		}

		public void StartTimer()
		{

		}

		private void StopTimer()
		{
		}

		private void FillTimerPOwer(object[] param)
		{
		}

        /// <summary>
        /// Removes the same subscriptions as Hide and also stops the animation timers, so no
        /// callbacks run on this instance afterwards.
        /// </summary>
        public void Dispose()
		{
			MM_Client.PlayerManager.ChangeCashEvent -= this.ChangeChashCount;
			MM_Client.PlayerManager.ChangeCurrentBirdEvent -= this.ChangeBirdEventHandler;
			MM_Client.PlayerManager.onChangeCashSingle -= this.AddValueTimer;
			MM_Client.PlayerManager.AddedNewMessageEvent -= this.NewMessageAdded;

			MM_Client.TimerManager.StopTimer(this.MoveFnCPanel);
			MM_Client.TimerManager.StopTimer(this.DrawValue);
			MM_Client.TimerManager.StopTimer(this.WaitLoad);
			MM_Client.TimerManager.StopTimer(this.TransformMenuShowHide);

			MM_Client.TimerManager.ServerTimeUpdate -= this.OnServerTimeUpdate;

			MM_Client.PlayerManager.MessagesRemoved -= this.NewMessageAdded;
			MM_Client.NetworkManager.Event_NewChatMsg -= this.NewMessageAdded;

			MM_Client.TimerManager.StopTimer(this.FillTimerPOwer);
		}

		/// <summary>
		/// Shared handler for new, removed and chat message events. The data argument is ignored
		/// and the badge is rebuilt only after the message pack has loaded.
		/// </summary>
		private void NewMessageAdded(object newData)
		{
			if (MM_Client.PlayerManager.GetPlayerData.globalMassagesPack != null)
			{
				UpdateMessages();
			}
		}

		/// <summary>
		/// Counts messages with status WAITING or UPDATED and shows that count on both badges, or
		/// hides the badges and clears their text when the count is zero. It needs
		/// globalMassagesPack to be non-null, which both callers check first.
		/// </summary>
		public void UpdateMessages()
		{
			List<GlobalMessage> _messages = MM_Client.PlayerManager.GetPlayerData.globalMassagesPack.packOfGlobalMessages;
			int waitingKeeper = 0;

			for (int i = 0; i < _messages.Count; i++)
			{
				if (_messages[i].status == GlobalMessageStatus.WAITING || _messages[i].status == GlobalMessageStatus.UPDATED)
				{
					waitingKeeper++;
				}
			}

			if (waitingKeeper != 0)
			{
				_newMessagePoint.SetActive(true);
				// Each highlight is turned off and then on again, so its enable logic runs again
				// on every update, even when it was already active.
				_redPointAnimation.SetActive(false);
				_redPointAnimation.SetActive(true);
				_redPointAnimation2.SetActive(false);
				_redPointAnimation2.SetActive(true);
				_pointOnButton.SetActive(true);
				_messageCountText.gameObject.SetActive(true);
				_textMessageCountOnButton.gameObject.SetActive(true);
				_messageCountText.text = waitingKeeper.ToString();
				_textMessageCountOnButton.text = waitingKeeper.ToString();
			}
			else
			{
				_newMessagePoint.SetActive(false);
				_redPointAnimation2.SetActive(false);
				_redPointAnimation.SetActive(false);
				_pointOnButton.SetActive(false);
				_messageCountText.gameObject.SetActive(false);
				_textMessageCountOnButton.gameObject.SetActive(false);
				_messageCountText.GetComponent<Text>().text = string.Empty;
				_textMessageCountOnButton.GetComponent<Text>().text = string.Empty;
			}
		}

		/// <summary>
		/// Runs on every ServerTimeUpdate, and also directly from Show, OnClickShowMenu and
		/// ChangeBirdEventHandler. It refreshes the energy count, the bar and the countdown to the
		/// next unit. While power is below the maximum it starts a refill, unless a cooldown with
		/// the bird type plus "Refill" as its ID is already running.
		/// </summary>
		private void OnServerTimeUpdate(System.DateTime serverTime)
		{
			if (MM_Client.PlayerManager.GetCurrentBird.power != MM_Client.PlayerManager.GetCurrentBird.currentPower)
			{
				if (!MM_Client.CooldownManager.CheckCooldownElementId(MM_Client.PlayerManager.GetCurrentBird.birdType + "Refill"))
				{
					MM_Client.PlayerManager.GetCurrentBird.StartRefillPower();
				}
			}

            if (MM_Client.PlayerManager.GetCurrentBird.currentPower < 0)
            {
                MM_Client.DebugManager.Log("Got Current power below zero --> check cp:" + MM_Client.PlayerManager.GetCurrentBird.currentPower);
            }
            
            // A negative currentPower is logged above and shown here as 0.
            _textEnergyCount.text = (MM_Client.PlayerManager.GetCurrentBird.currentPower < 0? "0" : MM_Client.PlayerManager.GetCurrentBird.currentPower.ToString()) + '/' + MM_Client.PlayerManager.GetCurrentBird.power;

			_fillImageFront.fillAmount = MM_Client.PlayerManager.GetCurrentBird.currentPower == 0 ? 0 : (float)MM_Client.PlayerManager.GetCurrentBird.currentPower / (float)MM_Client.PlayerManager.GetCurrentBird.power;
			// Reads currentTime before this call updates it, so the value comes from the previous
			// update. For example, 30 seconds gives 1 - 0.5 + 0.0333, which is about 0.533.
			_fillImage.fillAmount = 1 - currentTime / 60 + 0.4f / 12;

			// At full power the countdown and the plus-energy button are hidden and no timing work
			// is done.
			if (MM_Client.PlayerManager.GetCurrentBird.currentPower == MM_Client.PlayerManager.GetCurrentBird.power)
			{
				_panelNextUnit.SetActive(false);
				_buttonPlusEnergy.gameObject.SetActive(false);
			}
			else
			{
                _panelNextUnit.SetActive(true);

                // If the next-unit time has already passed, the bird's power is rechecked, and a
                // refill is started if the difference is still negative.
                if (MM_Client.PlayerManager.GetCurrentBird.pointOverTime < MM_Client.TimerManager.ServerTime)
                {
                    MM_Client.PlayerManager.GetCurrentBird.CheckBirdsPower();
                }

				int innerTimer = (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
				if ((int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds < 0)
				{
					MM_Client.PlayerManager.GetCurrentBird.StartRefillPower();
				}

                // A pointOverTime with a year below 2000 is recomputed from the power controller's
                // startTrainingTime.
                if (MM_Client.PlayerManager.GetCurrentBird.pointOverTime.Year < 2000)
                {
                    MM_Client.PlayerManager.GetCurrentBird.PointOverTimeCount(MM_Client.PlayerManager.GetCurrentBird.powerControllerNew.startTrainingTime);
                }

				int time;
                if ((MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds > 0)
				{
					currentTime = (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
					time = (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;

                    // A remaining time of exactly 120 seconds is shown as 60.
                    if (time == 120)
                    {
                        currentTime = 60;
                        time = 60;
                    }
				}
				else
				{
				    System.DateTime da = MM_Client.PlayerManager.GetCurrentBird.pointOverTime;
					System.DateTime k = MM_Client.TimerManager.ServerTime;
                    int a = (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
                    double c = (MM_Client.PlayerManager.GetCurrentBird.powerControllerNew.startTrainingTime.Add(System.TimeSpan.FromMinutes(1)) - MM_Client.TimerManager.ServerTime).TotalSeconds;
					// The next-unit time is recomputed from the current server time, and the
					// remaining seconds are taken again. If 60 plus that value is negative, 60 is
					// added. For example, -70 becomes -10, while -30 stays -30.
					MM_Client.PlayerManager.GetCurrentBird.PointOverTimeCount(MM_Client.TimerManager.ServerTime);
					System.DateTime d = MM_Client.PlayerManager.GetCurrentBird.pointOverTime;
					if (60 + (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds < 0)
					{
						currentTime = 60 + (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
						time = 60 + (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
					}
					else
					{
						currentTime = (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
						time = (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
					}

                    if (time == 120)
                    {
                        currentTime = 60;
                        time = 60;
                    }

					// A time of exactly 60 seconds gives the minimum fill of 0.4/12, about 0.033;
					// any other value uses the same formula as above.
					if (currentTime != 60)
					{
						_fillImage.fillAmount = 1 - currentTime / 60 + 0.4f/12;
					}
					else
					{
						_fillImage.fillAmount = 0.4f / 12;
					}
				}

				// The label shows the remaining seconds after a colon, for example ":45".
				_textNexUnitTimeValue.text = ':' + time.ToString();
				_buttonPlusEnergy.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Parameterless signature used by the onCheckInfo event.
		/// </summary>
		public delegate void ChangeEvents();
	}
}
