/*
 * Builds an endless track from chained segments, each linked to the one before and after it. Entry
 * places the first segment and creates its successor. As the player nears a segment's end,
 * UpdatePos picks the next prefab by weighted chance, places it ahead and fills it with items,
 * traps, NPC cars and an ornament. CreateScene disposes segments two steps back, keeping at most
 * three linked at a time. Disposed segments go into a static pool keyed by prefab name, and the
 * number of pool keys is trimmed against CACHE_LEN, which FirstInit sets from device memory and
 * must run first.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// The attribute lets Update also run in the editor, so segment length and body offset are measured
/// there too.
/// </summary>
[ExecuteInEditMode]
public class Scene : MonoBehaviour {
    public static Scene CurScene;
    private static Game game;
    private static GameObject positionObj;
    private Transform trans;

    //速度缩放
    public float speedScale = 1;
    private float turnRate; //转角次数概率
    private float mineRate; //地雷、碉堡概率
    private float tripRate; //炸弹、障碍概率

    [HideInInspector]
    public CommonEnum.DIR dir; //场景类型
    public Vector3 Offset; //位置偏移

    [HideInInspector]
    public float eulerAngleY;
    [HideInInspector]
    public Scene PreScene; //前一个场景
    [HideInInspector]
    public Scene NextScene; //后一个场景

    private Transform body; //场景模型
    [HideInInspector]
    public float HalfLength; //场景模型尺寸

    //随机下一个场景
    public GameObject[] NextScenes;
    public float[] NextScenesRate;

    //场景 X边界宽度
    public float boundWidth;
    //场景资源、障碍产生依据的点
    public float[] GEN_X;
    public float GEN_Y;
    //是否产生资源的开关
    public bool enableGenerator; 
    public bool enableGeneratTrap = true;
    //是否限制产生资源的最高海拔
    public bool limitHighMax = true;
    //是否限制产生资源的最低海拔
    public bool limitHighMin = true;
    public GameObject DustFx; //场景尘土特效
    public GameObject RandomOrnament;     //随机装饰物
    public float RandomOrnamentRate = 0.5f;
    public float DeadLine;                //死亡线
    public float StartDriftDis;           //开始漂移距离
    //是否禁用记录场景
    public bool CantRevival = false;
    //是否免疫碰撞死亡
    public bool dontHitDie = false;

    //游戏场景池
    private static Dictionary<string, List<Scene>> cache = new Dictionary<string, List<Scene>>();
    //场景缓存大小
    private static int CACHE_LEN = 0;

    void Update() {
        ResetBody();
    }


    /// <summary>
    /// Runs once after enabling, then turns the component off. Half the body's length along z goes
    /// into HalfLength, and the body is shifted back by that amount plus Offset.
    /// </summary>
    void ResetBody() {
        if (body == null) {
            body = this.transform.Find ("body");
        }
        // Measured in the body's own space, so a segment already turned keeps its length.
        HalfLength = body.GetComponent<MeshRenderer> ().localBounds.size.z * body.localScale.z * 0.5f;
        body.localPosition = new Vector3 (0, 0, -HalfLength) + Offset;
        if (body.GetComponent<MeshCollider> () == null) {
            body.gameObject.AddComponent<MeshCollider> ();
        }
        this.enabled = false;
    }

    /// <summary>
    /// Called when a segment is taken from the pool or instantiated. It resets the chance values,
    /// optionally positions the segment after positionScene and snaps its direction, then generates
    /// content only while playing.
    /// </summary>
    private void Init(Scene positionScene = null) {
        if (positionObj == null) {
            positionObj = new GameObject("PositionTmpsObj");
        }

        // Chances grow with the level rate, for example a rate of 0.2 gives turnRate 0.02 + 0.07 =
        // 0.09.
        turnRate = (0.02f + Global.GAME_LEVEL_RATE * 0.35f);
        mineRate = (Global.GEN_MINE_RATE + Global.GAME_LEVEL_RATE * 0.35f);
        tripRate = (Global.GEN_TRIP_RATE + Global.GAME_LEVEL_RATE * 0.35f);

        trans = transform;
        if (game == null) {
            game = Game.Instance;
        }

        if (!gameObject.active) {
            gameObject.SetActiveRecursively(true);
        }

        if (positionScene != null) {
            ResetPosition(positionScene);
        }

        CalcDir();
        NextScene = null;

        // The most recently initialised segment becomes CurScene, before the null-game check can
        // return early.
        CurScene = this;
        if (game == null) {
            return;
        }
        if (enableGenerator && game.state == GameState.GS_Play) {
            // Seeding from the frame count varies the layout between segments; the later seed
            // nudges keep successive rolls apart.
            Random.seed = Time.renderedFrameCount;
            GenerateOrnament();
            GenerateItems ();
            GenerateNpcCars(0, 0);
            if (enableGeneratTrap)
                GenerateTraps();
            if(KMLine.CreateKMLine)
            {
                CreateItem(Global.ITEM_KMLINE);
            }
        }

    }

    /// <summary>
    /// Signed distance from pos to this segment's origin along its travel direction, positive while
    /// the origin is still ahead; for example with RIGHT, origin x 100 and pos x 70 give 30.
    /// </summary>
    public float GetDeltaDis(Vector3 pos) { 
        trans = transform;
        float d = 0;
        if(dir == CommonEnum.DIR.UP) {
            d = trans.position.z - pos.z;
        } else if (dir == CommonEnum.DIR.RIGHT) {
            d = trans.position.x - pos.x;
        } else if (dir == CommonEnum.DIR.DOWN) {
            d = pos.z - trans.position.z;
        } else if (dir == CommonEnum.DIR.LEFT) {
            d = pos.x - trans.position.x;
        }

        return d;
    }
    /// <summary>
    /// Same axis rule as GetDeltaDis, measured from fromPos to toPos instead of from the segment
    /// origin.
    /// </summary>
    public float CalcObjDis(Vector3 fromPos, Vector3 toPos)
    {
        trans = transform;
        float d = 0;
        if (dir == CommonEnum.DIR.UP)
        {
            d = fromPos.z - toPos.z;
        }
        else if (dir == CommonEnum.DIR.RIGHT)
        {
            d = fromPos.x - toPos.x;
        }
        else if (dir == CommonEnum.DIR.DOWN)
        {
            d = toPos.z - fromPos.z;
        }
        else if (dir == CommonEnum.DIR.LEFT)
        {
            d = toPos.x - fromPos.x;
        }

        return d;
    }

    public void UpdatePos(Vector3 pos) {
        float d = GetDeltaDis(pos);

        // Within 50 units the successor is created, but only once, because NextScene stays set
        // until this segment is reset.
        if (d < 50f) {
            Random.seed++;
            float r = Random.Range(0, 1f);
            if (NextScene == null) {
                GetNextScene();
            }
        }
    }

    public Scene GetNextScene(Scene positionScene = null) { //获取后置场景
        // Without a caller-given segment, or when the game is in GS_None, the new segment is
        // placed after this one.
        positionScene = positionScene == null || game.state == GameState.GS_None ? this : positionScene;
        Random.seed++;
        float rate = Random.Range(0, 1.0f); 
        float curRate = 0f;
        int i = 0;
        // Walks cumulative weights: with rates 0.5, 0.3, 0.2 a roll of 0.65 passes 0.5, stops at
        // 0.8 and picks index 1; if the weights sum below the roll, index 0 is used.
        foreach (float v in NextScenesRate) {
            curRate += v;
            if (rate <= curRate) {
                return CreateScene(NextScenes[i], positionScene);
            }
            i++;
        }

        return CreateScene(NextScenes[0], positionScene);
    }

    private Scene CreateScene(GameObject origin, Scene positionScene) {
        if (origin == null) {
            origin = NextScenes[0];
        }
        // Disposing the segment two back keeps the chain to previous, current and next.
        if (PreScene != null && PreScene.PreScene != null) {
            PreScene.PreScene.Dispose();
            PreScene.PreScene = null;
        }
        NextScene = GetScene(origin);
        NextScene.PreScene = this;
        NextScene.Init(positionScene);
        return NextScene;
    }

    private Item CreateItem(int itemId) { //创建物品
        // Int Random.Range excludes its maximum, so a cache size of 4 creates 1 to 3 items; the
        // first failed generation returns null.
        int len = game.ItemCacheSize[itemId] > 1 ? Random.Range(1, game.ItemCacheSize[itemId]) : 1;
        Item item = null;
        while (len-- > 0) {
            item = game.GenerateItem(itemId);
            if (item == null) {
                return null;
            }
            AddItem(item);
        }

        return item;
    }

    private void GenerateItems() {
        // The guest item is offered only while it has not been collected and the real time falls
        // in the first second of a minute.
        if (!Global.hasGetGuest && (int)(Time.realtimeSinceStartup % 60f) == 0) {
            AddItem(game.GenerateItem(Global.ITEM_GUEST));
        } else {
            AddItem(game.GenerateItem());
        }
    }
    
    private void GenerateTraps() {
        //雷爆
        float rnd = Random.Range(0, 1f);
        // A land mine is added when the roll is under mineRate.
        if (rnd < mineRate) {
            CreateItem(Global.ITEM_LAND_MINE);
        }

        Random.seed += (int)(rnd * 100);

        //地刺，障碍
        rnd = Random.Range(0, 1f);
        if (rnd < tripRate) {
            Random.seed += (int)(rnd * 100);
            rnd = Random.Range(0, 1f);
            if (rnd <= 0.45f) {
                CreateItem(Global.ITEM_BLOCK_LINE1);
            } else if (rnd <= 0.75f) {
                CreateItem(Global.ITEM_BLOCK_LINE1);
            } else {
                CreateItem(Global.ITEM_BLOCK_LINE1);
                CreateItem(Global.ITEM_BLOCK_LINE1);
            }
        }

    }

    private void AddItem(Item item) {
        if (item == null) {
            return;
        }

        // Items are parented to the segment so that their local positions follow its placement and
        // rotation.
        item.transform.parent=(transform);
        item.transform.localEulerAngles = Vector3.zero;

        Vector3 pos = Vector3.zero;
        pos.y = GEN_Y;
        switch (item.Type) {
            case Global.ITEM_GOLD:
                int cacheSize = game.ItemCacheSize[Global.ITEM_GOLD];
                // The gold row holds the first coin plus rowNum more, spaced by ITEM_SPACE_Z along
                // z; a cache size of 8 gives rowNum 4 to 7.
                int rowNum = Random.Range(cacheSize >> 1, cacheSize);
                // A lane is picked from GEN_X, or x 0 when no lanes are set; the row start stays
                // within the middle half of the segment.
                float rowX = GEN_X.Length > 0 ? GEN_X[Random.Range(0, GEN_X.Length)] : 0f;
                float rowZ = Random.Range(-HalfLength * 0.5f, HalfLength * 0.5f);
                pos.x = rowX;
                pos.z = rowZ;
                item.SetPos(pos);
                for (; rowNum > 0; rowNum--) {
                    pos = Vector3.zero;
                    item = game.GenerateItem(item.Type);
                    if (item == null) {
                        return;
                    }
                    item.transform.parent=(transform);
                    pos.x = rowX;
                    pos.y = GEN_Y;
                    pos.z = rowZ + Global.ITEM_SPACE_Z * rowNum;
                    item.SetPos(pos);
                }
                break;

            case Global.ITEM_LAND_MINE: //爆雷
                // Mines keep one unit inside boundWidth on each side and may sit anywhere along
                // the segment's length.
                pos.x = Random.Range(1 - boundWidth, boundWidth-1);
                Random.seed+=(int)pos.x;
                pos.z = Random.Range(-HalfLength, HalfLength);

                Random.seed+=(int)pos.z;

                item.SetPos(pos);
                break;
            case Global.ITEM_BLOCK_LINE1:
            case Global.ITEM_BLOCK_LINE2: //地刺障碍物
                // Blocks stay centred on x 0 and get a random z only.
                pos.z = Random.Range(-HalfLength, HalfLength);
                Random.seed+=(int)pos.z;
                item.SetPos(pos);
                break;
            case Global.ITEM_KMLINE: //kmline
                item.SetPos(pos);
                break;
            default:
                pos.x = GEN_X.Length > 0 ? GEN_X[Random.Range(0, GEN_X.Length)] : 0f;
                Random.seed+=(int)pos.x;
                // Other items start no further back than 30% of the half length, but may reach the
                // far end.
                pos.z = Random.Range(-HalfLength * 0.3f, HalfLength);
                Random.seed+=(int)pos.z;
                item.SetPos(pos);
                break;
        }
    }

    /**
     * state : 状态
     **/
    private void GenerateNpcCars(byte sbState = 0, int num = 0) {
        // Spawns the remaining allowance from NpcCar.RemainNum, or exactly num when num is
        // positive, as long as some allowance remains.
        int rNum = NpcCar.RemainNum();
        if (rNum <= 0) {
            return;
        }
        rNum = num > 0 ? num : rNum;

        NpcCar npcCar = null;

        Vector3 pos = Vector3.zero;
        // Allows up to three consecutive empty results per car before giving up on that car. The
        // counter resets for each car, spawned or given up.
        int tryTime = 3;
        while (rNum > 0) {
            npcCar = game.GenerateNpcCar();
            if (npcCar != null) {
                // The shared helper object turns a local spot on this segment into a world
                // position and rotation, which are then copied to the car.
                Transform ptrans = positionObj.transform;
                ptrans.parent=(transform);
                pos.x = GEN_X.Length > 0 ? GEN_X[Random.Range(0, GEN_X.Length)] : 0f;
                pos.y = GEN_Y;
                pos.z = Random.Range(-HalfLength * 0.6f, HalfLength * 0.6f);
                ptrans.localPosition = pos;
                ptrans.localEulerAngles = Vector3.zero;
                ptrans.parent=(null);

                npcCar.Init();
                npcCar.transform.position = ptrans.position;
                npcCar.transform.eulerAngles = ptrans.eulerAngles;
                npcCar.SubState = sbState;
                npcCar.CurScene = this;
                rNum--;
                tryTime = 3;
            } else if (--tryTime <= 0) {
                rNum--;
                tryTime = 3;
            }
        }
    }
    //产生装饰物
    private void GenerateOrnament()
    {
        if (RandomOrnament == null) return;
        Vector3 scale = Vector3.one;
        // Only x and y are rescaled, each between 30% and 100%.
        scale.x = Random.Range(0.3f, 1f);
        scale.y = Random.Range(0.3f, 1f);
        RandomOrnament.transform.localScale = scale;
        // With probability RandomOrnamentRate the ornament is placed inside the segment and shown;
        // otherwise it is hidden.
        if (Random.Range(0, 1f) < RandomOrnamentRate)
        {
            Vector3 bsize = RandomOrnament.GetComponent<MeshRenderer>().bounds.size;
            Vector3 pos = Vector3.zero;
            float dv = (boundWidth - bsize.z)*0.5f;
            pos.x = Random.Range(-dv, dv);
            dv = HalfLength - bsize.x * 0.5f;
            pos.z = Random.Range(-dv, dv);
            RandomOrnament.transform.localPosition = pos;
            if (!RandomOrnament.activeSelf)
            {
                IceEngine.Utils.CommonUtil.SetActiveRecursively(RandomOrnament, true);
            }
        }
        else if(RandomOrnament.activeSelf)
        {
            IceEngine.Utils.CommonUtil.SetActiveRecursively(RandomOrnament, false);
        }
    }
    /// <summary>
    /// Places this segment ahead of scene along scene's local z by the sum of both half lengths
    /// minus 2, so that they overlap by 2 units; for half lengths 50 and 40 the offset is 88.
    /// </summary>
    void ResetPosition(Scene scene) {
        // When ResetBody has not yet measured the segment, half the world-space bounds length of
        // the body is used.
        if (HalfLength <= 0) {
            HalfLength = trans.Find("body").GetComponent<MeshRenderer>().bounds.size.z * 0.5f;
        }

        if (scene != null) {
            Transform ptrans = positionObj.transform;
            ptrans.parent=(scene.transform);
            Vector3 pos = Vector3.zero;
            pos.z = HalfLength + scene.HalfLength - 2;
            ptrans.localEulerAngles = Vector3.zero;
            ptrans.localPosition = pos;
            ptrans.parent=(null);
            trans.position = ptrans.position;
            trans.eulerAngles = ptrans.eulerAngles;
        }
    }

    /// <summary>
    /// Yaw within 3° of a right angle snaps to it exactly and sets dir, for example 88.5 becomes 90
    /// and RIGHT; other yaws leave dir unchanged, but pitch and roll are still cleared.
    /// </summary>
    private void CalcDir() {
        trans = transform;
        Vector3 v = trans.eulerAngles;
        v.x = v.z = 0;
        if (Mathf.Abs(Mathf.DeltaAngle(v.y, 0)) < 3) {
            dir = CommonEnum.DIR.UP;
            v.y = eulerAngleY = 0;
        } else if (Mathf.Abs(Mathf.DeltaAngle(v.y, 90)) < 3) {
            dir = CommonEnum.DIR.RIGHT;
            v.y = eulerAngleY = 90f;
        } else if (Mathf.Abs(Mathf.DeltaAngle(v.y, 180)) < 3) {
            dir = CommonEnum.DIR.DOWN;
            v.y = eulerAngleY = 180f;
        } else if (Mathf.Abs(Mathf.DeltaAngle(v.y, -90)) < 3) {
            dir = CommonEnum.DIR.LEFT;
            v.y = eulerAngleY = -90f;
        }
        trans.eulerAngles = v;
    }

    /*
     * 资源清除
     * */

    public void Dispose() {
        // A nested segment hands the call to its parent, which must also carry a Scene, so that
        // only the root goes into the pool.
        if (trans.parent != null) {
            trans.parent.GetComponent<Scene>().Dispose();
        } else {
            //转移指场景池
            string key = name;
            if (cache.ContainsKey(key)) {
                if (cache[key] == null) {
                    cache[key] = new List<Scene>();
                }
            } else {
                cache.Add(key, new List<Scene>());
            }
            if (!cache[key].Contains(this)) {
                cache[key].Add(this);
            }

            gameObject.SetActiveRecursively(false);
            PreScene = null;
            NextScene = null;

            // Removes enough other keys to get back to CACHE_LEN − 1 besides this one; with 14
            // keys and a CACHE_LEN of 13 it cleans 2.
            CleanCache(cache.Count - CACHE_LEN + 1, key);
        }
    }



    ///
    /// 系统能力初始化
    /// 
    public static void FirstInit() {
        // Lower memory means fewer pool keys, and the lowest tier also needs the low platform
        // level; before this runs CACHE_LEN is 0 and every other key is cleaned.
        if (SystemInfo.systemMemorySize < 256 && Global.PF_LV == Global.PL_LOW) {
            CACHE_LEN = 5;
        } else if (SystemInfo.systemMemorySize < 512) {
            CACHE_LEN = 9;
        } else {
            CACHE_LEN = 13;
        }
    }

    /// <summary>
    /// Destroys every pooled object and empties the pool.
    /// </summary>
    public static void Destroy() {
        foreach (var d in cache.Values) {
            foreach(var d2 in d){
                if(d2!=null){
                    Destroy(d2.gameObject);
                }
            }
        }
        cache.Clear();
    }


    private static Scene GetScene(GameObject origin) {
        string key=origin.name;
        //默认从缓存中获取
        Scene scene = null;
        // Reuses the oldest pooled instance of this prefab before instantiating a new one.
        if (cache.ContainsKey(key) && cache[key].Count > 0) {
            scene = cache[key][0];
            cache[key].RemoveAt(0);
        }

        if (scene == null) {
            scene = (Instantiate(origin) as GameObject).GetComponent<Scene>();
        }
        scene.name = key;
        CurScene = scene;
        return scene;
    }

    /**
     * 清理摄像机场景缓存
     * count : 清理个数
     * excludeKey : 排除类型
     **/
    static void CleanCache(int count = 0, string excludeKey = null) {
        // A count of zero or less falls back to the key surplus over CACHE_LEN; keys are visited
        // from last to first, skipping excludeKey.
        int len=cache.Count;
        count = count <= 0 ? len -CACHE_LEN : count;
        if(count>0){
            string[] keys=new string[len];
            cache.Keys.CopyTo(keys,0);

            while (len-- > 0) {
                if (keys[len] != excludeKey) {
                    CleanCacheKey(keys[len]);
                    if (--count <= 0) { 
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys only inactive instances and removes the key only if its list is already empty.
    /// </summary>
    static void CleanCacheKey(string key) {
        foreach (Scene d in cache[key]) {
            if (d != null) {
                if (!d.gameObject.active) {
                    Destroy(d.gameObject);
                }
            }
        }

        if (cache[key].Count <= 0) {
            cache.Remove(key);
        }
    }

    /// <summary>
    /// Sends every active segment in the loaded scene back to the pool.
    /// </summary>
    public static void DisposeAllScene() {
        //查找存在的场景
        Object[] os = FindSceneObjectsOfType(typeof(Scene));
        foreach (Scene s in os) {
            if (s.gameObject.active) {
                s.Dispose();
            }
        }
    }

    public static Scene Entry(GameObject StartScene, Vector3 pos) {
        Scene scene = GetScene(StartScene);
        // The first segment is built with generation off so the start is empty, and the flag is
        // set back so a later reuse of this pooled instance generates normally.
        scene.enableGenerator = false;
        scene.Init();
        scene.transform.eulerAngles = Vector3.zero;
        scene.transform.position = pos;
        scene.enableGenerator = true;
        scene.dir = CommonEnum.DIR.UP;
        scene.PreScene = null;
        scene.eulerAngleY = 0;
        scene.GetNextScene().transform.eulerAngles = Vector3.zero;
        return scene;
    }


}
