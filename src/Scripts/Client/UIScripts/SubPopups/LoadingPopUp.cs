/*
 * Shows and hides the loading overlay found by name in Init. The null checks make Show and Hide do
 * nothing when the lookup failed or Init has not run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
	public class LoadingPopUp : UIElement
	{
		private GameObject _popup;

		public LoadingPopUp()
		{
			
		}

		public void Init()
		{
			_popup = Utilites.Find("LoadingPopUp", false);
			Hide();
		}

		public void Update()
		{
			
		}

		public void Show()
		{
			if (_popup != null)
				_popup.SetActive(true);
		}

		public void Hide()
		{
			if (_popup != null)
				_popup.SetActive(false);
		}

		public void Dispose()
		{

		}
	}
}
