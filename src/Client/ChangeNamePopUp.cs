/*
 * Changes the player's own name through two server round trips. Show subscribes to
 * NetworkManager's name-checked and name-changed events, clears the field and icons, and locks the
 * field if the name was already changed once. When editing ends, OnEndEditNamed validates locally
 * and, if the name passes, asks the server to check it; On_Event_NameChecked then enables Done.
 * Done defers to a timer callback that calls ChangePlayerName, and On_Event_NameChanged closes the
 * popup or reports the failure. Hide runs Dispose, which drops both subscriptions and the pending
 * timer, so server replies after closing are not handled.
 */
using System;
using System.Linq;
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;

namespace CockFighter.Client
{
    public class ChangeNamePopUp : UIElement
    {
        GameObject _canvas;
        GameObject _popup;

        Button _buttonDone;
        Button _buttonClose;

        InputField _nameField;


        Image _imageFade;
        Image _imageSuccsess;
        Image _imageFail;
        Image _imageLoad;

        Text _textEnterName;

        RectTransform[] _imagesDots = new RectTransform[3] { null, null, null };
        RectsMoover _dotsMoover;


        Vector2[] _dotsMovesPoint = new Vector2[6] { new Vector2(-347f, 220f),
            new Vector2(-300f, 264f),
            new Vector2(345f, 264f),
            new Vector2(345f, -183f),
            new Vector2(301f, -225f),
            new Vector2(-347f, -225f)};


        public ChangeNamePopUp()
        {
        }


        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("ChangeNamePopUp");

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            EventTrigger _eventTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry _entryEvent = new EventTrigger.Entry();
            _entryEvent.eventID = EventTriggerType.PointerDown;
            _entryEvent.callback.AddListener((eventData) => { OnClickButtonClose(); });
            _eventTrigger.triggers.Add(_entryEvent);


            _buttonDone = _popup.transform.Find("Button_Done").GetComponent<Button>();
            _buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();

            _nameField = _popup.transform.Find("InputField_NewName").GetComponent<InputField>();

            _imageSuccsess = _popup.transform.Find("InputField_NewName/Image_YesIcon").GetComponent<Image>();
            _imageFail = _popup.transform.Find("InputField_NewName/Image_NoIcon").GetComponent<Image>();
            _imageLoad = _popup.transform.Find("InputField_NewName/Image_LoadIcon").GetComponent<Image>();
            _textEnterName = _popup.transform.Find("Text_NewName").GetComponent<Text>();
            _nameField.onEndEdit.AddListener(delegate { OnEndEditNamed(_nameField.text); });
            // All three icons start hidden; later handlers switch them to reflect the check and
            // change requests.
            _imageSuccsess.enabled = false;
            _imageFail.enabled = false;
            _imageLoad.enabled = false;

            _buttonDone.onClick.AddListener(OnClickButtonDone);
            _buttonClose.onClick.AddListener(OnClickButtonClose);

            _buttonDone.GetComponent<ButtonClickAnim>().enabled = false;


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
            // Subscriptions exist only between Show and Hide; each Show adds a pair of handlers
            // that Dispose removes.
            MM_Client.NetworkManager.Event_NameChanged += On_Event_NameChanged;
            MM_Client.NetworkManager.Event_NameChecked += On_Event_NameChecked;
            _nameField.text = string.Empty;
            _imageSuccsess.enabled = false;
            _imageFail.enabled = false;
            _imageLoad.enabled = false;
            _buttonDone.interactable = false;

            // When the name was already changed the field is disabled, so no edit can reach the
            // server check or enable Done.
            if (MM_Client.DataManager.GetData.isNameWasChanged)
            {
                _textEnterName.text = "NAME ALREADY WAS CHANGED";
                _textEnterName.color = Color.red;
                _nameField.interactable = false;
            }
            else
            {
                _textEnterName.text = "ENTER NEW NAME";
                _textEnterName.color = Color.white;
                _nameField.interactable = true;
            }

            _popup.SetActive(true);
        }

        public void Hide()
        {
            Dispose();
            _popup.SetActive(false);
        }

        public void Dispose()
        {
            MM_Client.NetworkManager.Event_NameChanged -= On_Event_NameChanged;
            MM_Client.NetworkManager.Event_NameChecked -= On_Event_NameChecked;
            MM_Client.TimerManager.StopTimer(OnClickButtonDoneCont);
        }


        public void OnClickButtonDone()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0f);
            _buttonDone.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonDoneCont, null, 0.2f);
        }
        /// <summary>
        /// Refuses while any of the player's birds is reserved (PLAYER_LOCK), then checks
        /// isNameWasChanged again because it may have changed after Show.
        /// </summary>
        public void OnClickButtonDoneCont(object[] param)
        {
            foreach (Bird bird in MM_Client.PlayerManager.GetPlayerData.playerBirds)
            {
                if (bird.isReserved != Enumerators.Reserved.NONE)
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.PLAYER_LOCK);
                    return;
                }
            }
               
            
            if (MM_Client.DataManager.GetData.isNameWasChanged)
            {
                _textEnterName.text = "NAME ALREADY WAS CHANGED";
                _textEnterName.color = Color.red;
            }
            else
            {
                _imageSuccsess.enabled = false;
                _imageFail.enabled = false;
                // The loading icon goes on and Done goes off until On_Event_NameChanged answers,
                // which blocks a second request while one is pending.
                _imageLoad.enabled = true;
                _buttonDone.interactable = false;
                // Sends the field's text, which OnEndEditNamed already replaced with the adjusted
                // name that passed the checks.
                MM_Client.PlayerManager.ChangePlayerName(_nameField.text);
            }


        }

        /// <summary>
        /// Hide runs first, so the network subscriptions are already gone when the sound plays.
        /// </summary>
        public void OnClickButtonClose()
        {
            Hide();
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false, null, 0f);
        }

        /// <summary>
        /// Checks run in order: forbidden characters, empty, bot names or BOSS, digits only,
        /// integer parse, then the two patterns; every failure leaves Done off and the icons
        /// hidden.
        /// </summary>
        void OnEndEditNamed(string name)
        {
            _imageSuccsess.enabled = false;
            _imageFail.enabled = false;
            _imageLoad.enabled = false;

            _buttonDone.interactable = false;

            Utilites.RemoveFirstLastWhiteSpases(ref name);

            foreach(char ch in Main.deprecatedChars)
            {
                if(name.Contains(ch))
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LATIN_CHARAKTER);
                    return;
                }
            }

            if (String.IsNullOrEmpty(name.ToString()))
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LATIN_CHARAKTER);
                return;
            }

            // "BOSS" is compared with string.Equals, which is ordinal and case-sensitive, so
            // "boss" passes this check.
            if (Main.botNames.Contains(name) || string.Equals(name, "BOSS"))
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NAME_TAKEN);
                _buttonDone.interactable = false;
                return;
            }

            if (Utilites.IsDigitsOnly(name))
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LATIN_CHARAKTER);
                return;
            }
            long parsedNumber = 0;
            // long.TryParse also accepts a leading sign and surrounding spaces, so text such as
            // "-42" or "+7" is refused here as well.
            if (long.TryParse(name, out parsedNumber))
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LATIN_CHARAKTER);
                return;
            }

            bool nameValid = true;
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

            _nameField.text = name;

            if (nameValid)
            {
                _textEnterName.color = Color.white;
                _textEnterName.text = "ENTER NEW NAME";
                // Shows the loading icon while the server checks the name; Done stays off until
                // On_Event_NameChecked answers.
                _imageLoad.enabled = true;
                MM_Client.NetworkManager.Request_CheckName(_nameField.text);

            }
            else
            {
                _imageFail.enabled = false;
                _textEnterName.color = Color.red;
                _buttonDone.interactable = false;
                _textEnterName.text = "Please use latin symbols.";
            }
        }

        /// <summary>
        /// param[0] is cast to bool: false shows the fail icon and NAME_TAKEN, true enables Done
        /// with the success icon. A reply that arrives after Hide is never received, because
        /// Dispose unsubscribed.
        /// </summary>
        void On_Event_NameChecked(object[] param)
        {
            bool isReserved = (bool)param[0];
            if (!isReserved)
            {
                _imageSuccsess.enabled = false;
                _imageFail.enabled = true;
                _imageLoad.enabled = false;
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NAME_TAKEN);
            }
            else if (isReserved == true)
            {
                _buttonDone.interactable = true;
                _imageSuccsess.enabled = true;
                _imageFail.enabled = false;
                _imageLoad.enabled = false;
            }
        }

        /// <summary>
        /// True hides the popup first, which removes both subscriptions, and then leaves only the
        /// success icon on; false keeps Done disabled, hides the loading icon and reports
        /// NAME_TAKEN.
        /// </summary>
        void On_Event_NameChanged(object[] param)
        {
            if ((bool)param[0] == true)
            {
                Hide();
                _imageSuccsess.enabled = true;
                _imageFail.enabled = false;
                _imageLoad.enabled = false;

            }
            else
            {
                _buttonDone.interactable = false;
                _imageSuccsess.enabled = false;
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NAME_TAKEN);
                                              
                _imageLoad.enabled = false;
            }
        }
    }
}
