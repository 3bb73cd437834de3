/*
 * Shows a notice popup for the colony the player has entered. Init caches the two texts, wires
 * Okay and the fade backdrop, builds the dot mover, and collects every child of TitlesIcon into a
 * list with all of them hidden. Show fills the score text, activates the page and then lights the
 * one title icon that matches the entered colony's ID. Okay plays a sound, enables its click
 * animation and, after 0.2, asks UIManager to hide POPUP_HOLD_ON, while a backdrop click calls
 * Hide directly. Update moves the dots while the page is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
  public class HoldOnPopUp : UIElement
  {
    private GameObject _canvas;
    private GameObject _page;

    private UnityEngine.UI.Text  _textReqouiresScore;
    private UnityEngine.UI.Text  _textInfo;
    
    private UnityEngine.UI.Image _imageFade;

    private UnityEngine.UI.Button _buttonOkay;

    private RectsMoover     _dotsMoover;    
    private UnityEngine.RectTransform[] _imagesDots = new RectTransform[3];
    private Vector2[] _dotsMovesPoint  = new Vector2[] { new Vector2(-324f, 147f),
                                                         new Vector2(-281f, 193f),
                                                         new Vector2(328f, 193f),
                                                         new Vector2(328f, -172f),
                                                         new Vector2(285f, -215f),
                                                         new Vector2(-324f, -215f)};
    
    /// <summary>
    /// Children of TitlesIcon in sibling order. A child's position in this list is compared with
    /// EnteredColonyID.
    /// </summary>
    private List<GameObject> _titlesLogos;
    

    public void Init()
    {
      _canvas = GameObject.Find("Canvas");
      _page   = Utilites.Find("HoldOnPopUp", false);

      _textReqouiresScore = _page.transform.Find("Text_ReqouiresScore").GetComponent<UnityEngine.UI.Text>();
      _textInfo           = _page.transform.Find("Text_Info").GetComponent<UnityEngine.UI.Text>();

      // If any child named here is missing, Find returns null and GetComponent throws. Each Init
      // call adds another EventTrigger, so Init is meant to run once.
      _imageFade  = _page.transform.Find("Image_Fade").GetComponent<UnityEngine.UI.Image>();
      EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
      EventTrigger.Entry pointerDown = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
      pointerDown.callback.AddListener((eventData) => { Hide(); } );
      trigger.triggers.Add(pointerDown);      

      _buttonOkay     = _page.transform.Find("Button_Okay").GetComponent<UnityEngine.UI.Button>();
      _buttonOkay.onClick.AddListener(OnClickButtonOkay);
      _buttonOkay.GetComponent<ButtonClickAnim>().enabled = false;

      _imagesDots[0] = _page.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
      _imagesDots[1] = _page.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
      _imagesDots[2] = _page.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
      _dotsMoover    = new RectsMoover(_imagesDots, _dotsMovesPoint);

      Transform trTitles = _page.transform.Find("TitlesIcon");
      _titlesLogos       = new List<GameObject>();

      // Every icon starts hidden here, so only SetTargetTitleLogo ever turns one on.
      for (int i = 0; i < trTitles.childCount; i++)
      {
        _titlesLogos.Add(trTitles.GetChild(i).gameObject);
        trTitles.GetChild(i).gameObject.SetActive(false);
      }      

      Hide();
    }

    public void Update()
    {
      if (_page.activeInHierarchy)
      {
        _dotsMoover.MoveRectsBetweenPoints();
      }
    }

    public void Show()
    {
      // Counts the entered colony's titles whose holder's playerName equals the local player's
      // name. For example, if the holders are the player, someone else and the player again, the
      // count is 2.
      int titleCount = 0;
      for(int i = 0; i < MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles.Length; i++)
        if (MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[i].titleHolder.playerName == MM_Client.PlayerManager.GetPlayerData.playerName)
          titleCount++;

      _textReqouiresScore.text = "5/5";

      _page.SetActive(true);
      SetTargetTitleLogo();      
    }

    public void Hide()
    {
      _page.SetActive(false);
    }

    private void SetTargetTitleLogo()
    {
      // Matches list index to colony ID. With EnteredColonyID 2, only the third child shows; an ID
      // outside 0 to Count-1 leaves every icon hidden.
      for(int i = 0; i < _titlesLogos.Count; i++)
      {
        if (MM_Client.GameManager.EnteredColonyID == i)
          _titlesLogos[i].SetActive(true);
        else
          _titlesLogos[i].SetActive(false);
      }
    }

    private void OnClickButtonOkay()
    {
      MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
      _buttonOkay.GetComponent<ButtonClickAnim>().enabled = true;
      MM_Client.TimerManager.AddTimer(OnClickButtonOkayCont, null, 0.2f, false, false, 0, 0, false);
    }

    private void OnClickButtonOkayCont(object[] param)
    {
      // Closes through UIManager by its enum value, while the backdrop path calls Hide directly.
      MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_HOLD_ON);
    }

    public void Dispose()
    {
      
    }
  }
}
