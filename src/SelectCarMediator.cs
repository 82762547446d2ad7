using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using IceEngine.Interfaces;
using IceEngine.Patterns;


/// <summary>
/// Routes notifications for the car-selection screen to its dialog and to the shared popups below
/// the Popup root.
/// </summary>
public class SelectCarMediator : Mediator {
	
	Loading loading;
	NotEnoughGoldDlg notEnoughGoldDlg;
	SelectCarDlg selectCar;
	AchievementPopup achievementPopup;
	HandPointer hand;
	FreeDlg free;
	
	ShopDlg shop;
	
	SlotDlg slot;
	
	UIPanel popup;
    
    public SelectCarMediator() { }

    public override void OnRegister()
    {		
		selectCar = GameObject.Find("/UI/Camera/Anchor/SelectCar").GetComponent<SelectCarDlg>();
		popup =  GameObject.Find("Popup").GetComponent<UIPanel>();
		var trans = GameObject.Find("/Popup/Camera/Anchor/Panel").transform;
				
		loading = trans.Find ( "Loading" ).GetComponent <Loading>();
		
		notEnoughGoldDlg = trans.Find ( "NotEnoughGoldDlg" ).GetComponent <NotEnoughGoldDlg>();
		
		achievementPopup = trans.Find ( "AchievementPopup" ).GetComponent <AchievementPopup>();	
		
		hand = trans.Find ( "Hand" ).GetComponent <HandPointer>();
		shop = trans.Find ( "ShopDlg" ).GetComponent <ShopDlg>();
		
		slot = trans.Find ( "Slot" ).GetComponent <SlotDlg>();
		free = trans.Find ( "FreeDlg" ).GetComponent <FreeDlg>();
		
		// Each popup is looked up while active and then taken out of view until it is asked for.
		notEnoughGoldDlg.RemoveSelf ();
		loading.RemoveSelf ();
		achievementPopup.RemoveSelf ();
		
		hand.RemoveSelf ();
		shop.RemoveSelf ();
		slot.RemoveSelf ();
		
		free.RemoveSelf ();
    }
    
    /// <summary>
    /// Only names in this list reach HandleNotification.
    /// </summary>
    public override IList<int> ListNotificationInterests()
    {
        List<int> list = new List<int>();
        list.Add(Napoleon.ENTER_SELECTCAR);
        list.Add(Napoleon.EXIT_SELECTCAR);
        list.Add(Napoleon.NOTENOUGHGOLD);
        list.Add(Napoleon.NOTENOUGHSTUFF);
        list.Add(Napoleon.UNAVALIABLE);
        list.Add(Napoleon.UNLOCKED);
        list.Add(Napoleon.PLAY);
		list.Add (Napoleon.CLOSE);
		
		list.Add(Napoleon.SHOW_HAND);
		list.Add(Napoleon.SHOW_HAND_NOANIM);
		list.Add(Napoleon.HIDE_HAND);
		list.Add (Napoleon.SHOW_SHOP);
		list.Add (Napoleon.SHOW_SLOT);
		
		list.Add (Napoleon.UPDATE_GOLD);
		
		list.Add ( Napoleon.HIDE_ALL_UI );
		
		list.Add ( Napoleon.GOT_MESSAGE );
		
		list.Add ( Napoleon.RECEIVE_PAYMENT );
		
		list.Add ( Napoleon.RECEIVE_PAYMENT_FAIL );
		
		list.Add ( Napoleon.GOT_FREE_COIN );
		list.Add ( Napoleon.FREE );
		
        return list;
    }
	
    public override void HandleNotification(INotification notification)
    {
        int type = notification.Name;
        object data = notification.Body;
		Action clickOK = notification.Action;
        switch (type)
        {
            case Napoleon.ENTER_SELECTCAR:
				selectCar.Show();
                break;
            case Napoleon.EXIT_SELECTCAR:
				selectCar.Hide();
                break;
            case Napoleon.PLAY:
				// The mediator is removed before the scene changes so it stops receiving
				// notifications.
				Facade.Instance.RemoveMediator(MediatorName);
				selectCar.Hide();
				loading.Load ( "Game" );
                break;
            case Napoleon.NOTENOUGHGOLD:
				notEnoughGoldDlg.Show();
                break;
            case Napoleon.NOTENOUGHSTUFF:
                notEnoughGoldDlg.Show("You need to collect more\n engine or wheel stuffs.");
                break;
            case Napoleon.UNAVALIABLE:
                notEnoughGoldDlg.Show("You need to unlock the\n previous car first.");
                break;
			// This case handles ADD_ACHIEVEMENT, which is not in the interest list above.
			case Napoleon.ADD_ACHIEVEMENT:
				achievementPopup.Show((int)notification.Body);
				break;
			case Napoleon.CLOSE:
				Facade.Instance.RemoveMediator(MediatorName);
				loading.Load ("Main");
                break;
			case Napoleon.SHOW_HAND:
				hand.Show((int)data, true);
				break;
			case Napoleon.SHOW_HAND_NOANIM:
				hand.Show((int)data, false);
				break;
			case Napoleon.HIDE_HAND:
				hand.Hide ();
				break;
			case Napoleon.SHOW_SHOP:
				shop.Show ();
				break;
			case Napoleon.RECEIVE_PAYMENT:
				shop.ReceivePayment((int)data);
				break;
			case Napoleon.RECEIVE_PAYMENT_FAIL:
				shop.ReceivePaymentFail();
				break;
			case Napoleon.UPDATE_GOLD:
				// Only visible screens are refreshed; hidden ones load the gold total again when
				// shown.
				if(shop.gameObject.active) {
					shop.UpdateGold();
				}
				if(selectCar.gameObject.active) {
					selectCar.UpdateGold();
				}
				break;
			case Napoleon.SHOW_SLOT:
				slot.Show(clickOK);
				break;
			case Napoleon.HIDE_ALL_UI:
				// Back does nothing while the slot dialog is open.
				if(slot.gameObject.active == true) {
					return;
				}
				
				if(UIWidget.list.size > 0) {
					// A copy of the list is walked because a Hide call can change the widget list;
					// each widget's nearest Hide handler closes it.
					foreach(UIWidget widget in UIWidget.list.ToArray()) {
						if(widget != null) {
							widget.SendMessageUpwards("Hide", SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				else {
					// With no widget open, back leaves the selection screen.
					selectCar.Hide ();
				}
				break;
			case Napoleon.GOT_MESSAGE:
				notEnoughGoldDlg.Show((string)data, Color.yellow);
				break;
			case Napoleon.GOT_FREE_COIN:
				notEnoughGoldDlg.Show("You have got $" + data + " free coins.", Color.yellow);
				break;
			case Napoleon.FREE:
				free.Show();
				break;
        }
    }
}
