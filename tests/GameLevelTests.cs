/*
 * Exercises the Game level in two ways: in-process, where Start clears what a previous race
 * leaves, points PlayerPrefs at a fresh save and loads the level through Host commands, and in a
 * separate host process through HostRun, whose printed output Shown and InOrder search. In-process
 * tests move time only with C("wait ...") lines. They then read state straight from static
 * singletons such as Global, LocalDB and Game.Instance, so they depend on Start running first. Obj
 * walks the live hierarchy by exact child names, and Label, Active and Tap build on it. Npc puts
 * an NPC car a set distance along z from the player, so hits happen within a bounded number of
 * frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using IceEngine.Patterns;
using UnityEngine;
using Xunit;

public class GameLevelTests
{
	/// <summary>
	/// Root of the popup panel under which the dialogs are looked up; the trailing slash lets a
	/// dialog name be appended directly.
	/// </summary>
	const string Panel = "/Popup/Camera/Anchor/Panel/";

	/// <summary>
	/// Sends each line to the host in order; an empty string is passed on as it is, which the
	/// steering theory uses when there is no wheel click to send.
	/// </summary>
	internal static void C(params string[] lines)
	{
		foreach (string l in lines)
			Host.Command(l);
	}

	/// <summary>
	/// The Game level in-process on a fresh save, the last race's statics cleared as leaving it does;
	/// car 1, 5000 gold, not the first round (no tips). play: PLAY pressed (free shield); false: the
	/// round started by its state alone (no shield); null: not started (paused under the goals).
	/// </summary>
	internal static PlayerCar Start(string json = null, bool? play = true)
	{
		// The NPC registry, road segments, player car and both mediators are cleared before the
		// save is swapped and the level loaded, so nothing from an earlier in-process test
		// survives into the new round.
		NpcCar.ActiveCars.Clear();
		Scene.Destroy();
		PlayerCar.Destroy();
		Facade.Instance.RemoveMediator("UIMediator");
		Facade.Instance.RemoveMediator("SelectCarMediator");
		PlayerLoop.Reset();
		// The save path reaches PlayerPrefs through an environment variable, and Reload then reads
		// it; with json, that text is the save's starting content.
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", HostRun.NewSave(json));
		PlayerPrefs.Reload();
		// Set after the reload so they land in the new save, and before the level loads so the
		// round uses car 1 and counts as not the first.
		LocalDB.selectCar = 1;
		LocalDB.SetFirst(LocalDB.FIRST_ENTER_GAME);
		Host.Register();
		C("level Game");
		// Set after loading, through the UI property, so every test starts from 5000 whatever the
		// save held.
		GameUI.Instance.Gold = 5000;
		if (play == true)
			C("click CloseBtn OnBtnClick", "wait 0.5");
		else if (play == false)
			Game.Instance.state = GameState.GS_Play;
		return PlayerCar.instance;
	}

	/// <summary>A road without mines and electric blocks, so only the guns hurt the NPC cars.</summary>
	internal static void NoTraps()
	{
		// Changes both the segments already in the scene and the Scene0 and Scene1 prefabs, so
		// segments made from the prefabs later also skip traps.
		foreach (Scene s in UnityEngine.Object.FindObjectsOfType(typeof(Scene)).Concat(new[] { Resources.Load("Game/Scene0"), Resources.Load("Game/Scene1") }.Select(o => ((GameObject)o).GetComponent<Scene>())))
			s.enableGeneratTrap = false;
	}

	internal static string Label(string path)
	{
		// Throws when the object is missing or inactive, because Obj returns null then.
		return Obj(path).GetComponent<UILabel>().text;
	}

	/// <summary>The active object at the rooted path, else null; unlike the engine's Find, it makes no placeholder.</summary>
	internal static GameObject Obj(string path)
	{
		// Slashes at both ends are trimmed, so "/A/B" and "A/B/" name the same path; the first
		// name must match a scene root.
		string[] names = path.Trim('/').Split('/');
		Transform t = GameObject.roots.Select(g => g.transform).FirstOrDefault(r => r.name == names[0]);
		foreach (string n in names.Skip(1))
			t = t == null ? null : Enumerable.Range(0, t.childCount).Select(t.GetChild).FirstOrDefault(c => c.name == n);
		// An object that exists but sits under an inactive parent also gives null.
		return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
	}

	static bool Active(string path)
	{
		return Obj(path) != null;
	}

	/// <summary>The last text `show` printed for the label whose path ends with path.</summary>
	static string Shown(string output, string path)
	{
		// Takes the last matching line, so a later show of the same label wins; Last throws when
		// nothing matched. Example: for "ScoreTxt", the line
		// "/UIRoot/Camera/Anchor/GameUI/ScoreTxt: 120" gives "120".
		return Regex.Matches(output, "^.*" + Regex.Escape(path) + ": (.*)$", RegexOptions.Multiline).Last().Groups[1].Value;
	}

	static void InOrder(string output, params string[] parts)
	{
		// Each part is searched from just past the end of the previous one, so the parts must
		// appear in this order without overlapping; a missing part fails with its text.
		int i = 0;
		foreach (string p in parts)
		{
			i = output.IndexOf(p, i);
			Assert.True(i >= 0, "missing in order: " + p);
			i += p.Length;
		}
	}

	/// <summary>A tap as the toolkit raises it, without a frame after it.</summary>
	static void Tap(string path, string message)
	{
		// No frame runs after the click, so the test sees only what the handler changed at once.
		UICamera.Click(Obj(path), message);
	}

	/// <summary>The k-th weakest NPC car, put ahead (or behind) the player.</summary>
	static NpcCar Npc(float ahead, int k = 0)
	{
		// Ordered by MaxHp ascending, so k = 0 is the weakest and k = 1 the next; ElementAt throws
		// when fewer than k + 1 cars are active.
		NpcCar npc = NpcCar.ActiveCars.Values.OrderBy(c => c.MaxHp).ElementAt(k);
		// Only z is offset, so the car lands in the player's lane, ahead for a positive value and
		// behind for a negative one.
		npc.trans.position = PlayerCar.instance.trans.position + new Vector3(0, 0, ahead);
		return npc;
	}

	[Fact]
	public void RoundStartShowsThreeGoalsAndPlayStartsWithAShield()
	{
		string save = HostRun.NewSave();
		string o = HostRun.Run("Game", save, "show DailyGoalDlg", "wait 1.1", "show CountDown", "click CloseBtn OnBtnClick", "wait 1", "tree /MyCar1/Shield", "tree DailyGoalDlg", "show GameUI");
		string[] titles = { "GET SCORES", "MISSILES", "SHIELDS" };
		// Each entry is an array of strings: three goal codes, then the reward gold; a code's
		// first character indexes titles, and the text from index 2 on is the shown target. For
		// example, a code starting with '2' titles its goal SHIELDS.
		var sets = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/DailyGoals.json"))).RootElement
			.EnumerateArray().Select(s => s.EnumerateArray().Select(e => e.GetString()).ToArray());
		// Passes when one set in the file matches the whole dialog: the reward and all three
		// goals' numbers and titles.
		Assert.Contains(sets, s => s[3] == Shown(o, "RewardGold") && Enumerable.Range(0, 3).All(i =>
			Shown(o, "Goal" + (i + 1) + "/Num") == s[i].Substring(2) && Shown(o, "Goal" + (i + 1) + "/Label") == titles[s[i][0] - '0']));
		Assert.Equal("PLAY", Shown(o, "CloseBtn/Label"));
		// The countdown on the PLAY button must print 10 and then 9 during the 1.1 second wait.
		InOrder(o, "CloseBtn/CountDown: 10\n", "CloseBtn/CountDown: 9\n");
		Assert.Contains("\n/MyCar1/Shield\n", o);
		Assert.Contains("no active object DailyGoalDlg", o);
		Assert.True(int.Parse(Shown(o, "ScoreTxt")) > 0);
		// After this round the save's first flags hold only the first-enter bit.
		Assert.Equal((1 << LocalDB.FIRST_ENTER_GAME).ToString(), HostRun.Saved(save, "first"));
	}

	[Fact]
	public void DrivingScoresAddsRoadAheadRecyclesItBehindAndFillsIt()
	{
		PlayerCar car = Start();
		// The segment behind the current one at the start, which five seconds of driving must
		// recycle.
		Scene first = Scene.CurScene.PreScene;
		C("wait 5");
		// DISTANCE follows the car's z plus 30, within 1 unit, and the score is at least 0.15 per
		// unit of distance, with a small float margin.
		Assert.Equal(car.trans.position.z + 30, Global.DISTANCE, 1);
		Assert.True(Global.SCORE >= Global.DISTANCE * .15f - .01f);
		Assert.True(Scene.CurScene.transform.position.z > car.trans.position.z);
		Assert.False(first.gameObject.activeSelf);
		Assert.InRange(NpcCar.ActiveCars.Count, 1, Global.MAX_NPCCAR_NUM);
		// At least one item is parented to a road segment, which shows that segments are filled
		// with items.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(Item)).Cast<Item>(), i => i.transform.parent.GetComponent<Scene>() != null);
	}

	[Theory]
	[InlineData(1, "tilt 0.5", "tilt -0.5")]
	[InlineData(0, "mouse down 0 -100", "mouse down -100 100")]
	public void TiltOrTheWheelSteersAndTheRoadEdgeHurts(int gravity, string right, string left)
	{
		// The save picks tilt control (gravity 1) or the wheel (0). The round starts without PLAY,
		// so no shield absorbs the edge damage checked at the end.
		PlayerCar car = Start("{\"gravity\": " + gravity + "}", false);
		C(right, gravity == 0 ? "click Wheel OnTouch" : "", "wait 2");
		float x = car.trans.position.x;
		// Two seconds of steering right must put the car at x 5 to 7 without touching the edge: HP
		// stays full and the car stays on the ground.
		Assert.InRange(x, 5, 7);
		C(left, "wait 1");
		Assert.True(car.trans.position.x < x);
		Assert.Equal(0, car.GetBounds().min.y, 3);
		Assert.Equal(car.MaxHp, car.HP);
		if (gravity == 1)
		{
			// A strong tilt holds the car against the road edge for a second, which must take all
			// its HP.
			C("tilt 5", "wait 1");
			Assert.Equal(0, car.HP);
		}
	}

	[Fact]
	public void TouchBoostsWhileNitroLastsAndSuperNitroDoublesForTheNitroTime()
	{
		PlayerCar car = Start();
		float full = car.Nitro;
		C("wait 1.5", "touch 1", "wait 0.5");
		// With nitro left, a touch gives 1.5 times the default speed, and releasing it brings back
		// the default after one short wait.
		Assert.Equal(car.DefaultSpeed * 1.5f, car.Speed);
		Assert.True(car.Nitro < full);
		C("touch 0", "wait 0.1");
		Assert.Equal(car.DefaultSpeed, car.Speed);
		// With nitro emptied, a touch gives no boost, and the HUD lists the low-nitro warning.
		car.Nitro = 0;
		C("touch 1", "wait 1", "touch 0", "wait 0.1");
		Assert.Equal(car.DefaultSpeed, car.Speed);
		Assert.Contains("Nitrogen Low!", ((HUDText)UnityEngine.Object.FindObjectsOfType(typeof(HUDText))[0]).entries);
		// Super nitro doubles the speed. About 3.6 seconds later the car is back in the normal
		// state at the default speed.
		car.UseItem(Global.ITEM_SUPERNITRO);
		C("wait 0.6");
		Assert.True(car.IsInHighSpeed());
		Assert.Equal(car.DefaultSpeed * 2, car.Speed);
		C("wait 3");
		Assert.Equal(Car.ST_NORMAL, car.state);
		Assert.Equal(car.DefaultSpeed, car.Speed);
	}

	[Fact]
	public void BrakeHalvesTheSpeedUntilReleased()
	{
		PlayerCar car = Start();
		// The 1.1 second waits let the speed settle at half while the brake is held and at the
		// default after OnBrakeOut.
		C("click Brake OnTouch", "wait 1.1");
		Assert.Equal(car.DefaultSpeed * .5f, car.Speed);
		C("click Brake OnBrakeOut", "wait 1.1");
		Assert.Equal(car.DefaultSpeed, car.Speed);
	}

	[Fact]
	public void GunsShootTheTargetAKillPaysAndBuyBulletRefills()
	{
		PlayerCar car = Start();
		NoTraps();
		C("wait 1");
		// The second weakest car goes 40 ahead and the weakest 80 ahead. Clicking the far one
		// locks it as the target, and the near one must stay at full HP.
		NpcCar near = Npc(40, 1), npc = Npc(80);
		npc.SendMessage("OnMouseDown");
		var hp = new List<float> { npc.HP };
		int gold = 0, kills = LocalDB.killedInARound;
		// Steps about one 60 fps frame at a time, up to 600 frames, and records each new HP value;
		// gold is sampled before each frame, so it keeps the value from before the kill.
		for (int i = 0; i < 600 && npc.HP > 0; i++)
		{
			gold = LocalDB.gold;
			C("wait 0.0167");
			if (npc.HP != hp.Last())
				hp.Add(npc.HP);
		}
		// Every HP drop except the last, which is clamped at zero, must equal the car's Power. For
		// HP 300, 280, 260, 0 the drops 20 and 20 are checked.
		Assert.All(hp.Skip(1).Take(hp.Count - 2).Select((h, i) => hp[i] - h), d => Assert.Equal(car.Power, d, 2));
		Assert.Equal(0, npc.HP);
		Assert.Equal(near.MaxHp, near.HP);
		// The kill pays the NPC's price and adds one kill to the round count.
		Assert.Equal(gold + npc.price, LocalDB.gold);
		Assert.Equal(kills + 1, LocalDB.killedInARound);
		Assert.True(car.BulletNum < car.MaxBulletNum);
		Assert.Equal(car.BulletNum.ToString(), Label("/UIRoot/Camera/Anchor/GameUI/BulletClip/Cur"));
		// The refill costs 0.8 gold per missing bullet, rounded: 37 missing costs
		// Mathf.RoundToInt(29.6) = 30.
		int lack = car.BulletEmptyNum();
		gold = LocalDB.gold;
		Tap("/UIRoot/Camera/Anchor/GameUI/BuyBullet", "OnClick");
		Assert.Equal(gold - Mathf.RoundToInt(lack * .8f), LocalDB.gold);
		Assert.Equal(car.MaxBulletNum, car.BulletNum);
	}

	[Fact]
	public void TheMissileButtonLaunchesOneAtACar()
	{
		PlayerCar car = Start();
		NoTraps();
		// Two missiles, so one launch can be seen to leave one.
		car.MissileNum = 2;
		C("wait 1");
		NpcCar npc = Npc(30);
		// The 1.5 seconds let the missile reach the car 30 ahead and take all its HP.
		C("click Missile OnTouch", "wait 1.5");
		Assert.Equal(1, car.MissileNum);
		Assert.Equal(1, Global.usedMissilesInARound);
		Assert.Equal("1", Label("/UIRoot/Camera/Anchor/GameUI/Missile/Num"));
		Assert.Equal(0, npc.HP);
	}

	[Fact]
	public void TheShieldButtonBlocksDamageFor15Seconds()
	{
		// Started without PLAY, so no free shield is up. After the press, the save's shield count
		// is 0 and one use is counted for the round.
		PlayerCar car = Start("{\"shieldNum\": -23641}", false);
		C("click Shield OnTouch");
		Assert.Equal(0, LocalDB.ShieldNum);
		Assert.Equal(1, Global.usedShieldsInARound);
		// Held against the edge, the car keeps full HP through 14.8 seconds and loses some by
		// 15.3, which brackets the 15 second shield.
		C("tilt 5", "wait 14.8");
		Assert.Equal(car.MaxHp, car.HP);
		C("wait 0.5");
		Assert.True(car.HP < car.MaxHp);
	}

	[Fact]
	public void NpcCarsFollowStrikeFleeThrowBombsAndAreRecycledBehind()
	{
		PlayerCar car = Start(null, false);
		NoTraps();
		// With no bullets the player's guns do no damage, so any HP the striker loses comes from
		// the collision.
		car.BulletNum = 0;
		C("wait 2.5");
		// After 2.5 seconds at least one NPC must be in the strike state; First throws otherwise.
		NpcCar striker = NpcCar.ActiveCars.Values.First(c => c.SubState == NpcCar.SB_STRIKE);
		striker.trans.position = car.trans.position + new Vector3(0, 0, 5);
		float hp = car.HP, npcHp = striker.HP;
		// Waits up to 60 frames for the striker, placed 5 ahead, to collide with the player; both
		// must lose HP.
		for (int i = 0; i < 60 && striker.HP == npcHp; i++)
			C("wait 0.0167");
		Assert.True(striker.HP < npcHp);
		Assert.True(car.HP < hp);
		NpcCar npc = Npc(16);
		// A quarter of max HP must switch the car to escape within 0.05 seconds.
		npc.HP = npc.MaxHp * .25f;
		C("wait 0.05");
		Assert.Equal(NpcCar.SB_ESCAPE, npc.SubState);
		Func<bool> bomb = () => UnityEngine.Object.FindObjectsOfType(typeof(Bomb)).Cast<Bomb>().Any(b => b.Type == Global.ITEM_STAR_BOMB);
		// Waits up to 120 frames for a star bomb to exist.
		for (int i = 0; i < 120 && !bomb(); i++)
			C("wait 0.0167");
		Assert.True(bomb());
		npc.SendMessage("OnMouseDown");
		Assert.Same(npc, NpcCar.GetLockOnTarget());
		// Moves the weakest car, which is the locked one, 170 behind the player. It must be
		// deactivated, dropped from ActiveCars and cleared as the lock target.
		Npc(-170);
		C("wait 0.05");
		Assert.False(npc.gameObject.activeSelf);
		Assert.DoesNotContain(npc, NpcCar.ActiveCars.Values);
		Assert.Null(NpcCar.GetLockOnTarget());
	}

	[Fact]
	public void PickupsGoToThePlayerAndBombsAndBlocksHitNpcCars()
	{
		PlayerCar car = Start();
		NoTraps();
		C("wait 1");
		int gold = LocalDB.gold;
		// Items are placed by hand on the car or on an NPC, and one 0.02 second wait lets the
		// contact happen.
		Item coin = Game.Instance.GenerateItem(Global.ITEM_GOLD);
		coin.trans.position = car.trans.position;
		C("wait 0.02");
		// A coin pays 10 gold and goes back, inactive, under the Game object.
		Assert.Equal(gold + 10, LocalDB.gold);
		Assert.False(coin.gameObject.activeSelf);
		Assert.Same(Game.Instance.transform, coin.trans.parent);
		NpcCar npc = Npc(50, 1);
		float hp = npc.HP;
		Item mine = Game.Instance.GenerateItem(Global.ITEM_LAND_MINE);
		mine.trans.position = npc.trans.position;
		C("wait 0.02");
		// The mine's damage to an NPC must lie between 30% and 60% of LANDMINE_POWER.
		Assert.InRange(hp - npc.HP, Game.Instance.LANDMINE_POWER * .3f, Game.Instance.LANDMINE_POWER * .6f);
		Assert.False(mine.gameObject.activeSelf);
		npc = Npc(80);
		Game.Instance.GenerateItem(Global.ITEM_BLOCK_LINE1).trans.position = npc.trans.position;
		C("wait 0.02");
		Assert.Equal(Car.ST_HURT, npc.state);
		Assert.True(npc.HP < npc.MaxHp);
		// A mine under two cars goes off once.
		NpcCar a = Npc(120), b = Npc(120, 1);
		float ha = a.HP, hb = b.HP;
		Game.Instance.GenerateItem(Global.ITEM_LAND_MINE).trans.position = a.trans.position;
		C("wait 0.02");
		// Counts the cars that lost HP, which must be exactly one.
		Assert.Equal(1, (a.HP < ha ? 1 : 0) + (b.HP < hb ? 1 : 0));
	}

	[Fact]
	public void FiftyStarsRollTheRewardAndApplyIt()
	{
		PlayerCar car = Start();
		NoTraps();
		// With 50 bullets and no nitro, each possible reward can show its effect.
		car.BulletNum = 50;
		car.Nitro = 0;
		// A star count of 50 must open RewardDlg within one short wait.
		GameUI.Instance.Star = 50;
		C("wait 0.1");
		Assert.True(Active(Panel + "RewardDlg"));
		Transform slot = Obj(Panel + "RewardDlg").transform.Find("Slot");
		string shown = null;
		int bullets = 0, missiles = 0;
		// While the slot spins, the name of its active child is read each frame, so shown ends as
		// the last one seen. Bullet and missile counts are read before each frame, so they hold
		// the values from before the reward. The loop ends when the slot hides or after 600
		// frames.
		for (int i = 0; i < 600 && (shown == null || slot.gameObject.activeSelf); i++)
		{
			bullets = car.BulletNum;
			missiles = car.MissileNum;
			if (slot.gameObject.activeSelf)
				shown = Enumerable.Range(0, slot.childCount).Select(slot.GetChild).First(t => t.gameObject.activeSelf).name;
			C("wait 0.0167");
		}
		// Maps each reward name to the check of its effect; a name not listed here makes the
		// lookup throw.
		var applied = new Dictionary<string, bool> {
			{ "Ammo", car.BulletNum >= bullets + 99 },
			{ "Heal", Active("/MyCar1/Heal") },
			{ "Missiles", car.MissileNum == missiles + 1 },
			{ "Nitro", car.Nitro == Global.CAR_NITRO_TIME[0] * .5f },
			{ "SuperNitro", car.IsInHighSpeed() } };
		Assert.True(applied[shown], shown);
	}

	[Fact]
	public void TheOfferedItemIsBoughtOrOpensTheBuyDialogWhenGoldIsShort()
	{
		PlayerCar car = Start();
		// At 100 gold the item is too dear, so the click opens the buy dialog instead of buying.
		ShowItems offer = GameUI.Instance.transform.Find("ShowItem").GetComponent<ShowItems>();
		GameUI.Instance.Gold = 100;
		offer.Show();
		C("wait 1.2");
		int idx = offer.CurIdx;
		Assert.Equal("$" + Global.SHOW_ITEM_PRICE[idx], Label("/UIRoot/Camera/Anchor/GameUI/ShowItem/Num"));
		C("click ShowItem OnTouch", "wait 0.5");
		Assert.Equal("$" + Global.BUY_ITEM_GET_GOLD[idx], Label(Panel + "BuyItemDlg/Content/Gold/Num"));
		Assert.True(Active(Panel + "BuyItemDlg/Items/Item" + idx));
		C("click Close OnBtnClick", "wait 0.6");
		// Closing the buy dialog must unpause the game.
		Assert.False(Global.GAME_PAUSE);
		GameUI.Instance.Gold = 5000;
		int missiles = car.MissileNum, shields = LocalDB.ShieldNum;
		// With 5000 gold the tap buys at once. The price is taken, and index 0 adds a missile, 1
		// adds a shield and 3 starts high speed.
		Tap("/UIRoot/Camera/Anchor/GameUI/ShowItem", "OnTouch");
		Assert.Equal(5000 - Global.SHOW_ITEM_PRICE[idx], LocalDB.gold);
		Assert.Equal(missiles + (idx == 0 ? 1 : 0), car.MissileNum);
		Assert.Equal(shields + (idx == 1 ? 1 : 0), LocalDB.ShieldNum);
		Assert.Equal(idx == 3, car.IsInHighSpeed());
	}

	[Fact]
	public void PauseAndEscapePauseResumeRestartAndMenuLeave()
	{
		string o = HostRun.Run("Game", HostRun.NewSave(), "click CloseBtn OnBtnClick", "wait 1", "key Escape", "show ScoreTxt", "tree PauseDlg", "tree GameUI/Resume",
			"wait 1", "show ScoreTxt", "click RESUME OnBtnClick", "wait 1", "show ScoreTxt", "tree PauseDlg",
			"click Pause", "wait 1", "click RESTART OnBtnClick", "wait 0.5", "click CloseBtn OnBtnClick", "wait 1", "click Pause", "wait 1", "click MENU OnBtnClick", "wait 0.5");
		// The first two scores are read a second apart while paused, so they must be equal; the
		// third, read after resume, must be higher.
		int[] scores = Regex.Matches(o, "ScoreTxt: (\\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
		Assert.Equal(scores[0], scores[1]);
		Assert.True(scores[2] > scores[1]);
		InOrder(o, "/PauseDlg/RESUME\n", "/GameUI/Resume\n", "no active object PauseDlg", "Loaded level Game", "Loaded level Main");
		// Game loads twice: once at start and once through RESTART.
		Assert.Equal(2, Regex.Matches(o, "Loaded level Game").Count);
	}

	[Fact]
	public void DeathOffersARevivalThenResultsGameOverAndTheRank()
	{
		PlayerCar car = Start();
		GameUI.Instance.Gold = 1000;
		// Two seconds after death the revive dialog shows 15, and a second later 14.
		car.state = Car.ST_DIE;
		C("wait 2.1");
		Assert.Equal("15", Label(Panel + "ReviveDlg/Content/Num"));
		C("wait 1");
		Assert.Equal("14", Label(Panel + "ReviveDlg/Content/Num"));
		C("click Revive OnBtnClick", "wait 0.5");
		// Reviving with 1000 gold leaves 0, and the car comes back at full HP, enabled and
		// shielded.
		Assert.Equal(0, LocalDB.gold);
		Assert.Equal(car.MaxHp, car.HP);
		Assert.True(car.enabled);
		Assert.True(Active("/MyCar1/Shield"));
		car.state = Car.ST_DIE;
		// With no gold, a second revive opens NotEnoughGoldDlg; 2.5 seconds later the game is in
		// the DIE state and the goals dialog offers CLOSE.
		C("wait 2.1", "click Revive OnBtnClick", "wait 0.1");
		Assert.True(Active(Panel + "NotEnoughGoldDlg"));
		C("wait 2.5");
		Assert.Equal(GameState.DIE, Game.Instance.state);
		Assert.Equal("CLOSE", Label(Panel + "DailyGoalDlg/CloseBtn/Label"));
		int score = (int)Global.SCORE;
		C("click CloseBtn OnBtnClick", "wait 1");
		// The over dialog shows the whole score and distance, and 0 as best score, while the save
		// now holds this score as the best.
		Assert.Equal(score.ToString(), Label(Panel + "OverDlg/Score/Num"));
		Assert.Equal("0", Label(Panel + "OverDlg/BestScore/Num"));
		Assert.Equal(((int)Global.DISTANCE).ToString(), Label(Panel + "OverDlg/Distance/Num"));
		Assert.Equal(score, LocalDB.bestScore);
		C("click SUBMIT OnBtnClick", "type Input Ann", "click ConfirmBtn OnBtnClick", "wait 0.5");
		// The submitted name and score appear as one JSON object in the saved rank list.
		Assert.Contains("{\"name\":\"Ann\",\"score\":" + score + "}", PlayerPrefs.GetString("ranklist"));
		C("click MENU OnBtnClick", "wait 0.5");
		Assert.Equal("Main", Application.loadedLevelName);
	}

	[Fact]
	public void KillsRevivesDistanceAndGoldRaiseTheirAchievements()
	{
		PlayerCar car = Start();
		// Resets these four to not reached, so each step below can raise one.
		foreach (int a in new[] { Global.AT_FIRST_BLOOD, Global.AT_FIRST_REVIVE, Global.AT_WEALTHY, Global.AT_5_KM })
			LocalDB.setAchievementValid(a, Global.ACHIEVEMENT_NOT_REACHED);
		C("wait 1");
		// Each step triggers one achievement: an NPC killed, a revival, distance just short of 5
		// km, or gold just short of 999999 plus a coin. Half a second later its popup title shows
		// and it is marked not received.
		var steps = new (int idx, Action act)[] {
			(Global.AT_FIRST_BLOOD, () => NpcCar.ActiveCars.Values.First().HP = 0),
			(Global.AT_FIRST_REVIVE, () => { car.state = Car.ST_DIE; C("wait 2.1", "click Revive OnBtnClick"); }),
			(Global.AT_5_KM, () => Global.DISTANCE = 4990),
			(Global.AT_WEALTHY, () => { GameUI.Instance.Gold = 999990; car.UseItem(Global.ITEM_GOLD); }) };
		foreach (var s in steps)
		{
			s.act();
			C("wait 0.5");
			Assert.Equal(Global.ACHIEVEMENT_NAMES[s.idx], Label(Panel + "AchievementPopup/Title"));
			Assert.Equal(Global.ACHIEVEMENT_NOT_RECEIVED, LocalDB.getAchievementValid(s.idx));
		}
		// A claimed achievement reached again shows its popup and stays claimed.
		LocalDB.setAchievementValid(Global.AT_DEVIL, Global.ACHIEVEMENT_REACHED);
		// One kill short of the Devil count, so the kill below reaches it.
		LocalDB.killedInARound = Global.ACHIEVEMENT_NUM[Global.AT_DEVIL] - 1;
		NpcCar npc = Game.Instance.GenerateNpcCar();
		npc.Init();
		npc.HP = 0;
		C("wait 0.5");
		Assert.Equal(Global.ACHIEVEMENT_NAMES[Global.AT_DEVIL], Label(Panel + "AchievementPopup/Title"));
		Assert.Equal(Global.ACHIEVEMENT_REACHED, LocalDB.getAchievementValid(Global.AT_DEVIL));
	}

	[Fact]
	public void TipsThenHandHintsForWhatIsNotUsedYet()
	{
		string save = HostRun.NewSave();
		// A first round on a fresh save shows the left and right tip hands, then hides them, then
		// shows the speed-up hint until a touch.
		string o = HostRun.Run("Game", save, "click CloseBtn OnBtnClick", "wait 1", "tree Tips", "wait 5", "tree Tips", "show Hand", "touch 1", "wait 0.1", "tree Hand");
		InOrder(o, "/Tips/Three/Left/Hand\n", "/Tips/Three/Right/Hand\n", "no active object Tips", "Hand/Str: Touch to make the\\n speed up.", "no active object Hand");
		// The touch records the first speed-up, so the save holds both bits.
		Assert.Equal((1 << LocalDB.FIRST_ENTER_GAME | 1 << LocalDB.FIRST_USE_SPEEDUP).ToString(), HostRun.Saved(save, "first"));
		// A second run on the same save skips the tips and hints at the next unused control.
		o = HostRun.Run("Game", save, "click CloseBtn OnBtnClick", "wait 1", "tree Tips", "wait 5", "show Hand");
		InOrder(o, "no active object Tips", "Hand/Str: Touch to make the\\n speed down.");
	}
}
