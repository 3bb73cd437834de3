/*
 * Forwards Unity's enter, stay and exit trigger callbacks on this object to public events, passing
 * along the other collider.
 */
using UnityEngine;

public class TriggererEvent : MonoBehaviour
{
	
	public delegate void ChangeTrigger(Collider other);
	public event ChangeTrigger onTriggerEnter;
	public event ChangeTrigger onTriggerExit;
	public event ChangeTrigger onTriggerStay;


	void OnTriggerEnter (Collider other)
	{
		// The event is null until something subscribes.
		if (onTriggerEnter != null)
			onTriggerEnter(other);
	}

	void OnTriggerStay (Collider other)
	{
		if (onTriggerStay != null)
			onTriggerStay(other);
	}

	void OnTriggerExit (Collider other)
	{
		if (onTriggerExit != null)
			onTriggerExit(other);
	}
}
