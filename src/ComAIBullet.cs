/*
 * Makes a durable bullet destructible. When damage leaves its unit's hp at zero or below, the
 * collider is turned off, the bullet's hit handler runs at its current position, and the bullet is
 * disposed.
 */
using UnityEngine;

public class ComAIBullet : ComAIUnit
{
    private BulletItem m_BulletItem;
    public ComAIBullet()
    {
    }

    public void Init(BulletItem bi)
    {
        m_BulletItem = bi;
    }

    public override void GetDamage(float value, string fromUid)
    {
        base.GetDamage(value, fromUid);
        if (GameUnit.hp > 0)
        {
            return;
        }
        else
        {
            GameUnit.SetCollider(false);
            m_BulletItem.OnHitHandler(m_BulletItem.gameObject.transform.position);
            m_BulletItem.Dispose();
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        m_BulletItem = null;
    }
}
