/*
 * Shows the player's current bird model on a page and lets the user turn it by dragging. Init
 * looks up the page objects, wires the Okay button, subscribes to the player manager's bird-change
 * event and hides the page. Dispose removes that subscription. Update must run every frame so that
 * Swipe can turn the model: toward a rest angle when there is no input, toward a drag-derived
 * angle while dragging inside the swipe area, and in a slow spin after an idle period.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CockFighter.Client;
using static CockFighter.Client.MM_Client;

namespace CockFighter.Client
{
    public class BirdPage : UIElement
    {

        private GameObject _canvas;
        private GameObject _page;
        private RectTransform _birdsRect;

        private Button _buttonOkay;
        private RawImage _imageBird;

        public BirdPage()
        {
          
        }

        public void Init()
        {
           
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("BirdPage");
        

            // Swipe tests the pointer against this rect, so Init must run before Update or Swipe
            // dereferences null.
            _birdsRect = _page.transform.Find("Image_Swipe").GetComponent<RectTransform>();
          
            _buttonOkay = _page.transform.Find("Panel_Bird/Button_Okay").GetComponent<Button>();
            _imageBird = _page.transform.Find("Panel_Bird/Panel_BirdModel/Image_Bird").GetComponent<RawImage>();

            _buttonOkay.onClick.AddListener(OnClickButtonOkay);
          
            MM_Client.PlayerManager.ChangingBirdEvent += OnReset;
            
            // The page starts hidden until Show is called.
            Hide();
        }

        public void Update()
        {
            Swipe();
        }

        public void Show()
        {
            // Each time the page is shown, the background sprite is moved to a fixed local
            // position.
            Transform birdModel = GameObject.Find("Main/3DModels/BackGround_Sprite").transform;
            birdModel.localPosition = new Vector3(-16.2f, 7.8f, -38);

            _page.SetActive(true);
        }

        public void Hide()
        {
            _page.SetActive(false);
        }

        /// <summary>
        /// Clears the idle timer and the spin angle and raises the idle threshold to 5 seconds.
        /// After the first reset, auto-spin therefore waits 5 s instead of the initial 1 s. Runs on
        /// every bird change and on every new press.
        /// </summary>
        private void OnReset(System.Object param)
        {
            waitTimeSwipe = 0;
            timerSwap = 5f;
            rotateAngle = 0;
        }
        Vector2 _firstPressPos;
        Vector2 _secondPressPos;
        Vector2 _currentSwipe;
        float waitTimeSwipe = 0;
        float rotateAngle = 0;
        /// <summary>
        /// The idle threshold is 1 second only until the first reset.
        /// </summary>
        float timerSwap = 1f;
        public void Swipe()
        {
            waitTimeSwipe += Time.deltaTime;
            if (!Input.GetMouseButton(0))
            {
                // When neither the mouse button is held nor the first touch is moving, the model
                // eases back toward -5 degrees yaw at up to 200 degrees per second.
                if (Input.touches.Length <= 0 || (Input.touches.Length > 0 && Input.GetTouch(0).phase != TouchPhase.Moved))
                {
                    MM_Client.PlayerManager.GetCurrentBirdModel().transform.rotation = Quaternion.RotateTowards(MM_Client.PlayerManager.GetCurrentBirdModel().transform.rotation, Quaternion.Euler(new Vector3(0, -5f, 0)), Time.deltaTime * 200.0f);
                }
            }

            //Check if the touch happened in the area defined by _birdsRect
            if (RectTransformUtility.RectangleContainsScreenPoint(_birdsRect, Input.mousePosition, Camera.main))
            {
                //Check if the left Mouse button is clicked
                if (Input.GetMouseButtonDown(0) || (Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
                {                
                    // A new press stops any auto-spin and restarts its angle from zero.
                    OnReset(null);
                    
                    //Get the first click position
                    _firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                }
                
                //Check if the left Mouse button is held
                if (Input.GetMouseButton(0) || (Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Moved))
                {
                    // Holding keeps the idle timer at zero, so auto-spin cannot start mid-drag.
                    waitTimeSwipe = 0;
                    //Get the second click position
                    _secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                    //Create vector from the two points
                    _currentSwipe = new Vector2(_secondPressPos.x - _firstPressPos.x, _secondPressPos.y - _firstPressPos.y);
                    
                    // A dead zone of 50 pixels applies on either axis. For example, a drag of 140
                    // px to the left gives a target yaw of 140 / 2.8 = 50 degrees, reached at up
                    // to 500 degrees per second.
                    if (Mathf.Abs(_currentSwipe.x) > 50 || Mathf.Abs(_currentSwipe.y) > 50)
                    {
                        _currentSwipe.Normalize();

                        MM_Client.PlayerManager.GetCurrentBirdModel().transform.rotation = Quaternion.RotateTowards(MM_Client.PlayerManager.GetCurrentBirdModel().transform.rotation, Quaternion.Euler(new Vector3(0, (_firstPressPos.x - _secondPressPos.x) / 2.8f, 0)), Time.deltaTime * 500.0f);
                    }
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                _firstPressPos = _secondPressPos;
            }

            // Once idle time passes the threshold, rotateAngle grows by 20 degrees per second.
            // Three seconds past the threshold, the target yaw is -5 + 60 = 55 degrees, so the
            // model keeps spinning.
            if (waitTimeSwipe > timerSwap)
            {
                rotateAngle += Time.deltaTime * 20;
                MM_Client.PlayerManager.GetCurrentBirdModel().transform.rotation = Quaternion.RotateTowards(MM_Client.PlayerManager.GetCurrentBirdModel().transform.rotation, Quaternion.Euler(new Vector3(0, -5f + rotateAngle, 0)), Time.deltaTime * 500.0f);
            }
        }


        private void OnClickButtonOkay()
        {
            // Only plays a sound; the page stays visible.
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
        }

      

        public void Dispose()
        {

            // After this, bird changes no longer reset this page's timers.
            MM_Client.PlayerManager.ChangingBirdEvent -= OnReset;
           
        }

    }
}
