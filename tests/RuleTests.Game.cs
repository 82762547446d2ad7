/*
 * Checks single game rules in-process, mostly after GameLevelTests.Start with the round paused
 * (null), so nothing moves unless a test sends waits. Each test sets static state on Global,
 * LocalDB, PlayerCar or Scene directly, calls one method or sends one notification, and asserts
 * the result. Values therefore carry over between tests unless Start or the test resets them. Next
 * seeds Unity's random generator so that Scene.GetNextScene's weighted pick lands in a chosen
 * range.
 */
using System.Linq;
using IceEngine.Patterns;
using UnityEngine;
using Xunit;

public class GameRuleTests
{
	const string Panel = "/Popup/Camera/Anchor/Panel/";

	[Fact]
	public void SetGameLevelCapsTheLevelPicksTheNpcCapRaisesTheKmLineAndScoreReadsBack()
	{
		// Going from level 1 to 3 sets CreateKMLine and a cap of 3 NPC cars; a repeated or lower
		// level leaves the flag cleared.
		Global.SetGameLevel(1);
		Global.SetGameLevel(3);
		Assert.Equal(3, Global.MAX_NPCCAR_NUM);
		Assert.True(KMLine.CreateKMLine);
		KMLine.CreateKMLine = false;
		Global.SetGameLevel(3);
		Assert.False(KMLine.CreateKMLine);
		Global.SetGameLevel(1);
		Assert.Equal(.1f, Global.GAME_LEVEL_RATE);
		Assert.Equal(2, Global.MAX_NPCCAR_NUM);
		Assert.False(KMLine.CreateKMLine);
		// Levels are clamped: 15 becomes 10 with a cap of 6, and -3 gets the level-1 cap of 2.
		Global.SetGameLevel(15);
		Assert.Equal(10, Global.GAME_LEVEL);
		Assert.Equal(6, Global.MAX_NPCCAR_NUM);
		Global.SetGameLevel(-3);
		Assert.Equal(2, Global.MAX_NPCCAR_NUM);
		Global.SetGameLevel(1);
		Global.SCORE = 0;
		Global.SCORE += 1234.5f;
		Assert.Equal(1234.5f, Global.SCORE);
	}

	[Fact]
	public void ATouchDuringTheTipsStillEndsOnLiftSoTheNextTouchBoosts()
	{
		PlayerCar car = GameLevelTests.Start();
		GameLevelTests.C("wait 1.5");
		// The touch starts and ends while tips show. The later touch must still boost, which needs
		// the release during the tips to count.
		Tips.IsShow = true;
		GameLevelTests.C("touch 1", "wait 0.1", "touch 0", "wait 0.1");
		Tips.IsShow = false;
		GameLevelTests.C("touch 1", "wait 0.2");
		Assert.Equal(car.DefaultSpeed * 1.5f, car.Speed);
	}

	[Fact]
	public void PlayerCarClampsHpNitroBulletsMissilesAndShieldsAndItsShieldBlocksDamage()
	{
		PlayerCar car = GameLevelTests.Start(null, null);
		// The nitro cap the asserts expect: half the first CAR_NITRO_TIME entry.
		float nitroTime = Global.CAR_NITRO_TIME[0] * .5f;
		car.HP = 100;
		car.HP = car.MaxHp + 500;
		Assert.Equal(car.MaxHp, car.HP);
		car.Nitro = -1;
		Assert.Equal(0, car.Nitro);
		car.Nitro = 99;
		Assert.Equal(nitroTime, car.Nitro);
		car.BulletNum = -3;
		Assert.Equal(0, car.BulletNum);
		// Guns fire automatically only while bullets remain.
		Assert.False(car.Guns[0].AutoShoot);
		car.BulletNum = 999;
		Assert.Equal(car.MaxBulletNum, car.BulletNum);
		Assert.True(car.Guns[0].AutoShoot);
		// Missiles and shields are capped at BUY_ITEM_GET_NUM entries 0 and 1, and a negative
		// missile count stores 0.
		car.MissileNum = 25;
		Assert.Equal(Global.BUY_ITEM_GET_NUM[0], car.MissileNum);
		car.MissileNum = -1;
		Assert.Equal(0, LocalDB.MissileNum);
		GameUI.Instance.ShieldNum = 25;
		Assert.Equal(Global.BUY_ITEM_GET_NUM[1], LocalDB.ShieldNum);
		GameUI.Instance.ShieldNum = 2;
		car.HP = 100;
		// The shield uses one of two and counts one use. While it is up, HP cannot fall (10 stays
		// 100) but can rise to 900, and a second StartShield uses none.
		car.StartShield();
		Assert.Equal(1, LocalDB.ShieldNum);
		Assert.Equal(1, Global.usedShieldsInARound);
		car.HP = 10;
		Assert.Equal(100, car.HP);
		car.HP = 900;
		Assert.Equal(900, car.HP);
		car.StartShield();
		Assert.Equal(1, LocalDB.ShieldNum);
	}

	[Fact]
	public void ANewPlayerCarOverALiveOneLooksUpItsOwnEffects()
	{
		GameLevelTests.Start(null, null);
		// A second car is created while the first still exists, and its own Shield child must be
		// the one shown.
		PlayerCar car = PlayerCar.CreateInstance(2);
		car.StartShield(false);
		Assert.True(car.transform.Find("Shield").gameObject.activeSelf);
	}

	[Theory]
	[InlineData(Global.ITEM_AMMOBOX, false)]
	[InlineData(Global.ITEM_GOLD, false)]
	[InlineData(Global.ITEM_MEDICINE, false)]
	[InlineData(Global.ITEM_MISSILE, false)]
	[InlineData(Global.ITEM_NITRO, false)]
	[InlineData(Global.ITEM_SUPERNITRO, false)]
	[InlineData(Global.ITEM_GUEST, false)]
	[InlineData(Global.ITEM_LAND_MINE, false)]
	[InlineData(Global.ITEM_LAND_MINE, true)]
	[InlineData(Global.ITEM_STAR_BOMB, false)]
	[InlineData(Global.ITEM_BLOCK_LINE1, false)]
	[InlineData(Global.ITEM_KMLINE, false)]
	public void UseItemDoesWhatEachIdSays(int id, bool shield)
	{
		PlayerCar car = GameLevelTests.Start(null, null);
		car.state = Car.ST_NORMAL;
		car.BulletNum = 50;
		car.Nitro = 0;
		// HP starts at 100 for medicine and the km line, so their healing shows; otherwise it
		// starts full.
		car.HP = id == Global.ITEM_MEDICINE || id == Global.ITEM_KMLINE ? 100 : car.MaxHp;
		if (shield)
			car.StartShield(false);
		int gold = LocalDB.gold, max = car.MaxHp;
		// Damage scales by 1 to 2 with GAME_LEVEL_RATE: at 0.1 the factor is 1.1, so a mine must
		// take 880 to 1320 HP.
		float hurt = Mathf.Lerp(1, 2, Global.GAME_LEVEL_RATE);
		car.UseItem(id);
		Assert.Equal(id == Global.ITEM_AMMOBOX ? 150 : 50, car.BulletNum);
		Assert.Equal(id == Global.ITEM_GOLD ? gold + 10 : gold, LocalDB.gold);
		Assert.Equal(id == Global.ITEM_MISSILE ? 1 : 0, car.MissileNum);
		Assert.Equal(id == Global.ITEM_NITRO ? Global.CAR_NITRO_TIME[0] * .5f : 0, car.Nitro);
		Assert.Equal(id == Global.ITEM_SUPERNITRO ? PlayerCar.ST_HIGHSPEED : id == Global.ITEM_BLOCK_LINE1 ? Car.ST_HURT : Car.ST_NORMAL, car.state);
		Assert.Equal(id == Global.ITEM_GUEST, Global.hasGetGuest);
		// With a shield up, every damage case falls to default: HP stays full.
		switch (shield ? -1 : id)
		{
			case Global.ITEM_MEDICINE: Assert.Equal(max, car.HP); break;
			// The km line heals 30% of max HP.
			case Global.ITEM_KMLINE: Assert.Equal(100 + max * .3f, car.HP, 2); break;
			case Global.ITEM_LAND_MINE: Assert.InRange(max - car.HP, 800 * hurt, 1200 * hurt); break;
			case Global.ITEM_STAR_BOMB: Assert.InRange(max - car.HP, 640 * hurt, 960 * hurt); break;
			case Global.ITEM_BLOCK_LINE1: Assert.InRange(max - car.HP, max * .05f, max * .15f); break;
			default: Assert.Equal(max, car.HP); break;
		}
	}

	[Theory]
	[InlineData(0, 0, Global.AT_FIRST_BLOOD)]
	[InlineData(99, 0, Global.AT_DOOM_MAJOR)]
	[InlineData(299, 0, Global.AT_DOOM_GENERAL)]
	[InlineData(999, 0, Global.AT_DOOM_DUKE)]
	[InlineData(4999, 0, Global.AT_GOD_LIKE)]
	[InlineData(5, 49, Global.AT_DEVIL)]
	[InlineData(5, 299, Global.AT_SATAN)]
	public void AnNpcKillPaysOnceAndRaisesTheMilestoneItReaches(int killed, int inRound, int achievement)
	{
		GameLevelTests.Start(null, null);
		for (int i = 0; i <= Global.AT_SATAN; i++)
			LocalDB.setAchievementValid(i, i == 0 && achievement != 0 ? Global.ACHIEVEMENT_REACHED : 0);
		LocalDB.KilledNum = killed;
		LocalDB.killedInARound = inRound;
		NpcCar npc = Game.Instance.GenerateNpcCar();
		npc.Init();
		int gold = LocalDB.gold, star = GameUI.Instance.Star;
		float score = Global.SCORE;
		// A negative HP is clamped to 0 and kills the car; setting it again must not pay or count
		// a second time.
		npc.HP = -50;
		Assert.Equal(0, npc.HP);
		Assert.Equal(Car.ST_DIE, npc.state);
		npc.HP = -50;
		Assert.Equal(gold + npc.price, LocalDB.gold);
		Assert.Equal(star + npc.star, GameUI.Instance.Star);
		// The score grows by star times price.
		Assert.Equal(score + npc.star * npc.price, Global.SCORE);
		Assert.Equal(killed + 1, LocalDB.KilledNum);
		Assert.Equal(inRound + 1, LocalDB.killedInARound);
		for (int i = 1; i <= Global.AT_SATAN; i++)
			Assert.Equal(i == achievement ? Global.ACHIEVEMENT_NOT_RECEIVED : 0, LocalDB.getAchievementValid(i));
		Assert.Equal(achievement == 0 ? Global.ACHIEVEMENT_NOT_RECEIVED : Global.ACHIEVEMENT_REACHED, LocalDB.getAchievementValid(0));
	}

	[Fact]
	public void TheTotalDistanceGrowsOncePerWholeKilometreAndARevivalDoesNotCountTheRoundAgain()
	{
		PlayerCar car = GameLevelTests.Start("{\"driveTotal\": 7}");
		// The save holds 7 and distance starts at 2990. The next frames pass 3 km, making the
		// total 10, and the revival must not add the round's 3 again.
		Global.DISTANCE = 2990;
		GameLevelTests.C("wait 0.5");
		Assert.Equal(10, Global.TOTAL_DISTANCE);
		car.state = Car.ST_DIE;
		GameLevelTests.C("wait 2.1", "click Revive OnBtnClick", "wait 1");
		Assert.Equal(10, LocalDB.totalDrive);
		Assert.Equal(10, Global.TOTAL_DISTANCE);
	}

	/// <summary>The next of s (picking from Scene1, Scene0 by rates) for a roll in (lo, hi], the seed set so.</summary>
	static Scene Next(Scene s, float lo, float hi, params float[] rates)
	{
		// Tries seeds 2, 3 and so on until the first draw after seeding lands in (lo, hi], then
		// sets the seed one below the one found; the picks below are asserted with that seed.
		int seed = 0;
		float roll;
		do
		{
			Random.seed = ++seed + 1;
			roll = Random.Range(0, 1f);
		} while (roll <= lo || roll > hi);
		Random.seed = seed;
		// Scene1 is listed first, so the first rate weights it.
		s.NextScenes = new[] { (GameObject)Resources.Load("Game/Scene1"), (GameObject)Resources.Load("Game/Scene0") };
		s.NextScenesRate = rates;
		return s.GetNextScene();
	}

	[Fact]
	public void SceneChainsSegmentsRecyclesTheOneTwoBehindAndPicksTheNextByWeight()
	{
		GameLevelTests.Start(null, null);
		Scene s1 = Scene.CurScene, s0 = s1.PreScene;
		Scene s2 = s1.GetNextScene();
		Assert.Same(s2, s1.NextScene);
		Assert.Same(s1, s2.PreScene);
		Assert.Same(s2, Scene.CurScene);
		// Each new segment is placed ahead by both half lengths, less an overlap of 2.
		Assert.Equal(s1.transform.position.z + s1.HalfLength + s2.HalfLength - 2, s2.transform.position.z, 3);
		Scene s3 = s2.GetNextScene();
		// The third segment recycles and unlinks the one two behind, and the fourth reuses that
		// segment ahead.
		Assert.False(s0.gameObject.activeSelf);
		Assert.Null(s1.PreScene);
		Scene s4 = s3.GetNextScene();
		Assert.Same(s0, s4);
		Assert.True(s4.gameObject.activeSelf);
		Assert.True(s4.transform.position.z > s3.transform.position.z);
		// With rates 0.3 and 0.7, a roll up to 0.3 gives Scene1 and a roll above it gives Scene0.
		// With 0.1 and 0.1, a roll above 0.2 still gives Scene1.
		Assert.Equal("Scene1", Next(s4, 0, .3f, .3f, .7f).name);
		Assert.Equal("Scene0", Next(Scene.CurScene, .3f, 1, .3f, .7f).name);
		Assert.Equal("Scene1", Next(Scene.CurScene, .2f, 1, .1f, .1f).name);
	}

	[Fact]
	public void ASegmentTurnedBeforeItsFirstFrameKeepsItsLength()
	{
		GameLevelTests.Start(null, null);
		// Turned before the next segment's first frame; after one frame it keeps 90 degrees and a
		// half length of 50.
		Scene.CurScene.transform.eulerAngles = new Vector3(0, 90, 0);
		Scene turned = Scene.CurScene.GetNextScene();
		GameLevelTests.C("wait 0.02");
		Assert.Equal(90, turned.transform.eulerAngles.y, 3);
		Assert.Equal(50, turned.HalfLength, 3);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void DailyGoalsCompleteWhenAllThreeTargetsAreMetAndPayTheReward(bool met)
	{
		GameLevelTests.Start(null, null);
		DailyGoalDlg dlg = GameObject.Find(Panel + "DailyGoalDlg").GetComponent<DailyGoalDlg>();
		// Targets come from the dialog's labels; in the unmet case only the shield count falls one
		// short.
		int[] target = dlg.ITEMS.Select(t => int.Parse(t.Find("Num").GetComponent<UILabel>().text)).ToArray();
		int reward = int.Parse(GameLevelTests.Label(Panel + "DailyGoalDlg/Content/Reward/RewardGold"));
		Global.SCORE = target[0];
		Global.usedMissilesInARound = target[1];
		Global.usedShieldsInARound = met ? target[2] : target[2] - 1;
		// GAME_OVER fills each row as current/target, ticks the met ones, and shows Complete or
		// Uncompleted.
		Facade.Instance.SendNotification(Notifications.GAME_OVER);
		for (int i = 0; i < 3; i++)
		{
			int cur = i < 2 || met ? target[i] : target[i] - 1;
			Assert.Equal(cur + "/" + target[i], dlg.ITEMS[i].Find("Num").GetComponent<UILabel>().text);
			Assert.Equal(cur == target[i], dlg.ITEMS[i].Find("Checkon").gameObject.activeSelf);
		}
		Assert.Equal(met, dlg.Complete.activeSelf);
		Assert.Equal(!met, dlg.Uncompleted.activeSelf);
		int gold = LocalDB.gold;
		// Closing pays the reward only when all three are met, then opens OverDlg.
		GameLevelTests.C("click CloseBtn OnBtnClick", "wait 0.5");
		Assert.Equal(met ? gold + reward : gold, LocalDB.gold);
		Assert.NotNull(GameLevelTests.Obj(Panel + "OverDlg"));
	}

	[Theory]
	[InlineData(Notifications.SHOW_LEFT_TIP, 0, "Tips/Left/Hand", null)]
	[InlineData(Notifications.SHOW_RIGHT_TIP, 0, "Tips/Right/Hand", null)]
	[InlineData(Notifications.SHOW_HAND, LocalDB.FIRST_USE_MISSILE, "Hand/Str", "Touch to launch\n a missile.")]
	[InlineData(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_DEVIL, "AchievementPopup/Title", "Devil")]
	[InlineData(Notifications.SHOW_BUY_ITEM_DLG, 2, "BuyItemDlg/Items/Item2", null)]
	[InlineData(Notifications.UPDATE_GOLD, 0, "/UIRoot/Camera/Anchor/GameUI/GoldTxt", "777")]
	[InlineData(Notifications.RESUME_GAME, 0, "DailyGoalDlg", null)]
	public void GameMediatorRoutesEachNotificationAndResumesOnlyARunningRound(int note, int body, string path, string text)
	{
		GameLevelTests.Start(null, null);
		LocalDB.gold = 777;
		// Each notification, sent with its body, must show its object after a 0.1 second wait; a
		// path without a leading slash is under Panel. RESUME_GAME on a round that is not running
		// leaves GAME_PAUSE true.
		Facade.Instance.SendNotification(note, body);
		GameLevelTests.C("wait 0.1");
		path = path.StartsWith("/") ? path : Panel + path;
		Assert.NotNull(GameLevelTests.Obj(path));
		if (text != null)
			Assert.Equal(text, GameLevelTests.Label(path));
		Assert.True(Global.GAME_PAUSE);
	}
}
