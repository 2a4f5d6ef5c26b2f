using UnityEngine;

/// <summary>
/// Bursts where it is made, hitting every unit within triggerRadius at once, and shows its model
/// for the gun's duration.
/// </summary>
public class BIAOE : BulletItem
{
    public override void Init()
    {
        base.Init();
        OnHitHandler(gameObject.transform.position);
    }

    public override void Update()
    {
        m_Time += Time.fixedDeltaTime;
        if (m_Time >= data.duration)
        {
            Dispose();
        }
    }
}
