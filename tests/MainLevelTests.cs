/*
 * Covers the main menu level: the menu's entry animation, Help paging, the rank list,
 * achievements, settings, rating, free coins, more games, the back key, the daily slot, PLAY and
 * the Test level. Some tests boot the level in-process with the statically imported MainRuleTests
 * helpers and read transforms directly. Others run the host in its own process on a save of their
 * own, match its printed output, and read the save file back with HostRun.Saved.
 */
using System;
using System.Text.RegularExpressions;
using IceMediator;
using UnityEngine;
using Xunit;
using static MainRuleTests;

public class MainLevelTests
{
	static Transform At(string path)
	{
		// Throws when nothing is found at the path, since .transform is read from the result.
		return GameObject.Find(path).transform;
	}

	[Fact]
	public void MainMenuSlidesInAndPointsAtAchievement()
	{
		Boot("Main", "{\"gold\": 1234}");
		Transform menu = At("/UIRoot/Camera/Anchor/MainMenu");
		Transform play = menu.Find("Play"), title = menu.Find("Title");
		// Moved down 90 by each Show: the one of OnRegister and those the closing Help, Rank and Achievements send.
		Assert.Equal(-360, play.localPosition.y, 1);
		// The title starts at scale 3 and, a second later, is back at 1 while Play has slid to y
		// 0.
		Assert.Equal(3, title.localScale.x, 1);
		Assert.False(Active("Panel/Hand"));
		string o = Cmd("wait 1", "show Hand");
		Assert.Equal(0, play.localPosition.y, 1);
		Assert.Equal(1, title.localScale.x, 2);
		Assert.Contains("Hand/Str: See all the achievements\\n you can be got.", o);
		// Once the menu settles, the hint hand points at the achievement entry, with its text
		// shown and its y at 30.
		Assert.Equal(30, At("/Popup/Camera/Anchor/Panel/Hand").localPosition.y, 1);
		Assert.Equal(1234, LocalDB.gold);
	}

	[Fact]
	public void HelpPagesFourWithOvershootAndBack()
	{
		Boot("Main");
		Cmd("click Help", "wait 0.5");
		Assert.False(Active("MainMenu/Play"));
		Transform content = At("/Popup/Camera/Anchor/Panel/HelpDlg/Content");
		float min = 0, max = 0;
		// Clicks one button, then runs 40 frames and tracks the lowest and highest x the content
		// reached, to catch overshoot; returns where it settled.
		Func<string, float> page = click => {
			Cmd(click);
			min = max = content.localPosition.x;
			for (int i = 0; i < 40; i++)
			{
				PlayerLoop.Frame();
				min = Math.Min(min, content.localPosition.x);
				max = Math.Max(max, content.localPosition.x);
			}
			return content.localPosition.x;
		};
		// Left on the first page stays at 0 but bounces to 320. Each right click moves 640, so
		// after three the last page at -1920 holds and a fourth overshoots only to -2240: Help has
		// four pages.
		Assert.Equal(0, page("click LeftBtn"), 1);
		Assert.Equal(320, max, 1);
		Assert.Equal(-640, page("click RightBtn"), 1);
		page("click RightBtn");
		Assert.Equal(-1920, page("click RightBtn"), 1);
		Assert.Equal(-1920, page("click RightBtn"), 1);
		Assert.Equal(-2240, min, 1);
		Cmd("click BackBtn", "wait 1");
		Assert.False(Active("HelpDlg"));
		Assert.True(Active("MainMenu/Play"));
	}

	[Fact]
	public void RankListsSavedScoresAndBackReturns()
	{
		// The rank list is a JSON string stored inside the save, so its quotes are escaped twice.
		string save = HostRun.NewSave("{\"ranklist\": \"[{\\\"name\\\":\\\"Bob\\\",\\\"score\\\":300},{\\\"name\\\":\\\"Ann\\\",\\\"score\\\":50}]\"}");
		string o = HostRun.Run("Main", save, "click Rank", "wait 1", "show RankDlg", "tree MainMenu/Play", "click RankDlg/BackBtn", "wait 1", "tree RankDlg", "tree MainMenu/Play");
		string p = "/Popup/Camera/Anchor/Panel/RankDlg/Panel/Item";
		// Rows print index, score, then name, in saved order, and the menu's Play is hidden while
		// the dialog is open.
		Assert.Contains(p + "1/Idx: 1\n" + p + "1/Score: 300\n" + p + "1/Name: Bob\n" + p + "2/Idx: 2\n" + p + "2/Score: 50\n" + p + "2/Name: Ann\nno active object MainMenu/Play", o);
		Assert.Contains("no active object RankDlg\n/UIRoot/Camera/Anchor/MainMenu/Play", o);
	}

	[Fact]
	public void AchievementsListAndClaimOnce()
	{
		// The save holds one kill, 100 gold and an achievement state built with Ach.
		string save = HostRun.NewSave("{\"achievement.\": \"" + Ach("1|") + "\", \"killedNum\": 1, \"gold\": 100}");
		// Row 1 sits at the screen's middle (480, 320), the rows 60 apart.
		string o = HostRun.Run("Main", save, "click Achievement", "wait 1", "show AchievementDlg", "mouse down 480 320", "mouse up 480 320",
			"mouse down 480 320", "mouse up 480 320", "show Item1/Num", "show AchievementDlg/Gold", "click AchievementDlg/BackBtn", "wait 1", "tree MainMenu/Play");
		// Twenty rows are listed: First Blood at 1/1 is claimable, while the second row stands at
		// 1/100.
		Assert.Equal(20, Regex.Matches(o, "/Title: ").Count);
		Assert.Contains("Item1/Title: First Blood", o);
		Assert.Contains("Item1/Gold: $1,000", o);
		Assert.Contains("Item1/Num: 1/1", o);
		Assert.Contains("Item2/Num: 1/100", o);
		Assert.Contains("AchievementDlg/Gold: $100\n", o);
		// The first claim pays 1000 and turns the row to COMPLETE; the second click pays nothing,
		// as the saved gold of 1100 shows.
		Assert.Contains("Item1/Num: COMPLETE\n/Popup/Camera/Anchor/Panel/AchievementDlg/Gold: $1100\n", o);
		Assert.EndsWith("/UIRoot/Camera/Anchor/MainMenu/Play\n", o);
		Assert.Equal("1100", HostRun.Saved(save, "gold"));
		Assert.Equal(Ach("2|"), HostRun.Saved(save, "achievement."));
	}

	[Fact]
	public void SettingsSetsAndSavesVolumesAndControl()
	{
		string save = HostRun.NewSave("{\"volumemusic\": 0.0, \"volumesound\": 0.0}");
		string o = HostRun.Run("Main", save, "click Settings", "wait 1", "slide Music/bar 0.6 OnMusicChange", "click Music", "click Sound", "click Touch",
			"tree Content/Touch", "mouse down 480 320", "wait 1", "tree SettingDlg/Glow", "mouse down 10 10", "wait 1", "tree SettingDlg");
		// Touch control is switched on. A press in the middle keeps the dialog open, and a press
		// at (10, 10) closes it.
		Assert.Contains("Content/Touch\n/Popup/Camera/Anchor/Panel/SettingDlg/Content/Touch/On\n/Popup/Camera/Anchor/Panel/SettingDlg/Glow\n", o);
		Assert.EndsWith("no active object SettingDlg\n", o);
		// Music stays at 0.0 after the slide and its click, sound becomes 0.5 after its click, and
		// touch control is saved as gravity 0.
		Assert.Equal("0.0", HostRun.Saved(save, "volumemusic"));
		Assert.Equal("0.5", HostRun.Saved(save, "volumesound"));
		Assert.Equal("0", HostRun.Saved(save, "gravity"));
	}

	[Fact]
	public void RateOpensVoteAddressAndCloses()
	{
		string o = HostRun.Run("Main", HostRun.NewSave(), "click Rate", "wait 1", "tree RateDlg/Glow", "click ConfirmBtn OnBtnClick", "wait 1", "tree RateDlg");
		// Confirm opens the vote address, and the dialog then closes.
		Assert.Contains("/RateDlg/Glow\nApplication.OpenURL https://example.com/vote\nno active object RateDlg", o);
	}

	[Fact]
	public void FreeCoinsPayOnceEachAndCallback()
	{
		string save = Boot("Main");
		// Facebook is clicked twice, to check that it pays only once.
		string o = Cmd("click Free", "wait 1", "click FacebookBtn OnBtnClick", "click FacebookBtn OnBtnClick", "click TwitterBtn OnBtnClick",
			"click FreeBtn OnBtnClick", "tree FacebookBtn", "tree TwitterBtn");
		Assert.Contains("Ad: free coin offer", o);
		Assert.Contains("FacebookBtn/Checked", o);
		Assert.Contains("TwitterBtn/Checked", o);
		Assert.Equal(7000, LocalDB.gold);
		// The callback adds 300 coins, opens a message with the amount, and the save reaches 7300.
		FacadeListener.OnGetFreeGoldSuccess(300);
		Assert.Contains("NotEnoughGoldDlg/Content/Str: You have got $300 coins.", Cmd("wait 0.5", "show NotEnoughGoldDlg/Content/Str"));
		Assert.Equal("7300", HostRun.Saved(save, "gold"));
	}

	[Fact]
	public void MoreAsksTheServiceForGames()
	{
		Assert.Contains("Ad: more games", HostRun.Run("Main", HostRun.NewSave(), "click More"));
	}

	[Fact]
	public void BackClosesPopupThenQuits()
	{
		string o = HostRun.Run("Main", HostRun.NewSave(), "click Help", "wait 0.5", "key Escape", "wait 1", "tree HelpDlg", "tree MainMenu/Play", "key Escape", "tree MainMenu/Play");
		// The first Escape closes Help and brings back the menu; the second, with no popup open,
		// shows the exit ad and quits.
		Assert.EndsWith("no active object HelpDlg\n/UIRoot/Camera/Anchor/MainMenu/Play\nShow Taltetix Exit Ad\nAd: exit\nApplication.Quit\n", o);
	}

	[Fact]
	public void DailySlotOncePerDayAfterFirstGame()
	{
		// A fresh save shows no slot. A save with first set to 256 shows it, and spinning saves
		// today's date, so a later run the same day shows none.
		Assert.Contains("no active object Slot", HostRun.Run("Main", HostRun.NewSave(), "wait 1", "tree Slot"));
		string save = HostRun.NewSave("{\"first\": 256}");
		Assert.Contains("/Slot/Slot/Reel1", HostRun.Run("Main", save, "wait 1", "tree Slot", "click Slot/Handle OnBtnClick", "wait 5"));
		Assert.Equal(DateTime.Today.ToShortDateString(), HostRun.Saved(save, "CheckHasSlotToday"));
		Assert.Contains("no active object Slot", HostRun.Run("Main", save, "wait 1", "tree Slot"));
	}

	[Fact]
	public void PlayLoadsSelectCar()
	{
		string o = HostRun.Run("Main", HostRun.NewSave(), "click Play", "tree SelectCar");
		Assert.Contains("Loaded level SelectCar", o);
		Assert.Contains("/UI/Camera/Anchor/SelectCar\n", o);
	}

	[Fact]
	public void TestLevelEncryptsAndDecrypts()
	{
		// The Test level prints the plain line with its encrypted form as base64 on the line
		// before. The ciphertext's length is a multiple of 16, and it must not contain the plain
		// word.
		string[] lines = HostRun.Run("Test", HostRun.NewSave(), "quit").Split('\n');
		int i = Array.IndexOf(lines, "hahaha, I'm Supper Man");
		Assert.True(i > 1);
		Assert.Equal(0, Convert.FromBase64String(lines[i - 1]).Length % 16);
		Assert.DoesNotContain("Supper", lines[i - 1]);
	}
}
