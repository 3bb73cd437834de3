/*
 * Shows the outcome of one tournament wager message: two birds side by side, six bet slots with
 * their risked and to-win amounts, computed odds, and, once the fight is revealed, a WON!/LOST
 * mark per slot plus the prize total. Init runs once to collect UI references and wire listeners,
 * then hides the page. Show (optionally preceded by UpdateWindowData) loads the message, copies
 * its twelve wagerArr entries into the static wager, orders the birds by overallRating, computes
 * odds and fills the panels. While the message is WAITING or VIEWED the watch and skip buttons are
 * offered; otherwise, or after skipping, bets are scored and the prize can be collected once.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

namespace CockFighter.Client
{
	public class WagerMessagePage : UIElement
	{
		private GameObject _canvas;

		private GameObject _panelSetRisk;

		public int id;

		private GameObject _page;

		/// <summary>
		/// Slot order used everywhere: 0 PlayerWin, 1 OpponentWin, 2 PlayerWinByKO, 3
		/// OpponentWinByKO, 4 PlayerWinFightLength, 5 OpponentWinFightLength, matching the
		/// PanelType order.
		/// </summary>
		private PanelInfoDescription[] panels = new PanelInfoDescription[6];

		private GameObject _panelBattleButtons;

		private GameObject _panelResultButtons;

		/// <summary>
		/// Static, so every instance shares one Wager; Init replaces it and CashWager overwrites
		/// all twelve bet fields from the current message.
		/// </summary>
		public static Wager wager;

		/// <summary>
		/// Filled by CalculateOdd in the same left/right order as _leftBird and _rightBird.
		/// </summary>
		public Bird[] birdsForWager;

		public int oddPlayerWin;

		public int oddOpponentWin;

		public int oddPlayerWinByKO;

		public int oddOpponentWinByKO;

		public int oddPlayerWinFightLength;

		public int oddOpponentWinFightLength;


		private Button _buttonDoneOrCollect;


		private Button _button_Close;

		private Button _buttonToResult;
		private Button _buttonWatchFight;

		private static PanelType currentWagerType;

		private Text _textNamePlayer;
		private Text _textNameOpponent;
		private Text _textDoneOrCollect;
		private Text _textWagerWonFbScore;
		private Text _textTotalRiskedScore;
		private Text _textColony;
		private Text _leftPlayerTitle;
		private Text _rightPlayerTitle;
		private InputField _inputFieldRisk;


		private Image _imageFade;

		private BirdsPanel _panelBirdPlayer;

		private BirdsPanel _panelBirdOpponent;

		private PanelInfoDescription _panelUnderlogPlayerWin;

		private PanelInfoDescription _panelUnderlogOpponentWin;

		private PanelInfoDescription _panelUnderlogPlayerWinByKO;

		private PanelInfoDescription _panelUnderlogOpponentWinByKO;

		private PanelInfoDescription _panelUnderlogPlayerWinFightLength;

		private PanelInfoDescription _panelUnderlogOpponentWinFightLength;

		public float FCTempValue;

		private RectTransform[] _imagesDots = new RectTransform[3];

		/// <summary>
		/// Six positions that Init hands, with the three dot rects, to RectsMoover; Update drives
		/// the movement through them.
		/// </summary>
		private Vector2[] _dotsMovesPoint = new Vector2[]
		{
			new Vector2(-689.5f,432f),
			new Vector2(-621f,500f),
			new Vector2(695.7f,500f),
			new Vector2(695.7f,-433f),
			new Vector2(630,-500),
			new Vector2(-689.5f,-500f)
		};

		/// <summary>
		/// Source of every value shown on the page; when it is null, Show fetches the message by
		/// the id in GameManager.CacheMsgStr.
		/// </summary>
		private TournamentWagerResultMessage _tournamentWagerMessageCache;

		private bool _isFromMessage;

		/// <summary>
		/// Result labels taken in child order from WinLosePack; they are indexed by wagerArr slot
		/// (0 left win, 1 left KO, 2 left length, 3 right win, 4 right KO, 5 right length), not by
		/// panels index.
		/// </summary>
		private List<Text> _winLosePack;

		/// <summary>
		/// Lower-rated bird of the battle; on equal ratings the player's bird goes here.
		/// </summary>
		private Bird _leftBird;

		private Bird _rightBird;

		private RectsMoover _dotsMoover;

		/// <summary>
		/// Prize total; Show resets it to 0 and CheckWinLoseStates adds risk plus to-win for each
		/// winning slot, so it must be reset before each scoring pass.
		/// </summary>
		private int _prize;

		/// <summary>
		/// Direction of the Watch Fight pulse: false while the blue channel rises, true while it
		/// falls.
		/// </summary>
		private bool _colorBack;



		/// <summary>
		/// Must run before Show or Update, because every other method reads the references set
		/// here; the page ends hidden.
		/// </summary>
		public void Init()
		{
			_canvas = GameObject.Find("Canvas");
			_page = Utilites.Find("WagerMessagePage");

			wager = new Wager();
			birdsForWager = new Bird[2];

			_panelBirdPlayer = new BirdsPanel(_page.transform.Find("Panel_Center/Image_BirdBackYou/Panel_Bird").gameObject,false,false,false);
			_panelBirdOpponent = new BirdsPanel(_page.transform.Find("Panel_Center/Image_BirdBackOpponent/Panel_Bird").gameObject,false,false,false);

			_textNameOpponent = _page.transform.Find("Panel_Center/Text_NameOpponent").GetComponent<Text>();
			_textNamePlayer = _page.transform.Find("Panel_Center/Text_NameYou").GetComponent<Text>();

			_button_Close = _page.transform.Find("Panel_Center/Button_Close").GetComponent<Button>();
			_buttonDoneOrCollect = _page.transform.Find("Panel_Center/ResultPanel/Button_DoneOrCollect").GetComponent<Button>();
			// Click animations start disabled and are switched on by each button's own click
			// handler.
			_buttonDoneOrCollect.GetComponent<ButtonClickAnim>().enabled = false;
			_buttonToResult = _page.transform.Find("Panel_Center/WatchFightPanel/Button_SkipToResult").GetComponent<Button>();
			_buttonToResult.GetComponent<ButtonClickAnim>().enabled = false;
			_buttonWatchFight = _page.transform.Find("Panel_Center/WatchFightPanel/Button_WatchFight").GetComponent<Button>();
			_buttonWatchFight.GetComponent<ButtonClickAnim>().enabled = false;

			_textDoneOrCollect = _page.transform.Find("Panel_Center/ResultPanel/Button_DoneOrCollect/Text_DoneOrCollect").GetComponent<Text>();
			_textWagerWonFbScore = _page.transform.Find("Panel_Center/ResultPanel/WagerWonPanel/Text_WagerWonFbScore").GetComponent<Text>();
			_textTotalRiskedScore = _page.transform.Find("Panel_Center/Text_TotalRiskedScore").GetComponent<Text>();
			_leftPlayerTitle = _page.transform.Find("Panel_Center/Text_Chalenger").GetComponent<Text>();
			_rightPlayerTitle = _page.transform.Find("Panel_Center/Text_TitleHolger").GetComponent<Text>();

			_panelUnderlogPlayerWin = new PanelInfoDescription(_page.transform.Find("Panel_Center/Image_BottonBack/Panel_Info/Panel_Win/Panel_UnderlogPlayer/Panel_InfoDescription").gameObject,PanelType.PlayerWin);
			_panelUnderlogOpponentWin = new PanelInfoDescription(_page.transform.Find("Panel_Center/Image_BottonBack/Panel_Info/Panel_Win/Panel_UnderlogOpponent/Panel_InfoDescription").gameObject,PanelType.OpponentWin);
			_panelUnderlogPlayerWinByKO = new PanelInfoDescription(_page.transform.Find("Panel_Center/Image_BottonBack/Panel_Info/Panel_WinByKO/Panel_UnderlogPlayer/Panel_InfoDescription").gameObject,PanelType.PlayerWinByKO);
			_panelUnderlogOpponentWinByKO = new PanelInfoDescription(_page.transform.Find("Panel_Center/Image_BottonBack/Panel_Info/Panel_WinByKO/Panel_UnderlogOpponent/Panel_InfoDescription").gameObject,PanelType.OpponentWinByKO);
			_panelUnderlogPlayerWinFightLength = new PanelInfoDescription(_page.transform.Find("Panel_Center/Image_BottonBack/Panel_Info/Panel_WinFightLength/Panel_UnderlogPlayer/Panel_InfoDescription").gameObject,PanelType.PlayerWinFightLength);
			_panelUnderlogOpponentWinFightLength = new PanelInfoDescription(_page.transform.Find("Panel_Center/Image_BottonBack/Panel_Info/Panel_WinFightLength/Panel_UnderlogOpponent/Panel_InfoDescription").gameObject,PanelType.OpponentWinFightLength);
			_panelBattleButtons = _page.transform.Find("Panel_Center/WatchFightPanel").gameObject;
			_panelResultButtons = _page.transform.Find("Panel_Center/ResultPanel").gameObject;

			_buttonDoneOrCollect.onClick.AddListener(OnClickButtonDoneOrCollect);

			_buttonToResult.onClick.AddListener(OnClickButtonToResult);
			_buttonWatchFight.onClick.AddListener(OnClickButtonWatchFight);
			_button_Close.onClick.AddListener(OnClickButtonClose);



			// Same order as DrawPanelsData uses; CalculateOdd and CheckLoseWinTexts rely on these
			// indices.
			panels[0] = _panelUnderlogPlayerWin;
			panels[1] = _panelUnderlogOpponentWin;
			panels[2] = _panelUnderlogPlayerWinByKO;
			panels[3] = _panelUnderlogOpponentWinByKO;
			panels[4] = _panelUnderlogPlayerWinFightLength;
			panels[5] = _panelUnderlogOpponentWinFightLength;

			_imagesDots[0] = _page.transform.Find("Panel_Center/Image_BluePoint").GetComponent<RectTransform>();
			_imagesDots[1] = _page.transform.Find("Panel_Center/Image_BluePoint (2)").GetComponent<RectTransform>();
			_imagesDots[2] = _page.transform.Find("Panel_Center/Image_BluePoint (3)").GetComponent<RectTransform>();

			_dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

			_textColony = _page.transform.Find("Panel_Center/ColonyTitles/Text_ColonyName").GetComponent<Text>();

			// Child order in the hierarchy decides the slot each label answers for, so reordering
			// WinLosePack children changes which result appears where.
			_winLosePack = new List<Text>();
			Transform wlpack = _page.transform.Find("Panel_Center/WinLosePack");
			for(int i = 0 ; i < wlpack.childCount; i++)
			{
				_winLosePack.Add(wlpack.GetChild(i).GetComponent<Text>());
			}

			Hide();
		}


		private void SetTargetTitleLogo()
		{
			// Takes the colony name from the entered colony; DrawPanelsData sets the same text
			// from the battle's colonyId.
			_textColony.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].name;
		}



		public void Update()
		{
			// Dots only move while the page is active in the hierarchy; the color pulse guards
			// itself.
			if(_page.activeInHierarchy)
			{
				_dotsMoover.MoveRectsBetweenPoints();
			}

			AnimColorButton();
		}

		/// <summary>
		/// Pulses only the blue channel of the Watch Fight graphic at 2 units per unscaled second,
		/// so it keeps running when Time.timeScale is 0. At 60 fps that is about 0.033 per frame,
		/// so a swing between 0.2 and 1.0 takes roughly 0.4 seconds.
		/// </summary>
		private void AnimColorButton()
		{
			if(_page.activeSelf && _panelBattleButtons != null)
			{
				if(_panelBattleButtons.activeSelf)
				{
					if(!_colorBack)
					{
						_buttonWatchFight.targetGraphic.color += new Color(0,0,Time.unscaledDeltaTime * 2f,0);

						if(_buttonWatchFight.targetGraphic.color.b >= 1.0f)
						{
							// The value can pass 1 by one step before the direction flips; the
							// next frames bring it back down.
							_colorBack = true;
						}
					}
					else
					{
						_buttonWatchFight.targetGraphic.color -= new Color(0,0,Time.unscaledDeltaTime * 2f,0);

						if(_buttonWatchFight.targetGraphic.color.b < .2f)
						{
							_colorBack = false;
						}
					}
				}
				else
				{
					// Leaving the battle-buttons state snaps the graphic to white and restarts the
					// pulse rising next time.
					_buttonWatchFight.targetGraphic.color = new Color(1,1,1);
					_colorBack = false;
				}
			}


		}

		public void Show()
		{
			if(_tournamentWagerMessageCache == null)
			{
				// GameManager.CacheMsgStr names the message to load; OnClickButtonWatchFight
				// stores it there before switching to the game state, and it is cleared right
				// after the lookup.
				_tournamentWagerMessageCache = MM_Client.PlayerManager.GetPlayerData.globalMassagesPack.GetMessageById(MM_Client.GameManager.CacheMsgStr) as TournamentWagerResultMessage;
				CashWager();
				MM_Client.GameManager.CacheMsgStr = string.Empty;
				MM_Client.PlayerManager.ShowBird();
			}

			if(!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.Workshop_screens))
			{
				MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.Workshop_screens,true, 0);
			};

			// The higher-rated bird goes right; ties keep the player's bird on the left.
			// CalculateOdd repeats this test to order birdsForWager the same way.
			if(_tournamentWagerMessageCache.battleProgramm.birdPlayer.overallRating > _tournamentWagerMessageCache.battleProgramm.birdOpponent.overallRating)
			{
				_leftBird = _tournamentWagerMessageCache.battleProgramm.birdOpponent;
				_rightBird = _tournamentWagerMessageCache.battleProgramm.birdPlayer;
			}
			else
			{
				_leftBird = _tournamentWagerMessageCache.battleProgramm.birdPlayer;
				_rightBird = _tournamentWagerMessageCache.battleProgramm.birdOpponent;
			}

			// Must be zeroed before CheckWinLoseStates, which only adds to it.
			_prize =  0;

			// Order matters: CalculateOdd writes the to-win texts from wager, DrawPanelsData then
			// rewrites them for nonzero bets and sets the pick-over overlays that
			// CheckLoseWinTexts reads during scoring.
			CalculateOdd();
			DrawPanelsData(_leftBird,_rightBird);

			// WAITING and VIEWED mean the result is not revealed yet, so labels are cleared and
			// the watch or skip choice is offered instead of results.
			if(_tournamentWagerMessageCache.status == Enumerators.GlobalMessageStatus.WAITING || _tournamentWagerMessageCache.status == Enumerators.GlobalMessageStatus.VIEWED)
			{
				ClearLoseWinPack();
				_panelBattleButtons.SetActive(true);
				_panelResultButtons.SetActive(false);
			}						
			else
			{
				CheckWinLoseStates(_leftBird, _rightBird);

				_textWagerWonFbScore.text = _prize.ToString();

				_panelBattleButtons.SetActive(false);
				_panelResultButtons.SetActive(true);
			}

			if(_tournamentWagerMessageCache.isCollectReward)
			{
				_textDoneOrCollect.text = "DONE";
			}
			else
			{
				_textDoneOrCollect.text = "COLLECT";
			}

			// A collection with nothing won is labelled DONE even though the reward flag is still
			// unset.
			if(_prize == 0 && !_tournamentWagerMessageCache.isCollectReward)
			{
				_textDoneOrCollect.text = "DONE";
			}

			_page.SetActive(true);
		}

		public void Hide()
		{
			_page.SetActive(false);
		}

		public void OnClickHidePanel(bool state)
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
			_panelSetRisk.SetActive(state);
		}



		/// <summary>
		/// Computes a percentage odd from the rating gap. With ratings 80 and 100: minRate 80, gap
		/// 20/80*100 = 25, odd = 50 - 25 = 25, coefficient 100, so oddPlayerWin = 100/(25/100)*0.9
		/// = 360 and oddOpponentWin = 440; KO gives 720 and 220, fight length 450 and 352. A gap
		/// over 50 percent makes odd negative and switches the coefficient to 1000.
		/// </summary>
		public void CalculateOdd()
		{
			if(_tournamentWagerMessageCache.battleProgramm.birdPlayer.overallRating > _tournamentWagerMessageCache.battleProgramm.birdOpponent.overallRating)
			{
				birdsForWager[0] = _tournamentWagerMessageCache.battleProgramm.birdOpponent;
				birdsForWager[1] = _tournamentWagerMessageCache.battleProgramm.birdPlayer;

				// The player's bird is always labelled CHALLENGER and the opponent's TITLE HOLDER,
				// whichever side each lands on.
				_leftPlayerTitle.text = "TITLE HOLDER";
				_rightPlayerTitle.text = "CHALLENGER";
			}
			else
			{
				birdsForWager[0] = _tournamentWagerMessageCache.battleProgramm.birdPlayer;
				birdsForWager[1] = _tournamentWagerMessageCache.battleProgramm.birdOpponent;

				_leftPlayerTitle.text = "CHALLENGER";
				_rightPlayerTitle.text = "TITLE HOLDER";
			}

			// Expects minRate above zero; otherwise the float quotient is infinite or NaN and the
			// conversion to decimal throws an OverflowException.
			int minRate = birdsForWager[0].overallRating < birdsForWager[1].overallRating ? birdsForWager[0].overallRating : birdsForWager[1].overallRating;

			decimal odd = (decimal)50 - Math.Round((decimal)((float)Mathf.Abs(birdsForWager[0].overallRating - birdsForWager[1].overallRating) / minRate * 100f), 2);

			float takeFromCoefficient = odd < 0 ? 1000f : 100f; 

			// Floors the divisor at 0.01 so an odd of exactly 0 (gap equal to half of minRate)
			// does not divide by zero; it instead yields 100/(0.01/100)*0.9, about 900000.
			float absOdd = Mathf.Max(Mathf.Abs((float)odd), 0.01f);

			// The int cast truncates, so float rounding can land one below the exact product.
			oddPlayerWin = (int)(100 / (absOdd / takeFromCoefficient) * .9f);
			oddOpponentWin = (int)(100 / (absOdd / takeFromCoefficient) * 1.1f);

			oddPlayerWinByKO = oddPlayerWin * 2;
			oddOpponentWinByKO = oddOpponentWin / 2;

			oddPlayerWinFightLength = Mathf.RoundToInt(oddPlayerWin * 1.25f);
			oddOpponentWinFightLength = Mathf.RoundToInt(oddOpponentWin / 1.25f);


			// Risk and to-win texts come from wager in panel order; DrawPanelsData later
			// overwrites the to-win text of nonzero slots with the same wagerArr values.
			panels[0].textRiskScore.text = wager.betByWinAttackerBird.ToString();
			panels[1].textRiskScore.text = wager.betByWinDefenderBird.ToString();
			panels[2].textRiskScore.text = wager.betByKOAttackerBird.ToString();
			panels[3].textRiskScore.text = wager.betByKODefenderBird.ToString();
			panels[4].textRiskScore.text = wager.betByFightLengthAttackerBird.ToString();
			panels[5].textRiskScore.text = wager.betByFightLengthDefenderBird.ToString();

			panels[0].textToWinTitleScore.text = wager.betBigByWinAttackerBird.ToString();
			panels[1].textToWinTitleScore.text = wager.betBigByWinDefenderBird.ToString();
			panels[2].textToWinTitleScore.text = wager.betBigByKOAttackerBird.ToString();
			panels[3].textToWinTitleScore.text = wager.betBigByKODefenderBird.ToString();
			panels[4].textToWinTitleScore.text = wager.betBigByFightLengthAttackerBird.ToString();
			panels[5].textToWinTitleScore.text = wager.betBigByFightLengthDefenderBird.ToString();


			// Player-side odds are shown with a plus sign and opponent-side odds with a minus
			// sign.
			_panelUnderlogPlayerWin.textOdds.text = "ODDS"+"  +" + oddPlayerWin;
			_panelUnderlogOpponentWin.textOdds.text = "ODDS"+"  -" + oddOpponentWin;
			_panelUnderlogPlayerWinByKO.textOdds.text = "ODDS" + "  +" + oddPlayerWinByKO;
			_panelUnderlogOpponentWinByKO.textOdds.text = "ODDS" + "  -" + oddOpponentWinByKO;
			_panelUnderlogPlayerWinFightLength.textOdds.text = "ODDS" + "  +" + oddPlayerWinFightLength;
			_panelUnderlogOpponentWinFightLength.textOdds.text = "ODDS" + "  -" + oddOpponentWinFightLength;
		}

		/// <summary>
		/// Calling this before Show supplies the message directly, so Show skips the lookup by
		/// CacheMsgStr.
		/// </summary>
		public void UpdateWindowData(TournamentWagerResultMessage wagerResultMessage, bool isFromMessage)
		{
			_isFromMessage = isFromMessage;
			_tournamentWagerMessageCache = wagerResultMessage;

			CashWager();
		}

		/// <summary>
		/// wagerArr layout: entries 0 to 5 are risked amounts (win, KO, fight length for the
		/// attacker, then the same for the defender) and 6 to 11 are the matching to-win amounts,
		/// so it needs at least twelve entries.
		/// </summary>
		private void CashWager()
		{
			wager.betByWinAttackerBird = _tournamentWagerMessageCache.wagerArr[0];
			wager.betByKOAttackerBird = _tournamentWagerMessageCache.wagerArr[1];
			wager.betByFightLengthAttackerBird = _tournamentWagerMessageCache.wagerArr[2];
			wager.betByWinDefenderBird = _tournamentWagerMessageCache.wagerArr[3];
			wager.betByKODefenderBird = _tournamentWagerMessageCache.wagerArr[4];
			wager.betByFightLengthDefenderBird = _tournamentWagerMessageCache.wagerArr[5];
			wager.betBigByWinAttackerBird = _tournamentWagerMessageCache.wagerArr[6];
			wager.betBigByKOAttackerBird = _tournamentWagerMessageCache.wagerArr[7];
			wager.betBigByFightLengthAttackerBird = _tournamentWagerMessageCache.wagerArr[8];
			wager.betBigByWinDefenderBird = _tournamentWagerMessageCache.wagerArr[9];
			wager.betBigByKODefenderBird = _tournamentWagerMessageCache.wagerArr[10];
			wager.betBigByFightLengthDefenderBird = _tournamentWagerMessageCache.wagerArr[11];
		}

		private void DrawPanelsData(Bird birdLeft, Bird birdRight)
		{
			// Before the reveal a copy made by a Parser round trip is shown with full health and
			// reservation NONE; after the reveal the birds are shown as stored in the battle
			// program.
			if(_tournamentWagerMessageCache.status == Enumerators.GlobalMessageStatus.WAITING || _tournamentWagerMessageCache.status == Enumerators.GlobalMessageStatus.VIEWED)
			{
				string strBirdLeft = Parser.Parse(birdLeft);
				Bird cloneBirdLeft = Parser.DeParse<Bird>(strBirdLeft);
				cloneBirdLeft.currentHealth = cloneBirdLeft.maxHealth;
				cloneBirdLeft.isReserved = Enumerators.Reserved.NONE;

				_panelBirdPlayer.SetBirdStat(cloneBirdLeft, -1,false,false);

				string strBirdRight = Parser.Parse(birdRight);
				Bird cloneBirdRight = Parser.DeParse<Bird>(strBirdRight);
				cloneBirdRight.currentHealth = cloneBirdRight.maxHealth;
				cloneBirdRight.isReserved = Enumerators.Reserved.NONE;

				_panelBirdOpponent.SetBirdStat(cloneBirdRight, -1,false,false);

				_textNamePlayer.text = cloneBirdLeft.ownerName;
				_textNameOpponent.text = cloneBirdRight.ownerName;
			}
			else
			{
				_panelBirdPlayer.SetBirdStat(birdLeft, -1,false,false);
				_panelBirdOpponent.SetBirdStat(birdRight, -1,false,false);

				_textNamePlayer.text = birdLeft.ownerName;
				_textNameOpponent.text = birdRight.ownerName;
			}

			_textColony.text = MM_Client.PlayerManager.GetPlayerData.Colonies[_tournamentWagerMessageCache.battleProgramm.colonyId].name;

			panels[0] = _panelUnderlogPlayerWin;
			panels[1] = _panelUnderlogOpponentWin;
			panels[2] = _panelUnderlogPlayerWinByKO;
			panels[3] = _panelUnderlogOpponentWinByKO;
			panels[4] = _panelUnderlogPlayerWinFightLength;
			panels[5] = _panelUnderlogOpponentWinFightLength;

			// Panels map to wagerArr as risk/to-win pairs: panel 0 uses 0/6, 1 uses 3/9, 2 uses
			// 1/7, 3 uses 4/10, 4 uses 2/8, 5 uses 5/11.
			CheckWagerValue(panels[0],_tournamentWagerMessageCache.wagerArr[0],_tournamentWagerMessageCache.wagerArr[6]);
			CheckWagerValue(panels[1],_tournamentWagerMessageCache.wagerArr[3],_tournamentWagerMessageCache.wagerArr[9]);
			CheckWagerValue(panels[2],_tournamentWagerMessageCache.wagerArr[1],_tournamentWagerMessageCache.wagerArr[7]);
			CheckWagerValue(panels[3],_tournamentWagerMessageCache.wagerArr[4],_tournamentWagerMessageCache.wagerArr[10]);
			CheckWagerValue(panels[4],_tournamentWagerMessageCache.wagerArr[2],_tournamentWagerMessageCache.wagerArr[8]);
			CheckWagerValue(panels[5],_tournamentWagerMessageCache.wagerArr[5],_tournamentWagerMessageCache.wagerArr[11]);

			_textTotalRiskedScore.text = CountTotalRisk();
		}

		/// <summary>
		/// A zero risk means no bet on that slot: the pick-over overlay is shown and the texts are
		/// left as they were. That overlay state later blanks the slot's result label in
		/// CheckLoseWinTexts.
		/// </summary>
		private void CheckWagerValue(PanelInfoDescription panel, int value, int toWin)
		{
			if(value != 0)
			{
				panel.panelPickOver.SetActive(false);
				panel.textEnterRiskAmount.text = value.ToString();
				panel.textToWinTitleScore.text = toWin.ToString();
			}
			else
			{
				panel.panelPickOver.SetActive(true);
			}
		}

		/// <summary>
		/// The winner is matched by owner name, left side first. A name matching neither bird
		/// leaves the win and KO labels untouched and adds nothing for them, while the fight-length
		/// slots are still scored. Example: left wins by KO with wagerArr[0]=10, [6]=25, [1]=5,
		/// [7]=20 adds 60 to _prize before the length slots.
		/// </summary>
		private void CheckWinLoseStates(Bird birdLeft, Bird birdRight)
		{
			if(_tournamentWagerMessageCache.battleProgramm.winer == birdLeft.ownerName)
			{
				if(_tournamentWagerMessageCache.wagerArr[0] == 0)
				{
					_winLosePack[0].text = string.Empty;
				}
				else
				{
					_winLosePack[0].text = "WON!";
					_prize += _tournamentWagerMessageCache.wagerArr[0];
					_prize += _tournamentWagerMessageCache.wagerArr[6];
					_winLosePack[0].color = Color.green;
				}
			
				if(_tournamentWagerMessageCache.wagerArr[3] == 0)
				{
					_winLosePack[3].text = string.Empty;
				}
				else
				{
					_winLosePack[3].text = "LOST";
					_winLosePack[3].color = Color.red;
				}

				// A KO bet on the winner pays only when the battle ended by KO; a KO bet on the
				// loser always loses.
				if(_tournamentWagerMessageCache.wagerArr[1] != 0)
				{
					if(_tournamentWagerMessageCache.battleProgramm.ko)
					{
						_winLosePack[1].text = "WON!";
						_prize += _tournamentWagerMessageCache.wagerArr[1];
						_prize += _tournamentWagerMessageCache.wagerArr[7];
						_winLosePack[1].color = Color.green;
					}
					else
					{
						_winLosePack[1].text = "LOST";
						_winLosePack[1].color = Color.red;
					}
				}
				else
				{
					_winLosePack[1].text = string.Empty;
				}

				if(_tournamentWagerMessageCache.wagerArr[4] != 0)
				{
					_winLosePack[4].text = "LOST";
					_winLosePack[4].color = Color.red;
				}
				else
				{
					_winLosePack[4].text = string.Empty;
				}
			}
			else if (_tournamentWagerMessageCache.battleProgramm.winer == birdRight.ownerName)
			{
				if(_tournamentWagerMessageCache.wagerArr[0] == 0)
				{
					_winLosePack[0].text = string.Empty;
				}
				else
				{
					_winLosePack[0].text = "LOST";
					_winLosePack[0].color = Color.red;
				}

				if(_tournamentWagerMessageCache.wagerArr[3] == 0)
				{
					_winLosePack[3].text = string.Empty;
				}
				else
				{
					_winLosePack[3].text = "WON!";
					_prize += _tournamentWagerMessageCache.wagerArr[3];
					_prize += _tournamentWagerMessageCache.wagerArr[9];
					_winLosePack[3].color = Color.green;
				}

				if(_tournamentWagerMessageCache.wagerArr[4] != 0)
				{
					if(_tournamentWagerMessageCache.battleProgramm.ko)
					{
						_winLosePack[4].text = "WON!";
						_prize += _tournamentWagerMessageCache.wagerArr[4];
						_prize += _tournamentWagerMessageCache.wagerArr[10];
						_winLosePack[4].color = Color.green;
					}
					else
					{
						_winLosePack[4].text = "LOST";
						_winLosePack[4].color = Color.red;
					}
				}
				else
				{
					_winLosePack[4].text = string.Empty;
				}

				if(_tournamentWagerMessageCache.wagerArr[1] != 0)
				{
					_winLosePack[1].text = "LOST";
					_winLosePack[1].color = Color.red;
				}
				else
				{
					_winLosePack[1].text = string.Empty;
				}
			}

			// A battleTime above 45 makes slot 2 the winning length bet; 45 or less, including
			// exactly 45, makes slot 5 win instead.
			if(_tournamentWagerMessageCache.battleProgramm.battleTime > 45)
			{
				if(_tournamentWagerMessageCache.wagerArr[2] == 0)
				{
					_winLosePack[2].text = string.Empty;
				}
				else
				{
					_winLosePack[2].text = "WON!";
					_prize += _tournamentWagerMessageCache.wagerArr[2];
					_prize += _tournamentWagerMessageCache.wagerArr[8];
					_winLosePack[2].color = Color.green;
				}

				if(_tournamentWagerMessageCache.wagerArr[5] == 0)
				{
					_winLosePack[5].text = string.Empty;
				}
				else
				{
					_winLosePack[5].text = "LOST";
					_winLosePack[5].color = Color.red;
				}
			}
			else
			{
				if(_tournamentWagerMessageCache.wagerArr[2] == 0)
				{
					_winLosePack[2].text = string.Empty;
				}
				else
				{
					_winLosePack[2].text = "LOST";
					_winLosePack[2].color = Color.red;
				}

				if(_tournamentWagerMessageCache.wagerArr[5] == 0)
				{
					_winLosePack[5].text = string.Empty;
				}
				else
				{
					_winLosePack[5].text = "WON!";
					_prize += _tournamentWagerMessageCache.wagerArr[5];
					_prize += _tournamentWagerMessageCache.wagerArr[11];
					_winLosePack[5].color = Color.green;
				}
			}

			// Runs last so slots covered by a pick-over overlay end up blank whatever was written
			// above.
			CheckLoseWinTexts();
		}

		/// <summary>
		/// Maps panel index to label index (0 to 0, 1 to 3, 2 to 1, 3 to 4, 4 to 2, 5 to 5) and
		/// blanks the label of every slot whose overlay is active.
		/// </summary>
		private void CheckLoseWinTexts()
		{
			if(panels[0].IsPanelPicKOverActive())
			{
				_winLosePack[0].text = string.Empty;
			}

			if(panels[1].IsPanelPicKOverActive())
			{
				_winLosePack[3].text = string.Empty;
			}

			if(panels[2].IsPanelPicKOverActive())
			{
				_winLosePack[1].text = string.Empty;
			}

			if(panels[3].IsPanelPicKOverActive())
			{
				_winLosePack[4].text = string.Empty;
			}

			if(panels[4].IsPanelPicKOverActive())
			{
				_winLosePack[2].text = string.Empty;
			}

			if(panels[5].IsPanelPicKOverActive())
			{
				_winLosePack[5].text = string.Empty;
			}
		}

		private void ClearLoseWinPack()
		{
			for(int i = 0; i < _winLosePack.Count; i++)
			{
				_winLosePack[i].text = string.Empty;
			}
		}

		/// <summary>
		/// Sums the first half of wagerArr, which holds the risked amounts: with twelve entries
		/// starting 10, 5, 0, 0, 0, 2 the result is "17". An odd length drops the middle entry from
		/// the sum.
		/// </summary>
		private string CountTotalRisk()
		{
			int m = 0;

			for(int i = 0; i < _tournamentWagerMessageCache.wagerArr.Length / 2; i++)
			{
				m += _tournamentWagerMessageCache.wagerArr[i];
			}

			return m.ToString();
		}

		/// <summary>
		/// The first press on an uncollected message sets the reward flag, reports status 2 for the
		/// message, credits _prize through ChangeFCCount and relabels the button. Later presses
		/// only close the page, so the flag keeps the credit from repeating for this message
		/// object.
		/// </summary>
		private void OnClickButtonDoneOrCollect()
		{
			_buttonDoneOrCollect.GetComponent<ButtonClickAnim>().enabled = true;

			if(!_tournamentWagerMessageCache.isCollectReward)
			{
				MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Large_Purchase_Tap);
				_tournamentWagerMessageCache.isCollectReward = true;
				MM_Client.NetworkManager.Request_GlobalMsgWasRead(_tournamentWagerMessageCache.gmMessageId, 2);
				MM_Client.PlayerManager.ChangeFCCount(_prize,false,false,false);
				_textDoneOrCollect.text = "DONE";
			}
			else
			{
				OnClickButtonClose();
			}

		}

		/// <summary>
		/// Hides this page and returns to the messages popup.
		/// </summary>
		private void OnClickButtonClose()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
			MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.PAGE_WAGER_MESSAGE);
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MESSAGES);
		}

		/// <summary>
		/// Reports status 1 and marks the message ACCEPTED locally, so a later Show takes the
		/// result branch. Scoring relies on Show having zeroed _prize. It then swaps the
		/// full-health copies for the stored birds.
		/// </summary>
		private void OnClickButtonToResult()
		{
			_buttonToResult.GetComponent<ButtonClickAnim>().enabled = true;
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

			MM_Client.NetworkManager.Request_GlobalMsgWasRead(_tournamentWagerMessageCache.gmMessageId, 1);
			_tournamentWagerMessageCache.status = Enumerators.GlobalMessageStatus.ACCEPTED;

			CheckWinLoseStates(_leftBird, _rightBird);


			_textWagerWonFbScore.text = _prize.ToString();

			_panelBattleButtons.SetActive(false);
			_panelResultButtons.SetActive(true);
			_panelBirdPlayer.SetBirdStat(_leftBird, -1,false,false);
			_panelBirdOpponent.SetBirdStat(_rightBird, -1,false,false);

			_textNamePlayer.text = _leftBird.ownerName;
			_textNameOpponent.text = _rightBird.ownerName;

			// With nothing won and no prior collection, status 2 is reported at once and the
			// button reads DONE; any winnings show COLLECT.
			if(_prize == 0)
			{
				if(!_tournamentWagerMessageCache.isCollectReward)
				{
					MM_Client.NetworkManager.Request_GlobalMsgWasRead(_tournamentWagerMessageCache.gmMessageId, 2);
					_textDoneOrCollect.text = "DONE";
				}
			}
			else
			{
				_textDoneOrCollect.text = "COLLECT";
			}
		}

		/// <summary>
		/// The state change waits 0.2 seconds on a timer that Dispose can cancel. The message id
		/// goes into CacheMsgStr, which Show reads when it has no cached message, and the battle
		/// program with IsReplay tells the game state to replay this fight.
		/// </summary>
		private void OnClickButtonWatchFight()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			_buttonWatchFight.GetComponent<ButtonClickAnim>().enabled = true;

			MM_Client.TimerManager.AddTimer(OnClickButtonWatchFightCont, null, 0.2f);

			MM_Client.NetworkManager.Request_GlobalMsgWasRead(_tournamentWagerMessageCache.gmMessageId, 1);

			MM_Client.GameManager.CacheMsgStr = _tournamentWagerMessageCache.gmMessageId;
			MM_Client.GameManager.BattleProgram = _tournamentWagerMessageCache.battleProgramm;
			MM_Client.GameManager.IsReplay = true;
		}

		private void OnClickButtonWatchFightCont(object[] param)
		{
			MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_GAME);
		}

		/// <summary>
		/// Stops a pending Watch Fight timer so the state change cannot fire after the page is torn
		/// down.
		/// </summary>
		public void Dispose()
		{
			MM_Client.TimerManager.StopTimer(OnClickButtonWatchFightCont);
		}

		/// <summary>
		/// Holds the UI pieces of one bet slot. The parameterless constructor leaves every field
		/// null.
		/// </summary>
		public class PanelInfoDescription
		{
			public GameObject panelPickOver;
			public GameObject imageBack;
			public GameObject imageFcOn;
			public GameObject imageFcOff;
			public Text textOverTime;
			public Text textToWinTitle;
			public Text textToWinTitleScore;
			public Text textOdds;
			public Text textRiskScore;
			public Text textRiskTitle;
			public Text textEnterRiskAmount;


			public PanelInfoDescription(){}

			/// <summary>
			/// Looks up children by fixed paths; a missing path makes Find return null, and the
			/// following gameObject or GetComponent access then throws a NullReferenceException.
			/// </summary>
			public PanelInfoDescription(GameObject PanelInfoDescription, PanelType type)
			{
				panelPickOver = PanelInfoDescription.transform.Find("Panel_PickOver").gameObject;
				imageBack = PanelInfoDescription.transform.Find("Panel_ToWinPlayer/Image_Back").gameObject;
				imageFcOn = PanelInfoDescription.transform.Find("Panel_ToWinPlayer/Image_FcIcon").gameObject;
				imageFcOff = PanelInfoDescription.transform.Find("Panel_ToWinPlayer/Image_FcIconOff").gameObject;
				textRiskTitle = PanelInfoDescription.transform.Find("Panel_RiskPlayer/Text_RiskTitle").GetComponent<Text>();
				textEnterRiskAmount = PanelInfoDescription.transform.Find("Panel_RiskPlayer/Text_EnterRiskAmount").GetComponent<Text>();
				textOverTime = PanelInfoDescription.transform.Find("Panel_PickOver/Text_OverTime").GetComponent<Text>();
				textToWinTitle = PanelInfoDescription.transform.Find("Panel_ToWinPlayer/Text_ToWinTitle").GetComponent<Text>();
				textToWinTitleScore = PanelInfoDescription.transform.Find("Panel_ToWinPlayer/Text_ToWinTitleScore").GetComponent<Text>();
				textOdds = PanelInfoDescription.transform.Find("Panel_ToWinPlayer/Text_Odds").GetComponent<Text>();
				textRiskScore = PanelInfoDescription.transform.Find("Panel_RiskPlayer/Text_RiskScore").GetComponent<Text>();
			}

			public bool IsPanelPicKOverActive()
			{
				// Uses activeInHierarchy, so it reports false whenever the page or any other
				// parent is inactive, even if the overlay itself is enabled.
				return panelPickOver.activeInHierarchy;
			}
		}

		/// <summary>
		/// Value order matches the indices of the panels array.
		/// </summary>
		public enum PanelType
		{
			PlayerWin,OpponentWin,PlayerWinByKO,OpponentWinByKO,PlayerWinFightLength,OpponentWinFightLength
		}
	}
}
