/*
 * Runs a six-slot missile volley. Each Activate call aims the guns at the current shell's target
 * and parks that shell on one of two launch points. It then schedules WaitActivate 0.01 s later to
 * detach the shell and launch it, and only there does the launch cursor n advance. UpdateMove
 * flies every visible shell each frame. Stop retires shells in order through a second cursor s, or
 * by explicit index, and spawns an explosion near the target. Once the shared disActivate flag is
 * set, no new launches happen.
 */
using System;
using UnityEngine;
using CockFighter.Client;
using CockFighter;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter.Enumerators;

[Serializable]
public class ParticleMissile : Shell
{
	public Transform[] guns;
	public Transform[] shellPoint;
	public GameObject[] shell;
	public GameObject[] explosion;

	/// <summary>
	/// Launch cursor into shell, explosion and shellPosition. WaitActivate wraps it after 5, so it
	/// cycles 0 to 5.
	/// </summary>
	private int n = 0;
	/// <summary>
	/// Stop cursor used when Stop gets no index. It walks forward to the next visible shell and
	/// wraps back to 0 after 5.
	/// </summary>
	private int s = 0;

	/// <summary>
	/// Local offset of each shell under its launch point, recorded whenever Activate finds the
	/// shell still parented, so a flown shell can be put back.
	/// </summary>
	private Vector3[] shellPosition = new Vector3[6];

	public bool disActivate { get; set; }

	public void SetToZero()
	{
		n = 0;
		s = 0;
	}

	/// <summary>
	/// Only raises the flag, so a WaitActivate already queued on the timer returns without
	/// launching.
	/// </summary>
	public void StopTimers()
	{
		disActivate = true;
	}

	/// <summary>
	/// Timer callback from Activate, where param[0] is the side string handed to the shell's
	/// Moover. Because n moves only here, the slot prepared in Activate is the one launched.
	/// </summary>
	public void WaitActivate(object[] param)
	{
		if (disActivate)
			return;
		string side = (string)param [0];

		explosion [n].SetActive (false);
		shell [n].transform.SetParent (null);
		MM_Client.SoundManager.PlaySound(SFXCode.MissileFire,false,shell[n].transform,0);
		// Keeps only the yaw, so the missile leaves level.
		shell [n].transform.eulerAngles = new Vector3 (0, shell [n].transform.eulerAngles.y, 0);
		shell [n].transform.localScale = Vector3.one;
		shell [n].SetActive (true);
		shell [n].GetComponentInChildren<Moover> ().Activate (side);
		n++;

		if (n > 5)
			n = 0;
	}

	public void Activate(string side)
	{
		if (!disActivate)
		{
			// With no Aim the guns keep their current rotation.
			if (shell [n].GetComponentInChildren<Moover> ().Aim != null) 
			{
				GunsRotate(shell [n].GetComponentInChildren<Moover> ().Aim.position);
			}

			// A detached shell is back from an earlier flight. It returns to shellPoint[n % 2],
			// even slots on the first point and odd slots on the second, at its recorded offset.
			if (shell [n].transform.parent == null)
			{
				shell [n].transform.SetParent (shellPoint[n % 2]);
				shell [n].transform.localPosition = shellPosition [n];
			}
			else
				shellPosition [n] = shell [n].transform.localPosition;

			shell [n].SetActive (false);
			shell [n].transform.localEulerAngles = Vector3.zero;
			MM_Client.TimerManager.AddTimer(WaitActivate, new object[]{side}, 0.01f);
		}
	}

	private void GunsRotate(Vector3 aimPos)
	{
		for (int i = 0; i < guns.Length; ++i)
		{
			Vector3 relativePos = aimPos - guns[i].transform.position;
			Quaternion rotation = Quaternion.LookRotation(relativePos);
			guns[i].transform.rotation = rotation;		
		}
	}

	public void UpdateMove()
	{
		for(int i = 0; i < shell.Length; ++i)
		Move (shell [i].transform, shell [i].GetComponentInChildren<Moover>());
	}

	void Move(Transform transform, Moover mover)
	{
		if (!transform.gameObject.activeSelf)
			return;
		// Shells over 500 units from the origin are no longer moved. A missed or targetless shell
		// flies straight at 50 units per second. Otherwise it closes deltaTime*10 of the remaining
		// gap each frame, about 0.17 at 60 fps.
		if (Vector3.Distance (transform.position, Vector3.zero) < 500)
		{
			if (mover.miss || mover.Aim == null) 
			{
				transform.position += transform.forward * Time.deltaTime * 50;
			} 
			else
			{
				transform.position = Vector3.Lerp(transform.position, mover.Aim.position, Time.deltaTime * 10);
			}
		}
	}

	public void MoveShell(object[] param)
	{

	}

	public void Stop(string side, int num = -1, bool disa = false)
	{
		// With num -1 the cursor picks the shell, and an inactive slot below 5 is skipped by
		// moving s on and recursing. For example, s=2 with shells 2 and 3 hidden stops shell 4 and
		// leaves s at 5.
		if (num == -1) 
		{
			if (s < 6 && shell [s] != null && shell [s].activeSelf) 
			{
				shell [s].SetActive (false);

				// No explosion when the shell missed, had no target, or disa is set.
				if (shell [s].GetComponentInChildren<Moover> ().Aim != null && !shell [s].GetComponentInChildren<Moover> ().miss && !disa) {
					explosion [s].SetActive (true);
					explosion [s].transform.SetParent (null);
					explosion [s].transform.position = GetRandPosition( shell [s].GetComponentInChildren<Moover> ().Aim.position );
				}

				shell [s].transform.SetParent (shellPoint[s % 2]);
				shell [s].transform.localPosition = shellPosition [s];
			}
			else
			if(s!=5)
			{
				s++;
				Stop(string.Empty,-1,false);
				return;
			}
			s++;
		}
		else
		if (shell [num] != null && shell [num].activeSelf) {
			shell [num].SetActive (false);

			if (shell [num].GetComponentInChildren<Moover> ().Aim != null && !shell [num].GetComponentInChildren<Moover> ().miss && !disa) {
				explosion [num].SetActive (true);
				explosion [num].transform.SetParent (null);
				explosion [num].transform.position = GetRandPosition( shell [num].GetComponentInChildren<Moover> ().Aim.position );
			}

			shell [num].transform.SetParent (shellPoint[num % 2]);
			shell [num].transform.localPosition = shellPosition [num];
		}
		if (s > 5)
			s = 0;
	}

	Vector3 GetRandPosition(Vector3 position)
	{
		return new Vector3
			(
				position.x + UnityEngine.Random.Range(-0.1f,0.1f),
				position.y + UnityEngine.Random.Range(-0.1f,0.1f),
				position.z + UnityEngine.Random.Range(-0.1f,0.1f)
			);
	}

	/// <summary>
	/// Resets both cursors, then calls Stop once per explosion with disa set. This hides and
	/// re-parents shells without exploding, then parks each explosion hidden on the first launch
	/// point.
	/// </summary>
	public void DisActivate()
	{
		SetToZero ();
		disActivate = true;
		for (int i = 0;i < explosion.Length; i++) {
			Stop(i.ToString(),-1, true);
			explosion[i].transform.SetParent(shellPoint[0]);
			explosion[i].SetActive(false);
		}
	}

}
