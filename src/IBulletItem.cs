/*
 * Declares an Init, Update and Dispose contract for bullet items, but the interface itself
 * enforces no call order.
 */
using UnityEngine;
public interface IBulletItem
{

    void Init();
    void Update();
    void Dispose();

}
