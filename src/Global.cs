/*
 * Global is an uninstantiable holder of static game data: fixed tables for the shop, cars, items
 * and achievements, plus mutable per-round state. Most tables are read by index, with named int
 * constants giving the positions, so related arrays must keep the same length and order. The score
 * is stored offset by a private salt and only read through the SCORE property. SetGameLevel
 * derives the level rate and NPC car cap from one level value. CheckPerformanceLevel computes a
 * device tier once and caches it in PF_LV.
 */
using UnityEngine;

public sealed class Global
{
	public enum GAME_MUSIC {gamebg};
	public enum GAME_SOUND {click, shoot, collision, turn, coins, expo, prop, godlike, headshot, missile, monsterkill, run, reload, electricity, bomb, good, achieve}
	public enum MAIN_MENU_MUSIC {menu};
	public enum MAIN_MENU_SOUND {click}
	public enum SELECT_CAR_MUSIC {menu};
	public enum SELECT_CAR_SOUND {click}
	/// <summary>
	/// The private constructor blocks instances, so every member is reached through the type name.
	/// </summary>
	private Global(){
	}
	/** 商店水晶价格 */
	public const int SHOP_SLOT_PRICE = 1500;
	/// <summary>
	/// The amount at index i sells for the price at the same index in SHOP_GOLD_PRICE; both line up
	/// with BUY_GOLD1..BUY_GOLD3 (0 to 2).
	/// </summary>
	public static readonly int[] SHOP_GOLD_NUMS = {100000, 600000, 1400000};
	public static readonly float[] SHOP_GOLD_PRICE = {0.99f, 3.99f, 7.99f};
	/// <summary>
	/// Indexed by the BUY_ constants below: BUY_SUPER (7) selects the eighth and last SKU.
	/// </summary>
	public static readonly string[] CHECKOUT_SKUS = 
	{"nordetia.vicecity.buygold1", "nordetia.vicecity.buygold2","nordetia.vicecity.buygold3",
	"nordetia.vicecity.revive","nordetia.vicecity.buymissile","nordetia.vicecity.buyshield",
	"nordetia.vicecity.buyheal","nordetia.vicecity.buysuper"};
	/** 商品简单描述 */
	public const string SHOP_BUY_SLOT_DESCRIPTION = "This is a Random gift\nslot. You can get gold\nor other stuff from it.";
	public const int BUY_GOLD1 = 0;
	public const int BUY_GOLD2 = 1;
	public const int BUY_GOLD3 = 2;
	public const int BUY_REVIVE = 3;
	public const int BUY_MISSILE = 4;
	public const int BUY_SHIELD = 5;
	public const int BUY_HEAL = 6;
	public const int BUY_SUPER = 7;
	/// <summary>
	/// Each of these three arrays holds four entries, read by position.
	/// </summary>
	public static readonly int[] BUY_ITEM_GET_NUM = {20,20,1,1};
	public static readonly int[] BUY_ITEM_GET_GOLD = {10000, 10000, 50000, 50000};
	public static readonly int[] SHOW_ITEM_PRICE = {500, 800, 2000, 1500};
	/** 系统相关的文本 */
	public const string STR_NOT_ENOUGH_GOLD_IN_UI = "You can collect the coin or destroy\n more cars in the game.";
	public const string STR_NOT_ENOUGH_GOLD_IN_GAME = "Not Enough Gold!";
	public const string STR_NEED_MORE_ENGINE_OR_WHEELS = "You need to collect more\n engine or wheel stuffs.";
	public const string STR_YOU_NEED_TO_UNLOCK_PREVIOUS_CAR_FIRST = "You need to unlock the\n previous car first.";
	public const string STR_YOU_HAVE_RAISED = "You Have Revived.";
	public const string STR_YOU_GET_SLOT = "You get a slot box.";
	/** 文本内容 */
	public const string STR_COMPLETE = "COMPLETE";
	/** 频率,1秒60次update */
	public const int FRAME_RATE = 60;
	public const string STR_NITRO_LOW = "Nitrogen Low!";
	public const string STR_Bullet = "Bullet";
	public const string STR_KILL = "Kill";
	/** 选择车辆界面相关 */
	/** 展示角色的路径 */
	public const string SHOW_CAR_RES_PATH = "ShowCars/Car";
	/** 游戏相关常量，包括计分规则、障碍物的道具排布、车辆的升级数据等 */
	/** 球员初始化的时候的名字 */
	public const string DEFAULT_PLAYER_NAME = "YOUR NAME";
	/** 记分板和sprite都保持一个分辨率  */
	public const float SRC_WIDTH = 768;
	public const float SRC_HEIGHT = 1280;
	/// <summary>
	/// These are exactly half of SRC_WIDTH and SRC_HEIGHT, so they must change together.
	/// </summary>
	public const float HALF_SRC_WIDTH = 384;
	public const float HALF_SRC_HEIGHT = 640;
	public const int COIN_PRICE = 10;
	/** 复活的价格 */
	public const int REVIVAL_COST_COIN = 10;
	/** 最多保存100个记录 */
	public const int MAX_RANK_SIZE = 100;
	/** 排行榜数据表名 */
	public const string RANK_TAG = "Scores";
	/** sound manager中的频道名 */
	public const string CH_MUSIC = "music";
	public const string CH_SOUND = "sound";
	/** 标签前缀 */
	public const int P_EFFECT = 100;
	public const int P_NPCCAR = 200;
	public const int P_ITEM = 300;
	/** 道具相关常量，ID */
	public const int ITEM_AMMOBOX = 0;//弹药箱子
	public const int ITEM_GOLD = 1;
	public const int ITEM_MEDICINE = 2;//医药箱子
	public const int ITEM_MISSILE = 3;
	public const int ITEM_NITRO = 4;//氮气箱子（冲刺）
	public const int ITEM_SUPERNITRO = 5;//角速度up
	public const int ITEM_GUEST = 6;//未知箱子
	public const int ITEM_LAND_MINE = 7;//地雷
	public const int ITEM_STAR_BOMB = 8;//炸弹
	public const int ITEM_BLOCK_LINE1 = 9;//路障
	public const int ITEM_BLOCK_LINE2 = 10;//路障
	public const int ITEM_KMLINE = 11;
	public const float ITEM_SPACE_Z = 8;
	public const int AMMOBOX_ADD_NUM = 100;
	public const float SPEED_UP_RATE = 1.5f;
	public const float HIGH_SPEED_RATE = 2;
	/// <summary>
	/// Not const because SetGameLevel rewrites it; its start value 2 equals MIN_NPCCAR_ON_SCENE.
	/// </summary>
	public static int MAX_NPCCAR_NUM = 2;
	/** car相关常量，初始值，升级值，图标名，升级方式 */
	public const float START_CAR_PROP_RATE = .5f;		//开始游戏时车辆的各项属性数值比例;
	public const int MAX_CAR_NUM = 6;
	public const int MAX_CAR_UPGRADE_LV = 5; //设置为5，因为从0开始
	public const float MAX_CAR_TURN_ANGLE = 3.5f; 
	public const float MAX_CAR_LIFE= 12000;
	public const float MAX_CAR_HANDLING= 30;
	public const float MAX_CAR_NITRO_TIME= 9;
	public const float MAX_CAR_FIREPOWER= 160;
	/// <summary>
	/// The six per-car tables match MAX_CAR_NUM and are indexed by car. The largest life, handling
	/// and firepower entries equal MAX_CAR_LIFE, MAX_CAR_HANDLING and MAX_CAR_FIREPOWER; the
	/// largest nitro time, 8.5, is below MAX_CAR_NITRO_TIME (9).
	/// </summary>
	public static readonly int[] CAR_LIFE = {
		3400, 4000, 5000, 6000, 8000, 12000
	};
	public static readonly float[] CAR_HANDLING = {
		 25, 25, 27, 30, 26, 25
	};
	public static readonly float[] CAR_NITRO_TIME = {
		  5.5f, 6.5f, 7.5f, 8.5f, 7.5f, 7
	};
	public static readonly float[] CAR_FIREPOWER = {
		  60, 70, 90, 100, 140, 160
	};
	/// <summary>
	/// The first car costs 0.
	/// </summary>
	public static readonly int[] CAR_PRICE = {
		0,10000,50000,200000,550000,900000
	};
	public static readonly int[] CAR_ENGINE_NEEDS = {
		0, 0, 0, 0, 2, 10
	};
	public static readonly int[] CAR_WHEEL_NEEDS = {
		0, 0, 0, 0, 2, 10
	};
	public const float CAR_LIFE_PRICE = 5f;
	public const float CAR_HANDLING_PRICE = 1000f;
	public const float CAR_NITRO_PRICE = 1500f;
	public const float CAR_FIREPOWER_PRICE = 250f;
	public const float NPC_DISPOSE_DIS = 160;
	public const float NPC_CLOSE_DIS = 120;
	/** 敌方车辆类型数 */
	public const int NPC_CAR_NUM = 11;		
	/** 每次游戏玩家的得分 */
	public static float DISTANCE = 0;
	public static int TOTAL_DISTANCE = 0;
	/// <summary>
	/// Holds the score plus SCORE_SALT. Before the first assignment it is 0, so SCORE reads
	/// -482636.
	/// </summary>
	private static float _SCORE = 0;
	/// <summary>
	/// Setting 100 stores 482736 and reading gives back 100. Near this offset, a float's spacing is
	/// 1/32, so fractional scores are kept only to that step.
	/// </summary>
	public static float SCORE {
		get {
			return _SCORE - SCORE_SALT;
		}
		set {
			_SCORE = value + SCORE_SALT;
		}
	}
	/** 自动挡的转向概率 */
	public const float SHOW_TURN_RATE = 0.02f;
	/** 记分板上一级别的得分*/
	public static int GAME_LEVEL = int.MinValue;
	public static float GAME_LEVEL_RATE = 0;
	public const float GEN_MINE_RATE = 0.05f;
	public const float GEN_TRIP_RATE = 0.035f;
	/** 最高游戏等级 */
	public const float MAX_GAME_LEVEL = 10;
	/** 复活基础金币 */
	public const float REVIVE_BASE_GOLD = 200f;
	public static bool GAME_PAUSE = false;
	/** 游戏刚开始的时候，玩家车辆需要跑的距离 */
	public const float GAMELV_UP_DISTANCE = 2000f;
	public const int REVIVE_GOLD = 1000; //默认的复活金币消费数量
	public static bool hasGetGuest = false;
	/** 本次使用航弹数量 */
	public static int usedMissilesInARound = 0;
	/** 本次使用防护罩数量 */
	public static int usedShieldsInARound = 0;
	private const float SCORE_SALT = 482636f;
	public const int PL_LOW = 0;
	public const int PL_NORMAL = 1;
	public const int PL_HIGH = 2;
	/// <summary>
	/// -1 marks the tier as not yet computed; CheckPerformanceLevel sets it to one of the PL_
	/// values.
	/// </summary>
	public static int PF_LV = -1; //performance level

	/// <summary>
	/// The level is capped at MAX_GAME_LEVEL only from above; negative levels pass through. Calling
	/// again with the current level changes nothing. For example, lv = 5 gives a rate of 0.5 and
	/// Lerp(2, 6, 0.5) = 4. lv = 3 gives 3.2, which truncates to 3. lv = 12 is capped to 10, giving
	/// a rate of 1 and 6 cars. Mathf.Lerp clamps its factor, so a negative level yields 2.
	/// </summary>
	public static void SetGameLevel(int lv){
		lv = lv > MAX_GAME_LEVEL ? (int)MAX_GAME_LEVEL : lv;//max value
		if(lv != GAME_LEVEL){
			GAME_LEVEL = lv;
			// MAX_GAME_LEVEL is a float, so this division keeps the fraction.
			GAME_LEVEL_RATE = GAME_LEVEL / MAX_GAME_LEVEL;
			MAX_NPCCAR_NUM = (int)Mathf.Lerp(MIN_NPCCAR_ON_SCENE,MAX_NPCCAR_ON_SCENE,GAME_LEVEL_RATE);
			// The flag on KMLine is set only from level 2 up and is never cleared here.
			if(GAME_LEVEL > 1){
				KMLine.CreateKMLine = true;	
			}
		}
	}
	/// <summary>
	/// Bounds for the NPC car cap that SetGameLevel interpolates between.
	/// </summary>
	private const int MAX_NPCCAR_ON_SCENE = 6;
	private const int MIN_NPCCAR_ON_SCENE = 2;
	/** 判断是否支持固定硬件频率60帧的方法，先判断机型是不是iPhone的iPod的iPad，这样系统显示的名称一般会包含机型名字
	 * 然后判断CPU核心数量，单核根据内存大小衡量，双核或多核的CPU直接支持 */
	public static void CheckPerformanceLevel(){
		// The guard runs the detection once; later calls return immediately.
		if(PF_LV < 0){
			string model = SystemInfo.deviceModel;
			int mem = SystemInfo.systemMemorySize;
			if(model.Contains("iPhone") || model.Contains("iPod") || model.Contains("iPad")){
				// systemMemorySize is in megabytes. A single-core device with 512 MB gets
				// PL_NORMAL; one with 256 MB gets PL_LOW.
				if(mem <= 512){
					PF_LV = PL_NORMAL;
				}else{
					PF_LV = PL_HIGH;
				}
			}else if(SystemInfo.processorCount <= 1){
				if(mem <= 300){
					PF_LV = PL_LOW;
				}else if(mem <= 600){
					PF_LV = PL_NORMAL;
				}else{
					PF_LV = PL_HIGH;
				}
			}else{
				PF_LV = PL_HIGH;
			}
		}
	}
	/** game achievement */
	public static readonly string[] ACHIEVEMENT_NAMES = {"First Blood","Doom Major","Doom General","Doom Duke","God Like","Devil","Satan","First Revive"
		,"Spirit of the Resurrection","100 Resurrection","1000 Resurrection","Police Car","Hummer","Big Truck","Wealthy","Multimillionaire","5 Kilometer"
		,"50 Kilometer","200 Kilometer","God of Driving"};
	public static readonly string[] ACHIEVEMENT_DESC = {
		"Destroy the car at the first time.",
		"A total of 100 vehicles destroyed.",
		"A total of 300 vehicles destroyed.",
		"A total of 1000 vehicles destroyed.",
		"A total of 5000 vehicles destroyed.",
		"Destroy 50 vehicles in a round.",
		"Destroy 300 vehicles in a round.",
		"First Revive in the game.",
		"Revive 10 times in a round.",
		"A total of 100 times resurrections.",
		"A total of 1000 times resurrections.",
		"Unlock the police car.",
		"Unlock the hummber.",
		"Unlock the big truck.",
		"Get more than one million coins.",
		"Get more than 10 million coins",
		"Driving 5 km in a round.",
		"Driving 50 km in a round.",
		"Driving 200 km in a round.",
		"A total of 100,000 km driving."
	};
	public static readonly int[] ACHIEVEMENT_NUM = {1,100,300,1000,5000,50,300,1,10,100,1000,4,5,6,1000000,10000000,5,50,200,100000};
	public static readonly int[] ACHIEVEMENT_GOLD = {1000,5000,10000,50000,400000,40000,200000,1000,200000,50000,500000,10000,50000,100000,50000,200000,5000,50000,200000,1000000};	
	/// <summary>
	/// Per-achievement states ordered 0 to 2.
	/// </summary>
	public const int ACHIEVEMENT_NOT_REACHED = 0;
	public const int ACHIEVEMENT_NOT_RECEIVED = 1;
	public const int ACHIEVEMENT_REACHED = 2;
	public const int AT_FIRST_BLOOD = 0;
	public const int AT_DOOM_MAJOR = 1;
	public const int AT_DOOM_GENERAL = 2;
	public const int AT_DOOM_DUKE = 3;
	public const int AT_GOD_LIKE = 4;
	public const int AT_DEVIL = 5;
	public const int AT_SATAN = 6;
	public const int AT_FIRST_REVIVE = 7;
	public const int AT_SPIRIT = 8;
	public const int AT_100_REVIVE = 9;
	public const int AT_1000_REVIVE = 10;
	public const int AT_POLICE = 11;
	public const int AT_HUMMER = 12;
	public const int AT_TRUCK = 13;
	public const int AT_WEALTHY = 14;
	public const int AT_MULTIMILLIONAIRE = 15;
	public const int AT_5_KM = 16;
	public const int AT_50_KM = 17;
	public const int AT_200_KM = 18;
	public const int AT_GOD_DRIVER = 19;
	
}
