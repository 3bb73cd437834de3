/*
 * Drives the bird customization page. Init finds the page and its buttons by hierarchy path, wires
 * each button to a click handler, gives three dot images to a RectsMoover, and leaves the page
 * hidden until Show. Update moves the dots only while the page is active in the hierarchy. Each
 * menu button works in two steps: the click plays a sound and enables the button's
 * ButtonClickAnim, then a 0.2 timer runs a continuation that opens the matching popup. Dispose
 * hands those continuations to StopTimer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace CockFighter.Client
{
    public class CustomizeYourBirdPopUp : UIElement
    {
        #region Private and protected variables

        private GameObject _canvas;
        private GameObject _page;
        private Button _buttonHomeIcon;
        private Button _buttonPaintSkins;
        private Button _buttonVictoryTaunt;
        private Button _buttonFightMusic;
        private Button _buttonRenameBird;
        private RectsMoover _dotsMoover;
        /// <summary>
        /// Init fills exactly indices 0 to 2, so adding a dot means growing this array and adding a
        /// lookup.
        /// </summary>
        private RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Six positions passed to RectsMoover together with the three dots.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[]
        {
            new Vector2(-285.0f, 388.0f),
            new Vector2(-218.0f, 456.0f),
            new Vector2( 293.0f, 456.0f),
            new Vector2( 293.0f,-434.0f),
            new Vector2( 226.0f,-500.0f),
            new Vector2(-285.0f,-500.0f)
        };

        #endregion

        #region Methods realization

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            // Every lookup below is relative to _page, so a path that no longer matches makes Find
            // return null and the GetComponent call throw.
            _page = Utilites.Find("CustomizeYourBirdPopUp");

            _buttonHomeIcon = _page.transform.Find("Panel_Right/Button_HomeIcon").GetComponent<Button>();
            _buttonPaintSkins = _page.transform.Find("Panel_Right/VerticalLayoutGroup_Buttons/Panel_Button1/Button_PaintSkins").GetComponent<Button>();
            _buttonVictoryTaunt = _page.transform.Find("Panel_Right/VerticalLayoutGroup_Buttons/Panel_Button2/Button_VictoryTaunt").GetComponent<Button>();
            _buttonFightMusic = _page.transform.Find("Panel_Right/VerticalLayoutGroup_Buttons/Panel_Button3/Button_FightMusic").GetComponent<Button>();
            _buttonRenameBird = _page.transform.Find("Panel_Right/VerticalLayoutGroup_Buttons/Panel_Button4/Button_RenameBird").GetComponent<Button>();

            _buttonHomeIcon.onClick.AddListener(OnClickHomeIcon);
            _buttonPaintSkins.onClick.AddListener(OnClickPaintSkins);
            _buttonVictoryTaunt.onClick.AddListener(OnClickVictoryTaunt);
            _buttonFightMusic.onClick.AddListener(OnClickFightMusic);
            _buttonRenameBird.onClick.AddListener(OnClickRenameBird);

            // ButtonClickAnim stays off until the button is clicked, so the animation plays during
            // the 0.2 delay before the continuation.
            _buttonPaintSkins.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonVictoryTaunt.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonFightMusic.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonRenameBird.GetComponent<ButtonClickAnim>().enabled = false;

            // Victory taunt starts non-interactable, so its handler cannot run from a click until
            // interactable is set back to true.
            _buttonVictoryTaunt.interactable = false;
            _buttonRenameBird.interactable = true;

            _imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Hiding last leaves the page inactive after Init, so Update does not move the dots
            // before Show.
            Hide();
        }

        public void Update()
        {
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            _page.SetActive(true);
            // Showing the page starts the workshop music; Hide does not stop it.
            MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.Workshop_screens, true);
        }

        public void Hide()
        {
            _page.SetActive(false);
        }

        #region Click events

        /// <summary>
        /// Unlike the other buttons, home switches to the workshop menu state at once, with no
        /// animation and no timer.
        /// </summary>
        private void OnClickHomeIcon()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_WORKSHOP);
        }

        private void OnClickPaintSkins()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonPaintSkins.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickPaintSkinsCont, null, 0.2f);
        }

        /// <summary>
        /// The page is hidden before the paint skins popup is shown; the victory taunt and fight
        /// music continuations use the same order.
        /// </summary>
        private void OnClickPaintSkinsCont(object[] param)
        {
            Hide();
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_PAINT_SKINS);
        }

        private void OnClickVictoryTaunt()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonVictoryTaunt.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickVictoryTauntCont, null, 0.2f);
        }

        private void OnClickVictoryTauntCont(object[] param)
        {
            Hide();
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_VICTORY_TAUNT);
        }

        private void OnClickFightMusic()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonFightMusic.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickFightMusicCont, null, 0.2f);
        }

        private void OnClickFightMusicCont(object[] param)
        {
            Hide();
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_FIGHT_MUSIC);
        }

        private void OnClickRenameBird()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonRenameBird.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickRenameBirdCont, null, 0.2f);
        }

        /// <summary>
        /// This continuation does not call Hide, so the name change popup opens while this page
        /// stays active and its dots keep moving.
        /// </summary>
        private void OnClickRenameBirdCont(object[] param)
        {
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CHANGE_BIRD_NAME);
        }

        #endregion

        /// <summary>
        /// Covers all four delayed continuations; home needs none because it uses no timer.
        /// </summary>
        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(OnClickFightMusicCont);
            MM_Client.TimerManager.StopTimer(OnClickVictoryTauntCont);
            MM_Client.TimerManager.StopTimer(OnClickPaintSkinsCont);
            MM_Client.TimerManager.StopTimer(OnClickRenameBirdCont);
        }

        #endregion
    }
}
