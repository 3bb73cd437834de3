using UnityEngine;

// Spins an object about an axis while it is told to (the dollar coins on the colony's sponsorship
// title buttons); stopping puts it back as it stood.
public class ObjectRotator : MonoBehaviour
{
	public Vector3 axis = Vector3.up;
	public float speed = 180f;

	private bool _rotating;
	private Quaternion _startRotation;

	public void StartRotate()
	{
		if (_rotating)
			return;
		_startRotation = transform.localRotation;
		_rotating = true;
	}

	public void StopRotate()
	{
		if (!_rotating)
			return;
		_rotating = false;
		transform.localRotation = _startRotation;
	}

	private void Update()
	{
		if (_rotating)
			transform.Rotate(axis, speed * Time.deltaTime);
	}
}
