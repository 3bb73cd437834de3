/*
 * Runs a popup page found in the scene. Init looks up its buttons, icon, text and three dot
 * images, wires the click handlers, builds a mover that carries the dots across six points, and
 * leaves the page hidden. Update steps the dots only while the page is active in the hierarchy.
 * The home button plays a sound, hides this page and opens the bird customize popup. Init must run
 * before Update, Show or Hide, since all three use the page it finds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
	public class VictoryTauntPopUp: UIElement
	{		
		GameObject _canvas;
		
		GameObject _page;
		
		Button _buttonChange;
		
		Button _buttonHome;
		
		Image _imagePlayerIcon;
		
		Text _textPlayerInfo;

		RectsMoover _dotsMoover;

		RectTransform[] _imagesDots = new RectTransform[3];

		/// <summary>
		/// Path points for the dots, handed to RectsMoover in Init together with the three dot
		/// transforms.
		/// </summary>
		Vector2[] _dotsMovesPoint = new Vector2[]{
			new Vector2 (-238f, 387f),
			new Vector2 (-172f, 454f),
			new Vector2 (237f, 454f),
			new Vector2 (237f, -435f),
			new Vector2 (172f, -500f),
			new Vector2 (-241f, -500f),
		};

		public VictoryTauntPopUp ()
		{
		}
		
		public void Init ()
		{			
			_canvas = GameObject.Find ("Canvas");
			
			_page = Utilites.Find ("VictoryTauntPopUp" , false);
			
			_buttonChange = _page.transform.Find("Panel_Right/Button_Change").GetComponent<Button>();
			
			_buttonHome = _page.transform.Find("Panel_Right/Button_Home").GetComponent<Button>();
			
			_imagePlayerIcon = _page.transform.Find("Panel_Right/Image_PlayerIcon").GetComponent<Image>();
			
			_textPlayerInfo = _page.transform.Find("Panel_Right/Text_PlayerInfo").GetComponent<Text>();
						
			_buttonChange.onClick.AddListener(OnClickChange);	
			_buttonHome.onClick.AddListener(OnClickHome);	

			_imagesDots[0] = _page.transform.Find ("Panel_Right/Image_BluePoint").GetComponent<RectTransform> ();
			_imagesDots[1] = _page.transform.Find ("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform> ();
			_imagesDots[2] = _page.transform.Find ("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform> ();

			_dotsMoover = new RectsMoover (_imagesDots, _dotsMovesPoint);

			// Starting hidden means the page appears only after Show is called.
			Hide ();
		}
		
		public void Update ()
		{	
			// The mover is stepped only while the page and its parents are active.
			if (_page.activeInHierarchy) {
				_dotsMoover.MoveRectsBetweenPoints ();
			}
		}
		
		public void Show ()
		{
			_page.SetActive (true);

		}
		
		public void Hide ()
		{
			_page.SetActive (false);
		}

		void OnClickChange(){
			MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.NavigationButtonV1);
		}


		void OnClickHome(){
			MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.Cancel_CloseoutNavigation);

			// This page is hidden first, so it is closed when the customize popup opens.
			Hide();
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CUSTOMIZE_YOUR_BIRD);
		}
		
		
		public void Dispose ()
		{			
			
			
		}
		
		
	}
}
