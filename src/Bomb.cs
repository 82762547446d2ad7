/*
 * A pickup item that explodes on contact. When EnableHitNpc is set, each physics step checks its
 * collider against every active NPC car, gives the first overlapping car its item type, then
 * applies a random explosive impulse around its position and disposes itself. Init zeroes any
 * rigidbody motion and re-enables the component.
 */
using UnityEngine;
using IceEngine.Patterns;
using IceEngine.Utils;

public class Bomb : Item {
	private Rigidbody _rigid;
	
	public bool EnableHitNpc = false;
	
	public float Radius = 30f;
	public float UpwardsModifier = 0.5f;
	public float MaxPower = 600f;
	public float MinPower = 400f;
    public override void Init()
    {
		base.Init();
        if (_rigid == null)
        {
            _rigid = GetComponent<Rigidbody>();
        }

        if (_rigid != null)
        {
            _rigid.velocity = Vector3.zero;
            _rigid.angularVelocity = Vector3.zero;
        }
		
        enabled = true;
	}
	
	public override void FixedUpdate() {
		base.FixedUpdate();
		if(EnableHitNpc && NpcCar.ActiveCars.Count > 0) { //判断是否击中了NPC车辆
			foreach(NpcCar npcCar in NpcCar.ActiveCars.Values) {
				if(_collider.bounds.Intersects(npcCar.GetBounds())) {
					//使该NPC车辆具有使用道具的能力
					npcCar.UseItem(Type);
					OnHit();
					// Stops after the first hit, because OnHit has already disposed the bomb.
					break;
				}
			}
		}
	}

    protected override void OnHit()
    {
		PhysicsUtil.AddExpoForce(trans.position, Random.Range(MinPower, MaxPower), 
			Radius, UpwardsModifier, ForceMode.Impulse);
		
        Dispose();
    }
}
