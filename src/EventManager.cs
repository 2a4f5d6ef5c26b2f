/*
 * Keeps delegates of any arity in one list per event name and calls them by reflection. Arguments
 * are matched by position and are not type-checked when a listener is added.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// 全局事件，按名称添加监听和触发，参数0到3个
/// </summary>
public static class EventManager
{
    /// <summary>
    /// The same delegate may be added twice, and it is then called twice per trigger.
    /// </summary>
    private static Dictionary<string, List<Delegate>> m_EventDic = new Dictionary<string, List<Delegate>>();

    public static void AddEventListener(string e, Action handler) { Add(e, handler); }
    public static void AddEventListener<T>(string e, Action<T> handler) { Add(e, handler); }
    public static void AddEventListener<T1, T2>(string e, Action<T1, T2> handler) { Add(e, handler); }
    public static void AddEventListener<T1, T2, T3>(string e, Action<T1, T2, T3> handler) { Add(e, handler); }

    public static void RemoveEventListener(string e, Action handler) { Remove(e, handler); }
    public static void RemoveEventListener<T>(string e, Action<T> handler) { Remove(e, handler); }
    public static void RemoveEventListener<T1, T2>(string e, Action<T1, T2> handler) { Remove(e, handler); }
    public static void RemoveEventListener<T1, T2, T3>(string e, Action<T1, T2, T3> handler) { Remove(e, handler); }

    public static void TriggerEvent(string e) { Trigger(e); }
    public static void TriggerEvent<T>(string e, T a) { Trigger(e, a); }
    public static void TriggerEvent<T1, T2>(string e, T1 a, T2 b) { Trigger(e, a, b); }
    public static void TriggerEvent<T1, T2, T3>(string e, T1 a, T2 b, T3 c) { Trigger(e, a, b, c); }

    /// <summary>
    /// Drops every listener of every event name.
    /// </summary>
    public static void RemoveAllListener()
    {
        m_EventDic.Clear();
    }

    private static void Add(string e, Delegate handler)
    {
        if (!m_EventDic.ContainsKey(e))
        {
            m_EventDic.Add(e, new List<Delegate>());
        }
        m_EventDic[e].Add(handler);
    }

    /// <summary>
    /// Removes only the first equal delegate. Equality needs the same method and target, so a
    /// lambda can only be removed through the same instance that was added.
    /// </summary>
    private static void Remove(string e, Delegate handler)
    {
        if (m_EventDic.ContainsKey(e))
        {
            m_EventDic[e].Remove(handler);
        }
    }

    private static void Trigger(string e, params object[] args)
    {
        List<Delegate> list;
        if (!m_EventDic.TryGetValue(e, out list))
        {
            return;
        }
        // A copy is walked, and a listener removed by an earlier one is skipped.
        foreach (Delegate handler in list.ToArray())
        {
            if (!list.Contains(handler))
            {
                continue;
            }
            // A listener that takes more arguments than the trigger gives gets the rest as default.
            object[] param = new object[handler.Method.GetParameters().Length];
            Array.Copy(args, param, Math.Min(args.Length, param.Length));
            // DoNotWrapExceptions passes the listener's own exception out unwrapped, which skips
            // the listeners after it. An argument of the wrong type throws as well.
            handler.Method.Invoke(handler.Target, BindingFlags.DoNotWrapExceptions, null, param, null);
        }
    }
}
