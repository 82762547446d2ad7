/*
 * Drives enemy cars that chase the player's car, ram it, throw star bombs and flee when badly
 * damaged, and tracks every live enemy in a static registry. Each AI tick in DoNormal works out
 * where this car is relative to the player along the current scene's direction, then runs the
 * branch for the current SubState. That branch may change speed, start a timed turn or start the
 * bomb-face wobble, which ends by spawning a bomb. The static lock-on target is shared by all
 * enemies, so only one car is locked at a time. Damage, items and the kill rewards all pass
 * through SetHP.
 */
using UnityEngine;
using System.Collections.Generic;
using IceEngine.Patterns;
using IceEngine.Extensions;

public class NpcCar : Car
{
	/// <summary>
	/// Live cars keyed by GetInstanceID; OnEnable adds, OnDisable and Dispose remove, and
	/// RemainNum, Destroy, Parent and State read it.
	/// </summary>
	public static readonly Dictionary<int,NpcCar> ActiveCars = new Dictionary<int, NpcCar>();
	public const byte SB_NORMAL = 0;
	public const byte SB_STRIKE = 1;        //出击
	public const byte SB_ESCAPE = 2;        //逃跑

	public float StrikeRate = 0.1f;
	/// <summary>
	/// Shared by all instances: the one car currently locked on, or null.
	/// </summary>
	protected static NpcCar _lockOnTarget;
	protected static PlayerCar player;
    private float speedScale;
	protected UISlider LifeBar;    
	public float BombInterval = 2;
	protected Transform bombFace;
	
	protected float startTurnTime = 0;
	protected float turnTime = 0;
	protected float turnSpeed = 0;

	/// <summary>
	/// Kept apart from the base _state; the SubState setter also resets speed and hasStriked.
	/// </summary>
	protected byte _SubState = SB_NORMAL;   //0为跟行 1为冲撞 2为carry行为
    protected bool hasHurt;
	protected float _bombInterval;
	protected float createBombTimer = 0;
    
	public int idx = 0;
	public int price = 0;
	public int star = 0;
	
	[HideInInspector]
	public bool hasStriked = false;
	
	[HideInInspector]
	public bool _HasDrifted = false;
			
	public int AI_LV;	//AI 级别
	
	void OnDisable() {
		// Removes the car only when the GameObject itself is inactive; disabling just this
		// component keeps it registered.
		if(!gameObject.active){
			ActiveCars.Remove(GetInstanceID());
		}
	}

	void OnEnable(){
		if(gameObject.active){
			ActiveCars[GetInstanceID()] = this;
		}
	}
	
	void OnMouseDown(){
		SetOnTarget();
	}
	
	protected override void _Init(){		
		if(LifeBar == null){
			Transform lfb = transform.Find("HP");			
			if(lfb != null){
				LifeBar = lfb.GetComponent<UISlider>();
			}
		}
		if(bombFace == null){
			bombFace = transform.Find("HP/Face");
		}
		
        // Per-car speed jitter, reused by InitNormal, the strike speed formula and escape speed.
        speedScale = Random.Range(0.96f, 1.015f);		
		player = PlayerCar.instance;
		hasHurt = false;
		bombFace.gameObject.active = false;
		
		// Only cars with AI_LV up to 4 roll for guns. The chance is Lerp(0.5, 1.8,
		// GAME_LEVEL_RATE), so a rate of 0 gives 50% and any rate above about 0.385 always enables
		// them.
		if(Guns.Length > 0 && AI_LV <= 4 && Guns.Length > 0){
			bool gun = Random.Range(0f, 1f) <= Mathf.Lerp(0.5f, 1.8f, Global.GAME_LEVEL_RATE);
			foreach(LSTurret t in Guns){
				t.gameObject.SetActiveRecursively(gun);
			}
		}
	}
	
	protected override void InitNormal(){
		Speed = DefaultSpeed * speedScale;
	}
		
	public void UseItem(int id){
		int snd = (int)Global.GAME_SOUND.prop;
		switch(id){
			case Global.ITEM_LAND_MINE:
				// Mines and star bombs do no harm while the base _state equals SB_STRIKE.
				if(_state != SB_STRIKE){
					snd = (int)Global.GAME_SOUND.bomb;
					Random.seed ++;
					HP = _hp - Game.Instance.LANDMINE_POWER * Random.Range(0.3f, 0.6f);
				}
				break;
			case Global.ITEM_STAR_BOMB:
				if(_state != SB_STRIKE){
					snd = (int)Global.GAME_SOUND.bomb;
					HP = _hp - Game.Instance.STARBOMB_POWER * Random.Range(0.25f, 0.5f);
				}								
				break;
			case Global.ITEM_BLOCK_LINE1:
			case Global.ITEM_BLOCK_LINE2:			
				if(_state != SB_STRIKE){
					// Slows to 40–80% of DefaultSpeed over one second, then sets the state back to
					// SB_NORMAL, and removes 3–7% of MaxHp.
					state = SB_ESCAPE;			
								
					snd = (int)Global.GAME_SOUND.electricity;
												
					ShowBlueFire(Random.Range(1, 3));
						
					Go.to(this, 1f, new GoTweenConfig()
								.floatProp("Speed", DefaultSpeed * Random.Range(0.4f, 0.8f), false)
								.onComplete(c => { state = SB_NORMAL;})
					);
					
					HP = _hp - MaxHp * Random.Range(0.03f, 0.07f);
				}
				break;
		}		
		SoundManager.PlaySound(snd);
	}
	
	/// <summary>
	/// Updates the HP bar, then on death grants stars, gold and score and counts kills toward
	/// achievements.
	/// </summary>
	protected override void SetHP(float value){		
		base.SetHP(value);		
		if(LifeBar != null)
			LifeBar.sliderValue = _hp / MaxHp;
		if(_hp <= 0){
			_hp = 0;
			var p = transform.position;
			GameUI gui = GameUI.Instance;
			if(gui != null){
				gui.effect.ShowGatherStar(p);
				gui.Star += star;
				gui.AddGold(price);
				Global.SCORE += star * price;
				gui.SetScore((int)Global.SCORE);
			}	
			
			if(LocalDB.IsAchievementNotReached(Global.AT_FIRST_BLOOD))
				Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_FIRST_BLOOD);
			
			// Lifetime kill count; the else-if chain raises at most one milestone popup per kill.
			int totalnum = ++LocalDB.KilledNum;
			if(totalnum == Global.ACHIEVEMENT_NUM[Global.AT_GOD_LIKE])
				Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_GOD_LIKE);
			else if(totalnum == Global.ACHIEVEMENT_NUM[Global.AT_DOOM_DUKE])
				Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_DOOM_DUKE);
			else if(totalnum == Global.ACHIEVEMENT_NUM[Global.AT_DOOM_GENERAL])
				Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_DOOM_GENERAL);
			else if(totalnum == Global.ACHIEVEMENT_NUM[Global.AT_DOOM_MAJOR]){
				Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_DOOM_MAJOR);
			}
			
			// Per-round count, checked against its own two thresholds.
			if(++LocalDB.killedInARound == Global.ACHIEVEMENT_NUM[Global.AT_SATAN])
				Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_SATAN);
			else if(LocalDB.killedInARound == Global.ACHIEVEMENT_NUM[Global.AT_DEVIL])
				Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_DEVIL);
		}
	}

	/// <summary>
	/// Toggles the lock: clicking the locked car again clears it, while any other car takes the
	/// lock from the old one.
	/// </summary>
	public void SetOnTarget() {
		if(_lockOnTarget != null){
			_lockOnTarget.UnsetTarget();
		}
		if (_lockOnTarget != this) {			
			Game.Instance.ShowLockTarget(trans);
			_lockOnTarget = this;
		}else{
			_lockOnTarget = null;
		}
		if(_lockOnTarget != null)
			player.SetTarget(_lockOnTarget.gameObject);
	}			

	public void UnsetTarget() {		
		Game.Instance.HideLockTarget(trans);
	}
		
	void CreateBomb(){
		
		// Does nothing until _bombInterval seconds have passed since the last throw.
		if(now - createBombTimer <= _bombInterval) return;

		if(bombFace != null){
			bombFace.gameObject.active = false;
		}		
		Item bomb = Game.Instance.GenerateItem(Global.ITEM_STAR_BOMB);
		
		if(bomb != null){
			Rigidbody rb = bomb.GetComponent<Rigidbody>();
			// Bigger bombs for higher AI levels: AI_LV 5 gives scale 0.95 + 0.55 × 0.5 = 1.225.
			bomb.transform.localScale = Vector3.one * Mathf.Lerp(0.95f, 1.5f, (AI_LV / 10f));
			if(rb != null){ 
				bomb.transform.position = trans.position;
				rb.AddForce(
					new Vector3(Random.Range(-0.4f, 0.4f), Random.Range(1.1f, 1.3f), Random.Range(-0.4f, 0.4f)) * Random.Range(250f, 300f),
					ForceMode.Impulse
				);
				
				// The next gap is random between BombInterval and up to twice that at level rate
				// 0. At rate 1 both ends match, so with the default of 2 it is always 2 s. The
				// timer resets only when a bomb with a Rigidbody was thrown.
				_bombInterval = Random.Range(BombInterval, BombInterval * Mathf.Lerp(2f, 1f, Global.GAME_LEVEL_RATE));
				createBombTimer = now;
			}			
		}
	}
	
	/// <summary>
	/// Shows the face and swings it between +10° and −10° six times at 0.15 s each, about 0.9 s in
	/// all, before CreateBomb runs.
	/// </summary>
	public void ShowBombFace(){
		
		bombFace.gameObject.active = true;
		
		Quaternion q1 = Quaternion.Euler(new Vector3(0,0,10));
		Quaternion q2 = Quaternion.Euler(new Vector3(0,0,-10));
						
		Go.to(bombFace, 0.15f, new GoTweenConfig()
			.localRotation(q1)
			.onComplete(c1=>{
				Go.to(bombFace, 0.15f, new GoTweenConfig()
				.localRotation(q2)
				.onComplete(c2=>{
					Go.to(bombFace, 0.15f, new GoTweenConfig()
					.localRotation(q1)
					.onComplete(c3=>{				
						Go.to(bombFace, 0.15f, new GoTweenConfig()
						.localRotation(q2)
						.onComplete(c4=>{
							Go.to(bombFace, 0.15f, new GoTweenConfig()
							.localRotation(q1)
							.onComplete(c5=>{
								Go.to(bombFace, 0.15f, new GoTweenConfig()
								.localRotation(q2)	
								.onComplete(c6=>{
									CreateBomb();
								}));
							}));	
						}));	
					}));
				}));				
			})
		);
	}

	protected override void DoNormal(){
		base.DoNormal();
			
		Vector3 selfPos = trans.position;
		Scene curSc = CurScene;
		Vector3 playerPos = player.trans.position;
		Vector3 p2self = selfPos - playerPos;		
		// l is how far this car is ahead of the player along the scene direction; a negative value
		// means behind.
		float l = 0f;		//在前方的正投影
		Vector3 sc2r = curSc.transform.position - selfPos;		//当前场景挪到去右边没完全遮住的部分距离总和		
		float s2r = 0f;
				
		if(curSc.dir == CommonEnum.DIR.UP){
			l = p2self.z;
			s2r = sc2r.x;
		}else if(curSc.dir == CommonEnum.DIR.DOWN){
			l = -p2self.z;
			s2r = -sc2r.x;
		}else if(curSc.dir == CommonEnum.DIR.RIGHT){
			l = p2self.x;
			s2r = -sc2r.z;
		}else{
			l = -p2self.x;
			s2r = sc2r.z;
		}

		float absL = l < 0 ? -l : l;
		// Cars left too far behind are recycled and skip the rest of the tick.
		if(l < -Global.NPC_DISPOSE_DIS){			
			Dispose();
			return;
		}
		Random.seed ++;
		float rate = Random.Range(0f, 1f);
		float s2pHalfLength = HalfLength + player.HalfLength;		
		bool flag = false;
			
		switch(_SubState){			
			case SB_ESCAPE:		//carry行为
				// When hit this tick and not already turning, swerves left or right at random for
				// 2–4 s.
				if(hasHurt && turnTime <= 0){
					Random.seed ++;															
					if(rate < 0.5f)
						StartTurn(Random.Range(0.03f, 0.23f), Random.Range(2f, 4f));
					else
						StartTurn(-Random.Range(0.03f, 0.23f), Random.Range(2f, 4f));
				}
				if(now - createBombTimer > _bombInterval){
					if(l > s2pHalfLength * 3 && l < s2pHalfLength * 5){
						ShowBombFace();
					}					
				}
				break;
			case SB_STRIKE:				
				// Once it has struck or fallen below 40% HP, there is a 30% chance to go back to
				// normal; otherwise it turns to the side away from the player.
				if(hasStriked || _hp < MaxHp * 0.4f){	
					if(rate <= 0.3f)
						SubState = SB_NORMAL;
					else{
						float flipSign = 1;
						if(curSc.dir == CommonEnum.DIR.UP){
							flipSign = p2self.x > 0 ? 1f : -1f;
						}else if(curSc.dir == CommonEnum.DIR.DOWN){
							flipSign = p2self.x < 0 ? 1f : -1f;
						}else if(curSc.dir == CommonEnum.DIR.LEFT){
							flipSign = p2self.z < 0 ? 1f : -1f;
						}else if(curSc.dir == CommonEnum.DIR.RIGHT){
							flipSign = p2self.z > 0 ? 1f : -1f;
						}
						if(turnTime <= 0)
							StartTurn(flipSign * Random.Range(0.03f, 0.23f), Random.Range(1.5f, 3f));					
					}
				}
				else{
					Random.seed ++;
					// Lerp clamps t, so ahead by 60 gives 0.5× speed and behind by 60 gives 1.5×,
					// nudging the car toward the player.
					Speed = DefaultSpeed * speedScale * (l > 0 ? Mathf.Lerp(1,0,absL / 120f) : Mathf.Lerp(1,2,absL / 120f));	
					
					if(turnTime <= 0){
						Random.seed ++;
						StartTurn(Random.Range(-0.16f, 0.16f), Random.Range(3f, 6f));
					}
					else if(now - createBombTimer > _bombInterval){						
						// Bombs only from 3.5 to 5 combined half-lengths ahead; Random.Range(-1,
						// 8) gives −1..7, so higher AI_LV passes more often.
						if(l > s2pHalfLength * 3.5f && l < s2pHalfLength * 5f && Random.Range(-1, 8) <= AI_LV){		//3.5倍碰撞距离后开始扔炸弹
							ShowBombFace();
						}
					}
				}				
				break;
			default:				
                if(absL > 120f){
					// Far cars are pulled toward the player with gravity off. At absL 240, d is
					// half of DefaultSpeed and the step is a quarter of it.
					float d = Mathf.Lerp(DefaultSpeed, 0f, 120f / absL); 
					Vector3 movePos = Vector3.MoveTowards(selfPos, playerPos, d * 0.5f);
					movePos.y = curSc.GEN_Y;
					trans.position = movePos;						
					flag = true;
				}				
				if(flag){		//正常行驶
					if(_rigid.useGravity) _rigid.useGravity = false;
				}else{
					if(!_rigid.useGravity) _rigid.useGravity = true;
					CurScene = player.CurScene;					
					if(_rigid.velocity.y < -1){
						// A car falling below the scene's DeadLine is put back at spawn height
						// before it starts striking.
						if(trans.position.y < CurScene.DeadLine){
							trans.SetY(CurScene.GEN_Y);								
						}
					}
					ResetVelocity();					
					SubState = SB_STRIKE;
				}															
				break;
		}
		
		// Runs after the switch, so low HP forces escape whatever branch ran.
		if(_hp <= MaxHp * 0.28f){			//掉血起反方向转弯		
			SubState = SB_ESCAPE;			
		}
		
		//碰到边，转圈
		if(Dis_L < 1f || Dis_R > -1f){				
			Random.seed ++;
			float flipSign = s2r > 0 ? 1f : -1f;
			StartTurn(
				flipSign * Random.Range(0.05f, 0.25f), Random.Range(1.5f, 4f)
			);
		}
		
		if(now - startTurnTime <= turnTime)		{		
			Turn(turnSpeed);			
		}else{
			turnTime = 0;
		}
		// hasHurt only lasts for one AI frame after a bullet or missile hit.
		hasHurt = false;
	}
	
	/// <summary>
	/// Starts a turn at speed for t seconds; DoNormal applies it each tick until the time runs out,
	/// then zeroes turnTime so new turns can start.
	/// </summary>
	public void StartTurn(float speed, float t){
		startTurnTime = now;
		turnSpeed = speed;
		turnTime = t;
	}
	
	public byte SubState{
		get{
			return _SubState;
		}
		set{			
			// Setting the same value does not reset hasStriked or speed.
			if(_SubState == value) return;
			
			_SubState = value;
			hasStriked = false;
			switch(_SubState){
				case SB_ESCAPE:				
					Speed = DefaultSpeed * 1.02f * speedScale;
					break;			
				case SB_STRIKE:
					Speed = DefaultSpeed;
					break;
				default:
					Speed = DefaultSpeed;
					break;
			}
		}
	}
	
	public static NpcCar GetLockOnTarget() {
		return _lockOnTarget;
	}
	
	/// <summary>
	/// The parameter hides the static player field. The lock effect flies from that object's
	/// position to one unit above this car in 0.5 s, then locks it.
	/// </summary>
	public void On_TurretLock(GameObject player) {	
		if(_lockOnTarget == this) return;
		
		Transform et = Game.Instance.LockTargetEffect.transform;				
		et.parent = trans;		
		et.eulerAngles = cam_trans.eulerAngles;	
		et.position = player.transform.position;
		
		et.localPositionTo(0.5f, new Vector3(0,1,0))
		.setOnCompleteHandler(c =>{
			SetOnTarget();
		});
		
		et.gameObject.SetActiveRecursively(true);		
	}
	
	public override void On_HitByBullet(LSHit hit){
		if(_state == SB_STRIKE) return;		//自旋状态下再次碰撞不被导弹攻击
		base.On_HitByBullet(hit);	
		hasHurt = true;	 	
		if(_hp <= 0){
			GameUI.Instance.ShowKill();
		}
	}

	public override void On_HitByMissile(LSHit hit){	
		base.On_HitByMissile(hit);		
		// Extra missile damage applies only while the car is still alive after base handling.
		if(_hp > 0)
			HP -= hit.power;
		hasHurt = true;		
		if(_hp <= 0){
			SoundManager.PlaySound((int)Global.GAME_SOUND.monsterkill);			
			GameUI.Instance.ShowKill();
		}
	}
	
	/// <summary>
	/// Clears the lock if it points at this car and unregisters it.
	/// </summary>
	public override void Dispose(){
		base.Dispose();		
		Game.Instance.HideLockTarget(trans);		
		if(_lockOnTarget == this)
			_lockOnTarget = null;
		Game.RecoverNpcCar(this);
		
		int id = GetInstanceID();
		if(ActiveCars.ContainsKey(id)){
			ActiveCars.Remove(id);
		}
	}
	
	public static void Destroy(){
		
		if(_lockOnTarget != null)
			_lockOnTarget.UnsetTarget();
		
		// Copies to an array first because Dispose removes entries from ActiveCars during the
		// loop.
		NpcCar[] clist = new NpcCar[ActiveCars.Count];
		ActiveCars.Values.CopyTo(clist, 0);
		
		foreach(NpcCar nc in clist){
			nc.Dispose();		
		}
		ActiveCars.Clear();		
		
		_lockOnTarget = null;
	}
	
	public static int RemainNum(){
		// Becomes negative if more cars are active than MAX_NPCCAR_NUM.
		return Global.MAX_NPCCAR_NUM - ActiveCars.Count;
	}
	
	public static Transform Parent{
		set{
			foreach(NpcCar c in ActiveCars.Values){
				c.trans.parent = value;
			}
		}
	}
	
	/// <summary>
	/// Sets the base state on every registered car at once.
	/// </summary>
	public static byte State{
		set{
			foreach(NpcCar c in ActiveCars.Values){	
				c.state = value;
			}				
		}
	}
}
