/*
 * Drives a loading screen that shows rotating tips and a percentage. Init picks a random starting
 * tip and, on the first load only, starts a repeating timer that raises progress toward 50% as
 * DataManager.LoadingParts grows. Reaching 50 stops that timer, sets StateManager.Load and then
 * either logs in or switches to the globe menu or the tutorial. Update runs each frame: it rotates
 * tips every four seconds and maps the later loading progress into the 50–100 range.
 */
using UnityEngine;
using UnityEngine.UI;
using static CockFighter.Client.MM_Client;


namespace CockFighter.Client
{
	public class StartLoadingPage : UIElement
	{

		private GameObject _page;
		private Text _textTips;
		private Text _textPercents;
		private float _timerToTipsChange = 0;
        public int _loadedParts = 0;
        private float _loadProgress = 0;
		private int _tipIndex;

		/// <summary>
		/// Set only when Init runs before StateManager.Load is true; it chooses which progress
		/// formula Update uses.
		/// </summary>
		private bool first = false;
		public StartLoadingPage ()
		{
		}

        public void Init()
		{
			_page = Utilites.Find("StartLoadingPage");

			_textTips = _page.transform.Find("Text_Tips").GetComponent<Text>();
			_textPercents = _page.transform.Find("Text_Percents").GetComponent<Text>();

			_tipIndex = Random.Range(0, Main.tips.Count);
			_textTips.text = Main.tips[_tipIndex];

			_textPercents.text = "10%";

			if (!MM_Client.StateManager.Load) {
				first = true;
				if (Main.IsUseSever) {
					
				} else {
					// Without the server, two loading parts are credited at once, which lets the
					// timer pass the early gates sooner.
					MM_Client.DataManager.LoadingParts = MM_Client.DataManager.LoadingParts + 2;
				}

			StartLoadTimer ();
		}            


            // Init always leaves the page hidden, and TimerUpdate does nothing until Show makes it
            // active.
            Hide();
        }

        public void Show()
		{
            _page.SetActive(true);
        }

        public void Hide()
		{
            if(_page)
                _page.SetActive(false);
        }

        public void Update()
		{
			_timerToTipsChange += Time.deltaTime;

			if(_timerToTipsChange >= 4.0f) {

				_timerToTipsChange = 0.0f;

				_tipIndex++;

				if (_tipIndex >= Main.tips.Count) {

					_tipIndex = 0;

				}

				_textTips.text = Main.tips[_tipIndex];
			}

			if (MM_Client.StateManager.Load && first) {
				// Async progress from 0 to 1 maps to 50–100, so 0.4 gives (0.5 + 0.2) * 100 = 70.
				_loadProgress = (0.5f + MM_Client.StateManager.GetAsyncProgress () / 2) * 100;

				if (_loadProgress >= 100)
					_loadProgress = 100;

				if (_loadProgress > 10) {
					_textPercents.text = (int)_loadProgress + "%";
				}
			}		
			if (!first) {
				MM_Client.StateManager.LoadingCount += Time.deltaTime * 15;
				_loadProgress = 50 + MM_Client.StateManager.LoadingCount;

				// LoadingCount grows by 15 per second, and the shown value is capped at 50 +
				// (LoadingNum + 1) * 10, so a LoadingNum of 1 holds the display at 70%.
				if (_loadProgress <= 50 + ((MM_Client.StateManager.LoadingNum + 1) * 10)) {
					// Values above 97 snap to 100 so the display finishes.
					if (_loadProgress > 97) {
						_loadProgress = 100;
					}
					if (_loadProgress > 10) {
						_textPercents.text = (int)_loadProgress + "%";
					}
				} else {
					_textPercents.text = (50 + ((MM_Client.StateManager.LoadingNum + 1) * 10)) + "%";
				}
			}
    	}

    public void Dispose()
		{
        
    }

		private void StartLoadTimer()
		{
			MM_Client.TimerManager.AddTimer(TimerUpdate, null,0.001f, true, false);
		}

		private void TimerUpdate(object[] param)
		{
			if(!_page.activeInHierarchy)
				return;
            
			if (_loadProgress < 100)
            {
				// Each step of LoadingParts opens the next band, and progress rises by one per
				// tick inside it: 0 parts allow up to 11, 1 part up to 21, and 5 parts up to 51.
				if ((MM_Client.DataManager.LoadingParts >= 0 && _loadProgress <= 10) || (MM_Client.DataManager.LoadingParts >= 1 && _loadProgress <= 20) || (MM_Client.DataManager.LoadingParts >= 2 && _loadProgress <= 30) ||
                    (MM_Client.DataManager.LoadingParts >= 3 && _loadProgress <= 40) || (MM_Client.DataManager.LoadingParts >= 4 && _loadProgress <= 45) || (MM_Client.DataManager.LoadingParts >= 5 && _loadProgress <= 50))
				{
                	_loadProgress++;
					if (_loadProgress > 10) {
						_textPercents.text = (int)_loadProgress + "%";
					}
            	}
        	}
			// Stopping at 50 hands the display over to Update, whose formulas start from 50.
			if (_loadProgress >= 50) {
				MM_Client.TimerManager.StopTimer(TimerUpdate);
				MM_Client.StateManager.Load = true;

				if (Main.IsUseSever) {
					Login ();
				} else {
					if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
						MM_Client.StateManager.ChangeApplicationState (Enumerators.ApplicationState.STATE_MENU_GLOBE);
					else
						MM_Client.StateManager.ChangeApplicationState (Enumerators.ApplicationState.STATE_TUTORIAL);
				}
			}
    	}

		private void Login()
		{		
			// With no stored identifier of any kind, the login request is skipped and the next
			// state comes from the local tutorial flag.
			if (string.IsNullOrEmpty(MM_Client.PlayerManager.GetPlayerData.uniqID) && string.IsNullOrEmpty (MM_Client.PlayerManager.GetPlayerData.FBAcc) && string.IsNullOrEmpty (MM_Client.PlayerManager.GetPlayerData.androidID)) {
				if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
					MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_GLOBE);
				else
					MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_TUTORIAL);
			}else{
				MM_Client.DebugManager.Log(MM_Client.PlayerManager.GetPlayerData.uniqID + "||||||" + MM_Client.PlayerManager.GetPlayerData.FBAcc + "||||||" + MM_Client.PlayerManager.GetPlayerData.androidID + "||||||null");
				MM_Client.NetworkManager.Request_LogIn (MM_Client.PlayerManager.GetPlayerData.uniqID, MM_Client.PlayerManager.GetPlayerData.FBAcc, MM_Client.PlayerManager.GetPlayerData.androidID , null);
			}
		}
	}
}
