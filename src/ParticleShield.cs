/*
 * Shows a shield and animates it opening or closing by scaling its x and z at 4 units per second,
 * leaving y alone. ShieldActivateDisactivate starts the animation through a timer, ShieldOnOff
 * runs it until a limit is reached, and StopTimers and DisActiv cut it short and hide the shield.
 */
using System;
using UnityEngine;
using CockFighter.Client;
using CockFighter;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter.Enumerators;

[Serializable]
public class ParticleShield
{
	public GameObject shield;

	/// <summary>
	/// Local positions for ShieldMoveTo, where target 1 selects head and any other value selects
	/// body.
	/// </summary>
	public Vector3 head;
	public Vector3 body;

	public void Activ()
	{

    }

	/// <summary>
	/// Unlike DisActiv, this stops the timer even when shield is null and leaves the shield sound
	/// alone.
	/// </summary>
	public void StopTimers()
	{
		if (shield != null)
		{
			shield.transform.localScale = new Vector3(1,shield.transform.localScale.y,1);
			shield.SetActive (false);
		}

		MM_Client.TimerManager.StopTimer(ShieldOnOff);
	}


	public void DisActiv()
	{
		if (shield != null) 
		{
			shield.transform.localScale = new Vector3(1,shield.transform.localScale.y,1);

			MM_Client.TimerManager.StopTimer(ShieldOnOff);

			MM_Client.SoundManager.RemoveTargerSfx(SFXCode.Shield_Use);

			shield.SetActive (false);
		}
    }

	public void ShieldMoveTo(int target)
	{
		if (target == 1) 
		{
			shield.transform.localPosition = head;
		} else
			shield.transform.localPosition = body;
	}

	/// <summary>
	/// The running animation is stopped first, so the new direction replaces any one in progress.
	/// The sound plays only when opening.
	/// </summary>
	public void ShieldActivateDisactivate(bool on)
	{
		if (on)
		{    
			MM_Client.SoundManager.PlaySound(SFXCode.Shield_Use, false, shield.transform);
		}

		shield.SetActive(true);

		MM_Client.TimerManager.StopTimer(ShieldOnOff);

		MM_Client.TimerManager.AddTimer(ShieldOnOff, new object[] { on }, 0f, true);
	}

	/// <summary>
	/// param[0] is true to open and false to close. Opening from 0 reaches the clamp at 1 in about
	/// 0.25 s. Closing ends by hiding the shield and resetting x and z to 1.
	/// </summary>
	void ShieldOnOff(object[] param)
	{
		if(shield == null)
		{
			MM_Client.TimerManager.StopTimer(ShieldOnOff);
			return;
		}
		if ((bool)param [0])
		{
			shield.transform.localScale += new Vector3 (Time.deltaTime * 4,0, Time.deltaTime * 4);

			if (shield.transform.localScale.x >= 1) 
			{
				shield.transform.localScale = new Vector3(1,shield.transform.localScale.y,1);
				MM_Client.TimerManager.StopTimer (ShieldOnOff);
			}
		} 
		else 
		{
			shield.transform.localScale -= new Vector3 (Time.deltaTime * 4, 0, Time.deltaTime * 4);

			if(shield.transform.localScale.x <= 0)
			{
				shield.transform.localScale = new Vector3(1,shield.transform.localScale.y,1);
				MM_Client.TimerManager.StopTimer (ShieldOnOff);
				shield.SetActive (false);
			}
		}
	}
}
