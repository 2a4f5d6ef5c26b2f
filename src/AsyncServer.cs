/*
 * Runs a TCP listener on one port and gives each accepted socket a Session, kept by ID in a shared
 * dictionary and served by its own receive loop. The loop hands raw reads to Session.Receive,
 * which calls back once per frame. All sessions share one lock around that callback, so frame
 * handlers never overlap. IsRunning is the switch for the accept loop and for error and disconnect
 * events. Stop clears it before closing anything, so the failures that closing causes pass without
 * events.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// TCP server of the LAN game on every local address. Each connection is a Session, and each whole
/// frame it receives is raised as DataReceived with the frame in session.RecvData. The events come
/// on socket threads, one frame at a time over all sessions.
/// </summary>
public class AsyncServer : IDisposable
{
    private int m_Port;
    private Socket m_Listener;
    /// <summary>
    /// Guarded by locking the dictionary itself; session IDs must be distinct, since Add throws on
    /// a duplicate key.
    /// </summary>
    private Dictionary<string, Session> m_SessionDic = new Dictionary<string, Session>();
    /// <summary>
    /// Held across Session.Receive and its callback, so RecvData of one session is never
    /// overwritten while a handler of another is still reading frames.
    /// </summary>
    private object m_RecvLock = new object();

    public bool IsRunning { get; private set; }

    public event EventHandler DataReceived;
    public event EventHandler<AsyncEventArgs> ClientConnected;
    public event EventHandler<AsyncEventArgs> ClientDisconnected;
    public event EventHandler<AsyncEventArgs> NetError;
    public event EventHandler<AsyncEventArgs> ServerException;

    public AsyncServer(int port)
    {
        m_Port = port;
    }

    public void Start()
    {
        try
        {
            m_Listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_Listener.Bind(new IPEndPoint(IPAddress.Any, m_Port));
            // Up to 10 connections may wait here before AcceptAsync takes them.
            m_Listener.Listen(10);
            // Set before the loop starts, because the loop ends as soon as it reads false.
            IsRunning = true;
            // The task is not awaited; it runs until the listener is closed.
            _ = Accept();
        }
        catch (SocketException ex)
        {
            // A port in use leaves the server stopped.
            Debug.LogError("[Net Info]" + ex.Message);
            // IsRunning is still false here, so no accept loop was started.
            m_Listener.Close();
            ServerException?.Invoke(this, new AsyncEventArgs(ex.Message));
        }
    }

    private async Task Accept()
    {
        // After Stop the loop is normally blocked in AcceptAsync, so it ends through the exception
        // below rather than through this check.
        while (IsRunning)
        {
            Socket socket;
            try
            {
                socket = await m_Listener.AcceptAsync();
            }
            catch (Exception)
            {
                // Stop closed the listener.
                return;
            }
            // The session is registered before ClientConnected and before its receive loop starts,
            // so a handler can already send to it by ID.
            Session session = new Session(socket);
            lock (m_SessionDic)
            {
                m_SessionDic.Add(session.ID, session);
            }
            ClientConnected?.Invoke(this, new AsyncEventArgs(session));
            _ = Receive(session);
        }
    }

    private async Task Receive(Session session)
    {
        // One buffer per session, reused for every read; only the first count bytes of each read
        // are passed on.
        byte[] data = new byte[8192];
        try
        {
            while (true)
            {
                int count = await session.Socket.ReceiveAsync(data, SocketFlags.None);
                // A read of 0 bytes means the peer closed its side.
                if (count == 0)
                {
                    break;
                }
                bool ok;
                lock (m_RecvLock)
                {
                    ok = session.Receive(data, count, (frame) =>
                    {
                        session.RecvData = frame;
                        DataReceived?.Invoke(this, new AsyncEventArgs(session));
                    });
                }
                if (!ok)
                {
                    NetError?.Invoke(this, new AsyncEventArgs("bad frame length", session));
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            // After Stop these exceptions come from the sockets Stop closed, so they are not
            // reported.
            if (IsRunning)
            {
                Debug.LogError("[Net Info]" + ex.Message + ex.StackTrace);
                NetError?.Invoke(this, new AsyncEventArgs(ex.Message, session));
            }
        }

        // Every way out of the loop reaches this point. After Stop the key is already gone and
        // Remove just returns false.
        lock (m_SessionDic)
        {
            m_SessionDic.Remove(session.ID);
        }
        session.Close();
        // No ClientDisconnected event after Stop, as its summary says.
        if (IsRunning)
        {
            ClientDisconnected?.Invoke(this, new AsyncEventArgs(session));
        }
    }

    /// <summary>
    /// An unknown session is skipped.
    /// </summary>
    public void Send(string sessionId, byte[] data)
    {
        Session session;
        lock (m_SessionDic)
        {
            // TryGetValue leaves session null when the ID is unknown.
            m_SessionDic.TryGetValue(sessionId, out session);
        }
        if (session != null)
        {
            Send(session, data);
        }
    }

    public void SendAll(byte[] data)
    {
        List<Session> list;
        lock (m_SessionDic)
        {
            // The sessions are copied under the lock, and sends run outside it, so a slow send
            // does not block Accept or Receive from adding or removing sessions.
            list = new List<Session>(m_SessionDic.Values);
        }
        foreach (var session in list)
        {
            Send(session, data);
        }
    }

    private void Send(Session session, byte[] data)
    {
        try
        {
            session.Send(data);
        }
        catch (Exception ex)
        {
            // The receive side sees the broken connection and drops the session.
            NetError?.Invoke(this, new AsyncEventArgs(ex.Message, session));
        }
    }

    /// <summary>
    /// Closes the listener and every session, without ClientDisconnected events.
    /// </summary>
    public void Stop()
    {
        // Cleared first so the receive loops, which end as their sockets close below, raise no
        // events.
        IsRunning = false;
        m_Listener?.Close();
        List<Session> list;
        lock (m_SessionDic)
        {
            list = new List<Session>(m_SessionDic.Values);
            m_SessionDic.Clear();
        }
        foreach (var session in list)
        {
            session.Close();
        }
    }

    public void Dispose()
    {
        Stop();
    }
}
