/*
 * Runs a boss special attack. Activate plays a sound chosen from the BirdType encoded in side and
 * restarts the effect objects. Unless wing mode is on, it also arms a volley that UpdateMove
 * releases one shell at a time through ActivateSell and a delayed WaitActivate. UpdateMove flies
 * every visible shell, Stop retires a shell and spawns explosions, and the wing methods throw
 * shell[0] out and bring it back. Once disActivate is set, most methods return at once.
 */
using System;
using UnityEngine;
using CockFighter.Client;
using CockFighter;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter.Enumerators;

[Serializable]
public class ParticleSpecial : Shell
{
	public Transform[] shellPoint;
	public GameObject[] effects;
	public GameObject[] shell;
	public GameObject[] explosion;

	/// <summary>
	/// Delay before the first shell of a volley, restored as the interval when the volley ends.
	/// </summary>
	public float timeActiveShell = 1;
	/// <summary>
	/// Current interval between launches in UpdateMove.
	/// </summary>
	private float tt;

	/// <summary>
	/// When true, shells after the first launch every 0.03 s instead of every timeActiveShell.
	/// </summary>
	public bool timeChange = false;

	public bool rotationShell = false;

	private float time = 0.0f;
	private bool active = false;
	/// <summary>
	/// World height captured in ActivateSell before the shell is moved back, used to pin shells
	/// whose Moover has yStay set.
	/// </summary>
	private float y = 0;

	private BirdType bType;

	/// <summary>
	/// When true, a relaunched shell starts from its first recorded local offset instead of the
	/// launch point origin.
	/// </summary>
	public bool savePrevPos = false;

	/// <summary>
	/// Starts with six slots and grows to the shell count in ActivateSell. A zero entry counts as
	/// not yet recorded.
	/// </summary>
	private Vector3[] shellPosition = new Vector3[6];
	public bool disActivate { get; set; }

	public GameObject[] wingObjects;
	public bool wing = false;
	private bool wingBack = false;
	/// <summary>
	/// Local pose given to shell[0] under its current parent when a wing throw starts. The stop
	/// pose is where it is parked afterwards and the point it flies back to.
	/// </summary>
	private Vector3 wingStartPosition = new Vector3( 0.15f, 14.89f,6.27f);
	private Vector3 wingStartRot      = new Vector3( 20.48f, -7.74f, -5.16f);

	private Vector3 wingStopPosition  = new Vector3(-0.11f,15.92f,4.19f);
	private Vector3 wingStopRot		  = new Vector3(0,-66.54f,-3.08f);


	public void StopTimers()
	{
		disActivate = true;
	}

	/// <summary>
	/// side must hold the integer value of a BirdType, since Convert.ToInt32 parses it. Only the
	/// five boss types play a sound.
	/// </summary>
	public void Activate(string side)
	{
		if (!disActivate)
		{
			tt = timeActiveShell;
			bType = (BirdType)Convert.ToInt32 (side);
			switch (bType) 
			{
				case BirdType.Boss1:
				MM_Client.SoundManager.PlaySound(SFXCode.FreezeBlast,false,null,0);
				break;

				case BirdType.Boss2:
				MM_Client.SoundManager.PlaySound(SFXCode.EMPElectricalBlast,false,null,0);
				break;

				case BirdType.Boss3:
				MM_Client.SoundManager.PlaySound(SFXCode.GroundPoundEarthquake,false,null,0);
				break;

				case BirdType.Boss4:
				MM_Client.SoundManager.PlaySound(SFXCode.SpinningBlade,false,null,0);
				break;

				case BirdType.Boss5:
				MM_Client.SoundManager.PlaySound(SFXCode.UltimateBossAttack,false,null,0);
				break;
			}		

			time = 0;
	
			// In wing mode the volley is not armed, and ActivateWing, BackWing and StopWing drive
			// the throw instead.
			if (!wing)
			{
				s = 0;

				active = true;
			}

			// Disabling then enabling each effect object runs its enable logic again.
			for (int i  = 0; i < effects.Length; i++) 
			{
				effects [i].SetActive (false);
				effects [i].SetActive (true);
			}
		}
	}

	/// <summary>
	/// Timer callback from ActivateSell, where param[0] is the boxed shell index. It detaches the
	/// shell, keeps only its yaw and shows it.
	/// </summary>
	public void WaitActivate(object[] param)
	{
		if (disActivate)
			return;
		int num = (int)param [0];

		shell [num].transform.SetParent (null);
		shell [num].transform.eulerAngles = new Vector3 (0, shell [num].transform.eulerAngles.y, 0);
		
		shell [num].SetActive (true);

	}

	/// <summary>
	/// Records the original offset once, then hides the shell back on shellPoint[0] at that offset
	/// or at the origin. It passes the index to the Moover, hides the matching explosion and
	/// schedules WaitActivate.
	/// </summary>
	void ActivateSell (int i)
	{
		if (disActivate)
			return;

		if (shellPosition.Length < shell.Length)
			Array.Resize (ref shellPosition, shell.Length);
		if (shellPosition [i] == Vector3.zero)
		{		
			shellPosition [i] = shell [i].transform.localPosition;
		}

		y = shell [i].transform.position.y;

		shell [i].SetActive (false);
		shell [i].transform.SetParent (shellPoint[0]);

		if (savePrevPos) {
			shell [i].transform.localPosition = shellPosition[i];
		shell [i].transform.localEulerAngles = Vector3.zero;
		} else {
			shell [i].transform.localPosition = Vector3.zero;
			shell [i].transform.localEulerAngles = Vector3.zero;
	
		}

		shell [i].GetComponentInChildren<Moover> ().Activate (string.Empty, i);

		explosion [i].SetActive (false);

		MM_Client.TimerManager.AddTimer (WaitActivate, new object[]{ i }, 0.01f);
	}

	/// <summary>
	/// Hides the wing objects and effects 2 and 3, so at least four effects are needed. It then
	/// sets the start pose before detaching, so the pose is relative to the current parent.
	/// </summary>
	public void ActivateWing()
	{
		if (disActivate)
			return;

		for (int i = 0; i < wingObjects.Length; i++) {
			wingObjects [i].SetActive (false);
		}

		effects [2].SetActive (false);
		effects [3].SetActive (false);

		shell [0].SetActive (true);
		shell [0].transform.localPosition = wingStartPosition;
		shell [0].transform.localEulerAngles = wingStartRot;
		shell [0].GetComponentInChildren<Moover> ().Activate (string.Empty);
		shell [0].transform.SetParent (null);

	}

	/// <summary>
	/// In the game state shell[0] first jumps to its target. Setting wingBack makes Move pull it
	/// toward the stop pose instead.
	/// </summary>
	public void BackWing()
	{
		if (disActivate)
			return;
		if (MM_Client.StateManager.AppState == ApplicationState.STATE_GAME) 
		{
			shell [0].transform.position = shell [0].GetComponentInChildren<Moover> ().Aim.position;
		}
		wingBack = true;

	}

	public void StopWing()
	{
		if (disActivate)
			return;
		for (int i = 0; i < wingObjects.Length; i++) {
			wingObjects [i].SetActive (true);
		}

		shell [0].transform.SetParent (shellPoint[0]);
		shell [0].transform.localPosition = wingStopPosition;
		shell [0].transform.localEulerAngles = wingStopRot;
		shell [0].SetActive (false);

		wingBack = false;
	}

	private bool stun = false;
	/// <summary>
	/// Only Boss5, as set by the last Activate, can be stunned. While stunned, shells keep flying
	/// but no new ones launch.
	/// </summary>
	public void Stun()
	{
		if (bType == BirdType.Boss5)
			stun = true;
	}

	public void StunOff()
	{
		if (bType == BirdType.Boss5)
			stun = false;
	}

	int s = 0;
	public void UpdateMove()
	{
		if (disActivate)
			return;
		for (int i = 0; i < shell.Length; i++) {
			Move (shell [i].transform, shell [i].GetComponentInChildren<Moover> ());
		}

		if (stun)
			return;

		if (active) 
		{
			// For example, with timeActiveShell 1, timeChange on and four shells, shell 0 launches
			// after 1 s and shells 1 to 3 follow about 0.03 s apart, at most one per frame. Then
			// tt resets to 1 and the volley ends.
			time += Time.deltaTime;

			if (time >= tt)
			{
				time = 0;

				if (timeChange) {
					tt = 0.03f;
				}
				ActivateSell (s);
				s++;

				if (s >= shell.Length) {
					tt = timeActiveShell;
					active = false;
				}
			}
		}
	}

	/// <summary>
	/// Beyond 500 units from the origin shells are left alone. Otherwise a shell flies straight at
	/// 50 units per second if it missed or has no target, or eases toward the target by
	/// deltaTime*10 of the gap. During a wing return it eases toward the stop pose in world space.
	/// </summary>
	void Move(Transform transform, Moover mover)
	{
		if (disActivate)
			return;
		if (!transform.gameObject.activeSelf)
			return;
		if (Vector3.Distance (transform.position, Vector3.zero) < 500)
		{
				if (!wingBack) 
				{
					if (mover.miss || mover.Aim == null) 
					{
						transform.position += transform.forward * Time.deltaTime * 50;
					}
					else 
					{
						transform.position =  Vector3.Lerp (transform.position, mover.Aim.position, Time.deltaTime * 10);
					}

					if (mover.yStay)
						transform.position = new Vector3 (transform.position.x, y, transform.position.z);
				}
				else
				{
					transform.position =  Vector3.Lerp (transform.position, shellPoint[0].TransformPoint (wingStopPosition), Time.deltaTime * 10);
				}


			// Spins the first child of shell[0] at 1500 degrees per second about its local y axis,
			// on every call that reaches here.
			if (rotationShell) {
				shell [0].transform.GetChild(0).transform.Rotate(new Vector3(0,1,0),Time.deltaTime * 1500);
			}
		}
	}

	public void MoveShell(object[] param)
	{

	}

	/// <summary>
	/// Ignored when disabled or in wing mode. The shell goes back to the offset stored for slot 0
	/// whatever num is, and stopping the last slot hides all effects.
	/// </summary>
	public void Stop(string side, int num = 0, bool disa = false)
	{
		if (disActivate)
			return;
		if (wing)
			return;
		
		if (shell [num] != null && shell [num].activeSelf) 
		{
			shell [num].SetActive (false);

			if (shell [num].GetComponentInChildren<Moover> ().Aim != null && !shell [num].GetComponentInChildren<Moover> ().miss && !disa) {
				// With one explosion per shell only the matching one plays; otherwise every
				// explosion plays for this hit.
				if (explosion.Length == shell.Length)
				{
					Expload(num,shell [num].GetComponentInChildren<Moover>());
				}
				else
				{
					for (int i = 0;i < explosion.Length; i++)
					Expload(i,shell [num].GetComponentInChildren<Moover>());
				}
			
			}


			shell [num].transform.SetParent (shellPoint[0]);
			shell [num].transform.localPosition = shellPosition [0];

			if (shell.Length <= num + 1) {
				for(int i = 0; i < effects.Length; i++)
				{
					effects [i].SetActive (false);
				}
			}
		}

	}

	void Expload(int num, Moover enemy)
	{
		if (disActivate)
			return;
		// A chill hit plays only explosion 0.
		if (enemy.chill && num > 0)
			return;
		
		explosion [num].SetActive (true);
		explosion [num].transform.SetParent (null);
		// With no enemy reference the explosion lands within 0.1 units of the aim point on each
		// axis; otherwise it lands at the enemy's legs.
		if(!enemy.enemy)
			explosion [num].transform.position = GetRandPosition(enemy.Aim.position);
		else
		{
			explosion [num].transform.position = enemy.enemy.legs.position;
		}
		explosion [num].transform.eulerAngles = Vector3.zero;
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
	/// Hides and re-parents every piece and shows the wing objects again. The flag stays set here,
	/// so Activate does nothing afterwards.
	/// </summary>
	public void DisActivate()
	{
		disActivate = true;
		for(int i = 0; i < effects.Length; i++)
		{
			effects [i].gameObject.SetActive (false);
		}
		for (int i = 0; i < shell.Length; i++) 
		{
			shell [i].gameObject.SetActive (false);
			shell[i].transform.SetParent(shellPoint[0]);
		}
		for (int i = 0; i < explosion.Length; i++) 
		{
			explosion[i].gameObject.SetActive(false);
			explosion[i].transform.SetParent(shellPoint[0]);
		}
		for (int i = 0; i < wingObjects.Length; i++) 
		{
			wingObjects[i].gameObject.SetActive(true);
		}
	}
}
