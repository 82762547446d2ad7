/*
 * Runs a reward popup: it grows in vertically, rolls a slot, then collapses and gives the player
 * car the item the slot landed on. Show starts the star effects and the scale-in, and showComplete
 * starts the roll. The roll's end callback schedules the collapse, Hide and the item use one
 * second later.
 */
using UnityEngine;
using IceEngine.Utils;
using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Timer;

public class RewardDlg:BasePopupUI
{
    /// <summary>
    /// StartRoll's return value indexes this array, so a stop index must lie between 0 and 4.
    /// </summary>
    private readonly int[] itemIds = new int[] { Global.ITEM_AMMOBOX, Global.ITEM_MEDICINE, Global.ITEM_MISSILE, Global.ITEM_NITRO, Global.ITEM_SUPERNITRO };
    public IceSlot slotItem;
    private GameObject starExpo;
    int StopIdx;

	void Start()
    {
		enabled=false;
	}

    public override void Show()
    {
        base.Show();
        if (starExpo == null)
        {
            starExpo = transform.Find("StarExpo").gameObject;
        }

        // Triggers a gather-star effect at the popup's position three times on a half-second
        // timer.
        IceTimer.Start(0.5f, 3, delegate
        {
			 GameUI.Instance.effect.ShowGatherStar2(transform.position);
        }, null, true);
        slotItem.gameObject.SetActiveRecursively(false);
        // The popup starts with zero height and scales to full size over half a second; the slot
        // appears only after that.
        transform.localScale = new Vector3(1, 0, 1);
        transform.scaleTo(0.5f, Vector3.one).setOnCompleteHandler(delegate(AbstractGoTween c) { showComplete(); });
    }

    private void showComplete()
    {
        CommonUtil.SetActiveRecursively(slotItem.gameObject,true);
        IceTimer.Start(2.0f, 1, delegate { CommonUtil.SetActiveRecursively(starExpo,false); }, null, true);
        StopIdx = slotItem.StartRoll(60, delegate
        {
            IceTimer.Start(1.0f,1, delegate
            {
                slotItem.gameObject.SetActiveRecursively(false);
                transform.scaleTo(0.5f, new Vector3(1, 0, 1))
                    .setOnCompleteHandler(delegate(AbstractGoTween cc) { Hide(); });
                // A negative stop index or a missing player car skips the reward. The popup still
                // collapses and hides.
                if (StopIdx >= 0 && PlayerCar.instance != null)
                {
                    PlayerCar.instance.UseItem(itemIds[StopIdx]);
                }
            }, null, true);
        });
    }
}
