/*
 * Runs a pop-up where the player refills the current bird's power, either by spending FC or by
 * watching a rewarded ad, and shows the time left until auto-replenishment. Init must run first:
 * it looks up every child object by path, wires the buttons and a tap on the fade backdrop,
 * subscribes to the ad cooldown event and then hides the page. Show subscribes RefreshTime to
 * server time ticks and Hide unsubscribes it, so the cost, timer text and fill bars refresh once
 * per tick only while the pop-up is open. Update moves three dots along a fixed path while the
 * page is active, and Dispose removes both event subscriptions.
 */
namespace CockFighter.Client {
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;
	using System;

	public class PowerUnitAutoReplenishPopUp : UIElement {

		GameObject 	_canvas;
		GameObject	_page;

		Button	_buttonInstantRefill;
		Button _buttonClose;
		Button _buttonWatchVideo;

		Image _imageFade;

		Image _imageEnergyOn;
		Image _fillImage;

		GameObject _panelFree;
		GameObject _panelCountdown;

		Text _text_FcScore;
		Text _textTimeAutoReplenish;
		Text _textTimeCountdown;
		Text _textRewardValue;
		Text _textPowerStatus;

		float currentTime;

		RectTransform[] _imagesDots = new RectTransform[3];
		/// <summary>
		/// Six positions that RectsMoover is given in Init, together with the three dot rects, for
		/// the dots to move between.
		/// </summary>
		Vector2[]		_dotsMovesPoint = new Vector2[] { new Vector2(-422f, 185f), new Vector2(-379f, 230f), new Vector2(429f, 230f), new Vector2(427f, -191f), new Vector2(384f, -235f), new Vector2(-423f, -235f) };
		RectsMoover		_dotsMoover;
	
		/// <summary>
		/// FC cost of a full refill. SetFC rewrites it on every refresh and
		/// OnClickButtonInstantRefill reads it, so it stays zero until the first refresh.
		/// </summary>
		int _fcForResore;

		public PowerUnitAutoReplenishPopUp() {

		}

		public void Init() {
			_canvas = GameObject.Find("Canvas");

			_page 								= Utilites.Find("PowerUnitAutoReplenishPopUp");

			_imageFade							= _page.transform.Find("Image_Fade").GetComponent<Image> ();
			// The backdrop has no Button, so an EventTrigger is added at runtime to make a
			// pointer-down on it close the pop-up.
			EventTrigger trigger 				= _imageFade.gameObject.AddComponent<EventTrigger>();
			EventTrigger.Entry entry 			= new EventTrigger.Entry();
			entry.eventID 						= EventTriggerType.PointerDown;

			entry.callback.AddListener((eventData) => { this.Hide(); });
			trigger.triggers.Add(entry);

			_buttonInstantRefill				= _page.transform.Find("Button_InstantRefill").GetComponent<Button> ();
			_buttonWatchVideo					= _page.transform.Find("Button_WatchVideo").GetComponent<Button> ();
			_buttonClose						= _page.transform.Find("Button_Close").GetComponent<Button>();

			_text_FcScore                       = _page.transform.Find("Button_InstantRefill/Text_FcScore").GetComponent<Text> ();
			_textTimeAutoReplenish				= _page.transform.Find("Text_TimeAutoReplenish").GetComponent<Text>();
			_textTimeCountdown            	 	= _page.transform.Find("Button_WatchVideo/PanelCountdown/Text_TimeCountdown").GetComponent<Text> ();
			_textRewardValue						= _page.transform.Find("Button_WatchVideo/PanelFree/Text_ScoreFree").GetComponent<Text> ();
			_textPowerStatus					= _page.transform.Find("Text_CurrentPower").GetComponent<Text>();

			_panelFree 							= _page.transform.Find ("Button_WatchVideo/PanelFree").gameObject;
			_panelCountdown						= _page.transform.Find ("Button_WatchVideo/PanelCountdown").gameObject;

			_imageEnergyOn						= _page.transform.Find("Image_EnergyOn1").GetComponent<Image>();
			_fillImage							= _page.transform.Find("Image_EnergyOn").GetComponent<Image>();

			_buttonInstantRefill.onClick.AddListener (OnClickButtonInstantRefill);
			_buttonWatchVideo.onClick.AddListener (OnClickWatchVideo);
			_buttonClose.onClick.AddListener(() => this.Hide ());

			// The reward text is set only here, so a later change to
			// Main.powerUnitReplenishADReward shows only after Init runs again.
			_textRewardValue.text = Main.powerUnitReplenishADReward + " FREE\nUNITS";
			AdsController.CooldownFinishedEvent 		+= CooldownFinishedEventHandler;

			//MOVERS
			_imagesDots[0] = _page.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
			_imagesDots[1] = _page.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
			_imagesDots[2] = _page.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

			_dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

			this.Hide();
		}
			
		public void Update() {
			if(_page.activeInHierarchy) {
				_dotsMoover.MoveRectsBetweenPoints();
			}
		}

		public void Show() {

			// Refreshing once right away fills in the values before the first tick arrives. The
			// later ticks then come through the subscription.
			OnServerTimeUpdate(MM_Client.TimerManager.ServerTime);
			MM_Client.TimerManager.ServerTimeUpdate += OnServerTimeUpdate;

			// Globe swiping stays locked while the pop-up is open, and Hide releases it.
			MM_Client.GameManager.isLockSwipeForGlobe = true;
			_textTimeCountdown.text = MM_Client.ADManager.GetCooldownTime(Enumerators.AdsCaller.REPLENISH);
			_page.SetActive(true);
			UpdateView();
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.PowerUnitRequirementMet); 
			CheckAds();
		}

		public void Hide() {
			MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
			MM_Client.GameManager.isLockSwipeForGlobe = false;
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation); 
			_page.SetActive(false);
		}

		public void Dispose () {
			MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
			AdsController.CooldownFinishedEvent 		-= CooldownFinishedEventHandler;
		}

		void OnClickWatchVideo() {
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1); 
			// The active panel, chosen by CheckAds, shows whether a rewarded ad was ready.
			if (_panelFree.activeInHierarchy == true) {

				MM_Client.ADManager.ShowAD (Enumerators.AdsType.REWARDED, Enumerators.AdsCaller.REPLENISH);

				// The pop-up closes after the ad starts only when the bird is already at full
				// power. Otherwise it stays open.
				if (MM_Client.PlayerManager.GetCurrentBird.currentPower == MM_Client.PlayerManager.GetCurrentBird.power) {
					Hide ();
				}
			} else {
				MM_Client.UIManager.ShowErrorPopup (ErrorPopUp.ErrorType.ADS_IS_IN_COOLDOWN);
			}
		}

		void OnClickButtonInstantRefill() {
			// The cost is the value SetFC stored at the last refresh. The player pays it and the
			// bird gets energy equal to its full power.
			if (MM_Client.PlayerManager.GetPlayerData.FC >= _fcForResore) {
				MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Large_Purchase_Tap); 
				Hide();
				MM_Client.PlayerManager.ChangeFCCount(-_fcForResore);
				MM_Client.PlayerManager.IncreaseEnergy(MM_Client.PlayerManager.GetCurrentBird.power);
			} else {
				MM_Client.UIManager.ShowErrorPopup (ErrorPopUp.ErrorType.NOT_ENOUGH_FC);
			}
		}

		public void UpdateView() {
			Bird _bird = MM_Client.PlayerManager.GetCurrentBird;
			// RefreshTime later writes this fill again, with a guard for zero current power.
			_imageEnergyOn.fillAmount = (float)_bird.currentPower / (float)_bird.power;
			_textPowerStatus.text = _bird.currentPower + "/" + _bird.power;
			RefreshTime(MM_Client.TimerManager.ServerTime);
		}

		/// <summary>
		/// The bool argument is ignored, and nothing happens while the page is hidden.
		/// </summary>
		void CooldownFinishedEventHandler(bool data) {
			if (_page.activeInHierarchy) {
				CheckAds();
				UpdateView();
			}
		}

		/// <summary>
		/// The serverTime parameter is not used, and TimerManager.ServerTime is read directly
		/// instead.
		/// </summary>
		private void RefreshTime (DateTime serverTime) {
			if (_panelCountdown.activeInHierarchy) {
				_textTimeCountdown.text = MM_Client.ADManager.GetCooldownTime(Enumerators.AdsCaller.REPLENISH);
			}

			SetFC();
			_imageEnergyOn.fillAmount = (MM_Client.PlayerManager.GetCurrentBird.currentPower == 0) ? 0f : (float)MM_Client.PlayerManager.GetCurrentBird.currentPower / (float)MM_Client.PlayerManager.GetCurrentBird.power;
			int seconds;

			// Seconds until pointOverTime. If that is still ahead, the value is used as it is, and
			// exactly 120 becomes 60.
			if ((MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds > 0) {
				currentTime = (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
				seconds = (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
				if(seconds == 120) {
					currentTime = 60f;
					seconds = 60;
				}
			} else {
				// Once pointOverTime has passed, PointOverTimeCount is called with the current
				// time and the gap is measured again.
				MM_Client.PlayerManager.GetCurrentBird.PointOverTimeCount(MM_Client.TimerManager.ServerTime);

				// A gap more than 60 seconds in the past is shifted by 60, for example -75 becomes
				// -15. Any other gap is kept unchanged.
				if((60 + (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds < 0)) {
					currentTime = 60 + (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
					seconds = 60 + (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
				} else {
					currentTime = (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
					seconds = (int)(MM_Client.PlayerManager.GetCurrentBird.pointOverTime - MM_Client.TimerManager.ServerTime).TotalSeconds;
				}

				if(seconds == 120) {
					currentTime = 60f;
					seconds = 60;
				}
			}

			// Example: with 45 seconds left the fill is 1 - 45/60 = 0.25 plus the constant offset.
			// At exactly 60 only the offset remains.
			if(currentTime != 60) {
				_fillImage.fillAmount = 1f - currentTime / 60f + 0.033333335f;
			} else {
				_fillImage.fillAmount = 0.033333335f;
			}

			if (_textTimeAutoReplenish != null) {
				Bird _bird = MM_Client.PlayerManager.GetCurrentBird;
				
				// At full power the text is cleared, and the early return also skips the power
				// status update at the end.
				if (_bird.power == _bird.currentPower) {
					_textTimeAutoReplenish.text = string.Empty;
					return;
				}

				_bird.BirdsPowerValueChanged();
				// Time until full is startTrainingTime plus one minute per missing point, minus
				// now. Example: 5 points missing with training started 2 minutes ago gives 3
				// minutes, shown as "3m ".
				TimeSpan t = (MM_Client.PlayerManager.GetCurrentBird.powerControllerNew.startTrainingTime + TimeSpan.FromMinutes(MM_Client.PlayerManager.GetCurrentBird.power - MM_Client.PlayerManager.GetCurrentBird.currentPower) - MM_Client.TimerManager.ServerTime);

				// Zero parts are left out. t.Hours does not include whole days, so 25 hours shows
				// as "1h ".
				string h = (t.Hours == 0) ? string.Empty : t.Hours + "h ";
				string m = (t.Minutes == 0) ? string.Empty : t.Minutes + "m ";
				string s = (t.Seconds == 0) ? string.Empty : t.Seconds + "s ";

				// A negative part, which occurs once the target time has passed, is shown by its
				// absolute value.
				if(t.Hours < 0) {
					h = (-1 * t.Hours).ToString () + "h ";
				}

				if(t.Minutes < 0) {
					m = (-1 * t.Minutes).ToString () + "m";
				}

				if(t.Seconds < 0) {
					s = (-1 * t.Seconds).ToString () + "s ";
				}

				_textTimeAutoReplenish.text = "<b>" + h + m + s + "</b>";
			} else {
				// Without the timer text there is nothing to refresh, so the tick handler
				// unsubscribes itself.
				MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
			}

			_textPowerStatus.text = "" + MM_Client.PlayerManager.GetCurrentBird.currentPower + "/" + MM_Client.PlayerManager.GetCurrentBird.power;
		}

		void CheckAds() {
			// RefreshTime updates the countdown text only while the countdown panel is active.
			if (MM_Client.ADManager.IsAdsReady(Enumerators.AdsType.REWARDED, Enumerators.AdsCaller.REPLENISH)) {
				_panelFree.SetActive (true);
				_panelCountdown.SetActive (false);
			} else {
				_panelFree.SetActive (false);
				_panelCountdown.SetActive (true);
			}
		}

		private void SetFC() {
			Bird _bird = MM_Client.PlayerManager.GetCurrentBird;
			// The cost is the missing power divided by 10, rounded up. Example: 23 missing gives 2
			// + 1 = 3, 20 gives 2, and a full bird gives 0.
			int powerToReplenish = _bird.power - _bird.currentPower;
			int fcPerFullRefill = powerToReplenish/10;

			int fcToAdd;

			if ((powerToReplenish) % 10 != 0) {
				fcToAdd = 1;
			} else {
				fcToAdd = 0;
			}

			int resoreValue = fcPerFullRefill + fcToAdd;

			_text_FcScore.text = resoreValue.ToString ();
			_fcForResore = resoreValue;
		}

		/// <summary>
		/// Subscribed in Show and removed in Hide and Dispose. It forwards each tick to
		/// RefreshTime.
		/// </summary>
		private void OnServerTimeUpdate(DateTime serverTime) {
			RefreshTime(serverTime);
		}
	}
}
