using UnityEngine;

/// <summary>
/// A shot in flight (made by LSTurret under LSTurret.MoveSpace) and the hit its target gets in
/// On_HitByBullet / On_HitByMissile, carrying power. A bullet heads straight for the target; a
/// missile (turn above 0) flies along its heading, turned toward the target by at most turn
/// degrees a second. It hits once the target is within one step plus the target's half length;
/// it is dropped when the target died or went, or after 5 seconds.
/// </summary>
public class LSHit : MonoBehaviour
{
	public float power;

	internal Car target;
	internal Vector3 dir;
	internal float speed;
	internal float turn;
	private float life = 5f;

	private void Update()
	{
		if (Global.GAME_PAUSE)
		{
			return;
		}
		float dt = Time.deltaTime;
		if (!LSTurret.IsAlive(target) || (life -= dt) <= 0)
		{
			Destroy(gameObject);
			return;
		}
		Transform t = transform;
		Vector3 p = t.localPosition;
		// MoveSpace is only moved, never turned, so a point's place in it is its world position
		// less MoveSpace's.
		Vector3 to = target.trans.position - LSTurret.MoveSpace.position - p;
		float step = speed * dt;
		if (to.magnitude <= step + target.HalfLength)
		{
			if (turn > 0)
			{
				target.On_HitByMissile(this);
			}
			else
			{
				target.On_HitByBullet(this);
			}
			Destroy(gameObject);
			return;
		}
		dir = turn > 0 ? Vector3.MoveTowards(dir, to.normalized, turn * Mathf.Deg2Rad * dt).normalized : to.normalized;
		t.localPosition = p + dir * step;
	}
}
