/// <summary>
/// Shows achievement rows and pays gold for reached ones. The first UpdateItems call clones one
/// hidden row template per achievement name, and later calls only refresh the rows. Update detects
/// a press or tap by checking whether the pointer's screen Y lies within half a row height of a
/// row's centre. A tap on an unclaimed row marks it reached, stores that in LocalDB and calls
/// receiveReward, which adds gold, saves and redraws.
/// </summary>
public class AchievementDlg : BasePopupUI
{
	public AchievementDlg()
	{
	}

	private readonly System.Collections.Generic.List<AchievementItem> items = new System.Collections.Generic.List<AchievementItem>();

	/// <summary>
	/// Vertical pointer travel between press and release, in screen pixels.
	/// </summary>
	private float mouseDisY;

	private float mouseDownY;

	/// <summary>
	/// Half the on-screen row spacing, which sets the vertical hit band around each row centre.
	/// </summary>
	private float itemHalfH;

	private UILabel gold;

	private void Start()
	{
		this.enabled = true;
	}

	private void Update()
	{
		if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Home))
		{
			IceEngine.Patterns.Facade.Instance.SendNotification(Notifications.SHOW_MAIN);
		}

		if (UnityEngine.Input.GetMouseButtonDown(0))
		{
			mouseDownY = UnityEngine.Input.mousePosition.y;
			AchievementItem achievementItem = null;
			float itemScreenY = 0.0f;
			// Only the first matching row from the end is scaled, because the method returns on
			// that hit.
			for (int index = this.items.Count - 1; index >= 0; --index)
			{
				achievementItem = this.items[index];
				itemScreenY = UnityEngine.Camera.mainCamera.WorldToScreenPoint(achievementItem.getTransPos()).y;

				if (mouseDownY > itemScreenY - itemHalfH && mouseDownY < itemScreenY + itemHalfH)
				{
					achievementItem.mouseDownScale();
					return;
				}
			}
		}
		else if (UnityEngine.Input.GetMouseButtonUp(0))
		{
			float mouseUpY = UnityEngine.Input.mousePosition.y;
			mouseDisY = mouseUpY - mouseDownY;
			// Movement under 10 pixels counts as a tap rather than a drag. For example, a press at
			// y 300 and a release at y 304 gives a distance of 4, so it is a tap.
			bool isTap = System.Math.Abs(mouseDisY) < 10.0;
			AchievementItem achievementItem = null;
			float itemScreenY = 0.0f;
			for (int index = items.Count - 1; index >= 0; --index)
			{
				achievementItem = this.items[index];
				// Every row is restored on release, even after a drag.
				achievementItem.mouseUpScale();
				if (isTap)
				{
					itemScreenY = UnityEngine.Camera.mainCamera.WorldToScreenPoint(achievementItem.getTransPos()).y;
					//松手
					if (mouseUpY > itemScreenY - itemHalfH && mouseUpY < itemScreenY + itemHalfH && LocalDB.IsAchievementNotReceived(achievementItem.idx - 1))
					{
						achievementItem.valid = Global.ACHIEVEMENT_REACHED;
						LocalDB.setAchievementValid(achievementItem.idx - 1, Global.ACHIEVEMENT_REACHED);
						receiveReward(achievementItem.idx - 1);
					}
				}
			}
		}
	}

	public override void Show()
	{
		base.Show();
		UpdateItems();
		UpdateGold();
		this.enabled = true;
	}

	public void UpdateItems()
	{
		UnityEngine.Transform transform = this.transform;
		UnityEngine.GameObject itemTemplate = transform.Find("Panel/Item").gameObject;
		itemTemplate.SetActiveRecursively(false);

		//初始化
		if (this.gold == null)
		{
			this.gold = transform.Find("Gold").GetComponent<UILabel>();
			IceItemContainer container = transform.Find("Panel/Content").GetComponent<IceItemContainer>();
			container.ClearAllItems();
			AchievementItem achievementItem = null;

			for (int index = 1; index <= Global.ACHIEVEMENT_NAMES.Length; ++index)
			{
				achievementItem = new AchievementItem(((UnityEngine.GameObject)UnityEngine.Object.Instantiate(itemTemplate)).transform);
				achievementItem.parent = container.transform;
				achievementItem.idx = index;
				this.items.Add(achievementItem);
			}

			container.sortByName = true;
			container.Reposition();
			// Needs at least two rows. For example, centres at y 400 and 300 give itemHalfH = 50.
			this.itemHalfH = (float)(System.Math.Abs(UnityEngine.Camera.mainCamera.WorldToScreenPoint(items[0].getTransPos()).y - UnityEngine.Camera.mainCamera.WorldToScreenPoint(items[1].getTransPos()).y) / 2.0);
		}
		else
		{
			for (int index = this.items.Count - 1; index >= 0; --index)
				items[index].Show();
		}
	}

	public void UpdateGold()
	{
		// Before the first UpdateItems call there is no label, so nothing is drawn.
		if (this.gold == null)
			return;

		this.gold.text = "$" + LocalDB.gold.ToString();
	}

	private void OnClick()
	{
		IceEngine.Interfaces.IFacade instance = IceEngine.Patterns.Facade.Instance;
		SoundManager.PlaySound((int)Global.MAIN_MENU_SOUND.click, -1f, false, 0f);
		UnityEngine.GameObject gameObject = UICamera.lastHit.collider.gameObject;
		// The click sound plays for any hit, but only BackBtn returns to the main screen.
		if (!gameObject.name.Equals("BackBtn"))
			return;
		instance.SendNotification(Notifications.SHOW_MAIN);
		Hide();
	}

	public override void RemoveSelf()
	{
		base.RemoveSelf();
		IceEngine.Patterns.Facade.Instance.SendNotification(Notifications.SHOW_MAIN);
		this.enabled = false;
	}

	private void receiveReward(int idx)
	{
		LocalDB.gold += Global.ACHIEVEMENT_GOLD[idx];
		LocalDB.save();
		UpdateGold();
		// Refreshes the rows so the claimed row shows its new state.
		UpdateItems();
		PopupText.Instance.Show("$+" + Global.ACHIEVEMENT_GOLD[idx], UnityEngine.Color.yellow);
	}
}
