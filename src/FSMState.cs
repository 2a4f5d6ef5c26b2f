/*
 * Base for states kept by integer id; the machine calls Enter on a switch, Execute each update and
 * Exit before it leaves.
 */
using UnityEngine;

public abstract class FSMState
{
    protected int m_ID;

    public abstract void Enter(object owner, params object[] args);
    public abstract void Execute(object owner, params object[] args);
    public abstract void Exit(object owner, params object[] args);

    public FSMState(int id)
    {
        m_ID = id;
    }

    /// <summary>
    /// 状态id
    /// </summary>
    public int ID { get { return m_ID; } }

    /// <summary>
    /// 释放
    /// </summary>
    public void Dispose()
    {
        // Resets the id to 0, so a disposed state reports id 0.
        m_ID = 0;
    }
}
