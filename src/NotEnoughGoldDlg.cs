/*
 * Shows a short-lived dialog with a two-second countdown label and closes it itself when the timer
 * finishes. The no-argument Show uses a fixed message and turns the title on.
 */
using IceEngine.Utils;
using IceEngine.Timer;
using UnityEngine;


public class NotEnoughGoldDlg : ConfirmDlg
{
    private int _count;
    private UILabel countDown;
    private TimerObj timer;

    public override void Show()
    {
        Show("You can collect the coin or destroy\n more cars in the game.", Color.white, true);
    }

    /// <summary>
    /// A default Color (all components zero) is treated as "no colour given" and replaced with
    /// white. Any running timer is disposed first, so calling Show again restarts the countdown
    /// from 2 instead of running two timers.
    /// </summary>
    public void Show(string text, Color color = new Color(), bool showTitle = false)
    {
        base.Show();
        CommonUtil.SetActiveSelf(content.Find("Title").gameObject, showTitle);
        var label = content.Find("Str").GetComponent<UILabel>();
        label.color = color == new Color() ? Color.white : color;
        label.text = text;
        countDown = content.Find("CountDown").GetComponent<UILabel>();
        _count = 2;
        countDown.text = "2";
        if (timer != null)
        {
            timer.Dispose();
        }
        // The timer uses a one-second step and a count of 2, with CountDown as the first callback
        // and Hide as the second. One CountDown per step gives the labels 2, 1, 0.
        timer = IceTimer.Start(1f, 2, () => CountDown(), () => Hide(), true);
    }

    private void CountDown()
    {
        _count--;
        countDown.text = _count.ToString();
    }
}
