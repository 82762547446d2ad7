/*
 * Daily-goal dialog shown before a round with a randomly chosen goal set, and after the round with
 * the same set scored against the round's results. A countdown closes it on its own and is paused
 * while the application lacks focus. DailyGoalItem drives each row's marks, icon, title and
 * number. Closing either starts play or requests the result screen, and it pays the reward when at
 * least three goals were met.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using IceEngine.Patterns;
using IceEngine.Utils;
using IceEngine.Timer;


public class DailyGoalDlg : ConfirmDlg
{
    public Transform[] ITEMS;
    public GameObject Complete;
    public GameObject Uncompleted;
    public Transform Button;

    private UILabel CountDown, ButtonLabel, RewardLabel;
    private List<DailyGoalItem> _items = new List<DailyGoalItem>();
    private int allComplete = 0;
    private int selectIdx;
    private bool isComplete;


    void OnApplicationFocus(bool value)
    {
        // Regaining focus resumes the countdown and sends RESUME_GAME, while losing focus pauses
        // the countdown.
        if (value)
        {
            if (timer != null)
                timer.Resume();
            Facade.Instance.SendNotification(Notifications.RESUME_GAME);
        }
        else if (timer != null)
            timer.Pause();
    }

    private TimerObj timer = null;

    public void Show(bool complete)
    {
        // Drops a countdown still running from an earlier showing.
        if (timer != null)
            timer.Dispose();
        isComplete = complete;
        // Row wrappers and labels are built once, on the first call.
        if (_items.Count <= 0)
        {
            foreach (Transform trans in ITEMS)
            {
                _items.Add(new DailyGoalItem(trans));
            }
            CountDown = Button.Find("CountDown").GetComponent<UILabel>();
            ButtonLabel = Button.Find("Label").GetComponent<UILabel>();
            RewardLabel = transform.Find("Content/Reward/RewardGold").GetComponent<UILabel>();
        }
        // After a round the dialog stays up for 15 seconds, and before one for 10.
        int duration = complete ? 15 : 10;
        CountDown.text = duration.ToString();
        // duration is captured by the lambda: each tick lowers it, then shows it, down to 0 as the
        // dialog closes.
        timer = IceTimer.Start(1, duration, () => { CountDown.text = (--duration).ToString(); }, Hide, true);
        ButtonLabel.text = complete ? "CLOSE" : "PLAY";
        base.Show();
        SetData(complete);
        enabled = true;
    }

    private void SetData(bool complete)
    {
        var idx = 0;
        allComplete = 0;
        // Each goal set is an ArrayList of entries. In an entry the first character is the icon
        // index and everything from the third character on is the target, so "2x30" means icon 2
        // with target 30.
        var dailygoals = LocalDB.getDailyGoals();
        if (complete)
        {
            var current = 0;
            var cost = 0;
            // Reuses the selectIdx picked on the pre-round call, so the round is scored against
            // the set that was shown.
            dailygoals = dailygoals[selectIdx] as ArrayList;
            foreach (DailyGoalItem g in _items)
            {
                g.icon = int.Parse(dailygoals[idx].ToString().Substring(0, 1));
                // The row position sets the stat: score, missiles used, shields used, cars
                // destroyed.
                switch (idx)
                {
                    case 0:
                        current = (int)Global.SCORE;
                        break;
                    case 1:
                        current = Global.usedMissilesInARound;
                        break;
                    case 2:
                        current = Global.usedShieldsInARound;
                        break;
                    case 3:
                        current = LocalDB.killedInARound;
                        break;
                }
                cost = int.Parse(dailygoals[idx].ToString().Substring(2));
                if (current >= cost)
                {
                    allComplete++;
                    g.check = true;
                }
                else
                {
                    g.check = false;
                }
                // For example, 120 points against a target of 100 shows "120/100" with the row
                // checked.
                g.num=current+"/"+cost;
                idx++;
            }
        }
        else
        {
            // 随机获得任意一条任务
            selectIdx = Random.Range(0, dailygoals.Count);
            // Random.Range with ints excludes the upper bound, so any set from 0 to Count-1 may be
            // chosen.
            dailygoals = dailygoals[selectIdx] as ArrayList;
            foreach (DailyGoalItem o in _items)
            {
                // Before a round neither mark is shown and the number is only the target.
                o.uncheck();
                o.num=dailygoals[idx].ToString().Substring(2);
                o.icon=int.Parse(dailygoals[idx].ToString().Substring(0, 1));
                idx++;
            }
        }
        // allComplete stays 0 before a round, so only Uncompleted is shown then.
        CommonUtil.SetActiveRecursively(Complete, allComplete>=3);
        CommonUtil.SetActiveRecursively(Uncompleted, allComplete<3);
        // Element 3 of the chosen set becomes the reward text.
        RewardLabel.text = dailygoals[3].ToString();
    }

    public override void RemoveSelf()
    {
        base.RemoveSelf();
        if (isComplete)
        {
            // A close after the round asks for the game result.
            Facade.Instance.SendNotification(Notifications.GAME_RESULT);
        }
        else
        {
            var game = Game.Instance;
            if (game!=null)
            {
                // Leaving the pre-round dialog starts play by setting GS_Play and applying a
                // shield.
                game.state = GameState.GS_Play;
                PlayerCar.instance.StartShield(false);
            }
        }
        if (allComplete >= 3)
        {
            // The reward is parsed back from the label text set in SetData.
            GameUI.Instance.AddGold(int.Parse(RewardLabel.text));
        }
        if (timer != null)
            timer.Dispose();
        timer = null;
    }
}

/// <summary>
/// Wraps one goal row, found by the child names Checkon, Checkoff, Icon, Label and Num.
/// </summary>
internal class DailyGoalItem
{
    private static readonly string[] TITLES = new[]
        {
            "GET SCORES",
            "MISSILES",
            "SHIELDS",
            "DESTROYED CARS"
        };
    private Transform trans;
    public bool check
    {
        get { return CommonUtil.GetActive(_CheckOn); }
        set
        {
            CommonUtil.SetActiveSelf(_CheckOn, value);
            CommonUtil.SetActiveSelf(_CheckOff, !value);
        }
    }

    /// <summary>
    /// Hides both marks, a third state used before a round.
    /// </summary>
    public void uncheck()
    {
        CommonUtil.SetActiveSelf(_CheckOn, false);
        CommonUtil.SetActiveSelf(_CheckOff, false);
    }

    private GameObject _CheckOn;
    private GameObject _CheckOff;
    private UILabel _Num, _Label;
    private UISpriteAnimation _Icon;
    
    

    public int icon
    {
        get { return _Icon.currentFrame; }
        set
        {
            // Clamped to the four titles, so 7 becomes 3, which shows animation frame 4 and
            // "DESTROYED CARS".
            value = value < 0 ? 0 : value >= TITLES.Length ? TITLES.Length - 1 : value;
            _Icon.gotoAndStop(value + 1);
            _Label.text = TITLES[value];
        }
    }

    public string num
    {
        get { return _Num.text; }
        set
        {
            _Num.text = value;
        }
    }

    public DailyGoalItem(Transform trans)
    {
        this.trans = trans;
        _CheckOn = trans.Find("Checkon").gameObject;
        _CheckOff = trans.Find("Checkoff").gameObject;
        _Icon= trans.Find("Icon").GetComponent<UISpriteAnimation>();
        _Label = trans.Find("Label").GetComponent<UILabel>();
        _Num = trans.Find("Num").GetComponent<UILabel>();
        check = false;
        icon= 0;
    }



}
