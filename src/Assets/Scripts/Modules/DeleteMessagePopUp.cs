/*
 * A confirmation popup for deleting selected messages or removing selected friends, with both
 * lists held by the messages popup that is fetched from the UI manager. Init finds the popup
 * objects, wires the two buttons, builds a mover for three dot images, and then hides the popup.
 * Init must run before Update, Show or Hide, because they use the objects it finds. Update moves
 * the dots only while the popup is active. Show picks the title wording from the messages popup's
 * caller panel. Cancel deselects every pending item, delete hands the work to the messages popup,
 * and both then hide this popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace CockFighter.Client
{
    public class DeleteMessagePopUp : UIElement
    {
        #region Private and protected variables

        private GameObject _canvas;
        private GameObject _popup;
        private Text _messageCount;
        private Button _buttonCancel;
        private Button _buttonDelete;
        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Points handed to RectsMoover together with the three dot transforms in Init; the dots
        /// are moved between them.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[]
        {
            new Vector2(-525.0f, 243.0f),
            new Vector2(-480.5f, 288.5f),
            new Vector2( 436.0f, 288.5f),
            new Vector2( 436.0f,-246.0f),
            new Vector2( 390.0f,-292.0f),
            new Vector2(-525.0f,-292.0f)
        };

        #endregion

        #region Methods realization

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");

            _popup = Utilites.Find("DeleteMessagePopUp");

            _messageCount = _popup.transform.Find("Text_Title").GetComponent<Text>();

            _buttonCancel = _popup.transform.Find("Button_Cancel").GetComponent<Button>();
            _buttonDelete = _popup.transform.Find("Button_Delete").GetComponent<Button>();

            _buttonCancel.onClick.AddListener(OnClickCancel);
            _buttonDelete.onClick.AddListener(OnClickDelete);

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint); 

            // Hiding right after setup keeps the popup off until Show is called.
            Hide();
        }

        public void Update()
        {
            // Skips the dot movement while the popup is inactive, so the dots move only while it
            // is shown.
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            _popup.SetActive(true);
        
            // A caller value of 0 selects the messages wording and any other value selects the
            // friends wording; for example, caller 0 with 3 queued messages gives "DELETE 3
            // MESSAGES.".
            if ((int)((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).GetPanelCaller() == 0)
            {
                _messageCount.text = "DELETE " + ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).messagesToRemove.Count + " MESSAGES.";
            }
            else
            {
                _messageCount.text = "REMOVE " + ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).friendsToRemove.Count + " FRIENDS.";
            }
        }

        public void Hide()
        {
            _popup.SetActive(false);
        }

        #region Click events

        private void OnClickCancel()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            // Walks each list from its last index down to 0, so every queued message and then
            // every queued friend is deselected before the popup closes.
            for (int a = ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).messagesToRemove.Count - 1; a >= 0; a--)
            {
                ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).messagesToRemove[a].Deselect();
            }

            for (int a = ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).friendsToRemove.Count - 1; a >= 0; a--)
            {
                ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).friendsToRemove[a].Deselect();
            }

            Hide();
        }

        private void OnClickDelete()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).DeleteMessages();
            Hide();
        }

        #endregion

        public void Dispose()
        {

        }

        #endregion
    }
}
