using UnityEngine;
using IceEngine.Patterns;

/// <summary>
/// Controls the pause dialog's ad banner and its RESUME, MENU and RESTART choices. showCompleted
/// stays false until the banner has finished scaling in after the open animation, and Hide does
/// nothing before then.
/// </summary>
public class PauseDlg:ConfirmDlg
{
	protected Transform adBanner;
	private bool showCompleted;
	
    public override void Show()
    {
		showCompleted=false;
		if(adBanner==null)
		{
			adBanner = transform.Find("AdBanner");
		}
        // The banner starts at zero width and scales to full size in ShowComplete.
        adBanner.localScale=new Vector3(0,1,1);
        // Refreshes the shown gold from LocalDB each time the dialog opens.
        GameUI.Instance.Gold = LocalDB.gold;
        base.Show();
    }
	
	protected override void ShowComplete (AbstractGoTween c)
	{
		adBanner.scaleTo(0.2f,Vector3.one).setOnCompleteHandler(delegate(AbstractGoTween cc)
        {
            showCompleted = true;
        });		
	}	
	
	public override void Hide ()
	{
		if(!showCompleted)return;
		adBanner.scaleTo(0.1f,new Vector3(0,1,1));
		base.Hide ();
	}

    protected override void OnClick(string name)
    {
        var facade = Facade.Instance;
        switch (name)
        {
            case "RESUME":
                facade.SendNotification(Notifications.RESUME_GAME);
                this.Hide();
                break;
            case "MENU":
                // MENU deactivates the whole parent hierarchy directly and does not go through
                // Hide or its showCompleted guard.
                this.transform.parent.gameObject.SetActiveRecursively(false);
                facade.SendNotification(Notifications.SHOW_MAIN);
                break;
            case "RESTART":
                this.Hide();
                facade.SendNotification(Notifications.RESTART_GAME);
                break;
            case "AdBanner":
                IvyFacade.Instance.ShowMoreGame(true);
                break;
        }
    }
}
