using UnityEngine;

/// <summary>
/// Homes in on its target's centre every step until it hits; once the target is gone it flies on
/// straight.
/// </summary>
public class BIPointFollowToTarget : BIPointLine
{
    protected override void Fly()
    {
        if (m_Target != null && m_Target.IsLive())
        {
            Vector3 pos = gameObject.transform.position;
            Vector3 center = m_Target.GetCenter();
            if (Vector3.Distance(pos, center) <= data.speed * Time.fixedDeltaTime)
            {
                if (!Move(center))
                {
                    m_HitUnit = m_Target;
                    OnHitHandler(center);
                    Dispose();
                }
                return;
            }
            m_Velocity = (center - pos).normalized * data.speed;
        }
        base.Fly();
    }
}
