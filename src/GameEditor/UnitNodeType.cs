/*
 * Declares 39 unit node kinds with explicit, consecutive values 0 to 38, so reordering lines here
 * would not renumber them. Position is zero, the default.
 */
namespace GameEditor
{
    public enum UnitNodeType
    {
        Position = 0,
        Rotation = 1,
        WaitForSeconds = 2,
        WaitForKillCount = 3,
        WaitForGetDamage = 4,
        WaitRangeTrigger = 5,
        WaitRangeTriggerIn = 6,
        WaitRangeTriggerOut = 7,
        TriggerEvent = 8,
        PlayStory = 9,
        PlayAnimation = 10,
        PlayGun = 11,
        ChangeMoveSpeed = 12,
        ChangeRotateSpeed = 13,
        ChangeHeight = 14,
        ChangeHp = 15,
        ChangeOtherHp = 16,
        ChangeTypeHp = 17,
        ChangeMoveType = 18,
        ChangeIsInvulnerable = 19,
        ChangeIsShowSight = 20,
        UnitSelfFaceTo = 21,
        UnitSelfAddTo = 22,
        UnitSelfRemoveFrom = 23,
        UnitSelfSetPosition = 24,
        UnitSelfSetPoint = 25,
        UnitSelfPauseNode = 26,
        UnitOtherPlayNode = 27,
        JumpNodeTo = 28,
        JumpSequenceTo = 29,
        JumpSequenceNodeTo = 30,
        /// <summary>
        /// The If variants, 31 to 33, follow the plain jumps at 28 to 30 in the same order.
        /// </summary>
        JumpNodeToIf = 31,
        JumpSequenceToIf = 32,
        JumpSequenceNodeToIf = 33,
        /// <summary>
        /// The Buff-prefixed If jumps, 34 to 36, repeat that order once more.
        /// </summary>
        BuffJumpNodeToIf = 34,
        BuffJumpSequenceToIf = 35,
        BuffJumpSequenceNodeToIf = 36,
        Kill = 37,
        Log = 38,
    }
}
