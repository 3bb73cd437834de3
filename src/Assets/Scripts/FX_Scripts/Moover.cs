using UnityEngine;
using CockFighter.Client;
using CockFighter.Enumerators;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;

// Sits on every shell (bullet, missile, cannon ball, special) of a bird. GameManager tells it
// what it is fired at (LookTo); the gun launches it (Activate) and moves it each frame; the shell
// hits when it reaches its aim: the hit goes to GameManager and the gun that fired it is stopped.
// A missed shell flies on past its aim and is stopped when it is far away.
public class Moover : MonoBehaviour
{
	private const float HitDistance = 0.5f;
	private const float MaxHitFlight = 3f;
	private const float MissFlight = 2f;
	private const float FarAway = 500f;

	public Transform Aim;
	public bool miss;
	// the bird the special is fired at (only the freezing special of Boss1 gets it)
	public ParticlesTransform enemy;
	public bool chill;
	// the shell keeps the height it was launched at (set on the shell)
	public bool yStay;

	private Shell _gun;
	private GameObject _shell;
	private string _tag;
	private int _damage;
	private bool _side;
	private bool _ko;
	private bool _stun;
	private int _index = -1;

	private string _sideName = string.Empty;
	private bool _flying;
	private float _flightTime;

	// Arms the shell for one shot: the hit (tag "Enemy"/"Player" says who takes it) that GameManager planned.
	// target and aimIndex have already chosen aim (GameManager.GetAim); index is the shell's place in its gun.
	public void LookTo(Shell gun, Transform aim, string tag, GameObject shell, TargetType target, int damage, bool miss, int aimIndex, bool side, bool ko, bool stun, int index = -1, ParticlesTransform opponent = null, bool special = false)
	{
		_gun = gun;
		Aim = aim;
		_tag = tag;
		_shell = shell;
		_damage = damage;
		this.miss = miss;
		_side = side;
		_ko = ko;
		_stun = stun;
		_index = index;
		enemy = opponent;
		chill = special && opponent != null;
		_flying = false;
	}

	public void Activate(string side)
	{
		Activate(side, _index);
	}

	public void Activate(string side, int index)
	{
		_sideName = side ?? string.Empty;
		_index = index;
		_flightTime = 0;
		_flying = true;

		if (Aim != null)
			Body.LookAt(Aim.position);
	}

	private Transform Body
	{
		get { return _shell != null ? _shell.transform : transform; }
	}

	private void Update()
	{
		if (!_flying)
			return;
		if (_shell != null && !_shell.activeInHierarchy)
		{
			_flying = false;
			return;
		}

		_flightTime += Time.deltaTime;

		if (!miss && Aim != null)
		{
			if (Vector3.Distance(Body.position, Aim.position) <= HitDistance || _flightTime >= MaxHitFlight)
				Hit();
		}
		else if (_flightTime >= MissFlight || Vector3.Distance(Body.position, Vector3.zero) >= FarAway)
		{
			Land();
		}
	}

	private void Hit()
	{
		_flying = false;
		string tag = _tag;
		_tag = null;

		if (_gun != null)
			_gun.Stop(_sideName, _index);

		if (!string.IsNullOrEmpty(tag) && MM_Client.StateManager.AppState == ApplicationState.STATE_GAME)
			MM_Client.GameManager.GetDamage(tag, _damage, _side, Aim.position, _ko, _stun, chill);
	}

	private void Land()
	{
		_flying = false;
		_tag = null;

		if (_gun != null)
			_gun.Stop(_sideName, _index);
	}
}
