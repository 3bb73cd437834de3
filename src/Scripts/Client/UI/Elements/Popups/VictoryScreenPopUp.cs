/*
 * Shows the end-of-fight popup. Init finds the page and its texts, wires a click on the fade image
 * and hides the page. Show fills the texts from the battle result and starts two timers: after 1
 * second the tap prompt appears with a sound, and after 5 seconds the popup leaves for the victory
 * menu or the tutorial. A click takes the same exit early. Init must run before Show, since Show
 * uses the fields Init sets.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
	public class VictoryScreenPopUp: UIElement
	{		
		GameObject _canvas;

		GameObject _page;

		Image _imageFade;

		bool _isWin;
		Text _textName;

		Text _textWins;
		Text _textTapToContinue;

		/// <summary>
		/// This evaluates to -78, the local y the wins text moves to when the name line is shown; a
		/// draw uses 0 instead.
		/// </summary>
		int positionWins = 280 - 358;
		public VictoryScreenPopUp ()
		{
		}

		public void Init ()
		{			
			_canvas = GameObject.Find ("Canvas");

			_page = Utilites.Find ("VictoryScreenPopUp", false);

			_imageFade = _page.transform.Find ("Image_Fade").GetComponent<Image> ();

			EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger> ();
			UnityEngine.EventSystems.EventTrigger.Entry entry = new EventTrigger.Entry () { 
				eventID = EventTriggerType.PointerClick 
			};
			// Same exit as WaitNextPage. Both timers are stopped first so a pending one cannot
			// fire after the state has already changed.
			entry.callback.AddListener ((eventData) => {
				MM_Client.TimerManager.StopTimer (WaitNextPage);
				MM_Client.TimerManager.StopTimer (TapToContinue);			

				if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete) {
					MM_Client.StateManager.ChangeApplicationState (Enumerators.ApplicationState.STATE_MENU_VICTORY);
				} else {
					MM_Client.StateManager.ChangeApplicationState (Enumerators.ApplicationState.STATE_TUTORIAL);
				}
			}
			                   );
			trigger.triggers.Add (entry);

			_textName = _page.transform.Find ("Text_Name").GetComponent<Text> ();
			_textWins = _page.transform.Find ("Text_Wins").GetComponent<Text> ();
			_textTapToContinue = _page.transform.Find ("Text_TapToContinue").GetComponent<Text> ();

			// The popup stays hidden until Show is called.
			Hide ();
		}
		
		public void Update ()
		{			
			
		}

		public void Show ()
		{
			_page.SetActive (true);

			CheckInfo ();

			// For a tutorial fight, this marks the fight done and sets tutorPart to 10. The exit
			// still picks STATE_TUTORIAL because isTutorComplete is not set here.
			if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete) {
				MM_Client.DataManager.isTutorFightComplete = true;
				MM_Client.PlayerManager.GetPlayerData.tutorPart = 10;
			}

			((FightPage)MM_Client.UIManager.GetElement (Enumerators.UIElementEnum.PAGE_FIGHT)).DisableFireParticle ();

		}



		/// <summary>
		/// Picks the music by _isWin, which CheckInfo sets true for every result that is not a
		/// draw.
		/// </summary>
		private void WinSoundDelay(object obj){

			if(_isWin){
				MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.SmallVictoryMusic);
			}
			else{
				MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.LosingFight);
			}
		}

		void CheckInfo(){
			// Any result that is not a draw is shown as a win with the player's name. A draw hides
			// the name and moves the text to y 0.
			if (!MM_Client.GameManager.BattleProgram.draw) {
				_textName.gameObject.SetActive(true);
				_textWins.text = "wins";

				_isWin = true;

				_textName.text = MM_Client.PlayerManager.GetPlayerData.playerName;
				_textWins.transform.localPosition = new Vector3(_textWins.transform.localPosition.x, positionWins, 0);
			} else {
				_textName.gameObject.SetActive(false);
				_textWins.text = "draw";

				_isWin = false;

				_textWins.transform.localPosition = new Vector3(_textWins.transform.localPosition.x, 0, 0);
			}

			_textTapToContinue.gameObject.SetActive (false);

			// Each Show starts both timers again, with the prompt at 1 second and the automatic
			// exit at 5 seconds.
			MM_Client.TimerManager.AddTimer(WaitNextPage, null, 5f, false, false, 0, 0, false);
			MM_Client.TimerManager.AddTimer(TapToContinue, null, 1f, false, false, 0, 0, false);
		}

		private void TapToContinue(object[] param){
			MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.NavigationButtonV1);

			if (_textTapToContinue != null) {
				_textTapToContinue.gameObject.SetActive (true);
			}
		}
		private void WaitNextPage(object[] param){
			MM_Client.TimerManager.StopTimer (TapToContinue);			

			if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete) {
				MM_Client.StateManager.ChangeApplicationState (Enumerators.ApplicationState.STATE_MENU_VICTORY);
			} else {
				MM_Client.StateManager.ChangeApplicationState (Enumerators.ApplicationState.STATE_TUTORIAL);
			}
		}


		public void Hide ()
		{			
			
			_page.SetActive (false);
		}			
		
		
		public void Dispose ()
		{			
			
			
		}
		

	}
}
