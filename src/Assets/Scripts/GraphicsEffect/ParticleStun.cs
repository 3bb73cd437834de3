/*
 * Plays a stun effect without sound. Activate restarts the impact object, and 0.7 s later the
 * timer callback restarts the stars, which UpdateRotate spins. Stop hides both objects.
 */
using System;
using UnityEngine;
using CockFighter.Client;
using CockFighter;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter.Enumerators;

[Serializable]
public class ParticleStun : Shell
{
	public GameObject StunStars;
	public GameObject StunImpact;

	public bool disActivate {get;set;}
	public void StopTimers()
	{
		MM_Client.TimerManager.StopTimer(MoveShell);
		disActivate = true;
	}

	public void Activate(string side)
	{
		StunImpact.SetActive (false);
		StunImpact.SetActive (true);

		MM_Client.TimerManager.AddTimer (MoveShell, new object[]{ side }, 0.7f);
	}

	public void UpdateRotate()
	{
		if (StunStars != null && StunStars.activeSelf) 
		{
			// Turns at 150 degrees per second about the local z axis, which is 2.5 degrees in a
			// frame at 60 fps.
			StunStars.transform.Rotate(new Vector3(0,0,1),Time.deltaTime * 150);
		}
	}

	public void MoveShell(object[] param)
	{
		StunStars.SetActive (false);
		StunStars.SetActive (true);
	}

	public void Stop(string side, int num = 0, bool disa = false)
	{
		if (StunStars != null)
		{
			StunStars.SetActive (false);
			StunImpact.SetActive (false);
		}
	}
}
