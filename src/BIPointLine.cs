using UnityEngine;

/// <summary>
/// Flies straight at the gun's speed along the way it was fired.
/// </summary>
public class BIPointLine : BulletItem
{
    protected override void Fly()
    {
        Move(gameObject.transform.position + m_Velocity * Time.fixedDeltaTime);
    }
}
