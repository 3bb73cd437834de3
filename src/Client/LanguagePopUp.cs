/*
 * Client popup for choosing the language. Init finds the LanguagePopUp object, wires one button
 * per code in _languages plus the close button, then hides the popup. Picking a code plays the
 * navigation sound, hands the code to PlayerManager.ChangeLanguage and hides the popup. Init must
 * run before Show or Hide, because _popup is null until then.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class LanguagePopUp : UIElement
    {
        private GameObject _popup;

        private Button _buttonClose;

        /// <summary>
        /// Each code needs a child named "Button_" plus the code. Transform.Find returns null for a
        /// missing child, so GetComponent would then throw during Init.
        /// </summary>
        private string[] _languages = new string[] { "en", "fr", "de", "es", "it", "nl", "no", "pt", "tr", "zh", "ja" };

        public void Init()
        {
            _popup = Utilites.Find("LanguagePopUp");

            foreach (string language in _languages)
            {
                // The foreach variable is captured fresh on each pass, so every listener keeps its
                // own code.
                _popup.transform.Find("Button_" + language).GetComponent<Button>().onClick.AddListener(() => OnClickButtonLanguage(language));
            }

            _buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();
            _buttonClose.onClick.AddListener(OnClickButtonClose);

            Hide();
        }

        public void Update()
        {
        }

        public void Show()
        {
            _popup.SetActive(true);
        }

        public void Hide()
        {
            _popup.SetActive(false);
        }

        public void Dispose()
        {
        }

        private void OnClickButtonLanguage(string language)
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            MM_Client.PlayerManager.ChangeLanguage(language);
            Hide();
        }

        private void OnClickButtonClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            Hide();
        }
    }
}
