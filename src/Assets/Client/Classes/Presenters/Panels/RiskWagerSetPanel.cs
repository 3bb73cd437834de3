/*
 * Drives a popup where the player enters a number, either as an FC wager or as a dollar risk, with
 * the mode chosen each time SetActive opens it. The constructor wires three events. The input
 * field's end-of-edit event parses and clamps the entry into _wager or _risk. The confirm button
 * checks the player's balance and forwards the amount to the invite setup popup or the invite chat
 * popup. A press on the fade image closes the popup. Closing goes through SetActive with default
 * arguments, which hides the popup and resets both amounts to zero.
 */
using CockFighter.Client;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
	public class RiskWagerSetPanel
	{
		private GameObject _selfPopup;
		private InputField _wagerInput;
		private Button _setWagerButton;
		private Text _inputFieldText;
		private Text _buttonText;
		private Text _maxValueLabel;
		private Image _fade;

        /// <summary>
        /// Selects the mode: true means an FC wager capped at 100, false means a dollar risk capped
        /// at 1000. It is set on opening and read by the edit, confirm and clear steps.
        /// </summary>
        public bool isWager;
        /// <summary>
        /// Only matters for wagers: true sends the amount to the invite chat popup, false to the
        /// invite setup popup.
        /// </summary>
        public bool isFromInvite;

        private const string SET_WAGER = "SET WAGER";
        private const string SET_RISK = "SET RISK";
        private const string ENTER_RISK = "ENTER AMOUNT";
        private const string ENTER_WAGER = "ENTER AMOUNT";
        private const string MAX_DOLLARS = "MAX AMOUNT ALLOWED $1,000";
        private const string MAX_FC = "MAX BET 100 FC";

        private const int MAX_FC_DATA = 100;
        private const int MAX_DOLLARS_DATA = 1000;

        private int _wager;
        private int _risk;

		public RiskWagerSetPanel(Transform panel)
		{
			_selfPopup = panel.gameObject;
            _wagerInput = panel.Find("InputField_Name").GetComponent<InputField>();
			_setWagerButton = panel.Find("Button_SetRisk").GetComponent<Button>();
			_inputFieldText = _wagerInput.transform.Find("Placeholder").GetComponent<Text>();
			_buttonText = _setWagerButton.transform.Find("Text_NameBtn").GetComponent<Text>();
			_maxValueLabel = panel.Find("Text_Label").GetComponent<Text>();
			_fade = panel.Find("Image_Fade").GetComponent<Image>();

			// The fade image gets an EventTrigger, so pressing anywhere on the dimmed background
			// closes the popup.
			var trigger = _fade.gameObject.AddComponent<EventTrigger>();
			var pointerDown = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
			pointerDown.callback.AddListener((eventData) => { OnClickClose(); });
			trigger.triggers.Add(pointerDown);

			// Removing earlier listeners first leaves exactly one handler on the button and on the
			// field.
			_setWagerButton.onClick.RemoveAllListeners();
			_setWagerButton.onClick.AddListener(OnClickConfirmWager);

			_wagerInput.onEndEdit.RemoveAllListeners();
			_wagerInput.onEndEdit.AddListener(OnFinishEditField);
		}

		/// <summary>
		/// Any call with isOpen false hides and clears, including the no-argument call used for
		/// closing. isWager is only updated when opening, so Clear uses the mode of the last open.
		/// </summary>
		public void SetActive(bool isOpen = false, bool isWager = false, bool isFromInvite = false)
		{
			this.isFromInvite = isFromInvite;
			if (!isOpen)
			{
				_selfPopup.SetActive(false);
				Clear();
				return;
			}
            this.isWager = isWager;
            if (isWager)
            {
                _buttonText.text = SET_WAGER;
                _inputFieldText.text = ENTER_WAGER;
                _maxValueLabel.text = MAX_FC;
            }
            else
            {
                _buttonText.text = SET_RISK;
                _inputFieldText.text = ENTER_RISK;
                _maxValueLabel.text = MAX_DOLLARS;
            }
			
			_selfPopup.SetActive(true);
		}

		private void OnClickClose()
		{
			SetActive();
		}

		private void OnFinishEditField(string text)
		{
            // TryParse leaves result at 0 for empty, non-numeric or out-of-range text, so such
            // input counts as 0. For example, "-5" becomes 0, "250" as a wager becomes 100, and
            // "1500" as a risk becomes 1000.
            long result = 0;
            long.TryParse(text, out result);
            if (result < 0)
            {
                result = 0;
                if (isWager)
                    _wager = (int)result;
                else
                    _risk = (int)result;
            }
            if (isWager)
            {
                if (result > MAX_FC_DATA)
                    result = MAX_FC_DATA;

                _wager = (int)result;
            }
            else
            {
                if (result > MAX_DOLLARS_DATA)
                    result = MAX_DOLLARS_DATA;

                _risk = (int)result;
            }

            _wagerInput.text = text;
		}

		/// <summary>
		/// Wagers are checked against the player's FC and risks against Dollars. A shortfall shows
		/// an error popup instead of forwarding the amount.
		/// </summary>
		private void OnClickConfirmWager()
		{
            if (isWager)
            {
                _maxValueLabel.text = MAX_FC;
                if (!isFromInvite)
                {
                    if (MM_Client.PlayerManager.GetPlayerData.FC < _wager)
                    {
                        MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NOT_ENOUGH_FC);
                    }
                    else
                    {
                        ((InviteAFightSetupPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_SETUP))
                        .SetEntryFeeWager(_wager.ToString(), true);
                    }
                }
                else if (MM_Client.PlayerManager.GetPlayerData.FC < _wager)
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NOT_ENOUGH_FC);
                }
                else
                {
                    ((InviteAFightChatSystemPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_CHAT_SYSTEM))
                            .ChangeWagerHandler(_wager);
                }
            }
            else
            {
                _maxValueLabel.text = MAX_DOLLARS;
                if (MM_Client.PlayerManager.GetPlayerData.Dollars < _risk)
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NO_DOLLORS);
                }
                else
                {
                    ((InviteAFightSetupPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_SETUP))
                    .SetEntryFeeWager(_risk.ToString(), false);
                }
            }

			// The popup closes after every confirm, including after an error, which resets both
			// stored amounts.
			SetActive();
		}

		/// <summary>
		/// Writes the prompt into the field's actual text rather than the placeholder, and zeroes
		/// both amounts so the next open starts from 0.
		/// </summary>
		private void Clear()
		{
            if (isWager)
            {
                _wagerInput.text = ENTER_WAGER;
            }
            else
            {
                _wagerInput.text = ENTER_RISK;
            }

            _wager = 0;
            _risk = 0;
		}
	}
}
