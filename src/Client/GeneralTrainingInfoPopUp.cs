/*
 * Shows an info popup that has no buttons. Init finds the popup by name, makes a click on the fade
 * backdrop hide it, builds a RectsMoover from the three blue dot transforms and six points, and
 * starts the popup hidden. Show and Hide only toggle the root object, and Update advances the dots
 * only while the page is active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
  public class GeneralTrainingInfoPopUp : UIElement
  {
    private GameObject _canvas;
    private GameObject _page;

    private UnityEngine.UI.Image _imageFade;

    private RectsMoover     _dotsMoover;
    private UnityEngine.RectTransform[] _imagesDots = new RectTransform[3];
    private Vector2[] _dotsMovesPoint  = new Vector2[] { new Vector2(-317f, 152f),
                                                         new Vector2(-272f,197f),
                                                         new Vector2(318f,197f),
                                                         new Vector2(318f, -159f),
                                                         new Vector2(278f, -200f),
                                                         new Vector2(-317f, -500f)};

    public void Init()
    {
      _canvas = GameObject.Find("Canvas");
      _page   = Utilites.Find("GeneralTrainingInfoPopUp", false);

      // Each Init call adds another EventTrigger to the backdrop, so Init is meant to run once. If
      // any child named here is missing, Find returns null and GetComponent throws.
      _imageFade  = _page.transform.Find("Image_Fade").GetComponent<UnityEngine.UI.Image>();
      EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
      EventTrigger.Entry pointerDown = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
      pointerDown.callback.AddListener((eventData) => { Hide(); } );
        trigger.triggers.Add(pointerDown);

      _imagesDots[0] = _page.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
      _imagesDots[1] = _page.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
      _imagesDots[2] = _page.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
      _dotsMoover    = new RectsMoover(_imagesDots, _dotsMovesPoint);
      
      Hide();
    }

    public void Update()
    {
      // activeInHierarchy is also false when an ancestor is inactive, so the dots stop whenever
      // any parent of the page is hidden.
      if (_page.activeInHierarchy)
      {
        _dotsMoover.MoveRectsBetweenPoints();
      }
    }

    public void Show()
    {
      _page.SetActive(true);
    }

    public void Hide()
    {
      _page.SetActive(false);
    }

    public void Dispose()
    {
      
    }
  }
}
