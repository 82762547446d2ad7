/*
 * Runs the main menu screen: setup, a staggered button intro and routing of button clicks. Start
 * registers the global key and popup-camera handlers and hooks the payment and free-gold events.
 * It also caches the button transforms and records each one's layout position in originPosition.
 * Show pushes the title and buttons away from those positions, and ShowBtns tweens them back one
 * after another, so Start must run before the first Show. OnClick reads the name of the collider
 * the UI camera last hit and turns it into a notification through Facade or a direct IvyFacade
 * call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IceEngine.Utils;
using IceEngine.Patterns;
using IceEngine.Interfaces;
using IceEngine.Timer;
using IceMediator;
using Random = UnityEngine.Random;
public class MainMenu : BaseUI
{
	
	/// <summary>
	/// Layout positions recorded once in Start; ShowBtns tweens each button back to its entry here.
	/// Dictionary.Add throws on a duplicate key, so each transform must be added exactly once.
	/// </summary>
	private Dictionary<Transform,Vector3> originPosition=new Dictionary<Transform,Vector3>();
	private Vector3 titleScale;
	private Transform title,help,rate,rank,achievement,play,more,shop,free,google,settings;
	private GameObject EffectGen;
	public SceneRun scenes;
	
	//Payment Successful
	static void OnPaymentSuccess(int billingId, string data)
	{
		Debug.Log("OnPaymentSuccess id = "+billingId);
		Facade.Instance.SendNotification(Notifications.RECEIVE_PAYMENT_SUCCESS,billingId);
	}
	
	static void GetFreeCoin(int gold)
	{
		// Zero or negative amounts are ignored. A positive amount is added and saved before the
		// notification is sent, so listeners already read the new gold total.
		if(gold>0)
		{
			LocalDB.gold += gold;
			LocalDB.save();
			Facade.Instance.SendNotification(Notifications.GET_FREE_GOLD,gold);
		}
	}
	
	void Awake()
	{
		IvyFacade.Instance.Init();
		BasePopupUI.Reset();
	}
	
	/// <summary>
	/// Popups get the back key first. Only when none of them handles it, and the loaded scene is
	/// Main or Splash, does the key lead to OnQuit.
	/// </summary>
	static void OnGlobalUpdate()
	{
		if(Input.GetKeyDown(KeyCode.Escape)||Input.GetKeyDown(KeyCode.Home))
		{
			if(!BasePopupUI.OnBackCommand())
			{
				if(Application.loadedLevelName=="Main"||Application.loadedLevelName=="Splash")
				{
				    Debug.Log("Show Taltetix Exit Ad");
					IvyFacade.Instance.OnQuit();
				}
			}
		}
	}

    protected override void Start()
    {
		Global.CheckPerformanceLevel();
		IceTimer.AddUpdateHandler(OnGlobalUpdate);
		IceTimer.AddFixedUpdateHandler(BasePopupUI.SetUICamera);
		LocalDB.Init();

		if (IvyFacade.Instance.HasFreeCoin())
		{
			// Removing the handler before adding it keeps a single subscription even if Start runs
			// again. The handlers are static, so removal matches across instances.
			FacadeListener.GetFreeGoldSuccessEvent -= GetFreeCoin;
			FacadeListener.GetFreeGoldSuccessEvent += GetFreeCoin;	
		}
		FacadeListener.PaymentSuccessEvent -= OnPaymentSuccess;
		FacadeListener.PaymentSuccessEvent += OnPaymentSuccess;
		
		Application.targetFrameRate = Global.FRAME_RATE;
		ShowBanner();
		
		Transform trans = transform;
		EffectGen = GameObject.Find("Move/EffectGen").gameObject;
		title = trans.Find("Title");
		titleScale = title.localScale;
		achievement = trans.Find("Achievement");
		rank = trans.Find("Rank");
		help=trans.Find("Help");
		settings=trans.Find("Settings");
		play = trans.Find("Play");
		rate = trans.Find("Rate");
		more = trans.Find("More");
		// The integer overload of Random.Range excludes its maximum, so the label shows a value
		// from 1 to 9.
		more.GetComponentInChildren<UILabel>().text = Random.Range(1,10).ToString();
		free = trans.Find("Free");
		google= trans.Find("Google");
		shop= trans.Find("Shop");
		Destroy(shop.gameObject);
		Destroy(google.gameObject);
		
		// The Free button is shown only while IvyFacade reports a free coin offer, the same check
		// that gates the free-gold event subscription above.
		CommonUtil.SetActiveRecursively(free.gameObject,IvyFacade.Instance.HasFreeCoin());
        
		originPosition.Add(achievement,achievement.localPosition);
		originPosition.Add(rank,rank.localPosition);
		originPosition.Add(help,help.localPosition);
		originPosition.Add(settings,settings.localPosition);
		originPosition.Add(play,play.localPosition);
		originPosition.Add(rate,rate.localPosition);
		originPosition.Add(more,more.localPosition);
		originPosition.Add(free,free.localPosition);

		// The hand pointer for both first-time achievement keys points 30 units above the
		// achievement button. For example, a button at y=120 puts the pointer at y=150.
		Vector3 pos = achievement.localPosition;
		pos.y += 30;
		HandPointer.Positions[LocalDB.FIRST_OPEN_ACHIEVEMENT] = pos;
		HandPointer.Positions[LocalDB.FIRST_GET_ACHIEVEMENT] = pos;

        Facade.Instance.RegisterMediator(new UIMediator());
    }

	void OnDestroy()
	{
		// Saves LocalDB when the menu object is destroyed, in addition to the save in GetFreeCoin.
		LocalDB.save();
	}
	
    public override void Show()
    {
        scenes.Show();

        base.Show();
        // The effect generator runs only when the performance level is high.
        EffectGen.SetActiveRecursively(Global.PF_LV==Global.PL_HIGH);
		// The title starts at three times its size and settles back to its stored scale over one
		// second with an elastic ease.
		title.localScale = titleScale*3;
		Go.to(title,1,new GoTweenConfig().scale(titleScale,false).setEaseType(GoEaseType.ElasticOut));

        Vector3 pos;
        //achievement
		pos = achievement.localPosition;
		// Offsets that ShowBtns later undoes: most buttons drop 70 units, Play drops 90, More
		// rises 50, and Free moves 200 left and 200 up. For example, Play at y=-100 starts at
		// y=-190 and tweens back to -100.
		pos.y-=70;
        achievement.localPosition = pos;

        //rank
		pos = rank.localPosition;
		pos.y -= 70;
        rank.localPosition = pos;

        //help
		pos = help.localPosition;
		pos.y -= 70;
        help.localPosition = pos;

		//settings
		pos=settings.localPosition;
		pos.y -= 70;
		settings.localPosition=pos;

        //play
		pos = play.localPosition;
		pos.y -= 90;
        play.localPosition = pos;


        //rate
		pos = rate.localPosition;
		pos.y -= 70;
        rate.localPosition = pos;

        //more
		pos = more.localPosition;
		pos.y += 50;
        more.localPosition = pos;

        //free
		pos = free.localPosition;
		pos.x-=200;
		pos.y+=200;
        free.localPosition = pos;
        // The buttons begin returning 0.4 seconds after Show.
        IceTimer.Start(0.4f, 1, ShowBtns,null,true);				

		enabled=true;
    }

    public override void Hide()
    {
        base.Hide();
		scenes.Hide();
    }

    private void ShowBtns()
    {
        {
			// Delays are measured from the start of ShowBtns: Rate at 0, Achievement, Free and
			// More at 0.06, Rank at 0.12, Help at 0.18, Settings at 0.24 and Play at 0.3. Most
			// moves take 0.15 seconds, Free takes 0.8 and More 0.5.
			rate.localPositionTo(0.15f, originPosition[rate]);
            IceTimer.Start(0.06f, 1, delegate
            {
				achievement.localPositionTo(0.15f, originPosition[achievement]);
                //free
				free.localPositionTo(0.8f, originPosition[free]);
                //more
				more.localPositionTo(0.5f, originPosition[more]);
            }, null, true);

            IceTimer.Start(0.12f, 1, delegate
            {
				rank.localPositionTo(0.15f, originPosition[rank]);
            }, null, true);

			IceTimer.Start(0.18f, 1, delegate
            {
				help.localPositionTo(0.15f, originPosition[help]);
            }, null, true);

			IceTimer.Start(0.24f, 1, delegate
            {
				settings.localPositionTo(0.15f, originPosition[settings]);
            }, null, true);

            IceTimer.Start(0.3f, 1, delegate
            {
				play.localPositionTo(0.15f, originPosition[play]);

				// The achievement hand appears after Play lands, and only while the first-open
				// flag is still set.
				if(LocalDB.GetFirst(LocalDB.FIRST_OPEN_ACHIEVEMENT))
				{
					Facade.Instance.SendNotification(Notifications.SHOW_HAND, LocalDB.FIRST_OPEN_ACHIEVEMENT);
				}
            }, null, true);
        }
    }
	public void ShowBanner()
	{
		IvyFacade.Instance.ShowAd(AD_MODE.Picture, AD_POS.MID_404);
	}
	
	private void OnClick()
	{
		IFacade facade = Facade.Instance;
		SoundManager.PlaySound((int)Global.MAIN_MENU_SOUND.click);
		Facade.Instance.SendNotification(Notifications.HIDE_HAND);
        // The target is the object whose collider UICamera hit last. A name with no case still
        // plays the click sound and hides the hand.
        GameObject obj = UICamera.lastHit.collider.gameObject;
        switch (obj.name)
        {
			case "Play":
        		facade.SendNotification(Notifications.SHOW_SELECT_CAR);
            	// Only Play also hides the menu; the other cases leave it up behind whatever they
            	// open.
            	Hide();
				break;
			case "Help":
				facade.SendNotification(Notifications.SHOW_HELP);
				break;
			case "More":
    			if (IvyConf.moreOn)
        		{
          			IvyFacade.Instance.ShowMoreGame(true);
        		}
				break;
			case "Rank":
				facade.SendNotification(Notifications.SHOW_RANK);
				break;
			case "Rate":
				facade.SendNotification(Notifications.SHOW_RATE);
				break;
			case "Achievement":
				// Clearing the first-open flag here stops ShowBtns from showing the achievement
				// hand on later visits.
				if(LocalDB.GetFirst(LocalDB.FIRST_OPEN_ACHIEVEMENT))
				{
					LocalDB.SetFirst(LocalDB.FIRST_OPEN_ACHIEVEMENT);
				}
				facade.SendNotification(Notifications.SHOW_ACHIEVEMENT);
				break;
			case "Settings":
				facade.SendNotification(Notifications.SHOW_SETTINGS);
				break;
			case "Shop":
				facade.SendNotification(Notifications.SHOW_SHOP);
				break;
			case "Free":
				facade.SendNotification(Notifications.SHOW_FREE);
				break;
			case "Google":
				IvyFacade.Instance.SignIn (null, null);
				break;
        }
	}
}
