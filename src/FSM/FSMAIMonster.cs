/*
 * Monster AI built on the same state machine pattern as the FPS player. FSMAIMonster registers
 * Idle, Move, Attack, Hit, Death and Empty states and starts in Empty. In a sequence, Idle runs
 * node actions much like the player's Idle, and it can also wait for Player units to come within a
 * range or move beyond it. Outside a sequence, Idle checks threatId each update and switches to
 * Attack when the target is in attack range, or to Move otherwise. Attack plays one attack and
 * then advances the sequence, queues a repeat after attackInterval, picks a new live threat, or
 * falls back to Idle. Hit returns to Idle or advances the sequence, and Death detaches the unit
 * from its groups before raising the destroy event.
 */
using System;
using System.Collections.Generic;

namespace FSM
{
    /// <summary>
    /// Attack state that performs one attack per entry; repeats come from a timer that transitions
    /// back into Attack.
    /// </summary>
    public class MonsterStateAttack : FSMState
    {
        /// <summary>
        /// The pending AttackDelay timer. It is replaced on each delay and removed on Exit, so a
        /// monster that leaves Attack, for Hit or Death for instance, is not pulled back by a stale
        /// timer.
        /// </summary>
        private int m_TimeId;

        public MonsterStateAttack(int id) : base(id) { }

        public override void Enter(object owner, object[] args)
        {
            AttackHandler(owner);
        }

        public override void Execute(object owner, object[] args)
        {

        }

        public override void Exit(object owner, object[] args)
        {
            TimeManager.Remove(m_TimeId);
        }

        /// <summary>
        /// The threat id is resolved through its uid. If the unit no longer exists, no attack
        /// starts and the unit goes back to Idle.
        /// </summary>
        private void AttackHandler(object owner)
        {
            ComAIMonster ai = owner as ComAIMonster;
            string uid = MapManager.Instance.GetUnitUidById(ai.GameUnit.threatId);

            if (uid != null)
            {
                // enemy is captured by both callbacks and may be replaced in the second one during
                // retargeting; it is null if the uid lookup finds no unit.
                GameUnit enemy = MapManager.Instance.GetUnitByUid(uid);
                ai.GameUnit.PlayState(GameUnit.AnimationType.Attack, false, (type) =>
                {
                    // The first PlayState callback applies the hit, and only to a live target.
                    // Bullet units raise Battle.Bullet.Trigger with their gun id, and other units
                    // deal their attack as damage directly; isBullet makes the two paths
                    // exclusive.
                    if (ai.GameUnit.UnitData.isBullet)
                    {
                        EventManager.TriggerEvent("Battle.Bullet.Trigger", ai.GameUnit.uid, ai.GameUnit.UnitData.gun);
                    }
                    if (enemy != null && enemy.IsLive() && !ai.GameUnit.UnitData.isBullet)
                    {
                        enemy.GetDamage(ai.GameUnit.attack, ai.GameUnit.uid);
                    }

                }, (type) =>
                {
                    // The second callback decides what follows. In a sequence the node advances
                    // and no repeat is scheduled.
                    if (ai.GameUnit.isSequence)
                    {
                        ai.PlayNode();
                    }
                    else
                    {
                        if (enemy.IsLive())
                        {
                            AttackDelay(ai, owner);
                        }
                        else
                        {
                            // When the current target has died, the first live unit in the threat
                            // list becomes the new threat. enemy stays null if none is found,
                            // an empty list included.
                            enemy = null;
                            foreach (var item in ai.GameUnit.threatList)
                            {
                                enemy = MapManager.Instance.GetUnitById(item.Key);
                                if (enemy != null && enemy.IsLive())
                                {
                                    // The new threat's id is written back, so both the repeat
                                    // timer and Idle's Execute use it.
                                    ai.GameUnit.threatId = enemy.id;
                                    break;
                                }
                                enemy = null;
                            }
                            if (enemy == null)
                            {
                                // A threatId of 0 means no threat; Idle's Execute looks for a
                                // target only when threatId is nonzero.
                                ai.GameUnit.threatId = 0;
                                ai.ChangeState(FSMAIMonster.MonsterState.Idle);
                            }
                            else
                            {
                                AttackDelay(ai, owner);
                            }
                        }
                    }
                });
            }
            else
            {
                ai.ChangeState(FSMAIMonster.MonsterState.Idle);
            }
        }

        /// <summary>
        /// Cooldown between attacks: it shows Idle, then after attackInterval decides whether to
        /// attack again.
        /// </summary>
        private void AttackDelay(ComAIMonster ai, object owner)
        {
            ai.GameUnit.PlayState(GameUnit.AnimationType.Idle, true);
            // Removing any earlier timer first leaves at most one delay queued per monster, since
            // each FSMAIMonster creates its own state instances.
            if (m_TimeId != 0)
            {
                TimeManager.Remove(m_TimeId);
            }
            // attackInterval goes to TimeManager.Add in the same way WaitForSeconds passes its
            // parsed value.
            m_TimeId = TimeManager.Add(ai.GameUnit.attackInterval, () =>
            {
                // If the GameUnit is gone by the time the timer fires, nothing happens.
                if (ai.GameUnit != null)
                {
                    if (ai.GameUnit.threatId == 0)
                    {
                        ai.ChangeState(FSMAIMonster.MonsterState.Idle);
                    }
                    else
                    {
                        if (ai.GameUnit.CheckAttackTargetArea())
                        {
                            // While still in range, the monster transitions to Attack again,
                            // passing true as an argument, and the new Enter starts the next
                            // attack. Out of range it returns to Idle, whose Execute picks Move
                            // while threatId is still set.
                            ai.ChangeState(FSMAIMonster.MonsterState.Attack, true);
                        }
                        else
                        {
                            ai.ChangeState(FSMAIMonster.MonsterState.Idle);
                        }
                    }
                }
            }, TimeManager.TimeType.Normal);
        }

    }

    public class MonsterStateDeath : FSMState
    {
        public MonsterStateDeath(int id) : base(id) { }

        public override void Enter(object owner, object[] args)
        {
            ComAIMonster ai = owner as ComAIMonster;
            // The unit first leaves its parent group, then every child is removed from it.
            if(ai.GameUnit.groupParent != null)
            {
                MapManager.Instance.UnitSelfRemoveFrom(ai.GameUnit.uid, ai.GameUnit.groupParent);
            }
            if (ai.GameUnit.groupChild.Count > 0)
            {
                // Walking the children from the last index down keeps the loop valid if each call
                // removes that child from groupChild.
                for (int i = ai.GameUnit.groupChild.Count - 1; i >= 0; i--)
                {
                    MapManager.Instance.UnitOtherRemoveFromSelf(ai.GameUnit.uid, ai.GameUnit.groupChild[i]);
                }
            }
            // The destroy event fires from the Death animation's first callback. Death itself
            // holds no transition out.
            ai.GameUnit.PlayState(GameUnit.AnimationType.Death, false, (type) =>
            {
                EventManager.TriggerEvent("Battle.Unit.Destroy", ai.GameUnit.uid);
            }, null);
        }

        public override void Execute(object owner, object[] args)
        {

        }

        public override void Exit(object owner, object[] args)
        {
        }
    }

    /// <summary>
    /// Empty is the initial state and does nothing, so a new monster is inert until ChangeState is
    /// called.
    /// </summary>
    public class MonsterStateEmpty : FSMState
    {
        public MonsterStateEmpty(int id) : base(id) { }

        public override void Enter(object owner, object[] args)
        {
        }

        public override void Execute(object owner, object[] args)
        {
        }

        public override void Exit(object owner, object[] args)
        {
        }
    }

    /// <summary>
    /// This state has no behaviour and is not registered by FSMAIMonster.Init.
    /// </summary>
    public class MonsterStateFx : FSMState
    {
        public MonsterStateFx(int id) : base(id) { }

        public override void Enter(object owner, object[] args)
        {

        }

        public override void Execute(object owner, object[] args)
        {

        }

        public override void Exit(object owner, object[] args)
        {

        }
    }

    public class MonsterStateHit : FSMState
    {
        public MonsterStateHit(int id) : base(id) { }

        public override void Enter(object owner, object[] args)
        {
            ComAIMonster ai = owner as ComAIMonster;
            // When the Hit animation's callback fires, a sequence resumes through PlayNode;
            // otherwise the monster returns to Idle, where a remaining threat sends it on to
            // Attack or Move.
            ai.GameUnit.PlayState(GameUnit.AnimationType.Hit, false, (type) =>
            {
                if (ai.GameUnit.isSequence)
                {
                    ai.PlayNode();
                }
                else
                {
                    ai.ChangeState(FSMAIMonster.MonsterState.Idle);
                }
            });
        }

        public override void Execute(object owner, object[] args)
        {
        }

        public override void Exit(object owner, object[] args)
        {
        }
    }

    public class MonsterStateIdle : FSMState
    {
        /// <summary>
        /// Handle of the WaitForSeconds timer, removed in Exit so it cannot advance the sequence
        /// after this state is left.
        /// </summary>
        private int m_TimeId;

        public MonsterStateIdle(int id) : base(id) { }

        public override void Enter(object owner, object[] args)
        {
            ComAIMonster ai = owner as ComAIMonster;
            if (ai.GameUnit.isSequence)
            {
                GameEditor.UnitNodeType type = ai.GetNode().type;
                // PlayGun keeps the current animation, while every other sequence node restarts
                // the Idle animation before it runs.
                if (type != GameEditor.UnitNodeType.PlayGun)
                {
                    ai.GameUnit.PlayState(GameUnit.AnimationType.Idle, true);
                }
                string value = ai.GetNode().value;
                switch (type)
                {
                    case GameEditor.UnitNodeType.WaitForSeconds:
                        // The value is seconds; for example "1" advances the sequence one second
                        // after entry unless Exit removes the timer first.
                        m_TimeId = TimeManager.Add(float.Parse(value), () =>
                        {
                            ai.PlayNode();
                        }, TimeManager.TimeType.Normal);
                        break;

                    // The reset targets the main player's count, which Execute then compares
                    // against the node value.
                    case GameEditor.UnitNodeType.WaitForKillCount:
                        (MapManager.Instance.MainPlayerUnit.ComAIUnit as ComAIFPSPlayer).ResetKillCount();
                        break;

                    case GameEditor.UnitNodeType.WaitRangeTrigger:
                        break;
                    // The In and Out waits do nothing on entry; Execute checks them on every
                    // update.
                    case GameEditor.UnitNodeType.WaitRangeTriggerIn:
                        break;
                    case GameEditor.UnitNodeType.WaitRangeTriggerOut:
                        break;

                    case GameEditor.UnitNodeType.WaitForGetDamage:
                        break;
                    /** 事件 node **/
                    case GameEditor.UnitNodeType.TriggerEvent:
                        // The value lists comma-separated event ids; each one is parsed and
                        // created, and then the node advances.
                        string[] triggerEventArr = value.Split(',');
                        foreach (string item in triggerEventArr)
                        {
                            MapManager.Instance.EventCreateUnit(int.Parse(item));
                        }
                        ai.PlayNode();
                        break;

                    case GameEditor.UnitNodeType.PlayStory:
                        // The story starts only while playing; Execute advances once the story
                        // window no longer reports a story.
                        if (CommonData.isPlaying)
                        {
                            StoryWindow.Instance.PlayStory(int.Parse(value));
                        }
                        break;

                    case GameEditor.UnitNodeType.PlayAnimation:
                        // The value must match an AnimationType name, and the node advances from
                        // PlayState's first callback.
                        ai.GameUnit.PlayState((GameUnit.AnimationType)Enum.Parse(typeof(GameUnit.AnimationType), value), false, (t) =>
                        {
                            ai.PlayNode();
                        }, null);
                        break;
                    case GameEditor.UnitNodeType.PlayGun:
                        EventManager.TriggerEvent("Battle.Bullet.Trigger", ai.GameUnit.uid, int.Parse(value));
                        ai.PlayNode();
                        break;
                    /** 属性 node **/
                    case GameEditor.UnitNodeType.ChangeHeight:
                        // Property nodes pass the raw string to GameUnit and advance in the same
                        // call.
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
                        // An empty value kills this monster itself through its own Death state,
                        // without advancing the node.
                        if (string.IsNullOrEmpty(value))
                        {
                            if (ai.GameUnit.IsLive())
                            {
                                ai.GameUnit.hp = 0;
                                ai.GameUnit.SetCollider(false);
                                ai.ChangeState(FSMAIMonster.MonsterState.Death);
                            }
                        }
                        else
                        {
                            // A listed kill, for example "12,15", sets each live unit's hp to 0,
                            // turns off its collider, sends it to Death and then advances the
                            // node.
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
                    // The pause node and the conditional jumps below break without PlayNode, so
                    // the sequence stays on them.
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
                        // The jump call runs first, so PlayNode acts on the node or sequence it
                        // selected.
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
                        break;

                    case GameEditor.UnitNodeType.JumpSequenceToIf:
                        break;

                    case GameEditor.UnitNodeType.JumpSequenceNodeToIf:
                        break;
                    /** 对象buff node **/
                    case GameEditor.UnitNodeType.BuffJumpNodeToIf:
                        // Buff nodes register a buff through AddBuff and advance at once.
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

                    // Node types not listed, such as Position, just advance.
                    default:
                        ai.PlayNode();
                        break;
                }
            }
            else
            {
                // Outside a sequence, Enter only starts the Idle animation; threat handling
                // happens in Execute.
                ai.GameUnit.PlayState(GameUnit.AnimationType.Idle, true);
            }
        }

        public override void Execute(object owner, object[] args)
        {
            ComAIMonster ai = owner as ComAIMonster;
            if (ai.GameUnit.isSequence)
            {
                GameEditor.UnitNodeType type = ai.GetNode().type;
                string value = ai.GetNode().value;
                // The range and both counters are declared before the switch, so the counters
                // start from 0 on every call.
                float range = 0f;
                int peopleCount = 0, peopleTargetCount = 0;
                switch (type)
                {
                    case GameEditor.UnitNodeType.WaitForKillCount:
                        // The main player's kill count is compared with the value; for example "3"
                        // advances once the player has made 3 kills since this node began.
                        if ((MapManager.Instance.MainPlayerUnit.ComAIUnit as ComAIFPSPlayer).GetKillCount() >= int.Parse(value))
                        {
                            ai.PlayNode();
                        }
                        break;
                    case GameEditor.UnitNodeType.WaitRangeTrigger:
                        // The value is a radius. The node advances as soon as any live Player
                        // unit is within that distance in full 3D.
                        float radius = float.Parse(value);
                        foreach (var item in MapManager.Instance.UnitList)
                        {
                            if (item.Value != null && item.Value.IsLive() && item.Value.unitType == GameEditor.UnitType.Player &&
                            UnityEngine.Vector3.Distance(ai.GameUnit.transform.position, item.Value.transform.position) <= radius)
                            {
                                // Breaking after PlayNode makes the node advance at most once per
                                // update, even with several Players in range.
                                ai.PlayNode();
                                break;
                            }
                        }
                        break;
                    case GameEditor.UnitNodeType.WaitRangeTriggerIn:
                        // Uses the same test as WaitRangeTrigger; with "5", a live Player 3 units
                        // away advances the node and one 6 units away does not.
                        range = float.Parse(value);
                        foreach (var item in MapManager.Instance.UnitList)
                        {
                            if (item.Value != null && item.Value.IsLive() && item.Value.unitType == GameEditor.UnitType.Player &&
                            UnityEngine.Vector3.Distance(ai.GameUnit.transform.position, item.Value.transform.position) <= range)
                            {
                                ai.PlayNode();
                                break;
                            }
                        }
                        break;
                    case GameEditor.UnitNodeType.WaitRangeTriggerOut:
                        range = float.Parse(value);
                        foreach (var item in MapManager.Instance.UnitList)
                        {
                            // Every live Player is counted; dead units leave null entries. The
                            // node advances when all of them are at or beyond the range. With no
                            // live Player both counts stay 0, and 0 >= 0 advances at once.
                            if (item.Value != null && item.Value.IsLive() && item.Value.unitType == GameEditor.UnitType.Player)
                            {
                                peopleCount += 1;
                                if (UnityEngine.Vector3.Distance(ai.GameUnit.transform.position, item.Value.transform.position) >= range)
                                {
                                    peopleTargetCount += 1;
                                }
                            }
                        }
                        // For example, two live Players at 6 and 4 with range 5 give counts 2 and
                        // 1, so the node waits; with both at 6 the counts are 2 and 2 and it
                        // advances.
                        if (peopleTargetCount >= peopleCount)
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
            else
            {
                // Outside a sequence this acts only on a threat. When threatId is 0 or its uid
                // cannot be found, nothing changes and threatId is left as it is.
                if (ai.GameUnit.threatId != 0)
                {
                    string uid = MapManager.Instance.GetUnitUidById(ai.GameUnit.threatId);
                    if (uid != null)
                    {
                        // This runs on every update while in Idle, so a newly set threat triggers
                        // Attack or Move on the next update.
                        if (ai.GameUnit.CheckAttackTargetArea())
                        {
                            ai.ChangeState(FSMAIMonster.MonsterState.Attack);
                        }
                        else
                        {
                            ai.ChangeState(FSMAIMonster.MonsterState.Move);
                        }
                    }
                }
            }
        }

        public override void Exit(object owner, object[] args)
        {
            // Removes the WaitForSeconds timer so it cannot fire after the monster leaves Idle,
            // for example when it is hit.
            TimeManager.Remove(m_TimeId);
        }
    }

    /// <summary>
    /// Wrapper that owns one FSMMachine for one monster owner; states are keyed by MonsterState
    /// cast to int.
    /// </summary>
    public class FSMAIMonster
    {
        /// <summary>
        /// Show and Fx have no state registered in Init.
        /// </summary>
        public enum MonsterState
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

        public FSMAIMonster(object owner)
        {
            m_Owner = owner;
            Init();
        }

        public void Init()
        {
            m_FSM = new FSMMachine(m_Owner);
            FSMState stateIdle = new MonsterStateIdle((int)MonsterState.Idle);
            FSMState stateMove = new MonsterStateMove((int)MonsterState.Move);
            FSMState stateAttack = new MonsterStateAttack((int)MonsterState.Attack);
            FSMState stateHit = new MonsterStateHit((int)MonsterState.Hit);
            FSMState stateDeath = new MonsterStateDeath((int)MonsterState.Death);
            FSMState stateEmpty = new MonsterStateEmpty((int)MonsterState.Empty);
            m_FSM.AddState(stateIdle);
            m_FSM.AddState(stateMove);
            m_FSM.AddState(stateAttack);
            m_FSM.AddState(stateHit);
            m_FSM.AddState(stateDeath);
            m_FSM.AddState(stateEmpty);
            // Starting in Empty keeps the monster inert until the first ChangeState.
            m_FSM.SetCurrentState(stateEmpty, m_Owner);
        }

        /// <summary>
        /// args are forwarded to TransitionState, the way the repeat attack passes true; after
        /// Dispose the call does nothing.
        /// </summary>
        public void ChangeState(MonsterState state, params object[] args)
        {
            if (m_FSM != null)
            {
                m_FSM.TransitionState((int)state, args);
            }
        }

        /// <summary>
        /// Disposes the machine and drops the owner; later Update and ChangeState calls then do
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
        /// Forwards to UpdateMachine, which ticks the machine and so drives the polling in Idle's
        /// Execute.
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
