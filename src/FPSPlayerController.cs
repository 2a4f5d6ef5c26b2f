/*
 * Runs a first-person shooter player on top of the base controller. Init looks up the child nodes
 * and subscribes to the attack and gun-change events. An attack fires through the shared event
 * bus, spends clip bullets and starts a timed reload when the clip runs out. The current gun, clip
 * counts, cooldowns and timer ids are shared by these paths, and Dispose cancels the pending
 * timers. Update publishes the monster under the aim ray, and FixedUpdate runs movement. Init must
 * run first, and attacks do nothing until a gun-change event fills the clip.
 */
using System.Collections.Generic;
using UnityEngine;
using GameEditor;
using DB;

public class FPSPlayerController : BasePlayerController
{
    [SerializeField]
    private GameObject m_EffectNode;    //特效节点
    [SerializeField]
    private GameObject m_MainCameraNode;    //主相机节点
    [SerializeField]
    private GameObject m_BulletPoint;   //子弹发射点
    [SerializeField]
    private List<GameObject> m_EffectList = new List<GameObject>();
    private GameUnit m_GameUnit;
    private DBGun m_CurGun; //当前使用的枪
    /// <summary>
    /// Holds a Time.time timestamp for the next allowed shot, not a duration.
    /// </summary>
    private float m_BulletCD;     //开枪频率
    /// <summary>
    /// Nonzero while the special attack is cooling down; a timer resets it to 0.
    /// </summary>
    private float m_BoomCD;       //炸弹投掷冷却
    private int m_BulletMax;        //子弹最大数量
    private int m_BulletCount;      //当前子弹的数量
    /// <summary>
    /// Holds the aim position as a world point seen by the UI camera, set on each gun change.
    /// </summary>
    private Vector3 m_UiPosition;  //ui触控点的位置
    private int m_CdTimeId;       //弹夹填充冷却id
    private int m_ReloadTimeId;   //装弹音效id
    private int m_FxTimeId;       //射击特效id

    private bool m_IsMouseDown;     //鼠标按下

    public GameObject BulletPoint
    {
        get
        {
            return m_BulletPoint;
        }
    }

    public GameUnit GameUnit
    {
        get
        {
            return m_GameUnit;
        }
        set
        {
            m_GameUnit = value;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    public override void Init()
    {
        base.Init();
        // These lookups fill the nodes every other method uses, so Init has to run before any
        // attack, aiming or camera call.
        m_Node = gameObject.FindChild("Node");
        m_MainCameraNode = gameObject.FindChild("Node/Camera");
        m_BulletPoint = gameObject.FindChild("Node/Bullet");
        m_EffectNode = gameObject.FindChild("Node/Effect");
        for (int i = 0; i < m_EffectNode.transform.childCount; i++)
        {
            m_EffectList.Add(m_EffectNode.transform.GetChild(i).gameObject);
        }
        m_GameUnit = gameObject.GetComponent<GameUnit>();
        // Sends the starting health to the HUD and clears any old sight target.
        EventManager.TriggerEvent<int, int>("Battle.Player.Head", GameUnit.hp, GameUnit.maxHp);
        EventManager.TriggerEvent<string>("Battle.Player.Sight.Target", null);
        InitController(true);
        // Input starts enabled only when the map already allows movement.
        if (MapManager.IsMove)
        {
            isInput = true;
        }
        // Both listeners are removed again in Dispose.
        EventManager.AddEventListener<int>("Battle.Player.Attack", OnAttackHandler);
        EventManager.AddEventListener<int, Vector3>("Battle.Player.Change.Gun", OnChangeGunHandler);
    }

    public override void SpecialAttack()
    {
        int _gid = 200;
        // Runs only when no cooldown is pending, so extra calls during the cooldown are ignored.
        if (m_BoomCD == 0)
        {
            DBGun _gunData = CommonData.GetGun(_gid);
            m_BoomCD = _gunData.clipTime;
            BaseWindow<FPSWindow>.Instance.controlPanel.SetFirstCD(m_BoomCD);
            // The spawn point is 0.5 units to the right of the bullet point, using that point's
            // current rotation.
            EventManager.TriggerEvent<string, int, object[]>("Battle.Bullet.Trigger", m_GameUnit.uid, _gid, new object[] { "BI.Position", m_BulletPoint.transform.position + m_BulletPoint.transform.right * 0.5f, "BI.Rotation", m_BulletPoint.transform.rotation });
            TimeManager.Add(m_BoomCD, () =>
            {
                m_BoomCD = 0;
            });
        }
    }

    public override void ReplaceClip()
    {
        // Zeroing the count blocks OnAttackHandler until the clip timer refills it to clipNumber.
        m_BulletCount = 0;
        BaseWindow<FPSWindow>.Instance.controlPanel.SetBulletCD(m_CurGun.clipTime);
        m_CdTimeId = TimeManager.Add(m_CurGun.clipTime, () =>
        {
            m_BulletMax = m_BulletCount = m_CurGun.clipNumber;
            BaseWindow<FPSWindow>.Instance.controlPanel.SetBulletCD(0);
            BaseWindow<FPSWindow>.Instance.controlPanel.RefreshBulletCount(m_BulletCount, m_BulletMax);
        });
        if (m_CurGun.reloadSoundNumber == 1)
        {
            FrameworkManager<SoundManager>.Instance.Play(m_CurGun.reloadSound, gameObject.transform.position, false);
        }
        else
        {
            // The reload sound plays reloadSoundNumber times spread over the reload. For example,
            // a clipTime of 3 with 3 sounds gives a tick every 1, and the shown count climbs 1, 2,
            // 3 as it goes.
            float time = m_CurGun.clipTime / m_CurGun.reloadSoundNumber;
            int count = 0;
            m_ReloadTimeId = TimeManager.Add(time, m_CurGun.reloadSoundNumber, () =>
            {
                count++;
                BaseWindow<FPSWindow>.Instance.controlPanel.RefreshBulletCount(count, m_BulletMax);
                FrameworkManager<SoundManager>.Instance.Play(m_CurGun.reloadSound, gameObject.transform.position, false);
            });
        }
    }

    public override int GetBulletCount()
    {
        // This reads 0 for the whole reload.
        return m_BulletCount;
    }

    public override void GameOver()
    {
        base.GameOver();
        HideShotFx();
    }

    public override void Dispose()
    {
        base.Dispose();
        EventManager.RemoveEventListener<int>("Battle.Player.Attack", OnAttackHandler);
        EventManager.RemoveEventListener<int, Vector3>("Battle.Player.Change.Gun", OnChangeGunHandler);

        m_EffectNode = null;
        m_EffectList.Clear();
        m_EffectList = null;
        m_MainCameraNode = null;
        m_BulletPoint = null;
        m_GameUnit = null;
        m_CurGun = null;
        m_BulletCD = 0.0f;
        m_BoomCD = 0.0f;
        m_BulletMax = 0;
        m_BulletCount = 0;
        m_UiPosition = Vector3.zero;

        // Pending reload and fx timers are cancelled so their callbacks never run against the
        // cleared fields above.
        if (m_CdTimeId != 0)
        {
            TimeManager.Remove(m_CdTimeId);
        }
        m_CdTimeId = 0;

        if (m_ReloadTimeId != 0)
        {
            TimeManager.Remove(m_ReloadTimeId);
        }
        m_ReloadTimeId = 0;
        TimeManager.Remove(m_FxTimeId);
        m_FxTimeId = 0;

        // Removes only this component, not its GameObject.
        Destroy(this);
    }

    private void OnAttackHandler(int gid)
    {
        // Ignores input while the main player unit exists and is dead; a null main unit does not
        // block firing.
        if ((MapManager.Instance.MainPlayerUnit != null) && !MapManager.Instance.MainPlayerUnit.IsLive())
        {
            return;
        }
        DBGun _curGun = m_CurGun;
        // m_BulletCD is the time the gun may fire again, and a shot needs a bullet in the clip.
        // Held fire repeats on a timer of the same cd, whose ticks fall on fixed steps and may
        // come up to two steps short of cd apart, so a shot that early still goes.
        if (Time.time >= m_BulletCD - 2 * Time.fixedDeltaTime && m_BulletCount > 0)
        {
            // For example, with a cd of 0.2 and a fixed step of 0.02, a shot at time 10 sets this
            // to 10.2, so the next shot is accepted from 10.16.
            m_BulletCD = Time.time + _curGun.cd;
            if (_curGun.successionNumber > 1)
            {
                // Burst guns schedule successionNumber shots successionInterval apart. Each shot
                // checks the clip again, so a burst stops when it empties, but the bullet event
                // below fires once per trigger.
                TimeManager.Add(_curGun.successionInterval, _curGun.successionNumber, () =>
                {
                    if (m_BulletCount > 0)
                    {
                        AttackHandler();
                    }
                });
            }
            else
            {
                AttackHandler();
            }
            EventManager.TriggerEvent<string, int, object[]>("Battle.Bullet.Trigger", m_GameUnit.uid, m_CurGun.id, new object[] { "BI.Position", m_BulletPoint.transform.position, "BI.Rotation", m_BulletPoint.transform.rotation });
        }
    }

    private void AttackHandler()
    {
        SetSightPoint();
        // Turns on only the first effect child whose name equals the shot model; with no model,
        // all effects are hidden.
        if (!string.IsNullOrEmpty(m_CurGun.shotModel))
        {
            foreach (GameObject _item in m_EffectList)
            {
                if (_item.name == m_CurGun.shotModel)
                {
                    _item.SetActive(true);
                    break;
                }
            }
        }
        else
        {
            HideShotFx();
        }

        // Cancelling the previous hide timer means rapid shots keep the flash on until 0.15 after
        // the last shot.
        TimeManager.Remove(m_FxTimeId);
        m_FxTimeId = TimeManager.Add(0.15f, () =>
        {
            HideShotFx();
        });

        if (m_BulletCount > 0)
        {
            m_BulletCount--;
            BaseWindow<FPSWindow>.Instance.controlPanel.RefreshBulletCount(m_BulletCount, m_BulletMax);
        }

        // An empty clip starts a reload at once, so the next trigger pull finds the count at 0 and
        // waits.
        if (m_BulletCount <= 0)
        {
            ReplaceClip();
        }
    }

    private void OnChangeGunHandler(int gid, Vector3 uiPos)
    {
        m_CurGun = CommonData.GetGun(gid);
        SingletonMonoBehaviour<MapManager>.Instance.SetCameraField(m_CurGun.cameraField);

        // A gun change refills the clip right away, without a reload delay.
        m_BulletMax = m_BulletCount = m_CurGun.clipNumber;

        BaseWindow<FPSWindow>.Instance.controlPanel.RefreshBulletCount(m_BulletCount, m_BulletMax);
        BaseWindow<FPSWindow>.Instance.controlPanel.SetBulletCD(0);
        // Cancelling the pending reload timers stops an old gun's reload callback from later
        // overwriting the new gun's clip.
        TimeManager.Remove(m_CdTimeId);
        TimeManager.Remove(m_ReloadTimeId);

        m_UiPosition = uiPos;
        SetSightPoint();
    }

    private void SetSightPoint()
    {
        Vector3 _aimPos = Vector3.zero;
        // The UI point goes to screen space through the UI camera, and then becomes a ray from the
        // scene camera through the same pixel.
        Vector3 _screenPos = FrameworkManager<SceneManager>.Instance.uiCamera.WorldToScreenPoint(m_UiPosition);
        Ray _ray = FrameworkManager<SceneManager>.Instance.sceneCamera.ScreenPointToRay(_screenPos);

        RaycastHit[] _rayHit = Physics.RaycastAll(_ray, 200, 1);
        if (_rayHit.Length > 0)
        {
            foreach (var _item in _rayHit)
            {
                // Only a hit whose collider is named default becomes the aim point; the first such
                // hit in the returned array is used.
                if (_item.collider.name == "default")
                {
                    _aimPos = _item.point;
                    break;
                }
            }
        }
        // With no such hit, it aims at the point 1000 units deep along the same screen ray.
        if (_aimPos == Vector3.zero)
        {
            _screenPos.z = 1000;
            _aimPos = FrameworkManager<SceneManager>.Instance.sceneCamera.ScreenToWorldPoint(_screenPos);
        }
        // Bullets and the Update sight ray both follow this orientation.
        m_BulletPoint.transform.LookAt(_aimPos);
    }

    //设置玩家相机节点
    public void SetCamera()
    {
        GameObject _cameraNode = FrameworkManager<SceneManager>.Instance.sceneCamera.gameObject;
        // Resetting the local transform after reparenting puts the scene camera exactly on the
        // player's camera node, so it follows the player.
        _cameraNode.transform.SetParent(m_MainCameraNode.transform);
        _cameraNode.transform.LocalReset();
    }

    //隐藏射击特效
    public void HideShotFx()
    {
        foreach (GameObject _item in m_EffectList)
        {
            _item.SetActive(false);
        }
    }

    private void Update()
    {
        if (!CommonData.isPlaying)
        {
            return;
        }
        // This sends the sight target every frame while playing, so listeners always get the
        // latest monster uid or null.
        Ray _ray = new Ray(m_BulletPoint.transform.position, m_BulletPoint.transform.forward);
        RaycastHit _rayHit;
        if (Physics.Raycast(_ray, out _rayHit, 500, 513))
        {
            GameUnit _targetUnit = _rayHit.collider.GetComponentInParent<GameUnit>();
            bool _isMonster = false;
            // Only a live Monster sends its uid; any other unit clears the sight target.
            if (_targetUnit != null && _targetUnit.IsLive())
            {
                if (_targetUnit.unitType == UnitType.Monster)
                {
                    _isMonster = true;
                    EventManager.TriggerEvent<string>("Battle.Player.Sight.Target", _targetUnit.uid);
                }
            }
            if (!_isMonster)
            {
                EventManager.TriggerEvent<string>("Battle.Player.Sight.Target", null);
            }
        }
        else
        {
            EventManager.TriggerEvent<string>("Battle.Player.Sight.Target", null);
        }
    }

    private void FixedUpdate()
    {
        if (MapManager.IsMove)
        {
            if (m_GameUnit.IsLive())
            {
                // ActionHandler runs only when the map allows movement and this unit is alive.
                ActionHandler();
            }
        }
    }
}
