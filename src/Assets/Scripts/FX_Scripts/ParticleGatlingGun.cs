/*
 * Drives the gatling gun's effects and damage. Activate shows the shell and smoke. Outside a fight
 * it also starts WaitS, which repeats a firing sound on the GattlingGun move's timing for a small
 * bird. In a fight, ActivateFire aims the guns at the first hit, and WaitFire later starts a
 * repeating GattlingFire timer. Each tick reads opp.hit[GattlingFireNum], places a jittered
 * impact, applies damage for non-miss hits and advances the shared cursor. DisActivate(true)
 * pauses those timers and hides the gun for a stun, StunOff resumes them, and a plain DisActivate
 * sets disActivate so no step runs again.
 */
using System;
using UnityEngine;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter;
using Enumerators = CockFighter.Enumerators;
using static CockFighter.Client.MM_Client;

[Serializable]
public class ParticleGatlingGun : Shell
{
	public bool disActivate
	{
        get;
        set;
    }
    public Transform[] guns;
    public GameObject shell;
    public GameObject gunSmoke;
    public Transform impactsParent;
    public Transform[] impacts;
    /// <summary>
    /// Next slot in impacts; it wraps to 0 when it reaches the array length.
    /// </summary>
    int impactsNum;
    /// <summary>
    /// Index into opp.hit for the next tick. ActivateFire and WaitS reset it to 0, and each tick
    /// that fires advances it.
    /// </summary>
    int GattlingFireNum;
    bool stun;

    public void StopTimers()
    {
        TimerManager.StopTimer(WaitFire);
        disActivate = true;
    }

    public void Activate(string side)
    {
        if (!disActivate)
        {
            shell.SetActive(true);
            gunSmoke.SetActive(true);
            impactsNum = 0;
            // The sound-only sequence runs only when no fight is active. In a fight, ActivateFire
            // drives firing instead.
            if (!GameManager.IsFighting)
            {
                TimerManager.AddTimer(WaitS, null, 0.5f);
            }
        }
    }
    void WaitS (object[] param)
    {
        if (!disActivate)
        {
            if (!GameManager.IsFighting)
            {
                GattlingFireNum = 0;
                // Passes the move's HitCount - 1 to AddTimer together with its TimeHit.
                TimerManager.AddTimer(GattlingFireS, new object[0], (Move.GetMoveType(Enumerators.MoveType.GattlingGun.ToString(), Enumerators.BirdType.SmallBird).TimeHit), false, false, 0, (Move.GetMoveType(Enumerators.MoveType.GattlingGun.ToString(), Enumerators.BirdType.SmallBird).HitCount - 1), true);
            }
        }
    }
    void GattlingFireS(object[] param)
    {
        if (!disActivate)
        {
            SoundManager.PlaySound(Enumerators.SFXCode.GatlingGun_Fire_One, false, shell.transform, 0f, true);
            GattlingFireNum++;
        }
    }

    public void ActivateFire (string tag, int i, ParticlesTransform pt, Operation opp)
    {
        if (!disActivate)
        {
            GattlingFireNum = 0;
            TimerManager.StopTimer(WaitFire);
            // Restarts any pending WaitFire first, then aims every gun at hit 0's aim point.
            GunsRotate(GameManager.GetAim(pt.point, opp.hit[GattlingFireNum].miss, opp.hit[GattlingFireNum].side, opp.target, opp.hit[GattlingFireNum].aim).position);
            // Delays the firing sequence 0.3 past opp.waitHit. WaitFire then passes opp.hit.Length
            // - 1, the last valid index, when it starts GattlingFire.
            TimerManager.AddTimer(WaitFire, new object[] { tag, i, pt, opp }, opp.waitHit + 0.3f);
        }
    }
    void WaitFire(object[] param)
    {
        if (!disActivate)
        {
            string tag = (string)param[0];
            int i = (int)param[1];
            ParticlesTransform pt = (ParticlesTransform)param[2];
            Operation opp = (Operation)param[3];
            TimerManager.AddTimer(GattlingFire, new object[] { tag, i, pt, opp }, opp.hitTiming, false, false, 0, (opp.hit.Length - 1), true);
        }
    }
    /// <summary>
    /// param holds tag, index, ParticlesTransform and Operation, in the order ActivateFire packed
    /// them.
    /// </summary>
    void GattlingFire(object[] param)
    {
        if (!disActivate)
        {
            int i = (int)param[1];
            Operation opp = (Operation)param[3];
            ParticlesTransform pt = (ParticlesTransform)param[2];
            // While the shell is hidden, for example after Stop or a stun hide, damage is still
            // applied for non-miss hits but no impact or sound plays.
            if (!shell.activeSelf)
            {
                if (!opp.hit[GattlingFireNum].miss)
                {
                    UnityEngine.Transform aim = GameManager.GetAim(pt.point, opp.hit[GattlingFireNum].miss, opp.hit[GattlingFireNum].side, opp.target, opp.hit[GattlingFireNum].aim);
                    GameManager.GetDamage((string)param[0], opp.hit[GattlingFireNum].damage, opp.hit[GattlingFireNum].side, aim.position, opp.hit[GattlingFireNum].ko, opp.hit[GattlingFireNum].stun);
                }
                GattlingFireNum++;
            }
            else
            {
                // Wraps the impact cursor. With 3 impacts, slots run 0, 1, 2, 0 and so on.
                if (impacts.Length <= impactsNum)
                {
                    impactsNum = 0;
                }
                // A null impact slot skips the hit, and neither cursor advances.
                if (impacts[impactsNum] != null)
                {
                    impacts[impactsNum].transform.SetParent(null);
					Transform aim = GameManager.GetAim(pt.point, opp.hit[GattlingFireNum].miss, opp.hit[GattlingFireNum].side, opp.target, opp.hit[GattlingFireNum].aim);
                    impacts[impactsNum].transform.position = new Vector3(aim.position.x + UnityEngine.Random.Range(-1f, 1f), aim.position.y + UnityEngine.Random.Range(-1f, 1f), aim.position.z + UnityEngine.Random.Range(-1f, 1f));
                    SoundManager.PlaySound(Enumerators.SFXCode.GatlingGun_Fire_One, false, pt.transform, 0f, true);
                    if (!opp.hit[GattlingFireNum].miss)
					{
						impacts[impactsNum].gameObject.SetActive(false);
						impacts[impactsNum].gameObject.SetActive(true);
						GameManager.GetDamage((string)param[0], opp.hit[GattlingFireNum].damage, opp.hit[GattlingFireNum].side, aim.position, opp.hit[GattlingFireNum].ko, opp.hit[GattlingFireNum].stun);
                    }
                    GattlingFireNum++;
                    impactsNum++;
                }
            }
        }
    }

    void GunsRotate(Vector3 aimPos)
    {
        if (disActivate)
        {
            return;
        }
        for (int i = 0; i < guns.Length; i++)
        {
            Vector3 vector = aimPos - guns[i].transform.position;
            Quaternion quat = Quaternion.LookRotation(vector);
            guns[i].transform.rotation = quat;
        }
    }

    public void MoveShell(object[] param)
    {

    }

    /// <summary>
    /// Does nothing once disabled. Otherwise it stops WaitFire, hides the gun and returns every
    /// impact to impactsParent.
    /// </summary>
    public void Stop(string side, int num = 0, bool disa = false)
    {
        if (!disActivate)
        {
            if (shell != null)
            {
                TimerManager.StopTimer(WaitFire);
                shell.SetActive(false);
                gunSmoke.SetActive(false);
                for (int i = 0; i < impacts.Length; i++)
                {
                    impacts[i].SetParent(impactsParent);
                    impacts[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void StunOff ()
    {
        stun = false;
        TimerManager.PauseTimer(WaitFire, false);
        TimerManager.PauseTimer(this.GattlingFire, false);
        if (shell != null)
        {
            shell.SetActive(true);
            gunSmoke.SetActive(true);
        }
    }

    /// <summary>
    /// stun true pauses both timers and returns without setting disActivate, so StunOff can resume
    /// them later.
    /// </summary>
    public void DisActivate(bool stun = false)
    {
        if (stun)
        {
            TimerManager.PauseTimer(WaitFire, true);
            TimerManager.PauseTimer(this.GattlingFire, true);
            shell.SetActive(false);
            gunSmoke.SetActive(false);
            return;
        }
        shell.SetActive(false);
        gunSmoke.SetActive(false);
        // When impacts is null this returns before disActivate is set.
        if (impacts == null)
        {
            return;
        }
		if (!stun)
		{
			disActivate = true;
		}
        TimerManager.StopTimer(WaitFire);
        for (int i = 0; i < impacts.Length; i++)
        {
            impacts[i].SetParent(impactsParent);
            impacts[i].gameObject.SetActive(false);
        }
    }
}
