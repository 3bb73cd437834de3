/*
 * Drives the effects of a two-barrel cannon. Activate fires from the left or right muzzle: it
 * restarts the fire and smoke effects, places a one-shot projectile at the muzzle, detaches it
 * into the world, starts its Moover and turns the guns toward its aim. Stop lands a shot: it hides
 * the muzzle fire, hands the smoke to WaitSmoke through the timer, shows a jittered explosion at
 * the aim for a non-miss hit, and returns the projectile to the muzzle. Activate and Stop each
 * walk the two-slot pools with their own cursor, so Stop only finds the shot an Activate launched
 * if calls pair up in order. Once disActivate is set, Activate does nothing and Stop shows no
 * explosions.
 */
using System;
using UnityEngine;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter;
using Enumerators = CockFighter.Enumerators;
using static CockFighter.Client.MM_Client;

[Serializable]
public class ParticleCannon : Gun, Shell
{
	public bool disActivate
	{
        get;
        set;
    }
    public Transform[] guns;
    public GameObject cannonFireL;
    public GameObject cannonSmokeL;
    public GameObject cannonFireR;
    public GameObject cannonSmokeR;
    public GameObject[] cannonFireOneShot;
    public GameObject[] explosion;
    /// <summary>
    /// Slot in cannonFireOneShot and explosion that the next Activate uses; only 0 and 1 are ever
    /// reached.
    /// </summary>
    int n;
    /// <summary>
    /// Slot that the next Stop lands. It advances independently of n, so the Nth Stop handles the
    /// Nth Activate's projectile.
    /// </summary>
    int s;
    Vector3[] shellPosition = new Vector3[2];

	public void SetToZero()
	{
		n = 0;
		s = 0;
	}

    public void StopTimers()
    {
        TimerManager.StopTimer(WaitSmoke);
        TimerManager.StopTimer(WaitSmoke);
        disActivate = true;
    }

    /// <summary>
    /// Any side other than "L" fires from the right muzzle.
    /// </summary>
    public void Activate (string side)
	{
        if (!disActivate)
        {
            if (side == "L")
            {
                SoundManager.PlaySound(Enumerators.SFXCode.Cannon_Fire, false, cannonFireL.transform);
                // Turning each effect off and then on again makes it start over even if it is
                // still playing from the last shot.
                cannonFireL.SetActive(false);
                cannonSmokeL.SetActive(false);
                cannonFireL.SetActive(true);
                cannonSmokeL.SetActive(true);
                // Hides the explosion this slot showed the last time it landed, because the slot
                // is about to be reused.
                explosion[n].SetActive(false);
                cannonFireOneShot[n].SetActive(false);
                cannonFireOneShot[n].SetActive(true);
                // Parenting with worldPositionStays false and zeroing the local pose puts the
                // projectile exactly on the muzzle. Unparenting afterwards keeps that world pose,
                // so later muzzle motion does not drag the shot.
                cannonFireOneShot[n].transform.SetParent(cannonFireL.transform, false);
                cannonFireOneShot[n].transform.transform.localRotation = Quaternion.identity;
                cannonFireOneShot[n].transform.localPosition = Vector3.zero;
                cannonFireOneShot[n].transform.SetParent(null);

                // Once unparented, localScale is the world scale, so this undoes any scale picked
                // up from the muzzle.
                cannonFireOneShot[n].transform.localScale = Vector3.one;
                cannonFireOneShot[n].GetComponentInChildren<Moover>().Activate(side);
                if (cannonFireOneShot[n].GetComponentInChildren<Moover>().Aim != null)
                {
                    GunsRotate(cannonFireOneShot[n].GetComponentInChildren<Moover>().Aim.position);
                }
            }
            else
            {
                SoundManager.PlaySound(Enumerators.SFXCode.Cannon_Fire, false, cannonFireR.transform);
                cannonFireR.SetActive(false);
                cannonSmokeR.SetActive(false);
                cannonFireR.SetActive(true);
                cannonSmokeR.SetActive(true);
                explosion[n].SetActive(false);

                cannonFireOneShot[n].SetActive(false);
                cannonFireOneShot[n].SetActive(true);
                cannonFireOneShot[n].transform.SetParent(cannonFireR.transform, false);
                cannonFireOneShot[n].transform.transform.localRotation = Quaternion.identity;
                cannonFireOneShot[n].transform.localPosition = Vector3.zero;
                cannonFireOneShot[n].transform.SetParent(null);

                cannonFireOneShot[n].transform.localScale = Vector3.one;
                cannonFireOneShot[n].GetComponentInChildren<Moover>().Activate(side);
                if (cannonFireOneShot[n].GetComponentInChildren<Moover>().Aim != null)
                {
                    GunsRotate(cannonFireOneShot[n].GetComponentInChildren<Moover>().Aim.position);
                }
               
            }
            // Alternates the slot. For example, shots fire from slots 0, 1, 0 and 1 in turn.
            n++;
            if (n > 1)
            {
                n = 0;
            }
        }
    }

    /// <summary>
    /// num is never read. disa true suppresses the explosion, which DisActivate uses to return both
    /// projectiles quietly.
    /// </summary>
    public void Stop (string side, int num = 0, bool disa = false)
	{
		if (side == "L")
		{
			// Only the left branch resets the guns to identity rotation.
			for (int i = 0; i < guns.Length; i++)
			{
				guns [i].transform.rotation = Quaternion.identity;
			}
			// When this slot has no explosion object, the whole landing is skipped, but s still
			// advances below.
			if (explosion[s] != null)
			{
				cannonFireL.SetActive(false);
				TimerManager.AddTimer (WaitSmoke, new object[]{ cannonSmokeL }, 1f);
				// An explosion appears only if the shot has an aim, is not a miss, is not forced
				// by disa and the cannon is not disabled.
				if (cannonFireOneShot [s].GetComponentInChildren<Moover> ().Aim != null && !cannonFireOneShot [s].GetComponentInChildren<Moover> ().miss && !disa && !disActivate) {
					explosion [s].SetActive (true);
					explosion [s].transform.SetParent (null);
					explosion [s].transform.position = GetRandPosition (cannonFireOneShot [s].GetComponentInChildren<Moover> ().Aim.position);
				}
				cannonFireOneShot[s].SetActive(false);
				// Reparents with a zero local pose so the projectile sits on the muzzle again for
				// its next use.
				cannonFireOneShot[s].transform.SetParent(cannonFireL.transform, false);
				cannonFireOneShot[s].transform.transform.localPosition = Vector3.zero;
				cannonFireOneShot[s].transform.transform.localRotation = Quaternion.identity;
			}
		}
		else
		{
			if (explosion[s]!=null)
			{
				
				cannonFireR.SetActive(false);
				TimerManager.AddTimer(WaitSmoke, new object[]{cannonSmokeR},1f);
				if (cannonFireOneShot[s].GetComponentInChildren<Moover>().Aim != null && !cannonFireOneShot[s].GetComponentInChildren<Moover>().miss && !disa && !disActivate)
				{
					explosion[s].SetActive(true);
					explosion[s].transform.SetParent(null);
					explosion[s].transform.position = GetRandPosition (cannonFireOneShot[s].GetComponentInChildren<Moover>().Aim.position);
				}
				cannonFireOneShot[s].SetActive(false);
				cannonFireOneShot[s].transform.SetParent(cannonFireR.transform, false);
				cannonFireOneShot[s].transform.transform.localPosition = Vector3.zero;
				cannonFireOneShot[s].transform.transform.localRotation = Quaternion.identity;
			}
		}
		s++;
		if (s > 1)
		{
			s = 0;
		}
	}

    void GunsRotate (Vector3 aimPos)
    {
        for (int i = 0; i < guns.Length; i++)
        {
            Vector3 vector = aimPos - guns[i].transform.position;
            Quaternion quat = Quaternion.LookRotation(vector);
            guns[i].transform.rotation = quat;
        }
    }

    /// <summary>
    /// Each axis moves independently by up to 0.1. For example, (1,2,3) lands somewhere between
    /// (0.9,1.9,2.9) and (1.1,2.1,3.1).
    /// </summary>
    Vector3 GetRandPosition (Vector3 position)
    {
        return new Vector3 (position.x + UnityEngine.Random.Range (-0.1f, 0.1f), position.y + UnityEngine.Random.Range (-0.1f, 0.1f), position.z + UnityEngine.Random.Range (-0.1f, 0.1f));
    }

    public void UpdateMove ()
    {
        for (int i = 0; i < cannonFireOneShot.Length; i++)
        {
            Move (cannonFireOneShot[i].transform, cannonFireOneShot[i].GetComponentInChildren<Moover>());
        }
    }

    public void MoveShell (object[] param)
    {
         
    }

    /// <summary>
    /// param[0] is the smoke object given to AddTimer in Stop.
    /// </summary>
    public void WaitSmoke (object[] param)
    {
        if ((GameObject)param [0] != null)
			(( GameObject)param[0]).SetActive(false);
    }

    /// <summary>
    /// SetToZero makes s 0, so Stop("L") lands slot 0 (s becomes 1) and Stop("R") lands slot 1 (s
    /// returns to 0). Both pass disa true, so no explosion shows. Both explosions are then parked
    /// under the first projectile.
    /// </summary>
    public void DisActivate ()
    {
        SetToZero();
        Stop("L", 0, true);
        Stop("R", 0, true);
        cannonSmokeR.SetActive(false);
        cannonSmokeL.SetActive(false);
        explosion[1].SetActive(false);
        explosion[1].transform.SetParent(cannonFireOneShot[0].transform);
        explosion[0].SetActive(false);
        explosion[0].transform.SetParent(cannonFireOneShot[0].transform);
        TimerManager.StopTimer(WaitSmoke);
        disActivate = true;
    }
}
