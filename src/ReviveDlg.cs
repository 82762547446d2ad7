/*
 * Gives the player 15 seconds to revive for 1000 gold or go to the result; when time runs out,
 * GAME_OVER is sent automatically. timer1 drives the countdown and pauses while the app is out of
 * focus. timer2 sends GAME_OVER after the dialog closes, and any button click destroys both
 * timers.
 */
using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Utils;
using IceEngine.Timer;
using UnityEngine;

public class ReviveDlg : ConfirmDlg
{
    private int _num;
    private UILabel num;
    private TimerObj timer1;//倒计时
    private TimerObj timer2;

    private void OnApplicationFocus(bool value)
    {
        if (timer1 == null)
        {
            return;
        }
        if (value)
        {
            timer1.Resume();
        }
        else
        {
            timer1.Pause();
        }
    }

    public override void Show()
    {
        base.Show();
        if (num == null)
        {
            var contentTrans = transform.Find("Content");
            num = contentTrans.Find("Num").GetComponent<UILabel>();
            // Done only on the first Show, along with the label lookup: the plain Revive button is
            // shown and Revive_IAP is hidden.
            contentTrans.Find("Revive").gameObject.SetActive(true);
            contentTrans.Find("Revive_IAP").gameObject.SetActive(false);
        }
        CountDown = 15;
        // Fifteen one-second steps count the label down from 15. The end callback hides the dialog
        // and sends GAME_OVER 1.5 seconds later.
        timer1 = IceTimer.Start(1f, 15, () => CountDown--, () =>
        {
            Hide();
            timer2 = IceTimer.Start(1.5f, 1, null, delegate
            {
                Facade.Instance.SendNotification(Notifications.GAME_OVER);
            }, true);
        }, true);
    }

    public int CountDown
    {
        get { return _num; }
        set
        {
            // Values below zero are clamped, so a decrement from 0 leaves the label at 0.
            _num = value < 0 ? 0 : value;
            num.text = _num.ToString();
        }
    }

    protected override void OnClick(string name)
    {
        // Stops the countdown and any pending automatic GAME_OVER before the player's choice is
        // handled.
        IceTimer.Destroy(timer1);
        IceTimer.Destroy(timer2);
        var facade = Facade.Instance;
        switch (name)
        {
            case "Revive":
                // The check is strict, so exactly 1000 gold is enough. With 999, the not-enough
                // dialog shows and GAME_OVER follows two seconds later.
                if (1000 > LocalDB.gold)
                {
					facade.SendNotification(Notifications.SHOW_NOT_ENOUGH_GOLD);
                    IceTimer.Start(2f, 1, delegate { facade.SendNotification(Notifications.GAME_OVER); }, null, true);
                }
                else
                {
                    facade.SendNotification(Notifications.REVIVE);
                    GameUI.Instance.AddGold(-1000);
                }
                Hide();
                break;
            case "Result":
                Hide();
                // GAME_OVER is sent 0.6 seconds after the dialog starts hiding.
                IceTimer.Start(0.6f, 1, null, delegate { facade.SendNotification(Notifications.GAME_OVER); }, true);
                break;
        }
    }
}
