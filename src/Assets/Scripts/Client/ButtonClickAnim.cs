using UnityEngine;
using UnityEngine.UI;

// The press of a button: switching it on plays a short "push" (the button shrinks and springs back)
// once, then it switches itself off. While it plays the button takes no more clicks (the screens
// act on a click after the push, by a timer of about its length). Afterwards the button takes
// clicks again, unless enableAfterFinish is off: then the screen itself decides whether it does.
public class ButtonClickAnim : MonoBehaviour
{
	public float duration = 0.2f;
	public float pressedScale = 0.9f;
	public bool enableAfterFinish = true;

	private bool _playing;
	private float _time;
	private Vector3 _startScale;
	private Button _lockedButton;

	private void OnEnable()
	{
		_playing = true;
		_time = 0;
		_startScale = transform.localScale;

		Button button = GetComponent<Button>();
		if (button != null && button.interactable)
		{
			button.interactable = false;
			_lockedButton = button;
		}
	}

	private void Update()
	{
		if (!_playing)
			return;

		_time += Time.unscaledDeltaTime;
		float t = duration > 0 ? Mathf.Clamp01(_time / duration) : 1f;
		// in for the first half, back out for the second
		float depth = t < 0.5f ? t * 2f : (1f - t) * 2f;
		float scale = 1f - (1f - pressedScale) * depth;
		transform.localScale = _startScale * scale;

		if (t >= 1f)
			enabled = false;
	}

	// Stopped or finished: the button stands as before and, unless the screen decides, takes clicks again.
	private void OnDisable()
	{
		if (!_playing)
			return;
		_playing = false;
		transform.localScale = _startScale;

		if (_lockedButton != null && enableAfterFinish)
			_lockedButton.interactable = true;
		_lockedButton = null;
	}
}
