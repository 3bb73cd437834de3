/*
 * Lets the player build a fight program as a column of move rows, preview it at several playback
 * speeds and save it under a checked name. Init finds the UI pieces by hierarchy path, subscribes
 * to PlayerManager events and hides the popup; Show rebuilds the rows from
 * PlayerManager.SelectProgram and opens it. That selected program is the shared state: adding,
 * editing and deleting moves change it, and the rows here are rebuilt or renumbered so row i
 * matches move i, with one empty row kept for the next move. Saving waits on a short timer, then
 * opens a name panel whose final button OnEndEditInput enables or disables. Preview and speed
 * controls change the global Time.timeScale and sound pitch, and Pause, Home and Dispose set both
 * back to 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
	public class ProgramAFightNewPopUp : UIElement
	{
		private GameObject _panelPause;
		private GameObject _panelPlay;
		private GameObject _panelSetName;
		private GameObject _popup;
		private Button _buttonDone;
		private Button _buttonPlay;
		private Button _buttonPause;
		private Button _buttonSpeed;
		private Button _buttonPreview;
		private Button _buttonSave;
		private Button _buttonSetName;
		private Button _buttonHomeIcon;
		private Text _textName;
		private Text _textXSpeed;
		private Text _textCrovnValue;
		private Image _imageFade;
		private GameObject _move;
		private GameObject _block;
		/// <summary>
		/// Rows in program order, so row i shows SelectProgram.moves[i]; the last row is an empty
		/// slot for the next move, so Count is normally moves plus one.
		/// </summary>
		private List<MovePanel> _moves = new List<MovePanel>();
		private BirdsPanel _panelProgram;
		private Scrollbar _scrollbarSpeedReplay;
		private InputField _input;
		/// <summary>
		/// Three marker images, moved by RectsMoover along the six points of _dotsMovesPoint.
		/// </summary>
		private RectTransform[] _imagesDots = new RectTransform[3];
		private RectsMoover _dotsMoover;

		private Vector2[] _dotsMovesPoint =
		{
			new Vector2(-204.5f, 388f),
			new Vector2(-137.5f, 456f),
			new Vector2(272.5f, 456f),
			new Vector2(272.5f, -434f),
			new Vector2(205.5f, -500f),
			new Vector2(-204.5f, -500f)
		};

		/// <summary>
		/// Direction of the Save button's blue pulse: false while blue rises, true while it falls.
		/// </summary>
		private bool _colorBack;

		public void Init()
		{
			_popup = Utilites.Find("ProgramAFightNewPopUp", false);
			_panelPause = _popup.transform.Find("Panel_Right/Panel_Play/Panel_Pause").gameObject;
			_panelPlay = _popup.transform.Find("Panel_Right/Panel_Play").gameObject;
			_scrollbarSpeedReplay = _popup.transform.Find("Panel_Right/Panel_Play/Scrollbar_SpeedReplay")
				.GetComponent<Scrollbar>();
			_panelProgram = new BirdsPanel(
				_popup.transform.Find("Panel_Right/Panel_ProgramName/Panel_Program").gameObject, false, true, false);
			_buttonDone = _popup.transform.Find("Panel_Right/Button_Done").GetComponent<Button>();
			_buttonPlay = _popup.transform.Find("Panel_Right/Panel_Play/Button_Play").GetComponent<Button>();
			_buttonPause = _popup.transform.Find("Panel_Right/Panel_Play/Panel_Pause/Button_Pause").GetComponent<Button>();
			_buttonSpeed = _popup.transform.Find("Panel_Right/Panel_Play/Panel_Pause/Button_Speed").GetComponent<Button>();
			_textXSpeed = _scrollbarSpeedReplay.transform.Find("Sliding Area/Handle/Image_BigPentagon/Text_XSpeed")
				.GetComponent<Text>();
			_buttonPreview = _popup.transform.Find("Panel_Right/Image_PreviewBack/Button_Preview").GetComponent<Button>();
			_buttonSave = _popup.transform.Find("Panel_Right/Button_Save").GetComponent<Button>();
			_buttonHomeIcon = _popup.transform.Find("Panel_Right/Button_HomeIcon").GetComponent<Button>();
			_move = _popup.transform.Find("Panel_Right/Image_Moves/ScrollRect_Moves/VerticalLayoutGroup_Moves/Panel_Move")
				.gameObject;
			_textCrovnValue = _popup.transform.Find("Panel_Left/Text_CrownValue").GetComponent<Text>();
			_block = _popup.transform.Find("Block").gameObject;
			// The template row stays hidden; every visible row is a clone of it under the same
			// layout parent.
			_move.SetActive(false);

            _panelSetName = _popup.transform.Find("Panel_SetName").gameObject;
			_textName = _panelSetName.transform.Find("InputField_Name/Text").GetComponent<Text>();
			_input = _textName.transform.parent.GetComponent<InputField>();
			_buttonSetName = _panelSetName.transform.Find("Button_Save").GetComponent<Button>();
			_imageFade = _panelSetName.transform.Find("Image_Fade").GetComponent<Image>();
            // Clicking the fade behind the name panel closes it and re-enables Save, which
            // OnClickButtonSaveCont disabled when the panel opened.
            EventTrigger et = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry{eventID = EventTriggerType.PointerClick};

            entry.callback.AddListener((eventData) =>
            {
                _panelSetName.SetActive(false);
                _buttonSave.interactable = true;
            });
            et.triggers.Add(entry);

			// These two subscriptions last for the popup's life and are removed in Dispose;
			// CheckMoves is subscribed per Show and removed in Hide.
			MM_Client.PlayerManager.ChangeFightProgram += AddAndSetMove;
			MM_Client.PlayerManager.ChangeCurrentBirdEvent += SetProgram;
			_input.onEndEdit.AddListener(s => { OnEndEditInput(s); });
			_buttonDone.onClick.AddListener(OnClickButtonDone);
			_buttonPlay.onClick.AddListener(OnClickButtonPlay);
			_buttonPause.onClick.AddListener(OnClickButtonPause);
			_buttonSpeed.onClick.AddListener(OnClickReplay);
			_scrollbarSpeedReplay.onValueChanged.AddListener(OnClickButtonSpeed);
			_buttonPreview.onClick.AddListener(OnClickButtonPreview);
			_buttonSave.onClick.AddListener(OnClickButtonSave);
			_buttonSetName.onClick.AddListener(OnClickButtonSetName);
			_buttonHomeIcon.onClick.AddListener(OnClickButtonHomeIcon);
			// The click animations stay off until their buttons are pressed, where they are
			// enabled just before the 0.2 second delayed continuation.
			_buttonSave.GetComponent<ButtonClickAnim>().enabled = false;
			_buttonDone.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _popup.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            Hide();
		}

		public void Update()
		{
			// The markers move only while the popup is active in the hierarchy; AnimColorButton
			// checks activeSelf itself.
			if (_popup.activeInHierarchy)
                _dotsMoover.MoveRectsBetweenPoints();

		    AnimColorButton();
		}

		public void Show()
		{         
			// The speed bar is only usable during playback. CheckProgram starts a delayed Done,
			// but OnClickButtonDoneCont is called here at once so the play panel is hidden before
			// the popup appears; CheckMoves runs after the rows exist.
			_scrollbarSpeedReplay.interactable = false;
			MM_Client.PlayerManager.ChangeCurrentBirdEvent += CheckMoves;
			CheckProgram();
			OnClickButtonDoneCont(null);
			CheckMoves(null);
			_popup.SetActive(true);
		}

		public void OffAllEditImage()
		{
			foreach (var _move in _moves)
				_move.ImageEditOff();
		}

		/// <summary>
		/// Pauses the preview, then removes row num and move num together so indexes stay aligned,
		/// recalculates the program for the current bird, and renumbers the remaining rows. For
		/// rows [A, B, C, empty], deleting 1 leaves [A, C, empty] with C renumbered 1.
		/// </summary>
		public void DeleteMove(int num)
		{
			OnClickButtonPause();

			UnityEngine.Object.Destroy(_moves[num].movePanel);
			_moves.RemoveAt(num);
			MM_Client.PlayerManager.SelectProgram.moves.RemoveAt(num);
			MM_Client.PlayerManager.SelectProgram.CalculateProgram(MM_Client.PlayerManager.GetCurrentBird.birdType);
			SetProgram(null);
			RefreshMoves();
		}

		private void RefreshMoves()
		{
			for (int i = 0; i < _moves.Count; i++)
				_moves[i].RefreshMove(i);
		}

		/// <summary>
		/// Calls OffMove on the row of each Special move, passing true when the current bird type's
		/// integer value is 2 or less; it relies on row i matching move i.
		/// </summary>
		private void CheckMoves(object obj)
		{
			if (MM_Client.PlayerManager.SelectProgram != null)
			{
				for (int i = 0; i < MM_Client.PlayerManager.SelectProgram.moves.Count; i++)
				{
					if (MM_Client.PlayerManager.SelectProgram.moves[i].type == Enumerators.MoveType.Special)
						_moves[i].OffMove((int) MM_Client.PlayerManager.GetCurrentBird.birdType <= 2);
				}
			}
		}

		/// <summary>
		/// Destroys and rebuilds all rows from SelectProgram. Each new row is moved to the top of
		/// the layout, so the column is shown in reverse: with two moves it reads empty, move 1,
		/// move 0 from top to bottom. With no program only the empty row 0 is created.
		/// </summary>
		private void CheckProgram()
		{
			OnClickButtonDone();

			foreach (var move in _moves)
				UnityEngine.Object.Destroy(move.movePanel);
			_moves.Clear();

			if (MM_Client.PlayerManager.SelectProgram == null)
			{
				_moves.Add(new MovePanel(null, UnityEngine.Object.Instantiate(_move), _move.transform.parent, 0));
			}
			else
			{
				for (int i = 0; i < MM_Client.PlayerManager.SelectProgram.moves.Count; i++)
				{
					_moves.Add(new MovePanel(MM_Client.PlayerManager.SelectProgram.moves[i], UnityEngine.Object.Instantiate(_move),
						_move.transform.parent, i));
                    _moves[_moves.Count - 1].movePanel.transform.SetAsFirstSibling();
                }

                _moves.Add(new MovePanel(null, UnityEngine.Object.Instantiate(_move), _move.transform.parent,
					MM_Client.PlayerManager.SelectProgram.moves.Count));
                // Index moves.Count is the empty row just added, since rows 0 to Count-1 hold the
                // moves.
                _moves[MM_Client.PlayerManager.SelectProgram.moves.Count].movePanel.transform.SetAsFirstSibling();
            }

			SetProgram(null);
		}

		/// <summary>
		/// Raised by ChangeFightProgram after a move is stored at SelectProgramMoveNum. The
		/// matching row is filled; outside edit mode the index advances and a new empty row is
		/// added for the next move, then CheckSave runs again to count it.
		/// </summary>
		private void AddAndSetMove(object obj)
		{
			OffAllEditImage();
			SetProgram(null);

			_moves[MM_Client.PlayerManager.SelectProgramMoveNum].SetMove(MM_Client.PlayerManager.SelectProgram.moves[MM_Client.PlayerManager.SelectProgramMoveNum]);

			if(!MM_Client.PlayerManager.EditMove)
			{
				MM_Client.PlayerManager.SelectProgramMoveNum++;
				_moves.Add(new MovePanel(null, UnityEngine.Object.Instantiate(_move), _move.transform.parent,
					MM_Client.PlayerManager.SelectProgramMoveNum));
                _moves[_moves.Count - 1].movePanel.transform.SetAsFirstSibling();
            }

			CheckSave();
		}

		/// <summary>
		/// Refreshes Save and Preview state, the program panel and the energy text in that order.
		/// </summary>
		private void SetProgram(object obj)
		{
			CheckSave();
			
			_panelProgram.SetProgram(MM_Client.PlayerManager.SelectProgram, true, -1);
			CheckEnergy();
		}

		/// <summary>
		/// While Save is usable its blue channel swings by 2 per unscaled second, between 1 and
		/// 0.2, so each swing takes about 0.4 seconds whatever preview speed sets Time.timeScale
		/// to. When Save is not usable the colour returns to white and the swing restarts rising.
		/// </summary>
		private void AnimColorButton()
		{
			if (_popup.activeSelf && _buttonSave != null)
			{
				if (_buttonSave.interactable)
				{
					if (!_colorBack)
					{
						_buttonSave.targetGraphic.color += new Color(0f, 0f, Time.unscaledDeltaTime*2f, 0f);

						if (_buttonSave.targetGraphic.color.b >= 1f)
							_colorBack = true;
					}
					else
					{
						_buttonSave.targetGraphic.color -= new Color(0f, 0f, Time.unscaledDeltaTime*2f, 0f);

						if (_buttonSave.targetGraphic.color.b < 0.200f)
							_colorBack = false;
					}
				}
				else
				{
					_buttonSave.targetGraphic.color = new Color(1f, 1f, 1f, 1f);
					_colorBack = false;
				}
			}
		}

		/// <summary>
		/// Shows energy cost over the bird's power, large and red when the cost is over the power.
		/// It first writes a cost of 0, which is all that stays when no program is selected.
		/// Otherwise it builds a FightProgramm from the selection, drops Special moves for bird
		/// types 2 or lower, and recalculates: a cost of 12 with power 10 shows a red "12/10".
		/// </summary>
		private void CheckEnergy()
		{
			if (0 > MM_Client.PlayerManager.GetCurrentBird.power)
				_textCrovnValue.text = "<size=50><color=#FF0000FF>" + 0 + "</color></size>/" +
				                       MM_Client.PlayerManager.GetCurrentBird.power;
			else
				_textCrovnValue.text = "<size=38><color=#FFFFFFFF>" + 0 + "</color></size>/" +
				                       MM_Client.PlayerManager.GetCurrentBird.power;

			if (MM_Client.PlayerManager.SelectProgram == null)
				return;

			var energy = new FightProgramm(MM_Client.PlayerManager.SelectProgram);

			if ((int) MM_Client.PlayerManager.GetCurrentBird.birdType <= 2)
			{
				for (int i = 0; i < energy.moves.Count; i++)
				{
					if (energy.moves[i].type == Enumerators.MoveType.Special)
					{
						energy.moves.RemoveAt(i);
						// Steps back so the move that slid into slot i is checked too.
						i--;
					}
				}
			}

			energy.CalculateProgram(MM_Client.PlayerManager.GetCurrentBird.birdType);

			if (energy.totalEnergyCost > MM_Client.PlayerManager.GetCurrentBird.power)
				_textCrovnValue.text = "<size=50><color=#FF0000FF>" + energy.totalEnergyCost + "</color></size>/" +
				                       MM_Client.PlayerManager.GetCurrentBird.power;
			else
				_textCrovnValue.text = "<size=38><color=#FFFFFFFF>" + energy.totalEnergyCost + "</color></size>/" +
				                       MM_Client.PlayerManager.GetCurrentBird.power;
		}

		/// <summary>
		/// Save and Preview are usable only with at least one filled row beside the empty one and
		/// at least one move passing CheckAttack.
		/// </summary>
		private void CheckSave()
		{
			if (_moves.Count <= 1 || !CheckAttack())
			{
				_buttonSave.interactable = false;
				_buttonPreview.interactable = false;
			}
			else
			{
				_buttonSave.interactable = true;
				_buttonPreview.interactable = true;
			}
		}

		/// <summary>
		/// True when any selected move has a type whose integer value is below 5; false with no
		/// program.
		/// </summary>
		private bool CheckAttack()
		{
			if (MM_Client.PlayerManager.SelectProgram == null)
				return false;

			foreach (var move in MM_Client.PlayerManager.SelectProgram.moves)
			{
				if ((int)move.type < 5)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Clearing SelectProgram means a later Show builds only an empty row unless a program has
		/// been selected again.
		/// </summary>
		public void Hide()
		{
			MM_Client.PlayerManager.ChangeCurrentBirdEvent -= CheckMoves;
			MM_Client.PlayerManager.SelectProgram = null;
			_popup.SetActive(false);
		}

		/// <summary>
		/// Hooked to ChangingBirdEvent only while a preview plays, so changing bird stops it.
		/// </summary>
		private void StopAnimBird(object obj)
		{
			OnClickButtonPause();
		}

		/// <summary>
		/// Removes every event hook, cancels pending delayed continuations so they cannot run
		/// afterwards, stops any preview and restores normal time and pitch.
		/// </summary>
		public void Dispose()
		{
			MM_Client.PlayerManager.ChangeFightProgram -= AddAndSetMove;
			MM_Client.PlayerManager.ChangeCurrentBirdEvent -= SetProgram;
			MM_Client.PlayerManager.ChangeCurrentBirdEvent -= CheckMoves;
			MM_Client.PlayerManager.ChangingBirdEvent -= StopAnimBird;
			MM_Client.TimerManager.StopTimer(OnClickButtonDoneCont);
			MM_Client.TimerManager.StopTimer(OnClickButtonSaveCont);
			MM_Client.PlayerManager.StopPreviewSequence();

			Time.timeScale = 1;
			MM_Client.SoundManager.SetCurrentPitch(Time.timeScale);
		}

		private void OnClickButtonDone()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			_buttonDone.GetComponent<ButtonClickAnim>().enabled = true;
			MM_Client.TimerManager.AddTimer(OnClickButtonDoneCont, null, 0.2f);
		}

		/// <summary>
		/// The parameter is unused; Show calls this directly with null.
		/// </summary>
		private void OnClickButtonDoneCont(object[] param)
		{
			_scrollbarSpeedReplay.interactable = false;
			OnClickButtonPause();

			_panelPlay.SetActive(false);
			_buttonDone.gameObject.SetActive(false);
		}

		/// <summary>
		/// Resets speed to 1x, with the bar in its middle position, and reveals the play panel and
		/// Done button; playback does not start until Play.
		/// </summary>
		private void OnClickButtonPreview()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			_scrollbarSpeedReplay.value = 0.5f;
			_textXSpeed.text = "1x";
			Time.timeScale = 1;
			MM_Client.SoundManager.SetCurrentPitch(Time.timeScale);

			_panelPlay.SetActive(true);
			_buttonDone.gameObject.SetActive(true);
		}

		private void OnClickButtonSave()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			_buttonSave.GetComponent<ButtonClickAnim>().enabled = true;
			MM_Client.TimerManager.AddTimer(OnClickButtonSaveCont, null, 0.2f);
		}

		/// <summary>
		/// Save stays disabled while the name panel is open. When editing, the current name is
		/// filled in; when creating, the field starts empty and the final button is disabled until
		/// a name passes OnEndEditInput.
		/// </summary>
		private void OnClickButtonSaveCont(object[] param)
		{
			_buttonSave.interactable = false;

			if (!MM_Client.PlayerManager.EditProgram)
				_input.text = string.Empty;
			else
				_input.text = MM_Client.PlayerManager.SelectProgram.fpName;

			_panelSetName.SetActive(true);

			if (_input.text == string.Empty)
				_buttonSetName.interactable = false;
		}

        /// <summary>
        /// The old name is read before SetName replaces it, because EditProgrammInAllBird receives
        /// the old name. AddFightProgram must run before Hide, since Hide clears SelectProgram.
        /// </summary>
        private void OnClickButtonSetName()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			string name = MM_Client.PlayerManager.SelectProgram.fpName;

			_panelSetName.SetActive(false);
			MM_Client.PlayerManager.SelectProgram.SetName(_textName.text);
			AddFightProgram(MM_Client.PlayerManager.SelectProgram);
			Hide();
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM);

			if (MM_Client.PlayerManager.EditProgram)
				MM_Client.PlayerManager.EditProgrammInAllBird(name);

			MM_Client.PlayerManager.ChangingBirdEvent -= StopAnimBird;
			MM_Client.PlayerManager.StopPreviewSequence();
		}

		private void AddFightProgram(FightProgramm fightProgram)
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			MM_Client.PlayerManager.Create_EditProgram(fightProgram, false);
		}

		/// <summary>
		/// Starts playback at 1x. StopAnimBird is hooked before the preview starts so a bird change
		/// during it pauses playback.
		/// </summary>
		private void OnClickButtonPlay()
		{
			_scrollbarSpeedReplay.interactable = true;
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			_buttonPlay.gameObject.SetActive(false);
			_panelPause.gameObject.SetActive(true);
			_scrollbarSpeedReplay.value = 0.5f;
			_textXSpeed.text = "1x";
			Time.timeScale = 1;
			MM_Client.SoundManager.SetCurrentPitch(Time.timeScale);

			MM_Client.PlayerManager.ChangingBirdEvent += StopAnimBird;
			MM_Client.PlayerManager.PreviewSequence();
		}

		/// <summary>
		/// Shared stop path for Done, Delete, Replay and bird changes: unhooks StopAnimBird, stops
		/// the preview and restores normal speed and pitch without moving the speed bar.
		/// </summary>
		private void OnClickButtonPause()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
			MM_Client.PlayerManager.ChangingBirdEvent -= StopAnimBird;
			MM_Client.PlayerManager.StopPreviewSequence();

			_buttonPlay.gameObject.SetActive(true);
			_panelPause.gameObject.SetActive(false);
			Time.timeScale = 1;
			MM_Client.SoundManager.SetCurrentPitch(Time.timeScale);
		}

		/// <summary>
		/// Rejects names after trimming the first and last white space when they contain a banned
		/// character, are empty, equal a bot name or "BOSS", or fail either name pattern; rejection
		/// shows an error and disables the final button. The trimmed name is written back to the
		/// field, and a rejected name empties it.
		/// </summary>
		private void OnEndEditInput(string name)
		{
			Utilites.RemoveFirstLastWhiteSpases(ref name);

			foreach (var deprecatedChar in Main.deprecatedChars)
			{
				if (name.Contains(deprecatedChar))
				{
					MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.FIGHT_PROGRAM_NAME_ERROR);
					_buttonSetName.interactable = false;
					return;
				}
			}

			if (string.IsNullOrEmpty(name.ToString()))
			{
				MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.FIGHT_PROGRAM_NAME_ERROR);
				_buttonSetName.interactable = false;
				return;
			}

			if (Main.botNames.Contains(name) || string.Equals(name, "BOSS"))
			{
				MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.FIGHT_PROGRAM_NAME_ERROR);
				_buttonSetName.interactable = false;
				return;
			}

			bool result = true;
			if (System.Text.RegularExpressions.Regex.IsMatch(name, Main.allowedNamesChars))
			{
				bool advancedRule;
				if(!System.Text.RegularExpressions.Regex.IsMatch(name, Main.allowedAdditionalNamesChars))
					advancedRule = false;
				else
					advancedRule = true;

				result = advancedRule;
			}else
			{
				result = false;
			}

			_input.text = name;
			
			if (result)
			{
				// With the server in use a name is also refused when CheckProgrammName returns
				// true for it.
				if (Main.IsUseSever)
				{
					if (name == string.Empty || MM_Client.PlayerManager.CheckProgrammName(name))
						_buttonSetName.interactable = false;
					else
						_buttonSetName.interactable = true;
				}
				else
					_buttonSetName.interactable = true;
			}
			else
			{
				MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.FIGHT_PROGRAM_NAME_ERROR);
				_buttonSetName.interactable = false;
				_input.text = string.Empty;
			}
		}

		/// <summary>
		/// Restarts the preview from a stop at 1x speed.
		/// </summary>
		private void OnClickReplay()
		{
			OnClickButtonPause();
			OnClickButtonPlay();
		}

		/// <summary>
		/// Snaps the bar to one of five stops: 0 for 1/4x, 0.25 for 1/2x, 0.5 for 1x, 0.75 for 2x
		/// and 1 for 3x. Dragging to 0.8 lands at or below 0.874, so the bar moves to 0.75 and time
		/// runs at 2x. Each stop lies inside its own band, so a change raised by the snap lands on
		/// the same speed.
		/// </summary>
		private void OnClickButtonSpeed(float value)
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

			if (_scrollbarSpeedReplay.value <= .12f)
				SetSpeed("1/4x", 0f, 0.25f);
			else if (_scrollbarSpeedReplay.value <= .374f)
				SetSpeed("1/2x", 0.25f, 0.5f);
			else if (_scrollbarSpeedReplay.value <= .625f)
				SetSpeed("1x", 0.5f, 1f);
			else if (_scrollbarSpeedReplay.value <= .874f)
				SetSpeed("2x", 0.75f, 2f);
			else
				SetSpeed("3x", 1f, 3f);
		}

		/// <summary>
		/// Sound pitch follows the time scale so audio speeds up or slows down with the preview.
		/// </summary>
		private void SetSpeed(string text, float value, float scale)
		{
			MM_Client.SoundManager.SetCurrentPitch(scale);
			_textXSpeed.text = text;
			_scrollbarSpeedReplay.value = value;
			Time.timeScale = scale;
		}

		/// <summary>
		/// Leaves without saving: normal time is restored, the popup hidden, the preview stopped
		/// and the fight program popup shown.
		/// </summary>
		private void OnClickButtonHomeIcon()
		{
			Time.timeScale = 1;
			MM_Client.SoundManager.SetCurrentPitch(Time.timeScale);
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
			Hide();
			MM_Client.PlayerManager.ChangingBirdEvent -= StopAnimBird;
			MM_Client.PlayerManager.StopPreviewSequence();
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM);
		}
	}
}
