/*
 * Runs a host and a client in one test process over loopback and checks what reaches the client's
 * event listeners, pumping engine frames while the sockets work on their own threads. Each test
 * registers handlers on EventManager and on the shared NetManager.Instance.clientOnConnect, opens
 * server and client, waits with FramesUntil, checks what arrived, then closes both sides and
 * removes its handlers. The first test drives the packet screen's GUI buttons, and the others call
 * OpenNet directly.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;
using static NetMessage.Chat.Types;
using static NetMessage.Team.Types;

/// <summary>
/// Host and client in one process on loopback, through NetManager and the engine's frames.
/// </summary>
public class NetworkTests
{
    // Runs frames until done or five seconds pass; the sockets work on their own threads.
    static void FramesUntil(Func<bool> done)
    {
        // The deadline is wall-clock time rather than a frame count, so a slow machine gets the
        // same five seconds.
        DateTime end = DateTime.Now.AddSeconds(5);
        while (!done() && DateTime.Now < end)
        {
            Engine.Frame();
            // The pause gives the socket threads time to move data between frames.
            Thread.Sleep(5);
        }
        // done is checked again after the loop, so a condition met on the last frame still passes
        // and a timeout fails the test instead of returning quietly.
        Assert.True(done());
    }

    [Fact]
    public void SplitAndJoinedFramesFromThePacketScreenComeBackAsWholeChats()
    {
        // 0.1 seconds is Math.Ceiling(0.1 * 60) = 6 engine frames, run before any listener is
        // added.
        TestEngine.Frames(0.1f);
        var chats = new List<string>();
        Action<ChatResponse> handler = (response) => chats.Add(response.ChatData);
        EventManager.AddEventListener(NetEvents.Client.PlayerEvent.Chat, handler);
        GameObject screen = new GameObject("Test");
        screen.AddComponent<Test>();
        bool connected = false;
        // The callback is set before either side opens, so the connect cannot happen before it is
        // watched.
        NetManager.Instance.clientOnConnect = () => connected = true;

        // The server as "Start Server&Client" opens it (whose client would go to this machine's LAN
        // address), then the screen's "Client" button on loopback.
        NetManager.Instance.OpenNet(NetManager.NetType.Server);
        // Puts the loopback address into the screen's text field 0 before Client is pressed.
        GUILayout.Type(0, "127.0.0.1");
        GUILayout.Press("Client");
        FramesUntil(() => connected);

        // Two bytes then the rest (the length itself cut); two frames in one send; half a frame,
        // then its other half with a whole frame behind it.
        string[] buttons = { "0.1+0.9段包", "2.0粘包", "0.5+1.5段包" };
        // These are running totals. The first button sends one chat (1), the second sends two
        // chats in one send (3), and the third sends two more across its halves (5).
        int[] expected = { 1, 3, 5 };
        for (int i = 0; i < buttons.Length; i++)
        {
            GUILayout.Press(buttons[i]);
            // The lambda reads the shared loop variable i, which is correct only because
            // FramesUntil evaluates it before the loop moves on.
            FramesUntil(() => chats.Count >= expected[i]);
        }
        // Twelve more frames give a duplicate or late chat the chance to show up before the exact
        // count of five is checked.
        TestEngine.Frames(0.2f);
        Assert.Equal(5, chats.Count);
        Assert.All(chats, (chat) => Assert.Equal("(111)自行车 v 巴拿马[aaaaaaaa]", chat));

        GUILayout.Press("Stop Server&Client");
        Engine.Frame();
        UnityEngine.Object.Destroy(screen);
        EventManager.RemoveEventListener(NetEvents.Client.PlayerEvent.Chat, handler);
    }

    [Fact]
    public void AJoinThroughServerAndClientGivesTheRoomWithTheJoinerAsLeader()
    {
        TestEngine.Frames(0.1f);
        TeamStateResponse state = null;
        MemberListResponse members = null;
        Action<TeamStateResponse> onState = (response) => state = response;
        Action<MemberListResponse> onMembers = (response) => members = response;
        EventManager.AddEventListener(NetEvents.Client.TeamEvent.TeamStateResponse, onState);
        EventManager.AddEventListener(NetEvents.Client.TeamEvent.MemberListResponse, onMembers);
        CommonData.ip = "127.0.0.1";
        CommonData.SetPlayerName("Host");

        // As the lobby's Create: server and own client, then the join once connected.
        NetManager.Instance.OpenNet(NetManager.NetType.Server, CommonData.ip, 9001);
        NetManager.Instance.OpenNet(NetManager.NetType.Client, CommonData.ip, 9001);
        // The join is sent from the connect callback, so it goes only once the client is
        // connected.
        NetManager.Instance.clientOnConnect = () =>
        {
            var request = new TeamStateRequest();
            request.UserData = CommonData.GetUserData();
            request.StateType = StateType.Join;
            request.AppId = CommonData.appId;
            NetManager.Instance.SendOnceToServer(request);
        };
        // Both the state reply and the member list have to arrive before the checks run.
        FramesUntil(() => state != null && members != null);

        Assert.Equal(StateType.Join, state.StateType);
        Assert.Equal(ResultType.Success, state.ResultType);
        // Assert.Single fails on zero or several members and otherwise returns the one member.
        MemberData member = Assert.Single(members.MemberList);
        Assert.Equal("Host", member.UserData.Name);
        Assert.Equal("127.0.0.1", member.UserData.Ip);
        Assert.NotEmpty(member.UserData.SessionId);
        Assert.True(member.IsLeader);
        Assert.Equal(1, member.TeamId);
        Assert.Equal(0, member.MemberId);

        NetManager.Instance.CloseNet(NetManager.NetType.Server);
        NetManager.Instance.CloseNet(NetManager.NetType.Client);
        NetManager.Instance.clientOnConnect = null;
        EventManager.RemoveEventListener(NetEvents.Client.TeamEvent.TeamStateResponse, onState);
        EventManager.RemoveEventListener(NetEvents.Client.TeamEvent.MemberListResponse, onMembers);
    }

    [Fact]
    public void OpeningServerAndClientAgainBeforeClosingStillHandlesEachMessageOnce()
    {
        TestEngine.Frames(0.1f);
        var chats = new List<string>();
        int connects = 0;
        Action<ChatResponse> handler = (response) => chats.Add(response.ChatData);
        EventManager.AddEventListener(NetEvents.Client.PlayerEvent.Chat, handler);
        // A second connection from the repeated OpenNet calls would raise this count above one.
        NetManager.Instance.clientOnConnect = () => connects++;

        // As two taps on the lobby's Create.
        for (int i = 0; i < 2; i++)
        {
            NetManager.Instance.OpenNet(NetManager.NetType.Server, "127.0.0.1", 9002);
            NetManager.Instance.OpenNet(NetManager.NetType.Client, "127.0.0.1", 9002);
        }
        FramesUntil(() => connects > 0);
        NetManager.Instance.SendOnceToServer(new ChatRequest { ChatData = "once" });
        FramesUntil(() => chats.Count > 0);
        // The sleep and six frames let a repeated delivery of "once" arrive before anything is
        // counted.
        Thread.Sleep(200);
        TestEngine.Frames(0.1f);

        // Everything is closed before the asserts, so a failing check leaves no open sockets or
        // listeners behind.
        NetManager.Instance.CloseNet(NetManager.NetType.Server);
        NetManager.Instance.CloseNet(NetManager.NetType.Client);
        NetManager.Instance.clientOnConnect = null;
        EventManager.RemoveEventListener(NetEvents.Client.PlayerEvent.Chat, handler);
        Assert.Equal(1, connects);
        Assert.Equal(new[] { "once" }, chats);
    }
}
