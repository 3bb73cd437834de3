/*
 * Simpler loading page. Init finds the page and its two text fields and then hides the page.
 * Update does nothing, and Show plays the loading jingle without stopping other audio.
 */
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client {
	public class NewLoadingPage : UIElement {
		GameObject _page;
		Text _textInfo;
		Text _textPercentLoadinng;

		public NewLoadingPage() {
		}

		public void Init() {
			_page = Utilites.Find("NewLoadingPage", false);
			_textInfo = _page.transform.Find("Text_Info").GetComponent<Text>();
			_textPercentLoadinng = _page.transform.Find("Text_PercentLoadinng").GetComponent<Text>(); 

			Hide();
		}

		public void Update() {
			
		}

		public void Show() {
			_page.SetActive(true);
			MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.LoadScreenJingle, false, 0);
		}

		public void Hide() {
			// Unlike the other loading page, this has no null check, so it must follow Init.
			_page.SetActive(false);
		}

		public void Dispose() {

		}
	}
}
