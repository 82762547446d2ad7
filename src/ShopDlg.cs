/*
 * Shop popup that sells gold packs and a random slot spin. Labels are found on the first Show, and
 * every Show refreshes the prices and the gold count. A click is routed by the name of the parent
 * of the last UI hit. The slot item spends gold through a SHOW_SLOT notification, and that
 * notification's close callback turns the dialog's colliders back on. A gold pack goes to the
 * billing facade by index. The result returns through ReceivePayment or ReceivePaymentFail.
 */
using System;
using IceEngine.Patterns;
using UnityEngine;

public class ShopDlg : ConfirmDlg {
    private UILabel gold;
    private UILabel buySlotPrice;
    private UILabel buySlotContent;

    /// <summary>
    /// The three arrays share one index per gold pack. Each is sized by the pack count, so Show can
    /// fill them from children named Item1, Item2 and so on.
    /// </summary>
    private UILabel[] goldNum = new UILabel[Global.SHOP_GOLD_NUMS.Length];
    private UILabel[] goldPrices = new UILabel[Global.SHOP_GOLD_NUMS.Length];
    private UIButton[] buybtns = new UIButton[Global.SHOP_GOLD_NUMS.Length];

    public override void Show() {
        base.Show();

        // gold also marks whether the child lookups have run. Later Shows reuse the cached labels.
        if(gold == null) {
            gold = content.Find("Gold").GetComponent<UILabel>();

            for(int i = 0; i < goldPrices.Length; i++) {
                buybtns[i] = content.Find("Item" + (i + 1) + "/BuyBtn").GetComponent<UIButton>();
                goldPrices[i] = content.Find("Item" + (i + 1) + "/BuyBtn/Num").GetComponent<UILabel>();
                goldNum[i] = content.Find("Item" + (i + 1) + "/Label").GetComponent<UILabel>();
            }

            buySlotPrice = content.Find("BuySlotItem/BuyBtn/Num").GetComponent<UILabel>();
            buySlotContent = content.Find("BuySlotItem/Label").GetComponent<UILabel>();
        }

        for(int i = 0; i < goldPrices.Length; i++) {
            goldPrices[i].text = "$" + Global.SHOP_GOLD_PRICE[i];
            goldNum[i].text = "$" + Global.SHOP_GOLD_NUMS[i];
        }

        buySlotContent.text = "This is a Random gift\nslot. You can get gold\nor other stuff from it.";
        buySlotPrice.text = Global.SHOP_SLOT_PRICE.ToString();
        // Colliders may still be off after a slot purchase, so each Show turns them back on.
        BtnEnable = true;
        UpdateGold();
    }

    public void OnItemBtnClick() {
        SoundManager.PlaySound((int)Global.GAME_SOUND.click);
        string name = UICamera.lastHit.transform.parent.name;
        switch(name) {
            case "BuySlotItem":
                if(LocalDB.gold < Global.SHOP_SLOT_PRICE) {
                    Facade.Instance.SendNotification(Notifications.SHOW_NOT_ENOUGH_GOLD);
                } else {
                    BtnEnable = false;
                    System.Action onclose = () => BtnEnable = true;
                    Facade.Instance.SendNotification(Notifications.SHOW_SLOT, onclose);
                }
                break;
            default:
                if(name.StartsWith("Item")) {
                    // Only the last character of the name is parsed. For example, Item3 gives idx
                    // 2, and Item0 gives -1, which the clamp raises to 0.
                    int idx = int.Parse(name.Substring(name.Length - 1)) - 1;
                    idx = idx < 0 ? 0 : idx >= Global.SHOP_GOLD_NUMS.Length ? Global.SHOP_GOLD_NUMS.Length - 1 : idx;

                    // When billing is unsupported, the click does nothing.
                    if(IvyFacade.Instance.IsBillingSupported()) {
                        IvyFacade.Instance.DoBilling(idx);
                    }
                }
                break;
        }
    }

    public void ReceivePayment(int idx) {
        // An out-of-range index is ignored and leaves the buy buttons as they are.
        if(idx >= 0 && idx < Global.SHOP_GOLD_NUMS.Length) {
            LocalDB.gold += Global.SHOP_GOLD_NUMS[idx];
            LocalDB.save();
            Facade.Instance.SendNotification(Notifications.UPDATE_GOLD);
            Facade.Instance.SendNotification(Notifications.BUY_GOLD_SUCCESS, "You have got $" + Global.SHOP_GOLD_NUMS[idx] + ".");

            SetBuyBtnEnable(true);
        }
    }

    public void ReceivePaymentFail() {
        SetBuyBtnEnable(true);
    }

    private void SetBuyBtnEnable(bool value) {
        foreach(UIButton btn in buybtns) {
            // Each button is switched at four levels: collider, button, scale effect and message
            // sender. When switched off, it neither reacts visually nor sends clicks.
            btn.collider.enabled = value;
            btn.enabled = value;
            btn.GetComponent<UIButtonScale>().enabled = value;
            btn.GetComponent<UIButtonMessage>().enabled = value;
        }
    }

    /// <summary>
    /// Write-only switch for every BoxCollider under this dialog. It blocks or restores all clicks
    /// at once.
    /// </summary>
    private bool BtnEnable {
        set {
            foreach(BoxCollider item in transform.GetComponentsInChildren<BoxCollider>()) {
                item.enabled = value;
            }
        }
    }

    public void UpdateGold() {
        if(gold != null) {
            gold.text = LocalDB.gold.ToString();
        }
    }
}
