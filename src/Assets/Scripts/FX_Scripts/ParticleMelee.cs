/*
 * Runs the melee hit effect. SetInfo stores a pending hit and shows Light. Activate(side, go)
 * plays the melee sound. With no hit pending, during a game it shows hit text over a bird with a
 * health ratio. With a hit pending, it shows the Hit child, applies the damage during a game, and
 * uses the timer to call MoveShell, which hides the light through Stop. Clearing tag afterwards
 * makes each SetInfo yield at most one damage. disActivate blocks SetInfo, Activate and Stop.
 */
using System;
using UnityEngine;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter;
using Enumerators = CockFighter.Enumerators;
using static CockFighter.Client.MM_Client;

[Serializable]
public class ParticleMelee : Shell
{
	public bool disActivate
	{
        get;
        set;
    }
    public GameObject Light;
    string tag;
    int damage;
    bool side;
    Vector3 pos;
    bool ko;
    bool stun;

    public void StopTimers()
    {
        TimerManager.StopTimer(MoveShell);
        disActivate = true;
    }

    /// <summary>
    /// This overload does nothing; hits go through Activate(side, go).
    /// </summary>
    public void Activate(string side)
    {
    }

    public void Activate(string side, GameObject go)
    {
        if (disActivate)
        {
            return;
        }
		SoundManager.PlaySound(Enumerators.SFXCode.Melee, false, Light.transform);
        // An empty tag means no SetInfo is pending, so this branch shows text with a value of 0.
        if ((StateManager.AppState == Enumerators.ApplicationState.STATE_GAME) && (string.IsNullOrEmpty(tag)))
        {
            ParticlesTransform pTransform = GameManager.BirdObject.GetComponentInChildren<ParticlesTransform>();
            // When go's name matches the ParticlesTransform's object, the opponent's health ratio
            // is used; otherwise the player's is.
            if (go.name == pTransform.gameObject.name)
            {
                // The float casts keep the ratio fractional. For example, 30 / 120 gives 0.25
                // instead of the integer 0.
                pTransform.textHit.Activate(pTransform.point.pointsMissHead[0].transform.position, 0, (float)GameManager.BirdOpponent.currentHealth / (float)GameManager.BirdOpponent.maxHealth);
            }
            else
            {
				pTransform = GameManager.BirdObject.GetComponentInChildren<ParticlesTransform>();
				pTransform.textHit.Activate(pTransform.point.pointsMissHead[0].transform.position, 0, (float)GameManager.BirdPlayer.currentHealth / (float)GameManager.BirdPlayer.maxHealth);
            }
        }
        if (string.IsNullOrEmpty(tag))
        {
            return;
        }
        Light.transform.Find("Hit").gameObject.SetActive(true);
        // Hands MoveShell to the timer with 1f. MoveShell calls Stop, which hides Light and its
        // Hit child.
        TimerManager.AddTimer(MoveShell, null, 1f);
        if (StateManager.AppState == Enumerators.ApplicationState.STATE_GAME)
        {
            GameManager.GetDamage(tag, damage, this.side, pos, ko, stun);
        }
        tag = string.Empty;
    }

    /// <summary>
    /// Overwrites any earlier pending hit. Only the last SetInfo before Activate is applied.
    /// </summary>
    public void SetInfo (string tag, int damage, bool side, Vector3 pos, bool ko, bool stun)
    {
        if (disActivate)
        {
            return;
        }
        Light.SetActive(true);
        this.tag = tag;
        this.damage = damage;
        this.side = side;
        this.pos = pos;
        this.ko = ko;
        this.stun = stun;
    }

    public void MoveShell (object[] param)
	{
        Stop(string.Empty);
    }

    public void Stop (string side, int num = 0, bool disa = false)
	{
        if (disActivate)
        {
            return;
        }
        if (Light != null)
        {
			Light.SetActive(false);
			Light.transform.Find("Hit").gameObject.SetActive(false);
        }
    }

    public void DisActivate ()
    {
        disActivate = true;
        if (Light == null)
        {
            return;
        }
        Light.SetActive(false);
        Light.transform.Find("Hit").gameObject.SetActive(false);
    }
}
