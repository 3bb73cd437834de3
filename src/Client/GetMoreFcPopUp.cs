/*
 * Offers the player a way into the FC store. Show chooses which of two panels to display from
 * GameManager.IsOpenCash before it activates the popup, and Hide only deactivates it. Close and a
 * backdrop click both hide the popup with a cancel sound. Enter Shop plays a sound and schedules
 * OnClickEnterShopCont after a delay of 0.2, and that continuation opens POPUP_FC_STORE through
 * UIManager and then hides this popup. Dispose passes the same continuation to
 * TimerManager.StopTimer, and Update steps the three blue dots each frame while the popup is
 * visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
  public class GetMoreFcPopUp : UIElement
  {
    private GameObject _canvas;

    private GameObject _panelFC;
    private GameObject _panelCash;

    private GameObject _popup;

    private UnityEngine.UI.Image _imageFade;

    private UnityEngine.UI.Button _buttonClose;
    private UnityEngine.UI.Button _buttonEnterShop;

    private RectsMoover     _dotsMoover;
    private UnityEngine.RectTransform[] _imagesDots = new RectTransform[3];
    private Vector2[] _dotsMovesPoint = new Vector2[] {   new Vector2(-423.5f, 187f),
                                                          new Vector2(-379f, 231.5f),
                                                          new Vector2(428.5f, 231.5f),
                                                          new Vector2(428.5f, -192f),
                                                          new Vector2(384.5f, -235f),
                                                          new Vector2(-423.5f, -235f),
                                                       };

    public void Init()
    {
      _canvas = GameObject.Find("Canvas");
      _popup  = Utilites.Find("GetMoreFcPopUp", false);

      _imageFade  = _popup.transform.Find("Image_Fade").GetComponent<UnityEngine.UI.Image>();
      EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
      EventTrigger.Entry pointerDown = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
      // The backdrop goes through OnClickClose, so it plays the cancel sound as well as hiding the
      // popup.
      pointerDown.callback.AddListener((eventData) => { OnClickClose(); } );
      trigger.triggers.Add(pointerDown);

      _buttonClose      = _popup.transform.Find("Button_Close").GetComponent<UnityEngine.UI.Button>();
      _buttonEnterShop  = _popup.transform.Find("Button_EnterShop").GetComponent<UnityEngine.UI.Button>();
      // Show toggles Panel_FC and Panel_Cash, so both must exist under the popup, or Find returns
      // null and .gameObject throws.
      _panelFC          = _popup.transform.Find("Panel_FC").gameObject;
      _panelCash        = _popup.transform.Find("Panel_Cash").gameObject;
      _buttonClose.onClick.AddListener(OnClickClose);
      _buttonEnterShop.onClick.AddListener(OnClickEnterShop);
      _buttonEnterShop.GetComponent<ButtonClickAnim>().enabled = false;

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
      // Exactly one panel ends up active. With IsOpenCash false, Panel_FC shows and Panel_Cash
      // hides; with true, it is the reverse.
      _panelFC.SetActive(MM_Client.GameManager.IsOpenCash == false ? true : false);
      _panelCash.SetActive(MM_Client.GameManager.IsOpenCash == true ? true : false);
      _popup.SetActive(true);
    }

    public void Hide()
    {
      _popup.SetActive(false);
    }

    private void OnClickClose()
    {
      Hide();
      MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
    }

    private void OnClickEnterShop()
    {
      MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
      _buttonEnterShop.GetComponent<ButtonClickAnim>().enabled = false;
      // The store opens only after the 0.2 delay, through OnClickEnterShopCont.
      MM_Client.TimerManager.AddTimer(OnClickEnterShopCont, null, 0.2f, false, false, 0, 0, false);
    }

    private void OnClickEnterShopCont(object[] param)
    {
      // The store popup is requested through UIManager before this popup hides itself.
      MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_FC_STORE);
      Hide();
    }

    public void Dispose()
    {
      // Stops OnClickEnterShopCont, the only callback this class hands to TimerManager.
      MM_Client.TimerManager.StopTimer(OnClickEnterShopCont);
    }
  }
}
