/*
 * Drives a pop-up that lets the player pick one of their own birds whose type appears in the
 * opponent's list. Init looks up the scene objects once, builds one SelectBirdPanel per child of
 * the icon row and hides the pop-up; it must run before any other member, because every field it
 * fills is read later. Show and SetOpponentData both rebuild which panels are visible, and
 * FixScroll then lays out the scroll row again. The select button passes the click to the visible
 * panel at the scroll's current index.
 */
using System.Collections.Generic;
using System.Linq;
using CockFighter.Enumerators;
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CockFighter.Client;


namespace CockFighter.Client
{
	public class SelectBirdPopUp : UIElement
	{
		private GameObject _canvas;
		private GameObject _popup;
		private Image _imageFade;
		private Button _buttonClose;
		private Button _buttonRight;
		private Button _buttoLeft;
		private Button _buttonSelectBird;
		private Text _textNameBird;
		/// <summary>
		/// One panel per child of the icon row, in child order. The list position doubles as the
		/// BirdType value the panel stands for, because ActivatePanels casts the type to int to
		/// index this list.
		/// </summary>
		private List<SelectBirdPanel> SelectBirdPanels = new List<SelectBirdPanel>();
		private RectTransform[] _imagesDots = new RectTransform[3];
		private RectsMoover _dotsMoover;

		/// <summary>
		/// Six points the three dots travel between, handed whole to RectsMoover.
		/// </summary>
		private Vector2[] _dotsMovesPoint =
		{
			new Vector2(-525f, 244f),
			new Vector2(-480f, 288.5f),
			new Vector2(436f, 288.5f),
			new Vector2(436f, -247f),
			new Vector2(390f, -291.5f),
			new Vector2(-525f, -291.5f),
		};

		private List<float> xPosList = new List<float>() {470f, 1440f, 2400f, 3333f, 4300f, 5250f, 6231f, 7192f};
		
		private List<BirdType> opponentBirds;

		private ScrollSnap scroll;

		public SelectBirdPopUp()
		{
		}

		public void Init()
		{
			_canvas = GameObject.Find("Canvas");
			_popup = Utilites.Find("SelectBirdPopUp", false);
			_imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
			// Clicking the dimmed backdrop closes the pop-up without the close sound that
			// OnClickClose plays.
			var evTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
			var itemSelectEntry = new EventTrigger.Entry() {eventID = EventTriggerType.PointerClick};
			itemSelectEntry.callback.AddListener((eventData) => { Hide(); });
			evTrigger.triggers.Add(itemSelectEntry);


			_textNameBird = _popup.transform.Find("Text_NameBird").GetComponent<Text>();
			_buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();
			_buttonRight = _popup.transform.Find("Button_Right").GetComponent<Button>();
			_buttoLeft = _popup.transform.Find("Button_Left").GetComponent<Button>();
			_buttonSelectBird = _popup.transform.Find("Button_Select").GetComponent<Button>();
			// Stays disabled until ActivatePanels finds at least one matching bird.
			_buttonSelectBird.interactable = false;

			scroll = _popup.transform.Find("ScrollRect_BirdIcons").GetComponent<ScrollSnap>();
			var birdIconContainer_Grid = _popup.transform.Find(
				"ScrollRect_BirdIcons/HorizontalLayoutGrout_BirdIcons"
			);
			for (int i = 0; i < birdIconContainer_Grid.childCount; i++)
			{
				SelectBirdPanels.Add(new SelectBirdPanel(birdIconContainer_Grid.GetChild(i).gameObject, i));
			}


			_buttonClose.onClick.AddListener(OnClickClose);
			_buttonRight.onClick.AddListener(OnClickRight);
			_buttoLeft.onClick.AddListener(OnClickLeft);
			_buttonSelectBird.onClick.AddListener(OnClickSelectButtonHandler);

			// dots
			_imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
			_imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
			_imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
			_dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

			opponentBirds=new List<BirdType>();

			Hide();
		}

		public void Update()
		{
			// Dots only advance while the pop-up is visible, so they hold their place while it is
			// hidden.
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

		public void SetOpponentData(List<BirdType> opponentBirdType)
		{
			opponentBirds.Clear();
			
			// The field now refers to the caller's list itself, so later changes the caller makes
			// to it show up on the next ActivatePanels.
			opponentBirds = opponentBirdType;
			
			ActivatePanels();
		}

		public void SetOffPanels()
		{
			for (var i = 0; i < SelectBirdPanels.Count; i++)
			{
				SelectBirdPanels[i].SetActive(false);
			}
		}
		/// <summary>
		/// Hides every panel, then shows one panel per player bird whose type is in opponentBirds,
		/// at the index equal to that type's int value. Example: the player owns types 1 and 4 and
		/// the opponent list holds 4 and 6, so only panel 4 is shown, birdCounter is 1 and the
		/// select button turns on. Each player bird type's int value must be below the panel count.
		/// </summary>
		private void ActivatePanels()
		{
			SetOffPanels();
			
			var birdCounter = 0;
			for (int i = 0; i < MM_Client.PlayerManager.GetPlayerData.playerBirds.Count; i++)
			{
				if (opponentBirds.Contains(MM_Client.PlayerManager.GetPlayerData.playerBirds[i].birdType))
				{
					birdCounter++;
					SelectBirdPanels[(int) MM_Client.PlayerManager.GetPlayerData.playerBirds[i].birdType].SetActive(true);
				}
			}

			if (birdCounter != 0)
			{
				_buttonSelectBird.interactable = true;
			}
			else
			{
				_buttonSelectBird.interactable = false;
			}

			FixScroll();
		}

		/// <summary>
		/// Refreshes the snap scroll, resets the text and button offsets of every visible panel,
		/// then shifts the last visible panel 80 units left. Example: with panels 2 and 5 visible,
		/// index ends at 5, so panel 5 sits at (-80, 8) and (-80, -121). When no panel or only
		/// panel 0 is visible, index stays 0 and panel 0 keeps the centred offsets.
		/// </summary>
		private void FixScroll()
		{
			_popup.transform.Find("ScrollRect_BirdIcons").GetComponent<ScrollSnap>().Refresh();

			var index = 0;
			for (int i = 0; i < SelectBirdPanels.Count; i++)
			{
				if (SelectBirdPanels[i].IsActive())
				{
					SelectBirdPanels[i].GetTextObj().GetComponent<RectTransform>().anchoredPosition =
						new Vector2(0, -121);
					SelectBirdPanels[i].GeBtnObj().GetComponent<RectTransform>().anchoredPosition = new Vector2(-1, 8);
					index = i;
				}
			}

			if (index == 0)
			{
				SelectBirdPanels[index].GetTextObj().GetComponent<RectTransform>().anchoredPosition =
					new Vector2(0, -121);
				SelectBirdPanels[index].GeBtnObj().GetComponent<RectTransform>().anchoredPosition = new Vector2(-1, 8);
				return;
			}

			SelectBirdPanels[index].GeBtnObj().GetComponent<RectTransform>().anchoredPosition = new Vector2(-80, 8);
			SelectBirdPanels[index].GetTextObj().GetComponent<RectTransform>().anchoredPosition = new Vector2(-80, -121);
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

		public void Dispose()
		{
		}

		private void OnClickSelectButtonHandler()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			// Visible panels in child order. The scroll's current index is read as a position in
			// this filtered list, not in SelectBirdPanels.
			var selectBirdPanels = SelectBirdPanels.Where(x => x.IsActive() == true).ToList();
			if (selectBirdPanels == null || selectBirdPanels.Count==0)
				return;
			
			if (selectBirdPanels.Count < scroll.CurrentIndex)
			{
				MM_Client.DebugManager.Log("CURRENT INDEX IS INCORRECT! ! !");
				return;
			}
			
			selectBirdPanels[scroll.CurrentIndex].OnClickBird();
		}
	}
}
