/*
 * Car upgrade panel. Each stat button asks panel to preview one more level for the selected car
 * and adds that stat's price to a running total. The upgrade button charges the total, writes the
 * previewed levels capped at the maximum, then saves and resets. Restore reloads the stored levels
 * and zeroes the total, so it both cancels previews and resyncs after a purchase. Show caches
 * parts on first use and slides the controls in. Hide(Action) slides them out before calling back.
 */
using UnityEngine;
using System;
using IceEngine.Interfaces;
using IceEngine.Patterns;

public class UpgradeCarDlg : BaseUI {
    private Transform showHideBtn;
    private Transform bottom;
    private UpgradeBanner banner;

    /// <summary>
    /// Pending levels: the stored ones after Restore, or the previews set by the stat buttons. They
    /// are written back on upgrade.
    /// </summary>
    int lifeLv;
    int handlingLv;
    int nitroLv;
    int firepowerLv;

    UILabel priceLabel;
    int price;

    SelectCarDlg selectCar;

    public SelectCarInfo panel;

    public void Restore() {
        int index = LocalDB.selectCar;
        panel.UpdateInfo(index);

        price = 0;
        priceLabel.text = price.ToString();

        lifeLv = LocalDB.getCarLifeLv(index);
        handlingLv = LocalDB.getCarHandlingLv(index);
        nitroLv = LocalDB.getCarNitroLv(index);
        firepowerLv = LocalDB.getCarFirepowerLv(index);
    }

    public void OnClick() {
        IFacade facade = Facade.Instance;
        SoundManager.PlaySound((int)Global.GAME_SOUND.click);
        GameObject go = UICamera.lastHit.collider.gameObject;
        switch(go.name) {
            case "ShowHideBtn":
                Transform sign = showHideBtn.Find("Sign");
                Vector3 vec = sign.localScale;
                // The sign's x scale is first made positive, then flipped when the banner is being
                // hidden. Its mirroring therefore tracks the banner state.
                vec.x = vec.x < 0 ? -vec.x : vec.x;
                if (banner.isShow) {
                    banner.Hide();
                    vec.x = - vec.x;
                } else {
                    banner.Show();
                }
                sign.localScale = vec;
                break;
            case "RestoreBtn":
                Restore();
                break;
            case "UpgradeBtn":

                // Nothing is charged or written when no level was added.
                if (price <= 0) {
                    return;
                }

                if (LocalDB.gold < price) {
                    facade.SendNotification(Notifications.SHOW_NOT_ENOUGH_GOLD);
                } else {
                    int idx = LocalDB.selectCar;
                    LocalDB.gold -= price;
                    PopupText.Instance.Show("$-" + price, Color.red);

                    //YD//升级设置
                    LocalDB.setCarLifeLv(idx, Mathf.Min(lifeLv, Global.MAX_CAR_UPGRADE_LV));
                    // Each level is capped at MAX_CAR_UPGRADE_LV, so a preview past the limit
                    // writes the limit.
                    LocalDB.setCarHandlingLv(idx, Mathf.Min(handlingLv, Global.MAX_CAR_UPGRADE_LV));
                    LocalDB.setCarNitroLv(idx, Mathf.Min(nitroLv, Global.MAX_CAR_UPGRADE_LV));
                    LocalDB.setCarFirepowerLv(idx, Mathf.Min(firepowerLv, Global.MAX_CAR_UPGRADE_LV));

                    //YD//保存
                    LocalDB.save();

                    // Reloads the just-saved levels and resets the total to 0.
                    Restore();

                    if (selectCar != null) {
                        selectCar.updateGold();
                    }
                    
                    // After the first confirmed upgrade in the tutorial, the pointer is hidden and
                    // both upgrade tutorial flags are set.
                    if (LocalDB.GetFirst(LocalDB.FIRST_USE_UPGRADE_CONFIRM)) {
                        Facade.Instance.SendNotification(Notifications.HIDE_HAND);
                        LocalDB.SetFirst(LocalDB.FIRST_USE_UPGRADE_LIFE);
                        LocalDB.SetFirst(LocalDB.FIRST_USE_UPGRADE_CONFIRM);
                    }
                }
                break;
            case "FirepowerBtn":
                firepowerLv = panel.AddFirepowerPreset(LocalDB.selectCar);
                // The price grows only while the preview stays within the maximum. With a maximum
                // of 5, a click that returns level 6 adds nothing.
                if (firepowerLv <= Global.MAX_CAR_UPGRADE_LV) {
                    price += banner.firepowerPrice;
                    priceLabel.text = price.ToString();
                }
                break;
            case "HandlingBtn":
                handlingLv = panel.AddHandlingPreset(LocalDB.selectCar);
                if (handlingLv <= Global.MAX_CAR_UPGRADE_LV) {
                    price += banner.handlingPrice;
                    priceLabel.text = price.ToString();
                }
                break;
            case "LifeBtn":
                lifeLv = panel.AddLifePreset(LocalDB.selectCar);
                if (lifeLv <= Global.MAX_CAR_UPGRADE_LV) {
                    price += banner.lifePrice;
                    priceLabel.text = price.ToString();
                }

                // During the life-upgrade tutorial, the pointer goes to the confirm position
                // recorded in Show.
                if (LocalDB.GetFirst(LocalDB.FIRST_USE_UPGRADE_LIFE)) {
                    Facade.Instance.SendNotification(Notifications.SHOW_HAND_GLOBAL_POS, LocalDB.FIRST_USE_UPGRADE_CONFIRM);
                }
                break;
            case "NitroBtn":
                nitroLv = panel.AddNitroPreset(LocalDB.selectCar);
                if (nitroLv <= Global.MAX_CAR_UPGRADE_LV) {
                    price += banner.nitroPrice;
                    priceLabel.text = price.ToString();
                }
                break;
        }
    }

    public override void Show() {
        if (showHideBtn == null) {
            showHideBtn = transform.Find("ShowHideBtn");
            bottom = transform.Find("Bottom");

            priceLabel = bottom.Find("UpgradeBtn").Find("gold").GetComponent<UILabel>();
            priceLabel.text = "0";

            banner = new UpgradeBanner(transform.Find("Banner"));

            selectCar = transform.parent.Find("SelectCar").GetComponent<SelectCarDlg>();
        }
        Restore();

        // The controls are parked off-screen, the button 55 units right and the bottom bar 100
        // units down. Both are then tweened to zero.
        showHideBtn.localPosition = new Vector3(55, 0, 0);
        bottom.localPosition = new Vector3(0, -100, 0);
        
        Transform sign = showHideBtn.Find("Sign");
        Vector3 vec = sign.localScale;
        vec.x = vec.x < 0 ? - vec.x : vec.x;
        sign.localScale = vec;

        showHideBtn.localPositionTo(0.1f, Vector3.zero).setOnCompleteHandler(c => {
            banner.Show();
            });

        bottom.localPositionTo(0.3f, Vector3.zero).setOnCompleteHandler(c => {
            // The confirm pointer position is recorded only after the bar stops, so it matches the
            // price label's final place.
            HandPointer.Positions[LocalDB.FIRST_USE_UPGRADE_CONFIRM] = priceLabel.transform.position;
        });

        base.Show();
    }
    /// <summary>
    /// Closing is routed through SelectCarDlg instead of animating here.
    /// </summary>
    public override void Hide() {
        selectCar.ShowUpgrade(false);
    }

    /// <summary>
    /// Previews are discarded before closing. base.Hide runs only after the bottom bar has slid
    /// away and the callback has run.
    /// </summary>
    public void Hide(Action callback) {
        Restore();
        Facade.Instance.SendNotification(Notifications.HIDE_HAND);
        banner.Hide(c => {
                showHideBtn.localPositionTo(0.1f, new Vector3(55, 0, 0));
            });
        bottom.localPositionTo(0.33f, new Vector3(0, -100, 0))
            .setOnCompleteHandler(c => {
                    callback();
                    base.Hide();
                });
    }
}
