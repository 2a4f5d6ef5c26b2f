/*
 * Relays sync strings for one unit id in a single direction. A Send unit pushes content to the
 * server as a UnitSyncRequest, and a Receive unit hands incoming content to onReceive. Calls that
 * don't match the unit's type do nothing.
 */
using System;
using UnityEngine;

public class ComNetUnit
{
    public enum Type
    {
        None, Send, Receive
    }

    public delegate void VoidDelegate(string content);

    public string uid;
    public Type type;

    public VoidDelegate onReceive;

    /// <summary>
    /// One request object is reused, with Key and Value overwritten on each send.
    /// </summary>
    private NetMessage.PVP.Types.UnitSyncRequest request = new NetMessage.PVP.Types.UnitSyncRequest();

    public void Init(string uid, Type type)
    {
        this.uid = uid;
        this.type = type;
    }

    public void Send(string content)
    {
        SyncRequest(uid.ToString(), content);
    }

    public void SyncRequest(string uid, string content)
    {
        if (type == Type.Send)
        {
            request.Key = uid;
            request.Value = content;
            SingletonMonoBehaviour<NetManager>.Instance.SendOnceToServer(request);
        }
    }

    public void SyncResponse(string content)
    {
        if (type == Type.Receive && onReceive != null)
        {
            onReceive(content);
        }
    }

    public void Dispose()
    {

    }
}
