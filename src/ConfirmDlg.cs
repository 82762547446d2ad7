/*
 * Animated dialog base. Show pauses the game and plays a chain of short tweens that open the
 * frame, then the content, then the glow, ending in ShowComplete. Hide plays the chain backwards
 * while fading the background, and ends in RemoveSelf. Button clicks are routed by the name of the
 * collider last hit: confirm and cancel names are handled here, and any other name goes to
 * OnClick.
 */
using UnityEngine;
using IceEngine.Patterns;

public class ConfirmDlg : BasePopupUI
{
    public float height = 170;
    private GameObject parent;
    protected Transform content, frames, top, bottom;
    private Transform glow;
    public override void Show()
    {
        Global.GAME_PAUSE = true;
        // The child transforms are found once, on the first Show.
        if (content == null)
        {
            content = transform.Find("Content");
            frames = transform.Find("Frames");
            bottom = frames.Find("Bottom");
            top = frames.Find("Top");
            glow = transform.Find("Glow");
        }
        // Everything is reset to the collapsed pose so each showing animates from the same start.
        bottom.localPosition = Vector3.zero;
        top.localPosition = Vector3.zero;
        content.localScale = new Vector3(1, 0, 1);
        frames.localScale = new Vector3(.5f, 1, 1);
        glow.localScale = new Vector3(0, 1, 1);
        base.Show();
        frames.scaleTo(.1f, Vector3.one).setOnCompleteHandler(c =>
        {
            // With the default height of 170, the top and bottom bars end at +85 and -85.
            top.localPositionTo(.1f, new Vector3(0, height * .5f, 0));
            bottom.localPositionTo(.1f, new Vector3(0, -height * .5f, 0));
            content.scaleTo(.1f, Vector3.one).setOnCompleteHandler(cc =>
            {
                glow.scaleTo(.1f, Vector3.one).setOnCompleteHandler(ShowComplete);
            });
        });
    }

    protected virtual void ShowComplete(AbstractGoTween c)
    {
    }

    public override void Hide()
    {
        glow.scaleTo(.1f, new Vector3(0, 1, 1)).setOnCompleteHandler(c =>
        {
            top.localPositionTo(.1f, Vector3.zero);
            BackgroundFadeOut(.3f);
            bottom.localPositionTo(.1f, Vector3.zero);
            content.scaleTo(.1f, new Vector3(1, 0, 1)).setOnCompleteHandler(cc =>
            {
                frames.scaleTo(.1f, new Vector3(0, 1, 1)).setOnCompleteHandler(ccc =>
                {
                    RemoveSelf();
                });

            });
        });
    }

    public void OnBtnClick()
    {
        SoundManager.PlaySound((int)Global.GAME_SOUND.click, -1, false, 0);
        var name = UICamera.lastHit.collider.gameObject.name;
        switch (name)
        {
            case "confirmBtn":
            case "ConfirmBtn":
                OnConfirm();
                break;
            case "cancelBtn":
            case "CancelBtn":
            case "closeBtn":
            case "CloseBtn":
                OnCancel();
                break;
            default:
                OnClick(name);
                break;
        }
    }

    protected virtual void OnClick(string name)
    {
    }

    private void SetParentBtnEnabled(bool value)
    {
        if (parent == null)
            return;
        var colliders = parent.GetComponentsInChildren<BoxCollider>();
        foreach (var col in colliders)
        {
            col.enabled = value;
        }
    }

    public override void RemoveSelf()
    {
        base.RemoveSelf();
        // Re-enables every BoxCollider under parent, if one is set, then forgets it.
        SetParentBtnEnabled(true);
        parent = null;
    }

    protected virtual void OnConfirm()
    {
    }

    /// <summary>
    /// Close buttons run the animated Hide instead of removing the dialog at once.
    /// </summary>
    protected virtual void OnCancel()
    {
        Hide();
    }
}
