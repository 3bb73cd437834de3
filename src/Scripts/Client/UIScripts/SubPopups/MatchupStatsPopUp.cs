/*
 * Drives a popup that compares two birds side by side, either as pre-fight matchup stats or as
 * post-fight results. Init must run before anything else: it looks up every child object by path,
 * routes both the fade image and the close button to one close handler, builds the eight parameter
 * rows and the dot animator, and then hides the popup. Both CheckInfo overloads ask the UI manager
 * to show the popup, fill the two bird panels and owner names, and reset the parameter rows before
 * filling the rows they use. Update animates the three dots only while the popup is active in the
 * hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
	public class MatchupStatsPopUp : UIElement
	{
	    private GameObject _canvas;

		private GameObject _popup;
		private GameObject _panelStats;
		private GameObject _textWinner;

		private Text _textNameYou;
		private Text _textTitle;
		private Text _textVs;
		private Text _textNameOpponent;


		private Image _imageFade;

	    private BirdsPanel _panelBirdYou;
		private BirdsPanel _panelBirdOpponent;

		/// <summary>
		/// Eight rows, one for each of Panel_Parameter1 to Panel_Parameter8; matchup views fill
		/// indices 0 to 6, while fight views fill all eight.
		/// </summary>
		private ParameterPanel[] _panelParameter = new ParameterPanel[8];

		private Button _buttonClose;

		private RectsMoover _dotsMoover;
		private RectTransform[] _imagesDots = new RectTransform[3];
		/// <summary>
		/// Waypoints passed together with the three dot rects to RectsMoover in Init.
		/// </summary>
		private Vector2[] _dotsMovesPoint = new Vector2[] 
		{
			new Vector2(-446.5f, 335.0f),
			new Vector2(-379.0f, 401.5f),
			new Vector2(440.5f, 401.5f),
			new Vector2(440.5f, -334.5f),
			new Vector2(374.0f, -402.0f),
			new Vector2(-446.5f, -402.0f),
		};

		public MatchupStatsPopUp()
		{
			
		}

		public void Init()
		{
			_canvas = GameObject.Find("Canvas");

			// Every lookup below uses a path relative to this popup, so the names must match the
			// scene hierarchy exactly; if Transform.Find returns null, the following GetComponent
			// call throws.
			_popup = Utilites.Find("MatchupStatsPopUp", false);

			_imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
			// A pointer click on the fade image runs the same close handler as the close button,
			// including its sound.
			EventTrigger triggerFade = _imageFade.gameObject.AddComponent<EventTrigger>();
			EventTrigger.Entry entryFade = new EventTrigger.Entry();
			entryFade.eventID = EventTriggerType.PointerClick;
			entryFade.callback.AddListener((eventData) => { OnClickClose(); });
			triggerFade.triggers.Add(entryFade);

			_buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();

			_textNameYou = _popup.transform.Find("Text_NameYou").GetComponent<Text>();
			_textNameOpponent = _popup.transform.Find("Text_NameOpponent").GetComponent<Text>();

			_textTitle = _popup.transform.Find("Text_Title").GetComponent<Text>();
			_textVs = _popup.transform.Find("Text_VS").GetComponent<Text>();
			_textWinner = _popup.transform.Find("Text_Winner").gameObject;

			_panelBirdYou = new BirdsPanel(_popup.transform.Find("Image_BirdBackYou/Panel_Bird").gameObject, false, false, false);
			_panelBirdOpponent = new BirdsPanel(_popup.transform.Find("Image_BirdBackOpponent/Panel_Bird").gameObject, false, false, false);

			_panelStats = _popup.transform.Find("Panel_Stats").gameObject;
			// The child names are one-based (Panel_Parameter1 to 8) and the array is zero-based,
			// hence the i - 1 index.
			for (int i = 1; i < 9; i++)
				_panelParameter[i - 1] = new ParameterPanel(_popup.transform.Find("Panel_Stats/Panel_Parameters/Panel_Parameter" + i).gameObject);
			
			_buttonClose.onClick.AddListener(OnClickClose);

			_imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
			_imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
			_imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

			_dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

			// Ends with the popup inactive, so Update does nothing until it is shown.
			Hide();
		}

		public void Update()
		{
			// While the popup is hidden, the moover is not advanced.
			if (_popup.activeInHierarchy)
			{
				_dotsMoover.MoveRectsBetweenPoints();
			}
		}

		public void Show()
		{
			_popup.SetActive(true);
		}

		/// <summary>
		/// Standings overload that always shows the matchup layout with the winner label hidden.
		/// </summary>
		public void CheckInfo(TournStandingPlayer standingsPlayer, TournStandingPlayer standingsOpponent)
		{
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MUTCHUP_STATS);
			_panelBirdYou.SetBirdStat(standingsPlayer);
			_panelBirdOpponent.SetBirdStat(standingsOpponent);

			_textNameYou.text = standingsPlayer.playerName;
			_textNameOpponent.text = standingsOpponent.playerName;

			// Every row is deactivated first; row 7 is not set here, so it stays inactive after
			// this reset.
			for (int i = 0; i < _panelParameter.Length; i++)
				_panelParameter[i].paramObj.SetActive(false);
			
			// The matchup layout uses a panel height of 440 and the fight layout in SetParameters
			// uses 490; the current width is kept.
			_panelStats.GetComponent<RectTransform>().sizeDelta = new Vector2(_panelStats.GetComponent<RectTransform>().sizeDelta.x, 440.0f);
			_panelParameter[0].SetParameter(standingsPlayer.speed, standingsOpponent.speed, "SPEED", true, string.Empty);
			_panelParameter[1].SetParameter(standingsPlayer.power, standingsOpponent.power, "POWER", true, string.Empty);
			_panelParameter[2].SetParameter(standingsPlayer.endurance, standingsOpponent.endurance, "ENDURANCE", true, string.Empty);
			_panelParameter[3].SetParameter(standingsPlayer.accuracy, standingsOpponent.accuracy, "ACCURACY", true, string.Empty);
			_panelParameter[4].SetParameter(standingsPlayer.kos, standingsOpponent.kos, "K.O.S", true, string.Empty);
			_panelParameter[5].SetParameter(standingsPlayer.headTargeting, standingsOpponent.headTargeting, "HEAD TARGETING %", true, "%");
			// The fourth argument is true for every row except the last one set in each layout.
			_panelParameter[6].SetParameter(standingsPlayer.bodyTargeting, standingsOpponent.bodyTargeting, "BODY TARGETING %", false, "%");

			_textTitle.text = "matchup stats";
			_textVs.text = "vs";
			_textWinner.SetActive(false);
		}

		/// <summary>
		/// Bird overload: isMatchup picks between the matchup and fight layouts, and draw hides the
		/// winner label in either case.
		/// </summary>
		public void CheckInfo(bool draw, Bird b1, Bird b2, bool isMatchup, BirdFightStuts bfs1, BirdFightStuts bfs2, int fightLength, int winnerX, bool isReserved = false)
		{
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MUTCHUP_STATS);
			_panelBirdYou.SetBirdStat(b1, -1, false, isReserved);
			_panelBirdOpponent.SetBirdStat(b2, -1, false, isReserved);

			_textNameYou.text = b1.ownerName;
			_textNameOpponent.text = b2.ownerName;

			SetParameters(b1, b2, isMatchup, bfs1, bfs2);

			if (isMatchup)
			{
				_textTitle.text = "matchup stats";
				_textVs.text = "vs";
				_textWinner.SetActive(false);
			}
			else
			{
				_textTitle.text = "fight stats";
				// For example, fightLength 42 shows "fight length" on one line and ":42" on the
				// next, enlarged through the rich-text size tag.
				_textVs.text = "fight length\n<size=120>:" + fightLength + "</size>";

				_textWinner.SetActive(true);
			}

			// Checked after the layout branch, so a draw hides the winner label even in the fight
			// view.
			if(draw)
			{
				_textWinner.SetActive(false);
			}

			// Applied in every case, even when the label is hidden; y is kept and z is forced to
			// 0.
			_textWinner.transform.localPosition = new Vector3(winnerX, _textWinner.transform.localPosition.y, 0);
		}

		/// <summary>
		/// The matchup branch reads only b1 and b2, and the fight branch reads only bfs1 and bfs2.
		/// </summary>
		private void SetParameters(Bird b1, Bird b2, bool isMatchup, BirdFightStuts bfs1, BirdFightStuts bfs2)
		{
			for (int i = 0; i < _panelParameter.Length; i++)
				_panelParameter[i].paramObj.SetActive(false);
			
			if (isMatchup)
			{
				_panelStats.GetComponent<RectTransform>().sizeDelta = new Vector2(_panelStats.GetComponent<RectTransform>().sizeDelta.x, 440.0f);
				
				_panelParameter[0].SetParameter(b1.speed, b2.speed, "SPEED", true, string.Empty);
				_panelParameter[1].SetParameter(b1.power, b2.power, "POWER", true, string.Empty);
				_panelParameter[2].SetParameter(b1.endur, b2.endur, "ENDURANCE", true, string.Empty);
				_panelParameter[3].SetParameter(b1.accuracy, b2.accuracy, "ACCURACY", true, string.Empty);
				_panelParameter[4].SetParameter(b1.kos, b2.kos, "K.O.S", true, string.Empty);
				_panelParameter[5].SetParameter(b1.program.chanceOFHead, b2.program.chanceOFHead, "HEAD TARGETING %", true, "%");
				_panelParameter[6].SetParameter(b1.program.chanceOfBody, b2.program.chanceOfBody, "BODY TARGETING %", false, "%");
			}
			else
			{
				_panelStats.GetComponent<RectTransform>().sizeDelta = new Vector2(_panelStats.GetComponent<RectTransform>().sizeDelta.x, 490.0f);

				_panelParameter[0].SetParameter(bfs1.AccuracyProc, bfs2.AccuracyProc, "ACCURACY", true, "%");
				_panelParameter[1].SetParameter(bfs1.kos, bfs2.kos, "K.O.S", true, string.Empty);
				_panelParameter[2].SetParameter(bfs1.headTargeting, bfs2.headTargeting, "HEAD TARGETING %", true, "%");
				_panelParameter[3].SetParameter(bfs1.headHitsLanded, bfs2.headHitsLanded, "HEAD HITS (LANDED)", true, string.Empty);
				_panelParameter[4].SetParameter(bfs1.bodyTargeting, bfs2.bodyTargeting, "BODY TARGETING %", true, "%");
				_panelParameter[5].SetParameter(bfs1.bodyHits, bfs2.bodyHits, "BODY HITS", true, string.Empty);
				_panelParameter[6].SetParameter(bfs1.totalHits, bfs2.totalHits, "TOTAL HITS", true, string.Empty);
				// Index 7 is filled only here, so the streak row appears only in the fight view.
				_panelParameter[7].SetParameter(bfs1.Streak, bfs2.Streak, "STREAK", false, "Streek");
			}
		}

		public void Hide()
		{
			_popup.SetActive(false);
		}

		/// <summary>
		/// Shared by the close button and the fade image's click trigger: it plays the cancel sound
		/// before hiding.
		/// </summary>
		private void OnClickClose()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
			Hide();
		}


		public void Dispose()
		{

		}
	}
}
