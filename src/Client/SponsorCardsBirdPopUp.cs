/*
 * Holds the sponsor-cards bird popup. Init locates the page by name, wires a tap on the fade
 * backdrop to Hide, wraps the left panel's bird object in a BirdsPanel, finds the name text and
 * then hides the page. Show and Hide only toggle the page's active state; Update and Dispose do
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
    public class SponsorCardsBirdPopUp : UIElement
    {
        private GameObject _canvas;

        private GameObject _page;

        private Image _imageFade;

        private BirdsPanel _panelBirdYou;

        private Text _textNameYou;

        /// <summary>
        /// Must run before Show or Hide, which dereference _page set here; each call adds another
        /// EventTrigger to the fade image.
        /// </summary>
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("SponsorCardsBirdPopUp");
            _imageFade = _page.transform.Find("Image_Fade").GetComponent<Image>();
            EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener((eventData) => { this.Hide(); });
            trigger.triggers.Add(entry);

            _panelBirdYou = new BirdsPanel(_page.transform.Find("Left_Panel/Image_BirdBackYou/Panel_Bird").gameObject);
            _textNameYou = _page.transform.Find("Left_Panel/Text_NameYou").GetComponent<Text>();

            Hide();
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

        public void Dispose()
        {
        }
    }
}
