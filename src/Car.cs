/*
 * Drives one car through a chain of Scene segments on each physics step. FixedUpdate advances
 * CurScene through GetCurScene, dispatches on the byte state to DoNormal, DoDie or the DoState
 * hook, and kills the car when it falls too far below the scene's DeadLine. Init must run before
 * the first FixedUpdate, because it caches the transform, rigidbody, collider and back wheel that
 * the per-step code reads. The state property runs exit and init hooks on every change, and HP
 * feeds into it, so reaching zero starts the die sequence. Fire, explosion and dust effects are
 * spawned as children of the car so they can be found and removed later.
 */
using UnityEngine;
using System.Collections.Generic;
using IceEngine.Utils;
using IceEngine.Timer;
using CommonEnum;

public abstract class Car : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// These are the built-in states. ST_HURT has no branch of its own in the state setter, so
    /// entering or leaving it goes through InitState and ExitState, while FixedUpdate still runs
    /// DoNormal for it.
    /// </summary>
    public const byte ST_NORMAL = 0;
    public const byte ST_DIE = 1;
    public const byte ST_HURT = 2;
    public const byte ST_LEN = 3;
    #endregion

    #region Common Field/Properties
    [HideInInspector]
    public float HalfLength = 0.0f;

    [HideInInspector]
    public Scene CurScene = null;

    [HideInInspector]
    public Transform trans = null;




    protected static Camera cam;
    protected static Transform cam_trans;
    
    protected Transform body;

    /// <summary>
    /// Half of the body mesh's bounding size, used to scatter bullet hit effects around the car.
    /// </summary>
    protected Vector3 HalfBoundSize;


    protected IceShadow shadow;
    protected BoxCollider _collider;

    #region
    /// <summary>
    /// Track-making window. StartTracks sets a start time and a random duration, and MakeTracks
    /// spawns marks until that duration runs out. A zero start time means tracks are off.
    /// </summary>
    protected float StartTracksTime;
    protected float MakeTracksDuration;
    protected float lastMakeTrackTime;
    #endregion

    /// <summary>
    /// Raw state storage. Write through the state property so the exit and init hooks run; only
    /// Dispose sets it directly.
    /// </summary>
    protected byte _state = ST_NORMAL;
    protected byte _preState = ST_NORMAL;

    /// <summary>
    /// Derived in Init from the back wheel mesh when it is not already positive. DoNormal compares
    /// the ground distance against it.
    /// </summary>
    protected float wheelRadius;
    protected float wheelWidth;
    protected Transform backWheel;

    protected Rigidbody _rigid;

    protected float _hp;


    protected float last_turn_time = 0;
    protected float last_turn_x = 0;

    protected float lastShootTime = 0;

    protected TURN_DIR turnDir;

    /// <summary>
    /// Time.realtimeSinceStartup, captured at the start of each FixedUpdate. The timing checks for
    /// shoot effects, tracks and turns all compare against this value.
    /// </summary>
    protected float now;

    /// <summary>
    /// Signed distances from the left and right lateral bounds, computed in ReviseCarTransform. A
    /// negative Dis_L or a positive Dis_R means the car was outside.
    /// </summary>
    protected float Dis_L;
    protected float Dis_R;


    /// <summary>
    /// Reused for the ground raycast in DoNormal. MakeTracks later reads rh's point, so tracks land
    /// where the last raycast hit.
    /// </summary>
    protected Ray r = new Ray();
    protected RaycastHit rh = new RaycastHit();

    /// <summary>
    /// Fire effects currently attached by ShowFireFx, oldest first.
    /// </summary>
    protected readonly List<GameObject> Fires = new List<GameObject>();

    protected bool _shootFxEnable = true;

    protected bool isCarOnRoad = true;

    protected bool _stopLogic = false;

    public float DriftSpeedRate = 1.1f;

    protected Transform drift_rotate;
    #endregion

    public int MaxHp;
    public float Power;
    public float DefaultSpeed;

    public Transform[] Wheels;
    public bool enableWheelsRotate;
    
    public GameObject[] Explosion;

    public GameObject BulletHurt;
    public GameObject FireFx;
    public GameObject BlueFireFx;
    public GameObject TrackFx;


    public float BulletSpeed = 30.0f;
    public float FireRate = 0.2f;
    public LSTurret[] Guns;
    public GameObject[] ShootFx;
    public int MaxShowExpoNum = 1;

    public enum TURN_DIR { NORMAL = 0, LEFT = 1, RIGHT = 2 }

    protected static readonly Vector3 wheelRotateAxis = new Vector3(1, 0, 0);

    /// <summary>
    /// Moves the car into the next scene once it is close enough. The candidate is the scene after
    /// CurScene, or after the global current scene when CurScene is null. If the car lies within
    /// both half-lengths of it, CurScene switches, and a car below the new DeadLine is lifted onto
    /// it with its velocity cleared. For example, a scene half-length of 50 and a car half-length
    /// of 2 switch once GetDeltaDis returns 52 or less.
    /// </summary>
    protected void GetCurScene()
    {
        //********************************************
        //Next Scene 有可能是null吗?
        //有可能, 当任务脚本, 设置超级速度到危险区之后
        //小车就不再从上一个Scene进入下一个Scene
        //故, Next Scene会设置为null
        //********************************************

        Scene cur = CurScene == null ? Scene.CurScene.NextScene : CurScene.NextScene;

        if (cur == null)
        {
            return;
        }

        Vector3 pos = trans.position;

        float dis = cur.GetDeltaDis(pos);
        if (dis <= cur.HalfLength + HalfLength)
        {
            CurScene = cur;
            if (pos.y < cur.DeadLine)
            {
                ResetVelocity();
                pos.y = cur.DeadLine;
            }
            trans.position = pos;
        }
    }

    protected virtual void Start()
    {
        // Needs a child named body with a MeshRenderer. Renderer bounds are in world space, so the
        // car's scale and rotation at start affect these sizes.
        HalfBoundSize = transform.Find("body").GetComponent<MeshRenderer>().bounds.size * 0.5f;
        HalfLength = HalfBoundSize.z;

        if (CurScene == null)
        {
            CurScene = Scene.CurScene;
        }
    }

    protected abstract void _Init();

    /// <summary>
    /// Per-step driver. While the game is paused it only sets StopLogic, which makes the rigidbody
    /// kinematic and disables the guns. The first unpaused step clears it again before any logic
    /// runs.
    /// </summary>
    private void FixedUpdate()
    {
        if (Global.GAME_PAUSE) { StopLogic = true; return; }
        if (_stopLogic) { StopLogic = false; }

        now = Time.realtimeSinceStartup;
        GetCurScene();

        if (CurScene == null)
        {
            return;
        }


        // Turns the muzzle effects off once more than one second has passed since On_BulletFire
        // last recorded lastShootTime.
        if (ShootFx != null && _shootFxEnable && now - lastShootTime > 1.0f)
        {
            ShootFxEnable = false;
            lastShootTime = 0;
        }

        // Any state value other than the three built-ins goes to the DoState hook for subclasses.
        switch (state)
        {
            case ST_NORMAL:
            case ST_HURT:
                DoNormal();
                break;
            case ST_DIE:
                DoDie();
                break;
            default:
                DoState(state);
                break;
        }

        if (enableAfterFixedUpdate)
        {
            AfterFixedUpdate();
        }

        // Falling more than 6 units below the scene's DeadLine kills the car, and the state setter
        // then runs InitDie.
        if (trans.position.y < CurScene.DeadLine - 6f)
        {
            state = Car.ST_DIE;
        }
    }

    public bool enableAfterFixedUpdate = false;
    protected virtual void AfterFixedUpdate()
    {
    }

    /// <summary>
    /// A change calls the exit hook of the old state, then the init hook of the new one, with
    /// _preState recording the old value. Assigning the current value does nothing, so hooks never
    /// run twice for the same state.
    /// </summary>
    public byte state
    {
        get
        {
            return _state;
        }
        set
        {
            if (_state == value) return;

            _preState = _state;
            _state = value;

            switch (_preState)
            {
                case ST_NORMAL:
                    ExitNormal();
                    break;
                case ST_DIE:
                    ExitDie();
                    break;
                default:
                    ExitState(_preState);
                    break;
            }

            switch (_state)
            {
                case ST_NORMAL:
                    InitNormal();
                    break;
                case ST_DIE:
                    InitDie();
                    break;
                default:
                    InitState(_state);
                    break;
            }
        }
    }

    protected virtual void InitState(byte state)
    {
    }

    protected virtual void DoState(byte state)
    {
    }

    protected virtual void ExitState(byte state)
    {
    }

    /// <summary>
    /// Resets the car for use or reuse. The first call caches components, and on low quality it
    /// destroys the Shadow child. Every call detaches the car from any parent, kills tweens on the
    /// car and its transform, reactivates it, and restores speed, gun settings, HP and rotation. It
    /// then enters ST_NORMAL and runs the subclass _Init before physics is turned back on and
    /// velocity cleared.
    /// </summary>
    public void Init()
    {
        if (trans == null)
        {
            trans = transform;
            body = trans.Find("body");

            Transform shadowTrans = trans.Find("Shadow");

            if (shadowTrans != null)
            {
                if (Global.PF_LV == Global.PL_LOW)
                {
                    Destroy(shadowTrans.gameObject);
                }
                else
                {
                    shadow = shadowTrans.GetComponent<IceShadow>();
                }
            }

            _collider = trans.GetComponent<BoxCollider>();
            _rigid = trans.GetComponent<Rigidbody>();

            // The last entry of Wheels is taken as the back wheel, which anchors the ground
            // raycast and the dust effect.
            if (backWheel == null && Wheels != null)
            {
                backWheel = Wheels[Wheels.Length - 1];
            }

            if (wheelRadius <= 0 && backWheel != null)
            {
                Vector3 wheelScale = backWheel.GetComponent<MeshRenderer>().bounds.size;
                // Example: a wheel mesh 1.0 tall and 0.5 wide gives a radius of 0.6 and a width of
                // 0.225.
                wheelRadius = wheelScale.y * 0.6f;
                wheelWidth = wheelScale.x * 0.45f;
            }
        }

        trans.parent = null;

        //tween
        Go.killAllTweensWithTarget(this);
        Go.killAllTweensWithTarget(trans);

        CommonUtil.SetActiveRecursively(gameObject, true);

        turnDir = TURN_DIR.NORMAL;

        Speed = DefaultSpeed;
        GunPower = Power;
        SetBulletSpeed(BulletSpeed);
        SetFireRate(FireRate);
        HP = MaxHp;
        ShootFxEnable = false;

        trans.eulerAngles = Vector3.zero;

        // If the car was already normal, the setter returns early and InitNormal is skipped; Speed
        // was already set above.
        state = ST_NORMAL;
        AutoShoot = true;

        _Init();

        // Comes after _Init, so subclass setup finishes before physics resumes.
        _rigid.isKinematic = false;
        ResetVelocity();
        
        enabled = true;

        Random.seed = Random.Range(-10000, 10000);
    }

    public Bounds GetBounds()
    {
        return _collider.bounds;
    }

    protected void ResetVelocity()
    {
        if (_rigid != null)
        {
            _rigid.angularVelocity = Vector3.zero;
            _rigid.velocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Die entry: it stops forward speed, spawns explosions, and hands Dispose to IceTimer.Start
    /// with a 2.0 argument. The timer, not this call, deactivates the car.
    /// </summary>
    protected virtual void InitDie()
    {
        Speed = 0;
        ShowExpoFx();
        IceTimer.Start(2.0f, 1, null, Dispose, true);
    }

    protected virtual void ExitDie()
    {
    }

    protected virtual void DoDie()
    {
    }

    protected virtual void InitNormal()
    {
        Speed = DefaultSpeed;
    }

    protected virtual void ExitNormal()
    {
    }

    /// <summary>
    /// Normal movement. A ray is cast 20 units down from the back wheel against layer 0 only, and
    /// the car counts as on the road when the hit lies within wheelRadius. Off the road the scene
    /// speed scale drops to 60 percent, so Speed 10 with speedScale 1 moves at 6.
    /// ReviseCarTransform then clamps position and tilt.
    /// </summary>
    protected virtual void DoNormal()
    {
        float s = CurScene.speedScale;
        r.origin = backWheel.position;
        r.direction = Vector3.down;
        isCarOnRoad = false;
        if (Physics.Raycast(r, out rh, 20, 1 << 0))
        {
            //道路边缘检测
            isCarOnRoad = Vector3.Distance(r.origin, rh.point) <= wheelRadius;
        }

        if (!isCarOnRoad)
        {
            s *= 0.6f;
        }

        float speed = Speed * s;

        Move(speed);

        WheelsRotate(speed);

        ReviseCarTransform();
    }

    /// <summary>
    /// Moves along the car's local forward axis by speed times the fixed step and returns that
    /// distance; subclasses may override it.
    /// </summary>
    protected virtual float Move(float speed)
    {
        float delta = speed * Time.fixedDeltaTime;
        trans.Translate(Vector3.forward * delta);
        return delta;
    }

    protected void WheelsRotate(float speed)
    {
        foreach (var w in Wheels)
        {
            w.RotateAroundLocal(Vector3.right, speed);//Vector3.right rotate by x axis
        }
    }

    /// <summary>
    /// Adds or removes one child named dust at the back wheel, using the current scene's DustFx
    /// prefab. A request to show is ignored while dust already exists, and nothing happens when the
    /// scene or the prefab is missing.
    /// </summary>
    protected void ShowDust(bool value)
    {
        if (Scene.CurScene == null)
        {
            return;
        }

        GameObject dustFx = Scene.CurScene.DustFx;

        if (dustFx != null)
        {
            if (value)
            {
                if (trans.Find("dust") != null)
                {
                    
                    return;
                }

                GameObject go = Instantiate(dustFx) as GameObject;
                go.name = "dust";
                go.transform.parent = trans;
                go.transform.localPosition = backWheel.localPosition;
                go.transform.localEulerAngles = Vector3.zero;
            }
            else
            {
                Transform dustTrans = trans.Find("dust");
                if (dustTrans != null)
                {
                    Destroy(dustTrans.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Opens a track window that starts now and lasts a random time between minTime and maxTime.
    /// </summary>
    protected void StartTracks(float minTime, float maxTime)
    {
        StartTracksTime = now;
        MakeTracksDuration = Random.Range(minTime, maxTime);
    }

    protected void EndTracks()
    {
        StartTracksTime = 0;
        MakeTracksDuration = 0;
    }

    /// <summary>
    /// Spawns a TrackFx prefab at the last raycast hit, at most once every 0.07 seconds, oriented
    /// by the car's rotation. When the window runs out, tracks and dust are switched off.
    /// </summary>
    protected void MakeTracks()
    {
        if (StartTracksTime <= 0 || TrackFx == null)
        {
            return;
        }

        //超过时间停止喷漆耗
        if (now - StartTracksTime > MakeTracksDuration)
        {
            EndTracks();
            ShowDust(false);
        }
        if (now - lastMakeTrackTime > 0.07f)
        {
            
            lastMakeTrackTime = now;

            GameObject go = Instantiate(TrackFx) as GameObject;
            go.transform.up = rh.normal;
            go.transform.eulerAngles = trans.eulerAngles;
            go.transform.position = rh.point;
        }
    }

    /// <summary>
    /// Shifts the car sideways by x and sets its yaw to 15 degrees per unit of x relative to the
    /// scene's heading, adding 6 degrees of roll per unit. Roll builds up across calls, and
    /// ReviseCarTransform caps it at 30. Example: x of 0.2 gives the scene yaw plus 3 and adds 1.2
    /// of roll.
    /// </summary>
    protected void Turn(float x)
    {
        trans.Translate(Vector3.right * x);

        Vector3 e = trans.localEulerAngles;
        e.y = x * 15 + CurScene.eulerAngleY;
        e.z += x * 6;
        trans.localEulerAngles = e;

        last_turn_time = now;
        last_turn_x = x;
    }

    /// <summary>
    /// Keeps the car inside its scene's lateral and height limits, and within 30 degrees of roll
    /// and pitch, after it has moved.
    /// </summary>
    protected virtual void ReviseCarTransform()
    {
        Vector3 newPos = trans.position;
        Vector3 stdLinePos = CurScene.transform.position;

        //左右限制
        float boundWidth = CurScene.boundWidth;
        float deadLine = CurScene.DeadLine;
        float lessBound = 0, greaterBound = 0;
        // Scenes running UP or DOWN limit x, and any other direction limits z. Example: a scene at
        // x 0 with boundWidth 4 puts pos.x 5 at Dis_R 1, so the car is pulled back to 4.
        if (CurScene.dir == DIR.UP || CurScene.dir == DIR.DOWN)
        {
            lessBound = stdLinePos.x - boundWidth;
            greaterBound = stdLinePos.x + boundWidth;

            Dis_L = newPos.x - lessBound;
            Dis_R = newPos.x - greaterBound;
            newPos.x = Dis_L < 0 ? lessBound : Dis_R > 0 ? greaterBound : newPos.x;
        }
        else
        {
            lessBound = stdLinePos.z - boundWidth;
            greaterBound = stdLinePos.z + boundWidth;

            Dis_L = newPos.z - lessBound;
            Dis_R = newPos.z - greaterBound;
            newPos.z = Dis_L < 0 ? lessBound : Dis_R > 0 ? greaterBound : newPos.z;
        }

        // Below deadLine - 5, the lower limit can snap the car up to deadLine. Otherwise the upper
        // limit caps height at deadLine + 16.
        if (newPos.y < deadLine - 5)
        {
            if (CurScene.limitHighMin)
            {
                newPos.y = newPos.y < deadLine ? deadLine : newPos.y;
            }
        }
        else
        {
            //向上限制
            if (CurScene.limitHighMax)
            {
                newPos.y = newPos.y > deadLine + 16 ? deadLine + 16 : newPos.y;
            }
        }

        trans.position = newPos;

        //车身儿自身的旋转角儿, 处于合理范围之内
        Vector3 eularAngles = trans.localEulerAngles;
        // DeltaAngle maps the stored 0 to 360 angle into -180 to 180 before clamping. So 40
        // becomes 30 and 300 (which is -60) becomes -30, while 350 (which is -10) is left as
        // stored.
        float newAngle = Mathf.DeltaAngle(0, eularAngles.z);
        eularAngles.z = newAngle > 30 ? 30 : newAngle < -30 ? -30 : eularAngles.z;
        newAngle = Mathf.DeltaAngle(0, eularAngles.x);
        eularAngles.x = newAngle > 30 ? 30 : newAngle < -30 ? -30 : eularAngles.x;
        trans.localEulerAngles = eularAngles;
    }

    /// <summary>
    /// Dust is removed by its name first. Then every direct child whose name starts with FX_
    /// (explosions, fires and blue fires) is collected and destroyed.
    /// </summary>
    public void DestroyAllEffectFx()
    {
        ShowDust(false);

        int childCnt = trans.childCount;
        List<GameObject> childGosToDestroy = new List<GameObject>();
        Transform child = null;
        while (childCnt-- > 0)
        {
            child = trans.GetChild(childCnt);

            if (child.name.StartsWith("FX_"))
            {
                childGosToDestroy.Add(child.gameObject);

            }
        }

        if (childGosToDestroy.Count > 0)
        {
            foreach (GameObject go in childGosToDestroy)
            {
                Destroy(go);
            }
        }
    }

    /// <summary>
    /// Deactivates the car and its children, and marks it dead by writing _state directly, so no
    /// state hooks run. It then turns physics back on, kills tweens, clears velocity and removes
    /// attached effects.
    /// </summary>
    public virtual void Dispose()
    {
        enabled = false;
        CommonUtil.SetActiveRecursively(gameObject, false);
        if (_state != ST_DIE)
        {
            _state = ST_DIE;
        }
        if (_rigid.isKinematic)
        {
            _rigid.isKinematic = false;
        }

        //tween
        Go.killAllTweensWithTarget(this);
        Go.killAllTweensWithTarget(trans);

        ResetVelocity();

        DestroyAllEffectFx();
    }

    public float Speed { get; set; }

    /// <summary>
    /// Clamped to the range 0 to MaxHp. A value approximately equal to the current HP is ignored,
    /// so repeated writes do not redo the fire effects.
    /// </summary>
    public float HP
    {
        get
        {
            return _hp;
        }
        set
        {
            value = value < 0 ? 0 : value > MaxHp ? MaxHp : value;
            if (Mathf.Approximately(_hp, value))
            {
                return;
            }
            SetHP(value);
        }
    }


    /// <summary>
    /// Zero HP switches to ST_DIE. Otherwise the fire count is MaxHp / (hp + 0.19 * MaxHp),
    /// truncated. With MaxHp 100, hp 100 gives 0 fires, hp 50 gives 1, hp 10 gives 3 and hp 1 gives
    /// 5.
    /// </summary>
    protected virtual void SetHP(float value)
    {
        _hp = value;
        if (_hp <= 0)
        {
            state = ST_DIE;
        }
        else
        {
            ShowFireFx((int)(MaxHp / (_hp + MaxHp * 0.19f)));
        }
    }

    /// <summary>
    /// Reading reports the first gun's flag as the car's value; writing applies the value to every
    /// gun.
    /// </summary>
    protected virtual bool AutoShoot
    {
        get
        {
            if (Guns.Length > 0)
            {
                return Guns[0].AutoShoot;
            }
            return false;
        }
        set
        {
            if (Guns.Length > 0)
            {
                if (Guns.Length == 1)
                {
                    Guns[0].AutoShoot = value;
                    return;
                }
                foreach (var g in Guns)
                {
                    g.AutoShoot = value;
                }
            }
        }
    }

    public void SetTarget(GameObject obj)
    {
        if (Guns.Length > 0 && obj != null)
        {
            foreach (var g in Guns)
            {
                g.SetTarget(obj, true);
            }
        }
    }

    public virtual void SetBulletSpeed(float speed)
    {
        if (Guns.Length > 0)
        {
            foreach (var g in Guns)
            {
                g.BulletSpeed = speed;
            }
        }
    }

    public virtual void SetFireRate(float rate)
    {
        if (Guns.Length > 0)
        {
            foreach (var g in Guns)
            {
                g.FiringRate = rate;
            }
        }
    }

    /// <summary>
    /// Stores the flag and activates or deactivates every ShootFx object with it. FixedUpdate turns
    /// it off after one second without a shot.
    /// </summary>
    protected bool ShootFxEnable
    {
        get
        {
            return _shootFxEnable;
        }
        set
        {
            _shootFxEnable = value;
            if (ShootFx.Length > 0)
            {
                if (ShootFx.Length == 1)
                {
                    ShootFx[0].SetActiveRecursively(value);
                    return;
                }
                foreach (var f in ShootFx)
                {
                    f.SetActiveRecursively(value);
                }
            }
        }
    }

    /// <summary>
    /// Reading returns Power, not the value last written. Writing sets the damage power on every
    /// gun.
    /// </summary>
    protected float GunPower
    {
        get
        {
            return Power;
        }
        set
        {
            if (Guns.Length > 0)
            {
                foreach (var g in Guns)
                {
                    g.ProjectileDamagePower = value;
                }
            }
        }
    }

    /// <summary>
    /// True makes the rigidbody kinematic and disables every gun, and false restores both. Writing
    /// the current value does nothing.
    /// </summary>
    public virtual bool StopLogic
    {
        get
        {
            return _stopLogic;
        }
        set
        {
            if (_stopLogic == value)
            {
                return;
            }
            _rigid.isKinematic = _stopLogic = value;
            if (Guns.Length > 0)
            {
                foreach (var g in Guns)
                {
                    g.enabled = !value;
                }
            }
        }
    }

    /// <summary>
    /// Spawns explosion prefabs at random points in the upper half of the collider bounds, parented
    /// to the car and named FX_EXPO so DestroyAllEffectFx removes them. On low quality the first
    /// prefab is always used.
    /// </summary>
    protected void ShowExpoFx()
    {
        if (Explosion.Length <= 0)
        {
            return;
        }

        // Random.Range on ints excludes the upper bound, so this gives 1 to MaxShowExpoNum
        // explosions.
        int showerNum = MaxShowExpoNum > 1 ? Random.Range(1, MaxShowExpoNum + 1) : 1;
        Bounds bounds = _collider.bounds;

        GameObject expoPrb = null;
        Vector3 expoPos = Vector3.zero;
        while (showerNum-- > 0)
        {
            if (Global.PF_LV == Global.PL_LOW)
            {
                expoPrb = Explosion[0];
            }
            else
            {
                expoPrb = Explosion[Random.Range(0, Explosion.Length)];
            }
            expoPos = new Vector3(Random.Range(bounds.min.x, bounds.max.x),
                                                    Random.Range(bounds.center.y, bounds.max.y),
                                                    Random.Range(bounds.min.z, bounds.max.z));
            GameObject expo = Instantiate(expoPrb, expoPos, Quaternion.identity) as GameObject;

            expo.transform.parent = trans;
            expo.name = "FX_EXPO";
        }

        SoundManager.PlaySound((int)Global.GAME_SOUND.expo);
    }

    /// <summary>
    /// Brings the number of tracked FX_FIRE children to num. Missing fires are spawned in the upper
    /// half of the collider bounds, and surplus ones are destroyed oldest first. Example: with 1
    /// fire and num 3, two fires are added.
    /// </summary>
    protected void ShowFireFx(int num)
    {
        num = num < 0 ? 0 : num;

        if (FireFx != null && Fires.Count != num)
        {
            int delta = num - Fires.Count;

            if (delta > 0)
            {
                Bounds bounds = _collider.bounds;
                while (delta-- > 0)
                {
                    GameObject fire = null;
                    Vector3 firePos = new Vector3(Random.Range(bounds.min.x, bounds.max.x),
                                                            Random.Range(bounds.center.y, bounds.max.y),
                                                            Random.Range(bounds.min.z, bounds.max.z));
                    fire = Instantiate(FireFx, firePos, Quaternion.identity) as GameObject;
                    fire.transform.parent = trans;
                    fire.name = "FX_FIRE";
                    Fires.Add(fire);
                }
            }
            else
            {
                while (delta++ < 0)
                {
                    GameObject fire = Fires[0];
                    Fires.RemoveAt(0);
                    Destroy(fire);
                }
            }
        }
    }

    /// <summary>
    /// Adds num blue fires on every call without tracking them, so only DestroyAllEffectFx removes
    /// them.
    /// </summary>
    protected void ShowBlueFire(int num)
    {
        num = num < 0 ? 0 : num;

        if (BlueFireFx != null)
        {
            Bounds bounds = _collider.bounds;
            while (num-- > 0)
            {
                GameObject fire = null;
                Vector3 firePos = new Vector3(Random.Range(bounds.min.x, bounds.max.x),
                                                        Random.Range(bounds.center.y, bounds.max.y),
                                                        Random.Range(bounds.min.z, bounds.max.z));
                fire = Instantiate(BlueFireFx, firePos, Quaternion.identity) as GameObject;
                fire.transform.parent = trans;
                fire.name = "FX_BLUE_FIRE";
            }
        }
    }

    /// <summary>
    /// Returns false when no collider has been cached yet.
    /// </summary>
    public bool Intersects(Bounds bounds)
    {
        if (_collider != null)
        {
            return _collider.bounds.Intersects(bounds);
        }
        return false;
    }

    public virtual void On_MissileFire(GameObject obj)
    {

    }

    public virtual void On_HitByMissile(LSHit hit)
    {
    }

    /// <summary>
    /// Turns on the muzzle effects and records the shot time that FixedUpdate's one-second timeout
    /// checks.
    /// </summary>
    public virtual void On_BulletFire(GameObject obj)
    {
        
        if (!ShootFxEnable)
        {
            ShootFxEnable = true;
        }
        SoundManager.PlaySound((int)Global.GAME_SOUND.shoot);
        lastShootTime = now;
    }

    /// <summary>
    /// Damage applies only while HP is positive. The hit effect spawns either way, at a random
    /// point inside the half-size box around the car.
    /// </summary>
    public virtual void On_HitByBullet(LSHit hit)
    {
        if (_hp > 0)
        {
            HP -= hit.power;
        }

        Vector3 pos = transform.position;
        pos.x += Random.Range(-HalfBoundSize.x, HalfBoundSize.x);
        pos.y += Random.Range(-HalfBoundSize.y, HalfBoundSize.y);
        pos.z += Random.Range(-HalfBoundSize.z, HalfBoundSize.z);
        ShowBulletHurtFx(pos);
    }

    protected void ShowBulletHurtFx(Vector3 pos)
    {
        if (BulletHurt != null)
        {
            GameObject go = Instantiate(BulletHurt) as GameObject;
            go.transform.position = pos;
            go.transform.parent = transform;
        }
    }
}
