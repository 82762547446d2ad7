/*
 * Runs a four-page help dialog: the side buttons step the page, and when a drag on the scroll
 * panel comes to rest, Update snaps the content to the nearest page. The idx setter tweens there
 * and bounces past the first or last page before settling. Escape, Home and closing all return to
 * the main menu.
 */
using UnityEngine;
using System;
using IceEngine.Timer;
using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Utils;

public class HelpDlg : BasePopupUI {
	private int _idx = 0;
	private IceScrollPanel panel;
	private float contentLastX;
	private bool idxUpdated = false;
	
	public Transform content;
	public float moveStep;

	void Start () {
		enabled = true;
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home)) {	
			Facade.Instance.SendNotification(Notifications.SHOW_MAIN);
		}	
		
		if(panel != null) {
			float x = panel.S_X;
			// The panel counts as at rest when its x has not moved since the last frame;
			// idxUpdated makes the snap happen only once per rest.
			if(Mathf.Approximately(Math.Abs(x - contentLastX), 0)) {
				// The page number is -x / moveStep, rounded to the nearest page; a rest right of the
				// first page gives a negative one, which springs back to page zero.
				int idx = (int)Math.Round(-x / moveStep);
				if(!idxUpdated) {
					idxUpdated = true;
					this.idx = idx;
				}
			} else {
				idxUpdated = false;
			}
			contentLastX = x;
		}
	}
	
	public override void Show() {
		base.Show();
		enabled = true;
		if(panel == null) {
			panel = transform.Find("Panel").GetComponent<IceScrollPanel>();
		}
	}
	
	public override void RemoveSelf() {
		base.RemoveSelf();
		Facade.Instance.SendNotification(Notifications.SHOW_MAIN);
	}
	
	private int idx {
		get {
			return _idx;
		}
		
		set {
			Vector3 np = content.localPosition;
			Go.killAllTweensWithTarget(content);	
			if(value < 0) {
				_idx = 0;
				np.x = moveStep * 0.5f;
				content.localPositionTo(0.3f, np).setOnCompleteHandler((c) => {
					content.localPositionTo(0.2f, Vector3.zero);
				});
			} else if(value > 3) {
				_idx = 3;
				np.x = -moveStep * 3.5f;
				content.localPositionTo(0.3f, np).setOnCompleteHandler((c) => {
					np.x = -moveStep * 3f;
					content.localPositionTo(0.2f, np);
				});
			} else {
				_idx = value;
				// With a moveStep of 400, page 2 sits at x = -800.
				np.x = -_idx * moveStep;
				content.localPositionTo(0.3f, np);
			}
		}
	}
	
	private void OnClick() {
	    IFacade facade = Facade.Instance;
		SoundManager.PlaySound((int)Global.MAIN_MENU_SOUND.click, -1f, false, 0f);
		string name = UICamera.lastHit.collider.gameObject.name;
		switch(name) {
		case "BackBtn":
			facade.SendNotification(Notifications.HIDE_HELP);
			break;
			
		case "LeftBtn":
			--idx;
			break;
			
		case "RightBtn":
			++idx;
			break;
		}
	}
}
