/*
 * Confirm opens IvyConf.voteUrl only when voting is on, then always hides.
 */
using UnityEngine;

public class RateDlg:ConfirmDlg
{
    protected override void OnConfirm()
    {
        if (IvyConf.voteOn)
        {
            Application.OpenURL(IvyConf.voteUrl);
        }
        this.Hide();
    }
}
