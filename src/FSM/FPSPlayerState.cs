/*
 * Two states for a player state machine: death, which stops the owner's unit from turning and
 * moving when entered, and an empty state that does nothing.
 */
using UnityEngine;
using DG.Tweening;

namespace FSM
{
    /// <summary>
    /// 玩家死亡状态
    /// </summary>
    public class FPSPlayerStateDeath : FSMState
    {

        public FPSPlayerStateDeath(int id)
            : base(id)
        {

        }

        public override void Enter(object owner, params object[] args)
        {
            // The owner must be a ComAIFPSPlayer; any other object makes the cast yield null and
            // the next line throw.
            ComAIFPSPlayer player = owner as ComAIFPSPlayer;

            // Exit does not set these flags back, so leaving death does not restore turning or
            // moving.
            player.GameUnit.isRotate = false;
            player.GameUnit.isMove = false;
        }

        public override void Execute(object owner, params object[] args)
        {

        }

        public override void Exit(object owner, params object[] args)
        {

        }
    }

    #region 统一玩家状态

    /// <summary>
    /// 玩家一个空的状态
    /// </summary>
    public class FPSPlayerStateEmpty : FSMState
    {
        public FPSPlayerStateEmpty(int id)
            : base(id)
        {

        }

        public override void Enter(object owner, params object[] args)
        {

        }

        public override void Execute(object owner, params object[] args)
        {

        }

        public override void Exit(object owner, params object[] args)
        {

        }
    }

    #endregion
}
