/*
 * Static store for the player's saved progress, settings and leaderboard, backed by Unity
 * PlayerPrefs. Most properties read and write PlayerPrefs on every access. Gold, the first-use bit
 * mask, the selected car and the achievement states are cached in static fields that Init fills
 * once, and gold only reaches PlayerPrefs when save() is called. Achievement states are kept as a
 * '|'-separated string and the rank list as JSON. Init should run before gold, selectCar, GetFirst
 * or the achievement getters are used, since until then they reflect the static fields' initial
 * values rather than saved data.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using IceEngine.Interfaces;
using IceEngine.Patterns;

public sealed class LocalDB  {
       	public const string GOOGLE_RANK_ID = "YOUR_GOOGLE_LEADERBOARD_ID";

        public const int FIRST_OPEN_ACHIEVEMENT = 0;
        public const int FIRST_GET_ACHIEVEMENT = 1;
        public const int FIRST_USE_SPEEDUP = 2;
        public const int FIRST_USE_BRAKE = 3;
        public const int FIRST_USE_MISSILE = 4;
        public const int FIRST_USE_UPGRADE = 5;
        public const int FIRST_USE_UPGRADE_LIFE = 6;
        public const int FIRST_USE_UPGRADE_CONFIRM = 7;
        public const int FIRST_ENTER_GAME = 8;

        /// <summary>
        /// Offsets added to stored values, so the raw numbers held in _checkGold or PlayerPrefs
        /// differ from the amounts shown; each getter subtracts the same salt back.
        /// </summary>
        private const int gold_salt = -9999999;
        private const int missile_salt = -82732;
        private const int shield_salt = -23642;

		private LocalDB() { }
		
		/// <summary>
		/// Filled by rankList on first access and null until then.
		/// </summary>
		private static List<RankObj> _rankList = null;
		private static int[] AchievementValid = new int[20]; //记录各个成就的是否可兑换
		private static int _selectCar = -1;
		private static bool _hasInit = false;
		/// <summary>
		/// Bit mask of first-use flags, where a set bit means that event has already been recorded.
		/// </summary>
		private static int first = 0;
		/// <summary>
		/// Gold plus gold_salt; the gold property converts in both directions.
		/// </summary>
		private static int _checkGold = 0;
		/// <summary>
		/// Decoded DailyGoals list, or null if the resource is missing or is not a JSON array.
		/// </summary>
		private static ArrayList _goalData = null;
		
		public static void Clear() {
			PlayerPrefs.DeleteAll();
		}
		
		public static void Init() {
			// Loading runs once, and later calls return immediately.
			if(_hasInit) return;
            readDailyGoals();
			// From here on, gold lives in _checkGold until save() writes it back.
			gold = PlayerPrefs.GetInt(GOLD, 5000); //初始游戏币
            first = PlayerPrefs.GetInt(FIRST, 0);
            _hasInit = true;
            _selectCar = PlayerPrefs.GetInt(SELECT_CAR, 0);
            // Falls back to car 0 when the stored car n's bit n-1 is not set in the unlock mask.
            _selectCar = ((1 << (_selectCar - 1)) & unlockCar) != 0 ? _selectCar : 0; //默认选中第一辆车
            
            string achievementStr = PlayerPrefs.GetString(ACHIEVEMENT, null);
            // A valid stored string has exactly two characters per entry, a single digit and a
            // '|', so 20 entries give 40 characters; anything else resets every achievement to 0.
            if (achievementStr == null || achievementStr.Length != AchievementValid.Length * 2)
            {
                InitAchevement();
            }
            else
            {
                char[] splitChars = new char[] { '|' };
                // RemoveEmptyEntries drops the empty piece after the trailing '|', so a
                // well-formed string splits into exactly 20 parts.
                string[] ss = achievementStr.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                if (AchievementValid.Length == ss.Length)
                {
                    for (int i = 0; i < ss.Length; ++i)
                    {
                        AchievementValid[i] = int.Parse(ss[i]);
                    }
                }
                else
                {
                    InitAchevement();
                }
            }
		}

        static void readDailyGoals()
        {
            var asset = Resources.Load("DailyGoals", typeof(TextAsset)) as TextAsset;
            if (asset != null)
            {
                // The as cast yields null when the top level of the JSON is not an array.
                _goalData = IceEngine.MiniJSON.jsonDecode(asset.text) as ArrayList;
            }
        }

        public static ArrayList getDailyGoals()
        {
            // Returns null before Init, or when the asset could not be loaded.
            return _goalData;
        }

        public static bool GetFirst(byte id) {
            // Returns true while the bit for id is still clear, meaning the event has not been
            // recorded yet; for example, id 3 tests bit value 8.
            return (first & (1 << id)) == 0;
        }

        public static void SetFirst(byte id) { 
            // Masks id to 0..31 so the shift stays inside an int, then writes the whole mask to
            // PlayerPrefs.
            first |= 1 << (id & 0x1f);
            PlayerPrefs.SetInt(FIRST, first);
        }

        const string FIRST = "first";

        public static float GetVolume(string channel) {
            // The key is "volume" followed by the channel name, and a channel that was never set
            // reads as full volume 1.
            return PlayerPrefs.GetFloat(VOLUME+channel, 1f);
        } 

        public static void SetVolume(string channel, float value) {
            PlayerPrefs.SetFloat(VOLUME+channel, value);
        }

        private static void InitAchevement()
        {
            // Builds the same layout that Init checks for: 20 entries of "0|".
            string str = string.Empty;
            for (int i = 0; i < AchievementValid.Length; ++i)
            {
                AchievementValid[i] = 0;
                str += "0|";
            }
            PlayerPrefs.SetString(ACHIEVEMENT, str);
            PlayerPrefs.Save();
        }

        private static void SaveAchievement()
        {
            string str = string.Empty;
            // Each entry is written followed by '|', matching the format Init parses.
            foreach (int v in AchievementValid)
            {
                str = str + v.ToString() + "|";
            }
            PlayerPrefs.SetString(ACHIEVEMENT, str);
            PlayerPrefs.Save();
        }
        
        private const string VOLUME = "volume";
        private const string SOUND_OFF = "soundOff";
        private const string RANK_LIST = "ranklist";
        private const string SELECT_CAR = "selectCar";//选择的小车
        private const string UNLOCK_CAR = "unlockCar";//解锁的小车列表
		private const string GOLD = "gold";
		private const string ENGINE = "engine";//引擎的等级
		private const string WHEEL = "wheel";//轮胎的等级
		//小车的各等级
		private const string CAR_LIFE_LV = "life.";//后面会添加小车的序号
		private const string CAR_HANDLING_LV = "handling."; //后面会添加小车的序号
		private const string CAR_NITRO_LV = "nitro."; //后面会添加小车的序号
        private const string CAR_FIREPOWER = "firepower.";//后面会添加小车的序号
        
        private const string USER_NAME = "userName";//玩家姓名
        private const string BEST_SCORE = "best";//最佳成绩
        private const string ACHIEVEMENT = "achievement.";	//各种成就，存储为以|分隔的字符串
        private const string USE_GRAVITY = "gravity";
        private const string KILLED_NUM = "killedNum"; //总击毙车的数量N
        private const string KILLED_NUM_IN_A_ROUND = "killedNumInARound"; //一轮比赛中，击毙车的数量N
        private const string CHECK_HAS_SLOT_TODAY = "CheckHasSlotToday";
        private const string TOTAL_REVIVE = "reviveTotal"; //总次数
        private const string REVIVE_IN_A_ROUND = "reviveInARound"; //一轮比赛中，复活次数
        private const string KILLED_IN_A_ROUND = "killedInARound"; //一轮比赛中，被击毙的次数
        private const string TOTAL_DRIVE = "driveTotal"; //总次数
        private const string DRIVE_IN_A_ROUND = "driveInARound"; //一轮比赛中，驾驶总次数
		private const string SHIELD_NUM = "shieldNum"; //拥有的护盾数量
		private const string MISSILE_NUM = "missileNum"; //拥有的导弹数量
        private const string CLICK_FACEBOOK = "FACEBOOK";
        private const string CLICK_TWITTER = "TWITTER";

		public static List<RankObj> rankList {
			get {
				// Loaded from PlayerPrefs only on first access; later reads return the cached
				// list, which addScore and SaveRankList change in place.
				if(_rankList == null) {
					_rankList = new List<RankObj>();
					
					string jsonStr = PlayerPrefs.GetString(RANK_LIST, null);
					// A missing or empty key leaves the list empty.
					if(jsonStr != null && jsonStr != string.Empty) {
						List<JsonData> objList = JsonMapper.ToObject<List<JsonData>>(jsonStr);
						
						foreach(JsonData obj in objList) {
							RankObj rankObj = new RankObj();
							// Each JSON entry is expected to carry name and score fields, the same
							// names RankObj serializes.
							rankObj.name = (string)obj["name"];
							rankObj.score = (int)obj["score"];
							_rankList.Add(rankObj);	
						}
					}
				}
				return _rankList;
			}
		}

        public static bool useGravity
        {
            get
            {
                // Any stored value above 0 counts as on, and a key that was never set defaults to
                // on.
                return PlayerPrefs.GetInt(USE_GRAVITY, 1) > 0;
            }
            set
            {
                PlayerPrefs.SetInt(USE_GRAVITY, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public static bool ClickFacebook
        {
            get
            {
                return PlayerPrefs.GetInt(CLICK_FACEBOOK, 0) > 0;
            }
            set
            {
                PlayerPrefs.SetInt(CLICK_FACEBOOK, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public static bool ClickTwitter
        {
            get
            {
                return PlayerPrefs.GetInt(CLICK_TWITTER, 0) > 0;
            }
            set
            {
                PlayerPrefs.SetInt(CLICK_TWITTER, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
		
		public static void addScore(string pname, int score) {
			RankObj obj = new RankObj();
			obj.name = pname;
			obj.score = score;
			// Goes through rankList so the saved entries are loaded before the new one is added.
			rankList.Add(obj);
			
			SaveRankList();
		}
		
		/// <summary>
		/// Orders by descending score. With scores 90 and 50 it returns -1, so 90 sorts first, and
		/// equal scores compare as 0.
		/// </summary>
		private static int _compareTo(RankObj obj1, RankObj obj2) {
			// 小的话 返回-1// 大的话 返回1  // 相等返回0
			return obj1.score > obj2.score ? -1 : obj1.score == obj2.score ? 0 : 1;
		}
		
		private static void SaveRankList() {
			// Sorting comes before trimming so that the entries removed are the lowest scores.
			rankList.Sort(_compareTo);
			
			// If the list holds three entries more than Global.MAX_RANK_SIZE, beyond is 3 and the
			// last three are removed.
			int beyond = rankList.Count - Global.MAX_RANK_SIZE;
			if(beyond > 0) { //只保存前100位
				rankList.RemoveRange(Global.MAX_RANK_SIZE, beyond);
			}
			
			string jsonStr = JsonMapper.ToJson(rankList);
			PlayerPrefs.SetString(RANK_LIST, jsonStr);
		}
		
		/// <summary>
		/// 当前选择的小车，也如解锁的小车
		/// </summary>
		/// <value>
		/// 小车的序号 
		/// </value>
		public static int selectCar {
			// Never reports less than 1, so a stored 0 or the -1 initial value reads as car 1.
			get { return _selectCar < 1 ? 1 : _selectCar; }
			// The unlock-mask check is applied only by Init when loading, not here.
			set { _selectCar = value; PlayerPrefs.SetInt(SELECT_CAR, value);}
		}
		/// <summary>
		/// 所有解锁的小车列表
		/// </summary>
		/// <value>
		/// The unlock car. 该值中的每一位bit，表示一辆小车的解锁状态 
		/// </value>
		public static byte unlockCar { 
			// Defaults to 1, which has only bit 0 set, so car 1 starts unlocked; a byte can hold
			// flags for eight cars.
			get { return (byte)PlayerPrefs.GetInt(UNLOCK_CAR, 1); } 
			set { PlayerPrefs.SetInt(UNLOCK_CAR, (int)value); PlayerPrefs.Save(); }
		}
		public static bool isLocked(int idx) {
			// Car n maps to bit n-1, so isLocked(3) tests value 4 and is true while that bit is
			// clear.
			return ((1 << (idx - 1)) & unlockCar) == 0;
		}
		public static int engine {
			get { return PlayerPrefs.GetInt(ENGINE, 0); }
			// Negative levels are stored as 0, and the per-car level setters below use the same
			// clamp.
			set { PlayerPrefs.SetInt(ENGINE, value < 0 ? 0 : value); }
		}
		public static int wheel {
			get { return PlayerPrefs.GetInt(WHEEL, 0); }
			set { PlayerPrefs.SetInt(WHEEL, value < 0 ? 0 : value); }
		}
		
		public static int getCarLifeLv(int idx) {
			// The key is the prefix plus the car index; for example, "life." and car 2 give
			// "life.2".
			return PlayerPrefs.GetInt(CAR_LIFE_LV+idx.ToString(), 0);
		}
		public static void setCarLifeLv(int idx, int lv) {
			PlayerPrefs.SetInt(CAR_LIFE_LV+idx.ToString(), lv < 0 ? 0 : lv);
		}
		public static int getCarHandlingLv(int idx) {
			return PlayerPrefs.GetInt(CAR_HANDLING_LV+idx.ToString(), 0);
		}
		public static void setCarHandlingLv(int idx, int lv) {
			PlayerPrefs.SetInt(CAR_HANDLING_LV+idx.ToString(), lv < 0 ? 0 : lv);
		}
		public static int getCarNitroLv(int idx) {
			return PlayerPrefs.GetInt(CAR_NITRO_LV+idx.ToString(), 0);
		}
		public static void setCarNitroLv(int idx, int lv) {
			PlayerPrefs.SetInt(CAR_NITRO_LV+idx.ToString(), lv < 0 ? 0 : lv);
		}
        
        public static int getAchievementValid(int idx)
        {
            // Out-of-range indexes are clamped rather than rejected: -3 reads entry 0 and 25 reads
            // entry 19.
            return AchievementValid[
                            idx < 0 ? 0 :
                            idx >= AchievementValid.Length ? AchievementValid.Length - 1 :
                            idx];
        }
        public static void setAchievementValid(int idx, int value)
        {
            // Unlike the getter, an out-of-range index is ignored here, and an unchanged value
            // skips the write, so PlayerPrefs.Save runs only when the value differs.
            if (idx < 0 || idx >= AchievementValid.Length)
                return;
            if (getAchievementValid(idx) == value)
                return;
            // A negative value becomes 0, then the whole array is written again.
            AchievementValid[idx] = value < 0 ? 0 : value;
            SaveAchievement();
		}
        
        public static bool IsAchievementNotReached(int idx)
        {
            // Compares against the Global state constants, so the result depends on Init having
            // loaded the array.
            return getAchievementValid(idx) == Global.ACHIEVEMENT_NOT_REACHED;
        }
        public static bool IsAchievementNotReceived(int idx)
        {
            return getAchievementValid(idx) == Global.ACHIEVEMENT_NOT_RECEIVED;
        }

        #region 一些记录，用来判断是否可以激活一些成就
        public static int KilledNum
        {
            get { return PlayerPrefs.GetInt(KILLED_NUM, 0); }
            set { PlayerPrefs.SetInt(KILLED_NUM, value < 0 ? 0 : value); }
        }
        public static int KilledNumInARound
        {
            get { return PlayerPrefs.GetInt(KILLED_NUM_IN_A_ROUND, 0); }
            set { PlayerPrefs.SetInt(KILLED_NUM_IN_A_ROUND, value < 0 ? 0 : value); }
        }
        #endregion

        /// <summary>
        /// 获取成就值，如果成就值大于此成就索引的最大值，则返回最大值
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public static int getAchievementCompleteNum(int idx)
        {
            // Returns progress toward achievement idx, capped at its target
            // Global.ACHIEVEMENT_NUM[idx]. If the target is 100 and KilledNum is 150 it returns
            // 100, and with KilledNum 40 it returns 40.
            switch (idx)
            {
                case Global.AT_FIRST_BLOOD:
                    return KilledNum > Global.ACHIEVEMENT_NUM[idx] ? Global.ACHIEVEMENT_NUM[idx] : KilledNum;
                case Global.AT_DOOM_MAJOR:
                case Global.AT_DOOM_GENERAL:
                case Global.AT_DOOM_DUKE:
                case Global.AT_GOD_LIKE:
                    return KilledNum > Global.ACHIEVEMENT_NUM[idx] ? Global.ACHIEVEMENT_NUM[idx] : KilledNum;
                case Global.AT_DEVIL:
                case Global.AT_SATAN:
                    // These two use the per-round kill count rather than the lifetime total.
                    return KilledNumInARound > Global.ACHIEVEMENT_NUM[idx] ? Global.ACHIEVEMENT_NUM[idx] : KilledNumInARound;
                case Global.AT_FIRST_REVIVE:
                    return totalRevive > Global.ACHIEVEMENT_NUM[idx] ? Global.ACHIEVEMENT_NUM[idx] : totalRevive;
                case Global.AT_SPIRIT:
                    return reviveInARound > Global.ACHIEVEMENT_NUM[idx] ? Global.ACHIEVEMENT_NUM[idx] : reviveInARound;
                case Global.AT_100_REVIVE:
                case Global.AT_1000_REVIVE:
                    return totalRevive > Global.ACHIEVEMENT_NUM[idx] ? Global.ACHIEVEMENT_NUM[idx] : totalRevive;
                case Global.AT_POLICE:
                case Global.AT_HUMMER:
                case Global.AT_TRUCK:
                    // These three have no tracked counter here and always report 0.
                    return 0;
                case Global.AT_WEALTHY:
                case Global.AT_MULTIMILLIONAIRE:
                    // Reads gold, so the result depends on the in-memory value loaded by Init.
                    return gold > Global.ACHIEVEMENT_NUM[idx] ? Global.ACHIEVEMENT_NUM[idx] : gold;
                case Global.AT_5_KM:
                case Global.AT_50_KM:
                case Global.AT_200_KM:
                    // These three read the per-round drive value, while AT_GOD_DRIVER below reads
                    // the total.
                    return driveInARound > Global.ACHIEVEMENT_NUM[idx] ? Global.ACHIEVEMENT_NUM[idx] : driveInARound;
                case Global.AT_GOD_DRIVER:
                    return totalDrive > Global.ACHIEVEMENT_NUM[idx] ? Global.ACHIEVEMENT_NUM[idx] : totalDrive;
                default:
                    return 0;
            }
        }


		/// <summary>
        /// 获取firepower等级
        /// </summary>
        /// <returns>
        /// The car firepower lv. 
        /// </returns>
        /// <param name='idx'>
        /// 小车的序号
        /// </param>
		public static int getCarFirepowerLv(int idx) {
			return PlayerPrefs.GetInt(CAR_FIREPOWER+idx.ToString(), 0);
		}
		public static void setCarFirepowerLv(int idx, int lv) {
			PlayerPrefs.SetInt(CAR_FIREPOWER+idx.ToString(), lv < 0 ? 0 : lv);
		}

        #region 获取信息
        //玩家姓名
        public static string userName
        {
            get
            {
                // Falls back to the placeholder "YOUR NAME" when the key is unset.
                return PlayerPrefs.GetString(USER_NAME, "YOUR NAME");
            }
            set
            {
                // An empty string is replaced with the same placeholder the getter uses.
                PlayerPrefs.SetString(USER_NAME, value == string.Empty ? "YOUR NAME" : value);
                PlayerPrefs.Save();
            }
        }

        //玩家的最高游戏记录
        public static int bestScore
        {
            get
            {
                return PlayerPrefs.GetInt(BEST_SCORE, 0);
            }
            set
            {
                // Negative scores are clamped to 0, and the value is saved to disk at once.
                PlayerPrefs.SetInt(BEST_SCORE, value < 0 ? 0 : value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 用户复活总次数
        /// </summary>
        public static int totalRevive
        {
            get { return PlayerPrefs.GetInt(TOTAL_REVIVE, 0); }
            // These counters store the value as given, with no clamp at zero and no call to
            // PlayerPrefs.Save.
            set { PlayerPrefs.SetInt(TOTAL_REVIVE, value); }
        }

        /// <summary>
        /// 用户某一轮比赛的复活次数
        /// </summary>
        public static int reviveInARound
        {
            get { return PlayerPrefs.GetInt(REVIVE_IN_A_ROUND, 0); }
            set { PlayerPrefs.SetInt(REVIVE_IN_A_ROUND, value); }
        }
        /// <summary>
        /// 用户某一轮比赛的击毙次数
        /// </summary>
        public static int killedInARound
        {
            get { return PlayerPrefs.GetInt(KILLED_IN_A_ROUND, 0); }
            set { PlayerPrefs.SetInt(KILLED_IN_A_ROUND, value); }
        }

        /// <summary>
        /// 用户驾驶总次数
        /// </summary>
        public static int totalDrive
        {
            get { return PlayerPrefs.GetInt(TOTAL_DRIVE, 0); }
            set { PlayerPrefs.SetInt(TOTAL_DRIVE, value); }
        }

        /// <summary>
        /// 用户某一轮比赛的驾驶次数
        /// </summary>
        public static int driveInARound
        {
            get { return PlayerPrefs.GetInt(DRIVE_IN_A_ROUND, 0); }
            set { PlayerPrefs.SetInt(DRIVE_IN_A_ROUND, value); }
        }

		public static int gold {
			// Held only in memory. For example, 5000 gold is kept as 5000 + (-9999999) = -9994999,
			// and the getter subtracts the salt to give 5000 back.
			get { return _checkGold - gold_salt; }
			set { 
                // The clamp comes first so that neither the stored value nor the achievement
                // checks below see negative gold.
                value = value < 0 ? 0 : value;
				_checkGold = value + gold_salt;

                // AT_MULTIMILLIONAIRE is tested first and the branches exclude each other, so at
                // most one popup is requested per assignment. A popup is sent only while that
                // achievement is still in the not-reached state.
                if (value >= Global.ACHIEVEMENT_NUM[Global.AT_MULTIMILLIONAIRE])
                {
                    if (IsAchievementNotReached(Global.AT_MULTIMILLIONAIRE))
                        Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_MULTIMILLIONAIRE);
                }
                else if (value >= Global.ACHIEVEMENT_NUM[Global.AT_WEALTHY])
                {
                    if (IsAchievementNotReached(Global.AT_WEALTHY))
                        Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT_POPUP, Global.AT_WEALTHY);
                }
			}
		}
		public static int MissileNum {
			// An unset key defaults to the salt itself, so a new player reads 0 missiles; setting
			// 3 stores 3 + (-82732) = -82729.
			get { return PlayerPrefs.GetInt(MISSILE_NUM, missile_salt)-missile_salt; }
			set { 
                value = value < 0 ? 0 : value;
                PlayerPrefs.SetInt(MISSILE_NUM, value + missile_salt); 
            }
		}
		public static int ShieldNum {
			// Uses the same salted scheme as MissileNum, with shield_salt; an unset key reads as
			// 0.
			get { return PlayerPrefs.GetInt(SHIELD_NUM, shield_salt)-shield_salt; }
			set { 
                value = value < 0 ? 0 : value;
                PlayerPrefs.SetInt(SHIELD_NUM, value + shield_salt); 
            }
		}

		#endregion
		
		public static void save() {
			// The only place gold is written back to PlayerPrefs, so changes made through gold
			// stay in memory only until this runs.
			PlayerPrefs.SetInt(GOLD, gold);
			PlayerPrefs.Save();
		}

        public static bool CheckHasSlotToday()
        {
            string key = CHECK_HAS_SLOT_TODAY;
            DateTime dt; DateTime dt1 = DateTime.MinValue;
            // When the key is missing, the default is DateTime.MinValue as a short date string; if
            // parsing fails, dt is DateTime.MinValue, which is also not today.
            DateTime.TryParse(PlayerPrefs.GetString(key, dt1.ToShortDateString()), out dt);

            // Only the date part is compared, so the result stays true for the whole day on which
            // SaveHasSlotToday last ran.
            if (dt.Date != DateTime.Today)
                return false;
            else
                return true;
        }
        public static void SaveHasSlotToday()
        {
            // Stored in the current culture's short date format, which is the format
            // CheckHasSlotToday parses with.
            PlayerPrefs.SetString(CHECK_HAS_SLOT_TODAY, DateTime.Today.ToShortDateString());
            PlayerPrefs.Save();
        }
	}
	

/// <summary>
/// Its name and score properties match the keys that rankList reads back from the JSON that
/// SaveRankList writes with JsonMapper.
/// </summary>
[Serializable] //注意序列化
public class RankObj {	
	public RankObj() { }
	public string name { get; set; }
	public int score { get; set; }
}
