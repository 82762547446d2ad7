using UnityEngine;
using IceEngine.Utils;
using IceEngine.Interfaces;
using IceEngine.Patterns;

public class OverDlg:PauseDlg
{
	Transform panel,distanceBar,scoreBar,bestScoreBar;
	float panelWidth;
	Vector3 originPanelPosition;
	UIInput submit;
	UILabel score,best,distance;

    public override void Show()
    {
        base.Show();
		IvyFacade.Instance.ShowAd(AD_MODE.Top, AD_POS.TOP_102);
		
		// panelWidth starts at zero, so this lookup block runs on the first Show only and caches
		// the panel, input field, bars and labels.
		if(panelWidth<=0)
		{
		    panel = content.Find("Panel");
		    // A world position, matching the position tweens in ShowSubmit and HideSubmit.
		    originPanelPosition = panel.position;
		    panelWidth = panel.GetComponent<BoxCollider>().bounds.size.x;
		    submit = panel.Find("SubmitPanel").Find("Input").GetComponent<UIInput>();
		    scoreBar=transform.Find("Score");
			distanceBar=transform.Find("Distance");
			bestScoreBar = transform.Find("BestScore");
			score = scoreBar.Find("Num").GetComponent<UILabel>();
			best = bestScoreBar.Find("Num").GetComponent<UILabel>();
			distance = distanceBar.Find("Num").GetComponent<UILabel>();
		}
		panel.localPosition = Vector3.zero;
		
		// The score and distance bars start 800 units to the right and the best-score bar 800 to
		// the left; ShowComplete slides all three to x=0.
		Vector3 pos = scoreBar.localPosition;
		pos.x = 800;
		scoreBar.localPosition = pos;
		pos = distanceBar.localPosition;
		pos.x = 800;
		distanceBar.localPosition = pos;
		pos = bestScoreBar.localPosition;
		pos.x = -800;
		bestScoreBar.localPosition = pos;
		
		submit.text = LocalDB.userName;
		
		score.text=((int)Global.SCORE).ToString();
		// The label is filled before the record is updated, so it shows the previous best. With a
		// best of 120 and a score of 150, the label reads 120 and bestScore becomes 150.
		best.text=LocalDB.bestScore.ToString();
		if (Global.SCORE > LocalDB.bestScore)
		{
			LocalDB.bestScore = (int)Global.SCORE;
		}
		distance.text=((int)Global.DISTANCE).ToString();		
    }
	
	protected override void ShowComplete(AbstractGoTween c)
	{
		// The base call starts the ad banner scale-in that PauseDlg waits on before it allows
		// Hide.
		base.ShowComplete(c);
		Vector3 pos=scoreBar.localPosition;
		pos.x = 0;
		Go.to(scoreBar,0.4f,new GoTweenConfig().localPosition(pos,false).setEaseType(GoEaseType.BackOut));
		
		pos=distanceBar.localPosition;
		pos.x=0;
		Go.to(distanceBar,0.4f,new GoTweenConfig().localPosition(pos,false).setEaseType(GoEaseType.BackOut));
		
		pos=bestScoreBar.localPosition;
		pos.x=0;
		Go.to(bestScoreBar,0.4f,new GoTweenConfig().localPosition(pos,false).setEaseType(GoEaseType.BackOut));		
	}
	
	public override void Hide()
	{
		base.Hide();
		Vector3 pos=scoreBar.localPosition;
		pos.x=800;
		scoreBar.localPositionTo(0.3f,pos);
		pos=distanceBar.localPosition;
		pos.x=800;
		distanceBar.localPositionTo(0.3f,pos);
		pos = bestScoreBar.localPosition;
		pos.x=-800;
		bestScoreBar.localPositionTo(0.3f,pos);			
	}
	
	protected override void OnBack()
	{
		base.OnBack();
		Facade.Instance.SendNotification(Notifications.SHOW_MAIN);
	}

    protected override void OnClick(string name)
    {
        IFacade facade = Facade.Instance;
        switch (name)
        {
            case "MENU":
                facade.SendNotification(Notifications.SHOW_MAIN);
                break;
            case "RESTART":
				Hide();
                facade.SendNotification(Notifications.RESTART_GAME);
                break;
            case "SUBMIT":
				// An authorised player submits with a null name. Otherwise the name panel slides
				// into view, and the confirm button then commits the typed name.
				if (IvyFacade.Instance.HasAuthorised())
				{
					LocalDB.addScore(null, (int)Global.SCORE);			
				}
				else
				{
					ShowSubmit();
				}	
				break;
			case "AdBanner":
				IvyFacade.Instance.ShowMoreGame(true);
				break;
        }
    }
	
	protected override void OnConfirm()
	{
		Commit();
	}
	
	protected override void OnCancel()
	{
		HideSubmit();
	}
	
	void ShowSubmit()
	{
		Vector3 pos=originPanelPosition;
		// Shifts the panel left by half its collider width from its cached world position.
		pos.x=-panelWidth*0.5f;
		Go.to(panel,0.3f,new GoTweenConfig().position(pos,false));
	}
	
	
	void HideSubmit()
	{
		Go.to(panel,0.3f,new GoTweenConfig().position(originPanelPosition,false));		

	}
	
	void Commit()
	{
		HideSubmit();
		string val=submit.text;
		// Null, empty or the placeholder text all submit as "YOUR NAME".
		LocalDB.addScore(val == "YOUR NAME" || val == string.Empty || val == null ? "YOUR NAME" : val, (int)Global.SCORE);	
	}	
}
