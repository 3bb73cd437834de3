/*
 * Shows a confirmation popup for entering a tournament in the colony the player has entered. Init
 * finds the popup's children by name, wires Yes, No, Close and the fade backdrop, and leaves the
 * popup hidden. Show and Hide only toggle the root object. Yes and No each play a sound, switch on
 * the button's click animation and hand the real work to TimerManager with a delay of 0.2. After
 * that delay Yes records the colony's tournament index and sends the enter request, while No,
 * Close and the backdrop all end in Hide. While the popup is visible, Update steps the three blue
 * dots each frame through RectsMoover.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
  public class FullTournamentPopUp : UIElement
  {
    private GameObject _canvas;
    private GameObject _popup;

    private UnityEngine.UI.Image _imageFade;

    private UnityEngine.UI.Button _buttonYes;
    private UnityEngine.UI.Button _buttonNo;
    private UnityEngine.UI.Button _buttonClose;

    private RectsMoover     _dotsMoover;
    private UnityEngine.RectTransform[] _imagesDots = new RectTransform[3];
    /// <summary>
    /// Six points in the popup's local UI coordinates, handed to RectsMoover together with the
    /// three dot transforms.
    /// </summary>
    private Vector2[] _dotsMovesPoint = new Vector2[] { new Vector2(-316f,154f),
                                                        new Vector2(-272f,197f),
                                                        new Vector2(321f,197f),
                                                        new Vector2(321f,-160f),
                                                        new Vector2(278f,-203f),
                                                        new Vector2(-316f,-203f), };

    public void Init()
    {
      _canvas = GameObject.Find("Canvas");
      _popup  = Utilites.Find("FullTournamentPopUp", false);

      // Transform.Find returns null for a missing child, so the popup must have children with
      // exactly these names or the GetComponent call throws. Each Init call also adds another
      // EventTrigger with its listener, so Init is meant to run once.
      _imageFade  = _popup.transform.Find("Image_Fade").GetComponent<UnityEngine.UI.Image>();
      EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
      EventTrigger.Entry pointerDown = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
      // A backdrop click skips the sound and the delay and hides the popup at once, through the
      // parameterless OnClickNoCont.
      pointerDown.callback.AddListener((eventData) => { OnClickNoCont(); } );
      trigger.triggers.Add(pointerDown);

      _buttonClose          = _popup.transform.Find("Button_Close").GetComponent<UnityEngine.UI.Button>();
      _buttonYes            = _popup.transform.Find("Button_Yes").GetComponent<UnityEngine.UI.Button>();
      _buttonNo             = _popup.transform.Find("Button_No").GetComponent<UnityEngine.UI.Button>();
      _buttonYes.onClick.AddListener(OnClickYes);
      _buttonNo.onClick.AddListener(OnClickNo);
      _buttonClose.onClick.AddListener(() => { OnClickNoCont(); });
      // Both click animations start disabled and are switched on only in their click handlers,
      // just before the delayed continuation is scheduled.
      _buttonYes.GetComponent<ButtonClickAnim>().enabled = false;
      _buttonNo.GetComponent<ButtonClickAnim>().enabled  = false;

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
      
    }

    private void OnClickNo()
    {
      MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
      _buttonNo.GetComponent<ButtonClickAnim>().enabled = true;
      // After the delay the timer calls the object[] overload of OnClickNoCont, which ends in
      // Hide.
      MM_Client.TimerManager.AddTimer(OnClickNoCont, null, 0.2f, false, false, 0, 0, false);
    }

    /// <summary>
    /// Lets parameterless callers, Close and the backdrop, reach the same Hide that the timer
    /// callback reaches.
    /// </summary>
    private void OnClickNoCont()
    {
      OnClickNoCont(null);
    }

    private void OnClickNoCont(object[] param)
    {
      Hide();
    }

    private void OnClickYes()
    {
      MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
      _buttonYes.GetComponent<ButtonClickAnim>().enabled = true;
      MM_Client.TimerManager.AddTimer(OnClickYesCont, null, 0.2f, false, false, 0, 0, false);
    }

    private void OnClickYesCont(object[] param)
    {
      // Copies the colony's tournametCashID into tournament.index. The request below reads
      // tournament.index back from the same colony entry, so this copy must come first.
      MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.index = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournametCashID;

      // Sends the entered colony ID, the index just written and the current bird's birdType.
      MM_Client.NetworkManager.Request_EnterTournament(                   MM_Client.GameManager.EnteredColonyID,
                                                                MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.index,
                                                                MM_Client.PlayerManager.GetCurrentBird.birdType);

      // The popup hides right after the request is sent, without waiting for any reply.
      Hide();
    }
  }
}
