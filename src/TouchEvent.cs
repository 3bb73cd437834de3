/*
 * Relays the EventSystem's pointer-down, drag, pointer-up and end-drag callbacks on this object to
 * C# events, so listeners can subscribe instead of implementing the handler interfaces. PrintEnter
 * and PrintExit raise data-less events and must be called explicitly, since none of the
 * implemented interfaces invokes them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchEvent : MonoBehaviour, IPointerUpHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{
	
	public delegate void ChangeController(PointerEventData data);
	public event ChangeController onDrag;
	public event ChangeController onPointerUp;
	public event ChangeController onPointerDown;
	public event ChangeController onEndDrag;

	public delegate void ChangeControllerNonData();
	public event ChangeControllerNonData onPrintEnter;
	public event ChangeControllerNonData onPrintExit;


	void Awake ()
	{

	}

	public void OnPointerDown (PointerEventData data)
	{
		// Invoking an event with no subscribers would throw, so each raiser checks for null first.
		if (onPointerDown != null)
			onPointerDown (data);
	}

	public void OnDrag (PointerEventData data)
	{
		if (onDrag != null)
			onDrag (data);
	}

	public void OnPointerUp (PointerEventData data)
	{
		if (onPointerUp != null)
			onPointerUp (data);
	}

	public void OnEndDrag (PointerEventData data)
	{
		if (onEndDrag != null)
			onEndDrag (data);
	}

	public void PrintEnter ()
	{
		if (onPrintEnter != null)
			onPrintEnter ();
	}

	public void PrintExit ()
	{
		if (onPrintExit != null)
			onPrintExit ();
	}
}
