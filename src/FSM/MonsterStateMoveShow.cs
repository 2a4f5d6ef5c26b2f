/*
 * Two monster AI states. MonsterStateMove runs every tick while a monster moves. In sequence mode
 * it reads the current node's value as a vector: a Position node is a destination, and a Rotation
 * node gives Euler angles to turn to. It calls PlayNode on arrival to advance. Otherwise it chases
 * the unit whose id is in threatId, switches to Attack when CheckAttackTargetArea succeeds, and
 * switches to Idle without a target. Line units move straight to the target, while Surface units
 * step through GetSurfacePosition. MonsterStateShow plays the animation named by the node value
 * and advances the sequence when it finishes.
 */
using UnityEngine;
using GameEditor;

namespace FSM
{
    /// <summary>
    /// 怪物移动
    /// </summary>
    public class MonsterStateMove : FSMState
    {
        public MonsterStateMove(int id)
            : base(id)
        {

        }
        /// <summary>
        /// Sets the Run animation and the move and rotate flags, which Exit clears again.
        /// </summary>
        public override void Enter(object owner, params object[] args)
        {
            var ai = owner as ComAIMonster;
            float rate = 1;
            if (ai.GameUnit.moveSpeedUnit != 0)
            {
                rate = ai.GameUnit.moveSpeed / ai.GameUnit.moveSpeedUnit;
            }
            ai.GameUnit.PlayState(GameUnit.AnimationType.Run);
            ai.GameUnit.isMove = true;
            ai.GameUnit.isRotate = true;
        }
        public override void Execute(object owner, params object[] args)
        {
            var ai = owner as ComAIMonster;
            float speed = ai.GameUnit.moveSpeed;
            // Arrival tolerances: 0.1 units of distance for positions and 1 degree for rotations.
            float threshold = 0.1f;
            float rotationThreshold = 1f;
            Vector3 pos = Vector3.zero;
            bool isArrive = false;
            if (ai.GameUnit.isSequence)
            {
                pos = GameUtils.GetVector3FromString(ai.GetNode().value);
                if (ai.GetNode().type == UnitNodeType.Position)
                {
                    ai.GameUnit.movePos = pos;
                    if (ai.GameUnit.moveType == UnitMoveType.Line)
                    {
                        // Line units use full 3D distance, so height counts: a target 0.05 away
                        // sideways but 0.2 higher is not reached yet.
                        if (Vector3.Distance(ai.GameUnit.gameObject.transform.position, pos) <= threshold)
                        {
                            isArrive = true;
                        }
                    }
                    else if (ai.GameUnit.moveType == UnitMoveType.Surface)
                    {
                        // Surface units compare only x and z, so height differences are ignored
                        // for arrival.
                        Vector2 current = new Vector2(ai.GameUnit.gameObject.transform.position.x, ai.GameUnit.gameObject.transform.position.z);
                        Vector2 target = new Vector2(pos.x, pos.z);
                        // The step is capped at the remaining flat distance: with speed 0.5 and
                        // 0.3 left, the step becomes 0.3.
                        if (Vector2.Distance(current, target) <= speed)
                        {
                            speed = Vector2.Distance(current, target);
                        }
                        if (Vector2.Distance(current, target) <= threshold)
                        {
                            isArrive = true;
                        }
                    }
                }
                else if (ai.GetNode().type == UnitNodeType.Rotation)
                {
                    // The unit turns toward these Euler angles; once within 1 degree,
                    // targetRotation is reset to zero and the node counts as reached.
                    ai.GameUnit.targetRotation = pos;
                    float angle = Quaternion.Angle(ai.GameUnit.transform.rotation, Quaternion.Euler(pos));
                    if (angle <= rotationThreshold)
                    {
                        ai.GameUnit.targetRotation = Vector3.zero;
                        isArrive = true;
                    }
                    // The value is an angle, so the unit turns where it stands.
                    pos = ai.GameUnit.transform.position;
                }
            }
            else
            {
                // A threatId of 0 means no threat; if the id resolves to no uid, the chase target
                // is cleared.
                if (ai.GameUnit.threatId != 0)
                {
                    string targetUid = SingletonMonoBehaviour<MapManager>.Instance.GetUnitUidById(ai.GameUnit.threatId);
                    if (targetUid != null)
                    {
                        ai.GameUnit.targetTransform = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(targetUid).transform;
                        float distance = Vector3.Distance(ai.GameUnit.gameObject.transform.position, ai.GameUnit.targetTransform.position);
                        // Within 2 units of the target the step becomes the exact remaining
                        // distance: a distance of 1.5 gives a step of 1.5, whatever moveSpeed is.
                        if (distance < 2)
                        {
                            speed = distance;
                        }
                    }
                    else
                    {
                        ai.GameUnit.targetTransform = null;
                    }
                }
                else
                {
                    ai.GameUnit.targetTransform = null;
                }
            }

            if (ai.GameUnit.moveType == UnitMoveType.Surface)
            {
                if (ai.GameUnit.isSequence)
                {
                    ai.GameUnit.targetPos = pos;
                }
                else if (ai.GameUnit.targetTransform != null)
                {
                    ai.GameUnit.targetPos = ai.GameUnit.targetTransform.position;
                }
                else
                {
                    // ChangeState does not return, so the surface position below is still computed
                    // this tick from the previous targetPos.
                    ai.ChangeState(FSMAIMonster.MonsterState.Idle);
                }
                // With isSyncMoveRotate the step is computed from the unit's own object and speed
                // alone; otherwise targetPos is passed in as well.
                if (ai.GameUnit.UnitData.isSyncMoveRotate)
                {
                    ai.GameUnit.movePos = GameUtils.GetSurfacePosition(ai.GameUnit.gameObject, speed, ai.GameUnit.MapItemData.refresh.isLocalLocation);
                }
                else
                {
                    ai.GameUnit.movePos = GameUtils.GetSurfacePosition(ai.GameUnit.gameObject, ai.GameUnit.targetPos, speed, ai.GameUnit.MapItemData.refresh.isLocalLocation);
                }
            }
            else if (ai.GameUnit.moveType == UnitMoveType.Line)
            {
                if (ai.GameUnit.isSequence)
                {
                    // Line units get movePos and targetPos set to the same point.
                    ai.GameUnit.movePos = ai.GameUnit.targetPos = pos;
                }
                else if (ai.GameUnit.targetTransform != null)
                {
                    ai.GameUnit.movePos = ai.GameUnit.targetPos = ai.GameUnit.targetTransform.position;
                }
                else
                {
                    ai.ChangeState(FSMAIMonster.MonsterState.Idle);
                }
            }
            // The sequence advances only on arrival. In chase mode, a missing target has already
            // caused Idle above, and a threat inside the attack area switches to Attack.
            if (ai.GameUnit.isSequence)
            {
                if (isArrive)
                {
                    ai.PlayNode();
                }
            }
            else
            {
                if (ai.GameUnit.threatId != 0)
                {
                    if (ai.GameUnit.CheckAttackTargetArea())
                    {
                        ai.ChangeState(FSMAIMonster.MonsterState.Attack);
                    }
                }
                else
                {
                    ai.ChangeState(FSMAIMonster.MonsterState.Idle);
                }
            }
        }
        /// <summary>
        /// Clears the flags that Enter set, whichever state comes next.
        /// </summary>
        public override void Exit(object owner, params object[] args)
        {
            var ai = owner as ComAIMonster;
            ai.GameUnit.isMove = false;
            ai.GameUnit.isRotate = false;
        }
    }

    /// <summary>
    /// 怪物展示
    /// </summary>
    public class MonsterStateShow : FSMState
    {
        public MonsterStateShow(int id)
            : base(id)
        {

        }
        public override void Enter(object owner, params object[] args)
        {
            var ai = owner as ComAIMonster;
            // Enum.Parse throws if the node value is not an AnimationType member name; the
            // completion callback calls PlayNode to move on to the next node.
            ai.GameUnit.PlayState((GameUnit.AnimationType)System.Enum.Parse(typeof(GameUnit.AnimationType), ai.GetNode().value), false, null, (type) =>
            {
                ai.PlayNode();
            });
        }
        /// <summary>
        /// Nothing runs per tick; the state waits for the animation callback set in Enter.
        /// </summary>
        public override void Execute(object owner, params object[] args)
        {
        }
        public override void Exit(object owner, params object[] args)
        {
        }
    }
}
