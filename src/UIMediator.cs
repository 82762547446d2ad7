using System;
using IceEngine.Core;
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

        SendNotification(Consts.SHOW_MAINMENU);
    }

    public override IList<int> ListNotificationInterests () {
        List<int> list = new List<int>();

        list.Add(Consts.SHOW_MAINMENU);
        list.Add(Consts.SHOW_HELP);
        list.Add(Consts.HIDE_HELP);
        list.Add(Consts.SHOW_RANK);
        list.Add(Consts.HIDE_RANK);
        list.Add(Consts.SHOW_ACHIEVEMENT);
        list.Add(Consts.HIDE_ACHIEVEMENT);
        list.Add(Consts.SHOW_QUITGAME);
        list.Add(Consts.SHOW_RATE);
        list.Add(Consts.SHOW_SETTING);
        list.Add(Consts.SHOW_MAP);
        list.Add(Consts.SHOW_ACHIEVEMENT_POPUP);

        list.Add(Consts.SHOW_UI_HAND);
        list.Add(Consts.SHOW_UI_HAND_TIP);
        list.Add(Consts.HIDE_UI_HAND);

        list.Add(Consts.SHOW_SHOP);
        list.Add(Consts.N_NOT_ENOUGH_GOLD);
        list.Add(Consts.SHOW_SLOT_DLG);

        list.Add(Consts.N_UPDATE_GOLD);
        list.Add(Consts.SHOW_NOT_ENOUGH_GOLD_DLG_WITH_TEXT);

        list.Add(Consts.N_BILLING_MESSAGE_RECEIVED);
        list.Add(Consts.N_BILLING_MESSAGE_RECEIVED_FAIL);

        list.Add(Consts.SHOW_NOT_ENOUGH_GOLD_DLG);

        list.Add(Consts.SHOW_FREE_DLG);

        return list;
    }

    public override void HandleNotification (INotification notification) {
        object data = notification.Body;
        int name = notification.Name;
        Action body = notification.Action;
        switch(name) {
            case Consts.SHOW_MAINMENU:
                this.main.Show();
                if (LocalDB.CheckHasSlotToday() == false && !LocalDB.GetFirst(Consts.YD_GUIDE_BUY_SLOT)) {           //每天赠送slot
                    this.slot.OnSlotBtnClickHandle = LocalDB.SaveHasSlotToday;  //打开slot回调
                    this.slot.Show();//开始打开slot
                    LocalDB.SetFirst(Consts.YD_GUIDE_BUY_SLOT);
                }
                              
                break;

            case Consts.N_UPDATE_GOLD:
                if (shop.gameObject.active) {
                    shop.UpdateGold();
                }

                if (achievement.gameObject.active) {
                    achievement.UpdateGold();
                }
                break;

            case Consts.SHOW_SLOT_DLG:
                slot.Show(body);
                break;

            case Consts.SHOW_HELP:
                this.help.Show();
                this.main.Hide();
                break;

            case Consts.HIDE_HELP:
                this.help.Hide();
                break;

            case Consts.SHOW_RANK:
                this.main.Hide();
                this.rank.Show();
                break;
            case Consts.HIDE_RANK:
                this.rank.Hide();
                break;
            case Consts.SHOW_QUITGAME:
                if (slot.gameObject.active) {
                    return;
                }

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
            case Consts.SHOW_RATE:
                this.rateDlg.Show();
                break;
            case Consts.SHOW_ACHIEVEMENT:
                this.main.Hide();
                this.achievement.Show();
                break;
            case Consts.HIDE_ACHIEVEMENT:
                this.achievement.Hide();
                this.main.Show();
                break;
            case Consts.SHOW_SETTING:
                this.settings.Show();
                break;
            case Consts.SHOW_MAP:
                Facade.Instance.RemoveMediator(MediatorName);
                this.loading.Load("SelectCar");
                break;
            case Consts.SHOW_ACHIEVEMENT_POPUP:
                this.achievementPopup.Show((int)data);
                break;
            case Consts.SHOW_UI_HAND:
                this.hand.Show((int)data, true);    // button
                break;
            case Consts.SHOW_UI_HAND_TIP:
                this.hand.Show((int)data, false);   // tip
                break;
            case Consts.HIDE_UI_HAND:
                this.hand.Hide();
                break;
            case Consts.SHOW_SHOP:
                this.shop.Show();
                break;
            case Consts.N_BILLING_MESSAGE_RECEIVED:
                shop.ReceivePayment((int)data);
                break;
            case Consts.N_BILLING_MESSAGE_RECEIVED_FAIL:
                shop.ReceivePaymentFail();
                break;
            case Consts.N_NOT_ENOUGH_GOLD:
                notEnoughGoldDlg.Show();
                break;
            case Consts.SHOW_NOT_ENOUGH_GOLD_DLG_WITH_TEXT:
                notEnoughGoldDlg.Show((string)data, Color.yellow, false);
                break;
            case Consts.SHOW_NOT_ENOUGH_GOLD_DLG:
                notEnoughGoldDlg.Show("You have got $" + data + " coins.", Color.yellow, false);
                break;

            case Consts.SHOW_FREE_DLG:
                free.Show();
                break;
        }
    }
}
