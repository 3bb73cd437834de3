/*
 * Drives a popup where the player sees who holds the entered colony title, can accept that
 * holder's FC wager, can swap opponents once a holding timer runs out, or can start a fight. Init
 * looks up the UI nodes under the page once, wires the button and fade-tap handlers, then hides
 * the page. Show subscribes to title-holder changes and server-time ticks and fills the view; Hide
 * and Dispose remove those subscriptions. Every title lookup indexes player data by the game
 * manager's EnteredColonyID and EnteredTitle, so both must be set before Show. Most button clicks
 * play a sound, enable their click animation and run the real action 0.2 seconds later through the
 * timer manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace CockFighter.Client
{
	public class ColonySponsorshipFightPopUp : UIElement 
	{
		private GameObject _canvas;
		private GameObject _wagerPanel;
		private GameObject _panelBirdsImages;
		private GameObject _panelSwap;
		private GameObject _swapTimerElement;
		private GameObject _panelSetRisk;
		private GameObject _page;
		private GameObject _gemsHolder;
		private GameObject _colonyLogoHolder; 

		private Button _buttonFight;
		private Button _buttonAcceptRisk;
		private Button _buttonCancel;
		private Button _buttonSwap;
		private Button _buttonAcceptWager;
		private Button _buttonClose;

		private Text _swapTimer;
		private Text _incomeValue;
		private Text _wagerCashValue;
		private Text _titleHolderName;
		private Text _swapOutForLabel;
		private Text _titleHolderName1;
		private Text _wagerFCValue;
		private Text _textAccepted;
		private Text _textAcceptFCRiskValue;
		private Text _wagerSponsorCardCount;

		private Image _imageFade;
		private Image _imageFadeConfirmWagerPopup;
		private Image _imageTitleLogoOutline;

		private BirdsPanel _panelBirdHolder;
		private BirdIconsPanel _birdIconsPanel;

		private RectsMoover _dotsMoover;
		private RectsMoover _dotsMoover2;

		private List<GameObject> _gemsObjects; 
		private List<GameObject> _coloniesLogos;
		private List<GameObject> _titlesLogos;  

		private Transform _titleLogoHolder;

		private RectTransform[] _imagesDots = new RectTransform[3];
		/// <summary>
		/// Waypoints handed to RectsMoover together with the three dots in _imagesDots; Update
		/// advances them only while the page is active.
		/// </summary>
		private Vector2[] _dotsMovesPoint = 
		{
			new Vector2(-329, 388),
			new Vector2(-262, 455),
			new Vector2(342, 455),
			new Vector2(342, -432),
			new Vector2(275, -498),
			new Vector2(-329, -498),
			new Vector2(-329, -363),
			new Vector2(-352, -341),
			new Vector2(-329, -323),
		};
		/// <summary>
		/// Second waypoint set for the dots under Panel_AcceptWager; Update moves these only while
		/// _wagerPanel is also active in the hierarchy.
		/// </summary>
		private RectTransform[] _imagesDots2 = new RectTransform[3];
		private Vector2[] _dotsMovesPoint2 = 
		{
			new Vector2(-393, 273),
			new Vector2(-328, 343),
			new Vector2(407,  343),
			new Vector2(407, -26),
			new Vector2(342, -90),
			new Vector2(-393, -90),
		};

		public ColonySponsorshipFightPopUp () 
		{

		}

		/// <summary>
		/// Must run once before Show or Update. Every path is relative to the page object, and a
		/// missing node makes the following .gameObject or GetComponent access throw a
		/// NullReferenceException.
		/// </summary>
		public void Init()
		{
			_canvas = GameObject.Find ("Canvas");

			_page = Utilites.Find ("ColonySponsorshipFightPopUp", false);
			_panelSwap = _page.transform.Find ("Panel_Right/SwapPanel").gameObject;
			_swapTimerElement = _panelSwap.transform.Find ("Image_TimeBack").gameObject;
			_panelSetRisk = _page.transform.Find ("Panel_AcceptWager").gameObject;
			_panelBirdsImages = _page.transform.Find ("Panel_Right/Panel_EnemyColony/Panel_BirdsImages").gameObject;
			_panelBirdHolder = new BirdsPanel(_page.transform.Find("Panel_Right/Image_BirdBackYou/Panel_Bird").gameObject, false, false);

			_buttonFight = _page.transform.Find ("Panel_Right/Button_Fight").GetComponent<Button> ();
			_buttonSwap = _panelSwap.transform.Find ("Button_Swap").GetComponent<Button> ();
			_buttonAcceptWager = _page.transform.Find ("Panel_Right/WagerPanel/Button_AcceptWager").GetComponent<Button> ();
			_swapTimer = _swapTimerElement.transform.Find ("Text_TimeSwap").GetComponent<Text> ();
			_swapOutForLabel = _page.transform.Find ("Panel_Right/SwapPanel/Text_SwapOutForLabel").GetComponent<Text> ();
			_titleHolderName = _page.transform.Find ("Panel_Right/Panel_EnemyColony/Image_TextOutLine/Text_Name").GetComponent<Text> ();
			_titleHolderName1 = _page.transform.Find ("Panel_Right/Text_Name").GetComponent<Text> ();
			_incomeValue = _page.transform.Find ("Panel_Right/Text_DollarScore").GetComponent<Text> ();
            _buttonAcceptRisk = _panelSetRisk.transform.Find("Button_Accept").GetComponent<Button>();
            _buttonCancel = _panelSetRisk.transform.Find("Button_Cancel").GetComponent<Button>();

            _wagerCashValue = _page.transform.Find ("Panel_Right/WagerPanel/Text_DollarScore").GetComponent<Text> ();
			_textAcceptFCRiskValue = _page.transform.Find ("Panel_AcceptWager/Text FC_Value").GetComponent<Text> ();
			_wagerFCValue = _page.transform.Find ("Panel_Right/WagerPanel/Text_FbScore").GetComponent<Text> ();
			_wagerSponsorCardCount = _page.transform.Find ("Panel_Right/WagerPanel/Text_CrystalScore").GetComponent<Text> ();

			_colonyLogoHolder = _page.transform.Find ("Panel_Right/ColonyLogoHolder").gameObject;

			_birdIconsPanel = new BirdIconsPanel (_panelBirdsImages);
			_buttonClose = _page.transform.Find ("Panel_Right/Button_Close").GetComponent<Button> ();
			// The close button and the fade-image tap registered below both route to
			// OnClickHideMenu.
			_buttonClose.onClick.AddListener (OnClickHideMenu);

			// Child order matters: UpdateWindowData shows the logo whose index equals the title's
			// colonyId.
			_coloniesLogos = new List<GameObject> ();
			for (int i = 0; i < _colonyLogoHolder.transform.childCount; i++) 
			{
				_coloniesLogos.Add (_colonyLogoHolder.transform.GetChild (i).gameObject);  
			}

			// Gems are indexed by the same loop bound as _coloniesLogos, so this holder needs at
			// least as many children as the colony logo holder.
			_gemsHolder = _page.transform.Find ("Panel_Right/WagerPanel/Panel_Crystal").gameObject;
			_gemsObjects = new List<GameObject>();
			for (int i = 0; i < _gemsHolder.transform.childCount; i++) 
			{
				_gemsObjects.Add (_gemsHolder.transform.GetChild (i).gameObject);  
			}

			_wagerPanel = _page.transform.Find ("Panel_Right/WagerPanel").gameObject;
			_textAccepted = _wagerPanel.transform.Find ("Text_Accepted").GetComponent<Text> (); 

			_imageFade = _page.transform.Find ("Image_Fade").GetComponent<Image> ();
			_imageFadeConfirmWagerPopup = _panelSetRisk.transform.Find ("Image_Fade").GetComponent<Image> ();

            // A PointerDown trigger on the page-wide fade image closes the whole popup when the
            // player taps it.
            EventTrigger eventTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry selfDestructEntry = new EventTrigger.Entry();
            selfDestructEntry.eventID = EventTriggerType.PointerDown;
            selfDestructEntry.callback.AddListener((eventData) => OnClickHideMenu());
            eventTrigger.triggers.Add(selfDestructEntry);

            // The fade inside the accept-wager panel only hides that panel and leaves the popup
            // open.
            EventTrigger eventTrigger2 = _imageFadeConfirmWagerPopup.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry selfDestructEntry2 = new EventTrigger.Entry();
            selfDestructEntry2.eventID = EventTriggerType.PointerDown;
            selfDestructEntry2.callback.AddListener((eventData) => _panelSetRisk.SetActive(false));
            eventTrigger2.triggers.Add(selfDestructEntry2);

            _buttonFight.onClick.AddListener (OnClickFight);
			_buttonSwap.onClick.AddListener (OnClickButtonSwap);
			_buttonAcceptRisk.onClick.AddListener (OnClicButtonkAcceptRisk);
			_buttonCancel.onClick.AddListener (OnClicButtonkCancel);
			_buttonAcceptWager.onClick.AddListener (OnClickButtonAcceptWager);

			// Click animations start disabled; each click handler enables its own before deferring
			// its action.
			_buttonFight.GetComponent<ButtonClickAnim> ().enabled = false;
			_buttonSwap.GetComponent<ButtonClickAnim> ().enabled = false;
			_buttonAcceptRisk.GetComponent<ButtonClickAnim> ().enabled = false;
			_buttonCancel.GetComponent<ButtonClickAnim> ().enabled = false;
			_buttonAcceptWager.GetComponent<ButtonClickAnim> ().enabled = false;

			_imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
			_imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
			_imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();
			_dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

			_imagesDots2[0] = _page.transform.Find("Panel_AcceptWager/Image_BluePoint").GetComponent<RectTransform>();
			_imagesDots2[1] = _page.transform.Find("Panel_AcceptWager/Image_BluePoint (1)").GetComponent<RectTransform>();
			_imagesDots2[2] = _page.transform.Find("Panel_AcceptWager/Image_BluePoint (2)").GetComponent<RectTransform>();
			_dotsMoover2 = new RectsMoover(_imagesDots2, _dotsMovesPoint2);

			_titleLogoHolder = _page.transform.Find ("Panel_Right/Panel_EnemyColony/Image_SponsorshipTitleIconHolder");
			_titlesLogos = new List<GameObject> ();
			// Indexed by EnteredColonyID in SetTargetTitleLogo, so child order must follow colony
			// ids.
			for (int i = 0; i < _titleLogoHolder.childCount; i++) 
			{
				_titlesLogos.Add (_titleLogoHolder.GetChild (i).gameObject);  
			}

			_imageTitleLogoOutline = _page.transform.Find ("Panel_Right/Panel_EnemyColony/Image_BorderColonyWestworeIcon").GetComponent<Image>();
			 
			_imageTitleLogoOutline.color = Color.red;


			// Hide also removes handlers that were never added, which has no effect on a C# event.
			Hide();
		}

		/// <summary>
		/// Shows only the child whose index equals EnteredColonyID: with four children and id 2,
		/// child 2 is on and 0, 1 and 3 are off. An id at or beyond the child count hides them all.
		/// </summary>
		private void SetTargetTitleLogo()
		{
			for (int i = 0; i < _titlesLogos.Count; i++) 
			{
				if (MM_Client.GameManager.EnteredColonyID == i)
				{
					_titlesLogos [i].SetActive (true);  
				}else
				{
					_titlesLogos [i].SetActive (false);
				}
			}
		}

		public void Update()
		{
			if (_page.activeInHierarchy)
			{
				_dotsMoover.MoveRectsBetweenPoints();

				if (_wagerPanel.activeInHierarchy)
				{
					_dotsMoover2.MoveRectsBetweenPoints();
				}
			}
		}

		/// <summary>
		/// Subscribes on each call, so calling Show twice without Hide attaches each handler twice.
		/// </summary>
		public void Show() 
		{
			MM_Client.GameManager.Event_ChangeTitleHolder += ChangeTitleHolder;
			MM_Client.TimerManager.ServerTimeUpdate += OnServerTimeUpdate;

			// The accept-risk confirmation panel always starts closed.
			_panelSetRisk.SetActive (false);

			Title title = MM_Client.PlayerManager.GetPlayerData.Colonies [MM_Client.GameManager.EnteredColonyID].titles [MM_Client.GameManager.EnteredTitle];

            float incom = title.income * 3;

			_incomeValue.text = title.income.ToString();

			// Called with no arguments, ChangeTitleHolder takes the newHolder == null branch, so
			// the wager controls follow the stored isWagerAccepted flag.
			ChangeTitleHolder ();

            _page.SetActive(true);

			UpdateWindowData (title);

			SetTargetTitleLogo ();
		}

		/// <summary>
		/// Handler for Event_ChangeTitleHolder, also called directly from Show; it refills the
		/// holder's name, bird and wager and refreshes the swap timer.
		/// </summary>
		public void ChangeTitleHolder(PlayerLight oldHolder = null, PlayerLight newHolder = null)
		{
			Title title = MM_Client.PlayerManager.GetPlayerData.Colonies [MM_Client.GameManager.EnteredColonyID].titles [MM_Client.GameManager.EnteredTitle];

			// Writes to the shared title data, so the holder's bird is at full health both in the
			// displayed stats and when OnClickFightCont later takes it as the enemy bird.
			title.titleHolder.holdingBirdExemplar.currentHealth = title.titleHolder.holdingBirdExemplar.maxHealth;

			_panelBirdHolder.SetBirdStat(title.titleHolder.holdingBirdExemplar, -1, false);
			_birdIconsPanel.SetBirdsIcons(title.titleHolder.holdingBirdExemplar);
			_titleHolderName.text = title.titleHolder.playerName;
			_titleHolderName1.text = title.titleHolder.playerName;
			// An equal amount is still allowed: with a wager of 500, FC 400 disables the button
			// and FC 500 enables it.
			_buttonAcceptWager.interactable = title.titleHolder.wager>MM_Client.PlayerManager.GetPlayerData.FC ? false : true;
			_wagerFCValue.text = title.titleHolder.wager.ToString ();

			// With no new holder, the accept button appears only for a positive, unaccepted wager;
			// an accepted one shows the accepted text, and a wager of zero or less shows neither.
			// A new holder clears acceptance so the player must accept again, and the button is
			// then shown whatever the wager.
			if (newHolder == null) 
			{
				if (title.titleHolder.wager > 0 && !title.isWagerAccepted) 
				{
					_buttonAcceptWager.gameObject.SetActive (true);
					_textAccepted.gameObject.SetActive (false);
				}
				else 
				{
					_buttonAcceptWager.gameObject.SetActive (false);
					_textAccepted.gameObject.SetActive (true);

					if (title.titleHolder.wager <= 0)
					{
						_textAccepted.gameObject.SetActive (false);
					}
				}
			} 
			else 
			{
				_buttonAcceptWager.gameObject.SetActive (true);
				_textAccepted.gameObject.SetActive (false);
				title.isWagerAccepted = false;
			}

			// Updates the swap timer at once instead of waiting for the next server-time tick.
			OnServerTimeUpdate (MM_Client.TimerManager.ServerTime);
		}

		public void Hide() 
		{
			MM_Client.GameManager.Event_ChangeTitleHolder -= ChangeTitleHolder;
			MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;

			_page.SetActive(false);
		}

		/// <summary>
		/// Stops any deferred click actions still pending so none runs after disposal, then drops
		/// both event subscriptions.
		/// </summary>
		public void Dispose()
		{
			MM_Client.TimerManager.StopTimer(OnClicButtonkCancelCont);
			MM_Client.TimerManager.StopTimer(OnClicButtonkAcceptRiskCont);
			MM_Client.TimerManager.StopTimer(OnClickButtonAcceptWagerCont);
			MM_Client.TimerManager.StopTimer(OnClickButtonSwapCont);
			MM_Client.TimerManager.StopTimer(OnClickFightCont);

			MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
			MM_Client.GameManager.Event_ChangeTitleHolder -= ChangeTitleHolder;
		}

		private void OnClickFight()
		{
			MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.FightButton);

			_buttonFight.GetComponent<ButtonClickAnim> ().enabled = true;

			MM_Client.TimerManager.AddTimer (OnClickFightCont, null, 0.2f);
		}

		/// <summary>
		/// Hides this popup before opening the VS screen, handing it the holder's bird through
		/// GameManager.enemyBirdForFight.
		/// </summary>
		private void OnClickFightCont(object[] param)
		{
			Hide ();

			MM_Client.GameManager.enemyBirdForFight = MM_Client.PlayerManager.GetPlayerData.Colonies [MM_Client.GameManager.EnteredColonyID].titles [MM_Client.GameManager.EnteredTitle].titleHolder.holdingBirdExemplar;

			MM_Client.UIManager.ShowPopup (Enumerators.UIElementEnum.POPUP_VS_SCREEN);
		}

		/// <summary>
		/// Closes through the UI manager, then casts the colony view element to ColonyViewPage and
		/// calls MoveCamera with (0, 0); the cast throws InvalidCastException if that element is
		/// another type.
		/// </summary>
		private void OnClickHideMenu()
		{
			MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.Cancel_CloseoutNavigation);
			MM_Client.UIManager.HidePopup (Enumerators.UIElementEnum.POPUP_COLONY_SPONSORSHIP_FIGHT);
			((ColonyViewPage)(GameClient.Get <IUIManager>().GetElement(Enumerators.UIElementEnum.PAGE_COLONY_VIEW))).MoveCamera(new Vector2(0, 0), 99);
		}

		private void OnClickButtonSwap()
		{
			MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.NavigationButtonV1);

			_buttonSwap.GetComponent<ButtonClickAnim> ().enabled = true;

			MM_Client.TimerManager.AddTimer (OnClickButtonSwapCont, null, 0.2f);
		}

		/// <summary>
		/// Sends the entered colony, title and current holder. The swap button is interactable only
		/// after the holding time has passed, as set in OnServerTimeUpdate.
		/// </summary>
		private void OnClickButtonSwapCont(object[] param)
		{
            Title title = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle];
            MM_Client.NetworkManager.Request_Swap(MM_Client.GameManager.EnteredColonyID, MM_Client.GameManager.EnteredTitle, title.titleHolder);
		}

		private void OnClickButtonAcceptWager()
		{
			MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.start_training);

			_buttonAcceptWager.GetComponent<ButtonClickAnim> ().enabled = true;

			MM_Client.TimerManager.AddTimer (OnClickButtonAcceptWagerCont, null, 0.2f);
		}

		/// <summary>
		/// Only opens the confirmation panel showing the wager; FC is deducted after Accept is
		/// pressed in that panel.
		/// </summary>
		private void OnClickButtonAcceptWagerCont(object[] param)
		{
			_textAcceptFCRiskValue.text = MM_Client.PlayerManager.GetPlayerData.Colonies [MM_Client.GameManager.EnteredColonyID].titles [MM_Client.GameManager.EnteredTitle].titleHolder.wager.ToString();
			_panelSetRisk.SetActive (true);
		}

		private void OnClicButtonkAcceptRisk()
		{
			MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.NavigationButtonV1);

			_buttonAcceptRisk.GetComponent<ButtonClickAnim> ().enabled = true;

			MM_Client.TimerManager.AddTimer (OnClicButtonkAcceptRiskCont, null, 0.2f);
		}

		/// <summary>
		/// The flag stays set on the shared title, so a later Show keeps the accept button hidden
		/// until a holder change clears it.
		/// </summary>
		private void OnClicButtonkAcceptRiskCont(object[] param)
		{
			Title title = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle];

			title.isWagerAccepted = true;

			MM_Client.PlayerManager.ChangeFCCount (-title.titleHolder.wager, false, false, false);

			_panelSetRisk.SetActive (false);
			_buttonAcceptWager.gameObject.SetActive (false);
			_textAccepted.gameObject.SetActive (true);
		}

		private void OnClicButtonkCancel()
		{
			MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.Cancel_CloseoutNavigation);

			_buttonCancel.GetComponent<ButtonClickAnim> ().enabled = true;

			MM_Client.TimerManager.AddTimer (OnClicButtonkCancelCont, null, 0.2f);
		}

		private void OnClicButtonkCancelCont(object[] param)
		{
			_panelSetRisk.SetActive (false);
		}

		/// <summary>
		/// Wager cash is six times the income, with income cast to int before the multiplication so
		/// any fraction is dropped first. Values above 999 are shortened by integer division:
		/// income 250 gives 1500, shown as "1K"; income 150 gives 900, shown as "900".
		/// </summary>
		private void UpdateWindowData(Title title)
		{
			// The sponsor card count is always shown as 1.
			int incom = 1;

			int wagerIncom = (int)title.income * 6;

			_wagerCashValue.text = wagerIncom>999 ? wagerIncom/1000+"K":wagerIncom.ToString();
			_wagerSponsorCardCount.text = incom.ToString();

			// Only the logo and gem at the title's colonyId are shown; every other index is
			// hidden.
			for (int i = 0; i < _coloniesLogos.Count; i++) 
			{
				if (title.colonyId == i)
				{
					_gemsObjects [i].SetActive (true);  
					_coloniesLogos [i].SetActive (true);  
				}else
				{
					_gemsObjects [i].SetActive (false);
					_coloniesLogos [i].SetActive (false);
				}
			}
		}

		/// <summary>
		/// Holding time minus server time is the time left; at zero or above, swap is locked and
		/// the countdown shows, otherwise swap is enabled. Example: holding ends at 12:05:00 and
		/// the server says 12:04:30, so 30 seconds remain.
		/// </summary>
		private void OnServerTimeUpdate(DateTime serverTime)
		{
			TimeSpan titleHoldingTimeElapsed = MM_Client.PlayerManager.GetPlayerData.holdingTime[MM_Client.GameManager.EnteredColonyID][MM_Client.GameManager.EnteredTitle] - serverTime;

			if (titleHoldingTimeElapsed.TotalSeconds >= 0)
			{
				// The label and timer element change only when the state flips, tested through
				// activeSelf, so each tick does not rewrite the label.
				if (!_swapTimerElement.activeSelf)
				{
                    _swapOutForLabel.text = "SWAP OUT FOR A DIFFERENT OPPONENT IN";
					_swapTimerElement.SetActive (true);
				}

				_buttonSwap.interactable = false;

				_swapTimer.text = Utilites.GetTimersFormat(titleHoldingTimeElapsed,30, "#FFFFFFFF", "#FFFFFFFF");
			
			}
			else 
			{
				if (_swapTimerElement.activeSelf)
				{
                    _swapOutForLabel.text = "SWAP OUT FOR A DIFFERENT OPPONENT";
					_swapTimerElement.SetActive (false);
				}

				_buttonSwap.interactable = true;
			}
		}
	}
}
