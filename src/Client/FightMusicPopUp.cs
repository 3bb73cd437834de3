/*
 * Page with a home icon that closes it and opens POPUP_CUSTOMIZE_YOUR_BIRD. Its Change, Play and
 * Select buttons each only play a navigation sound. Init resolves the buttons and texts under
 * Panel_Right and wires the handlers. Update moves three dots along six fixed points while the
 * page is active.
 */
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class FightMusicPopUp : UIElement
    {
        GameObject _canvas;
        GameObject _page;

        Button _buttonHomeIcon;

        Button _buttonChange;
        Button _buttonPlay;
        Button _buttonSelect;

        Text _textNameSound;

        Text _textTitle;
        Text _textTimeFinish;

        RectsMoover _dotsMoover;

        RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Six anchored points that the three dots travel between; this frame spans y from -501 to
        /// 454, taller than the other popups' frames.
        /// </summary>
        Vector2[] _dotsMovesPoint = new Vector2[]{new Vector2(-286, 388), new Vector2(-217, 454), new Vector2(286, 454),
                                                    new Vector2(285, -435), new Vector2(219, -501), new Vector2(-286, -501)};
        public FightMusicPopUp()
        {
        }

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("FightMusicPopUp");

            _buttonHomeIcon = _page.transform.Find("Panel_Right/Button_HomeIcon").GetComponent<Button>();

            _buttonChange = _page.transform.Find("Panel_Right/Button_Change").GetComponent<Button>();
            _buttonPlay = _page.transform.Find("Panel_Right/Button_Play").GetComponent<Button>();
            _buttonSelect = _page.transform.Find("Panel_Right/Button_Select").GetComponent<Button>();

            _textNameSound = _page.transform.Find("Panel_Right/Text_NameSound").GetComponent<Text>();

            _textTitle = _page.transform.Find("Panel_Right/Text_Title").GetComponent<Text>();
            _textTimeFinish = _page.transform.Find("Panel_Right/Panel_MyClip/Text_TimeFinish").GetComponent<Text>();

            // Each button is wired once here; calling Init again would add duplicate listeners.
            _buttonHomeIcon.onClick.AddListener(OnClickHomeIcon);

            _buttonChange.onClick.AddListener(OnClickButtonChange);
            _buttonPlay.onClick.AddListener(OnClickButtonPlay);
            _buttonSelect.onClick.AddListener(OnClickButtonSelect);

            _imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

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
        }

        public void Hide()
        {
            _page.SetActive(false);
        }

        /// <summary>
        /// Hides this page first, then asks the UI manager for POPUP_CUSTOMIZE_YOUR_BIRD, so the
        /// home icon acts as a back step to that popup.
        /// </summary>
        void OnClickHomeIcon()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            Hide();
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CUSTOMIZE_YOUR_BIRD);
        }

        /// <summary>
        /// Plays the navigation sound and does nothing else, as do the Play and Select handlers.
        /// </summary>
        void OnClickButtonChange()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
        }

        void OnClickButtonPlay()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
        }

        void OnClickButtonSelect()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
        }

        /// <summary>
        /// This page registers no timers, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
