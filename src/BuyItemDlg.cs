/*
 * Purchase dialog that picks one of several item offers by index, fills its price and count labels
 * from Global tables, and shows only that item's object.
 */
using UnityEngine;
using IceEngine.Patterns;

public class BuyItemDlg : ConfirmDlg
{
    private UILabel gold, num;
    public GameObject[] Items;
    private int _idx = 0;

    public void Show(int idx)
    {
        // The index is clamped into Items: with three items, 5 becomes 2 and -1 becomes 0.
        _idx = idx < 0 ? 0 : idx >= Items.Length ? Items.Length - 1 : idx;
        Show();
        if (gold == null)
        {
            // These labels are looked up after Show, which has set content.
            gold = content.Find("Gold/Num").GetComponent<UILabel>();
            num = content.Find("Item/Num").GetComponent<UILabel>();
        }
        this.gold.text = "$" + Global.BUY_ITEM_GET_GOLD[_idx];
        num.text = "x" + Global.BUY_ITEM_GET_NUM[_idx];
        int i = 0;
        foreach (GameObject item in Items)
        {
            item.SetActiveRecursively(i++ == _idx);
        }
    }

    protected override void OnClick(string name)
    {
        switch (name)
        {
            case "Buy":
                break;
            case "Close":
                Hide();
                Facade.Instance.SendNotification(Notifications.RESUME_GAME);
                break;
        }
    }
}
