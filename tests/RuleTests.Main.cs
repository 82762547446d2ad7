using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Timer;
using IceMediator;
using UnityEngine;
using Xunit;

public class MainRuleTests
{
	/// <summary>A fresh start in-process: scene, time, prefs (a new save) and the statics LocalDB.Init guards.</summary>
	internal static string Boot(string level, string json = null)
	{
		PlayerLoop.Reset();
		string save = HostRun.NewSave(json);
		Restart(save, false);
		Host.Register();
		Host.Command("level " + level);
		return save;
	}

	/// <summary>LocalDB as after a restart on save (init: LocalDB.Init, as MainMenu.Start does).</summary>
	internal static void Restart(string save, bool init = true)
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", save);
		PlayerPrefs.Reload();
		Set("_hasInit", false);
		Set("_rankList", null);
		Set("first", 0);
		if (init)
			LocalDB.Init();
	}

	static void Set(string field, object value)
	{
		typeof(LocalDB).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	/// <summary>Host commands in-process; what they printed.</summary>
	internal static string Cmd(params string[] lines)
	{
		TextWriter old = Console.Out;
		var w = new StringWriter();
		Console.SetOut(w);
		try
		{
			foreach (string l in lines)
				Host.Command(l);
		}
		finally
		{
			Console.SetOut(old);
		}
		return w.ToString();
	}

	internal static bool Active(string path)
	{
		return !Cmd("tree " + path).Contains("no active object");
	}

	/// <summary>A saved achievement string: head, then "0|" up to n entries.</summary>
	internal static string Ach(string head, int n = 20)
	{
		string s = head;
		for (int i = head.Length / 2; i < n; i++)
			s += "0|";
		return s;
	}

	[Fact]
	public void LocalDB_SaltedCountsRoundTripAcrossRestart()
	{
		string save = HostRun.NewSave("{\"gold\": 1234, \"missileNum\": -82729}");
		Restart(save);
		Assert.Equal(1234, LocalDB.gold);
		Assert.Equal(3, LocalDB.MissileNum);
		Assert.Equal(0, LocalDB.ShieldNum);
		LocalDB.ShieldNum = 2;
		LocalDB.MissileNum = -4;
		LocalDB.gold = 777;
		LocalDB.save();
		Assert.Equal("-23640", HostRun.Saved(save, "shieldNum"));
		Assert.Equal("-82732", HostRun.Saved(save, "missileNum"));
		Restart(save);
		Assert.Equal(777, LocalDB.gold);
		Assert.Equal(0, LocalDB.MissileNum);
		Assert.Equal(2, LocalDB.ShieldNum);
		LocalDB.gold = -5;
		Assert.Equal(0, LocalDB.gold);
	}

	// Car n is bit n-1 of the unlock mask, also in Init.
	[Fact]
	public void LocalDB_SelectedCarSurvivesRestartWhileNextCarLocked()
	{
		string save = HostRun.NewSave("{\"unlockCar\": 3}");
		HostRun.Run("SelectCar", save, "click RightBtn", "wait 1");
		Assert.Equal("2", HostRun.Saved(save, "selectCar"));
		Assert.Contains("/Garage/Car2(Clone)", HostRun.Run("SelectCar", save, "tree Garage"));
		Assert.Equal("2", HostRun.Saved(save, "selectCar"));
		// A saved car that is locked falls back to car 1.
		save = HostRun.NewSave("{\"unlockCar\": 3, \"selectCar\": 3}");
		Assert.Contains("/Garage/Car1(Clone)", HostRun.Run("SelectCar", save, "tree Garage"));
		Assert.Equal("1", HostRun.Saved(save, "selectCar"));
	}

	[Fact]
	public void LocalDB_AchievementStringParsedSavedOrReset()
	{
		string save = HostRun.NewSave("{\"achievement.\": \"" + Ach("0|1|2|") + "\"}");
		Restart(save);
		Assert.Equal(new[] { 0, 1, 2, 0 }, new[] { LocalDB.getAchievementValid(0), LocalDB.getAchievementValid(1), LocalDB.getAchievementValid(2), LocalDB.getAchievementValid(3) });
		LocalDB.setAchievementValid(19, 1);
		LocalDB.setAchievementValid(1, -3);
		LocalDB.setAchievementValid(20, 1);
		Assert.Equal(Ach("0|0|2|", 19) + "1|", HostRun.Saved(save, "achievement."));
		Assert.Equal(1, LocalDB.getAchievementValid(99));
		// A wrong length, or 40 characters that are not 20 entries, resets all to 0.
		foreach (string bad in new[] { "1|1|", "11|" + Ach("", 18) + "|" })
		{
			save = HostRun.NewSave("{\"achievement.\": \"" + bad + "\"}");
			Restart(save);
			Assert.True(LocalDB.IsAchievementNotReached(0));
			Assert.Equal(Ach(""), HostRun.Saved(save, "achievement."));
		}
	}

	[Fact]
	public void LocalDB_RankKeepsTop100BestFirst()
	{
		var rows = new List<string>();
		for (int i = 1; i <= 100; i++)
			rows.Add("{\"name\":\"P" + i + "\",\"score\":" + i + "}");
		string save = HostRun.NewSave("{\"ranklist\": " + System.Text.Json.JsonSerializer.Serialize("[" + string.Join(",", rows) + "]") + "}");
		Restart(save);
		LocalDB.addScore("Top", 500);
		PlayerPrefs.Save();
		Restart(save);
		List<RankObj> list = LocalDB.rankList;
		Assert.Equal(100, list.Count);
		Assert.Equal("Top", list[0].name);
		Assert.Equal(500, list[0].score);
		Assert.Equal(100, list[1].score);
		Assert.Equal(2, list[99].score);
	}

	[Fact]
	public void LocalDB_FirstFlagsAreBitsThatPersist()
	{
		string save = HostRun.NewSave("{\"first\": 256}");
		Restart(save);
		Assert.False(LocalDB.GetFirst(LocalDB.FIRST_ENTER_GAME));
		Assert.True(LocalDB.GetFirst(LocalDB.FIRST_OPEN_ACHIEVEMENT));
		LocalDB.SetFirst(LocalDB.FIRST_OPEN_ACHIEVEMENT);
		Assert.Equal("257", HostRun.Saved(save, "first"));
		Restart(save);
		Assert.False(LocalDB.GetFirst(LocalDB.FIRST_OPEN_ACHIEVEMENT));
		Assert.True(LocalDB.GetFirst(LocalDB.FIRST_GET_ACHIEVEMENT));
	}

	[Fact]
	public void LocalDB_DailySlotOnlyOnTheSavedDay()
	{
		foreach (string day in new[] { null, "not a date", DateTime.Today.AddDays(-1).ToShortDateString() })
		{
			Restart(HostRun.NewSave(day == null ? null : "{\"CheckHasSlotToday\": \"" + day + "\"}"), false);
			Assert.False(LocalDB.CheckHasSlotToday());
		}
		LocalDB.SaveHasSlotToday();
		PlayerPrefs.Reload();
		Assert.True(LocalDB.CheckHasSlotToday());
	}

	// Each of UIMediator's show cases opens its own dialog; the hide cases close it (and bring the menu back).
	[Theory]
	[InlineData(Notifications.SHOW_HELP, Notifications.HIDE_HELP, "Panel/HelpDlg")]
	[InlineData(Notifications.SHOW_RANK, Notifications.HIDE_RANK, "Panel/RankDlg")]
	[InlineData(Notifications.SHOW_ACHIEVEMENT, Notifications.HIDE_ACHIEVEMENT, "Panel/AchievementDlg")]
	[InlineData(Notifications.SHOW_HAND, Notifications.HIDE_HAND, "Panel/Hand")]
	[InlineData(Notifications.SHOW_RATE, -1, "Panel/RateDlg")]
	[InlineData(Notifications.SHOW_SETTINGS, -1, "Panel/SettingDlg")]
	[InlineData(Notifications.SHOW_SHOP, -1, "Panel/ShopDlg")]
	[InlineData(Notifications.SHOW_FREE, -1, "Panel/FreeDlg")]
	[InlineData(Notifications.SHOW_NOT_ENOUGH_GOLD, -1, "Panel/NotEnoughGoldDlg")]
	[InlineData(Notifications.SHOW_SLOT, -1, "Panel/Slot")]
	[InlineData(Notifications.SHOW_SELECT_CAR, -1, "Anchor/SelectCar")]
	public void UIMediator_RoutesEachNotificationToItsDialog(int show, int hide, string dlg)
	{
		Boot("Main", "{\"first\": 1}");
		Cmd("wait 1");
		Assert.False(Active(dlg));
		Facade.Instance.SendNotification(show, 0);
		Cmd("wait 1");
		Assert.True(Active(dlg));
		if (hide < 0)
			return;
		Facade.Instance.SendNotification(hide);
		Cmd("wait 1");
		Assert.False(Active(dlg));
		Assert.True(Active("MainMenu/Play"));
	}

	[Fact]
	public void IceTimer_CountIntervalCompletePauseResumeDestroyAll()
	{
		PlayerLoop.Reset();
		int ticks = 0, done = 0, frames = 0;
		TimerObj t = IceTimer.Start(0.1f, 3, () => ticks++, () => done++);
		Action h = () => frames++;
		IceTimer.AddUpdateHandler(h);
		IceTimer.AddUpdateHandler(h);
		PlayerLoop.Run(0.05f);
		Assert.Equal(0, ticks);
		Assert.Equal(3, frames);
		PlayerLoop.Run(0.1f);
		Assert.Equal(1, ticks);
		t.Pause();
		PlayerLoop.Run(0.5f);
		Assert.Equal(1, ticks);
		t.Resume();
		PlayerLoop.Run(0.5f);
		Assert.Equal(3, ticks);
		Assert.Equal(1, done);
		IceTimer.Start(0.1f, 5, () => ticks++, () => done++);
		IceTimer.DestroyAll();
		PlayerLoop.Run(1);
		Assert.Equal(3, ticks);
		Assert.Equal(1, done);
		PlayerLoop.Reset();
	}

	class Probe : Mediator
	{
		readonly string name;
		readonly int[] interests;
		public readonly List<string> Got = new List<string>();
		public string RemoveOnGet;
		public Probe(string name, params int[] interests) { this.name = name; this.interests = interests; }
		public override string MediatorName { get { return name; } }
		public override IList<int> ListNotificationInterests() { return interests; }
		public override void HandleNotification(INotification n)
		{
			Got.Add(n.Name + ":" + n.Body);
			if (RemoveOnGet != null)
				Facade.Instance.RemoveMediator(RemoveOnGet);
			if (n.Action != null)
				n.Action();
		}
	}

	[Fact]
	public void Facade_DeliversByInterestUntilRemoved()
	{
		var a = new Probe("T1ProbeA", 901, 902);
		var b = new Probe("T1ProbeB", 902);
		Facade.Instance.RegisterMediator(a);
		Facade.Instance.RegisterMediator(b);
		int called = 0;
		Facade.Instance.SendNotification(901, "x");
		Facade.Instance.SendNotification(902, (Action)(() => called++));
		Facade.Instance.SendNotification(903, "z");
		// Removed while a notification is on its way: gets nothing more of it.
		a.RemoveOnGet = "T1ProbeB";
		Facade.Instance.SendNotification(902, "v");
		Facade.Instance.RegisterMediator(b);
		Facade.Instance.RemoveMediator("T1ProbeA");
		Facade.Instance.SendNotification(902, "y");
		// The same name again replaces the old mediator.
		var b2 = new Probe("T1ProbeB", 902);
		Facade.Instance.RegisterMediator(b2);
		Facade.Instance.SendNotification(902, "w");
		Facade.Instance.RemoveMediator("T1ProbeB");
		Assert.Equal(new[] { "901:x", "902:System.Action", "902:v" }, a.Got);
		Assert.Equal(new[] { "902:System.Action", "902:y" }, b.Got);
		Assert.Equal(new[] { "902:w" }, b2.Got);
		Assert.Equal(2, called);
	}

	// The achievement popup's Start shows nothing; only the popup notification marks one reached.
	[Fact]
	public void MainMenu_LeavesFirstBloodUnreachedUntilThePopup()
	{
		string save = Boot("Main");
		Cmd("wait 5");
		Assert.True(LocalDB.IsAchievementNotReached(Global.AT_FIRST_BLOOD));
		Assert.Equal(Ach(""), HostRun.Saved(save, "achievement."));
		Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_FIRST_BLOOD);
		Assert.Contains("AchievementPopup/Title: First Blood", Cmd("wait 1", "show AchievementPopup"));
		Assert.True(LocalDB.IsAchievementNotReceived(Global.AT_FIRST_BLOOD));
	}

	// The service's answers: unpaid changes nothing; paid (the test's own switch) adds the pack and
	// tells so; free gold of 0 is ignored.
	[Fact]
	public void Billing_PaidPackAddsGoldAndNotice()
	{
		string save = Boot("Main");
		Facade.Instance.SendNotification(Notifications.SHOW_SHOP);
		string o = Cmd("wait 1", "click Item1/BuyBtn OnItemBtnClick", "wait 1", "show ShopDlg/Content/Gold");
		Assert.Contains("Billing 0: not paid", o);
		Assert.Contains("ShopDlg/Content/Gold: 5000", o);
		Assert.False(Active("NotEnoughGoldDlg"));
		IvyFacade.Instance.PayForTests = true;
		try
		{
			o = Cmd("click Item2/BuyBtn OnItemBtnClick", "show ShopDlg/Content/Gold", "show NotEnoughGoldDlg/Content/Str");
		}
		finally
		{
			IvyFacade.Instance.PayForTests = false;
		}
		Assert.Contains("ShopDlg/Content/Gold: 605000", o);
		Assert.Contains("NotEnoughGoldDlg/Content/Str: You have got $600000.", o);
		Assert.Equal("605000", HostRun.Saved(save, "gold"));
		FacadeListener.OnGetFreeGoldSuccess(0);
		Assert.Equal(605000, LocalDB.gold);
	}
}
