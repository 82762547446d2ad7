/*
 * Runs the in-game HUD. Awake caches the child widgets by name, fills the HandPointer positions,
 * registers a GameMediator and sets the static Instance; the setters and Show methods only update
 * those cached widgets, so none of them may run before Awake. NGUI OnClick and OnTouch send button
 * presses on as Facade notifications or PlayerCar calls, and Update turns a held wheel touch into
 * the static DirAngle. Floating texts go through one HUDText, BulletClip draws the ammo bar and
 * UIEffect animates pooled star sprites.
 */
using UnityEngine;
using System;
using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Utils;
using IceEngine.Timer;

public class GameUI : MonoBehaviour
{
	public GameObject HudTextPrefeb;	

	private const string ADD_FORMAT = "{0} +{1}";		//增加数据文字显示格式
	/// <summary>
	/// Subtracted from the wheel touch angle in Update, so a touch on the 45-degree diagonal counts
	/// as straight ahead.
	/// </summary>
	private	const float DEFAULT_0 = Mathf.PI / 4;
	
	public static GameUI Instance;

	public static float DirAngle;						//横摇杆角度
	public static Camera mainCamera;
	
	private GameObject pauseBtn;							//暂停按钮
	private GameObject resumeBtn;							//继续按钮
	private UISlider hpBar;								//血条对象	
	private UISlider collectBar;							//收集条对象	
	private UISlider nitro;								//氮气条对象	
	private UILabel scoreTxt;								//分数显示文本
	
	private Transform missile;								//导弹图标
	private UISprite missileSprite;
	private UILabel missileNum;
	
	private Transform shield;								//护盾图标
	private UISprite shieldSprite;
	private UILabel shieldNum;
	
	private UISprite left;									//左滚动指示对象
	private UISprite right;								//右滚动指示对象

	private BulletClip clip;								//子弹夹
	private UILabel GoldTxt;
		
	private GameObject Wheel;								//摇杆对象
	private Transform wheel;								//摇杆对象	
	/// <summary>
	/// Static; set by OnTouch on the wheel and cleared on release in Update, in OnWheelOut and in
	/// Awake.
	/// </summary>
	private static bool isOnWheel;						//是否在滚动
	private ShowItems showItem;							//道具展示对象
	
	/// <summary>
	/// Starts at -1, so the first assignment (Star = 0 in Awake) differs from it and draws the bar.
	/// </summary>
	private int _star = -1;
	
	public int Star {
		get {
			return _star;
		}
		
		set {
			// Clamped to 1..50, so Star = 0 shows 1/50 of the bar, and Star = 25 gives a slider
			// value of 0.5.
			value = value < 1 ? 1 : value > 50 ? 50 : value;
			if(_star == value) {
				return;
			}
			_star = value;
			collectBar.sliderValue = _star / 50.0f;
			// A full bar tweens Star down to 0 over two seconds, which the clamp turns into 1, and
			// asks for the reward screen.
			if(_star == 50) {
				Go.to(this, 2f, new GoTweenConfig().intProp("Star", 0, false));
				Facade.Instance.SendNotification(Notifications.SHOW_REWARD);
			}
		}
	}

	
	private int _score;
	public void SetScore(int value) {
		// Equality is checked before clamping, so SetScore(int.MinValue) from Awake differs from
		// the stored 0, is clamped to 0 and writes "0" to the label.
		if(_score == value) {
			return;
		}
		_score = value < 0 ? 0 : value;
		scoreTxt.text = _score.ToString();
	}
	
	private float _hp = -1f;
	public float HP {
		get {
			return _hp;
		}
		set {
			// Only negatives are clamped, and the value goes straight into the HP slider.
			value = value < 0 ? 0 : value;	
			if(Mathf.Approximately(_hp, value)) {
				return;
			}
			_hp = value;
			hpBar.sliderValue = _hp;	
		}
	}
	
	public int Gold {
		get {
			return LocalDB.gold;
		}
		
		set {
			// Writes through to LocalDB, so the amount outlives this HUD; negatives become 0 in
			// both the store and the label.
			LocalDB.gold = value < 0 ? 0 : value;
			GoldTxt.text = (value < 0 ? 0 : value).ToString();
		}
	}


	public float Nitro {
		get { return nitro.sliderValue; }
		set {
			nitro.sliderValue = value < 0 ? 0 : (value > 1 ? 1 : value);
		}
	}
		
	private HUDText mText;
	[HideInInspector]
	public UIEffect effect;
	
	/// <summary>
	/// 上次显示击杀数
	/// </summary>
	private static int lastShowKill = int.MinValue;
	
	void Awake()
	{
		LocalDB.Init();
		Global.CheckPerformanceLevel();
		// Resets the static guard that ShowKill uses, so a new round shows its first kill count.
		lastShowKill = int.MinValue;
		
		Transform cacheTransform = transform;
		
		GameObject text = NGUITools.AddChild(HUDRoot.go, HudTextPrefeb);
		mText = text.GetComponentInChildren<HUDText>();
		mText.interval = 0.5f;
		mText.transform.localScale = new Vector3(0.06f, 0.06f, 0.06f);
		
		pauseBtn  = cacheTransform.Find("Pause").gameObject;
		resumeBtn = cacheTransform.Find("Resume").gameObject;
		hpBar = cacheTransform.Find("HP").GetComponent<UISlider>();
		nitro = cacheTransform.Find("Nitro").GetComponent<UISlider>();
		GoldTxt = cacheTransform.Find("GoldTxt").GetComponent<UILabel>();
		collectBar = cacheTransform.Find("Collect").GetComponent<UISlider>();
		scoreTxt = cacheTransform.Find("ScoreTxt").GetComponent<UILabel>();
		
		missile = cacheTransform.Find("Missile");
		missileNum = missile.Find("Num").GetComponent<UILabel>();
		missileSprite = missile.GetComponentInChildren<UISprite>();
		
		shield = cacheTransform.Find("Shield");
		shieldNum = shield.GetComponentInChildren<UILabel>();
		shieldSprite = shield.GetComponentInChildren<UISprite>();

		showItem = cacheTransform.Find("ShowItem").GetComponent<ShowItems>();

		clip = new BulletClip(cacheTransform.Find("BulletClip"));
		
		Transform wheelTransform = cacheTransform.Find("Wheel");
		Wheel = wheelTransform.gameObject;
		left = wheelTransform.Find("left").GetComponent<UISprite>();
		right = wheelTransform.Find("right").GetComponent<UISprite>();
		wheel = wheelTransform.Find("wheel");

		effect = new UIEffect(cacheTransform.Find("UIEffect"));
		
		mainCamera = UICamera.mainCamera;
		
		// These indexes are the LocalDB first-use keys, which HandPointer.Show later uses to place
		// its pointer; the speed-up spot is a fixed local position.
		HandPointer.Positions[LocalDB.FIRST_USE_SPEEDUP] = new Vector3(30f, -60f, 0f);	//SpeedUpPosition
		HandPointer.Positions[LocalDB.FIRST_USE_BRAKE] = cacheTransform.Find("Brake").localPosition;			//BrakePosition
		HandPointer.Positions[LocalDB.FIRST_USE_MISSILE] = missile.localPosition;						//Missile
		

		if(LocalDB.useGravity) {
			Wheel.SetActiveRecursively(false);
		}
				
		Gold = LocalDB.gold;																	//上一局拿到的金币
		Star = 0;
		SetScore(int.MinValue);
		
		Instance = this;
		
		Facade.Instance.RegisterMediator(new GameMediator());			//receive others notification
		isOnWheel = false;
		effect.HideAll();

		enabled = true;
	}
	
	private int onWheelTouchId;
	void Update() {
		// Escape or Home toggles pause through a notification, except after the player has died.
		if(Game.Instance.state != GameState.DIE) {
			if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home)) {
				if(Global.GAME_PAUSE) {
					Facade.Instance.SendNotification(Notifications.RESUME_GAME);
				} else {
					Facade.Instance.SendNotification(Notifications.PAUSE_GAME);
				}				
			}
		}
			
		if(isOnWheel) {
			// Only the touch that started on the wheel steers, looked up by the ID saved in
			// OnTouch; if that touch is gone, nothing changes this frame.
			UICamera.MouseOrTouch touch = UICamera.GetTouch(onWheelTouchId);
			if(touch != null) {
				Vector2 pos = touch.pos;				
	        	// A touch at (100, 100) gives atan2 = PI/4 and so DirAngle 0. A touch at (0, 100)
	        	// gives PI/2 - PI/4 ≈ 0.785, which turns the wheel by about 62.8 and lights the
	        	// left arrow.
	        	DirAngle = Mathf.Atan2(pos.y, pos.x) - DEFAULT_0;
				wheel.localEulerAngles = new Vector3(0f, 0f, DirAngle * 80f);
				if(DirAngle > 0) {
					left.color = Color.green;
					right.color = Color.white;
				} else if(DirAngle < 0) {
					left.color = Color.white;
					right.color = Color.green;
				} else {
					left.color = Color.white;
					right.color = Color.white;
				}
			}
		}
		
		if(Input.GetMouseButtonUp(0) || UICamera.touchCount <= 0) {		//按舵轮，手指滑动电脑鼠标按键弹起也会触发状态
			isOnWheel = false;
		}
	}
	
	public void AddGold(int gold) {
		Gold = LocalDB.gold + gold;
		if(mText != null) {
			// A loss of 5 shows as red "$-5", a gain of 50 or more as orange "$+50", and smaller
			// gains as yellow "+10".
			if(gold < 0) {
				mText.Add("$" + gold, Color.red, 0);
			} else if(gold >= 50) {
				mText.Add("$+" + gold, new Color(1f, 0.7f, 0f), 0);
			} else {
				mText.Add("+" + gold, Color.yellow, 0);
			}
			
		}
	}
		
	public void ShowWarnning(string str, Color color = default(Color)) {
		if(mText != null) {
			// The text appears once, after 0.8 seconds; an unset color, or an explicit transparent
			// black, is shown as red.
			IceTimer.Start(0.8f, 1, null, () => {
				mText.Add(str, color.Equals(default(Color)) ? Color.red : color, 0);
			});
		}
	}
	
	/// <summary>
	/// 显示击杀数
	/// </summary>
	public void ShowKill() {
		// The static guard stops the same kill count from being shown twice in a round; Awake clears
		// it for the next round.
		if(lastShowKill == LocalDB.killedInARound) {
			return;
		}
		lastShowKill = LocalDB.killedInARound;
		// The green part fades from 0.7843 with no kills to 0 at 20 kills, so ten kills give
		// 0.392; Lerp stays at 0 beyond 20.
		ShowWarnning(string.Format(ADD_FORMAT, "Kill", LocalDB.killedInARound), new Color(255f, Mathf.Lerp(0.7843f, 0f, (float)LocalDB.killedInARound / 20), 0f));
	}
	
	public void OnClick() {
		// Dispatches on the name of the object NGUI last hit, so the child objects must keep these
		// names.
		GameObject go = UICamera.lastHit.collider.gameObject;
		switch(go.name) {
			case "Pause":
				Facade.Instance.SendNotification(Notifications.PAUSE_GAME);
				break;
			
			case "Resume":
				Facade.Instance.SendNotification(Notifications.RESUME_GAME);
				break;
			
			case "BuyBullet":
				// A refill buys every missing bullet at 0.8 gold each, rounded, so 7 missing cost
				// round(5.6) = 6.
				int bulletLack = PlayerCar.instance.BulletEmptyNum();
				if(bulletLack <= 0) {
					return;
				}
				if(mText != null) {
					int price = Mathf.RoundToInt(bulletLack * 0.8f);		//price
					if(LocalDB.gold >= price) {
						AddGold(-price);
						PlayerCar.instance.BulletNum += bulletLack;
						ShowAddBullet(bulletLack);
					} else {
						mText.Add("Not Enough Gold!", Color.red, 0);
					}
				}
				break;
		}
	}
	
	public void ShowAddBullet(int num) {
		mText.Add(string.Format(ADD_FORMAT, "Bullet", num), Color.green, 0);
	}
	
	public void OnTouch() {
		if(Global.GAME_PAUSE) {
			return;
		}
		GameObject go = UICamera.lastHit.collider.gameObject;
		switch(go.name) {
			case "Wheel":
				isOnWheel = true;
				onWheelTouchId = UICamera.currentTouchID;
				break;
			
			case "Brake":
				// Braking and missiles are both ignored while the car is at high speed.
				if(PlayerCar.instance.IsInHighSpeed()) {
					return;
				}
				PlayerCar.instance.BrakeOn(true);
				break;
				
			case "Missile":		//send a Missile	
				UseMissile();
				break;
				
			case "Shield":			//Enable Shield
				UseShield();
				break;
			
			case "ShowItem":
				// If gold is short, SHOW_BUY_ITEM_DLG is sent with the item index instead of making
				// the purchase.
				if(LocalDB.gold < Global.SHOW_ITEM_PRICE[showItem.CurIdx]) {
					Facade.Instance.SendNotification(Notifications.SHOW_BUY_ITEM_DLG, showItem.CurIdx);
				} else {
					BuyItem(showItem.CurIdx);
				}
				break;
		}
	}
	
	/// <summary>
	/// 购买道具
	/// </summary>
	public void BuyItem(int idx) {
		AddGold(-Global.SHOW_ITEM_PRICE[idx]);
		// Item indexes 0 to 3 map to cases 4 to 7: missile, shield, medicine and super nitro; the
		// gold is taken before the item is granted.
		switch (4 + idx) {
		case 4:
			PlayerCar.instance.MissileNum++;
			break;
			
		case 5:
			ShieldNum++;
			break;
			
		case 6:
			PlayerCar.instance.UseItem(Global.ITEM_MEDICINE);
			break;
			
		case 7:
			PlayerCar.instance.UseItem(Global.ITEM_SUPERNITRO);
			break;
		}
		showItem.Hide(true);
		SoundManager.PlaySound((int)Global.GAME_SOUND.prop, -1f, false, 0f);
	}

	private void UseMissile() {
		if(PlayerCar.instance.IsInHighSpeed()) {
			return;
		}
		PlayerCar.instance.AutoLaunchMissile = true;			//也可以按住一直发射
		// HIDE_HAND is sent only the first time a missile is used, then FIRST_USE_MISSILE is marked as
		// seen.
		if(LocalDB.GetFirst(LocalDB.FIRST_USE_MISSILE)) {
			Facade.Instance.SendNotification(Notifications.HIDE_HAND);	
			LocalDB.SetFirst(LocalDB.FIRST_USE_MISSILE);	
		}
	}
	
	private void UseShield() {
		PlayerCar.instance.StartShield(true);
	}



	public int ShieldNum{
		get { return LocalDB.ShieldNum; }
		set { 
			// Clamped between 0 and BUY_ITEM_GET_NUM[1]; the icon is shown only while the count is
			// above 0.
			value = value < 0 ? 0 : (value > Global.BUY_ITEM_GET_NUM[1] ? Global.BUY_ITEM_GET_NUM[1] : value);
			 LocalDB.ShieldNum = value;
			CommonUtil.SetActiveRecursively(shield.gameObject, value > 0);
			shieldNum.text = value.ToString();
		}
	}
	
	private static TimerObj missileHoldTimer;
	public void SetMissileEnable(bool value) {
		// Any running flash timer is stopped first, so repeated calls never leave two timers
		// toggling the sprite.
		if(missileHoldTimer != null) {
			missileHoldTimer.Dispose();
		}
		if(value) {
			// Ticks every 0.25 seconds for up to 200 ticks (50 seconds). While auto launch is on
			// it flashes the icon half-transparent, red and white, and at the end it resets
			// through SetMissileEnable(false).
			missileHoldTimer = IceTimer.Start(0.25f, 200, () => {
				if(PlayerCar.instance.AutoLaunchMissile) {
					missileSprite.alpha = 0.5f;
					if(missileSprite.color.EqualsRGB(Color.white)) {
						missileSprite.color = Color.red;
					} else {
						missileSprite.color = Color.white;
					}
				}
			}, () => {
				SetMissileEnable(false);
			});
		} else {
			missileSprite.alpha = 1f;
			missileSprite.color = Color.white;
			// The icon stays visible only if the count label, last set by SetMissileNum, parses to
			// more than 0.
			CommonUtil.SetActiveRecursively(missile.gameObject, int.Parse(missileNum.text) > 0);
		}
	}
	
	private static TimerObj shieldHoldTimer;
	public void SetShieldEnable(bool value) {
		if(shieldHoldTimer != null) {
			shieldHoldTimer.Dispose();
		}
		if(value) {
			// Flashes yellow and white every 0.25 seconds with no completion handler, so it runs
			// until SetShieldEnable is called again.
			shieldHoldTimer = IceTimer.Start(0.25f, 10000, () => {
					shieldSprite.alpha = 0.5f;
					if(shieldSprite.color.EqualsRGB(Color.white)) {
						shieldSprite.color = Color.yellow;
					} else {
						shieldSprite.color = Color.white;
					}
			});
		} else {
			shieldSprite.alpha = 1f;
			shieldSprite.color = Color.white;
		}
	}
	
	public void OnBrakeOut() {
		PlayerCar.instance.BrakeOn(false);
	}
	
	public void OnWheelOut() {
		isOnWheel = false;
		left.color = Color.white;
		right.color = Color.white;
		
		// localEulerAngles reports 0 to 360, so a wheel at 300 turns on to 360 rather than back
		// through 300 degrees.
		if(wheel.localEulerAngles.z > 180) {
			wheel.localEularAnglesTo(0.6f, new Vector3(0,0, 360));
		} else {
			wheel.localEularAnglesTo(0.6f, Vector3.zero);
		}
		DirAngle = 0;		
	}

	
	public void SetPause(bool value) {
		Global.GAME_PAUSE = value;
		pauseBtn.SetActiveRecursively(!value);
		resumeBtn.SetActiveRecursively(value);
	}
	
	public void SetBulletNum(int num) {
		if(clip != null) {
			clip.SetNum(num);
		}
	}
	
	public void SetBulletMax(int num) {
		if(clip != null) {
			clip.SetMax(num);
		}
	}
	
	
	public void SetMissileNum(int num) {
		if(missileNum != null) {
			missileNum.text = num.ToString();
			// A positive count shows the icon and, a second later, resets any flashing to opaque
			// white; a count of 0 leaves the icon as it is.
			if(num > 0) {
				CommonUtil.SetActiveRecursively(missile.gameObject, true);
				IceTimer.Start(1f, 1, () => {
					missileSprite.alpha = 1f;
					missileSprite.color = Color.white;
				});
			}
		}
	}
}



class BulletClip {
	private int cur;
	private UILabel curLb;
	private UILabel maxLb;
	private UISprite bullet;
	
	private	const float bulletW = 20, bulletH = 6;
	private	const float MAX_BULLET_NUM = 12;

	/// <summary>
	/// Until SetMax runs, max is int.MaxValue, which makes the bar height 0 for any count.
	/// </summary>
	private	int max = int.MaxValue;
	public BulletClip(Transform trans) {
		curLb = trans.Find("Cur").GetComponent<UILabel>();
		maxLb = trans.Find("Max").GetComponent<UILabel>();
		bullet = trans.Find("Bullet").GetComponent<UISprite>();
	}

	public void SetNum(int num)  {
		cur = num < 0 ? 0 : (num > max ? max : num);

		// The height grows in whole 6-unit steps: 5 bullets out of 20 give 5 * 12 / 20 = 3 steps,
		// so a height of 18.
		float h = bulletH * (int)(cur * MAX_BULLET_NUM / max);
		if(bullet.height != h) {
			bullet.height = (int)h;
		}
		
		curLb.text = cur.ToString();
	}
	
	public void SetMax(int num) {
		// A negative maximum shows as 999; the bar is not redrawn until the next SetNum.
		max = num < 0 ? 999 : num;
		maxLb.text = max.ToString();
	}
}

/// <summary>
/// Moves star sprites between a world point and the GatherStar spot. Each star comes from a shared
/// pool under the key E_STAR and goes back when its tween ends.
/// </summary>
public class UIEffect {
	private const int E_STAR = 10000;
	private const int E_GOLD = 10001;
	
	private Transform trans;

	private Vector3 starEndPos;
	public UIEffect(Transform trans) {
		this.trans = trans;
		trans.gameObject.SetActiveSelf(true);
		// The pool size follows the performance level: 4 on high, 3 on normal and 2 otherwise.
		int poolSize = 2;
		if(Global.PF_LV == Global.PL_HIGH) {
			poolSize = 4;
		} else if(Global.PF_LV == Global.PL_NORMAL) {
			poolSize = 3;
		}
		
		GameObject prefeb = trans.Find("GatherStar").gameObject;
		starEndPos = prefeb.transform.position; 
		SafeObjPool<GameObject>.Init(E_STAR, poolSize, false);
		SafeObjPool<GameObject>.Add(E_STAR, prefeb);
		// The pre-decrement makes poolSize - 1 copies, which together with the prefab fills the pool.
		while(--poolSize > 0) {
			GameObject go = GameObject.Instantiate(prefeb) as GameObject;
			go.name = prefeb.name;
			go.active = false;
			go.transform.parent = trans;
			SafeObjPool<GameObject>.Add(E_STAR, go);
		}
	}
	
	public void HideAll() {
		trans.gameObject.SetActiveChildren(false);
	}
	
	public void ShowGatherStar(Vector3 pos) {
		GameObject star = SafeObjPool<GameObject>.Get(E_STAR);
		if(star != null) {
			star.transform.parent = trans;
			star.transform.position = pos;
			// The star is placed under the effect root with local z set to 0, so it lies in the UI
			// plane, and its corrected world position becomes the path start.
			pos = star.transform.localPosition;
			pos.z = 0;
			star.transform.localPosition = pos;
			star.active = true;
			pos = star.transform.position;
			// Flies for one second along a spline through a random point between start and end,
			// then is deactivated and returned to the pool.
			Go.to(star.transform, 1f, new GoTweenConfig().positionPath(new GoSpline(new Vector3[] {
				pos, 
				new Vector3(UnityEngine.Random.Range(starEndPos.x, pos.x), UnityEngine.Random.Range(starEndPos.y, pos.y), starEndPos.z),
				starEndPos
				})).onComplete((c) => {
				star.active = false;
				SafeObjPool<GameObject>.Add(E_STAR, star);
			}));
		}
	}
	
	/// <summary>
	/// Runs the path of ShowGatherStar in reverse, from the gather spot to pos, and leaves the z of
	/// pos unchanged.
	/// </summary>
	public void ShowGatherStar2(Vector3 pos) {
		GameObject star = SafeObjPool<GameObject>.Get(E_STAR);
		if(star != null) {
			star.transform.position = starEndPos;
			star.active = true;
			
			Go.to(star.transform, 1f, new GoTweenConfig().positionPath(new GoSpline(new Vector3[] {
				starEndPos, 
				new Vector3(UnityEngine.Random.Range(starEndPos.x, pos.x), UnityEngine.Random.Range(starEndPos.y, pos.y), starEndPos.z),
				pos
				})).onComplete((c) => {
				star.active = false;
				SafeObjPool<GameObject>.Add(E_STAR, star);
			}));
		}
	}
}
