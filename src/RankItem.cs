/*
 * Wraps one row of a ranking list: three UILabels for index, score and name under the given
 * transform, with properties that read and write those labels. Each setter writes only when the
 * value changes.
 */
using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Utils;
using UnityEngine;

class RankItem
{
    public RankItem(Transform item)
    {
        m_trans = item;
        _idx = item.Find("Idx").GetComponent<UILabel>();
        _score = item.Find("Score").GetComponent<UILabel>();
        _nameField = item.Find("Name").GetComponent<UILabel>();

        // Rows start blank; the int getters read a blank label as 0.
        _idx.text = string.Empty;
        _score.text = string.Empty;
        _nameField.text = string.Empty;
    }
	
	
	public void Show()
	{
		
	}

    public bool active
    {
        get { return CommonUtil.GetActive(m_trans.gameObject); }
        // Sets the active state of the row's whole hierarchy.
        set { CommonUtil.SetActiveRecursively(m_trans.gameObject, value); }
    }

    public int idx
    {
        // int.Parse throws if the label holds non-numeric text.
        get { return int.Parse(_idx.text == string.Empty ? "0" : _idx.text); }
        set
        {
            // Compares through the getter, so a blank label counts as 0, and setting 0 on a blank
            // row leaves it blank.
            if (idx == value)
                return;
            _idx.text = value.ToString();
        }
    }

    public int score
    {
        get { return int.Parse(_score.text == string.Empty ? "0" : _score.text); }
        set
        {
            if (_score.text == value.ToString())
                return;
            _score.text = value.ToString();
        }
    }

    public string name
    {
        get { return _nameField.text; }
        set
        {
            if (_nameField.text == value)
                return;
            _nameField.text = value;
        }
    }

    private Transform m_trans;
    private UILabel _idx;
    private UILabel _nameField;
    private UILabel _score;
}
