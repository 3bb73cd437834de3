/*
 * Drives a fight-invite popup that pairs a global invite message with a chat thread between two
 * players. Init looks up every widget under the popup once and ends hidden. SetMsgId must be
 * called before Show, because Show reads _msgId to load the cached invite, request fresh bird and
 * chat data, and attach four network and player events, which Hide and Dispose detach. The invite
 * in _msgCache decides which side the local player is on, which bird goes in each panel and
 * whether Fight or Cancel is shown. Chat lines go into two pools of ChatMessagePanel wrappers, one
 * per side, and a pool grows by cloning a template row when every panel in it is in use.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System;

namespace CockFighter.Client
{
	public class InviteAFightChatSystemPopUp : UIElement
	{
		#region panel_data


		private GameObject _canvas;
		private GameObject _popup;
		private GameObject _playerMessageHolder;
		private GameObject _opponentMessageHolder;
		/// <summary>
		/// Template row cloned when a chat side runs out of free panels; it is itself a child of
		/// the player holder, so it is also wrapped in _playerMessages.
		/// </summary>
		private GameObject _chatMessagePrefab;
		// toggle
		private Toggle _toggleMessage;
		private Toggle _toggleRMessage;
		// button
		private Button _buttonClose;
		private Button _buttonChangeBird;
		private Button _buttonFight;
		private Button _buttonCancel;
		private Button _buttonViewMatchupStats;
		private Button _buttonCounterWager;
		private Button _buttonMessageBack;
		// text
		private Text _textNameYou;
		private Text _textNameOpponent;
		private Text _textSponsorCardScore;
		private Text _textDollarScorePrize;
		private Text _textFbScore;
		private Text _textFightOrCancel;
		// custom logic
		private BirdsPanel _panelBirdPlayer;
		private BirdsPanel _panelBirdOpponent;
		private Image _imageColonyWestworeIcon;
		private Image _imageSponsorCard;
		private ChatMessagePanel _toggleYouMessage;
		private ChatMessagePanel _toggleOpponentMessage;
		/// <summary>
		/// One child object per title colour under Colony_Image_Pack; SetTitle expects at least
		/// five, indexed by TitlesColorType.
		/// </summary>
		private List<GameObject> _titleView;
		private RiskWagerSetPanel _riskWagerPanel;
		// dots
		private RectsMoover _dotsMoover;

		// cache
		private Bird _birdCacheMy;
		/// <summary>
		/// Together with _birdCacheMy, holds the birds as received rather than the display-adjusted
		/// versions; these are what the matchup stats view gets.
		/// </summary>
		private Bird _birdCacheOpponent;
		// chat
		private List<ChatMessagePanel> _playerMessages;
		private List<ChatMessagePanel> _opponentsMessages;
		/// <summary>
		/// Holds the opponent's id (creatorId or opponentId from the invite), used as the recipient
		/// for the send-message panel.
		/// </summary>
		private string _opponentNameCache;
		/// <summary>
		/// Id of the global invite message, set by SetMsgId and passed in every server request
		/// here.
		/// </summary>
		private string _msgId;
		private string _chatId;
		/// <summary>
		/// Last wager set locally or read back from the refreshed invite; shown in _textFbScore.
		/// </summary>
		private int _wager;

		private ChatMessageLayout _panelMessage;
		private ChatSendMessagePanel _sendMessagePanel;
	
		/// <summary>
		/// The three dot rects moved by _dotsMoover, filled in Init.
		/// </summary>
		private RectTransform[] _imagesDots = new RectTransform[3];

		/// <summary>
		/// The invite being shown, reloaded by SetWindowData and CheckUpdatedData; its creatorId
		/// decides the local player's role.
		/// </summary>
		private GlobalInviteMessage _msgCache;

		/// <summary>
		/// Six waypoints handed to RectsMoover together with the three dot rects.
		/// </summary>
		private Vector2[] _dotsMovesPoint = new Vector2[]
		{
			new Vector2(-429.5f, 388),
			new Vector2(-360f, 456f),
			new Vector2(404.5f, 456f),
			new Vector2(404.5f, -434),
			new Vector2(338, -500),
			new Vector2(-429.5f, -500),
		};

		#endregion

		/// <summary>
		/// Looks up every widget by path under the popup, wraps the sub-panels, hooks button and
		/// toggle listeners, and ends with Hide so the popup starts closed with no events attached.
		/// Each Find call expects its path to exist.
		/// </summary>
		public void Init()
		{
			_canvas = GameObject.Find("Canvas");

			_popup = Utilites.Find("InviteAFightChatSystemPopUp");

			_toggleMessage = _popup.transform.Find("Panel_Right/Toggle_Message").GetComponent<Toggle>();
			_toggleRMessage = _popup.transform.Find("Panel_Right/Toggle_Message").GetComponent<Toggle>();

			_buttonClose = _popup.transform.Find("Panel_Message/Button_Close").GetComponent<Button>();
			_buttonChangeBird = _popup.transform.Find("Panel_Right/Button_ChangeBird").GetComponent<Button>();
			_buttonFight = _popup.transform.Find("Panel_Right/Button_Fight").GetComponent<Button>();
			_buttonCancel = _popup.transform.Find("Panel_Right/Button_Cancel").GetComponent<Button>();
			_buttonViewMatchupStats = _popup.transform.Find("Panel_Right/Button_ViewMatchupStats").GetComponent<Button>();
			_buttonCounterWager = _popup.transform.Find("Panel_Right/Button_CounterWager").GetComponent<Button>();
			_buttonMessageBack = _popup.transform.Find("Panel_Right/Button_HomeIcon").GetComponent<Button>();

			_panelMessage = new ChatMessageLayout(_popup.transform.Find("Panel_Message"));
			_sendMessagePanel = new ChatSendMessagePanel(_popup.transform.Find("Panel_Send_Message"));
			_sendMessagePanel.SetActive(false);
			_textNameYou = _popup.transform.Find("Panel_Right/Text_NameYou").GetComponent<Text>();
			_textNameOpponent = _popup.transform.Find("Panel_Right/Text_NameOpponent").GetComponent<Text>();
			_textSponsorCardScore = _popup.transform.Find("Panel_Right/Text_SponsorCardScore").GetComponent<Text>();
			_textDollarScorePrize = _popup.transform.Find("Panel_Right/Text_DollarScore").GetComponent<Text>();
			_textFbScore = _popup.transform.Find("Panel_Right/Text_FbScore").GetComponent<Text>();

			_panelBirdPlayer = new BirdsPanel(_popup.transform.Find("Panel_Right/Image_BirdBackYou/Panel_Bird").gameObject, false, false);
			_panelBirdOpponent = new BirdsPanel(_popup.transform.Find("Panel_Right/Image_BirdBackOpponent/Panel_Bird").gameObject, false, false);
			_imageSponsorCard = _popup.transform.Find("Panel_Right/Panel_Crystal/Image_CrystalOn").GetComponent<Image>();

			_riskWagerPanel = new RiskWagerSetPanel(_popup.transform.Find("Panel_SetWager"));
			_riskWagerPanel.SetActive(false, false, false);

			_playerMessageHolder = _popup.transform.Find("Panel_Right/Panel_LeftMessage/Panel_MessageBackLeft/VerticalLayoutGroup_Messages").gameObject;
			_opponentMessageHolder = _popup.transform.Find("Panel_Right/Panel_RightMessage/Panel_MessageBackRight/VerticalLayoutGroup_Messages").gameObject;
			_playerMessages = new List<ChatMessagePanel>();
			_opponentsMessages = new List<ChatMessagePanel>();
			_chatMessagePrefab = _popup.transform.Find("Panel_Right/Panel_LeftMessage/Panel_MessageBackLeft/VerticalLayoutGroup_Messages/Toggle_Message").gameObject;

			CheckChatPanels();

			_buttonClose.onClick.AddListener(OnClickClose);
			_buttonChangeBird.onClick.AddListener(OnClickChangeBird);
			_buttonFight.onClick.AddListener(OnClickFight);
			_buttonCancel.onClick.AddListener(OnClickCancel);
			_buttonViewMatchupStats.onClick.AddListener(OnClickViewMatchupStats);
			_buttonCounterWager.onClick.AddListener(OnClickCounterWager);
			_buttonMessageBack.onClick.AddListener(OnClickMessageBack);

			// Click animations stay off until the matching click handler turns them on just before
			// its delayed continuation.
			_buttonChangeBird.GetComponent<ButtonClickAnim>().enabled = false;
			_buttonFight.GetComponent<ButtonClickAnim>().enabled = false;
			_buttonCancel.GetComponent<ButtonClickAnim>().enabled = false;
			_buttonViewMatchupStats.GetComponent<ButtonClickAnim>().enabled = false;
			_buttonCounterWager.GetComponent<ButtonClickAnim>().enabled = false;

			_panelMessage.SetActive(false);

			_titleView = new List<GameObject>();
			Transform titles = _popup.transform.Find("Panel_Right/Colony_Image_Pack");
			// Collects the title children in hierarchy order, so a child's index matches the
			// TitlesColorType value that SetTitle compares against.
			for(int i = 0; i < titles.childCount; i++)
			{
				_titleView.Add(titles.GetChild(i).gameObject);
			}

			// Clearing first keeps a repeated Init from attaching the toggle handler twice.
			_toggleMessage.onValueChanged.RemoveAllListeners();
			_toggleMessage.onValueChanged.AddListener(OnSendMessageToggleValueChanged);

			_imagesDots[0] = _popup.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
			_imagesDots[1] = _popup.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
			_imagesDots[2] = _popup.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();
			_dotsMoover = new RectsMoover(_imagesDots,_dotsMovesPoint);

			Hide();
		}

		/// <summary>
		/// Rebuilds both panel pools from the holders' current children. Existing wrappers are
		/// cleared first, then every child, including rows cloned earlier, is wrapped again. Runs
		/// in Init and on each Show.
		/// </summary>
		private void CheckChatPanels()
		{
			// dispose old
			for (int i = 0; i < _playerMessages.Count; i++)
			{
				_playerMessages[i].Clear();
			}
			for (int i = 0; i < _opponentsMessages.Count; i++)
			{
				_opponentsMessages[i].Clear();
			}

			_playerMessages.Clear();
			_opponentsMessages.Clear();

			// init new
			for (int i = 0; i < _playerMessageHolder.transform.childCount; i++)
			{
				_playerMessages.Add(new ChatMessagePanel(_playerMessageHolder.transform.GetChild(i).gameObject));
			}

			for (int i = 0; i < _opponentMessageHolder.transform.childCount; i++)
			{
				_opponentsMessages.Add(new ChatMessagePanel(_opponentMessageHolder.transform.GetChild(i).gameObject));
			}
		}

		/// <summary>
		/// Advances the dots along their waypoints only while the popup is active in the hierarchy.
		/// </summary>
		public void  Update()
		{
			if (_popup.activeInHierarchy)
				_dotsMoover.MoveRectsBetweenPoints();
		}

		/// <summary>
		/// Attaches the four event handlers, resets the panel pools, shows the popup, fills it from
		/// the cached invite and asks the server for fresh bird and chat data, which comes back
		/// through UpdateBirds. Each call adds the handlers again, so every Show needs a matching
		/// Hide.
		/// </summary>
		public void Show()
		{
			MM_Client.NetworkManager.Event_NewChatMsg += GotNewChatMessage;
			MM_Client.NetworkManager.Event_RefreshInviteAFight += UpdateBirds;
			MM_Client.PlayerManager.MessagesRemoved += MessagesRemovedEventHandler;
			MM_Client.NetworkManager.Event_AddGlobalMsg += CheckUpdatedData;

			CheckChatPanels();

			_popup.SetActive(true);

			// SetWindowData must run before CheckButtonFightOrRemoveState, because that method
			// reads the _msgCache loaded here.
			SetWindowData();
			UpdateBirdsData();

			CheckButtonFightOrRemoveState();
		}

		/// <summary>
		/// Detaches the event handlers, makes Fight interactable again (the cancel continuation
		/// turns it off), frees every chat panel, closes the sub-panels and reports the invite as
		/// read to the server.
		/// </summary>
		public void Hide()
		{
			MM_Client.NetworkManager.Event_NewChatMsg -= GotNewChatMessage;
			MM_Client.NetworkManager.Event_RefreshInviteAFight -= UpdateBirds;
			MM_Client.PlayerManager.MessagesRemoved -= MessagesRemovedEventHandler;
			MM_Client.NetworkManager.Event_AddGlobalMsg -= CheckUpdatedData;

			_buttonFight.interactable = true;
		
			for (int i = 0; i < _playerMessages.Count; i++)
			{
				_playerMessages[i].Clear();
			}
			for (int i = 0; i < _opponentsMessages.Count; i++)
			{
				_opponentsMessages[i].Clear();
			}

			_popup.SetActive(false);

			_panelMessage.SetActive(false);
			_sendMessagePanel.SetActive(false);

			MM_Client.NetworkManager.Request_GlobalMsgWasRead(_msgId, 0);
		}

		private void OnClickClose()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);

			_panelMessage.SetActive(false);
			_sendMessagePanel.SetActive(false);
		}

		/// <summary>
		/// Plays the sound and click animation, then runs OnClickFightCont after 0.2 seconds. The
		/// other buttons follow the same pattern of enabling the animation first and running a
		/// delayed continuation.
		/// </summary>
		private void OnClickFight()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.FightButton);

			_buttonFight.GetComponent<ButtonClickAnim>().enabled = true;

			MM_Client.TimerManager.AddTimer(OnClickFightCont, null, 0.2f);
		}

		private void OnClickCancel()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);

			_buttonFight.GetComponent<ButtonClickAnim>().enabled = true;

			MM_Client.TimerManager.AddTimer(OnClickCancalCont, null, 0.2f);
		}

		/// <summary>
		/// Asks the server to delete the invite and makes Fight non-interactable until the next
		/// Hide resets it.
		/// </summary>
		private void OnClickCancalCont(object[] param)
		{
			List<string> msgIdWishLogin = new List<string>()
			{
				_msgId
			};

			MM_Client.NetworkManager.Request_DeleteMessages(msgIdWishLogin);

			_buttonFight.interactable = false;
		}

		/// <summary>
		/// Accepts the invite only for the player who did not create it. The checks run in order,
		/// and the first one that fails shows its error and stops. The player needs enough FC for
		/// the wager and enough dollars for the entry fee. The player's bird of the invite's
		/// birdType must be at full health, its power and current power must each be at least its
		/// program's totalEnergyCost, and it must not be reserved for a tournament or an invite.
		/// For example, a bird at 80 of 100 health stops at NEED_REPAIR even if its power is also
		/// short.
		/// </summary>
		private void OnClickFightCont(object[] param)
		{
			if (_msgCache.creatorId != MM_Client.DataManager.GetData.uniqID)
			{
				if (MM_Client.PlayerManager.GetPlayerData.FC < _msgCache.wager)
				{
					MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NOT_ENOUGH_FC);
					return;
				}
				if (MM_Client.PlayerManager.GetPlayerData.Dollars < _msgCache.entryFee)
				{
					MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NO_DOLLORS);
					return;
				}
				if (MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _msgCache.birdType).currentHealth !=
					MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _msgCache.birdType).maxHealth)
				{
					MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NEED_REPAIR);
					return;
				}
				if (MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _msgCache.birdType).power <
					MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _msgCache.birdType).program.totalEnergyCost)
				{
					MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.CREATE_NEW_FIGHT_PROGRAM);
					return;
				}
				if (MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _msgCache.birdType).currentPower <
					MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _msgCache.birdType).program.totalEnergyCost)
				{
					MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LOW_POWER_UNITS);
					return;
				}
				if(MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _msgCache.birdType).isReserved == Enumerators.Reserved.IN_A_TOURNAMENT ||
					MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _msgCache.birdType).isReserved == Enumerators.Reserved.INVITE)
				{
					MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_IS_RESERVED);
					return;
				}
			}
			else
			{
				MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.ONLY_YOUR_OPPONENT_CAN_CLICK_FIGHT);
				return;
			}

			_panelMessage.SetActive(false);
			_sendMessagePanel.SetActive(false);

			// Reached only after every check passes: sends the accept request, opens the messages
			// popup and hides this one.
			MM_Client.NetworkManager.Request_DoInviteAFight(_msgId);
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MESSAGES);

			Hide();
		}

		private void OnClickMessage()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

			_panelMessage.SetActive(false);
			_sendMessagePanel.SetActive(false);
		}

		private void OnClickViewMatchupStats()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

			_buttonViewMatchupStats.GetComponent<ButtonClickAnim>().enabled = true;

			MM_Client.TimerManager.AddTimer(OnClickViewMatchupStatsCont, null, 0.2f);
		}

		/// <summary>
		/// Opens matchup stats with the cached birds as received, not the full-health versions
		/// shown in the panels.
		/// </summary>
		private void OnClickViewMatchupStatsCont(object[] param)
		{
			MM_Client.PlayerManager.ShowMatchupStuts(_birdCacheMy, _birdCacheOpponent,  true);

			_panelMessage.SetActive(false);
			_sendMessagePanel.SetActive(false);
		}

		private void OnClickChangeBird()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

			_buttonChangeBird.GetComponent<ButtonClickAnim>().enabled = true;

			MM_Client.TimerManager.AddTimer(OnClickChangeBirdCont, null, 0.2f);
		}

		private void OnClickChangeBirdCont(object[] param)
		{
			_panelMessage.SetActive(false);
			_sendMessagePanel.SetActive(false);
		}

		/// <summary>
		/// Only the non-creator may counter the wager; the creator gets an error and no timer is
		/// started.
		/// </summary>
		private void OnClickCounterWager()
		{
			if (_msgCache.creatorId != MM_Client.PlayerManager.GetPlayerData.uniqID)
			{
				MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

				_buttonCounterWager.GetComponent<ButtonClickAnim>().enabled = true;

				MM_Client.TimerManager.AddTimer(OnClickCounterWagerCont, null, 0.2f);
			}
			else
			{
				MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.ONLY_YOUR_OPPONENT_CAN_COUNTER_WAGER);
				return;
			}
		}

		/// <summary>
		/// Stops if the bird of the invite's type is reserved for a tournament or an invite;
		/// otherwise closes the chat sub-panels and opens the wager panel.
		/// </summary>
		private void OnClickCounterWagerCont(object[] param)
		{
			if (MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _msgCache.birdType).isReserved == Enumerators.Reserved.IN_A_TOURNAMENT ||
					MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == _msgCache.birdType).isReserved == Enumerators.Reserved.INVITE)
			{
				MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_IS_RESERVED);
				return;
			}
			_panelMessage.SetActive(false);
			_sendMessagePanel.SetActive(false);

			_riskWagerPanel.SetActive(true, true, true);
		}

		/// <summary>
		/// Closes this popup through UIManager and opens the messages popup.
		/// </summary>
		private void OnClickMessageBack()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);

			MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_CHAT_SYSTEM);
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MESSAGES);

			_panelMessage.SetActive(false);
			_sendMessagePanel.SetActive(false);
		}

		/// <summary>
		/// Turning the toggle on swaps the message layout for the send panel, addressed with
		/// _chatId and the opponent id in _opponentNameCache. Turning it off hides the send panel.
		/// </summary>
		private void OnSendMessageToggleValueChanged(bool isOn)
		{
			if (isOn)
			{
				_panelMessage.SetActive(false);
				_sendMessagePanel.SetActive(true);
				_sendMessagePanel.SetDataToPanel(_chatId, _opponentNameCache, string.Empty);
			}
			else
			{
				_sendMessagePanel.SetActive(false);
			}
		}

		/// <summary>
		/// Detaches the same handlers as Hide and stops the pending continuation timers for change
		/// bird, counter wager, fight and matchup stats, so none of them runs after disposal.
		/// </summary>
		public void Dispose()
		{
			MM_Client.NetworkManager.Event_NewChatMsg -= GotNewChatMessage;
			MM_Client.NetworkManager.Event_RefreshInviteAFight -= UpdateBirds;
			MM_Client.PlayerManager.MessagesRemoved -= MessagesRemovedEventHandler;
			MM_Client.NetworkManager.Event_AddGlobalMsg -= CheckUpdatedData;

			MM_Client.TimerManager.StopTimer(OnClickChangeBirdCont);
			MM_Client.TimerManager.StopTimer(OnClickCounterWagerCont);
			MM_Client.TimerManager.StopTimer(OnClickFightCont);
			MM_Client.TimerManager.StopTimer(OnClickViewMatchupStatsCont);
		}

		/// <summary>
		/// Loads the invite for _msgId and orients it to the local player. If the local id equals
		/// creatorId, creatorBird is the player's and opponentBird the opponent's; otherwise the
		/// roles swap. The cast to GlobalInviteMessage expects the message with that id to be an
		/// invite.
		/// </summary>
		private void SetWindowData()
		{
			_msgCache = MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(_msgId) as GlobalInviteMessage;
			if(_msgCache.creatorId == MM_Client.DataManager.GetData.uniqID)
			{
				// The panels get a bird round-tripped through Parser with health set to max and
				// reservation cleared, while the caches below keep the message's own bird objects.
				Bird saveCopyMy = Parser.DeParse<Bird>(Parser.Parse<Bird>(_msgCache.creatorBird));
				saveCopyMy.currentHealth = saveCopyMy.maxHealth;
				saveCopyMy.isReserved = Enumerators.Reserved.NONE;

				Bird saveCopyOpponent = Parser.DeParse<Bird>(Parser.Parse<Bird>(_msgCache.opponentBird));
				saveCopyOpponent.currentHealth = saveCopyOpponent.maxHealth;
				saveCopyOpponent.isReserved = Enumerators.Reserved.NONE;

				_panelBirdPlayer.SetBirdStat(saveCopyMy, -1, false);
				_panelBirdOpponent.SetBirdStat(saveCopyOpponent, -1, false);

				_birdCacheMy = _msgCache.creatorBird;
				_birdCacheOpponent = _msgCache.opponentBird;

				_textNameOpponent.text = _msgCache.opponentBird.ownerName;
				_opponentNameCache = _msgCache.opponentId;
			}
			else
			{
				Bird saveCopyMy = Parser.DeParse<Bird>(Parser.Parse<Bird>(_msgCache.opponentBird));
				saveCopyMy.currentHealth = saveCopyMy.maxHealth;
				saveCopyMy.isReserved = Enumerators.Reserved.NONE;

				Bird saveCopyOpponent = Parser.DeParse<Bird>(Parser.Parse<Bird>(_msgCache.creatorBird));
				saveCopyOpponent.currentHealth = saveCopyOpponent.maxHealth;
				saveCopyOpponent.isReserved = Enumerators.Reserved.NONE;

				_panelBirdPlayer.SetBirdStat(saveCopyMy, -1, false);
				_panelBirdOpponent.SetBirdStat(saveCopyOpponent, -1, false);

				_birdCacheMy = _msgCache.opponentBird;
				_birdCacheOpponent = _msgCache.creatorBird;
				_textNameOpponent.text = _msgCache.creatorBird.ownerName;
				_opponentNameCache = _msgCache.creatorId;
			}
			_textNameYou.text = MM_Client.DataManager.GetData.playerName;
			_textFbScore.text = _msgCache.wager.ToString();
			_textDollarScorePrize.text = Utilites.GetComaFormat(_msgCache.entryFee);
			// Example: a titleType whose integer value is 2 activates title child 2 and hides
			// children 0, 1, 3 and 4.
			SetTitle(_msgCache.titleType);
		}

		/// <summary>
		/// Shows exactly one of the first five title objects, the one at the enum's integer value.
		/// A value outside 0 to 4 hides all five.
		/// </summary>
		private void SetTitle(Enumerators.TitlesColorType titleType)
		{
			for (int i = 0; i < 5; i++)
			{
				if (i == (int)titleType)
				{
					_titleView[i].SetActive(true);
				}
				else
				{
					_titleView[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Places each message of the refreshed chat on the player side when its senderId is the
		/// local id, and on the opponent side otherwise. It reuses the first panel not in use, or
		/// clones the template row under that side's holder. The last UpdateMessageData flag is
		/// true for the player's side. A null chat is ignored.
		/// </summary>
		private void UpdateChatResponce(Chat messages)
		{
			if (messages == null)
				return;

			for (int i = 0; i < messages.chatMessage.Count; i++)
			{
				if (messages.chatMessage[i].senderId == MM_Client.DataManager.GetData.uniqID)
				{
					ChatMessagePanel pannel = _playerMessages.FirstOrDefault(x => x.IsInUse == false);
					if (pannel == null)
					{
						GameObject messageObj = GameObject.Instantiate(_chatMessagePrefab);
						messageObj.transform.SetParent(_playerMessageHolder.transform, false);
						_playerMessages.Add(new ChatMessagePanel(messageObj));
						_playerMessages.LastOrDefault().UpdateMessageData(messages.chatMessage[i].msgId, messages.chatMessage[i].messageTime, messages.chatMessage[i].msg
							, true, true);
						_playerMessages.LastOrDefault().SetActive(true);
					}
					else
					{
						pannel.UpdateMessageData(messages.chatMessage[i].msgId, messages.chatMessage[i].messageTime, messages.chatMessage[i].msg,
							true, true);
						pannel.SetActive(true);
					}
				}
				else
				{
					ChatMessagePanel pannel = _opponentsMessages.FirstOrDefault(x => x.IsInUse == false);
					if (pannel == null)
					{
						GameObject messageObj = GameObject.Instantiate(_chatMessagePrefab);
						messageObj.transform.SetParent(_opponentMessageHolder.transform, false);
						_opponentsMessages.Add(new ChatMessagePanel(messageObj));
						_opponentsMessages.LastOrDefault().UpdateMessageData(messages.chatMessage[i].msgId, messages.chatMessage[i].messageTime, messages.chatMessage[i].msg
							, true, false);
						_opponentsMessages.LastOrDefault().SetActive(true);
					}
					else
					{
						pannel.UpdateMessageData(messages.chatMessage[i].msgId, messages.chatMessage[i].messageTime, messages.chatMessage[i].msg, true, false);
						pannel.SetActive(true);
					}
				}
			}

			// After the chat is filled, the invite is marked VIEWED and the menu popup refreshes
			// its message list.
			GlobalMessage message = MM_Client.PlayerManager.GetPlayerData.globalMassagesPack.GetMessageById(_msgId);
			if(message != null)
			{
				message.status = Enumerators.GlobalMessageStatus.VIEWED;
				((MenuPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MENU)).UpdateMessages();
			}
		}

		/// <summary>
		/// Fills the message layout with the given text and time and shows it.
		/// </summary>
		public void UpdateMessageLayout(string title, string message, DateTime time)
		{
			_panelMessage.UpdatePanelDate(message, time);
			_panelMessage.SetActive(true);
		}

		/// <summary>
		/// Setting isOn to false fires the toggle listener, which hides the send panel.
		/// </summary>
		public void DeactivateSendMessagePanel()
		{
			_toggleMessage.isOn = false;
		}
	
		/// <summary>
		/// Handles the refresh reply. obj[0] is a list whose item 0 is the local player's bird and
		/// item 1 the opponent's, and obj[1] is the chat. Caches the birds, shows full-health
		/// unreserved versions of them, fills the chat and updates the Fight and Cancel buttons.
		/// </summary>
		private void UpdateBirds(object[] obj)
		{
			List<Bird> birds = obj[0] as List<Bird>;
			Bird birdMy = birds[0];
			Bird birdOpponent = birds[1];

			_birdCacheMy = birdMy;
			_birdCacheOpponent = birdOpponent;

			Bird saveCopyMy = Parser.DeParse<Bird>(Parser.Parse<Bird>(birdMy));
			saveCopyMy.currentHealth = saveCopyMy.maxHealth;
			saveCopyMy.isReserved = Enumerators.Reserved.NONE;

			Bird saveCopyOpponent = Parser.DeParse<Bird>(Parser.Parse<Bird>(birdOpponent));
			saveCopyOpponent.currentHealth = saveCopyOpponent.maxHealth;
			saveCopyOpponent.isReserved = Enumerators.Reserved.NONE;

			_panelBirdPlayer.SetBirdStat(saveCopyMy, -1, false);
			_panelBirdOpponent.SetBirdStat(saveCopyOpponent, -1, false);
			Chat chat = obj[1] as Chat;
			UpdateChatResponce(chat);

			CheckButtonFightOrRemoveState();
		}

		/// <summary>
		/// Records the local player as creatorId of the cached invite, so the next
		/// CheckButtonFightOrRemoveState shows Cancel instead of Fight and disables counter wager.
		/// Then it shows the new wager and sends it.
		/// </summary>
		public void ChangeWagerHandler(int wager)
		{
			_msgCache.creatorId = MM_Client.PlayerManager.GetPlayerData.uniqID;

			_wager = wager;
			_textFbScore.text = _wager.ToString();

			SendNewWager();
		}

		private void SendNewWager()
		{
			MM_Client.NetworkManager.Requst_ChangeInviteAFight(_msgId, _wager);
		}

		/// <summary>
		/// Must be called before Show; both ids are read there and by the chat and request methods.
		/// </summary>
		public void SetMsgId(string msgId, string chatId)
		{
			_msgId = msgId;
			_chatId = chatId;
		}

		private void UpdateBirdsData()
		{
			MM_Client.NetworkManager.Requst_RefreshInviteAFight(_msgId);
		}

		/// <summary>
		/// Closes this popup and returns to the messages list once the shown invite is no longer in
		/// the player's message pack.
		/// </summary>
		private void MessagesRemovedEventHandler(object obj)
		{
			if (!MM_Client.PlayerManager.GetPlayerData.globalMassagesPack.CheckExist(_msgId))
			{
				MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_CHAT_SYSTEM);
				MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MESSAGES);
			}
		}

		/// <summary>
		/// Places a single pushed chat message (newData[0]) using the same side choice and panel
		/// pooling as UpdateChatResponce. It then marks the invite VIEWED if it is found by
		/// gmMessageId.
		/// </summary>
		private void GotNewChatMessage(object[] newData)
		{
			ChatMessage newMsg = newData[0] as ChatMessage;
			if (newMsg.senderId == MM_Client.DataManager.GetData.uniqID)
			{
				ChatMessagePanel pannel = _playerMessages.FirstOrDefault(x => x.IsInUse == false);
				if (pannel == null)
				{
					GameObject messageObj = GameObject.Instantiate(_chatMessagePrefab);
					messageObj.transform.SetParent(_playerMessageHolder.transform, false);
					_playerMessages.Add(new ChatMessagePanel(messageObj));
					_playerMessages.LastOrDefault().UpdateMessageData(newMsg.msgId, newMsg.messageTime, newMsg.msg, true, true);
					_playerMessages.LastOrDefault().SetActive(true);
				}
				else
				{
					pannel.UpdateMessageData(newMsg.msgId, newMsg.messageTime, newMsg.msg, true, true);
					pannel.SetActive(true);
				}
			}
			else
			{
				ChatMessagePanel pannel = _opponentsMessages.FirstOrDefault(x => x.IsInUse == false);
				if (pannel == null)
				{
					GameObject messageObj = GameObject.Instantiate(_chatMessagePrefab);
					messageObj.transform.SetParent(_opponentMessageHolder.transform, false);
					_opponentsMessages.Add(new ChatMessagePanel(messageObj));
					_opponentsMessages.LastOrDefault().UpdateMessageData(newMsg.msgId, newMsg.messageTime, newMsg.msg, true, false);
					_opponentsMessages.LastOrDefault().SetActive(true);
				}
				else
				{
					pannel.UpdateMessageData(newMsg.msgId, newMsg.messageTime, newMsg.msg, true, false);
					pannel.SetActive(true);
				}
			}

			GlobalMessage message = MM_Client.PlayerManager.GetPlayerData.globalMassagesPack.packOfGlobalMessages.FirstOrDefault(x => x.gmMessageId == _msgId);
			if (message != null)
			{
				message.status = Enumerators.GlobalMessageStatus.VIEWED;
				((MenuPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MENU)).UpdateMessages();
			}
		}

		/// <summary>
		/// When a global message arrives, re-reads the shown invite, marks it VIEWED, takes its
		/// wager and creatorId as current and updates the buttons. Nothing changes if the invite is
		/// gone.
		/// </summary>
		private void CheckUpdatedData(object obj)
		{
			GlobalMessage message = MM_Client.PlayerManager.GetPlayerData.globalMassagesPack.GetMessageById(_msgId);
			if (message != null)
			{
				message.status = Enumerators.GlobalMessageStatus.VIEWED;
				_msgCache = message as GlobalInviteMessage;
				_wager = (message as GlobalInviteMessage).wager;
				_textFbScore.text = _wager.ToString();
				CheckButtonFightOrRemoveState();
				if (message != null)
					((MenuPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MENU)).UpdateMessages();
			}
		}

		/// <summary>
		/// The non-creator sees Fight and may counter the wager; the creator sees Cancel and cannot
		/// counter. Example: after ChangeWagerHandler sets creatorId to the local id, this hides
		/// Fight and shows Cancel.
		/// </summary>
		private void CheckButtonFightOrRemoveState()
		{
			if (_msgCache.creatorId != MM_Client.DataManager.GetData.uniqID)
			{
				_buttonFight.gameObject.SetActive(true);
				_buttonCancel.gameObject.SetActive(false);

				_buttonCounterWager.interactable = true;
			}
			else
			{
				_buttonFight.gameObject.SetActive(false);
				_buttonCancel.gameObject.SetActive(true);

				_buttonCounterWager.interactable = false;
			}
		}
	}
}
