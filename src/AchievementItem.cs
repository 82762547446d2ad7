/*
 * Drives one row of an achievement list: the constructor binds the labels, icon and state objects
 * under a given transform, and setting idx fills them from the Global achievement tables and the
 * stored progress in LocalDB. The valid, cur and max setters each rewrite the shown state and
 * counter right away, so the order they run in decides the final text. Show re-reads progress for
 * the current idx, and the mouse methods give a press-and-release scale feedback.
 */
using UnityEngine;
using System.Globalization;
using IceEngine.Utils;

class AchievementItem
{
    Transform m_trans;
    UILabel _num;
    UILabel _title;
    UILabel _desc;
    UILabel _gold;
    UISpriteAnimation _icon;
    GameObject NotReached;
    GameObject NotReceived;
    GameObject Reached;
    int _idx;
    int _valid;
    int _max;
    int _cur;
    GameObject receivedTip;

    /// <summary>
    /// Every child looked up here must exist under trans, or Find returns null and the GetComponent
    /// call throws.
    /// </summary>
    public AchievementItem(Transform trans)
    {
        m_trans = trans;
        CommonUtil.SetActiveRecursively(trans.gameObject, true);
        // InvariantCulture is read-only, so it is cloned before its currency symbol and digits are
        // changed; each new item replaces the shared static format.
        CurrencyFormat = CultureInfo.InvariantCulture.Clone() as CultureInfo;
        CurrencyFormat.NumberFormat.CurrencySymbol = "$";
        CurrencyFormat.NumberFormat.CurrencyDecimalDigits = 0;

        _title = trans.Find("Title").GetComponent<UILabel>();
        _gold = trans.Find("Gold").GetComponent<UILabel>();
        _desc = trans.Find("Desc").GetComponent<UILabel>();
        _num = trans.Find("Num").GetComponent<UILabel>();
        _icon = trans.Find("Icon").GetComponent<UISpriteAnimation>();
        Reached = trans.Find("Reached").gameObject;
        NotReached = trans.Find("NotReached").gameObject;
        NotReceived = trans.Find("NotReceived").gameObject;
        receivedTip = trans.Find("ReceivedTip").gameObject;
        receivedTip.SetActiveRecursively(false);
    }

    static CultureInfo CurrencyFormat = CultureInfo.InvariantCulture;


    /*
     * 显示完成状态
     * */
    public void Show()
    {
        // Re-reads progress without touching idx, because the idx setter returns early when the
        // value is unchanged and would not refresh.
        valid = LocalDB.getAchievementValid(_idx - 1);
        cur = LocalDB.getAchievementCompleteNum(_idx - 1);
        m_trans.localScale = Vector3.one;
    }

    public bool active
    {
        get
        {
            return m_trans.gameObject.active;
        }
        set
        {
            m_trans.gameObject.SetActiveRecursively(value);
        }
    }

    public int idx
    {
        get
        {
            // An unset item (_idx 0) reports 1, matching the setter's lower clamp.
            return _idx < 1 ? 1 : _idx;
        }
        set
        {
            if (_idx == value)
            {
                return;
            }
            // Clamps to the 1-based range of the name table, for example 0 becomes 1 and anything
            // past the table length becomes the last entry; the tables below are then read at _idx
            // − 1.
            _idx = value < 1 ? 1 : value > Global.ACHIEVEMENT_NAMES.Length ? Global.ACHIEVEMENT_NAMES.Length : value;
            this.name = "Item" + this._idx;

            _icon.RebuildSpriteList();
            _icon.gotoAndStop(_idx - 1);
            title = Global.ACHIEVEMENT_NAMES[_idx - 1];
            desc = Global.ACHIEVEMENT_DESC[_idx - 1];
            gold = Global.ACHIEVEMENT_GOLD[_idx - 1];
            // max is set before valid and cur, so its counter text can use stale values; the cur
            // assignment afterwards writes the final label.
            max = Global.ACHIEVEMENT_NUM[_idx - 1];

            // valid must be set before cur, since the cur setter picks between "COMPLETE" and
            // "cur/max" from valid.
            valid = LocalDB.getAchievementValid(_idx - 1);
            cur = LocalDB.getAchievementCompleteNum(_idx - 1);
            m_trans.localScale = Vector3.one;
        }
    }

    public int gold
    {
        set
        {
            // With "$" and zero decimals, 1500 shows as "$1,500".
            _gold.text = value.ToString("C", CurrencyFormat);
        }
        get
        {
            // Parses the label back with the same format, treating an empty label as 0.
            return int.Parse(_gold.text == string.Empty ? "0" : _gold.text, NumberStyles.Currency, CurrencyFormat);
        }
    }

    public string title
    {
        get { return _title.text; }
        set { _title.text = value; }
    }

    public string desc
    {
        get { return _desc.text; }
        set { _desc.text = value; }
    }

    public string name
    {
        get { return m_trans.name; }
        set
        {
            if (m_trans.name == value)
            {
                return;
            }
            m_trans.name = value;
        }
    }

    public Transform parent
    {
        get { return m_trans.parent; }
        set { m_trans.parent = value; }
    }

    public int valid
    {
        get { return _valid; }
        set
        {
            _valid = value;

            // Value 0 shows NotReached; 1 shows NotReceived plus the received tip; any other value
            // shows Reached.
            if (_valid == 0)
            {
                NotReached.active = true;
                NotReceived.active = false;
                Reached.active = false;
                receivedTip.SetActiveRecursively(false);
            }
            else if (_valid == 1)
            {
                NotReached.active = false;
                NotReceived.active = true;
                Reached.active = false;
                receivedTip.SetActiveRecursively(true);
            }
            else
            {
                NotReached.active = false;
                NotReceived.active = false;
                Reached.active = true;
                receivedTip.SetActiveRecursively(false);
            }
        }
    }

    public int max
    {
        get { return _max; }
        set
        {
            _max = value;
            // Only valid 2 counts as complete here, so other values past 1 show Reached while
            // still printing a "cur/max" counter.
            if (valid == 2)
            {
                _num.color = Color.cyan;
                _num.text = "COMPLETE";
            }
            else
            {
                _num.color = Color.white;
                _num.text = cur + "/" + _max;
            }
        }
    }

    public int cur
    {
        get { return _cur; }
        set
        {
            _cur = value;
            if (valid == 2)
            {
                _num.color = Color.cyan;
                _num.text = "COMPLETE";
            }
            else
            {
                _num.color = Color.white;
                _num.text = cur + "/" + _max;
            }
        }
    }

    public Vector3 getTransPos()
    {
        return m_trans.position;
    }

    bool scaleDown = false;
    public void mouseDownScale()
    {
        // Shrinks to 95% in 0.1 s; the flag lets mouseUpScale restore only a press that actually
        // happened.
        m_trans.scaleTo(0.1f, new Vector3(0.95f, 0.95f, 1), false);
        this.scaleDown = true;
    }

    public void mouseUpScale()
    {
        if (this.scaleDown)
        {
            m_trans.scaleTo(0.1f, Vector3.one, false);
            this.scaleDown = false;
        }
    }
}
