using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// TCP client of the LAN game. Connect works in the background; each whole frame received is
/// raised as DatagramReceived, on a socket thread. A failed connect or a lost server raises
/// ServerDisconnected; Close raises nothing.
/// </summary>
public class AsyncClient : IDisposable
{
    private string m_IP;
    private int m_Port;
    private Socket m_Socket;
    private Session m_Session;
    private bool m_IsClosed;

    public bool Connected
    {
        get { return m_Session != null; }
    }

    public event EventHandler<AsyncEventArgs> DatagramReceived;
    public event EventHandler ServerConnected;
    public event EventHandler ServerDisconnected;
    public event EventHandler ServerExceptionOccurred;

    public AsyncClient(string ip, int port)
    {
        m_IP = ip;
        m_Port = port;
    }

    /// <summary>
    /// Does nothing while a connection is open or being made.
    /// </summary>
    public void Connect()
    {
        if (m_Socket == null)
        {
            m_IsClosed = false;
            m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _ = Run(m_Socket);
        }
    }

    private async Task Run(Socket socket)
    {
        try
        {
            await socket.ConnectAsync(m_IP, m_Port);
            m_Session = new Session(socket);
            ServerConnected?.Invoke(this, System.EventArgs.Empty);

            byte[] data = new byte[8192];
            while (true)
            {
                int count = await socket.ReceiveAsync(data, SocketFlags.None);
                if (count == 0 || !m_Session.Receive(data, count, (frame) => DatagramReceived?.Invoke(this, new AsyncEventArgs(frame))))
                {
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            if (!m_IsClosed)
            {
                Debug.LogError("[Net Info]" + ex.Message);
                ServerExceptionOccurred?.Invoke(this, new AsyncEventArgs(ex.Message));
            }
        }

        socket.Close();
        if (!m_IsClosed)
        {
            m_Socket = null;
            m_Session = null;
            ServerDisconnected?.Invoke(this, System.EventArgs.Empty);
        }
    }

    /// <summary>
    /// Sends the whole buffer, in call order.
    /// </summary>
    public void Send(byte[] data)
    {
        m_Session.Send(data);
    }

    public void Close()
    {
        m_IsClosed = true;
        if (m_Session != null)
        {
            m_Session.Close();
        }
        m_Socket?.Close();
        m_Socket = null;
        m_Session = null;
    }

    public void Dispose()
    {
        Close();
    }
}
