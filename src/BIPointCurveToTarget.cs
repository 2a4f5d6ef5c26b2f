using UnityEngine;

/// <summary>
/// Lobbed to where its target was when it was fired: it takes distance / speed seconds and rises
/// as high as the gun's gravity gives for that time, then bursts there. Without a target it flies
/// like BIPointCurve.
/// </summary>
public class BIPointCurveToTarget : BIPointCurve
{
    private Vector3 m_Start;
    private Vector3 m_End;
    private bool m_IsEnd;
    private float m_FlyTime;

    public override void Init()
    {
        base.Init();
        m_IsEnd = m_Target != null;
        if (m_IsEnd)
        {
            m_Start = gameObject.transform.position;
            m_End = m_Target.GetCenter();
            m_FlyTime = Vector3.Distance(m_Start, m_End) / data.speed;
        }
    }

    protected override void Fly()
    {
        if (!m_IsEnd)
        {
            base.Fly();
            return;
        }
        float s = Mathf.Min(m_Time / m_FlyTime, 1);
        Vector3 next = Vector3.Lerp(m_Start, m_End, s) + Vector3.up * (data.gravity * m_FlyTime * m_FlyTime * s * (1 - s) / 2);
        if (!Move(next) && s >= 1)
        {
            OnHitHandler(m_End);
            Dispose();
        }
    }
}
