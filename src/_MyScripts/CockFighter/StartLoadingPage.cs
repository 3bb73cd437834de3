using UnityEngine;
using UnityEngine.UI;
using MM_Client;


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

			if (!StateManager.Load) {
				first = true;
				if (Main.IsUseSever) {
					
				} else {
					DataManager.LoadingParts = DataManager.LoadingParts + 2;
				}

			StartLoadTimer ();
		}            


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

			if (StateManager.Load && first) {
				_loadProgress = (0.5f + StateManager.GetAsyncProgress () / 2) * 100;

				if (_loadProgress >= 100)
					_loadProgress = 100;

				if (_loadProgress > 10) {
					_textPercents.text = (int)_loadProgress + "%";
				}
			}		
			if (!first) {
				StateManager.LoadingCount += Time.deltaTime * 15;
				_loadProgress = 50 + StateManager.LoadingCount;

				if (_loadProgress <= 50 + ((StateManager.LoadingNum + 1) * 10)) {
					if (_loadProgress > 97) {
						_loadProgress = 100;
					}
					if (_loadProgress > 10) {
						_textPercents.text = (int)_loadProgress + "%";
					}
				} else {
					_textPercents.text = (50 + ((StateManager.LoadingNum + 1) * 10)) + "%";
				}
			}
    	}

    public void Dispose()
		{
        
    }

		private void StartLoadTimer()
		{
			TimerManager.AddTimer(TimerUpdate, null,0.001f, true, false);
		}

		private void TimerUpdate(object[] param)
		{
			if(!_page.activeInHierarchy)
				return;
            
			if (_loadProgress < 100)
            {
				if ((DataManager.LoadingParts >= 0 && _loadProgress <= 10) || (DataManager.LoadingParts >= 1 && _loadProgress <= 20) || (DataManager.LoadingParts >= 2 && _loadProgress <= 30) ||
                    (DataManager.LoadingParts >= 3 && _loadProgress <= 40) || (DataManager.LoadingParts >= 4 && _loadProgress <= 45) || (DataManager.LoadingParts >= 5 && _loadProgress <= 50))
				{
                	_loadProgress++;
					if (_loadProgress > 10) {
						_textPercents.text = (int)_loadProgress + "%";
					}
            	}
        	}
			if (_loadProgress >= 50) {
				TimerManager.StopTimer(TimerUpdate);
				StateManager.Load = true;

				if (Main.IsUseSever) {
					Login ();
				} else {
					if (PlayerManager.GetPlayerData.isTutorComplete)
						StateManager.ChangeApplicationState (Enumerators.ApplicationState.STATE_MENU_GLOBE);
					else
						StateManager.ChangeApplicationState (Enumerators.ApplicationState.STATE_TUTORIAL);
				}
			}
    	}

		private void Login()
		{		
			if (string.IsNullOrEmpty(PlayerManager.GetPlayerData.uniqID) && string.IsNullOrEmpty (PlayerManager.GetPlayerData.FBAcc) && string.IsNullOrEmpty (PlayerManager.GetPlayerData.androidID)) {
				if (PlayerManager.GetPlayerData.isTutorComplete)
					StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_GLOBE);
				else
					StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_TUTORIAL);
			}else{
				DebugManager.Log(PlayerManager.GetPlayerData.uniqID + "||||||" + PlayerManager.GetPlayerData.FBAcc + "||||||" + PlayerManager.GetPlayerData.androidID + "||||||null");
				NetworkManager.Request_LogIn (PlayerManager.GetPlayerData.uniqID, PlayerManager.GetPlayerData.FBAcc, PlayerManager.GetPlayerData.androidID , null);
			}
		}
	}
}
