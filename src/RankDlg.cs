using UnityEngine;
using System.Collections.Generic;
using IceEngine.Patterns;

/// <summary>
/// The saved scores, best first (LocalDB keeps rankList sorted): one row per entry, copied from the
/// template Panel/Item and stacked itemHeight apart below it. Rows are kept and reused.
/// </summary>
public class RankDlg : BasePopupUI {
	public float itemHeight = 40f;

	private Transform template;
	private readonly List<RankItem> items = new List<RankItem>();

	public override void Show() {
		base.Show();
		if(template == null) {
			template = transform.Find("Panel/Item");
		}
		template.gameObject.SetActiveRecursively(false);
		
		List<RankObj> list = LocalDB.rankList;
		for(int i = 0; i < list.Count; i++) {
			if(i == items.Count) {
				GameObject go = NGUITools.AddChild(template.parent.gameObject, template.gameObject);
				go.name = "Item" + (i + 1);
				go.transform.localPosition = template.localPosition + Vector3.down * itemHeight * i;
				items.Add(new RankItem(go.transform));
			}
			RankItem item = items[i];
			item.active = true;
			item.idx = i + 1;
			item.name = list[i].name;
			item.score = list[i].score;
		}
		// base.Show activated every row; rows past the list's end stay hidden.
		for(int i = list.Count; i < items.Count; i++) {
			items[i].active = false;
		}
	}
	
	public override void RemoveSelf() {
		base.RemoveSelf();
		Facade.Instance.SendNotification(Notifications.SHOW_MAIN);
	}
	
	private void OnClick() {
		SoundManager.PlaySound((int)Global.MAIN_MENU_SOUND.click, -1f, false, 0f);
		if(UICamera.lastHit.collider.gameObject.name == "BackBtn") {
			Facade.Instance.SendNotification(Notifications.HIDE_RANK);
		}
	}
}
