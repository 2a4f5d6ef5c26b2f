using UnityEngine;

/// <summary>
/// Flies straight to where its target was when it was fired and bursts there, so a target that
/// moved away is missed. Without a target it flies like BIPointLine.
/// </summary>
public class BIPointLineToTarget : BIPointLine
{
    private Vector3 m_End;
    private bool m_IsEnd;

    public override void Init()
    {
        base.Init();
        m_IsEnd = m_Target != null;
        if (m_IsEnd)
        {
            m_End = m_Target.GetCenter();
            m_Velocity = (m_End - gameObject.transform.position).normalized * data.speed;
        }
    }

    protected override void Fly()
    {
        if (m_IsEnd && Vector3.Distance(gameObject.transform.position, m_End) <= data.speed * Time.fixedDeltaTime)
        {
            if (!Move(m_End))
            {
                OnHitHandler(m_End);
                Dispose();
            }
            return;
        }
        base.Fly();
    }
}
