using System;
using System.Collections.Generic;
using Google.Protobuf;
using NetMessage;
using static NetMessage.Chat.Types;
using static NetMessage.PVP.Types;
using static NetMessage.Team.Types;

/// <summary>
/// The host's game server: a room of two teams of five, then the PVP match. Requests come from
/// MessageManager on socket threads and EndGame from the main thread, so all state is locked.
/// Answers go out through NetManager, to room members only, except chat.
/// </summary>
public class ServerManager : Singleton<ServerManager>
{
    private const int TeamSize = 5;

    private object m_Lock = new object();
    private List<MemberData> m_MemberList = new List<MemberData>();

    // Set by StartGame; a running game takes no new members.
    private bool m_IsStart;
    // Set once every member is ready and Start went out, until End.
    private bool m_IsPlaying;
    private HashSet<string> m_ReadySet = new HashSet<string>();
    private List<PlayerData> m_PlayerList = new List<PlayerData>();
    private int m_RoundTotal;
    private int m_RoundCurrent;
    // Rounds won per team.
    private int m_Team1Count;
    private int m_Team2Count;

    public void Register()
    {
        // Requests reach this class through MessageManager.RegisterRequest; the room is empty
        // since the last Unregister.
    }

    public void Unregister()
    {
        lock (m_Lock)
        {
            Clear();
        }
    }

    /// <summary>
    /// The host leaves the match: a running game ends for everyone.
    /// </summary>
    public void EndGame()
    {
        lock (m_Lock)
        {
            if (m_IsPlaying)
            {
                SendToMembers(GetGameState(GameStateType.End));
            }
            Clear();
        }
    }

    public void OnTeamStateRequest(string sessionId, TeamStateRequest request)
    {
        lock (m_Lock)
        {
            if (request.StateType == StateType.Join)
            {
                Join(sessionId, request);
            }
            else if (request.StateType == StateType.Select)
            {
                Select(sessionId, request.TeamId);
            }
            else if (request.StateType == StateType.Quit)
            {
                Quit(sessionId);
            }
        }
    }

    private void Join(string sessionId, TeamStateRequest request)
    {
        // A second join of the same connection keeps its place.
        if (GetMember(sessionId) == null)
        {
            if (m_MemberList.Count >= TeamSize * 2 || m_IsStart || request.AppId != CommonData.appId)
            {
                Send(new TeamStateResponse { StateType = StateType.Join, ResultType = ResultType.Fail }, sessionId);
                return;
            }
            // The first member leads; everyone starts on the smaller team.
            MemberData member = new MemberData();
            member.UserData = request.UserData;
            member.UserData.SessionId = sessionId;
            member.IsLeader = m_MemberList.Count == 0;
            member.TeamId = GetTeamCount(1) <= GetTeamCount(2) ? 1 : 2;
            member.MemberId = GetFreeSlot(member.TeamId);
            m_MemberList.Add(member);
        }
        Send(new TeamStateResponse { StateType = StateType.Join, ResultType = ResultType.Success }, sessionId);
        SendToMembers(GetMemberList());
    }

    private void Select(string sessionId, int teamId)
    {
        MemberData member = GetMember(sessionId);
        bool success = member != null && (member.TeamId == teamId || ((teamId == 1 || teamId == 2) && GetTeamCount(teamId) < TeamSize));
        if (success && member.TeamId != teamId)
        {
            member.MemberId = GetFreeSlot(teamId);
            member.TeamId = teamId;
        }
        Send(new TeamStateResponse { StateType = StateType.Select, ResultType = success ? ResultType.Success : ResultType.Fail }, sessionId);
        SendToMembers(GetMemberList());
    }

    private void Quit(string sessionId)
    {
        // Quit closes the receiver's connection, so only the quitter gets it, unless the leader
        // quits: then the room closes for everyone.
        TeamStateResponse response = new TeamStateResponse { StateType = StateType.Quit, ResultType = ResultType.Success };
        Send(response, sessionId);
        MemberData member = GetMember(sessionId);
        if (member == null)
        {
            return;
        }
        m_MemberList.Remove(member);
        if (member.IsLeader)
        {
            SendToMembers(response);
            m_MemberList.Clear();
        }
        else
        {
            SendToMembers(GetMemberList());
        }
    }

    public void OnMemberListRequest(string sessionId, MemberListRequest request)
    {
        lock (m_Lock)
        {
            Send(GetMemberList(), sessionId);
        }
    }

    public void OnStartGameRequest(string sessionId, StartGameRequest request)
    {
        lock (m_Lock)
        {
            m_IsStart = true;
            m_IsPlaying = false;
            m_RoundTotal = request.GameRoundTotal;
            m_RoundCurrent = 1;
            m_Team1Count = 0;
            m_Team2Count = 0;
            m_ReadySet.Clear();
            m_PlayerList.Clear();
            // Hp stays 0 until the owner reports it; the spawn point comes from team and member id.
            foreach (var member in m_MemberList)
            {
                PlayerData player = new PlayerData();
                player.UserData = member.UserData.Clone();
                player.TeamId = member.TeamId;
                player.MemberId = member.MemberId;
                player.GunId = 1;
                player.Transform = new Common.Types.Transform();
                m_PlayerList.Add(player);
            }
            SendToMembers(new StartGameResponse { LevelId = request.LevelId });
        }
    }

    /// <summary>
    /// Each client sends Ready once its map is loaded; Start goes out when all members are.
    /// </summary>
    public void OnGameStateRequest(string sessionId, GameStateRequest request)
    {
        lock (m_Lock)
        {
            if (request.GameState != GameStateType.Ready || !m_IsStart || m_IsPlaying)
            {
                return;
            }
            m_ReadySet.Add(sessionId);
            if (m_MemberList.TrueForAll((member) => m_ReadySet.Contains(member.UserData.SessionId)))
            {
                m_IsPlaying = true;
                SendToMembers(GetGameState(GameStateType.Start));
            }
        }
    }

    /// <summary>
    /// The data names its player by session id. A victim's client also reports its killer, so
    /// kill and death counts only grow; hp, gun and transform come from the player itself.
    /// </summary>
    public void OnPlayerStateRequest(string sessionId, PlayerStateRequest request)
    {
        lock (m_Lock)
        {
            PlayerData data = request.PlayerData;
            PlayerData player = m_PlayerList.Find((p) => p.UserData.SessionId == data.UserData.SessionId);
            if (player == null)
            {
                return;
            }
            player.KillCount = Math.Max(player.KillCount, data.KillCount);
            player.DeathCount = Math.Max(player.DeathCount, data.DeathCount);
            player.Score = player.KillCount * 100;
            bool own = sessionId == player.UserData.SessionId;
            if (own)
            {
                player.Hp = data.Hp;
                player.GunId = data.GunId;
                player.Transform = data.Transform;
            }
            SendToMembers(new PlayerStateResponse { PlayerData = player });

            if (own && player.Hp <= 0 && m_IsPlaying && IsTeamDead(player.TeamId))
            {
                EndRound(player.TeamId == 1 ? 2 : 1);
            }
        }
    }

    /// <summary>
    /// The other team wins a round when the last player of a team dies; after the last round the
    /// game ends.
    /// </summary>
    private void EndRound(int winner)
    {
        if (winner == 1)
        {
            m_Team1Count++;
        }
        else
        {
            m_Team2Count++;
        }

        if (m_RoundCurrent < m_RoundTotal)
        {
            m_RoundCurrent++;
            SendToMembers(GetGameState(GameStateType.Start));
        }
        else
        {
            m_IsPlaying = false;
            SendToMembers(GetGameState(GameStateType.End));
        }
    }

    private bool IsTeamDead(int teamId)
    {
        return m_PlayerList.TrueForAll((p) => p.TeamId != teamId || p.Hp <= 0);
    }

    /// <summary>
    /// Goes to everyone but the player it is about, who has done it already.
    /// </summary>
    public void OnPlayerSyncRequest(string sessionId, PlayerSyncRequest request)
    {
        lock (m_Lock)
        {
            SendToMembers(new PlayerSyncResponse { Key = request.Key, Value = request.Value }, request.Key);
        }
    }

    public void OnUnitSyncRequest(string sessionId, UnitSyncRequest request)
    {
        lock (m_Lock)
        {
            SendToMembers(new UnitSyncResponse { Key = request.Key, Value = request.Value });
        }
    }

    /// <summary>
    /// No target ip: every connection, the sender too. Else the members on that ip and the sender.
    /// </summary>
    public void OnChatRequest(string sessionId, ChatRequest request)
    {
        lock (m_Lock)
        {
            MemberData sender = GetMember(sessionId);
            ChatResponse response = new ChatResponse();
            response.UserData = sender != null ? sender.UserData : request.UserData;
            response.ChatData = request.ChatData;
            if (string.IsNullOrEmpty(request.TargetIp))
            {
                NetManager.Instance.SendOnceToClient(response);
                return;
            }
            foreach (var member in m_MemberList)
            {
                if (member.UserData.Ip == request.TargetIp && member.UserData.SessionId != sessionId)
                {
                    Send(response, member.UserData.SessionId);
                }
            }
            Send(response, sessionId);
        }
    }

    private MemberData GetMember(string sessionId)
    {
        return m_MemberList.Find((member) => member.UserData.SessionId == sessionId);
    }

    private int GetTeamCount(int teamId)
    {
        return m_MemberList.FindAll((member) => member.TeamId == teamId).Count;
    }

    /// <summary>
    /// The lowest slot (0-4) of the team that no member holds.
    /// </summary>
    private int GetFreeSlot(int teamId)
    {
        int slot = 0;
        while (m_MemberList.Exists((member) => member.TeamId == teamId && member.MemberId == slot))
        {
            slot++;
        }
        return slot;
    }

    private MemberListResponse GetMemberList()
    {
        MemberListResponse response = new MemberListResponse();
        response.MemberList.Add(m_MemberList);
        return response;
    }

    private GameStateResponse GetGameState(GameStateType state)
    {
        GameStateResponse response = new GameStateResponse();
        response.GameState = state;
        response.GameRoundTotal = m_RoundTotal;
        response.GameRoundCurrent = m_RoundCurrent;
        response.Team1Count = m_Team1Count;
        response.Team2Count = m_Team2Count;
        response.PlayerList.Add(m_PlayerList);
        return response;
    }

    private void Send<T>(T message, string sessionId) where T : IMessage<T>
    {
        NetManager.Instance.SendOnceToClient(message, sessionId);
    }

    private void SendToMembers<T>(T message, string exceptSessionId = null) where T : IMessage<T>
    {
        foreach (var member in m_MemberList)
        {
            if (member.UserData.SessionId != exceptSessionId)
            {
                Send(message, member.UserData.SessionId);
            }
        }
    }

    private void Clear()
    {
        m_MemberList.Clear();
        m_IsStart = false;
        m_IsPlaying = false;
        m_ReadySet.Clear();
        m_PlayerList.Clear();
        m_RoundTotal = 0;
        m_RoundCurrent = 0;
        m_Team1Count = 0;
        m_Team2Count = 0;
    }
}
