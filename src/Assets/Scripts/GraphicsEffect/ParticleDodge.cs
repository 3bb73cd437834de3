/*
 * Shows dust puffs for a dodge to the left or right. Activate plays the dodge sound, lights the
 * dust pair for that side and asks the shared timer manager to call MoveShell one second later.
 * MoveShell then hides the same side through Stop. StopTimers cancels a pending callback.
 */
using System;
using UnityEngine;
using CockFighter.Client;
using CockFighter;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter.Enumerators;

[Serializable]
public class ParticleDodge : Shell
{
	public GameObject DustL;
	public GameObject LegDustL;
	public GameObject DustR;
	public GameObject LegDustR;

	public bool disActivate {get;set;}
	public void StopTimers()
	{
		MM_Client.TimerManager.StopTimer(MoveShell);
		disActivate = true;
	}

	public void Activ()
	{
		// Lights all four objects only while the app is in the game state, and skips any that are
		// unassigned.
		if (MM_Client.StateManager.AppState == ApplicationState.STATE_GAME) 
		{
			if (DustL != null)
				DustL.SetActive (true);
			if(LegDustL != null)
				LegDustL.SetActive (true);
			
			if(DustR != null)
				DustR.SetActive (true);
			if(LegDustR != null)
				LegDustR.SetActive (true);
		}
	}

	public void Activate(string side)
	{
		MM_Client.SoundManager.PlaySound(SFXCode.DodgeLeft_Right,false,DustL.transform,0);

		// Any side other than "L" selects the right-hand pair, both here and in Stop.
		if (side == "L") {
			DustL.SetActive (true);
			LegDustL.SetActive (true);
		} else {
			DustR.SetActive (true);
			LegDustR.SetActive (true);
		}

		MM_Client.TimerManager.AddTimer (MoveShell, new object[]{ side }, 1f);

	}

	public void MoveShell(object[] param)
	{
		Stop ((string)param [0]);
	}

	public void Stop(string side, int num = 0, bool disa = false)
	{
		if (side == "L") {
			DustL.SetActive (false);
			LegDustL.SetActive (false);
		} else {
			DustR.SetActive (false);
			LegDustR.SetActive (false);
		}
	}
	public void DisActiv()
	{
		if (DustL != null)
			DustL.SetActive (false);
		if (LegDustL != null)
			LegDustL.SetActive (false);

		if (DustR != null)
			DustR.SetActive (false);
		if (LegDustR != null)
			LegDustR.SetActive (false);
    }
	
}
