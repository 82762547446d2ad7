/*
 * The component starts disabled, and Show activates the object tree and its parent. Hide goes
 * through RemoveSelf, which deactivates the tree and calls HideComplete only while the object is
 * still active.
 */
using UnityEngine;
using IceEngine.Utils;
public abstract class BaseUI : MonoBehaviour
{

    protected virtual void Start()
    {
        enabled=false;
    }

    public virtual void Show()
    {
        CommonUtil.SetActiveRecursively(gameObject, true);
        transform.parent.gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        RemoveSelf();
    }

    public virtual void RemoveSelf()
    {
        if (!gameObject.activeSelf)
            return;
        _RemoveSelf();
    }

    protected virtual void _RemoveSelf()
    {
        CommonUtil.SetActiveRecursively(gameObject, false);
        HideComplete();
        enabled = false;
    }

    protected virtual void HideComplete()
    {
    }
}
