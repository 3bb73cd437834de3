/*
 * Drives paired left and right machine guns that fire pooled shots. Activate fills the pools once
 * through SetShots, aims the guns and schedules every shot at 1/18 second intervals, alternating
 * right and left. Each scheduled private Activate resets its shot, starts its Moover and shows it
 * a moment later through ShowShell. UpdateMove flies the active shots each frame, and Stop lands a
 * shot by placing the next impact at its aim and returning it to its parent. A stun pauses the
 * scheduled shots and StunOff resumes them. A full DisActivate returns everything and sets
 * disActivate.
 */
using System;
using UnityEngine;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter;
using Enumerators = CockFighter.Enumerators;
using static CockFighter.Client.MM_Client;

[Serializable]
public class ParticleMachineGun : Shell
{
	public bool disActivate
	{
        get;
        set;
    }
    public Transform[] guns;
    public GameObject shellR;
    public GameObject shellL;
    public Transform parentShotsR;
    public Transform parentShotsL;
    public Transform[] ShotsR;
    public Transform[] ShotsL;
    public Transform parentImpacts;
    Transform[] Impacts;
    /// <summary>
    /// Count of right landings since the last Activate. nR + nL picks the next impact slot.
    /// </summary>
    int nR;
    int nL;
    /// <summary>
    /// Scheduling counters for right and left. Their sum gives each shot's order and its delay.
    /// </summary>
    int nAR;
    int nAL;
    bool stun = false;

    public void StopTimers()
    {
        TimerManager.StopTimer(Activate);
        TimerManager.StopTimer(Activate);
        disActivate = true;
    }

    /// <summary>
    /// Runs only while Impacts is null, so the arrays are built once from the parents' children.
    /// The loop counts parentShotsL, so both shot parents are expected to have the same number of
    /// children.
    /// </summary>
    public void SetShots()
    {
        if (Impacts == null)
        {
            Impacts = new Transform[parentImpacts.childCount];
            ShotsR = new Transform[parentShotsR.childCount];
            ShotsL = new Transform[parentShotsL.childCount];
            for (int i = 0; i < parentImpacts.childCount; i++)
            {
                Impacts[i] = parentImpacts.GetChild(i);
            }
            for (int i = 0; i < parentShotsL.childCount; i++)
            {
                ShotsR[i] = parentShotsR.GetChild(i);
                ShotsL[i] = parentShotsL.GetChild(i);
            }
        }
    }

    public void Activate(string side)
    {
        if (!disActivate)
        {
            shellR.SetActive(false);
            shellL.SetActive(false);
            shellR.SetActive(true);
            shellL.SetActive(true);
            SetShots();
            for (int i = 0; i < Impacts.Length; i++)
            {
                Impacts[i].gameObject.SetActive(false);
            }
            // Example: for i = 0, the right shot gets order 0 and delay 0. The left shot gets
            // order 1 and a delay of 1/18, about 0.056. For i = 1 the delays are 2/18 and 3/18, so
            // shots alternate sides every 1/18.
            nAR = nAL = 0;
            if (ShotsR[0].GetComponent<Moover>().Aim != null)
            {
                GunsRotate(ShotsR[0].GetComponent<Moover>().Aim.position);
            }
            for (int i = 0; i < ShotsR.Length; i++)
			{
                ShotsR[i].SetParent(parentShotsR);
                ShotsL[i].SetParent(parentShotsL);
                TimerManager.AddTimer(Activate, new object[] { ShotsR[i], "R", nAR + nAL }, (nAR + nAL) / 18f);
                nAR++;
                TimerManager.AddTimer(Activate, new object[] { ShotsL[i], "L", nAR + nAL }, (nAR + nAL) / 18f);
                nAL++;
			}
			// Resets the landing counters so this volley's impacts start from slot 0.
			nR = nL = 0;
        }
    }
    /// <summary>
    /// param holds the shot Transform, its side and its order, as packed by the public Activate.
    /// </summary>
    void Activate(object[] param)
    {
        if ((Transform)param[0] == null)
        {
            return;
        }
        if (!disActivate)
        {
            Moover mover = ((Transform)param[0]).GetComponent<Moover>();
            SoundManager.PlaySound(Enumerators.SFXCode.MachineGun_Fire_One, false, ((Transform)param[0]).transform, 0f, true);
            ((Transform)param[0]).gameObject.SetActive(false);
            ((Transform)param[0]).localPosition = Vector3.zero;
            ((Transform)param[0]).localRotation = Quaternion.identity;
            // The shot is hidden, reset to its parent's origin, and shown and detached 0.01 later
            // by ShowShell.
            TimerManager.AddTimer(ShowShell, new object[] { ((Transform)param[0]).gameObject }, 0.01f);
            mover.Activate((string)param[1]);
        }
    }
    void ShowShell(object[] param)
    {
        if ((GameObject)param[0] == null)
        {
            return;
        }
        if (!disActivate)
        {
            ((GameObject)param[0]).SetActive(true);
			((GameObject)param[0]).transform.SetParent(null);
        }
    }

    void GunsRotate(Vector3 aimPos)
    {
        for (int i = 0; i < guns.Length; i++)
        {
            Vector3 vector = aimPos - guns[i].transform.position;
            Quaternion quat = Quaternion.LookRotation(vector);
            guns[i].transform.rotation = quat;
        }
    }

    public void UpdateMove()
    {
        for (int i = 0; i < ShotsR.Length; i++)
        {
            Move(ShotsR[i].transform, ShotsR[i].GetComponent<Moover>());
            Move(ShotsL[i].transform, ShotsL[i].GetComponent<Moover>());
        }
    }

    /// <summary>
    /// Inactive shots are skipped.
    /// </summary>
    void Move (Transform transform, Moover mover)
    {
        if (!transform.gameObject.activeSelf)
        {
            return;
        }
        // Shots only move while within 500 units of the world origin. Beyond that they stay where
        // they are.
        if (Vector3.Distance(transform.position, Vector3.zero) < 500f)
        {
            // A miss or a missing aim flies straight forward at 50 units per second.
            if (mover.miss || mover.Aim == null)
            {
                transform.position = transform.position + (transform.forward * Time.deltaTime * 50);
            }
            else
            {
                // Covers deltaTime*10 of the remaining gap each frame. At 60 fps that is about 1/6
                // of the distance.
                transform.position = Vector3.Lerp(transform.position, mover.Aim.position, Time.deltaTime * 10);
            }
        }
    }

    public void MoveShell(object[] param)
    {

    }

    /// <summary>
    /// An empty side only hides both shells. "R" or "L" needs a valid num, because the default of
    /// -1 is not an index.
    /// </summary>
    public void Stop (string side, int num = -1, bool disa = false)
	{
        if (side == string.Empty)
        {
            if (shellR != null)
            {
                shellR.SetActive(false);
                shellL.SetActive(false);
            }
        }
        else if (side == "R")
        {
            if (!disa && !disActivate)
            {
                // nR + nL counts landings, so each landed shot takes the next impact. Impacts
                // needs at least as many entries as shots that land.
                Impacts[nR + nL].gameObject.SetActive (true);
                Impacts[nR + nL].gameObject.transform.SetParent(null);
                if (ShotsL[num].GetComponent<Moover>().Aim != null)
                {
                    Impacts[nR + nL].gameObject.transform.position = GetRandPosition(ShotsL[num].GetComponent<Moover>().Aim.position);
                }
            }
			ShotsR[num].gameObject.SetActive(false);
			ShotsR[num].SetParent(parentShotsR);
			ShotsR[num].localPosition = Vector3.zero;
			ShotsR[num].localRotation = Quaternion.identity;
			nR++;
        }
        else if (side == "L")
        {
            if (!disa && !disActivate)
            {
                Impacts[nR + nL].gameObject.SetActive(true);
                Impacts[nR + nL].gameObject.transform.SetParent(null);
                if (ShotsL[num].GetComponent<Moover>().Aim != null)
                {
                    Impacts[nR + nL].gameObject.transform.position = GetRandPosition(ShotsL[num].GetComponent<Moover>().Aim.position);
                }
            }
			ShotsL[num].gameObject.SetActive(false);
			ShotsL[num].SetParent(parentShotsL);
			ShotsL[num].localPosition = Vector3.zero;
			ShotsL[num].localRotation = Quaternion.identity;
			nL++;
        }
    }

    Vector3 GetRandPosition(Vector3 position)
    {
        return new Vector3(position.x + UnityEngine.Random.Range(-0.3f, 0.3f), position.y + UnityEngine.Random.Range(-0.3f, 0.3f), position.z + UnityEngine.Random.Range(-0.3f, 0.3f));
    }

    public void StunOff ()
    {
        stun = false;
        TimerManager.PauseTimer(Activate, false);
        if (shellR != null)
        {
            shellR.SetActive(true);
            shellL.SetActive(true);
        }
    }

    /// <summary>
    /// stun true pauses the scheduled shots and hides the shells without setting disActivate, so
    /// StunOff can resume.
    /// </summary>
    public void DisActivate (bool stun = false)
    {
        if (stun)
        {
            TimerManager.PauseTimer(this.Activate, true);
            if (shellR != null)
            {
                shellR.SetActive(false);
                shellL.SetActive(false);
            }
            return;
        }
        Stop(string.Empty);
        // When SetShots never ran there are no pools to return, and this exits before disActivate
        // is set.
        if (Impacts == null)
        {
            return;
        }
        this.stun = stun;
		nR = nL = 0;
		// Calls with disa true put every shot back on its parent without showing impacts. nR and
		// nL count up along the way.
		for (int i = 0; i < ShotsL.Length; i++)
		{
			Stop ("L", i, true);
			Stop ("R", i, true);
		}
        for (int i = 0; i < Impacts.Length; i++)
        {
            Impacts[i].SetParent(parentImpacts);
            Impacts[i].gameObject.SetActive(false);
        }
        disActivate = true;
    }
}
