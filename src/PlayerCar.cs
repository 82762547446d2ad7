/*
 * Drives the player's car: it turns touches or tilt into boost and steering, runs a follow camera,
 * and keeps the car's nitro, bullets, missiles, shield and HP in step with GameUI and the shared
 * Global score and distance. CreateInstance loads a car prefab and sets Idx, which computes the
 * car's stats and calls Init. Entry and Revival place the car and switch to ST_ENTRY. The Car
 * state hooks overridden here (InitState, DoState, ExitState, DoNormal) then steer the car, move
 * the camera and change nitro, and Move adds each step's travel to the globals. The camera fields
 * are static and shared, so Destroy must clear them before a new car can look them up again.
 */
using UnityEngine;
using System.Collections.Generic;
using IceEngine.Utils;
using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Timer;

public class PlayerCar : Car
{
	/// <summary>
	/// The single live player car. CreateInstance sets it and Destroy clears it.
	/// </summary>
	public static PlayerCar instance = null;

	/// <summary>
	/// Copied from LocalDB on each init. True steers by device tilt, false by GameUI.DirAngle.
	/// </summary>
	private bool useGravity = true;
	/// <summary>
	/// Touch count when the current press began. A lower count later means a finger was lifted.
	/// </summary>
	private int touch;
	private Vector3 mouseDownPos = Vector3.zero;
	private bool mouseDown;
	
	#region init
	/// <summary>
	/// Captured once, on the first init after Destroy, as offsets from StartPosition. cam_dis is
	/// the live follow distance, and each state eases it toward cam_origin_dis.
	/// </summary>
	protected static Quaternion cam_origin_rotation;
	protected static float cam_origin_dis;
	protected static float cam_dis;
	protected static float cam_origin_height;
	
	private static GameObject speedLine;
	private static float lastSetGameLevelTime;
	/// <summary>
	/// Nitro changes at most once per 0.3 s of now, in DoNormal.
	/// </summary>
	private float last_restore_nitro_time;
	
	protected LSTurret missile;
	private float StartHighSpeedTime;
	private GameObject speedFx;
	private float _nitro;
	
	private int _idx;

	public Vector3 StartPosition;
	
	public int MaxBulletNum;
	private int _bulletNum;
	private float updateUITime;
	private int countedKm;
	
	private GameObject GetItemFx;
	private GameObject ShieldFx;
	/// <summary>
	/// Time of the last gold pickup. AfterFixedUpdate hides GetItemFx once now is 3 s past it.
	/// </summary>
	private float GetItemTimer;
	private bool hasShield;
	public GameObject HealFx;
	
	public GameObject CollideFx;
	
	public LSTurret[] Missiles;
	
	public float MissileSpeed = 30;
	public float MissileRotationSpeed = 80;
	public float MissilePower = 4000;
	[HideInInspector]
	private float Handling;
	[HideInInspector]
	private float NitroTime;
	
	/// <summary>
	/// Boost press handling, active only in ST_NORMAL or ST_HURT. A press starts when there are
	/// more touches than UICamera.touchCount. It records the touch count and, unless blocked,
	/// raises Speed to DefaultSpeed * SPEED_UP_RATE.
	/// </summary>
	private void Update () 
	{
		if (Global.GAME_PAUSE)
		{
			return;
		}
		
		Vector3 currMousePosition = Input.mousePosition;
		
		if (_state == Car.ST_NORMAL || _state == Car.ST_HURT)
		{
			if (mouseDown)
			{
				bool isFinger = false;
				// Release means fewer touches than at press time. For example, a press made with 2
				// touches ends when one finger lifts (1 < 2).
				if (Input.touchCount<touch)
				{
					mouseDown = false;
					isFinger = true;
				}
				// When nitro runs out, mouseDown stays true, so Speed is reset to DefaultSpeed
				// every frame until the finger lifts and a new press can register.
				if (isFinger || Nitro <= 0)
				{
					Speed = DefaultSpeed;
					ShowSpeedFx(false);
				}
			}
			else if(Input.touchCount > UICamera.touchCount)
			{	
				mouseDownPos = currMousePosition;
				mouseDown = true;
				touch = Input.touchCount;
				// mouseDown is already set, so a press blocked by a tip or by low nitro must be
				// released before another press counts.
				if(Tips.IsShow)
					return;
				if (Nitro <= 0.05f)
				{
					GameUI.Instance.ShowWarnning("Nitrogen Low!", default(Color));
					return;
				}
				
				// The first boost ever hides the tutorial hand, and the flag is then stored so
				// this runs only once.
				if (LocalDB.GetFirst(LocalDB.FIRST_USE_SPEEDUP))
				{
					Facade.Instance.SendNotification(Notifications.HIDE_HAND);
					LocalDB.SetFirst(LocalDB.FIRST_USE_SPEEDUP);
				}
				
				Speed = DefaultSpeed * Global.SPEED_UP_RATE;
				ShowSpeedFx(true);
			}
		}
	}
	#endregion
	
	#region property HP Idx
	/// <summary>
	/// Idx is 1-based, because the Global tables are read at Idx - 1. Each stat is base *
	/// START_CAR_PROP_RATE + base * 0.1 * upgrade level. With base 100, a rate of 0.5 and level 3,
	/// that gives 50 + 30 = 80. Setting the same value returns early without running Init again, so
	/// an idx of 0 on a new car does nothing.
	/// </summary>
	public int Idx
	{
		get
		{
			return _idx;
		}
		set
		{
			if (_idx == value)
				return;
			
			_idx = value;
			name = "MyCar" + _idx;
			int idx = _idx - 1;
			float upgradePower = 0.1f;
			// NitroTime and the other stats are set before Init() because the init code fills
			// nitro from NitroTime.
			MaxHp = (int)(Global.CAR_LIFE[idx] * Global.START_CAR_PROP_RATE + Global.CAR_LIFE[idx] * upgradePower * LocalDB.getCarLifeLv(_idx));
			Handling = Global.CAR_HANDLING[idx] * Global.START_CAR_PROP_RATE + Global.CAR_HANDLING[idx] * upgradePower * LocalDB.getCarHandlingLv(_idx);
			NitroTime = Global.CAR_NITRO_TIME[idx] * Global.START_CAR_PROP_RATE + Global.CAR_NITRO_TIME[idx] * upgradePower * LocalDB.getCarNitroLv(_idx);
			Power = Global.CAR_FIREPOWER[idx] * Global.START_CAR_PROP_RATE + Global.CAR_FIREPOWER[idx] * upgradePower * LocalDB.getCarFirepowerLv(_idx);
			Init();
		}
	}
	#endregion

	#region interface impletement 
	protected override void _Init()
	{
		// cam is static, so this block runs only for the first car after Destroy cleared it.
		// GetItemFx and ShieldFx are found only here.
		if (cam == null)
		{
			cam = Camera.main;
			cam_trans = cam.transform;
			speedLine = cam_trans.Find("SpeedLine").gameObject;
			CommonUtil.SetActiveRecursively(speedLine, false);
			// Both distances start as the z gap from the camera to StartPosition.
			cam_dis = cam_origin_dis = cam_trans.position.z - StartPosition.z;
			cam_origin_height = cam_trans.position.y - StartPosition.y;
			cam_origin_rotation = cam_trans.rotation;
			
			GetItemFx = trans.Find("GetItemFx").gameObject;
			ShieldFx = trans.Find("Shield").gameObject;
			
			Input.multiTouchEnabled = true;
		}
		
		// Everything from here on resets on every init: boost, shield, nitro, ammo, missiles and
		// turret settings.
		useGravity = LocalDB.useGravity;
		
		mouseDown = false;
		speedFx = trans.Find("SpeedFx").gameObject;
		ShowSpeedFx(false);
		CommonUtil.SetActiveRecursively(GetItemFx, false);
		CommonUtil.SetActiveRecursively(ShieldFx, false);
		hasShield = false;
		
		Nitro = NitroTime;
		
		MissileNum = LocalDB.MissileNum;
		GameUI UI = GameUI.Instance;
		UI.SetBulletMax(MaxBulletNum);
		UI.Star = 0;
		UI.ShieldNum = LocalDB.ShieldNum;
		BulletNum = MaxBulletNum;
		// Also clears the missile button state in the UI.
		AutoLaunchMissile = false;
		
		foreach (LSTurret mt in Missiles)
		{
			mt.AutoShoot = false;
			mt.ProjectileDamagePower = MissilePower;
			mt.MissileSpeed = MissileSpeed;
			mt.MissileRotationSpeed = MissileRotationSpeed;
		}
	}
	#endregion
	
	#region FixedUpdata
	
	protected override void AfterFixedUpdate()
	{
		// GetItemTimer is reset to 0, so this check stays true and SetActive(false) repeats every
		// step until the next pickup.
		if (now - GetItemTimer > 3)
		{
			GetItemFx.SetActive(false);
			GetItemTimer = 0;
		}
		
		if (hasShield)
		{
			ShieldFx.transform.RotateAroundLocal(Vector3.up, Time.fixedDeltaTime * 10);
		}
	}
	#endregion
	
	#region add some member
	/// <summary>
	/// Calls made while a shield is active are ignored, so the timer is neither stacked nor
	/// restarted. With use false, as in Revival, no stock is taken.
	/// </summary>
	public void StartShield(bool use = true)
	{
		if (hasShield)
			return;
		hasShield = true;
		if (use)
		{
			GameUI.Instance.ShieldNum--;
			Global.usedShieldsInARound ++;
		}
		GameUI.Instance.SetShieldEnable(true);
		CommonUtil.SetActiveRecursively(ShieldFx, true);
		IceTimer.Start(15, 1, null, () => {
			hasShield = false;
			CommonUtil.SetActiveRecursively(ShieldFx, false);
			GameUI.Instance.SetShieldEnable(false);
		}, true);
	}
	
	
	protected override void SetHP(float value)
	{
		// While shielded, only decreases are blocked, so heals still apply. The UI gets HP as a
		// fraction of MaxHp.
		if (value < _hp && hasShield)
		{
			return;
		}
		
		base.SetHP(value);
		GameUI.Instance.HP = _hp / MaxHp;
	}
	
	public float Nitro
	{
		get 
		{
			return _nitro;
		}
		set
		{				
			
			// inTween is computed from the unclamped value. With NitroTime 10, a refill from 2 to
			// 10 (a gain of 8, more than 3) animates the bar over 0.3 s. A drain of 0.5 sets the
			// bar directly.
			bool inTween = value- _nitro > NitroTime * 0.3f;
			// Clamped to the range 0 to NitroTime.
			_nitro = value< 0 ? 0 : value > NitroTime ? NitroTime : value;
			GameUI UI = GameUI.Instance;
			
			if (inTween)
			{
				// tween
				Go.killAllTweensWithTarget(UI);
				Go.to(UI, 0.3f, new GoTweenConfig().floatProp("Nitro", _nitro / NitroTime));
			}
			else
			{
				UI.Nitro = _nitro / NitroTime;
			}		
		}
	}
	
	public void ShowSpeedFx(bool value)
	{
		if (speedFx == null)
			return;
		// Returning when unchanged keeps the looping run sound from restarting every frame.
		if (speedFx.activeSelf == value)
			return;
		CommonUtil.SetActiveRecursively(speedFx, value);
		
		if(value)
		{
			SoundManager.PlaySound((int)Global.GAME_SOUND.run, -1, true, 0);
		}
		else
		{
			SoundManager.StopSound((int)Global.GAME_SOUND.run);
		}
	}
	
	public bool IsInHighSpeed()
	{
		return _state == ST_HIGHSPEED;
	}

	#endregion
	
	#region FSM
	public const byte ST_ENTRY = 3;
	public const byte ST_HIGHSPEED = 4;
	
	private void UpdateMyCarByGravitySense()
	{
		float  turnX;
		if (useGravity)
		{
			// Turn amount is input * Handling * fixed step. With Handling 50, a step of 0.02 and
			// tilt 0.3, turnX is 0.3, which passes the 0.2 dead zone.
			turnX = Input.acceleration.x * Handling * Time.fixedDeltaTime;
		}
		else
		{
			turnX = -GameUI.DirAngle * Handling * Time.fixedDeltaTime;
		}
				
		// Turns under 0.2 either way skip tracks, sound and dust, but Turn still applies them.
		if (turnX < 0.2f && turnX > -0.2f)
		{			
		}
		else
		{
			// Effects need an earlier recorded turn within 0.1 s. last_turn_time and last_turn_x
			// are updated only inside this branch here.
			if (last_turn_time != 0)
			{				
				if (now - last_turn_time <= 0.1f)
				{
					float speedX = turnX - last_turn_x;
					last_turn_time = now;
					last_turn_x = turnX;
					
					StartTracks(1, 2.1f);
					
					SoundManager.PlaySound((int)Global.GAME_SOUND.turn, -1, false, 1);
					
					// Dust shows only when the turn changed by at least 0.29 since the last
					// recorded turn.
					if (speedX <= -0.29f || speedX >= 0.29f)
					{
						ShowDust(true);
					}
					
				}
			}
		}
		
		Turn(turnX);
	}
	
	
	protected override void InitState(byte state)
	{
		switch(state)
		{
		case ST_ENTRY:
			// Gap from the camera to the car's current z, which DoState then shrinks back to the
			// origin distance.
			cam_dis = cam_trans.position.z - trans.position.z;
			ShowSpeedFx(true);
			break;
		case ST_HIGHSPEED:
			ShowSpeedLine(true);
			ShowSpeedFx(true);
			StartHighSpeedTime = Time.realtimeSinceStartup;
			// Speed rises to the high-speed rate over 0.5 s. DoState ends the state after
			// NitroTime seconds.
			Go.to(this, 0.5f, new GoTweenConfig().floatProp("Speed", DefaultSpeed * Global.HIGH_SPEED_RATE));
			break;
		default:
			base.InitState(state);
			break;
		}
	}
	
	protected override void ExitState(byte state)
	{
		switch(state)
		{
		case ST_ENTRY:
			ShowSpeedFx(false);
			break;
		case ST_HIGHSPEED:
			ShowSpeedLine(false);
			ShowSpeedFx(false);
			StartHighSpeedTime = 0;
			break;
		default:
			base.ExitState(state);
			break;
		}
	}
	
	/// <summary>
	/// These states call base.DoNormal, not this class's DoNormal. So nitro neither drains nor
	/// refills, and the side-damage checks are skipped, while entering or at high speed.
	/// </summary>
	protected override void DoState(byte state)
	{
		switch(state)
		{
		case ST_HIGHSPEED:
			// Tweens are killed so the speed tween stops when returning to ST_NORMAL.
			if (now - StartHighSpeedTime >= NitroTime)
			{
				Go.killAllTweensWithTarget(this);
				this.state = Car.ST_NORMAL;
			}
			else
			{
				// The camera is pulled in 0.5 per step until it sits 10 closer than the origin
				// distance.
				if (cam_dis > cam_origin_dis - 10)
				{
					cam_dis -= 0.5f;
				}
				
				base.DoNormal();
				UpdateMyCarByGravitySense();				
				ReviseCamera();
			}
			break;
		case ST_ENTRY:
			// After Entry the gap is cam_origin_dis + 30, so at 0.6 per step entry lasts about 50
			// steps.
			if (cam_dis > cam_origin_dis)
			{
				cam_dis -= 0.6f;
			}
			else
			{
				this.state = Car.ST_NORMAL;
			}
			
			base.DoNormal();
			UpdateMyCarByGravitySense();
			ReviseCamera();
			break;
		}
	}
	
	protected override void InitDie()
	{
		base.InitDie();
		GameUI.Instance.HP = 0;
	}
	
	protected override void DoNormal()
	{
		// The camera eases back 0.4 per step and snaps once within 0.4. A gap of 1.0 goes to 0.6,
		// then 0.2, then snaps.
		float d = cam_dis - cam_origin_dis;
		if( d > 0.4f)
		{
			cam_dis -= 0.4f;
		}
		else if(d < -0.4f)
		{
			cam_dis += 0.4f;
		}
		else
		{
			cam_dis = cam_origin_dis;
		}
		
		base.DoNormal();
		if (now - last_restore_nitro_time >= 0.3f)
		{
			// Boosting drains 5% of NitroTime per 0.3 s, otherwise 1% refills. With NitroTime 10,
			// a full tank lasts 6 s of boost, and refilling from empty takes 30 s.
			if (speedFx.activeSelf && _nitro > 0)
			{
				Nitro -= NitroTime * 0.05f;
			}
			else 
			{
				Nitro += NitroTime * 0.01f;
			}
			last_restore_nitro_time = now;
		}
		UpdateMyCarByGravitySense();
		ReviseCamera();
		
		if (isCarOnRoad)
		{
			MakeTracks();
		}
		
		// Scraping a road edge costs a random 0 to 30% of MaxHp, repeated on every step the
		// condition holds.
		if(Dis_L <= -1 )
		{
			SoundManager.PlaySound((int)Global.GAME_SOUND.collision, -1, false, 0);
			float percent = Random.Range(Time.fixedDeltaTime, 0.3f);
			HP -= Mathf.Lerp(0, MaxHp, percent);	
		}
		
		if (Dis_R >= 1)
		{
			SoundManager.PlaySound((int)Global.GAME_SOUND.collision, -1, false, 0);
			float percent = Random.Range(Time.fixedDeltaTime, 0.3f);
			HP -= Mathf.Lerp(0, MaxHp, percent);
		}
		
		// True for the whole second in which the integer part of now mod 11 is 0, so the check
		// runs on every step of that second.
		if (((int)(now % 11)) == 0)
		{
			CheckActiveCars();
		}
	}
	
	/// <summary>
	/// Disposes NPC cars that are disabled or farther than NPC_DISPOSE_DIS along z. Keys are copied
	/// first so the dictionary can change while cars are disposed.
	/// </summary>
	private void CheckActiveCars()
	{
		Dictionary<int, NpcCar> cars = NpcCar.ActiveCars;
		int len = cars.Count;
		if (len > 0)
		{			
			int[] ints = new int[len];
			cars.Keys.CopyTo(ints, 0);
			NpcCar car = null;
			for (int i = len - 1 ; i >= 0 ; i--)
			{
				cars.TryGetValue(ints[i], out car);
				if (car.enabled)
				{
					if (Mathf.Abs( car.trans.position.z -trans.position.z ) > Global.NPC_DISPOSE_DIS )
					{
						car.Dispose();
					}
				}
				else
				{
					car.Dispose();
				}
			}
		}
	}
	
	protected override float Move(float speed)
	{
		float s = base.Move(speed);
		// MoveSpace shifts by the same forward amount so turret shots keep pace with the car.
		LSTurret.MoveSpace.Translate(Vector3.forward * s);
		Global.DISTANCE += s;
		if (now-lastSetGameLevelTime >10)
		{
			// The level is recomputed at most every 10 s. With DISTANCE 2500 and
			// GAMELV_UP_DISTANCE 1000, it is 2 + 1 = 3.
			Global.SetGameLevel((int)(Global.DISTANCE/Global.GAMELV_UP_DISTANCE)+1);
			lastSetGameLevelTime = now;
		}
		
		Global.SCORE += s * Global.GAME_LEVEL_RATE * 1.5f;
		
		// update pannel score
		if (now - updateUITime >= 0.5f)
		{
			GameUI.Instance.SetScore((int)Global.SCORE);
			updateUITime = now;
		}
		// The scene is told the car's position only while no next scene is linked.
		if (CurScene.NextScene == null)
		{
			CurScene.UpdatePos(trans.position);
		}
		
		// dis is whole thousands of distance. Achievements use equality, so each fires on every
		// step within that thousand, and IsAchievementNotReached keeps the popup from repeating.
		int dis = (int)(Global.DISTANCE / 1000);
		if (dis == Global.ACHIEVEMENT_NUM[Global.AT_5_KM])
		{
			if (LocalDB.IsAchievementNotReached(Global.AT_5_KM))
			{
				Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_5_KM);
			}
		}
		else if (dis == Global.ACHIEVEMENT_NUM[Global.AT_50_KM])
		{
			if (LocalDB.IsAchievementNotReached(Global.AT_50_KM))
			{
				Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_50_KM);
			}
		}
		else if (dis == Global.ACHIEVEMENT_NUM[Global.AT_200_KM])
		{
			if (LocalDB.IsAchievementNotReached(Global.AT_200_KM))
			{
				Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_200_KM);
			}
		}
		
		
		// Each whole thousand driven is added to the total once, when it is reached.
		Global.TOTAL_DISTANCE += dis - countedKm;
		countedKm = dis;
		// totalDrive is saved here only when the total equals the achievement target, and
		// otherwise in Dispose.
		if (Global.TOTAL_DISTANCE == Global.ACHIEVEMENT_NUM[Global.AT_GOD_DRIVER])
		{
			LocalDB.totalDrive = Global.TOTAL_DISTANCE	;
			if (LocalDB.IsAchievementNotReached(Global.AT_GOD_DRIVER))
			{
				Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_GOD_DRIVER);
			}
		}
		
		return s;
	}
	
#endregion
	
	
	public void BrakeOn(bool value)
	{
		// Killing tweens cancels any running speed tween before the brake or release tween starts.
		// Both tweens take 1 s.
		Go.killAllTweensWithTarget(this);
		if (value)
		{
			if (LocalDB.GetFirst(LocalDB.FIRST_USE_BRAKE))
			{
				Facade.Instance.SendNotification(Notifications.HIDE_HAND);
				LocalDB.SetFirst(LocalDB.FIRST_USE_BRAKE);
			}
			Go.to(this, 1, new GoTweenConfig().floatProp("Speed", DefaultSpeed * 0.5f));
		}
		else
		{			
			Go.to(this, 1, new GoTweenConfig().floatProp("Speed", DefaultSpeed));		
		}				
	}
	
	private void OnCollisionEnter(Collision info)
	{
		Collider collider = null;		
		Vector3 normal;
		// mt is the collision's relative speed. Only the first contact on a box or mesh collider
		// is handled, because both branches return.
		float mt = info.relativeVelocity.magnitude;
		foreach (ContactPoint cp in info.contacts)
		{
			collider = cp.otherCollider;
			normal = cp.normal;
				
			if ( collider is BoxCollider)
			{
				ShowCollideFx(cp.point);
				if (collider.name == "Block")
				{
					float ratio = 0;
				
					// ratio is the share of the normal along the road's axis, times 20. On an
					// up/down road, a head-on block hit has ratio 20, so mt 2 costs 2 * 1200 * 20
					// = 48000 HP. A glancing hit costs near 0.
					if (CurScene.dir == CommonEnum.DIR.UP || CurScene.dir == CommonEnum.DIR.DOWN)
					{
						ratio = Mathf.Abs(normal.z) * 20;
					}
					else
					{
						ratio = Mathf.Abs(normal.x) * 20;
					}
					HP -= mt*1200* ratio;
				}
				else
				{
					//hit npccar or obstcales
					NpcCar targetCar = collider.GetComponent<NpcCar>();
					if (targetCar != null)
					{		
						targetCar.hasStriked = true;
						if (targetCar != null)
						{
							// In ST_NORMAL both cars take mass-based damage. In ST_HIGHSPEED only
							// the NPC is damaged. Other states deal no damage here.
							if (_state == Car.ST_NORMAL)
							{
								targetCar.HP -= _rigid.mass * mt * 0.4f;
								HP -= targetCar.rigidbody.mass * mt * 0.3f;
							}
							else if (_state == ST_HIGHSPEED)					
							{
								targetCar.HP -= targetCar.rigidbody.mass * mt * 4;
							}
							
							if (targetCar.HP <=0)
							{
								GameUI.Instance.ShowKill();							
							}
						}
					}
			
				}
				
				if (mt > 2.5f)
				{
					SoundManager.PlaySound((int)Global.GAME_SOUND.collision);
				}
				return;			
			}			
			if ( collider is MeshCollider)
			{											
				// Mesh hits damage only when a normal's x or z magnitude exceeds 0.7, which rules
				// out mostly upward normals such as the road surface, and only when mt > 1.
				if (CurScene.dontHitDie)
				{
					return;
				}
				if (normal.x >0.7f || normal.x < -0.7f || normal.z > 0.7f || normal.z < -0.7f)
				{
					if (mt> 1)
					{
						HP -= _rigid.mass * mt * 0.5f;
					}
					if (mt > 2.5f)
					{
						SoundManager.PlaySound((int)Global.GAME_SOUND.collision);
					}
				}
				
				return;
			}			
		}
}

	protected void ShowCollideFx(Vector3 pos)
	{
		if (CollideFx != null)
		{
			// The effect is parented to the car so it travels with it.
			GameObject o = Instantiate(CollideFx) as GameObject;
			o.transform.position = pos;
			o.transform.parent = trans;
		}
	}



	/// <summary>
	/// Along the road, the camera holds cam_dis from the car, placed by direction. Across the road
	/// it moves by rate, which is 0.08 + |offset| * fixed step. With an offset of 5 and a step of
	/// 0.02, it moves 0.18 per step and snaps once within rate.
	/// </summary>
	private void ReviseCamera()
	{	
		Vector3 camPos = cam_trans.position;
		Vector3 carPos = trans.position + new Vector3(0, cam_origin_height, 0);
		
		Vector3 dis = camPos - carPos;
		
		float rate = 0.08f;
		if (CurScene.dir == CommonEnum.DIR.UP || CurScene.dir == CommonEnum.DIR.DOWN)
		{
			rate = Mathf.Lerp(rate, rate + (dis.x<0 ? -dis.x : dis.x), Time.fixedDeltaTime);
			if (dis.x > rate)
			{			
				camPos.x -= rate;
			}			
			else if(dis.x < -rate)
			{				
				camPos.x += rate;
			}
			else
			{
				camPos.x = carPos.x;
			}
			if (CurScene.dir == CommonEnum.DIR.UP)
			{
				camPos.z = carPos.z + cam_dis;
			}
			else
			{
				camPos.z = carPos.z - cam_dis;
			}
		}
		else
		{
			rate = Mathf.Lerp(rate, rate + (dis.z<0 ? -dis.z : dis.z), Time.fixedDeltaTime);
			
			if (dis.z > rate)
			{			
				camPos.z -= rate;
			}			
			else if(dis.z < -rate)
			{				
				camPos.z += rate;
			}
			else
			{
				camPos.z = carPos.z;
			}
			if (CurScene.dir == CommonEnum.DIR.RIGHT)
			{
				camPos.x = carPos.x + cam_dis;
			}
			else
			{
				camPos.x = carPos.x - cam_dis;
			}
		}
		
		
			
		// Height snaps to the car unless it is more than 3 off, in which case it moves 3 per step.
		if (dis.y > 3)
		{
			camPos.y -= 3;
		}
		else if (dis.y< -3)
		{
			camPos.y += 3;
		}
		else
		{
			camPos.y = carPos.y;
		}
		
		cam_trans.position = camPos;
	}
	
	/// <summary>
	/// Places the camera at the origin distance in one step, with the original pitch and roll and
	/// the scene's yaw. Revival uses this.
	/// </summary>
	private void ReviseCameraImmediately()
	{
		Vector3 camPos = cam_trans.position;
		Vector3 carPos = trans.position + new Vector3(0, cam_origin_height, 0);
		
		if (CurScene.dir == CommonEnum.DIR.UP || CurScene.dir == CommonEnum.DIR.DOWN)
		{
			camPos.x = carPos.x;
			camPos.y = carPos.y;
			
			if (CurScene.dir == CommonEnum.DIR.UP)
			{
				camPos.z = carPos.z + cam_origin_dis;
			}
			else
			{
				camPos.z = carPos.z - cam_origin_dis;
			}
		}
		else
		{
			camPos.z = carPos.z;
			camPos.y = carPos.y;
			
			if (CurScene.dir == CommonEnum.DIR.RIGHT)
			{
				camPos.x = carPos.x + cam_origin_dis;
			}
			else
			{
				camPos.x = carPos.x - cam_origin_dis;
			}
		}
		
		camPos.y = carPos.y;
		cam_trans.position = camPos;
		Vector3 r = cam_origin_rotation.eulerAngles;
		r.y = CurScene.transform.eulerAngles.y;
		cam_trans.rotation = Quaternion.Euler(r);
		
	}
	
	public void ShowSpeedLine(bool value = true)
	{
		if (speedLine != null)
		{
			CommonUtil.SetActiveRecursively(speedLine, value);
		}
	}
	
	public void UseItem(int id)
	{
		int soundIndex = (int)Global.GAME_SOUND.prop;
		switch (id)
		{
		case Global.ITEM_GOLD:
			GetItemTimer = now;
			GetItemFx.SetActive(true);
			soundIndex = (int)Global.GAME_SOUND.coins;
			GameUI.Instance.AddGold(10);
			break;
		case Global.ITEM_LAND_MINE:
			// Hazards apply only in ST_NORMAL without a shield, so ST_HURT, entry and high speed
			// ignore them. With power 100 and GAME_LEVEL_RATE 0.5, a mine deals 120 to 180.
			if (_state == Car.ST_NORMAL && !hasShield)
			{
				soundIndex = (int)Global.GAME_SOUND.bomb;
				Random.seed ++;
				HP = _hp - Game.Instance.LANDMINE_POWER * (Random.Range(0.8f,1.2f)) *  Mathf.Lerp (1f, 2f, Global.GAME_LEVEL_RATE);//设置点*(随机范围为0.8~1.2)*(游戏程度的百分比float变化数值从1.0的攻击力变到2.0)
			}
			break;
		case Global.ITEM_STAR_BOMB:
			if (_state == Car.ST_NORMAL && !hasShield)
			{
				soundIndex = (int)Global.GAME_SOUND.bomb;
				HP = _hp - Game.Instance.STARBOMB_POWER * (Random.Range(0.8f,1.2f)) * Mathf.Lerp (1f, 2f, Global.GAME_LEVEL_RATE);//设置点*(随机范围为0.8~1.2)*(游戏程度的百分比float变化数值从1.0的攻击力变到2.0)
			}
			break;
		
		case Global.ITEM_BLOCK_LINE1:
		case Global.ITEM_BLOCK_LINE2:
			if (_state == Car.ST_NORMAL && !hasShield)
			{
				// Slip items switch to ST_HURT, slow the car to 40 to 80%, and go back to ST_NORMAL
				// when the tween finishes.
				state = Car.ST_HURT;
				soundIndex = (int)Global.GAME_SOUND.electricity;
				ShowBlueFire(Random.Range(1,4));
				Go.to(this, 1, new GoTweenConfig().floatProp("Speed", DefaultSpeed * Random.Range(0.4f,0.8f)).onComplete(c => {
					state = Car.ST_NORMAL;
				}));
				HP = _hp - MaxHp * (Random.Range(0.05f, 0.15f));
			}
			break;
		case Global.ITEM_NITRO:
			// A refill of more than 30% animates the nitro bar.
			Nitro =  NitroTime;	
			break;
		case Global.ITEM_AMMOBOX:
			soundIndex = (int)Global.GAME_SOUND.reload;
			// The count clamps at MaxBulletNum, but the UI still shows the full AMMOBOX_ADD_NUM.
			BulletNum += Global.AMMOBOX_ADD_NUM;
			GameUI.Instance.ShowAddBullet(Global.AMMOBOX_ADD_NUM);
			break;
		case Global.ITEM_MEDICINE:			
			ShowHeal();
			break;
		case Global.ITEM_SUPERNITRO:			
			state = ST_HIGHSPEED;
			break;
		case Global.ITEM_MISSILE:			
			soundIndex = (int)Global.GAME_SOUND.reload;
			MissileNum++;
			if (LocalDB.GetFirst(LocalDB.FIRST_USE_MISSILE))
			{
				Facade.Instance.SendNotification(Notifications.SHOW_HAND, LocalDB.FIRST_USE_MISSILE);
			}
			break;
		case Global.ITEM_GUEST:			
			Global.hasGetGuest = true;
			GameUI.Instance.ShowWarnning("You get a slot box.", Color.green);
			break;
		case Global.ITEM_KMLINE:
			soundIndex = (int)Global.GAME_SOUND.good;
			// Reaching a km line heals 30% of MaxHp.
			ShowHeal(0.3f);
			break;
		}
		
		// The prop sound plays for any id that does not set its own sound, including hazards blocked by a
		// shield.
		SoundManager.PlaySound(soundIndex);
	}
	
	public void UseItem(Item item)
	{
		UseItem(item.Type);
	}		
	
	
	/// <summary>
	/// Adds percent of MaxHp through HP, so a shield doesn't block it. The effect is placed at the
	/// car's origin.
	/// </summary>
	public void ShowHeal(float percent = 1)
	{
		HP += MaxHp * percent;
		GameObject o = (GameObject)Instantiate(HealFx);
		o.name = "Heal";
		o.transform.parent = trans;
		o.transform.localPosition = Vector3.zero;
	}
	
	public override void On_BulletFire(GameObject obj)
	{
		base.On_BulletFire(obj);
		// Reaching 0 turns AutoShoot off through the BulletNum setter.
		BulletNum--;
	}
	
	public int BulletNum
	{
		get
		{
			return _bulletNum;
		}
		set
		{
			// Setting an unchanged count skips the UI update. Otherwise the count clamps to the
			// range 0 to MaxBulletNum, and auto fire runs only while bullets remain.
			if(_bulletNum == value)
				return;
			_bulletNum = value < 0 ? 0 : (value > MaxBulletNum ? MaxBulletNum : value);
			GameUI.Instance.SetBulletNum(_bulletNum);
			AutoShoot = _bulletNum> 0;
		}
	}
	
	public int BulletEmptyNum()
	{
		return MaxBulletNum - _bulletNum;
	}

	
	public override void On_MissileFire(GameObject obj)
	{
		base.On_MissileFire(obj);
		Global.usedMissilesInARound ++;
		MissileNum--;
		SoundManager.PlaySound((int)Global.GAME_SOUND.missile);
		// Auto launch is switched off after every shot, so each launch needs a new request.
		AutoLaunchMissile = false;
	}

	public int MissileNum
	{
		get
		{
			return LocalDB.MissileNum;
		}
		set
		{
			// Stored through LocalDB, not in a field, and capped at BUY_ITEM_GET_NUM[0].
			value = value < 0 ? 0 : (value > Global.BUY_ITEM_GET_NUM[0] ? Global.BUY_ITEM_GET_NUM[0] : value);
			LocalDB.MissileNum = value;
			GameUI.Instance.SetMissileNum(value);
			
				// show missile
			if (Missiles.Length > 0)
			{
				foreach (LSTurret missile in Missiles)
				{
					CommonUtil.SetActiveRecursively(missile.gameObject, false);
				}
				// At most two turret models are shown. A count of 5 shows Missiles[0] and
				// Missiles[1], so Missiles needs at least that many entries.
				value = value > 2 ? 2 : value;
				for (int  i = 0 ; i < value ; i ++)
				{
					CommonUtil.SetActiveRecursively(Missiles[i].gameObject, true);
				}
				
			}
			
			
		}
	}
	
	public bool AutoLaunchMissile
	{
		get
		{
			if (missile == null)
				return false;
			else
				return missile.AutoShoot;
			
		}		
		set
		{
			// The turret is picked on the first enable as the first active one, then kept. The
			// getter returns false until one is picked.
			if (value && missile == null && Missiles.Length > 0)
			{
				//show missile
				foreach (LSTurret t in Missiles)
				{
					if (t.gameObject.active)
					{
						missile = t;
						break;
					}
				}
			}
			
			if (missile != null)
			{
				missile.AutoShoot = value;
			}
			
			GameUI.Instance.SetMissileEnable(value);			
		}		
	}	
	
	
	public void Entry(Scene s)
	{
		CurScene = s;
		Init();
		Vector3 pos = StartPosition;
		
		// The car starts 30 behind StartPosition while the camera sits at its origin offset, so
		// ST_ENTRY pulls the camera in as the car rolls forward.
		pos.z -= 30;
		trans.eulerAngles = Vector3.zero;
		trans.position = pos;
		cam_trans.position = StartPosition + new Vector3(0, 0, cam_origin_dis);
		cam_trans.rotation = cam_origin_rotation;				
		state = ST_ENTRY;
	}
	
	public void Revival()
	{
		// The component stays disabled during the reset and is enabled again near the end.
		enabled = false;
		_rigid.angularVelocity = Vector3.zero;		
		ResetVelocity();
		// Zeroing _hp first makes the refill an increase, so an active shield can't block it.
		_hp = 0;
		HP = MaxHp;

		if (CurScene.CantRevival && CurScene.PreScene != null)
		{
			CurScene = CurScene.PreScene;
		}
			
		if (CurScene.gameObject.activeSelf == false)
		{
			CommonUtil.SetActiveRecursively(CurScene.gameObject, true);
		}
		trans.parent = CurScene.transform;	
		trans.localEulerAngles = Vector3.zero;
		
		// The car goes 10 in from the scene's start, at GEN_Y, in scene space, and is then
		// unparented.
		trans.localPosition = new Vector3(0, CurScene.GEN_Y, 10- CurScene.HalfLength);		
		trans.parent = null;
		ReviseCameraImmediately();
		// After the snap, the camera moves 20 forward, and ST_ENTRY eases it back.
		cam_trans.Translate(Vector3.forward * 20);
		CommonUtil.SetActiveRecursively(gameObject, true);
		
		DestroyAllEffectFx();
		
		ShootFxEnable = false;
		MissileNum = LocalDB.MissileNum;
		Nitro = NitroTime;

		Facade.Instance.SendNotification(Notifications.HIDE_TIP);
		state = ST_ENTRY;
		_collider.enabled = true;
		enabled = true;
		_rigid.isKinematic = false;
		
		StartShield(false);
	}
	
	public override void Dispose()
	{
		base.Dispose();
		// Saves the run's total and per-round distance, hides the tip and hand, and requests the
		// revive screen.
		LocalDB.totalDrive = Global.TOTAL_DISTANCE	;
		LocalDB.driveInARound = (int)(Global.DISTANCE / 1000);
		if (Tips.IsShow)
			Facade.Instance.SendNotification(Notifications.HIDE_TIP);
		Facade.Instance.SendNotification(Notifications.HIDE_HAND);
		Facade.Instance.SendNotification(Notifications.SHOW_REVIVE);
	}
	
	public static PlayerCar CreateInstance(int idx)
	{		
		if (instance != null)
		{
			// Only one player car exists, so any earlier one is destroyed first, and its statics
			// cleared so the new car looks up its camera and effects.
			Destroy(instance.gameObject);
			Destroy();
		}
		// Loads prefab "MyCar/Car" + idx. Setting Idx computes the stats and runs Init, so idx
		// must be at least 1.
		instance = ((GameObject)Instantiate(Resources.Load("MyCar/Car" + idx))).GetComponent<PlayerCar>();
		instance.Idx = idx;
		return instance;
	}
	
	public static void Destroy()
	{
		instance = null;
		// Clearing cam makes the next init capture the camera, speed line and effects again.
		cam = null;
		cam_trans = null;
		speedLine = null;
	}
}
