/*
 * Base for popup dialogs. A static list records shown popups in the order they were first shown,
 * and the back command and HasUIShow act on that list. Show registers the popup and, when
 * enableBackground is set, raises a dimming background. Removal unregisters the popup and fades
 * that background out over backgroundFadeOutTime. Reset clears the list and collects every
 * UICamera on objects tagged "UICamera", and SetUICamera ties their enabled state to whether any
 * popup is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BasePopupUI:BaseUI
{
    #region 背景变灰的处理

    public UISprite background;
    private Action onComplete;
    public bool enableBackground;
    public float backgroundFadeOutTime = 0.4f;

    public override void Show()
    {
        // A popup that is shown again keeps its earlier place in the list instead of moving to the
        // end.
        if (!UIList.Contains(this))
            UIList.Add(this);
        if (enableBackground && background != null)
        {
            background.alpha = 0.3f;
            background.gameObject.active = true;
        }
        base.Show();
        enabled = true;
    }

    protected void BackgroundFadeOut(float time=0,Action onComplete=null)
    {
        if (background == null)
            return;
        // The callback is kept in a field, so a second fade started before the first ends replaces
        // the pending callback.
        this.onComplete = onComplete;
        // A time of zero or less skips the tween and hides the background at once.
        if (time > 0)
        {
            Go.to(background, time,
                  new GoTweenConfig().floatProp("alpha", 0).onComplete(c => { BackgroundFadeOutComplete(); }));
        }
        else
        {
            BackgroundFadeOutComplete();
        }
    }

    private void BackgroundFadeOutComplete()
    {
        background.gameObject.active = false;
        if (onComplete != null)
            onComplete();
    }
    #endregion

    #region 统一控制UICamera
    private static List<UICamera> uiCameras=new List<UICamera>();
    /// <summary>
    /// This field is static, so the panel found by the first popup to read root is reused by every
    /// popup.
    /// </summary>
    private static UIPanel _root = null;

    public UIPanel root
    {
        get
        {
            if (_root == null)
                _root = this.transform.root.GetComponent<UIPanel>();
            return _root;
        }
    }
    private static List<BasePopupUI> UIList = new List<BasePopupUI>();

    public override void RemoveSelf()
    {
        if (!gameObject.active)
            return;
       
        // This call deactivates the object and drops it from UIList before the fade starts.
        base.RemoveSelf();
        BackgroundFadeOut(backgroundFadeOutTime);
    }

    protected override void _RemoveSelf()
    {
        base._RemoveSelf();
        if (UIList.Contains(this))
            UIList.Remove(this);
    }

    public static void SetUICamera()
    {
        if (uiCameras.Count > 0)
        {
            foreach (var uiCamera in uiCameras)
            {
                // Only cameras out of step are flipped. With popups shown, an enabled camera is
                // turned off, and with none shown, a disabled one is turned on, so cameras run
                // only while no popup is open.
                if (uiCamera.enabled==UIList.Count>0)
                {
                    uiCamera.enabled = UIList.Count <= 0;
                }
            }
        }
    }

    #endregion

    #region 数据部分

    protected virtual void OnBack()
    {
        Hide();
    }

    public static bool OnBackCommand()
    {
        if (UIList.Count > 0)
        {
            var ui = UIList[UIList.Count - 1];
            if (ui != null)
            {
                ui.OnBack();
                return true;
            }
        }

        return false;
    }
    #endregion

    public static void Reset()
    {
        UIList.Clear();
        uiCameras.Clear();
        foreach (var s in GameObject.FindGameObjectsWithTag("UICamera"))
        {
            uiCameras.Add(s.GetComponent<UICamera>());
        }
        SetUICamera();
    }

    public static bool HasUIShow()
    {
        return UIList.Count > 0;
    }
}
