using UnityEngine;
using CockFighter.Client;

// Sits on the fight camera's rig ("Camera", with Pivot/CameraBattle under it). While on (FightPage
// switches it on at the player's first swipe, GameManager off when the fight ends), it turns the rig
// by the swipe that FightPage keeps in GameManager.FirstPressPos: y turns it about the vertical
// (degrees a frame), x tilts the pivot, within limits.
public class CameraOrbit : MonoBehaviour
{
	public float minPitch = -20f;
	public float maxPitch = 60f;

	// tilt of the pivot from where it stood
	private float _pitch;

	private void LateUpdate()
	{
		PressP swipe = MM_Client.GameManager.FirstPressPos;
		if (swipe == null)
			return;

		transform.rotation = Quaternion.AngleAxis(swipe.y, Vector3.up) * transform.rotation;

		float pitch = Mathf.Clamp(_pitch + swipe.x, minPitch, maxPitch);
		Transform pivot = transform.Find("Pivot");
		pivot.localRotation = pivot.localRotation * Quaternion.AngleAxis(pitch - _pitch, Vector3.right);
		_pitch = pitch;
	}
}
