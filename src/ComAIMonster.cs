/*
 * Drives a monster with an FSMAIMonster and an action sequence that damage can interrupt and buffs
 * can redirect. Buff nodes are stored as BuffNode entries keyed by the sequence and node they came
 * from. CheckBuff tests them, and PlayBuff jumps to the target sequence or node and resumes play.
 * GetDamage updates threat, fires hp buffs, may stop the sequence, and on death credits the kill
 * and tears down the FSM. ChangeState raises death, attack and hit effects as bullet triggers
 * before switching state.
 */
using System.Collections.Generic;
using XmlConfig;
using UnityEngine;

public class ComAIMonster : ComAIUnit
{
    /// <summary>
    /// One parsed buff. Its key ties it to the sequence and node that added it, so replaying that
    /// node does not add it again.
    /// </summary>
    public class BuffNode
    {
        /// <summary>
        /// A value of -1 means there is no sequence or node jump, and PlayBuff skips that jump.
        /// </summary>
        public int targetSequence = -1;
        public int targetNode = -1;
        public string key;
        public string value;
        public GameUnit gameUnit;
        public GameEditor.UnitNodeType nodeType;
        public GameEditor.BuffType buffType;
        public GameEditor.IfType ifType;
        public string symbol;
        public int intValue;
        /// <summary>
        /// Once buffs fire at most m_PlayNumber times (1). Others use -1 and are checked only
        /// through the BuffType overload.
        /// </summary>
        private int m_PlayNumber;
        /// <summary>
        /// Counts successful firings, checked against m_PlayNumber.
        /// </summary>
        private int m_PlayCount;
        /// <summary>
        /// Parses a comma-separated value. A Once buff reads "Once,IfType,symbol,number,target…";
        /// for example, "Once,Hp,&lt;,50,3" on a BuffJumpNodeToIf node gives intValue 50 and
        /// targetNode 3. Other buffs read "Type,target…", so "GainChild,2" on BuffJumpSequenceToIf
        /// gives targetSequence 2. BuffJumpSequenceNodeToIf lists the node before the sequence.
        /// </summary>
        public BuffNode(int fromSequence, int fromNode, GameEditor.UnitNodeType nodeType, string value, GameUnit gameUnit)
        {
            key = GetKey(fromSequence, fromNode);
            this.nodeType = nodeType;
            this.value = value;
            this.gameUnit = gameUnit;
            string[] strs = value.Split(',');
            // Enum.Parse throws on a name that is not a member of the enum.
            buffType = (GameEditor.BuffType)System.Enum.Parse(typeof(GameEditor.BuffType), strs[0]);
            int startIndex = 0;
            if (buffType == GameEditor.BuffType.Once)
            {
                m_PlayNumber = 1;
                ifType = (GameEditor.IfType)System.Enum.Parse(typeof(GameEditor.IfType), strs[1]);
                symbol = strs[2];
                startIndex = 3;
                // Only Hp reads a number. For other condition types intValue stays 0, but the
                // target fields still start after index 3.
                switch (ifType)
                {
                    case GameEditor.IfType.Hp:
                        intValue = int.Parse(strs[3]);
                        break;
                }
            }
            else
            {
                m_PlayNumber = -1;
                startIndex = 0;
            }
            switch (nodeType)
            {
                case GameEditor.UnitNodeType.BuffJumpNodeToIf:
                    targetNode = int.Parse(strs[startIndex + 1]);
                    break;
                case GameEditor.UnitNodeType.BuffJumpSequenceToIf:
                    targetSequence = int.Parse(strs[startIndex + 1]);
                    break;
                case GameEditor.UnitNodeType.BuffJumpSequenceNodeToIf:
                    targetNode = int.Parse(strs[startIndex + 1]);
                    targetSequence = int.Parse(strs[startIndex + 2]);
                    break;
            }
        }

        /// <summary>
        /// Maps an IsType to its operator text; an unlisted type gives an empty string. The local
        /// variable hides the symbol field, which is left unchanged.
        /// </summary>
        public string GetSymbol(GameEditor.IsType type)
        {
            string symbol = string.Empty;
            switch (type)
            {
                case GameEditor.IsType.Greater:
                    symbol = ">";
                    break;
                case GameEditor.IsType.GreaterEqual:
                    symbol = ">=";
                    break;
                case GameEditor.IsType.Less:
                    symbol = "<";
                    break;
                case GameEditor.IsType.LessEqual:
                    symbol = "<=";
                    break;
                case GameEditor.IsType.Equal:
                    symbol = "=";
                    break;
                case GameEditor.IsType.UnEqual:
                    symbol = "!=";
                    break;
                default:
                    break;
            }
            return symbol;
        }

        /// <summary>
        /// Non-Once buffs match on type alone and have no play limit, so they fire on every
        /// matching check. Once buffs never match here.
        /// </summary>
        public bool CheckBuff(GameEditor.BuffType buffType)
        {
            if (this.buffType != GameEditor.BuffType.Once)
            {
                return this.buffType == buffType;
            }
            return false;
        }

        public bool CheckBuff(GameEditor.IfType ifType)
        {
            // A Once buff fires only while m_PlayCount is below m_PlayNumber (1). The count rises
            // only when the condition is met, so an unmet check does not use up the buff.
            if (buffType == GameEditor.BuffType.Once && this.ifType == ifType && m_PlayCount < m_PlayNumber)
            {
                bool isMet = false;
                switch (ifType)
                {
                    case GameEditor.IfType.Hp:
                        isMet = GameUtils.CompareInt(gameUnit.hp, intValue, symbol);
                        break;
                }
                if (isMet)
                {
                    m_PlayCount++;
                }
                return isMet;
            }
            return false;
        }

        /// <summary>
        /// After reset m_PlayNumber is 0, so the IfType check can no longer fire.
        /// </summary>
        public void Dispose()
        {
            key = string.Empty;
            value = string.Empty;
            gameUnit = null;
            nodeType = GameEditor.UnitNodeType.Position;
            buffType = GameEditor.BuffType.GainChild;
            ifType = GameEditor.IfType.Hp;
            symbol = string.Empty;
            intValue = 0;
            m_PlayNumber = 0;
            m_PlayCount = 0;
            targetSequence = -1;
            targetNode = -1;
        }

        /// <summary>
        /// For example, sequence 1 and node 4 give "1_4".
        /// </summary>
        public static string GetKey(int sequence, int node)
        {
            return string.Format("{0}_{1}", sequence, node);
        }
    }

    private FSM.FSMAIMonster m_FSM;
    private Dictionary<string, BuffNode> m_BuffList = new Dictionary<string, BuffNode>();
    public ComAIMonster()
    {
    }

    public override void Init(GameUnit unit)
    {
        base.Init(unit);
        m_FSM = new FSM.FSMAIMonster(this);
        if (GameUnit.isSequence)
        {
            // Starts on the main sequence. PlayNode then advances nodeIndex before reading a node.
            GameUnit.sequenceIndex = 0;
            PlayNode();
        }
        else
        {
            ChangeState(FSM.FSMAIMonster.MonsterState.Idle);
        }
    }

    public override void GetDamage(float value, string fromUid)
    {
        base.GetDamage(value, fromUid);
        // Hp buffs run right after damage is applied. A buff jump may replace actionSequence
        // before the Loop/Once stop check below reads it.
        CheckBuff(GameEditor.IfType.Hp);
        // Only monsters that can attack start tracking the attacker as their threat.
        if (GameUnit.UnitData.attackType != GameEditor.UnitAttackType.Not)
        {
            GameUnit.threatUid = fromUid;
            GameUnit attacker = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(fromUid);
            if (attacker != null)
            {
                GameUnit.threatId = attacker.id;
            }
        }
        // Loop and Once sequences stop on any damage; ForceLoop keeps running.
        if (GameUnit.actionSequence.sequenceType == GameEditor.UnitSequenceType.Loop || GameUnit.actionSequence.sequenceType == GameEditor.UnitSequenceType.Once)
        {
            GameUnit.isSequence = false;
        }
        if (GameUnit.hp > 0)
        {
            // While in a sequence, damage advances only a WaitForGetDamage node. Outside a
            // sequence the monster plays Hit unless isPaBody is set.
            if (GameUnit.isSequence)
            {
                if (GetNode().type == GameEditor.UnitNodeType.WaitForGetDamage)
                {
                    PlayNode();
                }
            }
            else
            {
                if (!GameUnit.isPaBody)
                {
                    ChangeState(FSM.FSMAIMonster.MonsterState.Hit);
                }
            }
        }
        else
        {
            if (fromUid == SingletonMonoBehaviour<MapManager>.Instance.MainPlayerUid)
            {
                ComAIUnit comAIUnit = SingletonMonoBehaviour<MapManager>.Instance.MainPlayerUnit.ComAIUnit;
                if (comAIUnit is ComAIFPSPlayer)
                {
                    (comAIUnit as ComAIFPSPlayer).RefreshKillCount();
                }
            }
            if (MapManager.NetType == GameEditor.NetType.Online)
            {
                GameUnit killer = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(fromUid);
                if (killer != null && killer.unitType == GameEditor.UnitType.Player)
                {
                    PVPPlayerController playerController = SingletonMonoBehaviour<PVPManager>.Instance.GetPlayerByUid(fromUid);
                    if (playerController != null)
                    {
                        playerController.killCount++;
                        playerController.PlayerStateRequest();
                    }
                }
            }
            // The sequence is stopped before entering Death, and Death is entered before the FSM
            // is disposed. Later ChangeState calls still raise effects but switch no state.
            GameUnit.isSequence = false;
            GameUnit.SetCollider(false);
            ChangeState(FSM.FSMAIMonster.MonsterState.Death);
            if (m_FSM != null)
            {
                m_FSM.Dispose();
                m_FSM = null;
            }
        }
    }

    /// <summary>
    /// Clears threatId but not threatUid. Only a live unit that is attacking, walking or running is
    /// sent back to Idle.
    /// </summary>
    public void ClearThreat()
    {
        GameUnit.threatId = 0;
        GameUnit.targetTransform = null;
        if (GameUnit.IsLive())
        {
            if (GameUnit.CurAnimationType == GameUnit.AnimationType.Attack || GameUnit.CurAnimationType == GameUnit.AnimationType.Walk || GameUnit.CurAnimationType == GameUnit.AnimationType.Run)
            {
                ChangeState(FSM.FSMAIMonster.MonsterState.Idle);
            }
        }
    }

    public void Stop()
    {
        GameUnit.isSequence = false;
        ClearThreat();
    }

    public override void PlayNode()
    {
        GameUnit.nodeIndex++;
        if (GameUnit.nodeIndex >= GameUnit.actionSequence.nodes.Length)
        {
            if (GameUnit.actionSequence.sequenceType == GameEditor.UnitSequenceType.Loop || GameUnit.actionSequence.sequenceType == GameEditor.UnitSequenceType.ForceLoop)
            {
                GameUnit.nodeIndex = 0;
            }
            else
            {
                GameUnit.isSequence = false;
            }
        }
        if (GameUnit.isSequence)
        {
            GameEditor.MapXmlUnitNode node = GameUnit.actionSequence.nodes[GameUnit.nodeIndex];
            FSM.FSMAIMonster.MonsterState state = FSM.FSMAIMonster.MonsterState.Empty;
            if (node.type == GameEditor.UnitNodeType.Position || node.type == GameEditor.UnitNodeType.Rotation)
            {
                state = FSM.FSMAIMonster.MonsterState.Move;
            }
            else
            {
                state = FSM.FSMAIMonster.MonsterState.Idle;
            }
            ChangeState(FSM.FSMAIMonster.MonsterState.Empty);
            ChangeState(state, true, node.value);
        }
        else
        {
            ChangeState(FSM.FSMAIMonster.MonsterState.Idle);
        }
    }

    public override GameEditor.MapXmlUnitNode GetNode()
    {
        // The bounds check returns null right after a jump leaves nodeIndex at -1.
        if (GameUnit.isSequence && GameUnit.nodeIndex > -1 && GameUnit.nodeIndex < GameUnit.actionSequence.nodes.Length)
        {
            return GameUnit.actionSequence.nodes[GameUnit.nodeIndex];
        }
        return null;
    }

    /// <summary>
    /// Sets nodeIndex one below the target because PlayNode pre-increments it. For example, "3"
    /// sets 2, so the next PlayNode plays node 3.
    /// </summary>
    public override void JumpNodeTo(string value)
    {
        int offset = int.Parse(value);
        GameUnit.nodeIndex = offset - 1;
    }

    /// <summary>
    /// 0 selects the main sequence, and n selects actionSequenceExs[n - 1]; for example, "2"
    /// selects index 1 and sets sequenceIndex to 2. A value out of range leaves the sequence
    /// unchanged. nodeIndex -1 makes the next PlayNode start at node 0.
    /// </summary>
    public override void JumpSequenceTo(string value)
    {
        int offset = int.Parse(value);
        if (offset == 0)
        {
            GameUnit.actionSequence = GameUnit.MapItemData.actionSequence;
            GameUnit.sequenceIndex = offset;
            GameUnit.nodeIndex = -1;
        }
        else
        {
            for (int i = 0; i < GameUnit.MapItemData.actionSequenceExs.Length; i++)
            {
                if (i == offset - 1)
                {
                    GameUnit.actionSequence = GameUnit.MapItemData.actionSequenceExs[i];
                    GameUnit.sequenceIndex = offset;
                    GameUnit.nodeIndex = -1;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The value reads "sequence,node". The sequence jump runs first because it resets nodeIndex to
    /// -1, and the node jump then overwrites that.
    /// </summary>
    public override void JumpSequenceNodeTo(string value)
    {
        string[] strs = value.Split(',');
        string sequence = strs[0];
        string node = strs[1];
        JumpSequenceTo(sequence);
        JumpNodeTo(node);
    }

    /// <summary>
    /// The key uses the current sequence and node indexes. A repeat from the same node is ignored,
    /// so the first BuffNode and its play count are kept.
    /// </summary>
    public override void AddBuff(GameEditor.UnitNodeType type, string value)
    {
        BuffNode buff = new BuffNode(GameUnit.sequenceIndex, GameUnit.nodeIndex, type, value, GameUnit);
        if (!m_BuffList.ContainsKey(buff.key))
        {
            m_BuffList.Add(buff.key, buff);
        }
    }

    public override void CheckBuff(GameEditor.BuffType type)
    {
        foreach (var kv in m_BuffList)
        {
            if (kv.Value.CheckBuff(type))
            {
                PlayBuff(kv.Value);
            }
        }
    }

    public override void CheckBuff(GameEditor.IfType type)
    {
        foreach (var kv in m_BuffList)
        {
            if (kv.Value.CheckBuff(type))
            {
                PlayBuff(kv.Value);
            }
        }
    }

    /// <summary>
    /// The sequence jump comes before the node jump for the same reason as in JumpSequenceNodeTo.
    /// The sequence is then forced back on, even after damage stopped it.
    /// </summary>
    private void PlayBuff(BuffNode buff)
    {
        if (buff.targetSequence != -1)
        {
            JumpSequenceTo(buff.targetSequence.ToString());
        }
        if (buff.targetNode != -1)
        {
            JumpNodeTo(buff.targetNode.ToString());
        }
        GameUnit.isSequence = true;
        PlayNode();
    }

    /// <summary>
    /// Effect ids come from the unit data as strings and are sent as gun ids on
    /// "Battle.Bullet.Trigger". BulletManager handles them on its non-player path, starting at
    /// "BI.Position".
    /// </summary>
    public void ChangeState(FSM.FSMAIMonster.MonsterState state, bool force = false, params object[] args)
    {
        string fx = GameUnit.UnitData.fxDeath;
        if (state == FSM.FSMAIMonster.MonsterState.Death && !string.IsNullOrEmpty(fx))
        {
            Vector3 vec = GameUnit.gameObject.transform.position;
            // A unit with height 0 places its death effect at GetCenter instead of its root
            // position.
            if (GameUnit.UnitData.height == 0)
            {
                vec = GameUnit.GetCenter();
            }
            EventManager.TriggerEvent<string, int, object[]>("Battle.Bullet.Trigger", GameUnit.uid, int.Parse(fx), new object[]
            {
                "BI.Position", vec
            });
        }
        fx = GameUnit.UnitData.fxAttack;
        if (state == FSM.FSMAIMonster.MonsterState.Attack && !string.IsNullOrEmpty(fx))
        {
            EventManager.TriggerEvent<string, int, object[]>("Battle.Bullet.Trigger", GameUnit.uid, int.Parse(fx), new object[]
            {
                "BI.Position", GameUnit.gameObject.transform.position
            });
        }
        fx = GameUnit.UnitData.fxHit;
        if (state == FSM.FSMAIMonster.MonsterState.Hit && !string.IsNullOrEmpty(fx))
        {
            EventManager.TriggerEvent<string, int, object[]>("Battle.Bullet.Trigger", GameUnit.uid, int.Parse(fx), new object[]
            {
                "BI.Position", GameUnit.gameObject.transform.position
            });
        }
        if (m_FSM != null)
        {
            // With force set, the FSM passes through Empty before the requested state.
            if (force)
            {
                m_FSM.ChangeState(FSM.FSMAIMonster.MonsterState.Empty);
            }
            m_FSM.ChangeState(state, args);
        }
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
        foreach (var kv in m_BuffList)
        {
            kv.Value.Dispose();
        }
        m_BuffList.Clear();
        // After Dispose the buff dictionary is null, so the buff methods can no longer be used.
        m_BuffList = null;
    }
}
