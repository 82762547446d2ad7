using UnityEngine;

/// <summary>
/// A pickup or trap on the road, taken from Game's pool for its Type (a Global.ITEM_* id). No
/// physics solver runs, so each step FixedUpdate tests the player's bounds against the collider.
/// </summary>
public class Item : MonoBehaviour
{
	public int Type;

	[HideInInspector]
	public Transform trans;

	protected Collider _collider;

	public virtual void Init() {
		trans = transform;
		if(_collider == null) {
			_collider = GetComponent<Collider>();
		}
	}

	public virtual void FixedUpdate() {
		PlayerCar player = PlayerCar.instance;
		if(Global.GAME_PAUSE || !player.enabled) {
			return;
		}
		if(player.Intersects(_collider.bounds)) {
			player.UseItem(this);
			OnHit();
		} else if(player.CurScene.CalcObjDis(trans.position, player.trans.position) < -Global.NPC_DISPOSE_DIS) {
			// Left as far behind as an NPC car is recycled, as a thrown bomb that nobody met.
			Dispose();
		}
	}

	protected virtual void OnHit() {
		Dispose();
	}

	public virtual void SetPos(Vector3 pos) {
		trans.localPosition = pos;
	}

	/// <summary>
	/// Back to Game's pool: an inactive item is free. It leaves its road segment, so reusing the
	/// segment does not bring it back.
	/// </summary>
	public void Dispose() {
		gameObject.SetActiveRecursively(false);
		trans.parent = Game.Instance.transform;
	}
}
