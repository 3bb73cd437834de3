/*
 * Shows the entry fee popup, with no moving dots or timers. Init wires three click sources, then
 * looks up the icon, the score text and the close button. Clicking the fade backdrop or the close
 * button hides the popup at once with the cancel sound. Clicking Image_CenterBack only plays the
 * navigation sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
    public class EntryFeePopUp : UIElement
    {
        #region Private and protected variables

        private GameObject _canvas;
        private GameObject _page;
        private Image _chashIcon;
        private Image _imageFade;
        private Image _imageYes;
        private Text _textValue;
        private Button _buttonClose;

        #endregion

        #region Methods realization

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("EntryFeePopUp");

            _imageFade = _page.transform.Find("Image_Fade").GetComponent<Image>();
            EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            entry.callback.AddListener(delegate (BaseEventData eventData) { OnClickClose(); });
            trigger.triggers.Add(entry);

             // Image_CenterBack works as the yes control through its own added EventTrigger; the
             // lookup below finds the same object again.
             _imageYes = _page.transform.Find("Image_CenterBack").GetComponent<Image>();
            EventTrigger trigger2 = _imageYes.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry2 = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            entry2.callback.AddListener(delegate (BaseEventData eventData) { OnClickButtonYes(); });
            trigger2.triggers.Add(entry2);

            // Hide runs before the remaining lookups; Transform.Find also finds children of
            // inactive objects, so the later paths still resolve.
            Hide();

            _chashIcon = _page.transform.Find("Image_DollarIcon2").GetComponent<Image>();
            _imageYes = _page.transform.Find("Image_CenterBack").GetComponent<Image>();
            _textValue = _page.transform.Find("Text_Score").GetComponent<Text>();
            _buttonClose = _page.transform.Find("Button_Close").GetComponent<Button>();

            _buttonClose.onClick.AddListener(OnClickClose);
        }

        public void Update()
        {
        }

        public void Show()
        {
            _page.SetActive(true);
        }

        public void Hide()
        {
            _page.SetActive(false);
        }
       
        private void OnClickClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            Hide();
        }
        /// <summary>
        /// Only plays a sound; it neither hides the popup nor changes state.
        /// </summary>
        private void OnClickButtonYes()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
        }

        /// <summary>
        /// Empty because nothing in this popup schedules a timer.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
