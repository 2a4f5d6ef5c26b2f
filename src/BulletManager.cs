/*
 * Turns "Battle.Bullet.Trigger" events into moving bullets and "Battle.Bullet.Fx.Trigger" events
 * into short-lived hole effects. A trigger is routed by the shooter's unit type. Each shot looks
 * up gun data by id, plays a shot sound, builds one or more BulletItem objects through
 * CreateBullet and queues them with AddHandler. FixedUpdate steps the live bullets, then merges
 * the add and remove queues, so the bullet dictionary is never changed while it is being
 * enumerated.
 */
using System.Collections.Generic;
using UnityEngine;
using XmlConfig;

public class BulletManager : SingletonMonoBehaviour<BulletManager>
{
    /// <summary>
    /// Id counter for bullets. It is pre-incremented in AddHandler, so the first id is 1, and it
    /// only grows, so ids never repeat for this manager.
    /// </summary>
    private int m_Count;
    /// <summary>
    /// Live bullets keyed by id. Entries are added or removed only at the end of FixedUpdate.
    /// </summary>
    private Dictionary<int, BulletItem> m_ItemList = new Dictionary<int, BulletItem>();
    /// <summary>
    /// Bullets made since the last step. They are merged after the enumeration in FixedUpdate,
    /// because adding to m_ItemList during a foreach over its keys would throw.
    /// </summary>
    private List<BulletItem> m_AddList = new List<BulletItem>();
    /// <summary>
    /// Ids to drop at the end of a step. The same id can be queued twice, which is harmless because
    /// Dictionary.Remove on a missing key just returns false.
    /// </summary>
    private List<int> m_RemoveList = new List<int>();
    void Awake()
    {
        // ComAIMonster.ChangeState raises this event with the same three type arguments, and
        // OnDestroy removes both listeners with matching signatures.
        EventManager.AddEventListener<string, int, object[]>("Battle.Bullet.Trigger", OnTriggerHandler);
        EventManager.AddEventListener<int, Vector3, Vector3>("Battle.Bullet.Fx.Trigger", OnFxTriggerHandler);
    }

    void Start()
    {
    }

    void OnTriggerHandler(string uid, int gid, object[] objs)
    {
        // A uid with no unit on the map takes the other-unit path, just like a non-player unit.
        GameUnit gameUnit = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(uid);
        if (gameUnit != null && gameUnit.unitType == GameEditor.UnitType.Player)
        {
            OnPlayerAttackHandler(uid, gid, objs);
        }
        else
        {
            OnOtherAttackHandler(uid, gid, objs);
        }
    }

    void OnPlayerAttackHandler(string uid, int gid, object[] objs)
    {
        DB.DBGun dbGun = CommonData.GetGun(gid);
        // A burst fires one shot now and hands successionNumber - 1 more to TimeManager at
        // successionInterval. For example, successionNumber 3 gives one immediate shot plus two
        // timed ones. In a burst, onceNumber is ignored.
        if (dbGun.successionNumber > 1)
        {
            PlayerAttackSound(uid, dbGun, objs);
            PlayerAttackHandler(uid, dbGun, objs);
            // The delegate captures uid, dbGun and objs, so later shots reuse the start position
            // and rotation of the first trigger.
            TimeManager.Add(dbGun.successionInterval, dbGun.successionNumber - 1, delegate ()
            {
                PlayerAttackSound(uid, dbGun, objs);
                PlayerAttackHandler(uid, dbGun, objs);
                if (CommonData.IsVibrate)
                {
                }
            });
        }
        else
        {
            if (CommonData.IsVibrate)
            {
            }
            PlayerAttackSound(uid, dbGun, objs);
            // When there is no burst, one sound is played and onceNumber bullets are spawned
            // together, each with its own random spread. For example, onceNumber 5 gives five
            // bullets but only one sound.
            if (dbGun.onceNumber > 1)
            {
                for (int i = 0; i < dbGun.onceNumber; i++)
                {
                    PlayerAttackHandler(uid, dbGun, objs);
                }
            }
            else
            {
                PlayerAttackHandler(uid, dbGun, objs);
            }
        }
    }

    private void PlayerAttackSound(string uid, DB.DBGun dbGun, object[] objs)
    {
        // The local player hears their own shots at full volume. Online, other players' shots play
        // at 0.1. The sound is always placed at the main player's position, whoever fired.
        float volume = 1;
        if (MapManager.NetType == GameEditor.NetType.Online)
        {
            if (SingletonMonoBehaviour<PVPManager>.Instance.mainPlayerUid != uid)
            {
                volume = 0.1f;
            }
        }
        FrameworkManager<SoundManager>.Instance.Play(dbGun.shotSound, SingletonMonoBehaviour<MapManager>.Instance.MainPlayerUnit.transform.position, volume);
    }

    private void PlayerAttackHandler(string uid, DB.DBGun dbGun, object[] objs)
    {
        // Type 0 guns still play a sound but make no bullet. CreateBullet handles types 1 to 6.
        if (dbGun.type == 0) return;
        // If objs is missing "BI.Position" or "BI.Rotation", the bullet starts at the world origin
        // with identity rotation.
        Vector3 startPosition = Vector3.zero;
        Quaternion q = Quaternion.Euler(Vector3.zero);
        if (objs != null)
        {
            if (GameUtils.Contains(objs, "BI.Position"))
            {
                startPosition = GameUtils.GetValue<Vector3>(objs, "BI.Position");
            }
            if (GameUtils.Contains(objs, "BI.Rotation"))
            {
                q = GameUtils.GetValue<Quaternion>(objs, "BI.Rotation");
            }
        }
        // A burst's later shots find no unit once the shooter has left the map, and make no bullet.
        GameUnit gameUnit = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(uid);
        if (gameUnit == null) return;
        BulletItem bullet = CreateBullet(dbGun, startPosition, gameUnit.uid, null, gameUnit.attack);
        // Rotation is set before OffsetAngle, so the random spread is applied relative to the
        // aimed direction.
        bullet.gameObject.transform.rotation = q;
        OffsetAngle(dbGun, bullet.gameObject);
        // The bullet is not stepped until the next FixedUpdate has merged it into m_ItemList.
        AddHandler(bullet);
    }

    void OnOtherAttackHandler(string uid, int gid, object[] objs)
    {
        DB.DBGun dbGun = CommonData.GetGun(gid);
        if (dbGun.successionNumber > 1)
        {
            OtherAttackSound(uid, dbGun, objs);
            OtherAttackHandler(uid, dbGun, objs);
            TimeManager.Add(dbGun.successionInterval, dbGun.successionNumber - 1, delegate ()
            {
                OtherAttackSound(uid, dbGun, objs);
                OtherAttackHandler(uid, dbGun, objs);
            });
        }
        else
        {
            OtherAttackSound(uid, dbGun, objs);
            if (dbGun.onceNumber > 1)
            {
                for (int i = 0; i < dbGun.onceNumber; i++)
                {
                    OtherAttackHandler(uid, dbGun, objs);
                }
            }
            else
            {
                OtherAttackHandler(uid, dbGun, objs);
            }
        }
    }

    private void OtherAttackSound(string uid, DB.DBGun dbGun, object[] objs)
    {
        GameUnit gameUnit = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(uid);
        if (gameUnit != null)
        {
            FrameworkManager<SoundManager>.Instance.Play(dbGun.shotSound, gameUnit.GetBulletPosition(), 0.1f);
        }
    }

    private void OtherAttackHandler(string uid, DB.DBGun dbGun, object[] objs)
    {
        if (dbGun.type == 0) return;
        GameUnit gameUnit = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(uid);
        if (gameUnit != null)
        {
            string toUid = null;
            Vector3 startPosition = Vector3.zero;
            Vector3 endPosition = Vector3.zero;
            Quaternion q = Quaternion.Euler(Vector3.zero);
            // With no objs, the bullet starts at the unit's bullet position and aims at the unit
            // named by threatId, raised by that target's height. With no target, endPosition stays
            // zero and the bullet looks at the world origin.
            if (objs == null)
            {
                startPosition = gameUnit.GetBulletPosition();
                GameUnit target = SingletonMonoBehaviour<MapManager>.Instance.GetUnitById(gameUnit.threatId);
                if(target != null)
                {
                    toUid = target.uid;
                    endPosition = target.transform.position + Vector3.up * target.height;
                }
            }
            // When objs is given, toUid stays null and no aim point is computed.
            if (objs != null)
            {
                if (GameUtils.Contains(objs, "BI.Position"))
                {
                    startPosition = GameUtils.GetValue<Vector3>(objs, "BI.Position");
                }
                if (GameUtils.Contains(objs, "BI.Rotation"))
                {
                    q = GameUtils.GetValue<Quaternion>(objs, "BI.Rotation");
                }
            }
            BulletItem bullet = CreateBullet(dbGun, startPosition, uid, toUid, gameUnit.attack);
            // A rotation from objs wins, unless it equals identity. In that case it is treated as
            // absent and LookAt(endPosition) is used.
            if (q != Quaternion.Euler(Vector3.zero))
            {
                bullet.gameObject.transform.rotation = q;
            }
            else
            {
                bullet.gameObject.transform.LookAt(endPosition);
            }
            OffsetAngle(dbGun, bullet.gameObject);
            AddHandler(bullet);
        }
    }

    private BulletItem CreateBullet(DB.DBGun db, Vector3 startPosition, string fromUid, string toUid, float attackValue)
    {
        // The prefab object is loaded and placed before the BulletItem exists. Then db.type picks
        // the BulletItem subclass that drives it.
        GameObject go = SingletonMonoBehaviour<MapManager>.Instance.LoadGameObject(db.bulletModel, "Prefabs/$Fx/");
        SingletonMonoBehaviour<MapManager>.Instance.AddFxRoot(go);
        go.transform.position = startPosition;
        go.SetActive(true);
        BulletItem bulletItem = null;
        if (db.type == 1)
        {
            bulletItem = new BIPointLine();
        }
        else if (db.type == 2)
        {
            bulletItem = new BIPointCurve();
        }
        else if (db.type == 3)
        {
            bulletItem = new BIPointLineToTarget();
        }
        else if (db.type == 4)
        {
            bulletItem = new BIPointCurveToTarget();
        }
        else if (db.type == 5)
        {
            bulletItem = new BIAOE();
        }
        else if (db.type == 6)
        {
            bulletItem = new BIPointFollowToTarget();
        }
        bulletItem.fromUid = fromUid;
        bulletItem.toUid = toUid;
        // Damage is attack times the gun's damage factor, rounded. For example, attack 12 and
        // damage 1.5 give 18. Mathf.RoundToInt rounds halves to even, so 12.5 gives 12.
        bulletItem.value = Mathf.RoundToInt(attackValue * db.damage);
        bulletItem.data = db;
        bulletItem.gameObject = go;
        // A non-empty durability makes the bullet a damageable unit driven by ComAIBullet. Its
        // format is "flag,hp", and hp is set only when the flag is "1"; for example, "1,30" gives
        // hp 30.
        if(!string.IsNullOrEmpty(db.durability))
        {
            bulletItem.gameUnit = bulletItem.gameObject.AddComponent<GameUnit>();
            ComAIBullet comAIBullet = new ComAIBullet();
            comAIBullet.Init(bulletItem);
            bulletItem.gameUnit.Init(null, null, null, comAIBullet, null, 1);
            bulletItem.gameUnit.unitType = GameEditor.UnitType.Item;
            string[] strs = db.durability.Split(',');
            if(strs[0] == "1")
            {
                bulletItem.gameUnit.hp = int.Parse(strs[1]);
                bulletItem.gameUnit.unitType = GameEditor.UnitType.Item;
            }
        }
        return bulletItem;
    }

    private void OffsetAngle(DB.DBGun dbGun, GameObject go)
    {
        // Each axis gets an independent random angle in degrees within plus or minus offsetAngle.
        // An offsetAngle of 0 leaves the rotation unchanged.
        float y = Random.Range(-dbGun.offsetAngle, dbGun.offsetAngle);
        float x = Random.Range(-dbGun.offsetAngle, dbGun.offsetAngle);
        float z = Random.Range(-dbGun.offsetAngle, dbGun.offsetAngle);
        go.transform.Rotate(new Vector3(x, y, z));
    }

    /// <summary>
    /// Spawns the gun's hole model at the given position with zero rotation, and unloads it through
    /// a TimeManager callback with delay 1. An unknown gun id does nothing.
    /// </summary>
    private void OnFxTriggerHandler(int gid, Vector3 position, Vector3 vec)
    {
        DB.DBGun dbGun = CommonData.GetGun(gid);
        if (dbGun != null)
        {
            GameObject go = SingletonMonoBehaviour<MapManager>.Instance.LoadGameObject(dbGun.holeModel, "Prefabs/$Fx/");
            SingletonMonoBehaviour<MapManager>.Instance.AddFxRoot(go);
            go.transform.position = position;
            go.transform.eulerAngles = Vector3.zero;
            go.SetActive(true);
            TimeManager.Add(1, delegate ()
            {
                SingletonMonoBehaviour<MapManager>.Instance.UnloadGameObject(go);
            });
        }
    }

    private void AddHandler(BulletItem bullet)
    {
        // The id is assigned before Init, and the bullet only joins m_AddList here.
        bullet.id = ++m_Count;
        bullet.Init();
        m_AddList.Add(bullet);
    }

    /// <summary>
    /// Disposal happens at once, but the dictionary entry is removed at the end of the next
    /// FixedUpdate. An id still waiting in m_AddList is not disposed; it is merged and then removed
    /// in the same step.
    /// </summary>
    private void RemoveHandler(int id)
    {
        if (m_ItemList.ContainsKey(id))
        {
            m_ItemList[id].Dispose();
        }
        m_RemoveList.Add(id);
    }

    /// <summary>
    /// Disposes and queues every live bullet. Bullets still in m_AddList are untouched and become
    /// live on the next step.
    /// </summary>
    public void ClearHandler()
    {
        foreach (int item in m_ItemList.Keys)
        {
            m_ItemList[item].Dispose();
            m_RemoveList.Add(item);
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Order matters here. Bullets update first, then queued adds are merged, then removals. A
    /// bullet added this step first updates on the next step, and an id added and removed in the
    /// same step is removed here. A disposed bullet is removed at the end of the step it ends in.
    /// </summary>
    void FixedUpdate()
    {
        foreach (int item in m_ItemList.Keys)
        {
            // The state is read again after Update, so a bullet that disposes itself while
            // updating is queued in the same pass.
            if (!m_ItemList[item].isDisposable)
            {
                m_ItemList[item].Update();
            }
            if (m_ItemList[item].isDisposable)
            {
                m_RemoveList.Add(item);
            }
        }
        foreach (BulletItem item in m_AddList)
        {
            // Dictionary.Add would throw on a duplicate key. Ids are unique because m_Count only
            // increases.
            m_ItemList.Add(item.id, item);
        }
        m_AddList.Clear();
        foreach (int item in m_RemoveList)
        {
            m_ItemList.Remove(item);
        }
        m_RemoveList.Clear();
    }

    void OnDestroy()
    {
        EventManager.RemoveEventListener<string, int, object[]>("Battle.Bullet.Trigger", OnTriggerHandler);
        EventManager.RemoveEventListener<int, Vector3, Vector3>("Battle.Bullet.Fx.Trigger", OnFxTriggerHandler);
    }
}
