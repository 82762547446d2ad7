/*
 * Free-gold dialog with two social buttons and a free-coin button. Each social button opens its
 * page on every click but grants 1000 gold only on the first click, tracked by a flag kept in
 * LocalDB. The third button asks for free coins.
 */
using UnityEngine;
using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Utils;

public class FreeDlg : ConfirmDlg {
    public Transform FacebookBtn;
    public Transform TwitterBtn;

	public override void Show () {
		base.Show();
	    // Buttons that have already paid out open in their Checked state.
	    enableBtn(FacebookBtn, !LocalDB.ClickFacebook);
        enableBtn(TwitterBtn, !LocalDB.ClickTwitter);
	}	

    /// <summary>
    /// When enabled is true, UnChecked is shown and Checked is hidden; when false, the reverse.
    /// </summary>
    private void enableBtn(Transform btn, bool enabled)
    {
        CommonUtil.SetActiveRecursively(btn.Find("UnChecked").gameObject, enabled);
        CommonUtil.SetActiveRecursively(btn.Find("Checked").gameObject, !enabled);
    }

    protected override void OnClick(string name)
    {
        Debug.Log(name);
        switch (name)
        {
            case "FacebookBtn":
                Application.OpenURL("https://www.facebook.com/ExampleStudioGames");
                if (!LocalDB.ClickFacebook)
                {
                    LocalDB.ClickFacebook = true;
                    LocalDB.gold += 1000;
                    // Sends UPDATE_GOLD with the 1000 granted, and the flag set above stops a
                    // second grant.
                    Facade.Instance.SendNotification(Notifications.UPDATE_GOLD, 1000);
                    enableBtn(FacebookBtn,false);
                }
                break;
            case "TwitterBtn":
                Application.OpenURL("https://twitter.com/examplestudio");
                if (!LocalDB.ClickTwitter)
                {
                    LocalDB.ClickTwitter = true;
                    LocalDB.gold += 1000;
                    Facade.Instance.SendNotification(Notifications.UPDATE_GOLD, 1000);
                    enableBtn(TwitterBtn, false);
                }
                break;
            case "FreeBtn":
                IvyFacade.Instance.ShowFreeCoin();
                break;
        }
    }
}
