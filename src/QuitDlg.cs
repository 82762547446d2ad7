using UnityEngine;
 

/// <summary>
/// Quit dialog whose Show does not open the dialog but calls IvyFacade.OnQuit. Both confirm and the
/// exit button close the application, and the more button opens more games only when IvyConf.moreOn
/// is set.
/// </summary>
public class QuitDlg:ConfirmDlg
{
	public override void Show()
	{
		IvyFacade.Instance.OnQuit();
	}

    protected override void OnConfirm()
    {
        Application.Quit();
    }
	
	protected void OnExit()
	{
		Application.Quit();
	}

    protected override void OnClick(string name)
    {
        switch (name)
        {
            case "exitBtn":
			    OnExit();
                break;
			case "moreBtn":
			    if (IvyConf.moreOn)
        		{
          			IvyFacade.Instance.ShowMoreGame(true);
        		}
               break;
        }
    }
}
