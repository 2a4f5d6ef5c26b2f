/*
 * Drives a scripted FPS player unit through a small state machine. FSMAIFpsPlayer builds an
 * FSMMachine over the owner, registers Idle, Move, Death and Empty states and starts in Empty, so
 * no state behaviour runs until ChangeState is called. While the unit's isSequence flag is set,
 * the Idle state reads the owner's current node on Enter. It then either acts and calls PlayNode
 * at once, or waits for a timer, a kill count, a story or an animation callback, and Execute polls
 * some of those waits each update. The Move state steers the unit toward a node's position or
 * rotation and calls PlayNode once it is within tolerance.
 */
using System;
using System.Collections.Generic;

namespace FSM
{
    /// <summary>
    /// Idle state that runs one sequence node each time it is entered. Nodes with an immediate
    /// effect call PlayNode inside Enter; waiting nodes leave the advance to a timer, an animation
    /// callback or polling in Execute.
    /// </summary>
    public class FPSPlayerStateIdle : FSMState
    {

        /// <summary>
        /// Handle of the WaitForSeconds timer, removed in Exit so a timer started here cannot call
        /// PlayNode after the state has been left.
        /// </summary>
        private int m_TimeId;

        public FPSPlayerStateIdle(int id) : base(id) { }

        public override void Enter(object owner, object[] args)
        {
            // The owner is cast with as and used without a null check, so every owner of this
            // machine must be a ComAIFPSPlayer.
            ComAIFPSPlayer ai = owner as ComAIFPSPlayer;
            // Outside a sequence Enter does nothing, and the unit simply sits in Idle.
            if (ai.GameUnit.isSequence)
            {
                GameEditor.UnitNodeType type = ai.GetNode().type;
                string value = ai.GetNode().value;
                switch (type)
                {
                    // The value is seconds parsed as a float; for example "2.5" advances the
                    // sequence 2.5 seconds after entry. The timer id is kept so Exit can remove
                    // it.
                    case GameEditor.UnitNodeType.WaitForSeconds:
                        m_TimeId = TimeManager.Add(float.Parse(value), () =>
                        {
                            ai.PlayNode();
                        }, TimeManager.TimeType.Normal);
                        break;

                    // Resets the main player's kill count so that Execute counts only kills made
                    // after this node began; the node then waits here.
                    case GameEditor.UnitNodeType.WaitForKillCount:
                        (MapManager.Instance.MainPlayerUnit.ComAIUnit as ComAIFPSPlayer).ResetKillCount();
                        break;

                    // Enter and Execute both leave these nodes without calling PlayNode, so the
                    // sequence stays on them.
                    case GameEditor.UnitNodeType.WaitRangeTrigger:
                        break;

                    case GameEditor.UnitNodeType.WaitForGetDamage:
                        break;
                    /** 事件 node **/
                    case GameEditor.UnitNodeType.TriggerEvent:
                        // The value is a comma-separated list of event ids; for example "3,7"
                        // calls EventCreateUnit(3) and then EventCreateUnit(7). int.Parse throws
                        // on a blank or non-numeric entry, so the list must not have a trailing
                        // comma.
                        string[] triggerEventArr = value.Split(',');
                        foreach (string item in triggerEventArr)
                        {
                            MapManager.Instance.EventCreateUnit(int.Parse(item));
                        }
                        ai.PlayNode();
                        break;

                    case GameEditor.UnitNodeType.PlayStory:
                        // The story id is started only while CommonData.isPlaying is set. Execute
                        // advances the node when the story window no longer reports a story, but
                        // it also requires isPlaying, so the node keeps waiting while not playing.
                        if (CommonData.isPlaying)
                        {
                            StoryWindow.Instance.PlayStory(int.Parse(value));
                        }
                        break;

                    case GameEditor.UnitNodeType.PlayAnimation:
                        // The value must name a GameUnit.AnimationType member exactly. The node
                        // advances from the first callback handed to PlayState, not at once.
                        ai.GameUnit.PlayState((GameUnit.AnimationType)Enum.Parse(typeof(GameUnit.AnimationType), value), false, (t) =>
                        {
                            ai.PlayNode();
                        }, null);
                        break;
                    case GameEditor.UnitNodeType.PlayGun:
                        // Fires a bullet event for this unit, using the gun id parsed from the
                        // value, then advances without waiting.
                        EventManager.TriggerEvent("Battle.Bullet.Trigger", ai.GameUnit.uid, int.Parse(value));
                        ai.PlayNode();
                        break;
                    /** 属性 node **/
                    case GameEditor.UnitNodeType.ChangeHeight:
                        // Each property node hands the raw value string to the matching GameUnit
                        // method, which does its own parsing, and advances within the same call.
                        ai.GameUnit.ChangeHeight(value);
                        ai.PlayNode();
                        break;

                    case GameEditor.UnitNodeType.ChangeHp:
                        ai.GameUnit.ChangeHp(value);
                        ai.PlayNode();
                        break;
                    case GameEditor.UnitNodeType.ChangeOtherHp:
                        ai.GameUnit.ChangeOtherHp(value);
                        ai.PlayNode();
                        break;
                    case GameEditor.UnitNodeType.ChangeTypeHp:
                        ai.GameUnit.ChangeTypeHp(value);
                        ai.PlayNode();
                        break;
                    case GameEditor.UnitNodeType.ChangeMoveSpeed:
                        ai.GameUnit.ChangeMoveSpeed(value);
                        ai.PlayNode();
                        break;
                    case GameEditor.UnitNodeType.ChangeRotateSpeed:
                        ai.GameUnit.ChangeRotateSpeed(value);
                        ai.PlayNode();
                        break;
                    case GameEditor.UnitNodeType.ChangeMoveType:
                        ai.GameUnit.ChangeMoveType(value);
                        ai.PlayNode();
                        break;
                    case GameEditor.UnitNodeType.ChangeIsInvulnerable:
                        ai.GameUnit.ChangeIsInvulnerable(value);
                        ai.PlayNode();
                        break;
                    case GameEditor.UnitNodeType.ChangeIsShowSight:
                        ai.GameUnit.ChangeIsShowSight(value);
                        ai.PlayNode();
                        break;
                    /** 操作对象 node **/
                    case GameEditor.UnitNodeType.Kill:
                        // An empty value kills this unit itself: hp goes to 0, its collider is
                        // turned off and the state becomes Death. This branch does not call
                        // PlayNode.
                        if (string.IsNullOrEmpty(value))
                        {
                            if (ai.GameUnit.IsLive())
                            {
                                ai.GameUnit.hp = 0;
                                ai.GameUnit.SetCollider(false);
                                ai.ChangeState(FSMAIFpsPlayer.FpsPlayerState.Death);
                            }
                        }
                        else
                        {
                            // Otherwise the value lists unit ids, such as "12,15". Each unit that
                            // is found and live gets hp 0, its collider turned off and a Death
                            // transition through its ComAIMonster. Missing or dead ids are
                            // skipped, and the sequence advances after the loop.
                            string[] killArr = value.Split(',');
                            foreach (string item in killArr)
                            {
                                int unitId = int.Parse(item);
                                GameUnit gameUnit = MapManager.Instance.GetUnitById(unitId);
                                if (gameUnit != null && gameUnit.IsLive())
                                {
                                    gameUnit.hp = 0;
                                    gameUnit.SetCollider(false);
                                    (gameUnit.ComAIUnit as ComAIMonster).ChangeState(FSMAIMonster.MonsterState.Death);
                                }
                            }
                            ai.PlayNode();
                        }
                        break;
                    case GameEditor.UnitNodeType.UnitSelfFaceTo:
                        // These unit nodes pass this unit's uid and the value to MapManager and
                        // advance immediately; UnitSelfRemoveFrom parses the value as an int
                        // first.
                        MapManager.Instance.UnitSelfFaceTo(ai.GameUnit.uid, value);
                        ai.PlayNode();
                        break;

                    case GameEditor.UnitNodeType.UnitSelfAddTo:
                        MapManager.Instance.UnitSelfAddTo(ai.GameUnit.uid, value);
                        ai.PlayNode();
                        break;

                    case GameEditor.UnitNodeType.UnitSelfRemoveFrom:
                        MapManager.Instance.UnitSelfRemoveFrom(ai.GameUnit.uid, int.Parse(value));
                        ai.PlayNode();
                        break;
                    // The pause node breaks without PlayNode, so the sequence halts on it.
                    case GameEditor.UnitNodeType.UnitSelfPauseNode:
                        break;
                    case GameEditor.UnitNodeType.UnitSelfSetPosition:
                        MapManager.Instance.UnitSelfSetPosition(ai.GameUnit.uid, value);
                        ai.PlayNode();
                        break;
                    case GameEditor.UnitNodeType.UnitSelfSetPoint:
                        MapManager.Instance.UnitSelfSetPoint(ai.GameUnit.uid, value);
                        ai.PlayNode();
                        break;
                    case GameEditor.UnitNodeType.UnitOtherPlayNode:
                        MapManager.Instance.UnitOtherPlayNode(value);
                        ai.PlayNode();
                        break;
                    /** 流程控制 node **/
                    case GameEditor.UnitNodeType.JumpNodeTo:
                        // The jump call runs before PlayNode, so PlayNode acts on whatever node or
                        // sequence the jump selected.
                        ai.JumpNodeTo(value);
                        ai.PlayNode();
                        break;

                    case GameEditor.UnitNodeType.JumpSequenceTo:
                        ai.JumpSequenceTo(value);
                        ai.PlayNode();
                        break;

                    case GameEditor.UnitNodeType.JumpSequenceNodeTo:
                        ai.JumpSequenceNodeTo(value);
                        ai.PlayNode();
                        break;
                    /** 对象判断 node **/
                    case GameEditor.UnitNodeType.JumpNodeToIf:
                        // The conditional jumps do nothing in this state and do not advance the
                        // sequence.
                        break;

                    case GameEditor.UnitNodeType.JumpSequenceToIf:
                        break;

                    case GameEditor.UnitNodeType.JumpSequenceNodeToIf:
                        break;
                    /** 对象buff node **/
                    case GameEditor.UnitNodeType.BuffJumpNodeToIf:
                        // Buff nodes register a buff through AddBuff, keyed by the node type and
                        // carrying the raw value, then advance without waiting for it.
                        ai.AddBuff(type, value);
                        ai.PlayNode();
                        break;

                    case GameEditor.UnitNodeType.BuffJumpSequenceToIf:
                        ai.AddBuff(type, value);
                        ai.PlayNode();
                        break;

                    case GameEditor.UnitNodeType.BuffJumpSequenceNodeToIf:
                        ai.AddBuff(type, value);
                        ai.PlayNode();
                        break;
                    /** Debug node **/
                    case GameEditor.UnitNodeType.Log:
                        UnityEngine.Debug.Log(value);
                        ai.PlayNode();
                        break;

                    // Any node type not listed, Position and Rotation included, just calls
                    // PlayNode.
                    default:
                        ai.PlayNode();
                        break;
                }
            }
        }

        /// <summary>
        /// Polls the waits that have no callback of their own; this runs on each machine update
        /// while the unit stays in Idle.
        /// </summary>
        public override void Execute(object owner, object[] args)
        {
            ComAIFPSPlayer ai = owner as ComAIFPSPlayer;
            if (ai.GameUnit.isSequence)
            {
                switch (ai.GetNode().type)
                {
                    case GameEditor.UnitNodeType.WaitForKillCount:
                        // The value is the kill target and is re-parsed on every call. For
                        // example, with "5" the node advances on the first update at which the
                        // count since the reset in Enter has reached 5.
                        if (ai.GetKillCount() >= int.Parse(ai.GetNode().value))
                        {
                            ai.PlayNode();
                        }
                        break;
                    case GameEditor.UnitNodeType.PlayStory:
                        if (CommonData.isPlaying &&
                            !StoryWindow.Instance.isStory)
                        {
                            ai.PlayNode();
                        }
                        break;
                }
            }
        }

        public override void Exit(object owner, object[] args)
        {
            // Removes the timer id stored by the last WaitForSeconds entry; m_TimeId is not
            // cleared afterwards.
            TimeManager.Remove(m_TimeId);
        }
    }

    /// <summary>
    /// Move state for scripted Position and Rotation nodes. The unit is given targets every tick, and
    /// the node advances once the position or angle is within tolerance.
    /// </summary>
    public class FPSPlayerStateMove : FSMState
    {
        public FPSPlayerStateMove(int id) : base(id) { }

        /// <summary>
        /// The flags tell GameUnit which kind of motion is active; at most one of them is set here
        /// for a given node, and Exit clears both.
        /// </summary>
        public override void Enter(object owner, object[] args)
        {
            ComAIFPSPlayer ai = owner as ComAIFPSPlayer;
            if (ai.GetNode().type == GameEditor.UnitNodeType.Position)
            {
                ai.GameUnit.isMove = true;
            }
            if (ai.GetNode().type == GameEditor.UnitNodeType.Rotation)
            {
                ai.GameUnit.isRotate = true;
            }
        }

        public override void Execute(object owner, object[] args)
        {
            ComAIFPSPlayer ai = owner as ComAIFPSPlayer;
            float moveSpeed = ai.GameUnit.moveSpeed;
            // Arrival tolerances are 0.1 world units for position and 1 degree for rotation, since
            // Quaternion.Angle returns degrees.
            float limitDistance = 0.1f;
            float limitAngle = 1f;
            UnityEngine.Vector3 vTarget = UnityEngine.Vector3.zero;
            bool isCanNext = false;
            if (ai.GameUnit.isSequence)
            {
                // For both Position and Rotation the node value is a vector string: a position for
                // Position, Euler angles for Rotation.
                vTarget = GameUtils.GetVector3FromString(ai.GetNode().value);
                if (ai.GetNode().type == GameEditor.UnitNodeType.Position)
                {
                    // movePos starts as the raw target; for Surface, the code below replaces it
                    // with a single step toward the target.
                    ai.GameUnit.movePos = vTarget;
                    if (ai.GameUnit.moveType == GameEditor.UnitMoveType.Line)
                    {
                        // Line arrival uses the full 3D distance.
                        if (UnityEngine.Vector3.Distance(ai.GameUnit.gameObject.transform.position, vTarget) <= limitDistance)
                        {
                            isCanNext = true;
                        }
                    }
                    else
                    {
                        // Surface compares only the horizontal distance, so a height difference
                        // does not stop arrival.
                        if (ai.GameUnit.moveType == GameEditor.UnitMoveType.Surface)
                        {
                            UnityEngine.Vector2 v2Current = new UnityEngine.Vector2(ai.GameUnit.gameObject.transform.position.x, ai.GameUnit.gameObject.transform.position.z);
                            UnityEngine.Vector2 v2Target = new UnityEngine.Vector2(vTarget.x, vTarget.z);
                            // When the remaining horizontal distance is within one step, the step
                            // shrinks to that distance. For example, moveSpeed 0.5 with 0.3 left
                            // becomes 0.3, so the step lands on the target rather than past it.
                            if (UnityEngine.Vector2.Distance(v2Current, v2Target) <= moveSpeed)
                            {
                                moveSpeed = UnityEngine.Vector2.Distance(v2Current, v2Target);
                            }
                            if (UnityEngine.Vector2.Distance(v2Current, v2Target) <= limitDistance)
                            {
                                isCanNext = true;
                            }
                        }
                    }
                    if (!isCanNext)
                    {
                        if (ai.GameUnit.moveType == GameEditor.UnitMoveType.Surface)
                        {
                            ai.GameUnit.targetPos = vTarget;
                            // isSyncMoveRotate selects the GetSurfacePosition overload without a
                            // target, while the other overload receives targetPos. Both take the
                            // step length and the map item's isLocalLocation flag.
                            if (ai.GameUnit.UnitData.isSyncMoveRotate)
                            {
                                ai.GameUnit.movePos = GameUtils.GetSurfacePosition(ai.GameUnit.gameObject, moveSpeed, ai.GameUnit.MapItemData.refresh.isLocalLocation);
                            }
                            else
                            {
                                ai.GameUnit.movePos = GameUtils.GetSurfacePosition(ai.GameUnit.gameObject, ai.GameUnit.targetPos, moveSpeed, ai.GameUnit.MapItemData.refresh.isLocalLocation);
                            }
                        }
                        else if (ai.GameUnit.moveType == GameEditor.UnitMoveType.Line)
                        {
                            // Line movement sets both movePos and targetPos straight to the
                            // target.
                            ai.GameUnit.movePos = ai.GameUnit.targetPos = vTarget;
                        }
                    }
                }
                else if (ai.GetNode().type == GameEditor.UnitNodeType.Rotation)
                {
                    // The rotation target is read as Euler angles; on arrival targetRotation is
                    // reset to zero before the node advances.
                    ai.GameUnit.targetRotation = vTarget;
                    float angle = UnityEngine.Quaternion.Angle(ai.GameUnit.transform.rotation, UnityEngine.Quaternion.Euler(vTarget));
                    if (angle <= limitAngle)
                    {
                        ai.GameUnit.targetRotation = UnityEngine.Vector3.zero;
                        isCanNext = true;
                    }
                }
            }

            // Advancing is the last step, so PlayNode runs only after all unit fields for this
            // tick have been set.
            if (ai.GameUnit.isSequence && isCanNext)
            {
                ai.PlayNode();
            }
        }

        public override void Exit(object owner, object[] args)
        {
            ComAIFPSPlayer ai = owner as ComAIFPSPlayer;
            // Both flags are cleared on exit, so the unit stops moving and rotating whichever
            // state comes next.
            ai.GameUnit.isMove = false;
            ai.GameUnit.isRotate = false;
        }
    }

    /// <summary>
    /// Wrapper that owns one FSMMachine per owner, with each state keyed by its FpsPlayerState
    /// value cast to int.
    /// </summary>
    public class FSMAIFpsPlayer
    {
        /// <summary>
        /// Only Idle, Move, Death and Empty have states registered in Init; the other values have
        /// no state in this machine.
        /// </summary>
        public enum FpsPlayerState
        {
            Idle = 0,
            Move = 1,
            Attack = 2,
            Hit = 3,
            Death = 4,
            Show = 5,
            Fx = 6,
            Empty = 7
        }

        private FSMMachine m_FSM;
        private object m_Owner;

        public FSMAIFpsPlayer(object owner)
        {
            m_Owner = owner;
            Init();
        }

        public void Init()
        {
            m_FSM = new FSMMachine(m_Owner);
            FSMState stateIdle = new FPSPlayerStateIdle((int)FpsPlayerState.Idle);
            FSMState stateMove = new FPSPlayerStateMove((int)FpsPlayerState.Move);
            FSMState stateDeath = new FPSPlayerStateDeath((int)FpsPlayerState.Death);
            FSMState stateEmpty = new FPSPlayerStateEmpty((int)FpsPlayerState.Empty);
            m_FSM.AddState(stateIdle);
            m_FSM.AddState(stateMove);
            m_FSM.AddState(stateDeath);
            m_FSM.AddState(stateEmpty);
            // Starting in Empty keeps the unit inert until the first ChangeState.
            m_FSM.SetCurrentState(stateEmpty, m_Owner);
        }

        /// <summary>
        /// Casts the enum to the registered id and forwards any args; after Dispose m_FSM is null,
        /// so the call does nothing.
        /// </summary>
        public void ChangeState(FpsPlayerState state, params object[] args)
        {
            if (m_FSM != null)
            {
                m_FSM.TransitionState((int)state, args);
            }
        }

        /// <summary>
        /// Disposes the machine and drops the owner; later ChangeState and Update calls then do
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_FSM != null)
            {
                m_FSM.Dispose();
                m_FSM = null;
            }
            m_Owner = null;
        }

        /// <summary>
        /// Forwards to the machine's UpdateMachine; it does nothing once Dispose has run.
        /// </summary>
        public void Update()
        {
            if (m_FSM != null)
            {
                m_FSM.UpdateMachine();
            }
        }
    }
}
