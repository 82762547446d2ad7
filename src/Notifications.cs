/*
 * Holds the integer codes sent through Facade.SendNotification to switch screens, dialogs and game
 * state. The 44 constants run without gaps from SHOW_MAIN = 0 to SHOW_FREE = 43, so a new code
 * needs a value not already used or it will trigger another code's handlers. Some codes carry a
 * payload when sent from MainMenu.
 */
using IceEngine.Interfaces;
using IceEngine.Patterns;
using UnityEngine;

public sealed class  Notifications
{
    public const int SHOW_MAIN = 0;
    public const int SHOW_HELP = 1;
    public const int HIDE_HELP = 2;
    public const int SHOW_RANK = 3;
    public const int HIDE_RANK = 4;
    public const int SHOW_RATE = 5;
	public const int SHOW_SHOP = 6;
    public const int SHOW_ACHIEVEMENT = 7;
    public const int HIDE_ACHIEVEMENT = 8;
    public const int SHOW_ACHIEVEMENT_POPUP = 9;
	public const int SHOW_SETTINGS = 10;
    public const int LOAD_GAME = 11;
    public const int SHOW_SELECT_CAR = 12;
    public const int HIDE_SELECT_CAR = 13;
	public const int SHOW_NOT_ENOUGH_GOLD = 14;
	public const int NEED_MORE_ENGINE_OR_WHEEL = 15;
	public const int NEED_UNLOCK_PREV = 16;
    public const int BACK_COMMAND = 17;
    public const int START_GAME = 18;
    public const int RESTART_GAME = 19;
    public const int RESUME_GAME = 20;
    public const int PAUSE_GAME = 21;
    public const int GAME_OVER = 22;
    public const int REVIVE = 23;
    public const int SHOW_REVIVE = 24;
    public const int SHOW_LEFT_TIP = 25;
    public const int SHOW_RIGHT_TIP = 26;
    public const int SHOW_THREE_TIP = 27;
    public const int HIDE_TIP = 28;
    public const int SHOW_SLOT = 29;
    public const int HIDE_SLOT = 30;
    public const int SHOW_REWARD = 31;		
    /// <summary>
    /// Sent from MainMenu with a LocalDB first-time key as payload; HandPointer.Positions is keyed
    /// by the same values.
    /// </summary>
    public const int SHOW_HAND = 32;
    public const int SHOW_HAND_GLOBAL_POS = 33;
    public const int HIDE_HAND = 34;
	public const int UPDATE_GOLD = 35;
	public const int BUY_GOLD_SUCCESS = 36;
	/// <summary>
	/// Sent with the billing id as payload.
	/// </summary>
	public const int RECEIVE_PAYMENT_SUCCESS = 37;
	public const int RECEIVE_PAYMENT_FAIL = 38;
	/// <summary>
	/// Sent with the amount of gold granted as payload.
	/// </summary>
	public const int GET_FREE_GOLD = 39;
	public const int SHOW_BUY_ITEM_DLG = 40;
	public const int SHOW_DAILY_GOALS = 41;
	public const int GAME_RESULT = 42;
	public const int SHOW_FREE = 43;
}
