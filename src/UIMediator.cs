/*
 * Mediator for the menu scene. OnRegister finds the main menu and each popup under the Popup
 * panel. It calls RemoveSelf on all of them except the achievement popup, then sends SHOW_MAIN.
 * ListNotificationInterests declares the ids HandleNotification reacts to. HandleNotification maps
 * each id to show, hide or update calls, passing the notification's Body or Action on where a
 * dialog takes them.
 */
using System;
using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Utils;
using UnityEngine;
using System.Collections.Generic;

public class UIMediator : Mediator {

    #region Fields

    private SlotDlg slot;
    private Loading loading;
    private RankDlg rank;
    private HelpDlg help;
    private MainMenu main;
    private QuitDlg quitDlg;
    private RateDlg rateDlg;
    private SettingsDlg settings;
    private AchievementDlg achievement;
    private AchievementPopup achievementPopup;
    private NotEnoughGoldDlg notEnoughGoldDlg;
    private HandPointer hand;
	private ShopDlg shop;
    private FreeDlg free;

    private UIPanel popup;

    #endregion
    public override void OnRegister () {
        this.main = GameObject.Find("/UIRoot/Camera/Anchor/MainMenu")
            .GetComponent<MainMenu>();

        this.popup = GameObject.Find("Popup")
            .GetComponent<UIPanel>();
        
        Transform popupTr = GameObject.Find("/Popup/Camera/Anchor/Panel").transform;

        this.help = popupTr.Find("HelpDlg").GetComponent<HelpDlg>();
        this.slot = popupTr.Find("Slot").GetComponent<SlotDlg>();
        this.rank = popupTr.Find("RankDlg").GetComponent<RankDlg>();
        rank.RemoveSelf();
        this.achievement = popupTr.Find("AchievementDlg").GetComponent<AchievementDlg>();
        this.settings = popupTr.Find("SettingDlg").GetComponent<SettingsDlg>();
        this.loading = popupTr.Find("Loading").GetComponent<Loading>();
        this.quitDlg = popupTr.Find("QuitDlg").GetComponent<QuitDlg>();
        this.rateDlg = popupTr.Find("RateDlg").GetComponent<RateDlg>();
        this.achievementPopup = popupTr.Find("AchievementPopup").GetComponent<AchievementPopup>();
        this.notEnoughGoldDlg = popupTr.Find("NotEnoughGoldDlg").GetComponent<NotEnoughGoldDlg>();
        this.hand = popupTr.Find("Hand").GetComponent<HandPointer>();
        this.shop = popupTr.Find("ShopDlg").GetComponent<ShopDlg>();
        this.free = popupTr.Find("FreeDlg").GetComponent<FreeDlg>();

        help.RemoveSelf();
        quitDlg.RemoveSelf();
        rateDlg.RemoveSelf();
        achievement.RemoveSelf();
        notEnoughGoldDlg.RemoveSelf();
        settings.RemoveSelf();
        loading.RemoveSelf();
        hand.RemoveSelf();
        shop.RemoveSelf();
        slot.RemoveSelf();
        free.RemoveSelf();

        // Sent through the mediator itself, so the SHOW_MAIN case below opens the main menu after
        // registration.
        SendNotification(Notifications.SHOW_MAIN);
    }

    public override IList<int> ListNotificationInterests () {
        List<int> list = new List<int>();

        list.Add(Notifications.SHOW_MAIN);
        list.Add(Notifications.SHOW_HELP);
        list.Add(Notifications.HIDE_HELP);
        list.Add(Notifications.SHOW_RANK);
        list.Add(Notifications.HIDE_RANK);
        list.Add(Notifications.SHOW_ACHIEVEMENT);
        list.Add(Notifications.HIDE_ACHIEVEMENT);
        list.Add(Notifications.BACK_COMMAND);
        list.Add(Notifications.SHOW_RATE);
        list.Add(Notifications.SHOW_SETTINGS);
        list.Add(Notifications.SHOW_SELECT_CAR);
        list.Add(Notifications.SHOW_ACHIEVEMENT_POPUP);

        list.Add(Notifications.SHOW_HAND);
        list.Add(Notifications.SHOW_HAND_GLOBAL_POS);
        list.Add(Notifications.HIDE_HAND);

        list.Add(Notifications.SHOW_SHOP);
        list.Add(Notifications.SHOW_NOT_ENOUGH_GOLD);
        list.Add(Notifications.SHOW_SLOT);

        list.Add(Notifications.UPDATE_GOLD);
        list.Add(Notifications.BUY_GOLD_SUCCESS);

        list.Add(Notifications.RECEIVE_PAYMENT_SUCCESS);
        list.Add(Notifications.RECEIVE_PAYMENT_FAIL);

        list.Add(Notifications.GET_FREE_GOLD);

        list.Add(Notifications.SHOW_FREE);

        return list;
    }

    public override void HandleNotification (INotification notification) {
        object data = notification.Body;
        int name = notification.Name;
        // Action carries an optional close callback, and only the SHOW_SLOT case uses it.
        Action onClose = notification.Action;
        switch(name) {
            case Notifications.SHOW_MAIN:
                this.main.Show();
                // The daily slot opens when LocalDB reports no spin today and
                // GetFirst(FIRST_ENTER_GAME) is false. It uses the parameterless Show, so no gold
                // is taken, and SaveHasSlotToday runs when the lever is pulled.
                if (LocalDB.CheckHasSlotToday() == false && !LocalDB.GetFirst(LocalDB.FIRST_ENTER_GAME)) {           //每天赠送slot
                    this.slot.OnSlotBtnClickHandle = LocalDB.SaveHasSlotToday;  //打开slot回调
                    this.slot.Show();//开始打开slot
                    LocalDB.SetFirst(LocalDB.FIRST_ENTER_GAME);
                }
                              
                break;

            case Notifications.UPDATE_GOLD:
                // Only dialogs that are currently active get their gold label refreshed.
                if (shop.gameObject.active) {
                    shop.UpdateGold();
                }

                if (achievement.gameObject.active) {
                    achievement.UpdateGold();
                }
                break;

            case Notifications.SHOW_SLOT:
                slot.Show(onClose);
                break;

            case Notifications.SHOW_HELP:
                this.help.Show();
                this.main.Hide();
                break;

            case Notifications.HIDE_HELP:
                this.help.Hide();
                break;

            case Notifications.SHOW_RANK:
                this.main.Hide();
                this.rank.Show();
                break;
            case Notifications.HIDE_RANK:
                this.rank.Hide();
                break;
            case Notifications.BACK_COMMAND:
                // Back is ignored while the slot is open, so a spin in progress is not dismissed.
                if (slot.gameObject.active) {
                    return;
                }

                // If any widgets are registered, each one sends Hide upwards to the dialogs that
                // contain it, iterating over a copied array. With no widgets registered, the quit
                // dialog opens.
                if (UIWidget.list.size > 0) {
                    foreach (UIWidget item in UIWidget.list.ToArray()) {
                        if (item != null) {
                            item.SendMessageUpwards("Hide", SendMessageOptions.DontRequireReceiver);
                        }
                        
                    }
                } else {
                    quitDlg.Show();
                }

                break;
            case Notifications.SHOW_RATE:
                this.rateDlg.Show();
                break;
            case Notifications.SHOW_ACHIEVEMENT:
                this.main.Hide();
                this.achievement.Show();
                break;
            case Notifications.HIDE_ACHIEVEMENT:
                this.achievement.Hide();
                this.main.Show();
                break;
            case Notifications.SHOW_SETTINGS:
                this.settings.Show();
                break;
            case Notifications.SHOW_SELECT_CAR:
                // The mediator unregisters before the SelectCar scene loads, so it gets no further
                // notifications.
                Facade.Instance.RemoveMediator(MediatorName);
                this.loading.Load("SelectCar");
                break;
            case Notifications.SHOW_ACHIEVEMENT_POPUP:
                // These cases cast Body to int, so senders must pass an int.
                this.achievementPopup.Show((int)data);
                break;
            case Notifications.SHOW_HAND:
                this.hand.Show((int)data, true);    // button
                break;
            case Notifications.SHOW_HAND_GLOBAL_POS:
                this.hand.Show((int)data, false);   // tip
                break;
            case Notifications.HIDE_HAND:
                this.hand.Hide();
                break;
            case Notifications.SHOW_SHOP:
                this.shop.Show();
                break;
            case Notifications.RECEIVE_PAYMENT_SUCCESS:
                // Body is the gold pack index, and ReceivePayment ignores out-of-range values.
                shop.ReceivePayment((int)data);
                break;
            case Notifications.RECEIVE_PAYMENT_FAIL:
                shop.ReceivePaymentFail();
                break;
            case Notifications.SHOW_NOT_ENOUGH_GOLD:
                notEnoughGoldDlg.Show();
                break;
            case Notifications.BUY_GOLD_SUCCESS:
                // BUY_GOLD_SUCCESS and GET_FREE_GOLD reuse the not-enough-gold dialog as a yellow
                // message box with their own text.
                notEnoughGoldDlg.Show((string)data, Color.yellow, false);
                break;
            case Notifications.GET_FREE_GOLD:
                // Body is concatenated as it is, so it prints through its ToString.
                notEnoughGoldDlg.Show("You have got $" + data + " coins.", Color.yellow, false);
                break;

            case Notifications.SHOW_FREE:
                free.Show();
                break;
        }
    }
}
