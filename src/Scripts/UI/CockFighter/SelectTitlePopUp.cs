/*
 * Drives a pop-up for choosing a sponsorship title group that both the owner and the opponent
 * hold. Init caches scene objects, builds one TitlePanel per child of the icon row, starts an
 * empty opponent dictionary and hides the pop-up, so it must run first. SetOpponentData stores
 * both players' title tables. ActivatePanels then turns on each panel whose group shares at least
 * one filled slot and passes it the count and slot indexes, after which FixScroll lays out the row
 * again. The select button hands the click to the visible panel at the scroll's current index.
 */
using System.Collections.Generic;
using System.Linq;
using CockFighter.Enumerators;
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace CockFighter.Client
{
	public class SelectTitlePopUp : UIElement
	{
		private GameObject _canvas;
		private GameObject _popup;
		private Image _imageFade;
		private Button _buttonClose;
		private Button _buttonRight;
		private Button _buttoLeft;
		private Button _buttonSelectTitle;
		private Text _textScoreSelect;
		private List<TitlePanel> _titlePanels = new List<TitlePanel>();
		private RectTransform[] _imagesDots = new RectTransform[3];
		private RectsMoover _dotsMoover;

		/// <summary>
		/// Both tables map a panel index to a list of title slots, where -1 marks an empty slot.
		/// Keys are read as 0, 1, 2 and so on, up to the dictionary's count.
		/// </summary>
		private Dictionary<int, List<int>> opponentsSponsorTitles;
		/// <summary>
		/// Stays null until SetOpponentData runs.
		/// </summary>
		private Dictionary<int, List<int>> ownerSponsorTitles;

		private Vector2[] _dotsMovesPoint =
		{
			new Vector2(-525f, 244f),
			new Vector2(-480f, 288.5f),
			new Vector2(436f, 288.5f),
			new Vector2(436f, -247f),
			new Vector2(390f, -291.5f),
			new Vector2(-525f, -291.5f),
		};

		private ScrollSnap scroll;

		private List<float> xPosList = new List<float>() {470f, 1440f, 2400f, 3333f, 4300f, 5250f, 6231f, 7192f};

		public SelectTitlePopUp()
		{
		}

		public void Init()
		{
			_canvas = GameObject.Find("Canvas");
			_popup = Utilites.Find("SelectTitlePopUp", false);
			_imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
			var evTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
			var itemSelectEntry = new EventTrigger.Entry() {eventID = EventTriggerType.PointerClick};
			// Clicking the dimmed backdrop closes the pop-up without the close sound that
			// OnClickClose plays.
			itemSelectEntry.callback.AddListener((eventData) => { Hide(); });
			evTrigger.triggers.Add(itemSelectEntry);

			_textScoreSelect = _popup.transform.Find("Text_ScoreSelect").GetComponent<Text>();
			_buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();
			_buttonRight = _popup.transform.Find("Button_Right").GetComponent<Button>();
			_buttoLeft = _popup.transform.Find("Button_Left").GetComponent<Button>();
			_buttonSelectTitle = _popup.transform.Find("Button_Select").GetComponent<Button>();
			// Only ActivatePanels turns this on, and only when some panel has a shared title.
			_buttonSelectTitle.interactable = false;

			scroll = _popup.transform.Find("ScrollRect_ColonyWestworeIcons").GetComponent<ScrollSnap>();
			var titleIconContainer_Grid = _popup.transform.Find(
				"ScrollRect_ColonyWestworeIcons/HorizontalLayoutGrout_GreenColonyWestworeIcons"
			);
			for (int i = 0; i < titleIconContainer_Grid.childCount; i++)
			{
				_titlePanels.Add(new TitlePanel(titleIconContainer_Grid.GetChild(i).gameObject, i));
			}

			_buttonClose.onClick.AddListener(OnClickClose);
			_buttonRight.onClick.AddListener(OnClickRight);
			_buttoLeft.onClick.AddListener(OnClickLeft);
			_buttonSelectTitle.onClick.AddListener(OnClickSelectButtonHandler);

			// dots
			_imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
			_imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
			_imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
			_dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

			//opponents data
			opponentsSponsorTitles = new Dictionary<int, List<int>>();

			Hide();
		}

		public void Update()
		{
			// Dots only advance while the pop-up is visible.
			if (_popup.activeInHierarchy)
			{
				_dotsMoover.MoveRectsBetweenPoints();
			}
		}

		public void Show()
		{
			_popup.SetActive(true);
			ActivatePanels();
		}

		public void Hide()
		{
			_popup.SetActive(false);
		}

		public void SetOpponentData(Dictionary<int, List<int>> ownerTitles,
			Dictionary<int, List<int>> opponentTitles)
		{
			opponentsSponsorTitles.Clear();
			// The field now refers to the caller's dictionary itself, and the owner table is taken
			// the same way.
			opponentsSponsorTitles = opponentTitles;
			ownerSponsorTitles = ownerTitles;
			ActivatePanels();
		}

		/// <summary>
		/// Resets all panels and the select button, then checks slots 0 to 9 of each panel in both
		/// tables. A slot counts only when neither side holds -1 there. Example: for panel 1,
		/// opponent list [3, -1, 7, …] and owner list [5, 2, -1, …] share only slot 0, so panel 1
		/// shows with a count of 1 and indexes [0]. Every list reached here needs at least 10
		/// entries.
		/// </summary>
		private void ActivatePanels()
		{
			SetOffPanels();
			_buttonSelectTitle.interactable = false;


			for (var panelIndex = 0; panelIndex < _titlePanels.Count; panelIndex++)
			{
				int titleCounter = 0;
				var indexes = new List<int>();
				// Before SetOpponentData the opponent dictionary is empty, so this test fails
				// first and the null owner table is never read.
				if (panelIndex < opponentsSponsorTitles.Count
					&& panelIndex < ownerSponsorTitles.Count)
				{
					for (int titleIndex = 0; titleIndex < 10; titleIndex++)
					{
						if (opponentsSponsorTitles[panelIndex][titleIndex] != -1
							&& ownerSponsorTitles[panelIndex][titleIndex] != -1)
						{
							titleCounter++;
							indexes.Add(titleIndex);
						}
					}

					if (titleCounter != 0)
					{
						_titlePanels[panelIndex].SetActive(true);
						_titlePanels[panelIndex].UpdateData(titleCounter);
						_titlePanels[panelIndex].SetTitlesIndexes(indexes);
						_buttonSelectTitle.interactable = true;
					}
				}
			}

			FixScroll();
		}

		public void SetOffPanels()
		{
			for (var i = 0; i < _titlePanels.Count; i++)
			{
				_titlePanels[i].SetActive(false);
			}
		}

		/// <summary>
		/// The same layout pass as in the bird pop-up, with this row's offsets. Every visible panel
		/// gets (0, -4.8) for the button and (0, -115.3) for the text. The last visible panel,
		/// unless it is panel 0, then moves 90 units left; with panels 0 and 3 visible, panel 3
		/// ends at (-90, -4.8).
		/// </summary>
		private void FixScroll()
		{
			_popup.transform.Find("ScrollRect_ColonyWestworeIcons").GetComponent<ScrollSnap>().Refresh();

			var index = 0;
			for (int i = 0; i < _titlePanels.Count; i++)
			{
				if (_titlePanels[i].IsActive())
				{
					_titlePanels[i].GetTextObj().GetComponent<RectTransform>().anchoredPosition =
						new Vector2(0, -115.3f);
					_titlePanels[i].GeBtnObj().GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -4.8f);
					index = i;
				}
			}

			if (index == 0)
			{
				_titlePanels[index].GetTextObj().GetComponent<RectTransform>().anchoredPosition =
					new Vector2(0, -115.3f);
				_titlePanels[index].GeBtnObj().GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -4.8f);
				return;
			}

			_titlePanels[index].GeBtnObj().GetComponent<RectTransform>().anchoredPosition = new Vector2(-90, -4.8f);
			_titlePanels[index].GetTextObj().GetComponent<RectTransform>().anchoredPosition =
				new Vector2(-90, -115.3f);
		}

		private void OnClickClose()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
			Hide();
		}

		private void OnClickRight()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			scroll.SnapToNext();
		}

		private void OnClickLeft()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			scroll.SnapToPrev();
		}
		private void OnClickSelectButtonHandler()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			// Visible panels in child order. Whether the list is set to null or left empty, the
			// check below ends the click when nothing is visible.
			var titlePanels = _titlePanels.Where(x => x.IsActive() == true).ToList();
			if (titlePanels.Count == 0)
				titlePanels = null;

			if (titlePanels == null || titlePanels.Count==0)
				return;
			
			if (titlePanels.Count < scroll.CurrentIndex)
			{
				MM_Client.DebugManager.Log("CURRENT INDEX IS INCORRECT! ! !");
				return;
			}
			
				// The scroll's current index is used as a position among the visible panels only.
				titlePanels[scroll.CurrentIndex].OnClickSponsorshipTitleIcon();
		}
		public void Dispose()
		{
		}
	}
}
