using UnityEngine;

/// <summary>
/// A car's gun or missile launcher. While enabled and AutoShoot, it fires every FiringRate seconds
/// at the set target, else at the nearest live opponent ahead of it (along its forward) within
/// Range: NPC cars for the player's turrets, the player for an NPC's. The owner car (found upwards)
/// gets On_BulletFire / On_MissileFire. A turret given a MissileSpeed (PlayerCar does so for its
/// Missiles) launches missiles, the others bullets; the shot is an LSHit flying in MoveSpace.
/// </summary>
public class LSTurret : MonoBehaviour
{
	private static Transform _moveSpace;

	public bool AutoShoot = true;
	public float FiringRate = 0.2f;
	public float BulletSpeed = 30f;
	public float MissileSpeed = 0f;
	public float MissileRotationSpeed = 80f;
	public float ProjectileDamagePower = 1f;
	public float Range = 100f;

	private Car owner;
	private Car target;
	private bool keepTarget;
	private float wait;

	/// <summary>
	/// The space shots fly in; PlayerCar moves it forward with itself, so shots keep their speed
	/// relative to the cars. Made on first use, and again once a level load destroyed it.
	/// </summary>
	public static Transform MoveSpace
	{
		get
		{
			if (_moveSpace == null)
			{
				_moveSpace = new GameObject("MoveSpace").transform;
			}
			return _moveSpace;
		}
	}

	/// <summary>
	/// Aims at obj's car; keep holds it until it dies or goes, else it is for the next shot only.
	/// </summary>
	public void SetTarget(GameObject obj, bool keep)
	{
		target = obj.GetComponent<Car>();
		keepTarget = keep;
	}

	internal static bool IsAlive(Car c)
	{
		return c != null && c.enabled && c.HP > 0;
	}

	private void Update()
	{
		if (!AutoShoot || Global.GAME_PAUSE || (wait -= Time.deltaTime) > 0)
		{
			return;
		}
		for (Transform t = transform; owner == null && t != null; t = t.parent)
		{
			owner = t.GetComponent<Car>();
		}
		if (owner.HP <= 0)
		{
			return;
		}
		if (!IsAlive(target))
		{
			target = null;
		}
		// With nobody to aim at, wait stays spent, so the turret fires as soon as someone shows.
		Car aim = target != null ? target : FindNearest();
		if (aim == null)
		{
			return;
		}
		wait = FiringRate;
		if (!keepTarget)
		{
			target = null;
		}
		Fire(aim);
	}

	private Car FindNearest()
	{
		Car best = null;
		float bestDis = Range;
		if (owner is PlayerCar)
		{
			foreach (NpcCar c in NpcCar.ActiveCars.Values)
			{
				Nearer(c, ref best, ref bestDis);
			}
		}
		else
		{
			Nearer(PlayerCar.instance, ref best, ref bestDis);
		}
		return best;
	}

	private void Nearer(Car c, ref Car best, ref float bestDis)
	{
		if (!IsAlive(c))
		{
			return;
		}
		Vector3 d = c.trans.position - transform.position;
		float dis = d.magnitude;
		if (dis < bestDis && Vector3.Dot(d, transform.forward) > 0)
		{
			best = c;
			bestDis = dis;
		}
	}

	private void Fire(Car aim)
	{
		bool isMissile = MissileSpeed > 0;
		GameObject go = new GameObject(isMissile ? "Missile" : "Bullet");
		Transform t = go.transform;
		t.parent = MoveSpace;
		t.position = transform.position;

		LSHit hit = go.AddComponent<LSHit>();
		hit.power = ProjectileDamagePower;
		hit.target = aim;
		hit.dir = transform.forward;
		hit.speed = isMissile ? MissileSpeed : BulletSpeed;
		hit.turn = isMissile ? MissileRotationSpeed : 0;

		if (isMissile)
		{
			// The player's missile locks its car on, which turns the guns onto it too.
			if (owner is PlayerCar && aim is NpcCar)
			{
				((NpcCar)aim).On_TurretLock(owner.gameObject);
			}
			owner.On_MissileFire(go);
		}
		else
		{
			owner.On_BulletFire(go);
		}
	}
}
