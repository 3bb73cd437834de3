/*
 * Prompts the player to go to the training upgrade menu. Init wires Okay, Close and the fade
 * backdrop, builds the dot mover and starts the popup hidden. Okay plays a sound, enables its
 * click animation and, after a delay of 0.2, switches the application state to
 * STATE_MENU_TRAINING_UPGRADE through StateManager. Close and the backdrop only hide the popup,
 * Close with a cancel sound and the backdrop without one. Dispose stops the pending Okay
 * continuation, and Update animates the dots while the popup is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
  public class GoToTrainPopUp : UIElement
  {
    private GameObject _canvas;
    private GameObject _popup;

    private UnityEngine.UI.Button _buttonOk;
    private UnityEngine.UI.Button _buttonClose;

    private UnityEngine.UI.Image _imageFade;

    private RectsMoover     _dotsMoover;
    private UnityEngine.RectTransform[] _imagesDots = new RectTransform[3];
    private Vector2[] _dotsMovesPoint = new Vector2[] { new Vector2(-565f,291f),
                                                        new Vector2(-499f,357f),
                                                        new Vector2(565f,357f),
                                                        new Vector2(565f,-292f),
                                                        new Vector2(500f,-359f),
                                                        new Vector2(-565f,-359f), };

    public void Init()
    {
      _canvas = GameObject.Find("Canvas");
      _popup  = Utilites.Find("GoToTrainPopUp", false);

      // If any child named here is missing, Find returns null and GetComponent throws. Each Init
      // call adds another EventTrigger, so Init is meant to run once.
      _imageFade  = _popup.transform.Find("Image_Fade").GetComponent<UnityEngine.UI.Image>();
      EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
      EventTrigger.Entry pointerDown = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
      pointerDown.callback.AddListener((eventData) => { Hide(); } );
        trigger.triggers.Add(pointerDown);

      _buttonOk       = _popup.transform.Find("Button_Okay").GetComponent<UnityEngine.UI.Button>();
      _buttonClose    = _popup.transform.Find("Button_Close").GetComponent<UnityEngine.UI.Button>();
      _buttonOk.onClick.AddListener(OnClickButtonOkay);
      _buttonClose.onClick.AddListener(OnClickButtonClose);
      // The Okay click animation starts disabled and is switched on only by OnClickButtonOkay.
      _buttonOk.GetComponent<ButtonClickAnim>().enabled = false;

      _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
      _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
      _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
      _dotsMoover    = new RectsMoover(_imagesDots, _dotsMovesPoint);
      
      Hide();
    }

    public void Update()
    {
      if (_popup.activeInHierarchy)
      {
        _dotsMoover.MoveRectsBetweenPoints();
      }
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
      MM_Client.TimerManager.StopTimer(OnClickButtonOkayCont);
    }

    public void OnClickButtonOkay()
    {
      MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
      _buttonOk.GetComponent<ButtonClickAnim>().enabled = true;
      // Defers the state change by 0.2 through TimerManager, after the click animation has been
      // switched on.
      MM_Client.TimerManager.AddTimer(OnClickButtonOkayCont, null, 0.2f, false, false, 0, 0, false);
    }

    public void OnClickButtonClose()
    {
      MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
      Hide();
    }

    /// <summary>
    /// Receives the timer's parameter array, which it does not read, and switches the application
    /// to the training upgrade state.
    /// </summary>
    public void OnClickButtonOkayCont(object[] param)
    {
      MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_TRAINING_UPGRADE);
    }
  }
}
