/*
 * Shows the four stat bars and the parts still needed for a chosen car. UpdateInfo fills each
 * PropBar from the Global stat tables and the upgrade levels saved in LocalDB. The Add*Preset
 * methods raise one bar's preview level without touching the bar for the current value. Each
 * PropBar tweens three filled sprites, one each for the car's maximum, the preview and the current
 * value.
 */
using UnityEngine;

public class SelectCarInfo : MonoBehaviour {
	
	PropBar life;
	PropBar handling;
	PropBar nitro;
	PropBar firepower;
	
	Transform trans;
	
	Transform needPanel;
	UILabel engineNum;
	UILabel wheelNum;
	
	void Start () {
		enabled = false;
	}
	
	public void UpdateInfo(int selectCar) {
		// The bars and labels are found on the first call rather than in Start, so UpdateInfo
		// works whenever it is first called.
		if(life == null) {
			trans = transform;
			
			life = new PropBar(trans.Find("LifeBar"));
			handling = new PropBar(trans.Find("HandlingBar"));
			nitro = new PropBar(trans.Find("NitroBar"));
			firepower = new PropBar(trans.Find("FirepowerBar"));
			
			needPanel = trans.Find("NeedPanel");
			engineNum = needPanel.Find("engineNum").GetComponent<UILabel>();
			wheelNum = needPanel.Find("wheelNum").GetComponent<UILabel>();
		}
		
		int car = selectCar - 1;
		
		float ratio = .1f;
		
		life.presetLv = LocalDB.getCarLifeLv(selectCar);
		life.max = Global.CAR_LIFE[car] / Global.MAX_CAR_LIFE;
		// Each level adds 10% of the car's base stat. Take base life 80, MAX_CAR_LIFE 100, level 2
		// and a START_CAR_PROP_RATE of 0.5: (40 + 16) / 100 gives a fill of 0.56, against a max
		// bar of 0.8.
		life.preSet = life.cur = (Global.CAR_LIFE[car] * Global.START_CAR_PROP_RATE + Global.CAR_LIFE[car] * ratio * life.presetLv) / Global.MAX_CAR_LIFE;
		
		handling.presetLv = LocalDB.getCarHandlingLv(selectCar);
		handling.max = Global.CAR_HANDLING[car] / Global.MAX_CAR_HANDLING;
		handling.preSet = handling.cur = (Global.CAR_HANDLING[car] * Global.START_CAR_PROP_RATE + Global.CAR_HANDLING[car] * ratio * handling.presetLv) / Global.MAX_CAR_HANDLING;
		
		nitro.presetLv = LocalDB.getCarNitroLv(selectCar);
		nitro.max = Global.CAR_NITRO_TIME[car] / Global.MAX_CAR_NITRO_TIME;
		nitro.preSet = nitro.cur = (Global.CAR_NITRO_TIME[car] * Global.START_CAR_PROP_RATE + Global.CAR_NITRO_TIME[car] * ratio * nitro.presetLv) / Global.MAX_CAR_NITRO_TIME;
		
		firepower.presetLv = LocalDB.getCarFirepowerLv(selectCar);
		firepower.max = Global.CAR_FIREPOWER[car] / Global.MAX_CAR_FIREPOWER;
		firepower.preSet = firepower.cur = (Global.CAR_FIREPOWER[car] * Global.START_CAR_PROP_RATE + Global.CAR_FIREPOWER[car] * ratio * firepower.presetLv) / Global.MAX_CAR_FIREPOWER;
		
		// The need panel appears only for a locked car that needs engines or wheels, and shows
		// "have/need" counts.
		if(LocalDB.isLocked(selectCar)) {
			if(Global.CAR_ENGINE_NEEDS[car] <= 0 && Global.CAR_WHEEL_NEEDS[car] <= 0) {
				needPanel.gameObject.SetActiveRecursively(false);
			} else {
				needPanel.gameObject.SetActiveRecursively(true);
				engineNum.text = LocalDB.engine +  "/" + Global.CAR_ENGINE_NEEDS[car];
				wheelNum.text = LocalDB.wheel +  "/" + Global.CAR_WHEEL_NEEDS[car];
				Debug.Log("LocalDB.engine = " + LocalDB.engine + " , LocalDB.wheel = " + LocalDB.wheel);
			}
		} else {
			needPanel.gameObject.SetActiveRecursively(false);
		}
		
	}
	
	public int AddLifePreset(int selectCar) {
		// At the level cap, this returns 6 and changes nothing.
		if(life.presetLv >= Global.MAX_CAR_UPGRADE_LV) {
			return 6;
		}
		
		int car = selectCar - 1;
		
		float ratio = .1f;
		
		life.presetLv ++;
		// Only preSet moves, so the gap between the preview bar and the current bar shows the gain
		// before it is applied. The return value is the new level.
		life.preSet = (Global.CAR_LIFE[car] * Global.START_CAR_PROP_RATE + Global.CAR_LIFE[car] * ratio * life.presetLv) / Global.MAX_CAR_LIFE;
		return life.presetLv;
	}
	public int AddHandlingPreset(int selectCar) {
		if(handling.presetLv >= Global.MAX_CAR_UPGRADE_LV) {
			return 6;
		}
		
		int car = selectCar - 1;
		
		float ratio = .1f;
		
		handling.presetLv ++;
		handling.preSet = (Global.CAR_HANDLING[car] * Global.START_CAR_PROP_RATE + Global.CAR_HANDLING[car] * ratio * handling.presetLv) / Global.MAX_CAR_HANDLING;
		return handling.presetLv;
	}
	public int AddNitroPreset(int selectCar) {
		if(nitro.presetLv >= Global.MAX_CAR_UPGRADE_LV) {
			return 6;
		}
		
		
		int car = selectCar - 1;
		
		float ratio = .1f;
		
		nitro.presetLv ++;
		nitro.preSet = (Global.CAR_NITRO_TIME[car] * Global.START_CAR_PROP_RATE + Global.CAR_NITRO_TIME[car] * ratio * nitro.presetLv) / Global.MAX_CAR_NITRO_TIME;
		return nitro.presetLv;
	}
	public int AddFirepowerPreset(int selectCar) {
		if(firepower.presetLv >= Global.MAX_CAR_UPGRADE_LV) {
			return 6;
		}
		
		int car = selectCar - 1;
		
		float ratio = .1f;
		
		firepower.presetLv ++;
		firepower.preSet = (Global.CAR_FIREPOWER[car] * Global.START_CAR_PROP_RATE + Global.CAR_FIREPOWER[car] * ratio * firepower.presetLv) / Global.MAX_CAR_FIREPOWER;
		return firepower.presetLv;
	}
	
	public void Hide() {
		
	}
}

class PropBar 
{
	/// <summary>
	/// Three sprites come from the Background, Preset and Current children.
	/// </summary>
	UIFilledSprite maxBar;
	UIFilledSprite preSetBar;
	UIFilledSprite curBar;
	int _presetLv;
	
	public PropBar(Transform trans) {
		maxBar = trans.Find("Background").GetComponent<UIFilledSprite>();
		preSetBar = trans.Find("Preset").GetComponent<UIFilledSprite>();
		curBar = trans.Find("Current").GetComponent<UIFilledSprite>();
		
		// All fills start at zero, so the first values tween up from empty.
		maxBar.fillAmount = 0;
		preSetBar.fillAmount = 0;
		curBar.fillAmount = 0;
	}
	
	public float max {
		// The getters read the live fill, which lags the last value set until its 0.2 s tween
		// ends.
		get { return maxBar.fillAmount; }
		set { 
			Go.to(maxBar, .2f, new GoTweenConfig().floatProp("fillAmount", value, false));
		}
	}
	
	public float preSet {
		get { return preSetBar.fillAmount; }
		set { 
			Go.to(preSetBar, .2f, new GoTweenConfig().floatProp("fillAmount", value, false));
		}
	}
	
	public float cur {
		get { return curBar.fillAmount; }
		set { 
			Go.to(curBar, .2f, new GoTweenConfig().floatProp("fillAmount", value, false));
		}
	}
	
	public int presetLv {
		get { return _presetLv; }
		// The level is clamped to the range 0 to MAX_CAR_UPGRADE_LV.
		set { _presetLv = value < 0 ? 0 : value > Global.MAX_CAR_UPGRADE_LV ? Global.MAX_CAR_UPGRADE_LV : value; }
	}
	
}
