/*
 * Loss screen. Init finds the page, its texts and the Done button, then hides it. Show fills in
 * the opponent's name and sometimes a random tip. Done restores normal speed and pitch and changes
 * the application state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace CockFighter.Client
{
	public class LossPopUp : UIElement
	{
		private GameObject _canvas;

		private GameObject _page;

		private Text _textWins;
		private Text _textName;
		private Text _textInfo;

		private Button _buttonDone;


		public LossPopUp()
		{
			
		}

		public void Init()
		{
			_canvas = GameObject.Find("Canvas");

			_page = Utilites.Find("LossPopUp", false);

			_buttonDone = _page.transform.Find("Button_Done").GetComponent<Button>();

			_textWins = _page.transform.Find("Text_Wins").GetComponent<Text>();
			_textName = _page.transform.Find("Text_Name").GetComponent<Text>();
			_textInfo = _page.transform.Find("Text_Info").GetComponent<Text>();

			_buttonDone.onClick.AddListener(OnClickDone);

			Hide();
		}

		public void Update()
		{
		}

		public void Show()
		{
			_textName.text = MM_Client.GameManager.BirdOpponent.ownerName;

			// The int overload of Random.Range excludes its maximum, so it returns 0 or 1 and a
			// tip replaces the info text about half the time. Otherwise the text from the last
			// Show stays.
			if(UnityEngine.Random.Range(0, 2) == 0)
				_textInfo.text = Main.tips[UnityEngine.Random.Range(0, Main.tips.Count)];
			
			_page.SetActive(true);
		}

		public void Hide()
		{
			_page.SetActive(false);
		}

		private void OnClickDone()
		{
			// Time.timeScale is set back to 1 and the sound pitch is set to match it before the
			// state change.
			Time.timeScale = 1f;
			MM_Client.SoundManager.SetCurrentPitch(Time.timeScale);
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_VICTORY);
		}


		public void Dispose()
		{

		}
	}
}
