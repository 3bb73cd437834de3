/*
 * Shows a destruction effect. Activate plays the destruction sound at the main explosion, then
 * switches on every listed element and the main explosion. Stop switches them all off again. No
 * timer is scheduled, so the effect stays visible until Stop is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CockFighter.Client;
using CockFighter;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter.Enumerators;

[Serializable]
public class ParticleDestruction : Shell
{
	public List<GameObject> DestructionElements;
	public GameObject particleExplosion;
	public GameObject particleMainExplosion;

	public bool disActivate { get; set; }
	
	public void StopTimers()
	{
		disActivate = true;
	}

	public void Activate(string side)
	{
		MM_Client.SoundManager.PlaySound(SFXCode.Destruction, false, particleMainExplosion.transform);

		foreach (GameObject G in DestructionElements)
		{
			G.SetActive (true);
		}
		particleMainExplosion.SetActive (true);
	}

	public void MoveShell(object[] param)
	{

	}

	public void Stop(string side, int num = 0, bool disa = false)
	{
		foreach (GameObject G in DestructionElements) {
			G.SetActive (false);
		}
		particleMainExplosion.SetActive (false);
	}
}
