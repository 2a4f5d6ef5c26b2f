/*
 * Each Register method adds one NetManager callback per message type, keyed by that type. Each
 * callback parses the bytes with that type's protobuf parser and hands the result on only while
 * the matching flag is set. Requests also carry the sender's session id; responses carry only
 * their bytes.
 */
using System;
using Google.Protobuf;
using static NetMessage.Chat.Types;
using static NetMessage.PVP.Types;
using static NetMessage.Team.Types;

/// <summary>
/// Turns NetManager's raw messages into typed ones: requests go to the host's ServerManager (on
/// socket threads), responses become EventManager events under their NetEvents name (on the main
/// thread). NetManager keeps its callbacks, so Unregister only stops the handing on.
/// </summary>
public class MessageManager : Singleton<MessageManager>
{
    /// <summary>
    /// Checked on every incoming message; the Unregister methods clear these flags rather than
    /// removing callbacks.
    /// </summary>
    private bool m_IsRequest;
    private bool m_IsResponse;

    /// <summary>
    /// Binds each team, PVP and chat request type to its ServerManager handler, which gets the
    /// sender's session id as its first argument.
    /// </summary>
    public void RegisterRequest()
    {
        m_IsRequest = true;
        ServerManager server = Singleton<ServerManager>.Instance;
        AddRequest(TeamStateRequest.Parser, server.OnTeamStateRequest);
        AddRequest(MemberListRequest.Parser, server.OnMemberListRequest);
        AddRequest(StartGameRequest.Parser, server.OnStartGameRequest);
        AddRequest(GameStateRequest.Parser, server.OnGameStateRequest);
        AddRequest(PlayerStateRequest.Parser, server.OnPlayerStateRequest);
        AddRequest(PlayerSyncRequest.Parser, server.OnPlayerSyncRequest);
        AddRequest(UnitSyncRequest.Parser, server.OnUnitSyncRequest);
        AddRequest(ChatRequest.Parser, server.OnChatRequest);
    }

    /// <summary>
    /// Each response type maps to one NetEvents name; a listener must subscribe under that name
    /// with the same message type to receive it.
    /// </summary>
    public void RegisterResponse()
    {
        m_IsResponse = true;
        AddResponse(TeamStateResponse.Parser, NetEvents.Client.TeamEvent.TeamStateResponse);
        AddResponse(MemberListResponse.Parser, NetEvents.Client.TeamEvent.MemberListResponse);
        AddResponse(StartGameResponse.Parser, NetEvents.Client.TeamEvent.StartGameResponse);
        AddResponse(GameStateResponse.Parser, NetEvents.Client.PVPEvent.GameStateResponse);
        AddResponse(PlayerStateResponse.Parser, NetEvents.Client.PVPEvent.PlayerStateResponse);
        AddResponse(PlayerSyncResponse.Parser, NetEvents.Client.PVPEvent.PlayerSyncResponse);
        AddResponse(UnitSyncResponse.Parser, NetEvents.Client.PVPEvent.UnitSyncResponse);
        AddResponse(ChatResponse.Parser, NetEvents.Client.PlayerEvent.Chat);
    }

    public void UnregisterRequest()
    {
        m_IsRequest = false;
    }

    public void UnregisterResponse()
    {
        m_IsResponse = false;
    }

    private void AddRequest<T>(MessageParser<T> parser, Action<string, T> handler) where T : IMessage<T>
    {
        // typeof(T) is the key under which NetManager hands bytes of that message to this
        // callback.
        NetManager.Instance.AddCallback(typeof(T), (sessionId, bytes) =>
        {
            if (m_IsRequest)
            {
                // The bytes are parsed only when the flag is set, so messages that arrive while
                // unregistered are dropped unparsed.
                handler(sessionId, parser.ParseFrom(bytes));
            }
        });
    }

    private void AddResponse<T>(MessageParser<T> parser, string eventName) where T : IMessage<T>
    {
        NetManager.Instance.AddCallback(typeof(T), (bytes) =>
        {
            if (m_IsResponse)
            {
                // The event's type argument is T, so a listener registered for eventName with a
                // different type does not match it.
                EventManager.TriggerEvent<T>(eventName, parser.ParseFrom(bytes));
            }
        });
    }
}
