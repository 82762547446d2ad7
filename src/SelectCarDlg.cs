/*
 * Runs the car selection screen. Start gathers the buttons and shows the car saved in LocalDB. The
 * selectIdx setter wraps the index and switches the lock mask, the Buy or Play button, the price
 * and the info panel to that car. OnClick turns button presses into purchases, index steps or
 * notifications, which the SelectCarMediator registered at the end of Start handles. The arrow
 * buttons bob in FixedUpdate, and the upgrade panel swaps the button layout in and out.
 */
using UnityEngine;
using IceEngine;
using IceEngine.Patterns;
using IceEngine.Utils;

public class SelectCarDlg : BaseUI {

	GameObject lockMask;
	
	Transform leftBtn;
	Transform rightBtn;
	Transform buyBtn;
	Transform free;
	Transform playBtn;
	Transform upgradeBtn;
	
	Transform shop;
	
	Vector3 upgradeBtnOriginPosition;
	Vector3 playBtnOriginPosition;
	Vector3 leftBtnOriginPosition;
	Vector3 rightBtnOriginPosition;
	Vector3 shopOriginPosition;
	Vector3 freeOriginPosition;
	
	UILabel price;
	UILabel gold;
	
	public float btnMoveSpeed;
	public UpgradeCarDlg upgrade;
	public Garage garage;
	public SelectCarInfo panel;
	
	void Awake() {
		BasePopupUI.Reset ();	
	}
	
	void Start () {
		IvyFacade.Instance.ShowAd(AD_MODE.TEXT, AD_POS.BOTTOM);
		
		// LocalDB must be set up before selectCar and gold are read below.
		LocalDB.Init();
		
		var trans = transform;
		
		gold = trans.Find("gold").GetComponent<UILabel>();
		gold.text = "0";
		lockMask = trans.Find("lockMask").gameObject;
		
		leftBtn = trans.Find("LeftBtn");
		rightBtn = trans.Find("RightBtn");
		buyBtn = trans.Find("BuyBtn");
		free = trans.Find("Free");
		playBtn = trans.Find("PlayBtn");
		upgradeBtn = trans.Find("UpgradeBtn");
		
		shop = trans.Find("Shop");
		GameObject.Destroy(shop.gameObject);
				
		this.leftBtnOriginPosition = leftBtn.position;
		this.rightBtnOriginPosition = rightBtn.position;
		// These origin positions, and every lookup above, must be in place before selectIdx is
		// first set. Its setter moves the buttons relative to them and writes lockMask, price and
		// panel.
		playBtnOriginPosition = playBtn.localPosition;
		upgradeBtnOriginPosition = upgradeBtn.localPosition;
		freeOriginPosition = free.localPosition;
		
		price = buyBtn.Find("price").GetComponent<UILabel>();

		selectIdx = LocalDB.selectCar;
		
		updateGold();

		// The guide hand for the first upgrade points 60 left and 50 below the Upgrade button.
		var p = upgradeBtn.localPosition;
		p.x -= 60;
		p.y -= 50;
		HandPointer.Positions[LocalDB.FIRST_USE_UPGRADE] = p;

		// The Free button starts 350 units left of its place and slides in over 0.7 s. It stays
		// visible only when the ad facade reports a free coin.
		p = freeOriginPosition;
		p.x -= 350;
		free.localPosition = p;
		free.localPositionTo(.7f, freeOriginPosition);
		
		var active = IvyFacade.Instance.HasFreeCoin();
        CommonUtil.SetActiveRecursively(free.gameObject, active);
		
		upgrade.RemoveSelf();
		Facade.Instance.RegisterMediator(new SelectCarMediator());
	}
	
	void OnDestroy() {
		LocalDB.save();
	}
	
	void Update() {
		if(BasePopupUI.HasUIShow()) {
			return;
		}
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu)) {
			Facade.Instance.SendNotification(Notifications.BACK_COMMAND);
		}
	}
	
	void FixedUpdate() {
		// While the garage has no car, the setter runs again on the garage's own index each
		// physics step, which reapplies its side effects.
		if(garage.car == null) {
			selectIdx = garage.idx;
		}
		
		var p = leftBtn.position;
		var pp = rightBtn.position;

		// The left arrow swings within 30 units of its origin. At either bound both arrows snap
		// and the speed flips, and the right arrow mirrors the left one's movement.
		if(p.x > leftBtnOriginPosition.x + 30) {
			p.x = leftBtnOriginPosition.x + 30;
			pp.x = rightBtnOriginPosition.x - 30;
			btnMoveSpeed = -btnMoveSpeed;
		} else if(p.x < leftBtnOriginPosition.x - 30) {
			p.x = leftBtnOriginPosition.x - 30;
			pp.x = rightBtnOriginPosition.x + 30;
			btnMoveSpeed = -btnMoveSpeed;
		}
		p.x += btnMoveSpeed;
		pp.x -= btnMoveSpeed;
		leftBtn.position = p;
		rightBtn.position = pp;
	}
	
    public void OnClick()
    {
		var facade = Facade.Instance;		
		
        SoundManager.PlaySound((int)Global.SELECT_CAR_SOUND.click);
        
        // The action is chosen by the name of the collider the UI camera last hit.
        GameObject go = UICamera.lastHit.collider.gameObject;
        switch (go.name)
        {
            case "BackBtn":
				Hide ();
                break;
			case "BuyBtn":
				int selIdx = selectIdx;
				// LocalDB.isLocked gets the number one below the selected car, so the previous car
				// must be owned before this one can be bought.
				if(LocalDB.isLocked(selIdx - 1)) {
					facade.SendNotification(Notifications.NEED_UNLOCK_PREV);
					break;
				}
				if(LocalDB.gold < Global.CAR_PRICE[selIdx - 1]) {
					facade.SendNotification(Notifications.SHOW_NOT_ENOUGH_GOLD);
				} else if( LocalDB.engine < Global.CAR_ENGINE_NEEDS[selIdx - 1] ||
						LocalDB.wheel < Global.CAR_WHEEL_NEEDS[selIdx - 1]) {
					facade.SendNotification(Notifications.NEED_MORE_ENGINE_OR_WHEEL);
				} else {
					LocalDB.gold -= Global.CAR_PRICE[selIdx - 1];
					PopupText.Instance.Show("$-" + Global.CAR_PRICE[selIdx - 1], Color.red);
					
					// Car n owns bit n-1. Car 3 sets bit 2 (value 4), which is the same bit
					// isLocked below tests.
					LocalDB.unlockCar |= (byte)(1 << (selIdx - 1));
					LocalDB.engine -= Global.CAR_ENGINE_NEEDS[selIdx - 1];
					LocalDB.wheel -= Global.CAR_WHEEL_NEEDS[selIdx - 1];
					
					// At most one achievement popup is checked per purchase, tried in the order
					// police, hummer, truck.
					if(selIdx == Global.ACHIEVEMENT_NUM[Global.AT_POLICE]) {
						if(LocalDB.IsAchievementNotReached(Global.AT_POLICE)) {
							facade.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_POLICE);
						}
					} else if(selIdx == Global.ACHIEVEMENT_NUM[Global.AT_HUMMER]) {
						if(LocalDB.IsAchievementNotReached(Global.AT_HUMMER)) {
							facade.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_HUMMER);
						}
					} else if(selIdx == Global.ACHIEVEMENT_NUM[Global.AT_TRUCK]) {
						if(LocalDB.IsAchievementNotReached(Global.AT_TRUCK)) {
							facade.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_TRUCK);
						}
					}
					
					LocalDB.save();
					updateGold();
					
					selectIdx = selIdx;
					LocalDB.selectCar = selIdx;
				}
				break;
            case "PlayBtn":
				facade.SendNotification(Notifications.LOAD_GAME);
                break;
            case "LeftBtn":
				selectIdx --;
                break;
            case "RightBtn":
				selectIdx ++;
                break;
			case "UpgradeBtn":
				// Before the hand is hidden, the first use of the upgrade screen is recorded
				// through SetFirst.
				if(LocalDB.GetFirst ( LocalDB.FIRST_USE_UPGRADE ))
				{
					LocalDB.SetFirst ( LocalDB.FIRST_USE_UPGRADE );
				}
				Facade.Instance.SendNotification(Notifications.HIDE_HAND);
				ShowUpgrade(true);
                break;
			case "Shop":
				Facade.Instance.SendNotification(Notifications.HIDE_HAND);
				Facade.Instance.SendNotification(Notifications.SHOW_SHOP);
				break;
			case "Free":
				facade.SendNotification(Notifications.SHOW_FREE);
				break;
        }
    }
	
	public override void Hide() {
		// Back first closes the upgrade panel if it is open. Only otherwise does it return to the
		// main screen, which the mediator loads on SHOW_MAIN.
		if(upgrade.gameObject.active) {
			ShowUpgrade(false);
		} else {
			Facade.Instance.SendNotification(Notifications.SHOW_MAIN);
			base.Hide ();
		}
	}
	
	public override void Show () {
		base.Show ();
		selectIdx = LocalDB.selectCar;
		UpdateGold ();
	}
	
	public void UpdateGold() {
		if(gold != null) {
			gold.text = LocalDB.gold.ToString();
		}
	}
	
	public void ShowUpgrade(bool flag) {
		if(flag) {
			var p = playBtnOriginPosition;
			// The Buy and Play buttons share the Play button's origin. Opening the upgrade panel
			// drops Buy 100 and Play 80 below it and shifts Upgrade 100 right, and the panel
			// appears once Upgrade has arrived.
			p.y -= 100;
			Go.to(buyBtn, .3f, new GoTweenConfig().localPosition(p, false));
			p = playBtnOriginPosition;
			p.y -= 80;
			Go.to(playBtn, .3f, new GoTweenConfig().localPosition(p, false));
			p = upgradeBtnOriginPosition;
			p.x += 100;
			Go.to(upgradeBtn, .3f, new GoTweenConfig().localPosition(p, false).onComplete((c) => {
				upgrade.Show();
			}));
		} else {
			// Closing waits for the panel's own hide to finish before the buttons slide back.
			upgrade.Hide(() => {
				Go.to(buyBtn, .3f, new GoTweenConfig().localPosition(playBtnOriginPosition, false));
				Go.to(playBtn, .3f, new GoTweenConfig().localPosition(playBtnOriginPosition, false));
				Go.to(upgradeBtn, .3f, new GoTweenConfig().localPosition(upgradeBtnOriginPosition, false));
			});
		}
		
		leftBtn.gameObject.SetActiveRecursively(!flag);
		rightBtn.gameObject.SetActiveRecursively(!flag);
	}
	
	public bool isLocked(int idx) {
		// Shifts happen before the bitwise AND, so this is (1 << (idx - 1)) & unlockCar. Car 1
		// tests bit 0, and a clear bit means locked.
		return (1 << idx - 1 & LocalDB.unlockCar) == 0;
	}
	
	public int selectIdx {
		get { return garage.idx; }
		set {
			// Stepping below 1 wraps to MAX_CAR_NUM, and stepping past MAX_CAR_NUM wraps to 1.
			// Pressing left on car 1 shows the last car.
			value = value < 1 ? Global.MAX_CAR_NUM : value > Global.MAX_CAR_NUM ? 1 : value;
			garage.idx = value;
			bool locked = isLocked (value);
			lockMask.active = locked;
			if(!locked) {            
				LocalDB.selectCar = value;
				
				if(LocalDB.GetFirst ( LocalDB.FIRST_USE_UPGRADE ) || LocalDB.GetFirst ( LocalDB.FIRST_USE_UPGRADE_LIFE )) {
					Facade.Instance.SendNotification(Notifications.SHOW_HAND, LocalDB.FIRST_USE_UPGRADE);
				}
			} else {
				Facade.Instance.SendNotification(Notifications.HIDE_HAND);
			}				
			
			CommonUtil.SetActiveRecursively(upgradeBtn.gameObject, !locked);
			
			Vector3 p = Vector3.zero;
			// Any running slide on Play or Buy is stopped before the new one starts.
			Go.killAllTweensWithTarget(playBtn);
			Go.killAllTweensWithTarget(buyBtn);
			// A locked car drops Play 100 units and then hides it, and lifts Buy into Play's
			// place. An unlocked car does the reverse.
			if(locked) {
				
				p = playBtnOriginPosition;
				p.y -= 100;
				playBtn.localPositionTo(.25f, p).setOnCompleteHandler((c) => {
					CommonUtil.SetActiveRecursively(playBtn.gameObject, false);
				});
				CommonUtil.SetActiveRecursively(buyBtn.gameObject, true);
				p = playBtnOriginPosition;
				p.y -= 100;
				buyBtn.localPositionTo(.25f, playBtnOriginPosition);
			} else {
				CommonUtil.SetActiveRecursively(playBtn.gameObject, true);
				playBtn.localPositionTo(.2f, playBtnOriginPosition);
				CommonUtil.SetActiveRecursively(buyBtn.gameObject, true);
				p = playBtnOriginPosition;
				p.y -= 100;
				buyBtn.localPositionTo(.25f, p).setOnCompleteHandler((cc) => {
					CommonUtil.SetActiveRecursively(buyBtn.gameObject, false);
				});
				
			}
			
			price.text = Global.CAR_PRICE[value - 1].ToString();
			
			panel.UpdateInfo(value);
			
		}
	}
	
	public void updateGold() {
		gold.text = LocalDB.gold.ToString();
	}
}
