/*
 * Subscribes to four PVP response events in Init and removes them in Dispose, which also disposes
 * the players and forgets the round. Game-state responses keep m_DataList current and, on a new
 * round, rebuild the map and one controller per player, keyed by session id. State and sync
 * responses then find their controller by that key, while unit sync is routed through MapManager
 * by uid. The HUD's round and team rows are refreshed from these maps. Init must run before the
 * first response, or the start of the round is missed.
 */
using System.Collections.Generic;
using static NetMessage.PVP.Types;

/// <summary>
/// Client side of a PVP match: builds the map and its players on each round's start, hands the
/// server's player state and sync to the controllers and unit sync to the units, keeps the HUD's
/// round and team counts, and ends the match.
/// </summary>
public class PVPManager : SingletonMonoBehaviour<PVPManager>
{
    /// <summary>
    /// Set when a round's players are built, from the entry that matches this machine; ClearPlayers
    /// resets it.
    /// </summary>
    public PVPPlayerController mainPlayer;
    public string mainPlayerUid;
    /// <summary>
    /// Team id of the own player; 0 until a round is built, and it decides which win count is the
    /// player's own at End.
    /// </summary>
    public int mainPlayerTid;
    public string followPlayerUid;

    /// <summary>
    /// Number of the round last built; 0 means none, so the first Start has no map or players to
    /// clear.
    /// </summary>
    private int m_Round;
    // 按session id
    private Dictionary<string, PVPPlayerController> m_PlayerList = new Dictionary<string, PVPPlayerController>();
    /// <summary>
    /// Latest PlayerData per session id, kept from game-state and player-state responses even for
    /// players that have no controller.
    /// </summary>
    private Dictionary<string, PlayerData> m_DataList = new Dictionary<string, PlayerData>();

    public override void Init()
    {
        EventManager.AddEventListener<GameStateResponse>(NetEvents.Client.PVPEvent.GameStateResponse, OnGameStateResponse);
        EventManager.AddEventListener<PlayerStateResponse>(NetEvents.Client.PVPEvent.PlayerStateResponse, OnPlayerStateResponse);
        EventManager.AddEventListener<PlayerSyncResponse>(NetEvents.Client.PVPEvent.PlayerSyncResponse, OnPlayerSyncResponse);
        EventManager.AddEventListener<UnitSyncResponse>(NetEvents.Client.PVPEvent.UnitSyncResponse, OnUnitSyncResponse);
    }

    public override void Dispose()
    {
        EventManager.RemoveEventListener<GameStateResponse>(NetEvents.Client.PVPEvent.GameStateResponse, OnGameStateResponse);
        EventManager.RemoveEventListener<PlayerStateResponse>(NetEvents.Client.PVPEvent.PlayerStateResponse, OnPlayerStateResponse);
        EventManager.RemoveEventListener<PlayerSyncResponse>(NetEvents.Client.PVPEvent.PlayerSyncResponse, OnPlayerSyncResponse);
        EventManager.RemoveEventListener<UnitSyncResponse>(NetEvents.Client.PVPEvent.UnitSyncResponse, OnUnitSyncResponse);
        ClearPlayers();
        m_DataList.Clear();
        m_Round = 0;
    }

    /// <summary>
    /// Linear search, because controllers are keyed by session id, not uid; a null uid matches
    /// nothing and gives null.
    /// </summary>
    public PVPPlayerController GetPlayerByUid(string uid)
    {
        foreach (PVPPlayerController player in m_PlayerList.Values)
        {
            if (uid != null && player.GameUnit.uid == uid)
            {
                return player;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a new list on each call; an unknown team id gives an empty list.
    /// </summary>
    public List<PVPPlayerController> GetTeamById(int teamId)
    {
        List<PVPPlayerController> list = new List<PVPPlayerController>();
        foreach (PVPPlayerController player in m_PlayerList.Values)
        {
            if (player.GetTeamId() == teamId)
            {
                list.Add(player);
            }
        }
        return list;
    }

    public List<PlayerData> GetTeamDataById(int teamId)
    {
        List<PlayerData> list = new List<PlayerData>();
        // Reads m_DataList, not the controllers, so it includes players known only from responses.
        foreach (PlayerData data in m_DataList.Values)
        {
            if (data.TeamId == teamId)
            {
                list.Add(data);
            }
        }
        return list;
    }

    /// <summary>
    /// Every Start of a new round clears the last one's map and players and builds them again.
    /// The end goes to the team that won more rounds.
    /// </summary>
    private void OnGameStateResponse(GameStateResponse response)
    {
        // Stored before the state check, so End responses and repeated Start responses still
        // refresh the data.
        foreach (PlayerData data in response.PlayerList)
        {
            m_DataList[data.UserData.SessionId] = data;
        }
        // A Start for the round already built is ignored: with m_Round 2, another Start for round
        // 2 does nothing, while round 3 rebuilds everything.
        if (response.GameState == GameStateType.Start && response.GameRoundCurrent != m_Round)
        {
            if (m_Round != 0)
            {
                ClearPlayers();
                SingletonMonoBehaviour<MapManager>.Instance.Reset();
            }
            m_Round = response.GameRoundCurrent;
            // Raised before any player is created on the map.
            EventManager.TriggerEvent("Battle.Map.Init");
            foreach (PlayerData data in response.PlayerList)
            {
                // 自己: 本机ip和名字
                bool self = data.UserData.Ip == CommonData.ip && data.UserData.Name == CommonData.GetPlayerName();
                PVPPlayerController player = SingletonMonoBehaviour<MapManager>.Instance.CreatePVPUnit(data, self);
                m_PlayerList[data.UserData.SessionId] = player;
                if (self)
                {
                    mainPlayer = player;
                    mainPlayerUid = player.GameUnit.uid;
                    mainPlayerTid = data.TeamId;
                }
            }
            // Team1Count and Team2Count are the rounds each team has won so far.
            BaseWindow<FPSWindow>.Instance.controlPanel.SetRoundCount(response.GameRoundTotal, response.GameRoundCurrent, response.Team1Count, response.Team2Count);
            RefreshTeam();
        }
        else if (response.GameState == GameStateType.End)
        {
            BaseWindow<FPSWindow>.Instance.controlPanel.SetRoundCount(response.GameRoundTotal, response.GameRoundCurrent, response.Team1Count, response.Team2Count);
            // Example: mainPlayerTid 2, Team1Count 1, Team2Count 2 gives ownWins 2 and otherWins
            // 1, so GameOver carries true. Any tid other than 1 counts as team 2, and a tie gives
            // false.
            int ownWins = mainPlayerTid == 1 ? response.Team1Count : response.Team2Count;
            int otherWins = mainPlayerTid == 1 ? response.Team2Count : response.Team1Count;
            EventManager.TriggerEvent("Battle.GameOver", ownWins > otherWins);
        }
    }

    private void OnPlayerStateResponse(PlayerStateResponse response)
    {
        PlayerData data = response.PlayerData;
        m_DataList[data.UserData.SessionId] = data;
        PVPPlayerController player;
        // The data is stored even without a controller; the controller and HUD are updated only
        // for players built this round.
        if (m_PlayerList.TryGetValue(data.UserData.SessionId, out player))
        {
            player.PlayerStateResponse(data);
            RefreshTeam();
        }
    }

    /// <summary>
    /// The key is the sender's session id; the own player already did what it sends.
    /// </summary>
    private void OnPlayerSyncResponse(PlayerSyncResponse response)
    {
        PVPPlayerController player;
        // A key with no controller, such as a sync that arrives before the round is built, is
        // dropped.
        if (m_PlayerList.TryGetValue(response.Key, out player) && !player.isControl)
        {
            player.PlayerSyncResponse(response.Value);
        }
    }

    private void OnUnitSyncResponse(UnitSyncResponse response)
    {
        // Any unit MapManager knows by uid can be reached here, not only players; a unit without a
        // network component ignores the sync.
        GameUnit unit = SingletonMonoBehaviour<MapManager>.Instance.GetUnitByUid(response.Key);
        if (unit != null && unit.ComNetUnit != null)
        {
            unit.ComNetUnit.SyncResponse(response.Value);
        }
    }

    private void RefreshTeam()
    {
        // Teams are fixed at ids 1 and 2; each gets its total and its live count on its HUD row.
        for (int team = 1; team <= 2; team++)
        {
            List<PVPPlayerController> list = GetTeamById(team);
            int live = 0;
            foreach (PVPPlayerController player in list)
            {
                if (player.GameUnit.IsLive())
                {
                    live++;
                }
            }
            BaseWindow<FPSWindow>.Instance.controlPanel.SetTeamList(team, list.Count, live);
        }
    }

    /// <summary>
    /// MapManager never disposes the PVP controllers, and their listeners would outlive them.
    /// </summary>
    private void ClearPlayers()
    {
        // Null entries are skipped before Dispose; Clear then drops every entry either way.
        foreach (PVPPlayerController player in m_PlayerList.Values)
        {
            if (player != null)
            {
                player.Dispose();
            }
        }
        m_PlayerList.Clear();
        // The own-player fields are reset with the controllers, so none of them refers to a
        // disposed player.
        mainPlayer = null;
        mainPlayerUid = null;
        mainPlayerTid = 0;
        followPlayerUid = null;
    }
}
