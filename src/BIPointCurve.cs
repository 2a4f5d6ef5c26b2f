using UnityEngine;

/// <summary>
/// Thrown: starts at the gun's speed along the way it was fired and falls by the gun's gravity.
/// </summary>
public class BIPointCurve : BIPointLine
{
    protected override void Fly()
    {
        m_Velocity.y -= data.gravity * Time.fixedDeltaTime;
        base.Fly();
    }
}
