/*
 * Moves an active projectile each frame, straight ahead on a miss or with no Aim, and otherwise
 * eases it toward the mover's Aim.
 */
using UnityEngine;
using CockFighter.Client;
using CockFighter;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter.Enumerators;

public class Gun
{
	public void Move(Transform transform, Moover mover)
	{
		if (!transform.gameObject.activeSelf)
			return;
		if (Vector3.Distance (transform.position, Vector3.zero) < 500)
		{
			if (mover.miss || mover.Aim == null) 
			{
				transform.position += transform.forward * Time.deltaTime * 50;
			} 
			else
			{
				// Covers a fixed share of the remaining gap each frame; at 60 fps that is 10/60,
				// about 17%.
				transform.position = Vector3.Lerp(transform.position, mover.Aim.position, Time.deltaTime * 10);
			}
		}
	}
}
