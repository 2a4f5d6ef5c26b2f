using System;

/// <summary>
/// Each constructor sets only its own fields, and the rest stay null. A handler must check which of
/// msg, session or datagram is set before reading it.
/// </summary>
public class AsyncEventArgs : EventArgs
{
    public string msg;
    public Session session;
    public byte[] datagram;

    public AsyncEventArgs(string msg)
    {
        this.msg = msg;
        this.IsHandled = false;
    }

    public AsyncEventArgs(Session session)
    {
        this.session = session;
        this.IsHandled = false;
    }

    public AsyncEventArgs(string msg, Session session)
    {
        this.msg = msg;
        this.session = session;
        this.IsHandled = false;
    }

    public AsyncEventArgs(byte[] datagram)
    {
        this.datagram = datagram;
        this.IsHandled = false;
    }

    public bool IsHandled { set; get; }
}
