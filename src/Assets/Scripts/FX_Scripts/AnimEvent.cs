using UnityEngine;

// Receives the animation events of a clip and hands them on: the end of each move of a bird,
// and the end of the countdown before a fight.
public class AnimEvent : MonoBehaviour
{
	public delegate void ChangeAnimationEvent();

	public event ChangeAnimationEvent onFinishMove;
	public event ChangeAnimationEvent onStartGame;

	// animation event at the end of every move clip
	public void FinishMove()
	{
		if (onFinishMove != null)
			onFinishMove();
	}

	// animation event at the end of the countdown clip
	public void StartGame()
	{
		if (onStartGame != null)
			onStartGame();
	}
}
