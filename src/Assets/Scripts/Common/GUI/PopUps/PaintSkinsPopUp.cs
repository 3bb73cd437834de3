/*
 * Drives a Unity pop-up for changing the current bird's skin and paint colours. Init finds every
 * widget under the page by hierarchy path, builds one SkinPanel per skin in the player data, wires
 * the button and scroll listeners and then hides the page. Show and Hide switch the page on and
 * off and add or remove the bird-change subscription. Tab buttons swap between the skins panel and
 * the primary or secondary paint panels, and colour clicks send changes through
 * PlayerManager.ChangeBirdData.
 */
namespace CockFighter.Client {
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections.Generic;

	public class PaintSkinsPopUp : UIElement {
		
		GameObject _canvas;
		GameObject _page;
		
		GameObject _panelSkins;
		GameObject _panelPrimary;
		GameObject _panelTotalLock;
		GameObject _panelSecondary;

		Button _buttonHomeIcon;
		Button _buttonDone;

		Button _buttonSkins;
		Button _buttonPaint;

		Button _buttonSkinsBig;
		Button _buttonPaintBig;

		SkinPanel[] _panelsSkin;
		Sprite[] _spritesSkins;
		/// <summary>
		/// Prices are matched to skins by index, so the i-th skin in the player data gets the i-th
		/// of these nine values.
		/// </summary>
		int[] _skinsPrices = new int[] { 200, 300, 400, 350, 400, 420, 650, 1000, 10000 };

		Button[] _buttonsPrimaryPaint = new Button[9];
		Button[] _buttonsSecondaryPaint = new Button[9];

		Text _textPrimary;
		Text _textSecondary;
		/// <summary>
		/// Highlight colour for the Primary or Secondary label of the paint panel that is open; the
		/// other label is set to white.
		/// </summary>
		Color32 _colorSelected = new Color32(5, 253, 252, 255);

		CanvasGroup _imageShadowTopSkins;
		CanvasGroup _imageShadowBtmSkins;
		ScrollRect _scrollRectSkins;

		RectTransform[] _imagesDots = new RectTransform[3];
		/// <summary>
		/// Six target positions handed, with the three dot transforms, to RectsMoover, which Update
		/// drives while the page is active.
		/// </summary>
		Vector2[]		_dotsMovesPoint = new Vector2[] { new Vector2(-238f, 388f), new Vector2(-170f, 456f), new Vector2(238f, 456f), new Vector2(238f, -434f), new Vector2(177f, -500f), new Vector2(-238f, -500f) };
		RectsMoover		_dotsMoover;

		public PaintSkinsPopUp() {

		}

		public void Init() {
			_canvas = GameObject.Find("Canvas");

			_page = Utilites.Find("PaintSkinsPopUp");

			// Every lookup below uses a fixed path under the page, so renaming or moving a child
			// in the scene makes Init throw a null reference.
			_panelSkins = _page.transform.Find("Panel_Right/Panel_Skins").gameObject;
			_panelPrimary = _page.transform.Find ("Panel_Right/Panel_PrimaryPaint").gameObject;
			_panelTotalLock = _page.transform.Find ("Panel_Right/Panel_TotalLock").gameObject;
			_panelSecondary = _page.transform.Find ("Panel_Right/Panel_SecondaryPaint").gameObject;

			_buttonHomeIcon = _page.transform.Find("Panel_Right/Button_HomeIcon").GetComponent<Button>();
			_buttonSkins = _page.transform.Find("Panel_Right/Button_Skins").GetComponent<Button>();
			_buttonPaint = _page.transform.Find("Panel_Right/Button_Paint").GetComponent<Button>();
			_buttonDone = _page.transform.Find ("Panel_Right/Button_Done").GetComponent<Button>();

			_buttonSkinsBig = _page.transform.Find("Panel_Right/Button_SkinsBig").GetComponent<Button>();
			_buttonPaintBig = _page.transform.Find("Panel_Right/Button_PaintBig").GetComponent<Button>();

			_imageShadowTopSkins = 	_page.transform.Find("Panel_Right/Panel_Skins/Image_ShadowTop").GetComponent<CanvasGroup>();
			_imageShadowBtmSkins = 	_page.transform.Find("Panel_Right/Panel_Skins/Image_ShadowBtm").GetComponent<CanvasGroup>();
			_scrollRectSkins = 		_page.transform.Find("Panel_Right/Panel_Skins/ScrollRect_Skins").GetComponent<ScrollRect>();

			// Scroll position changes drive the fade of the top and bottom shadow images through
			// OnRectChange.
			_scrollRectSkins.onValueChanged.AddListener(OnRectChange);

			_textPrimary = _page.transform.Find ("Panel_Right/Button_PaintBig/Image_PaintBack/Text_Primary").GetComponent<Text> ();
			_textSecondary = _page.transform.Find ("Panel_Right/Button_PaintBig/Image_PaintBack/Text_Secondary").GetComponent<Text> ();

			Transform panelSkin = _page.transform.Find ("Panel_Right/Panel_Skins/ScrollRect_Skins/GridLayoutGrour_Skins/Panel_Skin_Prefab");
			Transform panelSkins = _page.transform.Find ("Panel_Right/Panel_Skins/ScrollRect_Skins/GridLayoutGrour_Skins");

			// Both arrays are sized by the player's skin count, and the loop below reads one
			// sprite and one price for each skin.
			_panelsSkin = new SkinPanel[MM_Client.PlayerManager.GetPlayerData.skins.Count];
			_spritesSkins = new Sprite[MM_Client.PlayerManager.GetPlayerData.skins.Count];

			for (int i = 0; i < MM_Client.PlayerManager.GetPlayerData.skins.Count; i++) {
				// The sprite comes from the i-th child of ImagesForSkins, so that child order must
				// match the order of the skins list.
				_spritesSkins [i] = _page.transform.Find ("Panel_Right/ImagesForSkins").GetChild(i).GetComponent<Image>().sprite;
				_panelsSkin [i] = new SkinPanel (panelSkin.gameObject, panelSkins, _spritesSkins[i], MM_Client.PlayerManager.GetPlayerData.skins[i].name, MM_Client.PlayerManager.GetPlayerData.skins[i].skinType, _skinsPrices[i], i);
			}

			// The prefab child is passed to every SkinPanel and is hidden only after all of them
			// are constructed.
			panelSkin.gameObject.SetActive (false);

			for (int i = 1; i < _buttonsPrimaryPaint.Length + 1; i++) {
				// Copying i gives each listener its own value; without it every listener would
				// share the loop variable and see 10. param runs 1 to 9 to match the button name
				// suffixes, and the handlers subtract one to index the colour arrays.
				int param = i;
				_buttonsPrimaryPaint[i - 1] = _page.transform.Find ("Panel_Right/Panel_PrimaryPaint/ScrollRect_PrimaryPaint/GridLayoutGrour_Paint/Button_PrimaryPaint" + i).GetComponent<Button>();
				_buttonsPrimaryPaint [i - 1].onClick.AddListener (delegate {
					OnClickPrimaryColor (param);
				});

				_buttonsSecondaryPaint[i - 1] =  _page.transform.Find ("Panel_Right/Panel_SecondaryPaint/ScrollRect_SecondaryPaint/GridLayoutGrour_Paint/Button_SecondaryPaint" + i).GetComponent<Button>();
				_buttonsSecondaryPaint[i - 1].onClick.AddListener (delegate {
					OnClickSecondaryColor (param);
				});
			}

			_buttonHomeIcon.onClick.AddListener (OnClickHomeIcon);
			_buttonSkins.onClick.AddListener (OnClickSkins);
			_buttonPaint.onClick.AddListener (OnClickPaint);
			_buttonDone.onClick.AddListener (OnClickDone);

			// The Done click animation stays off until OnClickDone enables it just before its
			// delayed close.
			_buttonDone.GetComponent<ButtonClickAnim> ().enabled = false;
	
			_buttonSkinsBig.onClick.AddListener (OnClickSkinsBig);
			_buttonPaintBig.onClick.AddListener (OnClickPaintBig);

			_textPrimary.color = Color.white;
			_textSecondary.color = Color.white;


			//MOVERS
			_imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
			_imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
			_imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();

			_dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

			// Init leaves the page inactive until Show is called.
			Hide();
		}

		public void Update() {
			// The dots move only while the page is active in the hierarchy, so a hidden pop-up
			// does no animation work.
			if(_page.activeInHierarchy) {
				_dotsMoover.MoveRectsBetweenPoints();
			}
		}

		public void Show() {
			// Each Show adds one TotalLock subscription and each Hide or Dispose removes one, so
			// Show and Hide need to alternate. The direct call with null sets the lock panel for
			// the current bird before any change event arrives.
			MM_Client.PlayerManager.ChangeCurrentBirdEvent += TotalLock;
			TotalLock (null);

			_page.SetActive(true);
			// Show always opens on the skins tab, with the same button and panel states as
			// OnClickSkins.
			_buttonSkins.gameObject.SetActive (false);
			_buttonPaint.gameObject.SetActive (true);
			_buttonSkinsBig.gameObject.SetActive (true);
			_buttonPaintBig.gameObject.SetActive(false);
			_panelSkins.SetActive (true);
			_panelPrimary.SetActive (false);
			_panelSecondary.SetActive (false);
			CheckLockedSkins ();

			// The top shadow starts hidden; from then on OnRectChange sets it from the scroll
			// position.
			_imageShadowTopSkins.alpha = 0f;
		}

		void TotalLock(System.Object param) {
			// The lock overlay is shown when the current bird's isReserved value, cast to int, is
			// above zero, and hidden otherwise.
			_panelTotalLock.SetActive ((int)MM_Client.PlayerManager.GetCurrentBird.isReserved > 0 ? true : false);
		}

		public void Hide() {
			MM_Client.PlayerManager.ChangeCurrentBirdEvent -= TotalLock;
			_page.SetActive(false);
		}

		void OnRectChange(Vector2 coordinates) {
			// With y as the vertical normalised scroll position, the top shadow is 0 at y = 1, 0.5
			// at y = 0.9 and 1 at y = 0.8. The bottom one is 0 at y = 0.1, 0.5 at y = 0.15 and 1
			// at y = 0.2.
			_imageShadowTopSkins.alpha = 1f - (coordinates.y - 0.8f) * 5f;
			_imageShadowBtmSkins.alpha = (coordinates.y - 0.1f) * 10f;
		}

		void OnClickHomeIcon() {
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation); 
			Hide();
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CUSTOMIZE_YOUR_BIRD);
		}

		void OnClickDone() {
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1); 
			_buttonDone.GetComponent<ButtonClickAnim> ().enabled = true;
			// The 0.2 second timer lets the Done animation and sound play before OnClickDoneCont
			// hides the page and opens the customize pop-up.
			MM_Client.TimerManager.AddTimer (OnClickDoneCont, null, 0.2f, false, false);
		}

		private void OnClickDoneCont(System.Object[] param) {
			Hide ();
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CUSTOMIZE_YOUR_BIRD);
		}

		void OnClickSkins() {
			// Returns to the skins tab and clears both label highlights, since no paint panel is
			// open.
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			_panelSkins.SetActive (true);
			_panelPrimary.SetActive (false);
			_panelSecondary.SetActive (false);
			_buttonSkins.gameObject.SetActive (false);
			_buttonPaint.gameObject.SetActive (true);
			_buttonSkinsBig.gameObject.SetActive (true);
			_buttonPaintBig.gameObject.SetActive(false);

			_textPrimary.color = Color.white;
			_textSecondary.color = Color.white;
		}

		void OnClickSkinsBig () {
			// Only plays the sound, because this button is visible only while the skins tab is
			// already open.
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
		}

		void OnClickPaint() {
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			_panelSkins.SetActive (false);

			// When the bird's secondary colour has zero alpha, one ChangeBirdData call first sets
			// the first primary colour, the first secondary colour and skin type 3.
			if (MM_Client.PlayerManager.GetCurrentBird.secondaryColor.a == 0) {
				List<StatsBirdData> listData = new List<StatsBirdData>();
				listData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_PRIMARY, Main.primaryColors[0]));
				listData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_SECONDARY, Main.secondaryColors[0]));
				listData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_SKINTYPE, 3L));
				MM_Client.PlayerManager.ChangeBirdData(MM_Client.PlayerManager.GetCurrentBird.birdType, listData, false);
			}

			_buttonSkins.gameObject.SetActive (true);
			_buttonPaint.gameObject.SetActive (false);
			_buttonSkinsBig.gameObject.SetActive (false);
			_buttonPaintBig.gameObject.SetActive(true);

			// Opening paint always starts on the primary panel with its label highlighted.
			_panelPrimary.SetActive (true);
			_panelSecondary.SetActive (false);

			_textPrimary.color = _colorSelected;
			_textSecondary.color = Color.white;
		}

		void OnClickPaintBig() {
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1); 
			_panelSkins.SetActive (false);

			// Toggles between the primary and secondary panels based on whether the primary one is
			// active now, and moves the highlight to the label of the panel now shown.
			if (_panelPrimary.activeInHierarchy == true) {
				_panelPrimary.SetActive (false);
				_panelSecondary.SetActive (true);

				_textPrimary.color = Color.white;
				_textSecondary.color = _colorSelected;
			} else {
				_panelPrimary.SetActive (true);
				_panelSecondary.SetActive (false);

				_textPrimary.color = _colorSelected;
				_textSecondary.color = Color.white;
			}
		}

		void OnClickPrimaryColor(int colorNum) {
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1); 
			// A change is sent only when the chosen colour differs from the bird's current main
			// colour, so clicking the active swatch only plays the sound. Each change also sets
			// skin type 3 along with the colour.
			if (!MM_Client.PlayerManager.GetCurrentBird.mainColor.Equals(Main.primaryColors[colorNum - 1])) {
				List<StatsBirdData> listData = new List<StatsBirdData>();
				listData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_PRIMARY, Main.primaryColors[colorNum - 1]));
				listData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_SKINTYPE, 3L));
				MM_Client.PlayerManager.ChangeBirdData(MM_Client.PlayerManager.GetCurrentBird.birdType, listData, false);
			}
		}

		void OnClickSecondaryColor(int colorNum) {
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1); 
			// Same rule as OnClickPrimaryColor, comparing against and writing the secondary
			// colour.
			if (!MM_Client.PlayerManager.GetCurrentBird.secondaryColor.Equals(Main.secondaryColors[colorNum - 1])) {
				List<StatsBirdData> listData = new List<StatsBirdData>();
				listData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_SECONDARY, Main.secondaryColors[colorNum - 1]));
				listData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_SKINTYPE, 3L));
				MM_Client.PlayerManager.ChangeBirdData(MM_Client.PlayerManager.GetCurrentBird.birdType, listData, false);
			}
		}

		public void Dispose () {
			MM_Client.PlayerManager.ChangeCurrentBirdEvent -= TotalLock;
			// Removing the subscription and the pending Done timer stops callbacks into this
			// pop-up after disposal.
			MM_Client.TimerManager.StopTimer (OnClickDoneCont);
		}

		public void CheckLockedSkins() {
			// The skin panel at index 2 is unblocked only once the colony at index 4 has its boss
			// defeated; otherwise its state is left as SkinPanel set it.
			if (MM_Client.PlayerManager.GetPlayerData.Colonies[4].isBossDefeated == true) {
				_panelsSkin [2].UnblockSkin ();
			}
		}
	}
}
