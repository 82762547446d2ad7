/*
 * Pops up a kill-count banner: it starts at y 100, stretched to 1.5 wide, and springs back to
 * normal size in half a second. It then fades out while rising to y 200 and removes itself.
 */
using UnityEngine;

public class KillBoard : BaseUI {

	public override void Show() {
		// The green part shrinks from 0.7843 toward 0 as kills approach 20, as in GameUI.ShowKill.
		Show("Kill +" + LocalDB.killedInARound, new Color(255f,  Mathf.Lerp(0.7843f, 0f, (float)LocalDB.killedInARound / 20f), 0));
	}

	public void Show(string str, Color color) {
		base.Show();
		
		Transform t = transform;
		if(label == null) {
			label = t.Find("Label").GetComponent<UILabel>();
			back = t.Find("Background").GetComponent<UISprite>();
		}
		// An earlier show's tweens are stopped, so their end does not remove this board.
		Go.killAllTweensWithTarget(t);
		Go.killAllTweensWithTarget(label);
		Go.killAllTweensWithTarget(back);
		
		label.alpha = 1;
		back.alpha = 1;
		label.text = str;
		label.color = color;

		t.localPosition = new Vector3(0, 100, 0);
		t.localScale = new Vector3(1.5f, 1f, 1f);
		Go.to(t, 0.5f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.ElasticOut).onComplete((c) => {
			Go.to(label, 0.8f, new GoTweenConfig().floatProp("alpha", 0));
			Go.to(back, 0.8f, new GoTweenConfig().floatProp("alpha", 0));
			t.localPositionTo(0.8f, new Vector3(0, 200, 0)).setOnCompleteHandler((cc) => {
				RemoveSelf();
			});
		}));
	}
	
	private UILabel label;
	private UISprite back;
}
