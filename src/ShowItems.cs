/*
 * Offer that slides in from the right, shows one item with its price, and slides out 8 seconds
 * later. A shared repeating timer calls Show every 20 seconds while it runs. Start caches the
 * parts, hides the object and creates that timer paused, and Begin and Stop resume or pause it.
 * Show picks the item from the player's HP and missile count, and CurIdx keeps exactly one item
 * active with the price label in step.
 */
using IceEngine.Timer;
using IceEngine.Utils;
using UnityEngine;

public class ShowItems : MonoBehaviour {
    /// <summary>
    /// Static, so Begin and Stop act on the timer created by the last instance whose Start ran.
    /// </summary>
    static private TimerObj timer = null;

    public GameObject[] Items;
    private Vector3 originPosition;

    private int _curIdx;
    private UILabel num;
    private UISprite[] sprites;

    private AutoBalloon balloon;

    #region Properties

    private float _alpha = 1.0f;

    public float Alpha {
        get { return _alpha; }
        set { 
            _alpha = value < 0 ? 0 : value;
            num.alpha = value;
            if (sprites != null) {
                foreach (UISprite item in sprites) {
                    item.alpha = value;
                }
            }
        }
    }

    public int CurIdx {
        get { return _curIdx; }
        set {
            // Values wrap: -1 becomes the last item, and any value at or past Items.Length becomes
            // 0. This lets the cycling timer in Show keep incrementing.
            _curIdx = value < 0 ? Items.Length - 1 : value >= Items.Length ? 0 : value;

            int idx = 0;
            foreach(GameObject goItem in Items) {
                CommonUtil.SetActiveRecursively(goItem, idx++ == _curIdx);
            }
            num.text = "$" + Global.SHOW_ITEM_PRICE[_curIdx];
        }
    }

    #endregion

    static public void Begin() {
        if (timer != null) {
            timer.Start();
        }
    }

    static public void Stop() {
        if (timer != null) {
            timer.Pause();
        }
    }

    private void Start() {
        enabled = false;

        num = transform.Find("Num").GetComponent<UILabel>();
        sprites = transform.GetComponentsInChildren<UISprite>();
        balloon = transform.GetComponent<AutoBalloon>();

        originPosition = transform.localPosition;

        CommonUtil.SetActiveRecursively(gameObject, false);
        // Calls Show every 20 seconds with an effectively unbounded repeat count. It is paused at
        // once, so nothing appears until Begin is called.
        timer = IceTimer.Start(20, int.MaxValue, () => {
            Show();
        }, null, true);
        timer.Pause();
    }

    public void Show() {
        if (Global.GAME_PAUSE) {
            return;
        }

        // An offer already on screen is not restarted.
        if (gameObject.active) {
            return;
        }

        balloon.enabled = enabled = false;

        CommonUtil.SetActiveRecursively(gameObject, true);
        Transform tr = transform;

        Vector3 newPosition = originPosition;
        // The offer starts 200 units right of its resting place and eases back. The balloon effect
        // is switched on only after it lands.
        newPosition.x += 200;

        Alpha = 1;
        tr.localScale = Vector3.one;
        tr.localPosition = newPosition;

        Go.to(tr, 0.5f, new GoTweenConfig()
                .localPosition(originPosition)
                .setEaseType(GoEaseType.BackOut)
                .onComplete(c => {
                    balloon.enabled = true;
                })
        );

        // One-shot timer that slides the offer back out after 8 seconds.
        IceTimer.Start(8, 1, null, () => {
                Hide();
            }, true);

        PlayerCar curPlayer = PlayerCar.instance;

        int r = CommonUtil.RandomRange(0, 100);
        // When HP is below half and r is under 60, a coin flip picks index 1 or 2. Otherwise, with
        // no missiles and r up to 80, index 0 is picked.
        if (curPlayer.HP < curPlayer.MaxHp * 0.5f && r < 60) {
            if (CommonUtil.RandomRange(0, 100) < 50) {
                CurIdx = 1;
            } else {
                CurIdx = 2;
            }
        } else if (curPlayer.MissileNum <= 0 && r <= 80) {
            CurIdx = 0;
        } else {
            // Starts on a random index and steps forward ten times, 0.1 s apart. With 3 items and
            // a start of 1, it ends on (1+10)%3 = 2.
            CurIdx = CommonUtil.RandomRange(0, Items.Length);

            IceTimer.Start(0.1f, 10, () => {
                CurIdx ++;
            }, null, true);    
        }
    }

    public void Hide(bool flag = false) {
        // With flag set, the offer fades out through the Alpha property; by default, it slides 200
        // units right. In both cases the object is deactivated when the tween completes.
        if (flag) {
            Go.to(this, 0.3f, new GoTweenConfig().floatProp("Alpha", 0))
                .setOnCompleteHandler(c => {
                        CommonUtil.SetActiveRecursively(gameObject, false);
                });
        } else {
            Vector3 newPosition = originPosition;
            newPosition.x += 200;

            transform.localPositionTo(0.3f, newPosition)
                .setOnCompleteHandler(c => {
                        CommonUtil.SetActiveRecursively(gameObject, false);
                    });
        }
    }

}
