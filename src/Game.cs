using System.Collections.Generic;
using UnityEngine;
using IceEngine.Patterns;
using IceEngine.Timer;

/// <summary>
/// Root of the race. Start fills the pools (Resources "Game/Item0".."Game/Item11",
/// "Game/NpcCar1".."Game/NpcCar" + NpcCarTypes, "Game/LockTarget"), resets the round, lays the road
/// from "Game/Scene0", brings in the player's car and asks for the daily goals; their dialog sets
/// state to GS_Play.
/// </summary>
public class Game : MonoBehaviour
{
	public static Game Instance;

	/// <summary>
	/// Pooled copies per item id 0..11. Scene also reads it: a batch of mines or blocks is 1 to
	/// size-1 copies, and a row of gold size/2 to size.
	/// </summary>
	public int[] ItemCacheSize = {4, 12, 3, 3, 3, 2, 1, 4, 6, 6, 6, 2};
	public int NpcCarTypes = Global.NPC_CAR_NUM;
	public int NpcCarCacheSize = 2;
	public float LANDMINE_POWER = 1000f;
	public float STARBOMB_POWER = 800f;

	[HideInInspector]
	public GameObject LockTargetEffect;

	private int _state = GameState.GS_None;
	private bool firstRound;
	private Transform trans;
	private List<Item>[] items;
	private readonly List<NpcCar> freeCars = new List<NpcCar>();

	public int state {
		get { return _state; }
		set {
			if(_state == value) {
				return;
			}
			_state = value;
			if(_state == GameState.GS_Play) {
				// The daily goals dialog paused the game when it opened.
				GameUI.Instance.SetPause(false);
				ShowItems.Begin();
				StartHints();
			} else if(_state == GameState.DIE) {
				ShowItems.Stop();
			}
		}
	}

	void Awake() {
		Instance = this;
	}

	/// <summary>
	/// Gold lives in memory until LocalDB.save. The mediator goes with the level however it is left,
	/// or the next level's SHOW_MAIN would reach it.
	/// </summary>
	void OnDestroy() {
		LocalDB.save();
		Facade.Instance.RemoveMediator("GameMediator");
	}

	void Start() {
		trans = transform;
		items = new List<Item>[ItemCacheSize.Length];
		for(int id = 0; id < items.Length; id++) {
			items[id] = new List<Item>();
			Object prefab = Resources.Load("Game/Item" + id);
			for(int n = ItemCacheSize[id]; n > 0; n--) {
				Item item = NewCopy(prefab).GetComponent<Item>();
				item.Type = id;
				items[id].Add(item);
			}
		}
		for(int i = 1; i <= NpcCarTypes; i++) {
			Object prefab = Resources.Load("Game/NpcCar" + i);
			for(int n = NpcCarCacheSize; n > 0; n--) {
				freeCars.Add(NewCopy(prefab).GetComponent<NpcCar>());
			}
		}
		LockTargetEffect = NewCopy(Resources.Load("Game/LockTarget"));

		Global.DISTANCE = 0;
		Global.SCORE = 0;
		Global.TOTAL_DISTANCE = LocalDB.totalDrive;
		Global.SetGameLevel(1);
		KMLine.CreateKMLine = false;
		Global.usedMissilesInARound = Global.usedShieldsInARound = 0;
		Global.hasGetGuest = false;
		LocalDB.killedInARound = LocalDB.KilledNumInARound = LocalDB.reviveInARound = LocalDB.driveInARound = 0;

		BasePopupUI.Reset();
		Scene.FirstInit();
		Scene scene = Scene.Entry(Resources.Load("Game/Scene0") as GameObject, Vector3.zero);
		PlayerCar.CreateInstance(LocalDB.selectCar).Entry(scene);

		// The menu's daily slot gift waits for the first game.
		firstRound = LocalDB.GetFirst(LocalDB.FIRST_ENTER_GAME);
		LocalDB.SetFirst(LocalDB.FIRST_ENTER_GAME);
		Facade.Instance.SendNotification(Notifications.SHOW_DAILY_GOALS);
	}

	private GameObject NewCopy(Object prefab) {
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = trans;
		go.SetActiveRecursively(false);
		return go;
	}

	/// <summary>
	/// The first round shows the steering tips for 5 s; then the hand points at the first of
	/// speed-up and brake not yet used.
	/// </summary>
	private void StartHints() {
		var facade = Facade.Instance;
		if(firstRound) {
			facade.SendNotification(Notifications.SHOW_THREE_TIP);
		}
		IceTimer.Start(5f, 1, null, () => {
			if(Tips.IsShow) {
				facade.SendNotification(Notifications.HIDE_TIP);
			}
			for(byte id = LocalDB.FIRST_USE_SPEEDUP; id <= LocalDB.FIRST_USE_BRAKE; id++) {
				if(LocalDB.GetFirst(id)) {
					facade.SendNotification(Notifications.SHOW_HAND, (int)id);
					break;
				}
			}
		}, true);
	}

	/// <summary>
	/// A free copy of item id, active and initialised, or null when all are in use. Copies left on
	/// a road segment that went back to Scene's pool are inactive, so they count as free.
	/// </summary>
	public Item GenerateItem(int id) {
		List<Item> pool = items[id];
		for(int i = pool.Count - 1; i >= 0; i--) {
			Item item = pool[i];
			if(item == null) {
				// Destroyed along with a road segment that Scene cleaned from its pool.
				pool.RemoveAt(i);
			} else if(!item.gameObject.activeSelf) {
				item.transform.parent = trans;
				item.gameObject.SetActiveRecursively(true);
				item.Init();
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// A random pickup, ammo box to super nitro; the slot box (6) and the traps are asked for by id.
	/// </summary>
	public Item GenerateItem() {
		return GenerateItem(Random.Range(Global.ITEM_AMMOBOX, Global.ITEM_GUEST));
	}

	/// <summary>
	/// A random free NPC car whose AI_LV the game level has reached, or null. Scene inits and places
	/// it; its Dispose hands it back through RecoverNpcCar.
	/// </summary>
	public NpcCar GenerateNpcCar() {
		List<NpcCar> fit = freeCars.FindAll(c => c.AI_LV <= Global.GAME_LEVEL);
		if(fit.Count == 0) {
			return null;
		}
		NpcCar car = fit[Random.Range(0, fit.Count)];
		freeCars.Remove(car);
		return car;
	}

	public static void RecoverNpcCar(NpcCar car) {
		// A car can be disposed twice (its death timer and the distance check).
		if(!Instance.freeCars.Contains(car)) {
			Instance.freeCars.Add(car);
		}
	}

	public void ShowLockTarget(Transform target) {
		Transform et = LockTargetEffect.transform;
		et.parent = target;
		et.localPosition = new Vector3(0, 1, 0);
		LockTargetEffect.SetActiveRecursively(true);
	}

	/// <summary>
	/// Takes the marker off target, if it is there (NpcCar calls this on every dispose), back to
	/// Game.
	/// </summary>
	public void HideLockTarget(Transform target) {
		Transform et = LockTargetEffect.transform;
		if(et.parent != target) {
			return;
		}
		// A lock still flying to a car that goes must not land.
		Go.killAllTweensWithTarget(et);
		LockTargetEffect.SetActiveRecursively(false);
		et.parent = trans;
	}
}
