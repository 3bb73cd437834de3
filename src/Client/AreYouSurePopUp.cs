/*
 * Asks the player to confirm quitting the application. Init finds the scene objects, routes clicks
 * on the fade image to the same path as No, disables both click animations and starts hidden. Yes
 * plays a sound, animates and quits after 0.2 s. No plays a sound, animates, then after 0.2 s
 * plays the cancel sound and hides. Update moves the three dots only while the pop-up is active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
    public class AreYouSurePopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _popup;

        private bool isActive;

        private Image _imageFade;

        private RectsMoover _dotsMoover;

        private Image _imageYes;
        private Image _imageNo;

        private Button _buttonYes;
        private Button _buttonNo;

        private RectTransform[] _imagesDots = new RectTransform[3];

        private Vector2[] _dotsMovesPoint = new Vector2[]{new Vector2(-316f,154), new Vector2(-272,197), new Vector2(321,197), new Vector2(321,-160), new Vector2(278,-203), new Vector2(-316,-203) };


        public AreYouSurePopUp()
        {
        }

        public void Init()
        {
            _canvas     = GameObject.Find("Canvas");
            _popup      = Utilites.Find("AreYouSurePopUp", false);
            _imageFade  = _popup.transform.Find("AreYouSurePanel/Image_Fade").GetComponent<Image>();
            _buttonYes  = _popup.transform.Find("AreYouSurePanel/Button_Yes").GetComponent<Button>();
            _buttonNo   = _popup.transform.Find("AreYouSurePanel/Button_No").GetComponent<Button>();


            // A click on the fade image behind the panel goes through OnClickButtonNo, so it also
            // plays the No button's sound and animation.
            var eventTrigger1 = _imageFade.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            var pointerClickEventTrigger1 = new UnityEngine.EventSystems.EventTrigger.Entry() {eventID = EventTriggerType.PointerClick};
            pointerClickEventTrigger1.callback.AddListener((eventData) => {
               OnClickButtonNo(); 
           });
           eventTrigger1.triggers.Add(pointerClickEventTrigger1);

            _buttonYes.onClick.AddListener(OnClickButtonYes);
            _buttonNo.onClick.AddListener(OnClickButtonNo);

            // Animations start disabled. Each click handler enables its own before deferring the
            // action.
            _buttonYes.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonNo.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            Hide();
    
        }

        public void Update()
        {
            if(_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            isActive = true;

            _popup.SetActive(true);
        }

        /// <summary>
        /// Unlike AdditionalPurchasesPopUp, this Hide plays no sound, so the call at the end of
        /// Init is silent.
        /// </summary>
        public void Hide()
        {
            _popup.SetActive(false);

        }        


        public void OnClickButtonYes()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

            _buttonYes.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonYesCont, null, 0.2f);
        }

        private void OnClickButtonYesCont(object[] param)
        {
            MM_Client.DebugManager.Log("Quit");
            // Application.Quit has no effect in the Unity Editor, so only the log line shows
            // there.
            Application.Quit();
        }        

        public void OnClickButtonNo()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

            _buttonNo.GetComponent<ButtonClickAnim>().enabled = true;
             MM_Client.TimerManager.AddTimer(OnClickButtonNoCont, null, 0.2f);
        }

        /// <summary>
        /// The cancel sound plays here, after the 0.2 s delay, and follows the navigation sound
        /// played at the moment of the click.
        /// </summary>
        public void OnClickButtonNoCont(object[] param)
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);

            Hide();
        }

        public void Dispose()
        {
        }
    }
}
