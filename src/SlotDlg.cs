/*
 * Three-reel slot popup. Show resets the handle and opens with a vertical scale-in. Show(Action)
 * also charges the slot price and keeps a close callback. OnBtnClick spins the reels and grades
 * the result into StopIdx and hitNum, which ShowBannerReward reads to display and then apply the
 * prize: gold, an engine or a wheel. RemoveSelf runs the stored callback one second later.
 */
using System;
using System.Collections.Generic;
using IceEngine.Timer;
using IceEngine.Patterns;
using IceEngine.Utils;
using UnityEngine;

public class SlotDlg : BasePopupUI {
    /// <summary>
    /// Reel symbol indices, shared with RewardItems and RewardCount. A StopIdx of -1 means no
    /// prize.
    /// </summary>
    private const int GOLD_IDX = 0;
    private const int ENGINE_IDX = 1;
    private const int WHEEL_IDX = 2;

    private Action onClose;

    #region Fields

    private UISpriteAnimation Handle;
    private Transform Banner;
    private Transform Slot;
    private bool HasClick = false;

    private int StopIdx;
    #endregion

    public Action OnSlotBtnClickHandle;

    public override void Show() {
        if (Slot == null) {
            Banner = transform.Find("Banner");
            Slot = transform.Find("Slot");

            Handle = Slot.Find("Handle").GetComponent<UISpriteAnimation>();
        }

        HasClick = false;
        Handle.gotoAndStop(0);
        Slot.gameObject.SetActiveRecursively(true);

        transform.localScale = new Vector3(1, 0, 1);
        transform.scaleTo(0.4f, Vector3.one);

        base.Show();
        Banner.gameObject.SetActiveRecursively(false);
    }

    public void Show(Action onClose) {
        // A request made while the popup is already open charges nothing. The callback is handed
        // straight back, so the caller can re-enable itself.
        if (gameObject.activeSelf) {
            if (onClose != null) {
                onClose();
            }

            return;
        }

        Show();
        this.onClose = onClose;
        // Gold is deducted only on this path, so the daily spin opened through Show() costs
        // nothing.
        LocalDB.gold -= Global.SHOP_SLOT_PRICE;
        LocalDB.save();
        PopupText.Instance.Show("$-" + Global.SHOP_SLOT_PRICE, Color.red);
        Facade.Instance.SendNotification(Notifications.UPDATE_GOLD);
    }

    private int hitNum;

    public List<IceSlot> Slots;
    public void OnBtnClick() {
        // HasClick, reset by Show, limits each opening to one spin.
        if (HasClick) {
            return;
        }

        // One-shot hook, cleared after it runs so it fires for a single spin.
        if (OnSlotBtnClickHandle != null) {
            OnSlotBtnClickHandle();
            OnSlotBtnClickHandle = null;
        }

        HasClick = true;
        // Pulls the handle to its last frame, then tweens it back to frame 0.
        Go.to(Handle, 0.3f, new GoTweenConfig()
                .intProp("currentFrame", Handle.frames - 1)
                .onComplete(c => {
                        Go.to(Handle, 0.3f, new GoTweenConfig().intProp("currentFrame", 0));
                }));


        int idx1 = -1;
        int idx2 = -1;
        int idx3 = -1;
        idx1 = Slots[0].StartRoll(-1);
        idx2 = Slots[1].StartRoll(-1);
        // Only the third reel's completion is awaited. One second after it, the popup hides and
        // the result is graded.
        idx3 = Slots[2].StartRoll(-1, () => {
                IceTimer.Start(1, 1, null, () => {
                        Hide();

                        // Three equal symbols win that symbol with hitNum 3. Otherwise, any gold
                        // symbol wins gold, with hitNum counting the gold symbols (0,2,0 gives 2).
                        // Anything else is a loss.
                        if (idx1 == idx2 && idx2 == idx3) {
                            StopIdx = idx1;
                            hitNum = 3;
                            ShowBannerReward(StopIdx);
                        } else if (idx1 == 0 || idx2 == 0 || idx3 == 0) {
                            hitNum = 0;
                            if (idx1 == 0) {
                                hitNum += 1;
                            }
                            if (idx2 == 0) {
                                hitNum += 1;
                            }
                            if (idx3 == 0) {
                                hitNum += 1;
                            }

                            StopIdx = GOLD_IDX;
                            ShowBannerReward(StopIdx);
                        } else {
                            StopIdx = -1;
                            ShowBannerReward(StopIdx);
                        }
                    }, true);
            });
    }   

    #region Reward

    public GameObject[] RewardItems;
    public UILabel RewardNum;
    public int[] RewardCount;
    public UILabel RewardLabel;

    private void ShowBannerReward(int idx) {
        CommonUtil.SetActiveRecursively(Banner.gameObject, true);
        CommonUtil.SetActiveSelf(Banner.parent.gameObject, true);

        int i = 0;
        foreach(GameObject item in RewardItems)
            item.SetActive(i++ == idx);

        int reward = 0;
        if (idx >= 0) {
            reward = RewardCount[idx];
            // Partial gold matches are scaled down. With RewardCount[0] = 500, one gold symbol
            // pays 50 and two pay 200, while three pay the full 500.
            if (StopIdx == GOLD_IDX) {
                if (hitNum == 1) {
                    reward = Mathf.RoundToInt(reward * .1f);
                }  else if (hitNum == 2) {
                    reward = Mathf.RoundToInt(reward * .4f);
                }
            }

            RewardNum.text = "+" + reward;
        } else {
            RewardNum.gameObject.SetActive(false);
        }
        // The no-prize label shows only on a loss.
        CommonUtil.SetActiveSelf(RewardLabel.gameObject, idx < 0);
        Banner.localScale = new Vector3(1, 0, 1);
        Banner.scaleTo(0.2f, Vector3.one).setOnCompleteHandler(c => {
                // The prize is credited one second after the banner finishes growing. The banner
                // then shrinks and hides the popup, and the save also stores the engine and wheel
                // counts.
                IceTimer.Start(1, 1, null, () => {
                        //YD//增加对应奖励
                        if (StopIdx == GOLD_IDX) {
                            LocalDB.gold += reward;
                            Facade.Instance.SendNotification(Notifications.UPDATE_GOLD);
						} else if (StopIdx == ENGINE_IDX) {
							LocalDB.engine ++;
                        } else if (StopIdx == WHEEL_IDX) {
                            LocalDB.wheel ++;
                        }

                        Banner.scaleTo(0.2f, new Vector3(1, 0, 1)).setOnCompleteHandler(cc => {
                                Hide();    
                            });
                       
                        //YD//保存
                        LocalDB.save();

                    }, true);
            });
    }

    #endregion
    /// <summary>
    /// The stored close callback runs one second after removal. It is then cleared so it fires
    /// once.
    /// </summary>
    public override void RemoveSelf() {
        _RemoveSelf();
        IceTimer.Start(1, 1, null, () => {
                if (onClose != null) {
                    onClose();
                    onClose = null;
                }
            }, true);
    }
}
