/*
 * Plays a knockout effect. Activate restarts the impact object and plays the KO sound at the
 * stars. After 0.7 s, MoveShell restarts the stars, which UpdateRotate spins each frame. Stop
 * hides both objects, and StopTimers cancels a pending restart.
 */
using System;
using UnityEngine;
using CockFighter.Client;
using CockFighter;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter.Enumerators;

[Serializable]
public class ParticleKO : Shell
{
	public GameObject KOCameraPos;
	public GameObject KOStars;
	public GameObject KOImpact;

	public bool disActivate {get;set;}
	public void StopTimers()
	{
		MM_Client.TimerManager.StopTimer(MoveShell);
		disActivate = true;
	}

	public void Activate(string side)
	{
		// Turning it off first makes its enable-time behaviour run again, even if it was still
		// active.
		KOImpact.SetActive (false);
		KOImpact.SetActive (true);

		MM_Client.SoundManager.PlaySound(SFXCode.KO, false, KOStars.transform);

		MM_Client.TimerManager.AddTimer (MoveShell, new object[]{ side }, 0.7f);
	}

	public void UpdateRotate()
	{
		if (KOStars != null && KOStars.activeSelf) 
		{
			KOStars.transform.Rotate(new Vector3(0,0,1),Time.deltaTime * 150);
		}
	}

	public void MoveShell(object[] param)
	{
		KOStars.SetActive (false);
		KOStars.SetActive (true);
	}

	public void Stop(string side, int num = 0, bool disa = false)
	{
		KOStars.SetActive (false);
		KOImpact.SetActive (false);
	}
}
