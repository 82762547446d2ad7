/*
 * Shows a single achievement banner: it grows from four times its size to normal in 0.5 s, then
 * slides the icon and title into place and fades the title in. After that it holds for a timer and
 * squashes flat before removing itself. The sound played depends on which achievement index is
 * shown.
 */
using UnityEngine;
using IceEngine.Timer;

public class AchievementPopup : BasePopupUI
{

    // Use this for initialization
    void Start()
    {
        // Turns off per-frame updates for this component; the banner is driven only by Show and
        // its tween callbacks.
        enabled = false;
    }


    public void Show(int idx)
    {
        base.Show();
        // Child references are looked up on the first Show and reused after that.
        if (title == null)
        {
            title = this.transform.Find("Title").GetComponent<UILabel>();
            icons = this.transform.Find("Icons").GetComponent<UISpriteAnimation>();
            icon = this.transform.Find("Icons").GetComponent<UISprite>();
        }
        // Opening the popup marks a not yet reached achievement idx as reached but unclaimed; a
        // claimed one stays claimed. Here idx is 0-based, while AchievementItem uses idx − 1.
        if (LocalDB.IsAchievementNotReached(idx))
            LocalDB.setAchievementValid(idx, 1);
        icons.gotoAndStop(idx);
        title.text = Global.ACHIEVEMENT_NAMES[idx];
        title.alpha = 0;
        icons.transform.localPosition = new Vector3(0, -4, 0);
        icons.transform.localPosition = new Vector3(0, 0, 0);
        this.transform.localScale = Vector3.one * 4;
        // The slide, fade and sound wait until the grow-in tween completes.
        this.transform.scaleTo(0.5f, Vector3.one, false).setOnCompleteHandler((a) =>
            {
                // The icon is pushed left in proportion to the title length, for example a
                // 10-character title puts it at x −115.
                float iconx = -title.text.Length * 11.5f;
                float titlex = 35;
                Go.to(icon.transform, 0.3f, new GoTweenConfig().localPosition(new Vector3(iconx, -4, 0), false));
                Go.to(title.transform, 0.3f, new GoTweenConfig().localPosition(new Vector3(titlex, 0, 0), false));
                Go.to(title, 0.3f, new GoTweenConfig().floatProp("alpha", 1, false).onComplete((b) =>
                {
                    // The hold timer starts only after the title fade-in finishes, and its
                    // callback starts the closing squash.
                    IceTimer.Start(3f, 1, null, () =>
                    {
                        this.transform.scaleTo(0.3f, new Vector3(1, 0, 1), false).setOnCompleteHandler((c) =>
                        {
                            this.RemoveSelf();
                        });
                    }, true);
                }
                ));

                gameObject.SetActiveRecursively(true);
                // Index 0 plays headshot, 4 godlike, 5 and 6 monsterkill, and every other index
                // the generic achieve sound.
                switch (idx)
                {
                    case 0:
                        SoundManager.PlaySound((int)Global.GAME_SOUND.headshot, -1f, false, 0f);
                        break;
                    case 5:
                    case 6:
                        SoundManager.PlaySound((int)Global.GAME_SOUND.monsterkill, -1f, false, 0f);
                        break;
                    case 4:
                        SoundManager.PlaySound((int)Global.GAME_SOUND.godlike, -1f, false, 0f);
                        break;
                    default:
                        SoundManager.PlaySound((int)Global.GAME_SOUND.achieve, -1f, false, 0f);
                        break;
                }

            });
    }

    UILabel title;
    UISpriteAnimation icons;
    UISprite icon;
}
