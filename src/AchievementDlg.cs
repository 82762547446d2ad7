public class AchievementDlg : BasePopupUI
{
	public AchievementDlg()
	{
	}

	private readonly System.Collections.Generic.List<AchievementItem> items = new System.Collections.Generic.List<AchievementItem>();

	private float mouseDisY;

	private float mouseDownY;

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
			IceEngine.Interfaces.IFacade instance = IceEngine.Patterns.Facade.Instance;
			((IceEngine.Interfaces.INotifier)instance).SendNotification(0);
		}

		if (UnityEngine.Input.GetMouseButtonDown(0))
		{
			mouseDownY = UnityEngine.Input.mousePosition.y;
			AchievementItem achievementItem = (AchievementItem)null;
			float num = 0.0f;
			for (int index = this.items.Count - 1; index >= 0; --index)
			{
				achievementItem = this.items[index];
				num = UnityEngine.Camera.mainCamera.WorldToScreenPoint(achievementItem.getTransPos()).y;

				// Only the vertical screen position is tested, and only the first matching row
				// from the end of the list is scaled.
				if (mouseDownY > num - itemHalfH && mouseDownY < num + itemHalfH)
				{
					achievementItem.mouseDownScale();
					return;
				}
			}
		}
		else if (UnityEngine.Input.GetMouseButtonUp(0))
		{
			float num1 = UnityEngine.Input.mousePosition.y;
			mouseDisY = num1 - mouseDownY;
			// A release more than 10 pixels above or below the press counts as a drag. Rows still
			// restore their scale, but nothing is claimed.
			bool flag = (double)System.Math.Abs(mouseDisY) < 10.0;
			AchievementItem achievementItem = (AchievementItem)null;
			float num2 = 0.0f;
			for (int index = items.Count - 1; index >= 0; --index)
			{
				achievementItem = this.items[index];
				achievementItem.mouseUpScale();
				if (flag)
				{
					num2 = UnityEngine.Camera.mainCamera.WorldToScreenPoint(achievementItem.getTransPos()).y;
					//松手
					if (num1 > num2 - itemHalfH && num1 < num2 + itemHalfH && LocalDB.IsAchievementNotReceived(achievementItem.idx - 1))
					{
						achievementItem.valid = 2;
						// Stored in both the row and LocalDB before the reward is paid.
						LocalDB.setAchievementValid(achievementItem.idx - 1, 2);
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
		UnityEngine.Transform transform = ((UnityEngine.Component)this).transform;
		UnityEngine.GameObject gameObject1 = ((UnityEngine.Component)transform.Find("Panel/Item")).gameObject;
		gameObject1.SetActiveRecursively(false);

		//初始化
		if ((UnityEngine.Object)this.gold == (UnityEngine.Object)null)
		{
			this.gold = ((UnityEngine.Component)transform.Find("Gold")).GetComponent<UILabel>();
			IceItemContainer component = ((UnityEngine.Component)transform.Find("Panel/Content")).GetComponent<IceItemContainer>();
			component.ClearAllItems();
			AchievementItem achievementItem = (AchievementItem)null;

			for (int index = 1; index <= Global.ACHIEVEMENT_NAMES.Length; ++index)
			{
				achievementItem = new AchievementItem(((UnityEngine.GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)gameObject1)).transform);
				achievementItem.parent = component.transform;
				// idx counts from 1, while LocalDB and the gold table are indexed from 0.
				achievementItem.idx = index;
				this.items.Add(achievementItem);
			}

			component.sortByName = true;
			component.Reposition();
			// Half the screen-space gap between the first two rows, measured after Reposition, so
			// at least two achievements are needed. For example, rows at y 400 and 340 give 30, so
			// the first row takes presses between 370 and 430.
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
		if ((UnityEngine.Object)this.gold == (UnityEngine.Object)null)
			return;

		this.gold.text = "$" + LocalDB.gold.ToString();
	}

	private void OnClick()
	{
		IceEngine.Interfaces.IFacade instance = IceEngine.Patterns.Facade.Instance;
		SoundManager.PlaySound(0, -1f, false, 0f);
		UnityEngine.GameObject gameObject = ((UnityEngine.Component)UICamera.lastHit.collider).gameObject;
		// Every click plays the sound, but only BackBtn closes the screen.
		if (!((UnityEngine.Object)gameObject).name.Equals("BackBtn"))
			return;
		((IceEngine.Interfaces.INotifier)instance).SendNotification(0);
		Hide();
	}

	public override void RemoveSelf()
	{
		base.RemoveSelf();
		IceEngine.Interfaces.IFacade instance = IceEngine.Patterns.Facade.Instance;
		((IceEngine.Interfaces.INotifier)instance).SendNotification(0);
		this.enabled = false;
	}

	private void receiveReward(int idx)
	{
		LocalDB.gold += Global.ACHIEVEMENT_GOLD[idx];
		LocalDB.save();
		UpdateGold();
		UpdateItems();
		PopupText.Instance.Show("$+" + Global.ACHIEVEMENT_GOLD[idx], UnityEngine.Color.yellow);
	}
}
