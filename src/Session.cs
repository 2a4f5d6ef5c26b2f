using System;
using System.Net.Sockets;

/// <summary>
/// One TCP connection. Received bytes are kept until a whole frame is there: a frame starts with
/// its total length (4 bytes, as NetManager.Assembly writes it), so pieces are joined and joined
/// frames are cut apart before anyone sees them.
/// </summary>
public class Session
{
    /// <summary>
    /// Unique per connection; the server side's sessionId.
    /// </summary>
    public string ID { get; private set; }

    /// <summary>
    /// The whole frame being handed on.
    /// </summary>
    public byte[] RecvData { get; set; }

    public Socket Socket { get; private set; }

    private byte[] m_Buffer = new byte[0];
    private object m_SendLock = new object();

    public Session(Socket socket)
    {
        Socket = socket;
        ID = Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// Adds count received bytes and calls onFrame with each whole frame, in order. False when a
    /// length is below the 9-byte header, which no sender writes.
    /// </summary>
    public bool Receive(byte[] data, int count, Action<byte[]> onFrame)
    {
        byte[] buffer = new byte[m_Buffer.Length + count];
        Buffer.BlockCopy(m_Buffer, 0, buffer, 0, m_Buffer.Length);
        Buffer.BlockCopy(data, 0, buffer, m_Buffer.Length, count);

        int offset = 0;
        while (buffer.Length - offset >= 4)
        {
            int len = BitConverter.ToInt32(buffer, offset);
            if (len < 9)
            {
                return false;
            }
            if (buffer.Length - offset < len)
            {
                break;
            }
            byte[] frame = new byte[len];
            Buffer.BlockCopy(buffer, offset, frame, 0, len);
            offset += len;
            onFrame(frame);
        }

        m_Buffer = new byte[buffer.Length - offset];
        Buffer.BlockCopy(buffer, offset, m_Buffer, 0, m_Buffer.Length);
        return true;
    }

    /// <summary>
    /// Writes the whole buffer before returning; sends from several threads never interleave.
    /// </summary>
    public void Send(byte[] data)
    {
        lock (m_SendLock)
        {
            Socket.Send(data);
        }
    }

    /// <summary>
    /// Shutdown first, so the other side sees a plain close and gets what was sent.
    /// </summary>
    public void Close()
    {
        try
        {
            Socket.Shutdown(SocketShutdown.Both);
        }
        catch (Exception)
        {
            // Not connected, or closed already.
        }
        Socket.Close();
    }
}
