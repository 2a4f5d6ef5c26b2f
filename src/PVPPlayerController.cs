/*
 * Drives one player in a networked PVP shooter, either the locally controlled player or a remote
 * copy. Init finds the camera, bullet and effect child nodes and the GameUnit, and links the
 * unit's ComAIPVPPlayer back to this controller; every network request and response then passes
 * through that component. For the local player, Init subscribes to the attack and gun-change
 * events and starts a coroutine that streams position and rotation. Firing runs from
 * OnAttackHandler (cooldown and clip check) into AttackHandler (muzzle effect, bullet use), which
 * starts ReplaceClip once the clip is empty. The clip and timer fields are shared by these methods
 * and by Dispose, which cancels the timers.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using DB;

public class PVPPlayerController : BasePlayerController
{
    #region Public Field

    /// <summary>
    /// 是否控制
    /// </summary>
    public bool isControl = false;

    /// <summary>
    /// Server-side record of this player; Init copies its kill and death counts, and GetTeamId
    /// reads its team.
    /// </summary>
    public NetMessage.PVP.Types.PlayerData playerData;
    #endregion

    #region Private Field
    /// <summary>
    /// 特效节点
    /// </summary>
    public GameObject m_EffectNode;

    private GameObject m_FirstCameraNode;
    private GameObject m_ThirdCameraNode;

    private Animator m_FirstAnimator;

    private GameUnit m_GameUnit;

    /// <summary>
    /// 当前枪械编号
    /// </summary>
    public int gunId = 1;

    /// <summary>
    /// 击杀数量
    /// </summary>
    public int killCount = 0;

    /// <summary>
    /// 死亡数量
    /// </summary>
    public int deathCount = 0;

    /// <summary>
    /// 当前枪械
    /// </summary>
    public DB.DBGun curDBGun;

    /// <summary>
    /// An absolute Time.time value at which the gun may fire again, not a duration.
    /// </summary>
    private float m_BulletCD = 0;

    /// <summary>
    /// Cooldown length of the special attack; any nonzero value means it is still cooling down, and
    /// a timer sets it back to zero.
    /// </summary>
    private float m_BoomCD = 0;

    private int m_BulletMax = 0;

    private int m_BulletCount = 0;

    private Vector3 m_UiPosition = Vector3.zero;

    /// <summary>
    /// Timer ids returned by TimeManager.Add; Dispose treats 0 as no pending timer for the clip and
    /// reload timers.
    /// </summary>
    private int m_CdTimeId = 0;

    private int m_ReloadTimeId = 0;

    private int m_FxTimeId = 0;


    /// <summary>
    /// 模型
    /// </summary>
    protected GameObject m_Model;

    /// <summary>
    /// 子弹发射点
    /// </summary>
    private GameObject m_BulletPoint;
    private ComAIPVPPlayer m_ComAI;

    /// <summary>
    /// Loop condition for the SyncHandler coroutine; clearing it lets the running loop end.
    /// </summary>
    private bool m_IsSync = false;

    [SerializeField]
    private List<GameObject> m_EffectList = new List<GameObject>();

    /// <summary>
    /// 枪械模版
    /// </summary>
    [SerializeField]
    private List<GameObject> m_WeaponModelList = new List<GameObject>();

    /// <summary>
    /// 装备模版
    /// </summary>
    [SerializeField]
    private List<GameObject> m_EquipModelList = new List<GameObject>();

    /// <summary>
    /// Name of the animation last started; PlayAnimation skips a request for the same name, so no
    /// duplicate sync message is sent.
    /// </summary>
    [SerializeField]
    private string m_CurAnimation = string.Empty;

    [SerializeField]
    private GameUnit.AnimationType m_CurAnimationType;

    #endregion

    #region Public Method

    public int BulletCount
    {
        get { return m_BulletCount; }
    }

    public GameUnit GameUnit
    {
        get
        {
            return m_GameUnit;
        }
    }

    /// <summary>
    /// Child nodes must be found before the GameUnit and effect lookups that use them, and m_ComAI
    /// must be linked before any sync request, since every request is forwarded through it.
    /// </summary>
    public override void Init(bool control, NetMessage.PVP.Types.PlayerData player)
    {
        isControl = control;
        playerData = player;

        killCount = playerData.KillCount;
        deathCount = playerData.DeathCount;

        m_Node = gameObject.FindChild("Node");

        m_FirstCameraNode = gameObject.FindChild("Node/FirstPerson");
        m_ThirdCameraNode = gameObject.FindChild("Node/ThirdPerson");
        m_FirstAnimator = m_FirstCameraNode.GetComponent<Animator>();
        m_BulletPoint = gameObject.FindChild("Node/Bullet");
        m_EffectNode = gameObject.FindChild("Node/Effect");
        // Only direct children of the effect node are collected; AttackHandler matches their names
        // against the gun's shotModel.
        for (int i = 0; i < m_EffectNode.transform.childCount; i++)
        {
            m_EffectList.Add(m_EffectNode.transform.GetChild(i).gameObject);
        }
        m_GameUnit = gameObject.GetComponent<GameUnit>();
        m_ComAI = m_GameUnit.ComAIUnit as ComAIPVPPlayer;
        m_ComAI.playerController = this;

        EventManager.TriggerEvent("Battle.Player.Head", m_GameUnit.hp, m_GameUnit.maxHp);

        EventManager.TriggerEvent<string>("Battle.Player.Sight.Target", null);

        m_Model = gameObject.FindChild(m_GameUnit.UnitData.model);
        // The default GetComponentsInChildren overload skips inactive objects, so only weapon and
        // equipment models that are active at this point are collected.
        foreach (Transform model in gameObject.GetComponentsInChildren<Transform>())
        {
            if (model.name.Contains("weapon_"))
            {
                m_WeaponModelList.Add(model.gameObject);
            }
            if (model.name.Contains("equip_"))
            {
                m_EquipModelList.Add(model.gameObject);
            }
        }
        // Shows the first weapon model found and hides every other one.
        if (m_WeaponModelList.Count > 0)
        {
            SetWeapon(m_WeaponModelList[0].name);
        }
        PlayAnimation(GameUnit.AnimationType.Idle, GameUnit.CameraType.FirstPerson_Idle);
        // Only the locally controlled player listens for input events and streams its own state;
        // m_IsSync is set before the coroutine starts so that its loop runs.
        if (control)
        {
            InitController(true);
            EventManager.AddEventListener<int>("Battle.Player.Attack", OnAttackHandler);
            EventManager.AddEventListener<int, Vector3>("Battle.Player.Change.Gun", OnChangeGunHandler);
            m_IsSync = true;

            PlayerStateRequest();

            StartCoroutine(SyncHandler());

            PlayAnimation(GameUnit.AnimationType.Idle, GameUnit.CameraType.FirstPerson_Idle);
        }
        else
        {
            InitController(false);
        }
        // Maps each character animation type to a first-person camera state; squatting reuses the
        // idle camera state.
        onPlayAnimation += ((type) =>
        {
            if (type == GameUnit.AnimationType.Idle)
            {
                PlayAnimation(GameUnit.AnimationType.Idle, GameUnit.CameraType.FirstPerson_Idle);
            }
            if (type == GameUnit.AnimationType.Run)
            {
                PlayAnimation(GameUnit.AnimationType.Run, GameUnit.CameraType.FirstPerson_Run);
            }
            if (type == GameUnit.AnimationType.Squat)
            {
                PlayAnimation(GameUnit.AnimationType.Squat, GameUnit.CameraType.FirstPerson_Idle);
            }
        });
    }

    /// <summary>
    /// m_BoomCD of zero means ready; gun row 200 supplies both the bullet id and the cooldown,
    /// taken from its clipTime. The bullet spawns half a unit to the right of the bullet point, and
    /// peers receive that same position in a "bullet&amp;id&amp;position&amp;rotation" message.
    /// </summary>
    public override void SpecialAttack()
    {
        if (m_BoomCD == 0)
        {
            int bulletId = 200;
            DB.DBGun dbGun = CommonData.GetGun(bulletId);
            m_BoomCD = dbGun.clipTime;

            BaseWindow<FPSWindow>.Instance.controlPanel.SetFirstCD(m_BoomCD);

            EventManager.TriggerEvent("Battle.Bullet.Trigger", m_GameUnit.uid, bulletId,
                 new object[]{
                                "BI.Position" , m_BulletPoint.transform.position + m_BulletPoint.transform.right * 0.5f,
                                "BI.Rotation" , m_BulletPoint.transform.rotation});

            TimeManager.Add(m_BoomCD, () =>
            {
                m_BoomCD = 0;
            }, TimeManager.TimeType.Normal);

            PlayerSyncRequest(string.Format("{0}&{1}&{2}&{3}", "bullet", bulletId,
                                 GameUtils.GetStringFromVector3(m_BulletPoint.transform.position + m_BulletPoint.transform.right * 0.5f),
                                 GameUtils.GetStringFromQuaternion(m_BulletPoint.transform.rotation)));
        }
    }

    /// <summary>
    /// Setting the count to zero right away blocks firing during the reload. After clipTime the
    /// clip refills to the gun's clipNumber. With several reload sounds the clipTime is split into
    /// equal ticks, each playing a sound and showing its tick number as progress: clipTime 3 with 3
    /// sounds ticks every 1 second and shows 1, 2, 3 against m_BulletMax, which still holds the
    /// previous maximum.
    /// </summary>
    public override void ReplaceClip()
    {
        m_BulletCount = 0;

        BaseWindow<FPSWindow>.Instance.controlPanel.SetBulletCD(curDBGun.clipTime);

        m_CdTimeId = TimeManager.Add(curDBGun.clipTime, () =>
        {
            m_BulletMax = m_BulletCount = curDBGun.clipNumber;

            BaseWindow<FPSWindow>.Instance.controlPanel.SetBulletCD(0);
            BaseWindow<FPSWindow>.Instance.controlPanel.RefreshBulletCount(m_BulletCount, m_BulletMax);
        }, TimeManager.TimeType.Normal);

        if (curDBGun.reloadSoundNumber == 1)
        {
            FrameworkManager<SoundManager>.Instance.Play(curDBGun.reloadSound, gameObject.transform.position);
        }
        else
        {
            float time = curDBGun.clipTime / curDBGun.reloadSoundNumber;
            int count = 0;
            m_ReloadTimeId = TimeManager.Add(time, curDBGun.reloadSoundNumber, () =>
            {
                count++;
                BaseWindow<FPSWindow>.Instance.controlPanel.RefreshBulletCount(count, m_BulletMax);
                FrameworkManager<SoundManager>.Instance.Play(curDBGun.reloadSound, gameObject.transform.position);
            }, TimeManager.TimeType.Normal);
        }
    }

    public override int GetBulletCount()
    {
        return m_BulletCount;
    }

    /// <summary>
    /// Stops state streaming and hides any muzzle effect still showing.
    /// </summary>
    public override void GameOver()
    {
        base.GameOver();
        StopSyncHandler();

        HideShotFx();
    }

    /// <summary>
    /// Detaches this player from events, timers and its AI component. Destroy(this) removes only
    /// this component, not the GameObject.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        StopSyncHandler();

        EventManager.RemoveEventListener<int>("Battle.Player.Attack", OnAttackHandler);
        EventManager.RemoveEventListener<int, Vector3>("Battle.Player.Change.Gun", OnChangeGunHandler);
        isControl = false;
        playerData = null;

        m_EffectNode = null;
        m_EffectList.Clear();
        m_EffectList = null;

        m_FirstCameraNode = null;
        m_ThirdCameraNode = null;
        m_FirstAnimator = null;

        m_GameUnit = null;
        gunId = 0;
        killCount = 0;
        deathCount = 0;
        curDBGun = null;
        m_BulletCD = 0;
        m_BulletMax = 0;
        m_BulletCount = 0;

        m_UiPosition = Vector3.zero;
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
        m_Model = null;
        m_WeaponModelList.Clear();
        m_WeaponModelList = null;
        m_EquipModelList.Clear();
        m_EquipModelList = null;
        m_BulletPoint = null;

        m_ComAI.Dispose();
        m_ComAI = null;
        m_IsSync = false;

        Destroy(this);
    }

    public int GetTeamId()
    {
        return playerData.TeamId;
    }

    /// <summary>
    /// Each pass waits 1/syncFPS seconds and then sends local position and node rotation as
    /// "position&amp;v;rotation&amp;q". Every syncFPS passes it also sends a full state request:
    /// with syncFPS 10 this is a position message every 0.1 second and a state request about once
    /// per second. One more position message can still be sent after m_IsSync is cleared during a
    /// wait.
    /// </summary>
    IEnumerator SyncHandler()
    {
        int count = 0;
        while (m_IsSync)
        {
            count++;
            if (count >= CommonData.syncFPS)
            {
                count = 0;
                PlayerStateRequest();
            }
            yield return new WaitForSeconds(1.0f / CommonData.syncFPS);

            PlayerSyncRequest(string.Format("{0}&{1};{2}&{3}", "position", GameUtils.GetStringFromVector3(gameObject.transform.localPosition),
                "rotation", GameUtils.GetStringFromQuaternion(m_Node.transform.localRotation)));
        }
    }

    /// <summary>
    /// Sets which player the PVP manager follows and attaches the scene camera to this player's
    /// first- or third-person node. In first person the model goes to the UI layer. Input is
    /// enabled only if this is the controlled player, so following another player turns input off.
    /// </summary>
    public void SetCamera(bool firstPerson = true)
    {
        SingletonMonoBehaviour<PVPManager>.Instance.followPlayerUid = m_GameUnit.uid;

        GameObject camera = FrameworkManager<SceneManager>.Instance.sceneCamera.gameObject;
        camera.transform.SetParent(firstPerson ? m_FirstCameraNode.transform : m_ThirdCameraNode.transform);
        camera.transform.LocalReset();
        GameUtils.SetLayer(m_Model, firstPerson ? CommonData.Layer.UI : CommonData.Layer.Default);
        isInput = isControl;
    }

    #region Effect Weapon

    /// <summary>
    /// Activates each weapon model whose name matches exactly and hides the rest; if no name
    /// matches, all weapon models are hidden.
    /// </summary>
    public void SetWeapon(string name)
    {
        foreach (GameObject model in m_WeaponModelList)
        {
            model.SetActive(model.name == name);
        }
    }
    #endregion

    #endregion

    #region Private Method
    /// <summary>
    /// Clearing m_IsSync is what ends the loop, which stops at its next check.
    /// </summary>
    public void StopSyncHandler()
    {
        m_IsSync = false;
        StopCoroutine(SyncHandler());
    }

    /// <summary>
    /// The gid argument is ignored; the shot uses curDBGun. Attacks are dropped only if a main
    /// player unit exists and is dead; when none exists the check is skipped.
    /// </summary>
    private void OnAttackHandler(int gid)
    {
        if (SingletonMonoBehaviour<MapManager>.Instance.MainPlayerUnit != null)
        {
            if (!SingletonMonoBehaviour<MapManager>.Instance.MainPlayerUnit.IsLive())
            {
                return;
            }
        }
        DB.DBGun dbGun = curDBGun;
        // m_BulletCD is the time the gun may fire again, and a shot needs a bullet in the clip.
        // Held fire repeats on a timer of the same cd, whose ticks fall on fixed steps and may
        // come up to two steps short of cd apart, so a shot that early still goes.
        if (Time.time >= m_BulletCD - 2 * Time.fixedDeltaTime && m_BulletCount > 0)
        {
            // For example, a shot at Time.time 10 with cd 0.5 allows the next shot from 10.5, or
            // from 10.46 with a fixed step of 0.02.
            m_BulletCD = Time.time + dbGun.cd;

            // For a burst gun, AttackHandler runs once per timer tick, and only while bullets
            // remain. The bullet event and sync message below are sent once per accepted attack.
            if (dbGun.successionNumber > 1)
            {
                TimeManager.Add(dbGun.successionInterval, dbGun.successionNumber, () =>
                {
                    if (m_BulletCount > 0)
                    {
                        AttackHandler();
                    }
                }, TimeManager.TimeType.Normal);
            }
            else
            {
                AttackHandler();
            }

            EventManager.TriggerEvent("Battle.Bullet.Trigger", m_GameUnit.uid, gunId,
                new object[]{
                        "BI.Position" , m_BulletPoint.transform.position,
                        "BI.Rotation" , m_BulletPoint.transform.rotation});

            PlayerSyncRequest(string.Format("{0}&{1}&{2}&{3}", "bullet", curDBGun.id,
                     GameUtils.GetStringFromVector3(m_BulletPoint.transform.position),
                     GameUtils.GetStringFromQuaternion(m_BulletPoint.transform.rotation)));

            // The attack pose is not played while running. When squatting, the squat pose is kept
            // and only the camera plays the attack state.
            if (m_CurAnimationType != GameUnit.AnimationType.Run)
            {
                if (isSquat)
                {
                    PlayAnimation(GameUnit.AnimationType.Squat, GameUnit.CameraType.FirstPerson_Attack);
                }
                else
                {
                    PlayAnimation(GameUnit.AnimationType.Attack, GameUnit.CameraType.FirstPerson_Attack);
                }
            }
        }
    }

    /// <summary>
    /// Only sends the state to peers, as "squat&amp;True" or "squat&amp;False", the bool's string
    /// forms.
    /// </summary>
    public void SquatHandler(bool squat)
    {
        PlayerSyncRequest(string.Format("{0}&{1}", "squat", squat));
    }

    /// <summary>
    /// Aims the bullet point before showing the effect and spending a bullet. Removing the previous
    /// hide timer before adding a new one means rapid fire keeps the effect visible until 0.15
    /// second after the last shot.
    /// </summary>
    private void AttackHandler()
    {
        SetSightPoint();

        if (!string.IsNullOrEmpty(curDBGun.shotModel))
        {
            foreach (GameObject effect in m_EffectList)
            {
                if (effect.name == curDBGun.shotModel)
                {
                    effect.SetActive(true);
                    break;
                }
            }
        }
        else
        {
            HideShotFx();
        }

        TimeManager.Remove(m_FxTimeId);

        m_FxTimeId = TimeManager.Add(0.15f, () =>
        {
            HideShotFx();
        }, TimeManager.TimeType.Normal);

        // The guard keeps the count from going below zero; reaching zero starts a reload at once.
        if (m_BulletCount > 0)
        {
            m_BulletCount--;
            BaseWindow<FPSWindow>.Instance.controlPanel.RefreshBulletCount(m_BulletCount, m_BulletMax);
        }
        if (m_BulletCount <= 0)
        {
            ReplaceClip();
        }
    }

    /// <summary>
    /// The new gun starts with a full clip, and the pending refill and reload-sound timers are
    /// removed so that they cannot overwrite it. uiPos becomes the crosshair position that
    /// SetSightPoint aims through, and a state request then reports the change.
    /// </summary>
    private void OnChangeGunHandler(int gid, Vector3 uiPos)
    {
        gunId = gid;
        curDBGun = CommonData.GetGun(gid);

        if (!string.IsNullOrEmpty(curDBGun.weaponModel))
        {
            SetWeapon(curDBGun.weaponModel);
        }

        SingletonMonoBehaviour<MapManager>.Instance.SetCameraField(curDBGun.cameraField);

        m_BulletMax = m_BulletCount = curDBGun.clipNumber;

        BaseWindow<FPSWindow>.Instance.controlPanel.RefreshBulletCount(m_BulletCount, m_BulletMax);
        BaseWindow<FPSWindow>.Instance.controlPanel.SetBulletCD(0);

        TimeManager.Remove(m_CdTimeId);
        TimeManager.Remove(m_ReloadTimeId);
        m_UiPosition = uiPos;
        SetSightPoint();
        PlayerStateRequest();
    }

    /// <summary>
    /// Projects the crosshair from the UI camera into a scene-camera ray and casts it 300 units
    /// against layer mask 1, keeping the nearest hit that has a MeshCollider. checkPoint at zero
    /// stands for "no hit chosen yet".
    /// </summary>
    private void SetSightPoint()
    {
        Vector3 point = Vector3.zero;
        Vector3 target = FrameworkManager<SceneManager>.Instance.uiCamera.WorldToScreenPoint(m_UiPosition);
        Ray ray = FrameworkManager<SceneManager>.Instance.sceneCamera.ScreenPointToRay(target);
        RaycastHit[] hitInfoArray = Physics.RaycastAll(ray, 300, 1);
        if (hitInfoArray.Length > 0)
        {
            Vector3 checkPoint = Vector3.zero;
            foreach (RaycastHit hitInfo in hitInfoArray)
            {
                if (hitInfo.collider.GetComponent<MeshCollider>() != null)
                {
                    if (Vector3.Distance(ray.origin, hitInfo.point) < Vector3.Distance(ray.origin, checkPoint) || checkPoint == Vector3.zero)
                    {
                        point = hitInfo.point;
                        checkPoint = hitInfo.point;
                    }
                }
            }
        }
        // With no usable hit, the bullet point aims at the crosshair's screen point 1000 units in
        // front of the camera.
        if (point == Vector3.zero)
        {
            target.z = 1000;
            point = FrameworkManager<SceneManager>.Instance.sceneCamera.ScreenToWorldPoint(target);
        }
        m_BulletPoint.transform.LookAt(point);
    }

    public void HideShotFx()
    {
        foreach (GameObject effect in m_EffectList)
        {
            effect.SetActive(false);
        }
    }

    #endregion

    #region Protocol

    /// <summary>
    /// These protocol methods only forward to the AI component, which handles the network traffic.
    /// </summary>
    public void PlayerStateResponse(NetMessage.PVP.Types.PlayerData player)
    {
        m_ComAI.PlayerStateResponse(player);
    }

    public void PlayerSyncResponse(string value)
    {
        m_ComAI.PlayerSyncResponse(value);
    }

    public void PlayerSyncRequest(string value)
    {
        m_ComAI.PlayerSyncRequest(value);
    }

    public void PlayerStateRequest()
    {
        m_ComAI.PlayerStateRequest();
    }

    #endregion

    /// <summary>
    /// Plays the first AnimationItem of the given type, using the camera enum's name as the
    /// animator state; if no item has that type, nothing plays.
    /// </summary>
    public void PlayAnimation(GameUnit.AnimationType character, GameUnit.CameraType camera)
    {
        foreach (GameUnit.AnimationItem item in m_GameUnit.AnimationItemList)
        {
            if (item.type == character)
            {
                PlayAnimation(item, camera.ToString());
                break;
            }
        }
    }


    /// <summary>
    /// Nothing happens when the name equals the current one, so the camera cross-fade also runs
    /// only when the character animation changes. A repeated Attack request therefore neither
    /// restarts the attack pose nor sends a message. Each change is broadcast as
    /// "animation&amp;name", and the camera fades over 0.3 seconds.
    /// </summary>
    public void PlayAnimation(GameUnit.AnimationItem character, string camera = null)
    {
        if (character.animation != m_CurAnimation)
        {
            m_CurAnimation = character.animation;
            m_CurAnimationType = character.type;
            m_GameUnit.PlayAnimation(character.animation);
            PlayerSyncRequest(string.Format("{0}&{1}", "animation", m_CurAnimation));
            if (m_FirstAnimator != null && !string.IsNullOrEmpty(camera))
            {
                m_FirstAnimator.CrossFade(camera, 0.30f);
            }
        }
    }

    #region UnityFunc

    /// <summary>
    /// For the controlled player, a ray along the bullet point's forward axis decides every frame
    /// whether the sight is on a target. A live monster, or any live unit from another camp, is
    /// published by uid; anything else publishes null.
    /// </summary>
    void Update()
    {
        if (!CommonData.isPlaying)
        {
            return;
        }
        Ray ray = new Ray(m_BulletPoint.transform.position, m_BulletPoint.transform.forward);
        if (isControl)
        {
            RaycastHit rayInfo;
            if (Physics.Raycast(ray, out rayInfo, 300, 513))
            {
                GameUnit unit = rayInfo.collider.GetComponentInParent<GameUnit>();
                bool isTarget = false;
                if (unit != null)
                {
                    if (unit.IsLive())
                    {
                        //怪物或者阵营不相同则是目标
                        if (unit.unitType == GameEditor.UnitType.Monster || unit.campType != m_GameUnit.campType)
                        {
                            isTarget = true;
                            EventManager.TriggerEvent("Battle.Player.Sight.Target", unit.uid);
                        }
                    }
                }
                if (!isTarget)
                {
                    EventManager.TriggerEvent<string>("Battle.Player.Sight.Target", null);
                }
            }
            else
            {
                EventManager.TriggerEvent<string>("Battle.Player.Sight.Target", null);
            }
        }
    }

    /// <summary>
    /// The model copies only the node's yaw, with pitch and roll set to zero, so the body stays
    /// upright while the node tilts. The local player runs its own actions while alive; a remote
    /// copy applies received sync data through its AI component.
    /// </summary>
    void FixedUpdate()
    {
        if (m_Model != null)
        {
            Vector3 rotation = m_Node.transform.eulerAngles;
            rotation.x = rotation.z = 0;
            m_Model.transform.eulerAngles = rotation;
        }
        if (isControl)
        {
            if (m_GameUnit.IsLive())
            {
                ActionHandler();
            }
        }
        else
        {
            if (m_ComAI != null)
            {
                m_ComAI.SyncHandler();
            }
        }
    }

    #endregion
}
