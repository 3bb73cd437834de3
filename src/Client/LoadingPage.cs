/*
 * Loading screen with a fill bar. When LoadingNum is 0, the bar mirrors the async load progress.
 * Otherwise it animates by frame time toward a fraction derived from how many player birds still
 * lack a loaded model. Init must run before Update or Show.
 */
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.UI;


namespace CockFighter.Client {
	public class LoadingPage : UIElement {
		GameObject _page;
		Image _sliderLoading;

		public LoadingPage() {
        }

        public void Init() {
			_page = Utilites.Find("LoadingPage", false);
			_sliderLoading = _page.transform.Find("Slider_Loading").GetComponent<Image>();
			_sliderLoading.fillAmount = 0f;
			if(MM_Client.StateManager.LoadingNum != 0) {
				// With 4 player birds and 2 loaded models, 4 + 1 - 2 = 3, so the bar starts at
				// 1/3.
				_sliderLoading.fillAmount = 1f / (MM_Client.PlayerManager.GetPlayerData.playerBirds.Count + 1 - Main.Instance.bm.BirdModels.Count);
			}
			Hide();
		}

		public void Update() {
			if(MM_Client.StateManager.LoadingNum == 0) {
				_sliderLoading.fillAmount = MM_Client.StateManager.GetAsyncProgress();
			} else if(_sliderLoading.fillAmount <= 1f) {
				int loadinAmount = MM_Client.PlayerManager.GetPlayerData.playerBirds.Count + 1 - Main.Instance.bm.BirdModels.Count;
				// The divisor is kept at least 1. With loadinAmount 3, the target is 1/2, and the
				// fill grows each frame until it passes that value.
				int tmpLoadingAmount = (loadinAmount - 1) <= 0 ? 1 : (loadinAmount - 1);
					if (_sliderLoading.fillAmount <= 1f / tmpLoadingAmount) {
					_sliderLoading.fillAmount += Time.deltaTime;
				}
			}
		}

		public void Show() {
			_page.SetActive(true);
			MM_Client.SoundManager.StopAllMusicAndSound();
			MM_Client.SoundManager.StopAllSoundsAdmin();
			MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.LoadScreenJingle, false, 0f);
		}

		public void Hide() {
			// Unity's bool conversion is false for a null or destroyed object, so Hide then does
			// nothing.
			if(_page) {
				_page.SetActive(false);
			}
		}

		public void Dispose() {

		}
	}
}
