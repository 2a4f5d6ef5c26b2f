using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One live bullet, stepped by BulletManager.FixedUpdate. It sweeps each step of its flight with a
/// ray; the first collider that is not its shooter's ends it. A hit damages the unit hit and, with
/// a triggerRadius, every live unit that near, then shows the gun's hole model. This base stays
/// where it was made until its duration ends.
/// </summary>
public class BulletItem : IBulletItem
{
    public int id;
    public string fromUid;
    public string toUid;
    public int value;
    public DB.DBGun data;
    public GameObject gameObject;
    public GameUnit gameUnit;
    public bool isDisposable;

    protected float m_Time;
    protected Vector3 m_Velocity;
    protected GameUnit m_Target;
    protected GameUnit m_HitUnit;

    // 默认层、触发区和弹道碰撞层, and the UI layer, where a PVP player's own body goes in first person
    private const int m_Mask = (1 << (int)CommonData.Layer.Default) | (1 << (int)CommonData.Layer.UI) | (1 << (int)CommonData.Layer.Trigger) | (1 << (int)CommonData.Layer.Hide);

    public virtual void Init()
    {
        m_Velocity = gameObject.transform.forward * data.speed;
        m_Target = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(toUid);
    }

    /// <summary>
    /// A duration of 0 never ends the flight by time.
    /// </summary>
    public virtual void Update()
    {
        m_Time += Time.fixedDeltaTime;
        if (data.duration > 0 && m_Time >= data.duration)
        {
            Dispose();
        }
        else
        {
            Fly();
        }
    }

    protected virtual void Fly()
    {
    }

    /// <summary>
    /// Moves to next unless the way there hits something; a hit is handled and ends the bullet.
    /// </summary>
    protected bool Move(Vector3 next)
    {
        Vector3 pos = gameObject.transform.position;
        Vector3 dir = next - pos;
        if (dir == Vector3.zero)
        {
            return false;
        }
        RaycastHit[] hits = Physics.RaycastAll(new Ray(pos, dir), dir.magnitude, m_Mask);
        RaycastHit first = new RaycastHit();
        bool isHit = false;
        foreach (RaycastHit hit in hits)
        {
            GameUnit unit = hit.collider.GetComponentInParent<GameUnit>();
            if (unit != null && (unit == gameUnit || unit.uid == fromUid))
            {
                continue;
            }
            if (!isHit || hit.distance < first.distance)
            {
                first = hit;
                isHit = true;
            }
        }
        if (isHit)
        {
            m_HitUnit = first.collider.GetComponentInParent<GameUnit>();
            OnHitHandler(first.point);
            Dispose();
            return true;
        }
        gameObject.transform.LookAt(next);
        gameObject.transform.position = next;
        return false;
    }

    /// <summary>
    /// Also called by ComAIBullet when the bullet itself is shot down, at its own position.
    /// Effect bullets carry no damage, so they put no unit into its hit state.
    /// </summary>
    public virtual void OnHitHandler(Vector3 position)
    {
        if (isDisposable)
        {
            return;
        }
        if (!string.IsNullOrEmpty(data.holeModel))
        {
            EventManager.TriggerEvent<int, Vector3, Vector3>("Battle.Bullet.Fx.Trigger", data.id, position, m_Velocity);
        }
        if (value <= 0)
        {
            return;
        }
        if (m_HitUnit != null)
        {
            Damage(m_HitUnit);
        }
        if (data.triggerRadius > 0)
        {
            foreach (GameUnit unit in new List<GameUnit>(SingletonMonoBehaviour<MapManager>.Instance.UnitList.Values))
            {
                if (unit != null && unit != m_HitUnit && Vector3.Distance(unit.GetCenter(), position) <= data.triggerRadius)
                {
                    Damage(unit);
                }
            }
        }
    }

    private void Damage(GameUnit unit)
    {
        if (unit.IsLive() && unit != gameUnit && unit.uid != fromUid)
        {
            unit.GetDamage(value, fromUid);
        }
    }

    /// <summary>
    /// The model goes back to the pool; a bullet's own GameUnit is removed but not disposed,
    /// since GameUnit.Dispose would destroy the pooled model.
    /// </summary>
    public virtual void Dispose()
    {
        if (isDisposable)
        {
            return;
        }
        isDisposable = true;
        if (gameUnit != null)
        {
            gameUnit.SetCollider(false);
            if (gameUnit.ComAIUnit != null)
            {
                gameUnit.ComAIUnit.Dispose();
            }
            UnityEngine.Object.Destroy(gameUnit);
        }
        SingletonMonoBehaviour<MapManager>.Instance.UnloadGameObject(gameObject);
        gameObject = null;
        gameUnit = null;
        m_Target = null;
        m_HitUnit = null;
    }
}
