/*
 * OnRegister looks up each dialog under the Popup panel by name and switches them off before play.
 * HandleNotification then turns each notification listed in ListNotificationInterests into a
 * dialog call, a pause change, a state change on Game or a level switch. Revive notifications also
 * count revives and raise achievement popups through Reach. Leave shuts the race down in a fixed
 * order before the loading dialog takes over.
 */
using System.Collections.Generic;
using IceEngine.Interfaces;
using IceEngine.Patterns;
using UnityEngine;

/// <summary>
/// Routes the race's notifications to the Game level's dialogs below the Popup root, to GameUI and
/// to Game. GameUI.Awake registers it; leaving the level removes it.
/// </summary>
public class GameMediator : Mediator {

	private Loading loading;
	private DailyGoalDlg dailyGoal;
	private ReviveDlg revive;
	private OverDlg over;
	private PauseDlg pause;
	private RewardDlg reward;
	private BuyItemDlg buyItem;
	private Tips tips;
	private HandPointer hand;
	private AchievementPopup achievementPopup;
	private NotEnoughGoldDlg notEnoughGoldDlg;

	public override void OnRegister () {
		// The leading "/" makes this a path from a scene root, the one Ui("Popup", false) plus
		// "Panel" builds.
		Transform popupTr = GameObject.Find("/Popup/Camera/Anchor/Panel").transform;

		// Each name must be a direct child of the panel.
		loading = popupTr.Find("Loading").GetComponent<Loading>();
		dailyGoal = popupTr.Find("DailyGoalDlg").GetComponent<DailyGoalDlg>();
		revive = popupTr.Find("ReviveDlg").GetComponent<ReviveDlg>();
		over = popupTr.Find("OverDlg").GetComponent<OverDlg>();
		pause = popupTr.Find("PauseDlg").GetComponent<PauseDlg>();
		reward = popupTr.Find("RewardDlg").GetComponent<RewardDlg>();
		buyItem = popupTr.Find("BuyItemDlg").GetComponent<BuyItemDlg>();
		tips = popupTr.Find("Tips").GetComponent<Tips>();
		hand = popupTr.Find("Hand").GetComponent<HandPointer>();
		achievementPopup = popupTr.Find("AchievementPopup").GetComponent<AchievementPopup>();
		notEnoughGoldDlg = popupTr.Find("NotEnoughGoldDlg").GetComponent<NotEnoughGoldDlg>();

		// DailyGoalDlg.RemoveSelf starts the round (or asks for the result), so it is only switched
		// off here.
		dailyGoal.gameObject.SetActiveRecursively(false);
		loading.RemoveSelf();
		revive.RemoveSelf();
		over.RemoveSelf();
		pause.RemoveSelf();
		reward.RemoveSelf();
		buyItem.RemoveSelf();
		tips.RemoveSelf();
		hand.RemoveSelf();
		achievementPopup.RemoveSelf();
		notEnoughGoldDlg.RemoveSelf();
	}

	/// <summary>
	/// A new list on each call; HandleNotification has a case for every entry.
	/// </summary>
	public override IList<int> ListNotificationInterests () {
		List<int> list = new List<int>();

		list.Add(Notifications.PAUSE_GAME);
		list.Add(Notifications.RESUME_GAME);
		list.Add(Notifications.SHOW_REVIVE);
		list.Add(Notifications.REVIVE);
		list.Add(Notifications.GAME_OVER);
		list.Add(Notifications.GAME_RESULT);
		list.Add(Notifications.RESTART_GAME);
		list.Add(Notifications.SHOW_MAIN);
		list.Add(Notifications.SHOW_REWARD);
		list.Add(Notifications.SHOW_BUY_ITEM_DLG);
		list.Add(Notifications.SHOW_DAILY_GOALS);

		list.Add(Notifications.SHOW_LEFT_TIP);
		list.Add(Notifications.SHOW_RIGHT_TIP);
		list.Add(Notifications.SHOW_THREE_TIP);
		list.Add(Notifications.HIDE_TIP);
		list.Add(Notifications.SHOW_HAND);
		list.Add(Notifications.HIDE_HAND);

		list.Add(Notifications.SHOW_ACHIEVEMENT_POPUP);
		list.Add(Notifications.SHOW_NOT_ENOUGH_GOLD);
		list.Add(Notifications.UPDATE_GOLD);

		return list;
	}

	public override void HandleNotification (INotification notification) {
		// Only SHOW_BUY_ITEM_DLG, SHOW_HAND and SHOW_ACHIEVEMENT_POPUP read the body, each as an
		// int.
		object data = notification.Body;
		GameUI ui = GameUI.Instance;
		switch(notification.Name) {
			case Notifications.PAUSE_GAME:
				ui.SetPause(true);
				// Stopping ShowItems here pairs with ShowItems.Begin on resume.
				ShowItems.Stop();
				pause.Show();
				break;
			case Notifications.RESUME_GAME:
				// Also sent by dialogs closing or regaining focus; play goes on only in a running
				// round, not under the daily goals dialog.
				if(Game.Instance.state != GameState.GS_Play) {
					return;
				}
				ui.SetPause(false);
				ShowItems.Begin();
				// Resuming without the pause dialog open, as after a focus change, leaves it
				// untouched.
				if(pause.gameObject.active) {
					pause.Hide();
				}
				break;
			case Notifications.SHOW_REVIVE:
				revive.Show();
				break;
			case Notifications.REVIVE:
				// One incremented total feeds all three lifetime thresholds, while AT_SPIRIT
				// counts this round's revives only.
				int total = ++LocalDB.totalRevive;
				Reach(Global.AT_FIRST_REVIVE, total);
				Reach(Global.AT_SPIRIT, ++LocalDB.reviveInARound);
				Reach(Global.AT_100_REVIVE, total);
				Reach(Global.AT_1000_REVIVE, total);
				PlayerCar.instance.Revival();
				ui.SetPause(false);
				break;
			case Notifications.GAME_OVER:
				// Setting DIE stops ShowItems through Game's state setter; the save comes before
				// the dialog, and true marks the end-of-round showing, unlike SHOW_DAILY_GOALS at
				// the start.
				Game.Instance.state = GameState.DIE;
				LocalDB.save();
				dailyGoal.Show(true);
				break;
			case Notifications.GAME_RESULT:
				over.Show();
				break;
			case Notifications.RESTART_GAME:
				// Restarting loads the Game level again, so Game.Start resets the round.
				Leave("Game");
				break;
			case Notifications.SHOW_MAIN:
				Leave("Main");
				break;
			case Notifications.SHOW_REWARD:
				reward.Show();
				break;
			case Notifications.SHOW_BUY_ITEM_DLG:
				buyItem.Show((int)data);
				break;
			case Notifications.SHOW_DAILY_GOALS:
				dailyGoal.Show(false);
				break;
			case Notifications.SHOW_LEFT_TIP:
				tips.ShowLeft();
				break;
			case Notifications.SHOW_RIGHT_TIP:
				tips.ShowRight();
				break;
			case Notifications.SHOW_THREE_TIP:
				tips.ShowTwo();
				break;
			case Notifications.HIDE_TIP:
				tips.Hide();
				break;
			case Notifications.SHOW_HAND:
				hand.Show((int)data, true);
				break;
			case Notifications.HIDE_HAND:
				hand.Hide();
				break;
			case Notifications.SHOW_ACHIEVEMENT_POPUP:
				achievementPopup.Show((int)data);
				break;
			case Notifications.SHOW_NOT_ENOUGH_GOLD:
				notEnoughGoldDlg.Show();
				break;
			case Notifications.UPDATE_GOLD:
				// The HUD takes the gold straight from LocalDB.
				ui.Gold = LocalDB.gold;
				break;
		}
	}

	private void Reach(int idx, int num) {
		// A count at or above the threshold in Global.ACHIEVEMENT_NUM qualifies, but only while
		// IsAchievementNotReached holds for that index.
		if(num >= Global.ACHIEVEMENT_NUM[idx] && LocalDB.IsAchievementNotReached(idx)) {
			SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, idx);
		}
	}

	/// <summary>
	/// Clears the race's statics and loads the level. The pause freezes cars, guns and items until
	/// the load has destroyed them.
	/// </summary>
	private void Leave(string level) {
		Global.GAME_PAUSE = true;
		NpcCar.Destroy();
		PlayerCar.Destroy();
		Scene.Destroy();
		// Removed before the load, so notifications the next level sends no longer reach this
		// mediator.
		Facade.Instance.RemoveMediator(MediatorName);
		// The loading dialog does the level switch from here on.
		loading.Load(level);
	}
}
