/*
 * Drives the FPS player unit through an FSMAIFpsPlayer. It walks the unit's action sequence node
 * by node, reports hp on the "Battle.Player.Head" event at init and on every hit, and keeps a kill
 * count. PlayNode advances nodeIndex and maps Position and Rotation nodes to Move and all others
 * to Idle. When a non-looping sequence ends, it stops and calls MapManager.EndHandler for each
 * MoveToEnd end condition.
 */
using XmlConfig;
using UnityEngine;

public class ComAIFPSPlayer : ComAIUnit
{
    /// <summary>
    /// Raised by ComAIMonster when the main player lands a killing hit.
    /// </summary>
    protected int m_KillCount;
    private FSM.FSMAIFpsPlayer m_FSM;
    public ComAIFPSPlayer()
    {
    }

    public override void Init(GameUnit unit)
    {
        base.Init(unit);
        m_FSM = new FSM.FSMAIFpsPlayer(this);
        if (GameUnit.isSequence)
        {
            // PlayNode pre-increments nodeIndex, so the first node played depends on the value
            // nodeIndex already holds; -1 plays node 0.
            PlayNode();
        }
        EventManager.TriggerEvent<int, int>("Battle.Player.Head", GameUnit.hp, GameUnit.maxHp);
    }

    public override void GetDamage(float value, string fromUid)
    {
        base.GetDamage(value, fromUid);
        // The hp event is sent before the death check, so the display also gets the final hp.
        EventManager.TriggerEvent<int, int>("Battle.Player.Head", GameUnit.hp, GameUnit.maxHp);
        if (GameUnit.hp > 0)
        {
            return;
        }
        else
        {
            ChangeState(FSM.FSMAIFpsPlayer.FpsPlayerState.Death);
            EventManager.TriggerEvent<string>("Battle.Unit.Destroy", GameUnit.uid);
        }
    }

    public override void PlayNode()
    {
        GameUnit.nodeIndex++;
        // For example, with 4 nodes nodeIndex goes from 3 to 4. Loop and ForceLoop then wrap to 0,
        // and any other type ends the sequence.
        if (GameUnit.nodeIndex >= GameUnit.actionSequence.nodes.Length)
        {
            if (GameUnit.actionSequence.sequenceType == GameEditor.UnitSequenceType.Loop || GameUnit.actionSequence.sequenceType == GameEditor.UnitSequenceType.ForceLoop)
            {
                GameUnit.nodeIndex = 0;
            }
            else
            {
                GameUnit.isSequence = false;
                if (SingletonMonoBehaviour<MapManager>.Instance.MapXmlData.endConditions != null)
                {
                    foreach (GameEditor.MapXmlCondition item in SingletonMonoBehaviour<MapManager>.Instance.MapXmlData.endConditions)
                    {
                        if (item.conditionType == GameEditor.UnitConditionType.MoveToEnd)
                        {
                            // EndHandler runs once for each matching condition, so two MoveToEnd
                            // conditions call it twice.
                            SingletonMonoBehaviour<MapManager>.Instance.EndHandler();
                        }
                    }
                }
            }
        }
        if (GameUnit.isSequence)
        {
            GameEditor.MapXmlUnitNode node = GameUnit.actionSequence.nodes[GameUnit.nodeIndex];
            FSM.FSMAIFpsPlayer.FpsPlayerState state = FSM.FSMAIFpsPlayer.FpsPlayerState.Empty;
            if (node.type == GameEditor.UnitNodeType.Position || node.type == GameEditor.UnitNodeType.Rotation)
            {
                state = FSM.FSMAIFpsPlayer.FpsPlayerState.Move;
            }
            else
            {
                state = FSM.FSMAIFpsPlayer.FpsPlayerState.Idle;
            }
            // Empty is set between nodes, so each node's state is entered from Empty rather than
            // from the previous node's state.
            ChangeState(FSM.FSMAIFpsPlayer.FpsPlayerState.Empty);
            ChangeState(state, node.value);
        }
        else
        {
            ChangeState(FSM.FSMAIFpsPlayer.FpsPlayerState.Idle);
        }
    }

    public GameEditor.MapXmlUnitNode GetNode()
    {
        if (GameUnit.isSequence)
        {
            return GameUnit.actionSequence.nodes[GameUnit.nodeIndex];
        }
        return null;
    }

    /// <summary>
    /// Does nothing before Init creates the FSM or after Dispose clears it.
    /// </summary>
    public void ChangeState(FSM.FSMAIFpsPlayer.FpsPlayerState state, params object[] args)
    {
        if (m_FSM != null)
        {
            m_FSM.ChangeState(state, args);
        }
    }

    public void RefreshKillCount(int count = 1)
    {
        m_KillCount += count;
    }

    public int GetKillCount()
    {
        return m_KillCount;
    }

    public void ResetKillCount()
    {
        m_KillCount = 0;
    }

    /// <summary>
    /// Ends the sequence without resetting nodeIndex.
    /// </summary>
    public void Stop()
    {
        GameUnit.isSequence = false;
        ChangeState(FSM.FSMAIFpsPlayer.FpsPlayerState.Idle);
    }

    public override void Update()
    {
        base.Update();
        if (m_FSM != null)
        {
            m_FSM.Update();
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        if (m_FSM != null)
        {
            m_FSM.Dispose();
        }
        m_FSM = null;
    }
}
