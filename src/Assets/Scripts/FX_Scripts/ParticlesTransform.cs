using System;
using System.Collections.Generic;
using UnityEngine;
using CockFighter;
using CockFighter.Client;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;

// Sits on the animator object of every bird model and holds the bird's effects: its guns and their
// shells, shield, dodge dust, stun stars, hit texts, KO, destruction and damage marks, the points
// it is aimed at, and the renderers that wear its paint. It moves the shells in flight every frame
// and arms, pauses and stops all the effects together. An effect the model does not carry is skipped.
public class ParticlesTransform : MonoBehaviour
{
	[Serializable]
	public class ParticlePoint
	{
		public Transform[] pointsHead;
		public Transform[] pointsMissHead;
		public Transform[] pointsBodyLeft;
		public Transform[] pointsBodyRight;
		public Transform[] pointsMissLeftBody;
		public Transform[] pointsMissRightBody;
	}

	public bool player;

	public ParticleMachineGun machineGun;
	public ParticleGatlingGun gatlingGun;
	public ParticleMissile missile;
	public ParticleCannon cannon;
	public ParticleMelee melee;
	public ParticleSpecial Special;
	public ParticleShield shield;
	public ParticleDodge dodge;
	public ParticleStun stun;
	public ParticleTextsHit textHit;
	public ParticleKO KO;
	public ParticleDestruction destruction;
	public ParticleDamaged damaged;

	public ParticlePoint point;
	// where a freezing special lands on this bird
	public Transform legs;

	// one texture per skin type (PlayerManager.SetMaterial)
	public Texture[] camouflagesForBird;
	public Renderer[] mainMaterial;

	private IEnumerable<Shell> Shells()
	{
		Shell[] all = { machineGun, gatlingGun, missile, cannon, melee, Special, dodge, stun, textHit, KO, destruction };
		foreach (Shell s in all)
		{
			if (s != null)
				yield return s;
		}
	}

	private void Update()
	{
		if (machineGun != null && !machineGun.disActivate && machineGun.ShotsR != null && machineGun.ShotsL != null)
			machineGun.UpdateMove();
		if (missile != null && !missile.disActivate && missile.shell != null)
			missile.UpdateMove();
		if (cannon != null && !cannon.disActivate && cannon.cannonFireOneShot != null)
			cannon.UpdateMove();
		if (Special != null && Special.shell != null)
			Special.UpdateMove();
		if (textHit != null)
			textHit.UpdateMove();
		if (KO != null)
			KO.UpdateRotate();
		if (stun != null)
			stun.UpdateRotate();
	}

	// Arms every effect (at the start of a fight or a preview, and when a stun wears off).
	public void Activ()
	{
		foreach (Shell s in Shells())
			s.disActivate = false;

		if (stun != null)
			stun.Stop(string.Empty);
		if (dodge != null)
			dodge.Activ();
		if (shield != null)
			shield.Activ();
	}

	// Stops every effect and puts its shells back (end of a fight or of a preview).
	public void DisActivate()
	{
		MM_Client.TimerManager.StopTimer(Unchill);

		if (machineGun != null)
			machineGun.DisActivate();
		if (gatlingGun != null)
			gatlingGun.DisActivate();
		if (missile != null)
			missile.DisActivate();
		if (cannon != null)
			cannon.DisActivate();
		if (melee != null)
			melee.DisActivate();
		if (Special != null)
			Special.DisActivate();
		if (shield != null)
			shield.DisActiv();
		if (dodge != null)
			dodge.DisActiv();
		if (stun != null)
			stun.Stop(string.Empty);
	}

	// Stops the timers of every effect (the fight ran out of time).
	public void OffTimers()
	{
		MM_Client.TimerManager.StopTimer(Unchill);

		foreach (Shell s in Shells())
			s.StopTimers();
		if (shield != null)
			shield.StopTimers();
	}

	public void ActivateDestruction()
	{
		if (destruction != null)
			destruction.Activate(string.Empty);
	}

	// The bird is stunned: stars over it, its guns pause and its shield drops.
	// GameManager lifts the stun (StunOff of the gun it was firing, then Activ).
	public void BirdStun()
	{
		if (stun != null)
			stun.Activate(string.Empty);
		if (machineGun != null)
			machineGun.DisActivate(true);
		if (gatlingGun != null)
			gatlingGun.DisActivate(true);
		if (shield != null && shield.shield != null && shield.shield.activeSelf)
			shield.ShieldActivateDisactivate(false);
	}

	// The bird is frozen by a special (GameManager has stopped its animator); it thaws after a stun's time.
	public void Chill(bool player)
	{
		this.player = player;
		MM_Client.TimerManager.StopTimer(Unchill);
		MM_Client.TimerManager.AddTimer(Unchill, null, BattleProgram.stunTime);
	}

	private void Unchill(object[] param)
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null)
			animator.speed = 1;
		if (Special != null)
			Special.StunOff();
	}

	// 1 raises the shield, 0 lowers it (animation event of the shield clip; GameManager after a stun).
	public void ShieldActivateDisactivate(int on)
	{
		if (shield != null)
			shield.ShieldActivateDisactivate(on != 0);
	}
}
