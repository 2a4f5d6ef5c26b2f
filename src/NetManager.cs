/*
 * Moves protobuf messages between this Unity object and a TCP peer, acting as a client through
 * AsyncClient or as a server through AsyncServer. Assembly frames each outgoing message with a
 * length, a flag and the message's type name. Disassembly splits incoming frames, finds that type
 * name among the callbacks added with AddCallback and passes them the body bytes. Client socket
 * events are queued under a lock and replayed in Update, while server data is dispatched straight
 * from the server's DataReceived event. OpenNet must run before any send, and CloseNet drops the
 * connection object so that a later OpenNet builds a new one.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using System.Net.Sockets;
using UnityEngine.UI;
using static System.Net.Mime.MediaTypeNames;
using System.Net.NetworkInformation;
using System.Security.Cryptography;


public class NetManager : SingletonMonoBehaviour<NetManager>
{
     
    AsyncClient m_Client = null;
    AsyncServer m_Server = null;
    /// <summary>
    /// Recorded by OpenNet; the client and server objects take their own ip and port only when they
    /// are constructed.
    /// </summary>
    string m_IP = "127.0.0.1";
    int m_Port = 3333;

    /// <summary>
    /// Client-side handlers keyed by message type; Disassembly compares each key's ToString() with
    /// the type name carried in the frame.
    /// </summary>
    Dictionary<Type, Action<byte[]>> m_ReceiveDic = new Dictionary<Type, Action<byte[]>>();
    /// <summary>
    /// Server-side handlers, which also receive the ID of the session that sent the frame.
    /// </summary>
    Dictionary<Type, Action<String, byte[]>> m_ServerReceiveDic = new Dictionary<Type, Action<String, byte[]>>();


    protected enum EventType
    {
        Connect,
        Received,
        Disconnect,
    }

    /// <summary>
    /// One queued client socket event; sessionId stays null for client traffic, which is what sends
    /// it to m_ReceiveDic.
    /// </summary>
    class EventArgs
    {
        public EventType type;
        public byte[] bytes;
        public string sessionId;
        public EventArgs(EventType type, byte[] bytes, string sessionId)
        {
            this.type = type;
            this.bytes = bytes;
            this.sessionId = sessionId;
        }
    }
    string m_EventLock = "EventLock";
    /// <summary>
    /// Filled by the AsyncClient callbacks and drained by UpdateEvent; every access is made under
    /// lock on m_EventLock.
    /// </summary>
    List<EventArgs> m_EventList = new List<EventArgs>();
    protected object m_BuffLock = new object();
    /// <summary>
    /// Last buffer built by SendOnceToServerTest; it is kept between calls.
    /// </summary>
    byte[] m_TempSend;
    public enum NetType
    {
        Client,
        Server
    }
    public static bool isLog = true;
    void Start()
    {
        // Keeps this object alive across scene loads through the DontDestroy component.
        this.gameObject.AddComponent<DontDestroy>();
    }

    public void OpenNet(NetType type, string ip = "127.0.0.1", int port = 3333)
    {
        m_IP = ip;
        m_Port = port;
        if(type == NetType.Server)
        {
            Singleton<MessageManager>.Instance.RegisterRequest();

            Singleton<ServerManager>.Instance.Register();
            // An existing server or client is reused, and the new ip and port are then not applied
            // to it.
            // Each call to CheckServer or CheckClient adds another set of event handlers to the
            // same object, so they run once for a new one; a later call only starts or connects.
            if (m_Server == null)
            {
                m_Server = new AsyncServer(port);
                CheckServer();
            }
            else if (!m_Server.IsRunning)
            {
                m_Server.Start();
            }
        }
        else if (type == NetType.Client)
        {
            Singleton<MessageManager>.Instance.RegisterResponse();
            if (m_Client == null)
            {
                m_Client = new AsyncClient(ip, port);
                CheckClient();
            }
            else if (!m_Client.Connected)
            {
                m_Client.Connect();
            }
        }
    }

    /// <summary>
    /// Stops and disposes the connection object, then nulls it so the next OpenNet constructs a
    /// fresh one and attaches its handlers again.
    /// </summary>
    public void CloseNet(NetType type)
    {
        if (type == NetType.Server)
        {
            Singleton<MessageManager>.Instance.UnregisterRequest();
            Singleton<ServerManager>.Instance.Unregister();
            if (m_Server != null)
            {
                m_Server.Stop();
                m_Server.Dispose();
                m_Server = null;
            }
        }
        else if (type == NetType.Client)
        {
            Singleton<MessageManager>.Instance.UnregisterResponse();
            if (m_Client != null)
            {
                m_Client.Close();
                m_Client.Dispose();
                m_Client = null;
            }
        }
    }
    /// <summary>
    /// Only the first callback for a type is kept; a later AddCallback for the same type is ignored
    /// without notice.
    /// </summary>
    public void AddCallback(Type type, Action<byte[]> callback)
    {
        if (!m_ReceiveDic.ContainsKey(type))
        {
            m_ReceiveDic.Add(type, callback);
        }
    }
    public void AddCallback(Type type, Action<String, byte[]> callback)
    {
        if (!m_ServerReceiveDic.ContainsKey(type))
        {
            m_ServerReceiveDic.Add(type, callback);
        }
    }
    /// <summary>
    /// Does nothing until OpenNet has created a client; exceptions from framing or sending are
    /// logged, not thrown.
    /// </summary>
    public void SendOnceToServer<T>(T obj) where T : IMessage<T>
    {
        try
        {
            if (obj == null) { return; }

            byte[] bytes = Assembly(obj);

            if (m_Client != null && bytes != null)
            {
                m_Client.Send(bytes);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("[Net Info]" + ex.Message + ex.StackTrace);
        }
    }
    /// <summary>
    /// Sends whole, cut or repeated frames built from one message. With a 27-byte frame: 0 sends
    /// all 27, 1 the first 13, 2 the last 14, 3 two copies (54), 4 the first 2, 5 the last 25, 6
    /// the frame plus its first 13 (40), 7 the last 14 then the whole frame (41). Any other state
    /// resends whatever m_TempSend held from an earlier call.
    /// </summary>
    public void SendOnceToServerTest<T>(T obj, int state = 0) where T : IMessage<T>
    {
        try
        {
            if (obj == null) { return; }

            byte[] bytes = Assembly(obj);
            if (state == 0)
            {
                m_TempSend = new byte[bytes.Length];
                Buffer.BlockCopy(bytes, 0, m_TempSend, 0, bytes.Length);
            }
            if (state == 1)
            {
                m_TempSend = new byte[bytes.Length / 2];
                Buffer.BlockCopy(bytes, 0, m_TempSend, 0, bytes.Length / 2);
            }

            if (state == 2)
            {
                m_TempSend = new byte[bytes.Length - bytes.Length / 2];
                Buffer.BlockCopy(bytes, bytes.Length / 2, m_TempSend, 0, bytes.Length - bytes.Length / 2);
            }

            if (state == 3)
            {
                m_TempSend = new byte[bytes.Length * 2];
                Buffer.BlockCopy(bytes, 0, m_TempSend, 0, bytes.Length);
                Buffer.BlockCopy(bytes, 0, m_TempSend, bytes.Length, bytes.Length);
            }

            if (state == 4)
            {
                m_TempSend = new byte[2];
                Buffer.BlockCopy(bytes, 0, m_TempSend, 0, m_TempSend.Length);
            }

            if (state == 5)
            {
                m_TempSend = new byte[bytes.Length - 2];
                Buffer.BlockCopy(bytes, 2, m_TempSend, 0, bytes.Length - 2);
            }

            if (state == 6)
            {
                m_TempSend = new byte[(int)(bytes.Length * 1.5f)];
                Buffer.BlockCopy(bytes, 0, m_TempSend, 0, bytes.Length);
                Buffer.BlockCopy(bytes, 0, m_TempSend, bytes.Length, (int)(bytes.Length * 0.5f));
            }

            if (state == 7)
            {
                m_TempSend = new byte[bytes.Length - bytes.Length / 2 + bytes.Length];
                Buffer.BlockCopy(bytes, bytes.Length / 2, m_TempSend, 0, bytes.Length - bytes.Length / 2);
                Buffer.BlockCopy(bytes, 0, m_TempSend, bytes.Length - bytes.Length / 2, bytes.Length);
            }

            if (m_Client != null && m_TempSend != null)
            {
                m_Client.Send(m_TempSend);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("[Net Info]" + ex.Message + ex.StackTrace);
        }
    }
    /// <summary>
    /// A null or empty session sends through SendAll; otherwise the bytes go through Send to that
    /// session ID. Exceptions are logged, not thrown.
    /// </summary>
    public void SendOnceToClient<T>(T obj, string session = "") where T : IMessage<T>
    {
        try
        {
            if (obj == null) { return; }

            byte[] bytes = Assembly(obj);
            if (bytes != null)
            {
                if (String.IsNullOrEmpty(session))
                {
                    m_Server.SendAll(bytes);
                }
                else
                {
                    m_Server.Send(session, bytes);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("[Net Info]" + ex.Message + ex.StackTrace);
        }
    }
    //第一层封装
    // 4个字节      得到的值
    // 消息总长度   全部消息包括自身和消息头和消息体长度
    // 消息标志     目前用来分request,response
    // 消息ID长度   用来veryfy这个数据包的ID长度
    // 消息ID      
    // 消息内容
    public byte[] Assembly<T>(T obj) where T : IMessage<T>
    {
        // The 1024-byte array is replaced at once by the serialized message, so a message is not
        // limited to that size.
        byte[] byMessage = new byte[1024];//消息体
        byMessage = obj.ToByteArray();

        byte flag = 0;
        // The full type name, namespace included, serves as the message ID, so the receiver must
        // have registered the same type for the names to match.
        string idstr = typeof(T).ToString();
        int idlen = idstr.Length;
        //int   4
        int totalLen = byMessage.Length;
        //消息标志
        byte[] byFlag = new byte[1] { flag };
        totalLen += byFlag.Length;
        //消息ID长度
        byte[] byidstrlen = BitConverter.GetBytes(idlen);
        totalLen += byidstrlen.Length;
        //消息ID
        byte[] byidstr = Encoding.UTF8.GetBytes(idstr);
        totalLen += byidstr.Length;

        //数据总长度
        byte[] bydata = new byte[4 + totalLen];
        // Example: an 8-character ID and a 10-byte body give 10 + 1 + 4 + 8 = 23, plus the 4-byte
        // length field, so the frame is 27 bytes and its length field holds 27.
        totalLen = bydata.Length;
        // BitConverter uses the machine's byte order, so both ends must share the same endianness.
        byte[] byLen = BitConverter.GetBytes(totalLen);

        //添加数据
        Buffer.BlockCopy(byLen, 0, bydata, 0, byLen.Length);
        Buffer.BlockCopy(byFlag, 0, bydata, byLen.Length, byFlag.Length);
        Buffer.BlockCopy(byidstrlen, 0, bydata, byLen.Length + byFlag.Length, byidstrlen.Length);
        Buffer.BlockCopy(byidstr, 0, bydata, byLen.Length + byFlag.Length + byidstrlen.Length, byidstr.Length);
        Buffer.BlockCopy(byMessage, 0, bydata, byLen.Length + byFlag.Length + byidstrlen.Length + byidstr.Length, byMessage.Length);

        return bydata;
    }
    //第二层反馈
    //1、调用那个函数
    void Disassembly(byte[] msg, string sessionId = null)
    {
        byte[] bymessage = new byte[1024];

        int len = 0;
        int idlen = 0;
        int flag = 0;
        string idstr = string.Empty;

        // Nine bytes is the smallest frame: a 4-byte length, a 1-byte flag and a 4-byte ID length,
        // with an empty ID and body.
        if (msg == null || msg.Length < 9)
        {
            return;
        }

        bymessage = msg;

        //获取总长度
        byte[] byLen = new byte[4];
        Array.Copy(bymessage, 0, byLen, 0, 4);
        len = BitConverter.ToInt32(byLen, 0);
        // The stated length must cover the header and must not exceed the buffer; bytes past len
        // are ignored, so each buffer yields at most one message.
        if (len < 9 || len > bymessage.Length)
        {
            return;
        }

        //获取标志
        byte[] byflag = new byte[1];
        Array.Copy(bymessage, 4, byflag, 0, 1);
        // The flag is read here but does not affect dispatch.
        flag = byflag[0];

        //获取ID长度
        byte[] byidlen = new byte[4];
        Array.Copy(bymessage, 5, byidlen, 0, 4);
        idlen = BitConverter.ToInt32(byidlen, 0);
        // Rejects an ID length that would run past the end of the stated frame.
        if (idlen < 0 || idlen > len - 9)
        {
            return;
        }
        //获取ID
        byte[] byidstr = new byte[idlen];
        Array.Copy(bymessage, 9, byidstr, 0, idlen);
        idstr = Encoding.UTF8.GetString(byidstr);
        //获取消息体
        byte[] bydata = new byte[len - 9 - idlen];
        Array.Copy(bymessage, 9 + idlen, bydata, 0, len - 9 - idlen);

        // A null or empty session ID means the frame came from the client queue; anything else
        // came from a server session.
        if (String.IsNullOrEmpty(sessionId))
        {
            // Linear search over the registrations; a type name with no match drops the message.
            foreach (var item in m_ReceiveDic)
            {
                if (item.Key.ToString() == idstr)
                {
                    item.Value.Invoke(bydata);
                    break;
                }
            }
        }
        else
        {
            foreach (var item in m_ServerReceiveDic)
            {
                if (item.Key.ToString() == idstr)
                {
                    item.Value.Invoke(sessionId, bydata);
                    break;
                }
            }
        }

    }


    /// <summary>
    /// Starts the server if it is not running, then attaches the handlers. DataReceived parses the
    /// session's RecvData inside the event itself, bypassing the Update queue and m_BuffLock. The
    /// other handlers are empty.
    /// </summary>
    public void CheckServer()
    {
        if (!m_Server.IsRunning)
        {
            m_Server.Start();
        }

        m_Server.DataReceived += (object sender, System.EventArgs e) =>
        {
            AsyncEventArgs args = e as AsyncEventArgs;
            Disassembly(args.session.RecvData, args.session.ID);
        };

        m_Server.ClientConnected += (object sender, AsyncEventArgs e) =>
        {
        };
        m_Server.ClientDisconnected += (object sender, AsyncEventArgs e) =>
        {
        };
        m_Server.NetError += (object sender, AsyncEventArgs e) =>
        {
        };
        m_Server.ServerException += (object sender, AsyncEventArgs e) =>
        {
        };
    }
    public void CheckClient()
    {
        // Empty datagrams are dropped; the rest are queued with no session ID, so Disassembly
        // later routes them to m_ReceiveDic.
        m_Client.DatagramReceived += (object sender, AsyncEventArgs e) =>
        {
            if (e.datagram.Length == 0)
            {

            }
            else
            {
                AddEvent(EventType.Received, e.datagram);
            }

        };

        m_Client.ServerConnected += (object sender, System.EventArgs e) =>
        {
            AddEvent(EventType.Connect);

        };

        m_Client.ServerDisconnected += (object sender, System.EventArgs e) =>
        {
            AddEvent(EventType.Disconnect);
        };

        m_Client.ServerExceptionOccurred += (object sender, System.EventArgs e) =>
        {
        };

        // Connect after the handlers are in place, so that a quick connect is not missed.
        if (!m_Client.Connected)
        {
            m_Client.Connect();
        }
    }
    public string GetIPAdress()
    {
        string result = string.Empty;
        //每个适配器可能对应多个IP地址，这里应该只能获取到第一个IP地址
        NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
        foreach (NetworkInterface adapter in adapters)
        {
            if (adapter.Supports(NetworkInterfaceComponent.IPv4))
            {
                //IP属性信息中可以获取掩码地址
                UnicastIPAddressInformationCollection ips = adapter.GetIPProperties().UnicastAddresses;
                if (ips.Count > 0)
                {
                    foreach (UnicastIPAddressInformation ip in ips)
                    {
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && ip.Address.ToString() != "127.0.0.1")
                        {
                            result = ip.Address.ToString();
                        }
                    }
                }
            }
        }
        Debug.Log(result);
        return result;
    }
    /// <summary>
    /// Runs once per frame, so the client callbacks and clientOnConnect/clientOnDisConnect are
    /// invoked from Update rather than from the socket callbacks.
    /// </summary>
    private void Update()
    {
        UpdateEvent();
    }
    /// <summary>
    /// Opens a separate TcpClient for one write and closes it again; the bytes go out exactly as
    /// given, with no framing added. Errors go to Console rather than the Unity log.
    /// </summary>
    public void SimpleTcpClientSend(string hostname, int port, byte[] bytes)
    {
        try
        {
            TcpClient client = new TcpClient(hostname, port);  // Hostname and port on which connection is required

            // Get stream object for reading and writing
            NetworkStream nwStream = client.GetStream();


            nwStream.Write(bytes, 0, bytes.Length);
            nwStream.Close();
            client.Close();
        }
        catch (Exception e)
        {
            Console.WriteLine(e.ToString());
        }
    }
    void AddEvent(EventType et, byte[] bytes = null, string sessionId = null)
    {
        lock (m_EventLock)
        {
            m_EventList.Add(new EventArgs(et, bytes, sessionId));
        }
    }

    /// <summary>
    /// Lets UpdateEvent skip copying the list on frames that have no pending events.
    /// </summary>
    int GetEventCount()
    {
        int count = 0;

        lock (m_EventLock)
        {
            count = m_EventList.Count;
        }
        return count;
    }


    /// <summary>
    /// Copies and clears in a single lock so no event is lost between the two steps, and the
    /// handlers then run without holding the lock.
    /// </summary>
    List<EventArgs> GetNetEventList()
    {
        List<EventArgs> netEventList = new List<EventArgs>();

        lock (m_EventLock)
        {
            netEventList = new List<EventArgs>(m_EventList);
            m_EventList.Clear();
        }
        return netEventList;
    }

    /// <summary>
    /// Discards pending events without handling them.
    /// </summary>
    void ClearEvents()
    {
        lock (m_EventLock)
        {
            m_EventList.Clear();
        }
    }

    void UpdateEvent()
    {
        int count = GetEventCount();
        if (count > 0)
        {
            List<EventArgs> EventList = GetNetEventList();
            for (int i = 0; i < EventList.Count; i++)
            {
                switch (EventList[i].type)
                {
                    case EventType.Connect:
                        {
                            ConnectHandler();
                        }

                        break;
                    case EventType.Received:
                        {
                            ReceivedHandler(EventList[i].bytes, EventList[i].sessionId);
                        }
                        break;
                    case EventType.Disconnect:
                        {
                            DisConnectHandler();
                        }
                        // Returns instead of breaking: since the queue was already cleared, any
                        // events after a Disconnect in the same batch are never handled.
                        return;
                }
            }
        }
    }
    /// <summary>
    /// Optional hooks run from UpdateEvent when the client connects or disconnects; either may be
    /// null.
    /// </summary>
    public Action clientOnConnect;
    public Action clientOnDisConnect;
    void ConnectHandler()
    {
        if (clientOnConnect != null)
        {
            clientOnConnect();
        }

    }

    void ReceivedHandler(byte[] bytes, string sessionId)
    {
        // Client-side parsing is done while holding m_BuffLock.
        lock (m_BuffLock)
        {
            Disassembly(bytes, sessionId);
        }
    }

    void DisConnectHandler()
    {
        if (clientOnDisConnect != null)
        {
            clientOnDisConnect();
        }
    }
}
