using UnityEngine;

public class TriggererEvent : MonoBehaviour
{
	
	public delegate void ChangeTrigger(Collider other);
	public event ChangeTrigger onTriggerEnter;
	public event ChangeTrigger onTriggerExit;
	public event ChangeTrigger onTriggerStay;


	void OnTriggerEnter (Collider other)
	{
		onTriggerEnter(other);
	}

	void OnTriggerStay (Collider other)
	{
		onTriggerStay(other);
	}

	void OnTriggerExit (Collider other)
	{
		onTriggerExit(other);
	}
}
