/*
 * Lets the player rename the current bird after checking the text locally and against the player's
 * other birds. Init finds the controls, makes a press on the fade image act like the close button,
 * and ends hidden. Show puts the current name in the placeholder, disables Done and locks the
 * field when the bird is training or reserved. Done becomes clickable only after OnEndEditNamed
 * accepts the edited text. Pressing Done waits on a TimerManager callback, which checks again and
 * sends a CHANGE_BIRD_NAME change through PlayerManager before hiding.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;

namespace CockFighter.Client
{
    public class ChangeBirdNamePopUp : UIElement
    {
        GameObject _canvas;
        GameObject _popup;

        Button _buttonDone;
        Button _buttonClose;

        InputField _birdNewNameField;


        Image _imageFade;

        Text _textEnterNewBirdName;

        RectTransform[] _imagesDots = new RectTransform[3] { null, null, null };
        RectsMoover _dotsMoover;


        Vector2[] _dotsMovesPoint = new Vector2[6] { new Vector2(-346f, 162f),
            new Vector2(-301f, 210f),
            new Vector2(343f, 210f),

            new Vector2(345f, -125f),
            new Vector2(301f, -169f),
            new Vector2(-346f, -169f)};


        public ChangeBirdNamePopUp()
        {
        }


        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("ChangeBirdNamePopUp");

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            // The EventTrigger is added at runtime, so Init must run only once; each extra call
            // would add another trigger and another close handler.
            EventTrigger _eventTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry _entryEvent = new EventTrigger.Entry();
            _entryEvent.eventID = EventTriggerType.PointerDown;
            _entryEvent.callback.AddListener((eventData) => { OnClickButtonClose(); });
            _eventTrigger.triggers.Add(_entryEvent);


            _buttonDone = _popup.transform.Find("Button_Done").GetComponent<Button>();
            _buttonClose = _popup.transform.Find("Image_CenterBack/Button_Close").GetComponent<Button>();

            _birdNewNameField = _popup.transform.Find("InputField_NewBirdName").GetComponent<InputField>();

            _textEnterNewBirdName = _birdNewNameField.transform.Find("Text_NewName").GetComponent<Text>();

            // Reads the field's text when editing ends, so validation sees the whole entered
            // string rather than single keystrokes.
            _birdNewNameField.onEndEdit.AddListener(delegate { OnEndEditNamed(_birdNewNameField.text); });

            _buttonDone.onClick.AddListener(OnClickButtonDone);
                _buttonDone.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonClose.onClick.AddListener(OnClickButtonClose);



            _imagesDots[0] = _popup.transform.Find("Image_Points/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_Points/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_Points/Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);




            Hide();
        }

        public void Update()
        {
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {

            _birdNewNameField.placeholder.GetComponent<Text>().text = MM_Client.PlayerManager.GetCurrentBird.birdName;
            // Done stays off until OnEndEditNamed accepts a name, so reopening the popup never
            // reuses an earlier approval.
            _buttonDone.interactable = false;

            // A bird in training or reserved keeps the field disabled, and with no edit possible
            // Done cannot be enabled.
            if (MM_Client.PlayerManager.GetCurrentBird.IsTrainingInProgress() || MM_Client.PlayerManager.GetCurrentBird.isReserved != Enumerators.Reserved.NONE)
            {
                _textEnterNewBirdName.text = "THIS BIRD IS IN A TOURNAMENT OR TRAINING. TRY AGAIN LATER.";
                _textEnterNewBirdName.color = Color.red;
                _birdNewNameField.interactable = false;
            }
            else
            {
                _textEnterNewBirdName.text = "ENTER NEW BIRD NAME";
                _textEnterNewBirdName.color = Color.white;
                _birdNewNameField.interactable = true;
            }

            _popup.SetActive(true);
        }

        public void Hide()
        {
            Dispose();
            _popup.SetActive(false);
        }

        /// <summary>
        /// The Done continuation is the only pending work here; stopping it keeps a rename from
        /// happening after the popup closed.
        /// </summary>
        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(OnClickButtonDoneCont);

        }


        public void OnClickButtonDone()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0f);
            _buttonDone.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonDoneCont, null, 0.2f);
        }
        public void OnClickButtonDoneCont(object[] param)
        {
            // Builds curr from the current bird's MODE_FULL Parser string and checks reservation
            // on that result, because the bird's state may have changed since Show.
            string current = Parser.Parse<Bird>(MM_Client.PlayerManager.GetCurrentBird, Parser.MODE_FULL);
            Bird curr = Parser.DeParse<Bird>(current, Parser.MODE_FULL);
            if (curr.isReserved != Enumerators.Reserved.NONE)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_IS_RESERVED);
                return;
            }

            // Exact, case-sensitive comparison against every player bird, the current one
            // included, so keeping the same name gives BIRD_NAME_IS_BUSY.
            foreach (Bird bird in MM_Client.PlayerManager.GetPlayerData.playerBirds)
            {
                if (_birdNewNameField.text == bird.birdName)
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_NAME_IS_BUSY);
                    return;
                }
            }

            List<StatsBirdData> statsList = new List<StatsBirdData>();
            statsList.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_NAME, _birdNewNameField.text));
            // Sends one stat change keyed by the bird's type and hides without waiting for any
            // result.
            MM_Client.PlayerManager.ChangeBirdData(curr.birdType, statsList);
            Hide();
        }

        public void OnClickButtonClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false, null, 0f);
            Hide();
        }

        /// <summary>
        /// Runs on every end of edit; Done is switched off first so that every early return leaves
        /// it disabled.
        /// </summary>
        void OnEndEditNamed(string name)
        {
            _buttonDone.interactable = false;

            // The helper changes name by reference; the adjusted text is written back to the field
            // only if no error popup returned earlier.
            Utilites.RemoveFirstLastWhiteSpases(ref name);

            foreach (char ch in Main.deprecatedChars)
            {
                if (name.Contains(ch))
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LATIN_CHARAKTER);
                    return;
                }
            }

            // An empty result reports the same LATIN_CHARAKTER error as a forbidden character.
            if (String.IsNullOrEmpty(name))
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LATIN_CHARAKTER);
                return;
            }

            bool nameValid = true;
            // Both patterns must match: failing either Main.allowedNamesChars or
            // Main.allowedAdditionalNamesChars marks the name invalid and shows the red hint with
            // Done off.
            if (Regex.IsMatch(name, Main.allowedNamesChars))
            {
                if (Regex.IsMatch(name, Main.allowedAdditionalNamesChars))
                {
                    nameValid = true;
                }
                else
                {
                    nameValid = false;
                }
            }
            else
            {
                nameValid = false;
            }

            _birdNewNameField.text = name;

            if (nameValid)
            {
                _textEnterNewBirdName.color = Color.white;
                _textEnterNewBirdName.text = "ENTER NEW BIRD NAME";
                _buttonDone.interactable = true;
            }
            else
            {
                _textEnterNewBirdName.color = Color.red;
                _textEnterNewBirdName.text = "Please use latin symbols.";
                _buttonDone.interactable = false;
            }
        }

    }
}
