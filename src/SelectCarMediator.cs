/*
 * Connects notifications from the car selection screen to the popups and to scene loading.
 * OnRegister finds the SelectCarDlg and the popup dialogs by their paths in the scene and runs
 * RemoveSelf on each popup. ListNotificationInterests names the notifications to deliver, and
 * HandleNotification routes each one to a dialog method, passing on the body or action where one
 * is needed. Loading another scene first removes this mediator, so no further notifications reach
 * it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using IceEngine.Interfaces;
using IceEngine.Patterns;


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
		// Every popup is a child of the Panel under the Popup camera anchor, and is looked up by
		// child name.
		var trans = GameObject.Find("/Popup/Camera/Anchor/Panel").transform;
				
		loading = trans.Find ( "Loading" ).GetComponent <Loading>();
		
		notEnoughGoldDlg = trans.Find ( "NotEnoughGoldDlg" ).GetComponent <NotEnoughGoldDlg>();
		
		achievementPopup = trans.Find ( "AchievementPopup" ).GetComponent <AchievementPopup>();	
		
		hand = trans.Find ( "Hand" ).GetComponent <HandPointer>();
		shop = trans.Find ( "ShopDlg" ).GetComponent <ShopDlg>();
		
		slot = trans.Find ( "Slot" ).GetComponent <SlotDlg>();
		free = trans.Find ( "FreeDlg" ).GetComponent <FreeDlg>();
		
		notEnoughGoldDlg.RemoveSelf ();
		loading.RemoveSelf ();
		achievementPopup.RemoveSelf ();
		
		hand.RemoveSelf ();
		shop.RemoveSelf ();
		slot.RemoveSelf ();
		
		free.RemoveSelf ();
    }
    
    public override IList<int> ListNotificationInterests()
    {
        List<int> list = new List<int>();
        list.Add(Notifications.SHOW_SELECT_CAR);
        list.Add(Notifications.HIDE_SELECT_CAR);
        list.Add(Notifications.SHOW_NOT_ENOUGH_GOLD);
        list.Add(Notifications.NEED_MORE_ENGINE_OR_WHEEL);
        list.Add(Notifications.NEED_UNLOCK_PREV);
        list.Add(Notifications.SHOW_ACHIEVEMENT_POPUP);
        list.Add(Notifications.LOAD_GAME);
		list.Add (Notifications.SHOW_MAIN);
		
		list.Add(Notifications.SHOW_HAND);
		list.Add(Notifications.SHOW_HAND_GLOBAL_POS);
		list.Add(Notifications.HIDE_HAND);
		list.Add (Notifications.SHOW_SHOP);
		list.Add (Notifications.SHOW_SLOT);
		
		list.Add (Notifications.UPDATE_GOLD);
		
		list.Add ( Notifications.BACK_COMMAND );
		
		list.Add ( Notifications.BUY_GOLD_SUCCESS );
		
		list.Add ( Notifications.RECEIVE_PAYMENT_SUCCESS );
		
		list.Add ( Notifications.RECEIVE_PAYMENT_FAIL );
		
		list.Add ( Notifications.GET_FREE_GOLD );
		list.Add ( Notifications.SHOW_FREE );
		
        return list;
    }
	
    public override void HandleNotification(INotification notification)
    {
        int type = notification.Name;
        object data = notification.Body;
		// The action is passed only to the slot dialog, as its confirm callback.
		Action clickOK = notification.Action;
        switch (type)
        {
            case Notifications.SHOW_SELECT_CAR:
				selectCar.Show();
                break;
            case Notifications.HIDE_SELECT_CAR:
				selectCar.Hide();
                break;
            case Notifications.LOAD_GAME:
				// The mediator is removed before the load, so this screen's notifications stop
				// during the change.
				Facade.Instance.RemoveMediator(MediatorName);
				selectCar.Hide();
				loading.Load ( "Game" );
                break;
            case Notifications.SHOW_NOT_ENOUGH_GOLD:
				notEnoughGoldDlg.Show();
                break;
            case Notifications.NEED_MORE_ENGINE_OR_WHEEL:
                notEnoughGoldDlg.Show("You need to collect more\n engine or wheel stuffs.");
                break;
            case Notifications.NEED_UNLOCK_PREV:
                notEnoughGoldDlg.Show("You need to unlock the\n previous car first.");
                break;
			case Notifications.SHOW_ACHIEVEMENT_POPUP:
				// Achievement, hand and payment notifications must carry an int body, or these
				// casts throw.
				achievementPopup.Show((int)notification.Body);
				break;
			case Notifications.SHOW_MAIN:
				Facade.Instance.RemoveMediator(MediatorName);
				loading.Load ("Main");
                break;
			case Notifications.SHOW_HAND:
				hand.Show((int)data, true);
				break;
			case Notifications.SHOW_HAND_GLOBAL_POS:
				hand.Show((int)data, false);
				break;
			case Notifications.HIDE_HAND:
				hand.Hide ();
				break;
			case Notifications.SHOW_SHOP:
				shop.Show ();
				break;
			case Notifications.RECEIVE_PAYMENT_SUCCESS:
				shop.ReceivePayment((int)data);
				break;
			case Notifications.RECEIVE_PAYMENT_FAIL:
				shop.ReceivePaymentFail();
				break;
			case Notifications.UPDATE_GOLD:
				// Only dialogs that are currently active get their gold label refreshed.
				if(shop.gameObject.active) {
					shop.UpdateGold();
				}
				if(selectCar.gameObject.active) {
					selectCar.UpdateGold();
				}
				break;
			case Notifications.SHOW_SLOT:
				slot.Show(clickOK);
				break;
			case Notifications.BACK_COMMAND:
				// Back does nothing while the slot dialog is open.
				if(slot.gameObject.active == true) {
					return;
				}
				
				if(UIWidget.list.size > 0) {
					// This works on a copy of the widget list, because each Hide may change
					// UIWidget.list during the loop. Hide goes upward from every widget to
					// whichever component defines it.
					foreach(UIWidget widget in UIWidget.list.ToArray()) {
						if(widget != null) {
							widget.SendMessageUpwards("Hide", SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				else {
					// With no widgets left, Back leaves the selection screen. SelectCarDlg.Hide
					// then sends SHOW_MAIN back here.
					selectCar.Hide ();
				}
				break;
			case Notifications.BUY_GOLD_SUCCESS:
				notEnoughGoldDlg.Show((string)data, Color.yellow);
				break;
			case Notifications.GET_FREE_GOLD:
				notEnoughGoldDlg.Show("You have got $" + data + " free coins.", Color.yellow);
				break;
			case Notifications.SHOW_FREE:
				free.Show();
				break;
        }
    }
}
