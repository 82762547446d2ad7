// The level builders: each makes what its level's scripts need to exist with values, as the level's
// scene would hold it, and the prefabs under the Resources paths the code loads. Everything else comes
// from the engine stand-in's placeholders. Plain data, one block a level.
using System;
using System.Collections.Generic;
using IceEngine.Utils;
using UnityEngine;

static class Levels
{
	static readonly List<GameObject> made = new List<GameObject>();

	public static void Register()
	{
		Level("Main", Menu);
		Level("SelectCar", SelectCar);
		Level("Game", Game);
		Level("Test", () => N(null, "Test").AddComponent<Test>());
	}

	// The roots are made inactive and switched on in order once the level is built, so every Awake
	// sees the inspector values, as after a scene load.
	static void Level(string name, Action build)
	{
		Application.RegisterLevel(name, () => {
			build();
			foreach (GameObject root in made)
				root.SetActive(true);
			made.Clear();
		});
	}

	static void Menu()
	{
		GameObject panel = Popups();
		HelpDlg help = Dlg<HelpDlg>(panel, "HelpDlg", "BackBtn", "LeftBtn", "RightBtn");
		help.content = N(help.gameObject, "Content").transform;
		help.moveStep = 640;
		// A click outside this box (screen 280..680 x 170..470) closes the settings.
		Dlg<SettingsDlg>(panel, "SettingDlg").gameObject.AddComponent<BoxCollider>().size = new Vector3(400, 300, 10);
		Dlg<RankDlg>(panel, "RankDlg", "BackBtn");
		Dlg<AchievementDlg>(panel, "AchievementDlg", "BackBtn");
		Dlg<RateDlg>(panel, "RateDlg", "ConfirmBtn", "CancelBtn");
		GameObject move = N(null, "Move");
		SceneRun run = N(null, "Backdrop").AddComponent<SceneRun>();
		run.move = move.transform;
		run.car = N(move, "Car").transform;
		run.speed = 20;
		run.car_move_x_range = new Vector2(-3, 3);
		for (int i = 0; i < 2; i++)
		{
			GameObject piece = Mesh(N(run.gameObject, "Piece" + i), new Vector3(20, 1, 100));
			piece.transform.localPosition = new Vector3(0, 0, -99 * i);
			run.scenes.Add(piece.transform);
		}
		N(Ui("UIRoot", true), "MainMenu").AddComponent<MainMenu>().scenes = run;
	}

	static void SelectCar()
	{
		GameObject panel = Popups();
		GameObject anchor = Ui("UI", true);
		SelectCarInfo info = N(anchor, "Info").AddComponent<SelectCarInfo>();
		UpgradeCarDlg upgrade = Dlg<UpgradeCarDlg>(anchor, "Upgrade", "Bottom/RestoreBtn");
		upgrade.panel = info;
		// Start destroys the child Shop; the shop is reached by the one beside the gold.
		SelectCarDlg dlg = Dlg<SelectCarDlg>(anchor, "SelectCar", "BackBtn", "Top/Shop");
		dlg.upgrade = upgrade;
		dlg.panel = info;
		dlg.btnMoveSpeed = 1;
		dlg.garage = N(null, "Garage").AddComponent<Garage>();
		dlg.garage.loader = N(panel, "ObjLoader").AddComponent<ObjLoader>();
		for (int i = 1; i <= Global.MAX_CAR_NUM; i++)
			P("ShowCars/Car" + i);
	}

	static void Game()
	{
		N(null, "HUDRoot").AddComponent<HUDRoot>();
		GameObject panel = N(Ui("Popup", false), "Panel");
		DailyGoalDlg goals = Dlg<DailyGoalDlg>(panel, "DailyGoalDlg");
		goals.ITEMS = new[] { N(goals.gameObject, "Goal1").transform, N(goals.gameObject, "Goal2").transform, N(goals.gameObject, "Goal3").transform };
		goals.Complete = N(goals.gameObject, "Complete");
		goals.Uncompleted = N(goals.gameObject, "Uncompleted");
		goals.Button = N(goals.gameObject, "CloseBtn").transform;
		Dlg<BuyItemDlg>(panel, "BuyItemDlg", "Buy", "Close").Items = Kids(N(panel, "BuyItemDlg/Items"), "Item0", "Item1", "Item2", "Item3");
		RewardDlg reward = Dlg<RewardDlg>(panel, "RewardDlg");
		reward.slotItem = N(reward.gameObject, "Slot").AddComponent<IceSlot>();
		Kids(reward.slotItem.gameObject, "Ammo", "Heal", "Missiles", "Nitro", "SuperNitro");
		Dlg<ReviveDlg>(panel, "ReviveDlg", "Result");
		Dlg<OverDlg>(panel, "OverDlg", "MENU", "RESTART", "SUBMIT", "ConfirmBtn", "CancelBtn");
		Dlg<PauseDlg>(panel, "PauseDlg", "RESUME", "MENU", "RESTART");
		N(null, "SoundManager").AddComponent<SoundManager>();

		GameObject cam = N(null, "Camera");
		cam.AddComponent<Camera>();
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 6, -12);
		cam.transform.eulerAngles = new Vector3(20, 0, 0);
		N(cam, "SpeedLine");
		GameObject hudText = P("Game/HudText");
		N(hudText, "Text").AddComponent<HUDText>();
		GameObject ui = N(Ui("UIRoot", false), "GameUI");
		N(ui, "BuyBullet");
		ShowItems show = N(ui, "ShowItem").AddComponent<ShowItems>();
		show.gameObject.AddComponent<AutoBalloon>();
		show.Items = Kids(show.gameObject, "Item0", "Item1", "Item2", "Item3");
		ui.AddComponent<GameUI>().HudTextPrefeb = hudText;
		N(null, "Game").AddComponent<Game>();

		// Road segments 100 long and 12 wide (x within boundWidth 6), top at y 0; two prefabs that
		// follow each other.
		var road = new Scene[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject go = P("Game/Scene" + i);
			Mesh(N(go, "body"), new Vector3(12, 1, 100)).AddComponent<MeshCollider>();
			Scene s = road[i] = go.AddComponent<Scene>();
			s.Offset = new Vector3(0, -.5f, 0);
			s.boundWidth = 6;
			s.GEN_X = new[] { -4f, 0, 4 };
			s.enableGenerator = true;
			s.NextScenesRate = new[] { 1f };
		}
		road[0].NextScenes = new[] { road[1].gameObject };
		road[1].NextScenes = new[] { road[0].gameObject };
		GameObject heal = P("Game/HealFx");
		for (int i = 1; i <= Global.MAX_CAR_NUM; i++)
		{
			PlayerCar car = Car<PlayerCar>("MyCar/Car" + i, 30, 0, 0);
			car.MaxBulletNum = 200;
			car.Missiles = new[] { N(car.gameObject, "Missile1").AddComponent<LSTurret>(), N(car.gameObject, "Missile2").AddComponent<LSTurret>() };
			car.HealFx = heal;
		}
		// NPC car n joins at game level n-1 (1 at the start); its gun looks back at the player.
		for (int i = 1; i <= Global.NPC_CAR_NUM; i++)
		{
			NpcCar npc = Car<NpcCar>("Game/NpcCar" + i, 28, 300 * i, 10 * i);
			npc.AI_LV = i - 1;
			npc.price = 20 * i;
			npc.star = 10;
			npc.Guns[0].transform.localEulerAngles = new Vector3(0, 180, 0);
		}
		// Items 0-6 pickups, 7 land mine (also hits NPC cars), 8 star bomb (thrown by NPC cars), 9 and
		// 10 electric blocks, 11 the kilometre line across the road.
		for (int id = 0; id <= 11; id++)
		{
			GameObject go = P("Game/Item" + id);
			go.AddComponent<BoxCollider>().size = id == 11 ? new Vector3(12, 1, 1) : new Vector3(1.5f, 1, 1.5f);
			Item item = id == 7 || id == 8 ? go.AddComponent<Bomb>() : id == 9 || id == 10 ? go.AddComponent<ElectricityBlock>() : id == 11 ? go.AddComponent<KMLine>() : go.AddComponent<Item>();
			item.Type = id;
			if (id == 7)
				((Bomb)item).EnableHitNpc = true;
			if (id == 8)
				go.AddComponent<Rigidbody>();
			if (id == 9 || id == 10)
				((ElectricityBlock)item).GEN_X = new[] { -3f, 0, 3 };
		}
	}

	/// <summary>The popup panel, its floating text and the dialogs Main and SelectCar share, and the sound.</summary>
	static GameObject Popups()
	{
		GameObject panel = N(Ui("Popup", false), "Panel");
		N(panel.transform.parent.gameObject, "PopupText").AddComponent<PopupText>();
		SlotDlg slot = Dlg<SlotDlg>(panel, "Slot");
		GameObject banner = N(slot.gameObject, "Banner");
		slot.RewardItems = Kids(banner, "Gold", "Engine", "Wheel");
		slot.RewardNum = N(banner, "Num").AddComponent<UILabel>();
		slot.RewardLabel = N(banner, "Label").AddComponent<UILabel>();
		slot.RewardCount = new[] { 10000, 1, 1 };
		for (int i = 1; i <= 3; i++)
		{
			IceSlot reel = N(slot.gameObject, "Slot/Reel" + i).AddComponent<IceSlot>();
			Kids(reel.gameObject, "Gold", "Engine", "Wheel");
			slot.Slots.Add(reel);
		}
		FreeDlg free = Dlg<FreeDlg>(panel, "FreeDlg", "FreeBtn", "CloseBtn");
		free.FacebookBtn = N(free.gameObject, "FacebookBtn").transform;
		free.TwitterBtn = N(free.gameObject, "TwitterBtn").transform;
		Dlg<ShopDlg>(panel, "ShopDlg", "CloseBtn");
		N(null, "SoundManager").AddComponent<SoundManager>();
		return panel;
	}

	/// <summary>The parts every car has: body of real size, collider, rigidbody, four wheels, a gun.</summary>
	static T Car<T>(string path, float speed, int hp, float power) where T : Car
	{
		GameObject go = P(path);
		Mesh(N(go, "body"), new Vector3(2, 1, 4)).transform.localPosition = new Vector3(0, .5f, 0);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0, .5f, 0);
		box.size = new Vector3(2, 1, 4);
		go.AddComponent<Rigidbody>();
		T car = go.AddComponent<T>();
		car.Wheels = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			car.Wheels[i] = Mesh(N(go, "Wheel" + i), new Vector3(.3f, .8f, .8f)).transform;
			car.Wheels[i].localPosition = new Vector3(i % 2 == 0 ? -1 : 1, .4f, i < 2 ? 1.3f : -1.3f);
		}
		car.Guns = new[] { N(go, "Gun").AddComponent<LSTurret>() };
		car.Guns[0].transform.localPosition = new Vector3(0, 1, 0);
		car.DefaultSpeed = speed;
		car.MaxHp = hp;
		car.Power = power;
		return car;
	}

	/// <summary>root/Camera/Anchor; the camera (tagged MainCamera when cam) shows a pixel a unit.</summary>
	static GameObject Ui(string root, bool cam)
	{
		GameObject c = N(null, root + "/Camera");
		if (cam)
		{
			c.AddComponent<Camera>().orthographicSize = Screen.height / 2;
			c.tag = "MainCamera";
			c.transform.localPosition = new Vector3(0, 0, -1000);
		}
		return N(c, "Anchor");
	}

	static T Dlg<T>(GameObject panel, string name, params string[] buttons) where T : Component
	{
		GameObject go = N(panel, name);
		Kids(go, buttons);
		return go.AddComponent<T>();
	}

	static GameObject[] Kids(GameObject parent, params string[] names)
	{
		return Array.ConvertAll(names, name => N(parent, name));
	}

	static GameObject Mesh(GameObject go, Vector3 size)
	{
		go.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, size);
		return go;
	}

	/// <summary>The object at path under parent (a scene root with none), made where missing.</summary>
	static GameObject N(GameObject parent, string path)
	{
		Transform t = parent == null ? null : parent.transform;
		foreach (string name in path.Split('/'))
		{
			Transform next = null;
			if (t == null)
			{
				foreach (GameObject r in GameObject.roots)
					if (r.name == name)
						next = r.transform;
			}
			else
			{
				for (int i = 0; i < t.childCount; i++)
					if (t.GetChild(i).name == name)
						next = t.GetChild(i);
			}
			if (next == null)
			{
				next = new GameObject(name).transform;
				next.SetParent(t, false);
				if (t == null)
				{
					next.gameObject.SetActive(false);
					made.Add(next.gameObject);
				}
			}
			t = next;
		}
		return t.gameObject;
	}

	/// <summary>A prefab at path: an asset, out of the scene, so its parts wake only in its copies.</summary>
	static GameObject P(string path)
	{
		var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		Resources.Register(path, go);
		return go;
	}
}
