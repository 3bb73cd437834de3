/*
 * Runs the battle screen: Init finds the widgets under the FightPage object, subscribes SetHP to
 * the GameManager damage event and hides the page, then Show prepares one fight and Update drives
 * the timer text, health bars, fade-to-KO sequence and battle camera each frame. Most fight state
 * is shared through MM_Client.GameManager: health values, the IsGame, IsFighting and isDestroy
 * flags, and the FirstPressPos orbit offsets that GetAngle and MoveCamera both read and write.
 * Each onNextMove event restarts a TimerManager callback that fills the energy bar. Init must run
 * before Show, and Show before any frame with IsGame set, because Update reads the camera that
 * SetBirds fetches. Hide undoes the per-fight subscriptions, and Dispose removes every
 * subscription and timer this class creates.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CockFighter.Client
{
	public class FightPage : UIElement
	{
		/// <summary>
		/// Most of these serialized references are reassigned by Init and FillUI through name
		/// lookups under the page, so values set in the inspector are replaced at Init.
		/// </summary>
		[SerializeField]
		private GameObject _canvas;

		[SerializeField]
		private GameObject _page;

		[SerializeField]
		private Button _buttonSkipToResults;

		[SerializeField]
		private Button _buttonPlay;

		[SerializeField]
		private Button _buttonSpeed;

		[SerializeField]
		private Button _buttonPause;

		[SerializeField]
		private Image _imageWeapon;

		[SerializeField]
		private Image _imageKOFired;

		/// <summary>
		/// Trailing health bars: SetHP leaves them alone and HPAnim drains them toward the main
		/// bars, so recent damage stays visible for a moment.
		/// </summary>
		[Space(10f)]
		[SerializeField]
		private Image _imageHpSliderPlayer1;

		[SerializeField]
		private Image _imageHpSliderOpponent1;

		/// <summary>
		/// Main health bars, set at once by SetHP to current health divided by max health.
		/// </summary>
		[Space(10f)]
		[SerializeField]
		private Image _imageHpSliderPlayer;

		[SerializeField]
		private Image _imageHpSliderOpponent;

		[SerializeField]
		private Image _imageHpHearthPlayer;

		[SerializeField]
		private Image _imageHpHearthOpponent;

		/// <summary>
		/// Shown only after EnergyFill has collected the full energy cost of the next move, and
		/// hidden again when a new move starts.
		/// </summary>
		[SerializeField]
		private Image _imagebles;

		[SerializeField]
		private Image _imagebles1;

		/// <summary>
		/// The first image (_imageEnergyOn1) holds the collected units at 1/16 of fill per unit;
		/// _imageEnergyOn shows progress toward the next unit.
		/// </summary>
		[SerializeField]
		private Image _imageEnergyOn1;

		[SerializeField]
		private Image _imageEnergyOn;

		[SerializeField]
		private RectTransform _swipeRect;

		[SerializeField]
		private RectTransform _swipeRect2;

		[SerializeField]
		private GameObject _panelPause;

		[SerializeField]
		private GameObject _panelCountdown;

		[SerializeField]
		private GameObject _panelBirdPlayer;

		[SerializeField]
		private GameObject _panelBigKO;

		[SerializeField]
		private GameObject _particleKO;

		[SerializeField]
		private GameObject _panelBirdOpponent;

		[SerializeField]
		private Text _textNextMove;

		[SerializeField]
		private ParticleSystem _particleFireMain;

		[SerializeField]
		private ParticleSystem _particleFireFront;

		/// <summary>
		/// Alpha of this group is ramped by UpdateDark to black out the screen and then reveal it
		/// again.
		/// </summary>
		[SerializeField]
		private CanvasGroup _panelFrontDark;

		private BirdsPanel PanelBirdPlayer;

		private BirdsPanel PanelBirdOpponent;

		private Bird _birdPlayer;

		private Bird _birdOpponent;

		/// <summary>
		/// Not serialized; FillUI assigns these by path.
		/// </summary>
		private Text _textXSpeed;

		private Text _textBattleTimer;

		private Text _textEnergyScore;

		private Text _textPlayerName;

		private Text _textOpponentName;

		private Text _textBirdLifePlayer;

		private Text _textBirdLifeOpponent;

		private Scrollbar _scrollbarSpeedReplay;

		/// <summary>
		/// Scaled seconds gathered toward the current energy unit; EnergyFill resets it to 0 after
		/// each unit.
		/// </summary>
		private float t;

		/// <summary>
		/// Energy units completed for the current move, compared against the move's energy cost.
		/// </summary>
		private int numEnergy;

		/// <summary>
		/// Set true in SetHP when either side's health reaches zero.
		/// </summary>
		private bool gameOver;

		/// <summary>
		/// Value shown in the battle timer text, derived from BattleTimer in Update.
		/// </summary>
		private int time;

		/// <summary>
		/// Degrees of field of view per pixel of pinch change; fingers moving 20 pixels farther
		/// apart lower the field of view by 2.
		/// </summary>
		public float perspectiveZoomSpeed = 0.1f;

		/// <summary>
		/// Stage flags for the UpdateDark sequence: hide (fading to black), then show (fading
		/// back), then showKO (waiting before the big KO panel).
		/// </summary>
		private bool hide;

		private bool show;

		private bool showKO;

		/// <summary>
		/// Unscaled seconds counted during the showKO stage; the big KO panel appears at 2.5.
		/// </summary>
		private float timerShowKO;

		/// <summary>
		/// Direction of the red pulse on the next-move text: false while red rises, true while it
		/// falls.
		/// </summary>
		private bool _colorBack;

		/// <summary>
		/// Extra orbit angle from a horizontal drag, in the same units as FirstPressPos.x: start x
		/// minus current x, divided by 1000.
		/// </summary>
		private float _angle;

		/// <summary>
		/// Screen positions of the press start and current pointer in GetAngle, and the swipe
		/// vector between them.
		/// </summary>
		private Vector2 _firstPressPos = new Vector2(-45f, -45f);

		private Vector2 _secondPressPos = Vector2.one;

		private Vector2 _currentSwipe;

		/// <summary>
		/// Battle camera, fetched in SetBirds; Update and MoveCamera use it and need Show to have
		/// run first.
		/// </summary>
		private Camera _cameraMove;

		/// <summary>
		/// Unscaled seconds spent in destroy camera mode, used for a 0.5 second delay before time
		/// speeds back up.
		/// </summary>
		private float _time;

		public FightPage()
		{
		}

		/// <summary>
		/// Order matters: FillUI needs _page, and Hide needs _panelCountdown from FillUI. FillUI
		/// adds button listeners each call, so Init is meant to run once.
		/// </summary>
		public void Init()
		{
			_canvas = GameObject.Find("Canvas");
			_page = Utilites.Find("FightPage", false);
			this.FillUI();
			MM_Client.GameManager.onDamage += this.SetHP;
			this.Hide();
		}

		public void Update()
		{
			this.HPAnim();
			// Up to 60 the raw seconds are shown. Above 60 the value is moved to 100 plus the
			// excess and formatted with "0:00", where the colon is literal: BattleTimer 75.4 gives
			// 75 - 60 + 100 = 115, shown as "1:15". The cap of 130 stops the display at "1:30".
			if (MM_Client.GameManager.BattleTimer <= 60f)
			{
				this.time = (int)MM_Client.GameManager.BattleTimer;
				this._textBattleTimer.text = this.time.ToString();
			}
			else
			{
				this.time = (int)MM_Client.GameManager.BattleTimer - 60 + 100;
				if (this.time > 130)
				{
					this.time = 130;
				}
				this._textBattleTimer.text = this.time.ToString("0:00");
			}
			this.UpdateDark();
			// Between rounds of a running game the view slowly widens, at 10 degrees per second up
			// to 85, while the orbit offsets drift and move the camera in MoveCamera.
			if (MM_Client.GameManager.IsGame && !MM_Client.GameManager.IsFighting)
			{
				this._cameraMove.fieldOfView = this._cameraMove.fieldOfView + Time.deltaTime * 10f;
				this._cameraMove.fieldOfView = Mathf.Clamp(this._cameraMove.fieldOfView, 50f, 85f);
				MM_Client.GameManager.FirstPressPos.x = MM_Client.GameManager.FirstPressPos.x - Time.deltaTime / 10f;
				MM_Client.GameManager.FirstPressPos.y = MM_Client.GameManager.FirstPressPos.y + Time.deltaTime * 0.8f;
			}
			if (!MM_Client.GameManager.IsGame)
			{
				return;
			}
			// If IsFighting and isDestroy are both set, both camera modes run in this order in the
			// same frame.
			if (MM_Client.GameManager.IsFighting)
			{
				this.MoveCamera(false);
			}
			if (MM_Client.GameManager.isDestroy)
			{
				this.MoveCamera(true);
			}
		}

		/// <summary>
		/// Runs the KO transition that HidePanel starts. It fades to black at 1.5 alpha per real
		/// second (about 0.67 s), calls MoveCameraToKO while the screen is fully black, fades back
		/// in, and shows the big KO panel 2.5 s later. Unscaled time keeps it running while the
		/// game is slowed or paused.
		/// </summary>
		private void UpdateDark()
		{
			if (this.hide)
			{
				this._panelFrontDark.alpha = this._panelFrontDark.alpha + Time.unscaledDeltaTime * 1.5f;
				if (this._panelFrontDark.alpha >= 1f)
				{
					this.hide = false;
					this.show = true;
					MM_Client.GameManager.MoveCameraToKO();
				}
			}
			if (this.show)
			{
				this._panelFrontDark.alpha = this._panelFrontDark.alpha - Time.unscaledDeltaTime * 1.5f;
				if (this._panelFrontDark.alpha <= 0f)
				{
					this.show = false;
					this.showKO = true;
				}
			}
			if (this.showKO)
			{
				this.timerShowKO = this.timerShowKO + Time.unscaledDeltaTime;
				if (this.timerShowKO >= 2.5f)
				{
					this.showKO = false;
					this._panelBigKO.SetActive(true);
				}
			}
			// While the page is open and the text is not exactly "NEXT MOVE" (as after
			// MovesOfOut), its red channel pulses between 0.2 and 1 at 2 units per scaled second,
			// so a pause stops the pulse.
			if (this._page.activeSelf && this._textNextMove.text != "NEXT MOVE")
			{
				if (!this._colorBack)
				{
					this._textNextMove.color = this._textNextMove.color + new Color(Time.deltaTime * 2f, 0f, 0f, 0f);
					if (this._textNextMove.color.r >= 1f)
					{
						this._colorBack = true;
					}
				}
				else
				{
					this._textNextMove.color = this._textNextMove.color - new Color(Time.deltaTime * 2f, 0f, 0f, 0f);
					if (this._textNextMove.color.r < 0.2f)
					{
						this._colorBack = false;
					}
				}
			}
		}

		/// <summary>
		/// Only sets the flag; UpdateDark does the fade over the following frames.
		/// </summary>
		public void HidePanel()
		{
			this.hide = true;
		}

		/// <summary>
		/// Stops all audio, activates the fire particle object (true is passed as its active
		/// state), opens the page with the dark overlay and big KO cleared, then sets up both
		/// birds. Music starts through a timer that MusicDaley stops once it has started a track;
		/// Hide and Dispose also stop it.
		/// </summary>
		public void Show()
		{
			MM_Client.SoundManager.StopAllMusicAndSound();
			MM_Client.SoundManager.StopAllSoundsAdmin();
			this.DisableFireParticle(true);
			this._page.SetActive(true);
			this._panelFrontDark.alpha = 0f;
			this._panelBigKO.SetActive(false);
			MM_Client.GameManager.IsFight = true;
			this.SetBirds();
			if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
			{
				((DataManager)MM_Client.DataManager).isTutorFightStart = true;
				((TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL)).SetFightTutor();
			}
			MM_Client.TimerManager.AddTimer(this.MusicDaley, null, 0.5f, true, false, 0, 0, false);
		}

		/// <summary>
		/// Chooses the track by colony id 0 to 4. If that track is already playing the timer is
		/// left running, so later calls do nothing until the track stops, then start it again. An
		/// unknown id only logs.
		/// </summary>
		private void MusicDaley(object obj)
		{
			MM_Client.DebugManager.Log("Mus Delay");
			switch (MM_Client.GameManager.BattleProgram.colonyId)
			{
			case 0:
				if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.Colony1))
				{
					MM_Client.DebugManager.Log("Colony 1 music");
					MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.Colony1, true, 0f);
					MM_Client.TimerManager.StopTimer(this.MusicDaley);
					break;
				}
				break;
			case 1:
				if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.Colony2))
				{
					MM_Client.DebugManager.Log("Colony 2 music");
					MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.Colony2, true, 0f);
					MM_Client.TimerManager.StopTimer(this.MusicDaley);
					break;
				}
				break;
			case 2:
				if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.Colony3))
				{
					MM_Client.DebugManager.Log("Colony 3 music");
					MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.Colony3, true, 0f);
					MM_Client.TimerManager.StopTimer(this.MusicDaley);
					break;
				}
				break;
			case 3:
				if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.Colony4))
				{
					MM_Client.DebugManager.Log("Colony 4 music");
					MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.Colony4, true, 0f);
					MM_Client.TimerManager.StopTimer(this.MusicDaley);
					break;
				}
				break;
			case 4:
				if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.Garuda))
				{
					MM_Client.DebugManager.Log("Colony 5 music");
					MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.Garuda, true, 0f);
					MM_Client.TimerManager.StopTimer(this.MusicDaley);
					break;
				}
				break;
			default:
				MM_Client.DebugManager.Log("DEFAULT VALUE OF MUSIC");
				break;
			}
		}

		/// <summary>
		/// Sets the fire particle object's active state to the argument; with the default it is
		/// turned off.
		/// </summary>
		public void DisableFireParticle(bool state = false)
		{
			this._particleFireMain.gameObject.SetActive(state);
		}

		/// <summary>
		/// Trailing bars only move down, by a quarter of the full bar per scaled second: dropping
		/// from 1.0 to 0.6 takes 1.6 s. If the main bar rises above a trailing bar, the trailing
		/// bar stays where it is.
		/// </summary>
		private void HPAnim()
		{
			if (this._imageHpSliderPlayer1.fillAmount > this._imageHpSliderPlayer.fillAmount)
			{
				this._imageHpSliderPlayer1.fillAmount = this._imageHpSliderPlayer1.fillAmount - Time.deltaTime / 4f;
			}
			if (this._imageHpSliderOpponent1.fillAmount > this._imageHpSliderOpponent.fillAmount)
			{
				this._imageHpSliderOpponent1.fillAmount = this._imageHpSliderOpponent1.fillAmount - Time.deltaTime / 4f;
			}
		}

		/// <summary>
		/// OnClickButtonPlay runs first to reset speed to 1x and timeScale to 1 before the fight is
		/// set up.
		/// </summary>
		private void SetBirds()
		{
			this.OnClickButtonPlay();
			MM_Client.GameManager.Refresh();
			this._cameraMove = MM_Client.GameManager.GetBattleCamera().GetComponent<Camera>();
			MM_Client.GameManager.FirstPressPos = new PressP();
			this._angle = 0f;
			this._birdPlayer = MM_Client.GameManager.BirdPlayer;
			this._birdOpponent = MM_Client.GameManager.BirdOpponent;
			this._textPlayerName.text = this._birdPlayer.ownerName;
			this._textOpponentName.text = this._birdOpponent.ownerName;
			// The battle program's birdPlayer may belong to the other side, so its stats are
			// mapped straight when its owner name matches the local player's name and swapped
			// otherwise.
			BirdFightStuts birdPlayer;
			BirdFightStuts birdOpponent;
			if (MM_Client.GameManager.BattleProgram.birdPlayer.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName)
			{
				birdPlayer = MM_Client.GameManager.BattleProgram.battleStats.birdPlayer;
				birdOpponent = MM_Client.GameManager.BattleProgram.battleStats.birdOpponent;
			}
			else
			{
				birdOpponent = MM_Client.GameManager.BattleProgram.battleStats.birdPlayer;
				birdPlayer = MM_Client.GameManager.BattleProgram.battleStats.birdOpponent;
			}
			this._birdPlayer.isReserved = Enumerators.Reserved.NONE;
			this._birdOpponent.isReserved = Enumerators.Reserved.NONE;
			this.PanelBirdPlayer.SetBirdStat(this._birdPlayer, birdPlayer.w, birdPlayer.l, this._birdPlayer.kos, false);
			this.PanelBirdOpponent.SetBirdStat(this._birdOpponent, birdOpponent.w, birdOpponent.l, this._birdOpponent.kos, false);
			// With zero damage these calls only redraw both bars from GameManager health; health
			// already at 0 or below takes SetHP's game-over branch.
			this.SetHP(true, 0, false);
			this.SetHP(false, 0, false);
			this._panelCountdown.SetActive(true);
			// Show adds these handlers without removing old ones first, so each Show needs a
			// matching Hide or Dispose, or StartBattle and StartEnergy would run more than once
			// per event.
			this._panelCountdown.GetComponent<AnimEvent>().onStartGame += new AnimEvent.ChangeAnimationEvent(MM_Client.GameManager.StartBattle);
			MM_Client.GameManager.onNextMove += new ChangeEvents(this.StartEnergy);
			this._imageEnergyOn.fillAmount = 0f;
			this._imageEnergyOn1.fillAmount = 0f;
			// Shows the weapon and "0/cost" (cost in cyan rich text) for the first operation owned
			// by the local player's bird. If there is none, the weapon and text keep their earlier
			// values.
			for (int i = 0; i < MM_Client.GameManager.BattleProgram.operations.Count; i++)
			{
				if (MM_Client.GameManager.BattleProgram.operations[i].bird == this._birdPlayer.ownerName)
				{
					Move moveType = Move.GetMoveType(MM_Client.GameManager.BattleProgram.operations[i].type.ToString(), this._birdPlayer.birdType);
					this._imageWeapon.sprite = GameManager.GetSpriteWeapon(moveType.type);
					this._textEnergyScore.text = string.Concat(new object[] { "0/<color=#18F7F7FF>", moveType.EnergyCost, "</color>" });
					break;
				}
			}
		}

		/// <summary>
		/// Handler for onNextMove, where i indexes BattleProgram.operations. It resets the energy
		/// display for that move and restarts the fill timer.
		/// </summary>
		private void StartEnergy(int i)
		{
			Move moveType = Move.GetMoveType(MM_Client.GameManager.BattleProgram.operations[i].type.ToString(), this._birdPlayer.birdType);
			this._imageWeapon.sprite = GameManager.GetSpriteWeapon(moveType.type);
			this._textEnergyScore.text = string.Concat(new object[] { "0/<color=#18F7F7FF>", moveType.EnergyCost, "</color>" });
			this.t = 0f;
			this.numEnergy = 0;
			this._imageEnergyOn.fillAmount = 0f;
			this._imageEnergyOn1.fillAmount = 0f;
			this._imagebles.gameObject.SetActive(false);
			this._imagebles1.gameObject.SetActive(false);
			this._textNextMove.gameObject.SetActive(true);
			// Seconds per energy unit, which shrinks as speed rises: speed 100 gives 5 * 1 / 16 =
			// 0.3125 s, so 16 units take 5 s, while speed 50 gives 0.625 s per unit.
			float single = 5f * (100f / (float)this._birdPlayer.speed) / 16f;
			// Stopping before adding leaves a single EnergyFill timer; param[0] is seconds per
			// unit and param[1] is the move's energy cost.
			MM_Client.TimerManager.StopTimer(this.EnergyFill);
			MM_Client.TimerManager.AddTimer(this.EnergyFill, new object[] { single, moveType.EnergyCost }, 0f, true, false, 0, 0, false);
		}

		/// <summary>
		/// Timer callback. It stops itself once the bird is destroyed or fighting ends, and makes
		/// no progress while the player is stunned.
		/// </summary>
		private void EnergyFill(object[] param)
		{
			if (MM_Client.GameManager.isDestroy || !MM_Client.GameManager.IsFighting)
			{
				MM_Client.TimerManager.StopTimer(this.EnergyFill);
				return;
			}
			if (!MM_Client.GameManager.IsStunPlayer)
			{
				this.t += Time.deltaTime;
				this._imageEnergyOn.fillAmount = this.t / (float)param[0];
				// On a full unit, time past the unit boundary is dropped rather than carried into
				// the next unit.
				if (this._imageEnergyOn.fillAmount >= 1f)
				{
					this.numEnergy++;
					this._textEnergyScore.text = string.Concat(new object[] { this.numEnergy, "/<color=#18F7F7FF>", param[1], "</color>" });
					// Each unit adds 1/16 to the collected bar, plus a small fixed offset: 4 units
					// give 0.0625 * 4 + 0.017 = 0.267.
					this._imageEnergyOn1.fillAmount = 0.0625f * (float)this.numEnergy + 0.017f;
					this.t = 0f;
					this._imageEnergyOn.fillAmount = 0f;
					// When the cost is reached, filling stops and the next-move text gives way to
					// the two ready images until the next StartEnergy.
					if (this.numEnergy >= (int)param[1])
					{
						MM_Client.TimerManager.StopTimer(this.EnergyFill);
						this._textNextMove.gameObject.SetActive(false);
						this._imagebles.gameObject.SetActive(true);
						this._imagebles1.gameObject.SetActive(true);
					}
				}
			}
		}

		/// <summary>
		/// Puts the energy panel into its out-of-moves state. Because the text is no longer "NEXT
		/// MOVE", UpdateDark keeps pulsing it red.
		/// </summary>
		public void MovesOfOut()
		{
			this._imageEnergyOn.fillAmount = 0f;
			this._imageEnergyOn1.fillAmount = 0f;
			this._imagebles.gameObject.SetActive(false);
			this._imagebles1.gameObject.SetActive(false);
			this._textNextMove.gameObject.SetActive(true);
			this._imageWeapon.gameObject.SetActive(false);
			this._textNextMove.GetComponent<RectTransform>().anchoredPosition = new Vector3(-60f, -245f, 0f);
			this._textNextMove.text = "<size=50>OUT OF MOVES!!</size>";
			this._textEnergyScore.text = string.Concat(new object[] { 0, "/<color=#18F7F7FF>", 0, "</color>" });
			this._textNextMove.color = Color.red;
		}

		/// <summary>
		/// Handler for onDamage, also called with 0 to redraw. Damage is subtracted from the shared
		/// GameManager health. Above zero, the bar fill is health over max and its color comes from
		/// the fill: max 200 and health 150 give fill 0.75 and text "150/200".
		/// </summary>
		private void SetHP(bool player, int hpDamage = 0, bool ko = false)
		{
			if (player)
			{
				MM_Client.GameManager.PlayerHealth = MM_Client.GameManager.PlayerHealth - hpDamage;
				if (MM_Client.GameManager.PlayerHealth > 0)
				{
					this._imageHpSliderPlayer.fillAmount = (float)MM_Client.GameManager.PlayerHealth / (float)this._birdPlayer.maxHealth;
					this._imageHpSliderPlayer.color = Bird.GetColor(this._imageHpSliderPlayer.fillAmount);
					this._imageHpHearthPlayer.color = Bird.GetColor(this._imageHpSliderPlayer.fillAmount);
					this._textBirdLifePlayer.text = string.Concat(MM_Client.GameManager.PlayerHealth, "/", this._birdPlayer.maxHealth);
					this.PanelBirdPlayer.SetHP(MM_Client.GameManager.PlayerHealth, this._birdPlayer.maxHealth);
				}
				else
				{
					MM_Client.GameManager.PlayerHealth = 0;
					this._imageHpSliderPlayer.fillAmount = (float)this._birdPlayer.currentHealth / (float)this._birdPlayer.maxHealth;
					this._imageHpSliderPlayer.color = Bird.GetColor(this._imageHpSliderPlayer.fillAmount);
					this._imageHpHearthPlayer.color = Bird.GetColor(this._imageHpSliderPlayer.fillAmount);
					this._textBirdLifePlayer.text = string.Concat(this._birdPlayer.currentHealth, "/", this._birdPlayer.maxHealth);
					this.PanelBirdPlayer.SetHP(this._birdPlayer.currentHealth, this._birdPlayer.maxHealth);
					this._imageHpSliderOpponent.fillAmount = (float)this._birdOpponent.currentHealth / (float)this._birdOpponent.maxHealth;
					this._imageHpSliderOpponent.color = Bird.GetColor(this._imageHpSliderOpponent.fillAmount);
					this._imageHpHearthOpponent.color = Bird.GetColor(this._imageHpSliderOpponent.fillAmount);
					this._textBirdLifeOpponent.text = string.Concat(this._birdOpponent.currentHealth, "/", this._birdOpponent.maxHealth);
					this.PanelBirdOpponent.SetHP(this._birdOpponent.currentHealth, this._birdOpponent.maxHealth);
					this.gameOver = true;
					MM_Client.GameManager.CheckWiner(ko, false);
				}
			}
			else
			{
				MM_Client.GameManager.OppHealth = MM_Client.GameManager.OppHealth - hpDamage;
				if (MM_Client.GameManager.OppHealth > 0)
				{
					this._imageHpSliderOpponent.fillAmount = (float)MM_Client.GameManager.OppHealth / (float)this._birdOpponent.maxHealth;
					this._imageHpSliderOpponent.color = Bird.GetColor(this._imageHpSliderOpponent.fillAmount);
					this._imageHpHearthOpponent.color = Bird.GetColor(this._imageHpSliderOpponent.fillAmount);
					this._textBirdLifeOpponent.text = string.Concat(MM_Client.GameManager.OppHealth, "/", this._birdOpponent.maxHealth);
					this.PanelBirdOpponent.SetHP(MM_Client.GameManager.OppHealth, this._birdOpponent.maxHealth);
					// Fraction of the opponent's health already lost, which drives the fire
					// effect: 150 of 200 left gives 0.25.
					float single = 1f - (float)MM_Client.GameManager.OppHealth / (float)this._birdOpponent.maxHealth;
					this.SetEmission(single);
				}
				else
				{
					MM_Client.GameManager.OppHealth = 0;
					this._imageHpSliderPlayer.fillAmount = (float)this._birdPlayer.currentHealth / (float)this._birdPlayer.maxHealth;
					this._imageHpSliderPlayer.color = Bird.GetColor(this._imageHpSliderPlayer.fillAmount);
					this._imageHpHearthPlayer.color = Bird.GetColor(this._imageHpSliderPlayer.fillAmount);
					this._textBirdLifePlayer.text = string.Concat(this._birdPlayer.currentHealth, "/", this._birdPlayer.maxHealth);
					this.PanelBirdPlayer.SetHP(this._birdPlayer.currentHealth, this._birdPlayer.maxHealth);
					this._imageHpSliderOpponent.fillAmount = (float)this._birdOpponent.currentHealth / (float)this._birdOpponent.maxHealth;
					this._imageHpSliderOpponent.color = Bird.GetColor(this._imageHpSliderOpponent.fillAmount);
					this._imageHpHearthOpponent.color = Bird.GetColor(this._imageHpSliderOpponent.fillAmount);
					this._textBirdLifeOpponent.text = string.Concat(this._birdOpponent.currentHealth, "/", this._birdOpponent.maxHealth);
					this.PanelBirdOpponent.SetHP(this._birdOpponent.currentHealth, this._birdOpponent.maxHealth);
					this.gameOver = true;
					MM_Client.GameManager.CheckWiner(ko, false);
				}
			}
		}

		/// <summary>
		/// Scales the fire with coef from 0 to 1: main rate 15 * coef, front rate 2 * coef, size
		/// 1.8 * clamp(coef + 0.4). At coef 0.25 this gives rates 3.75 and 0.5 and size 1.17; size
		/// reaches its 1.8 maximum at coef 0.6. The emission module is a struct view onto the
		/// particle system, so setting it through the local copy changes the system.
		/// </summary>
		private void SetEmission(float coef)
		{
			ParticleSystem.EmissionModule emission = this._particleFireMain.emission;
			emission.rateOverTime = 15f * coef;
			this._particleFireMain.startSize = 1.8f * Mathf.Clamp(coef + 0.4f, 0f, 1f);
			ParticleSystem.EmissionModule emissionModule = this._particleFireFront.emission;
			emissionModule.rateOverTime = 2f * coef;
			this._particleFireFront.startSize = 1.8f * Mathf.Clamp(coef + 0.4f, 0f, 1f);
			this._imageKOFired.color = new Color(1f, 1f, 1f, coef + 0.05f);
		}

		/// <summary>
		/// Removes only the countdown and next-move handlers and the music timer; the onDamage
		/// subscription and EnergyFill timer are left for Dispose.
		/// </summary>
		public void Hide()
		{
			this._panelCountdown.GetComponent<AnimEvent>().onStartGame -= new AnimEvent.ChangeAnimationEvent(MM_Client.GameManager.StartBattle);
			MM_Client.GameManager.onNextMove -= new ChangeEvents(this.StartEnergy);
			this._page.SetActive(false);
			MM_Client.TimerManager.StopTimer(this.MusicDaley);
		}

		/// <summary>
		/// Asks GameManager to decide the winner straight away, with its second flag set, and
		/// closes the countdown so it cannot start the battle afterwards.
		/// </summary>
		private void OnClickButtonSkipToResults()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false, null, 0f, false);
			MM_Client.GameManager.CheckWiner(false, true);
			this._panelCountdown.SetActive(false);
		}

		/// <summary>
		/// Resumes at normal speed and pitch. Assigning the scrollbar value raises its
		/// onValueChanged listener when the value changes, so OnClickButtonSpeed may also run; 0.5
		/// falls in its 1x band, so the result is the same 1x state.
		/// </summary>
		private void OnClickButtonPlay()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0f, false);
			this._buttonPlay.gameObject.SetActive(false);
			this._panelPause.gameObject.SetActive(true);
			this._scrollbarSpeedReplay.value = 0.5f;
			this._textXSpeed.text = "1x";
			Time.timeScale = 1f;
			MM_Client.SoundManager.SetCurrentPitch(Time.timeScale);
		}

		/// <summary>
		/// Pausing sets timeScale to 0, which freezes energy fill, HP trails and the text pulse.
		/// UpdateDark and MoveCamera use unscaled time and keep running.
		/// </summary>
		private void OnClickButtonPause()
		{
			if (MM_Client.GameManager.IsFighting)
			{
				MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0f, false);
				this._buttonPlay.gameObject.SetActive(true);
				this._panelPause.gameObject.SetActive(false);
				Time.timeScale = 0f;
			}
		}

		/// <summary>
		/// Bound to _buttonSpeed in FillUI. It clears the game flags and GameManager events and
		/// particles before switching the application state.
		/// </summary>
		private void OnClickReplay()
		{
			MM_Client.GameManager.IsFighting = false;
			MM_Client.GameManager.IsGame = false;
			MM_Client.GameManager.OffEvents();
			MM_Client.GameManager.OffParticles();
			MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_GAME);
		}

		/// <summary>
		/// The listener argument is ignored and the scrollbar value is read instead. Bands: up to
		/// 0.12 is 1/4x, up to 0.374 is 1/2x, above 0.874 is 3x, above 0.625 is 2x, and the rest is
		/// 1x. Each band snaps the handle to a fixed value, so dropping it at 0.7 gives 2x with the
		/// handle at 0.75.
		/// </summary>
		private void OnClickButtonSpeed(float value)
		{
			if (this._scrollbarSpeedReplay.value <= 0.12f)
			{
				this.SetSpeed("1/4x", 0f, 0.25f);
			}
			else if (this._scrollbarSpeedReplay.value <= 0.374f)
			{
				this.SetSpeed("1/2x", 0.25f, 0.5f);
			}
			else if (this._scrollbarSpeedReplay.value > 0.625f)
			{
				if (this._scrollbarSpeedReplay.value > 0.874f)
				{
					this.SetSpeed("3x", 1f, 3f);
				}
				else
				{
					this.SetSpeed("2x", 0.75f, 2f);
				}
			}
			else
			{
				this.SetSpeed("1x", 0.5f, 1f);
			}
		}

		/// <summary>
		/// Swipe areas in the order GetAngle tests them.
		/// </summary>
		public RectTransform[] GetRect()
		{
			return new RectTransform[] { this._swipeRect, this._swipeRect2 };
		}

		/// <summary>
		/// The text check skips repeats, and it also stops the loop when the assigned scrollbar
		/// value calls OnClickButtonSpeed again, because that call lands in the same band with the
		/// same text. Any speed change also leaves the paused state.
		/// </summary>
		private void SetSpeed(string text, float value, float scale)
		{
			if (!(this._textXSpeed.text == text))
			{
				MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0f, false);
				this._textXSpeed.text = text;
				this._scrollbarSpeedReplay.value = value;
				Time.timeScale = scale;
				MM_Client.SoundManager.SetCurrentPitch(scale);
				this._buttonPlay.gameObject.SetActive(false);
				this._panelPause.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Does nothing until both bird objects exist. The aim point is the birds' midpoint in x
		/// and z, at the opponent's height plus 5.
		/// </summary>
		private void MoveCamera(bool destroy)
		{
			if (MM_Client.GameManager.BirdOpponentObject == null || MM_Client.GameManager.BirdObject == null)
			{
				return;
			}
			Vector3 birdOpponentObject = new Vector3((MM_Client.GameManager.BirdOpponentObject.transform.position.x - MM_Client.GameManager.BirdObject.transform.position.x) / 2f + MM_Client.GameManager.BirdObject.transform.position.x, MM_Client.GameManager.BirdOpponentObject.transform.position.y + 5f, (MM_Client.GameManager.BirdOpponentObject.transform.position.z - MM_Client.GameManager.BirdObject.transform.position.z) / 2f + MM_Client.GameManager.BirdObject.transform.position.z);
			// Fight mode: the camera turns toward the aim point at 2 times real frame time, or
			// snaps to it once a swipe has started.
			if (!destroy)
			{
				Vector3 eulerAngles = birdOpponentObject - this._cameraMove.transform.position;
				Quaternion quaternion = Quaternion.LookRotation(eulerAngles);
				this._cameraMove.transform.rotation = Quaternion.Lerp(this._cameraMove.transform.rotation, quaternion, Time.unscaledDeltaTime * 2f);
				if (MM_Client.GameManager.haveSwipe)
				{
					this._cameraMove.transform.LookAt(birdOpponentObject);
				}
				// Offsets the vector from the player (both shifted by 7 in x and z) by the orbit
				// offsets, FirstPressPos.x plus _angle for the x terms and FirstPressPos.y for the
				// z terms. With all offsets at 0, the result is the opponent's position plus 7 in
				// x and z.
				int num = 7;
				float positionX = MM_Client.GameManager.BirdObject.transform.position.x + (float)num;
				float single = MM_Client.GameManager.BirdOpponentObject.transform.position.x + (float)num;
				float single1 = 0f;
				float positionZ = MM_Client.GameManager.BirdObject.transform.position.z + (float)num;
				float single2 = MM_Client.GameManager.BirdOpponentObject.transform.position.z + (float)num;
				float single3 = 0f;
				this.GetAngle();
				single1 = (single - positionX) * Mathf.Cos(MM_Client.GameManager.FirstPressPos.x + this._angle) - (single2 - positionZ) * Mathf.Sin(MM_Client.GameManager.FirstPressPos.y) + positionX;
				single3 = (single - positionX) * Mathf.Sin(MM_Client.GameManager.FirstPressPos.x + this._angle) + (single2 - positionZ) * Mathf.Cos(MM_Client.GameManager.FirstPressPos.y) + positionZ;
				// Only when FirstPressPos is exactly (-45, -45) does the camera itself move toward
				// the orbit point, keeping its height. Any other value moves CameraTarget toward
				// the aim point instead.
				if (MM_Client.GameManager.FirstPressPos.x != -45f || MM_Client.GameManager.FirstPressPos.y != -45f)
				{
					MM_Client.GameManager.CameraTarget.transform.position = Vector3.Lerp(MM_Client.GameManager.CameraTarget.transform.position, birdOpponentObject, Time.unscaledDeltaTime * 2f);
				}
				else
				{
					this._cameraMove.transform.position = Vector3.Lerp(this._cameraMove.transform.position, new Vector3(single1, this._cameraMove.transform.position.y, single3), Time.unscaledDeltaTime * 2f);
				}
				// Pinch zoom: previous finger distance minus current distance changes the field of
				// view, so spreading the fingers zooms in; it is clamped to 50 to 100.
				if (Input.touchCount == 2)
				{
					Touch touch = Input.GetTouch(0);
					Touch touch1 = Input.GetTouch(1);
					Vector2 vector2 = touch.position - touch.deltaPosition;
					Vector2 vector21 = touch1.position - touch1.deltaPosition;
					float single4 = (vector2 - vector21).magnitude;
					float single5 = (touch.position - touch1.position).magnitude;
					float single6 = single4 - single5;
					this._cameraMove.fieldOfView = this._cameraMove.fieldOfView + single6 * this.perspectiveZoomSpeed;
					this._cameraMove.fieldOfView = Mathf.Clamp(this._cameraMove.fieldOfView, 50f, 100f);
				}
			}
			else
			{
				// Destroy mode: after 0.5 real seconds, slowed time speeds up by 0.8 per real
				// second until it reaches 1. Meanwhile the view narrows by 15 degrees per second
				// down to 50.
				this._time += Time.unscaledDeltaTime;
				if (this._time > 0.5f && Time.timeScale < 1f)
				{
					Time.timeScale = Time.timeScale + Time.unscaledDeltaTime * 0.8f;
				}
				this._cameraMove.fieldOfView = this._cameraMove.fieldOfView - Time.unscaledDeltaTime * 15f;
				this._cameraMove.fieldOfView = Mathf.Clamp(this._cameraMove.fieldOfView, 50f, 100f);
				Vector3 positionX1;
				// isPlayer chooses which bird the camera looks at (5 above it); the camera moves
				// toward a point 20 above the other bird.
				if (MM_Client.GameManager.isPlayer)
				{
					positionX1 = MM_Client.GameManager.BirdObject.transform.position + new Vector3(0f, 5f, 0f);
					birdOpponentObject = MM_Client.GameManager.BirdOpponentObject.transform.position + new Vector3(0f, 20f, 0f);
				}
				else
				{
					positionX1 = MM_Client.GameManager.BirdOpponentObject.transform.position + new Vector3(0f, 5f, 0f);
					birdOpponentObject = MM_Client.GameManager.BirdObject.transform.position + new Vector3(0f, 20f, 0f);
				}
				Vector3 eulerAngles1 = positionX1 - this._cameraMove.transform.position;
				Quaternion quaternion1 = Quaternion.LookRotation(eulerAngles1);
				this._cameraMove.transform.rotation = Quaternion.Lerp(this._cameraMove.transform.rotation, quaternion1, Time.unscaledDeltaTime * 2f);
				this._cameraMove.transform.position = Vector3.Slerp(this._cameraMove.transform.position, birdOpponentObject, Time.unscaledDeltaTime * 2f);
			}
		}

		/// <summary>
		/// Reads drags only while the pointer is inside one of the swipe areas, tested against
		/// Camera.main. The decay at the end also runs only then. Touches are read through
		/// Input.mousePosition too.
		/// </summary>
		private void GetAngle()
		{
			if (RectTransformUtility.RectangleContainsScreenPoint(this.GetRect()[0], Input.mousePosition, Camera.main) || RectTransformUtility.RectangleContainsScreenPoint(this.GetRect()[1], Input.mousePosition, Camera.main))
			{
				if (Input.GetMouseButtonDown(0) || Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
				{
					this._firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				}
				if (Input.GetMouseButton(0) || Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					this._secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
					this._currentSwipe = new Vector2(this._secondPressPos.x - this._firstPressPos.x, this._secondPressPos.y - this._firstPressPos.y);
					// A drag counts as a swipe once it passes 50 pixels on either axis. The first
					// swipe resets the orbit offsets and enables the orbit and wall-clip
					// components on CameraTarget.
					if (Mathf.Abs(this._currentSwipe.x) > 50f || Mathf.Abs(this._currentSwipe.y) > 50f)
					{
						if (!MM_Client.GameManager.haveSwipe)
						{
							MM_Client.GameManager.haveSwipe = true;
							MM_Client.GameManager.FirstPressPos = new PressP();
							MM_Client.GameManager.CameraTarget.GetComponent<CameraOrbit>().enabled = true;
							MM_Client.GameManager.CameraTarget.GetComponent<ProtectCameraFromWallClip>().enabled = true;
						}
						this._currentSwipe.Normalize();
						// Horizontal drag over 1000: a drag from x 600 to x 400 gives 0.2.
						this._angle = (this._firstPressPos.x - this._secondPressPos.x) / 1000f;
						if (MM_Client.GameManager.haveSwipe)
						{
							// Offsets come from the normalized swipe direction times real frame
							// time, so they are small per frame: a straight right swipe at 0.016 s
							// gives x 0 and y 300 * 0.016 = 4.8.
							MM_Client.GameManager.FirstPressPos.x = this._currentSwipe.y * 200f * Time.unscaledDeltaTime;
							MM_Client.GameManager.FirstPressPos.y = this._currentSwipe.x * 300f * Time.unscaledDeltaTime;
						}
					}
				}
				if (Input.GetMouseButtonUp(0) || Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					this._secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
					this._currentSwipe = new Vector3(this._secondPressPos.x - this._firstPressPos.x, this._secondPressPos.y - this._firstPressPos.y);
					this._currentSwipe.Normalize();
					// Before any swipe has been registered, a release folds the pending angle into
					// FirstPressPos.x and zeroes y.
					if (!MM_Client.GameManager.haveSwipe)
					{
						MM_Client.GameManager.FirstPressPos = new PressP(MM_Client.GameManager.FirstPressPos.x + this._angle, 0f);
						this._angle = 0f;
					}
				}
				// Offsets within 0.1 of zero snap to 0. Larger ones move back toward zero by 10
				// per real second, so the orbit returns to rest after a swipe.
				if (MM_Client.GameManager.FirstPressPos.y < 0.1f && MM_Client.GameManager.FirstPressPos.y > -0.1f)
				{
					MM_Client.GameManager.FirstPressPos.y = 0f;
				}
				if (MM_Client.GameManager.FirstPressPos.x < 0.1f && MM_Client.GameManager.FirstPressPos.x > -0.1f)
				{
					MM_Client.GameManager.FirstPressPos.x = 0f;
				}
				if (MM_Client.GameManager.FirstPressPos.y > 0f)
				{
					MM_Client.GameManager.FirstPressPos.y = MM_Client.GameManager.FirstPressPos.y - Time.unscaledDeltaTime * 10f;
				}
				else if (MM_Client.GameManager.FirstPressPos.y < 0f)
				{
					MM_Client.GameManager.FirstPressPos.y = MM_Client.GameManager.FirstPressPos.y + Time.unscaledDeltaTime * 10f;
				}
				if (MM_Client.GameManager.FirstPressPos.x > 0f)
				{
					MM_Client.GameManager.FirstPressPos.x = MM_Client.GameManager.FirstPressPos.x - Time.unscaledDeltaTime * 10f;
				}
				else if (MM_Client.GameManager.FirstPressPos.x < 0f)
				{
					MM_Client.GameManager.FirstPressPos.x = MM_Client.GameManager.FirstPressPos.x + Time.unscaledDeltaTime * 10f;
				}
			}
		}

		/// <summary>
		/// Paths are relative to the page. If a child is missing, Find returns null and the
		/// following GetComponent call throws, so renaming objects in the page hierarchy needs
		/// matching changes here.
		/// </summary>
		private void FillUI()
		{
			this._swipeRect = this._page.transform.Find("Image").GetComponent<RectTransform>();
			this._swipeRect2 = this._page.transform.Find("Image_2").GetComponent<RectTransform>();
			this._buttonSkipToResults = this._page.transform.Find("Panel_Main/Button_SkipToResults").GetComponent<Button>();
			this._buttonPlay = this._page.transform.Find("Panel_Main/Panel_Play/Button_Play").GetComponent<Button>();
			this._buttonSpeed = this._page.transform.Find("Panel_Main/Panel_Play/Panel_Pause/Button_Speed").GetComponent<Button>();
			this._buttonPause = this._page.transform.Find("Panel_Main/Panel_Play/Panel_Pause/Button_Pause").GetComponent<Button>();
			this._imageWeapon = this._page.transform.Find("Panel_Main/Image_Weapon").GetComponent<Image>();
			this._imageHpSliderPlayer = this._page.transform.Find("Panel_Main/Panel_YouHp/Image_LifePlayerBack/Image_HpSliderPlayer").GetComponent<Image>();
			this._imageHpHearthPlayer = this._page.transform.Find("Panel_Main/Panel_YouHp/Image_HeartIconPlayer/Image").GetComponent<Image>();
			this._imageHpHearthOpponent = this._page.transform.Find("Panel_Main/Panel_OpponentHp/Image_HeartIconOpponent/Image").GetComponent<Image>();
			this._imageHpSliderOpponent = this._page.transform.Find("Panel_Main/Panel_OpponentHp/Image_LifeOpponentBack/Image_HpSliderOpponent").GetComponent<Image>();
			this._imageHpSliderPlayer1 = this._page.transform.Find("Panel_Main/Panel_YouHp/Image_LifePlayerBack/Image_HpSliderPlayer1").GetComponent<Image>();
			this._imageHpSliderOpponent1 = this._page.transform.Find("Panel_Main/Panel_OpponentHp/Image_LifeOpponentBack/Image_HpSliderOpponent1").GetComponent<Image>();
			this._imageKOFired = this._page.transform.Find("Panel_Main/Image_Ko/Image_Ko_Fired").GetComponent<Image>();
			this._particleFireMain = this._page.transform.Find("Panel_Main/Particle_KO").GetComponent<ParticleSystem>();
			this._particleFireFront = this._particleFireMain.transform.Find("FrontFire").GetComponent<ParticleSystem>();
			this._imageEnergyOn = this._page.transform.Find("Panel_Main/Panel_Energy/Image_EnergyOn").GetComponent<Image>();
			this._textNextMove = this._page.transform.Find("Panel_Main/Panel_Energy/Text_NextMove").GetComponent<Text>();
			this._imageEnergyOn1 = this._page.transform.Find("Panel_Main/Panel_Energy/Image_EnergyOn1").GetComponent<Image>();
			this._imagebles = this._page.transform.Find("Panel_Main/Panel_Energy/Image_bles").GetComponent<Image>();
			this._imagebles1 = this._page.transform.Find("Panel_Main/Panel_Energy/Image_bles1").GetComponent<Image>();
			this._panelPause = this._page.transform.Find("Panel_Main/Panel_Play/Panel_Pause").gameObject;
			this._panelBigKO = this._page.transform.Find("PanelBigKO").gameObject;
			this._panelCountdown = this._page.transform.Find("Panel_Main/Panel_Countdown").gameObject;
			this._panelFrontDark = this._page.transform.Find("Panel_FrontDark").GetComponent<CanvasGroup>();
			this._textXSpeed = this._page.transform.Find("Panel_Main/Panel_Play/Scrollbar_SpeedReplay/Sliding Area/Handle/Image_BigPentagon/Text_XSpeed").GetComponent<Text>();
			this._textEnergyScore = this._page.transform.Find("Panel_Main/Panel_Energy/Text_EnergyScore").GetComponent<Text>();
			this._textPlayerName = this._page.transform.Find("Panel_Main/Panel_YouHp/Text_NamePlayer").GetComponent<Text>();
			this._textOpponentName = this._page.transform.Find("Panel_Main/Panel_OpponentHp/Text_NameOpponent").GetComponent<Text>();
			this._textBirdLifePlayer = this._page.transform.Find("Panel_Main/Panel_YouHp/Text_BirdLifePlayer").GetComponent<Text>();
			this._textBirdLifeOpponent = this._page.transform.Find("Panel_Main/Panel_OpponentHp/Text_BirdLifeOpponent").GetComponent<Text>();
			this._textBattleTimer = this._page.transform.Find("Panel_Main/Image_Ko/Image_TimerBorder/Text_Timer").GetComponent<Text>();
			this.PanelBirdPlayer = new BirdsPanel(this._page.transform.Find("Panel_Main/Image_BirdBackYou/Panel_Bird").gameObject, false, false, false);
			this.PanelBirdOpponent = new BirdsPanel(this._page.transform.Find("Panel_Main/Image_BirdBackOpponent/Panel_Bird").gameObject, false, false, false);
			this._scrollbarSpeedReplay = this._page.transform.Find("Panel_Main/Panel_Play/Scrollbar_SpeedReplay").GetComponent<Scrollbar>();
			// Listeners are added without being removed elsewhere in this class, which is another
			// reason Init should run only once.
			this._scrollbarSpeedReplay.onValueChanged.AddListener((float x0) => this.OnClickButtonSpeed(x0));
			this._buttonSkipToResults.onClick.AddListener(new UnityAction(this.OnClickButtonSkipToResults));
			this._buttonPlay.onClick.AddListener(new UnityAction(this.OnClickButtonPlay));
			this._buttonSpeed.onClick.AddListener(new UnityAction(this.OnClickReplay));
			this._buttonPause.onClick.AddListener(new UnityAction(this.OnClickButtonPause));
		}

		/// <summary>
		/// Removing a delegate that is not subscribed is a no-op in C#, so this can follow Hide.
		/// The countdown check uses Unity's object test, which is false once the object has been
		/// destroyed.
		/// </summary>
		public void Dispose()
		{
			MM_Client.TimerManager.StopTimer(this.EnergyFill);
			MM_Client.TimerManager.StopTimer(this.MusicDaley);
			MM_Client.GameManager.onNextMove -= new ChangeEvents(this.StartEnergy);
			MM_Client.GameManager.onDamage -= new DamageEvents(this.SetHP);
			if (this._panelCountdown)
			{
				this._panelCountdown.GetComponent<AnimEvent>().onStartGame -= new AnimEvent.ChangeAnimationEvent(MM_Client.GameManager.StartBattle);
			}
		}
	}
}
