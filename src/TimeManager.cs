/*
 * Runs delayed and repeating callbacks from a singleton ticked in FixedUpdate. The static Add
 * overloads build a Timer, stamp its start with scaled or unscaled time and queue it; Remove and
 * Clear dispose timers and queue their ids. Each FixedUpdate first updates every live timer, then
 * moves queued timers in, then drops queued ids. This order lets callbacks add or remove timers
 * without changing the list being walked. A Timer works out from the current time how many calls
 * are due and asks the manager to remove it once done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeManager : SingletonMonoBehaviour<TimeManager>
{
    /// <summary>
    /// Chooses whether a timer follows Time.time, which time scaling slows or stops, or
    /// Time.unscaledTime.
    /// </summary>
    public enum TimeType
    {
        Normal,
        Unscaled
    }

    public delegate void VoidDelegate();

    private int m_Count;
    private List<Timer> m_ItemList = new List<Timer>();
    private List<Timer> m_AddList = new List<Timer>();
    private List<int> m_RemoveList = new List<int>();

    public TimeManager()
    {

    }

    public override void Init()
    {
        base.Init();
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Fires cb once, one interval after the timer starts.
    /// </summary>
    public static int Add(float interval, VoidDelegate cb, TimeType type = TimeType.Normal)
    {
        return Add(0, interval, 1, cb, type);
    }

    public static int Add(float interval, int count, VoidDelegate cb, TimeType type = TimeType.Normal)
    {
        return Add(0, interval, count, cb, type);
    }

    /// <summary>
    /// count is the number of calls, with -1 for no end; delay shifts every tick later by that
    /// amount.
    /// </summary>
    public static int Add(float delay, float interval, int count, VoidDelegate cb, TimeType type = TimeType.Normal)
    {
        Timer t = new Timer();
        t.delay = delay;
        t.total = count;
        t.interval = interval;
        t.onCallback += cb;
        t.type = type;

        if (type == TimeType.Normal)
        {
            t.startTime = Time.time;
        }
        else
        {
            t.startTime = Time.unscaledTime;
        }

        return Instance.AddHandler(t);
    }

    public static void Remove(int id)
    {
        Instance.RemoveHandler(id);
    }

    public static void Clear()
    {
        Instance.ClearHandler();
    }

    private int AddHandler(Timer time)
    {
        // Ids start at 1 and only grow; the timer waits in m_AddList until the end of the next
        // FixedUpdate.
        int id = ++m_Count;
        time.id = id;
        m_AddList.Add(time);

        return id;
    }

    private void RemoveHandler(int id)
    {
        // Only a timer already in m_ItemList is disposed here; one still pending is merged and
        // then dropped in the same FixedUpdate, because adds are merged before removals run.
        foreach(Timer time in m_ItemList)
        {
            if(time.id == id)
            {
                time.Dispose();
                break;
            }
        }
        m_RemoveList.Add(id);
    }

    public void ClearHandler()
    {
        // Every timer stops at once, those still waiting in m_AddList too; timers added after the
        // clear are kept.
        foreach(Timer time in m_ItemList)
        {
            time.Dispose();
            m_RemoveList.Add(time.id);
        }
        m_AddList.Clear();
    }

    void FixedUpdate()
    {        
        Timer time = null;
        for(int i = 0;i < m_ItemList.Count;i ++)
        {
            time = m_ItemList[i];
            // Disposed timers stay in the list until the end of this update but get no more ticks.
            if(time.isDisposable)
            {
                continue;
            }
            if(time.type == TimeType.Normal)
            {
                time.Update(Time.time);
            }
            else
            {
                time.Update(Time.unscaledTime);
            }
        }
        
        // Merging after the update loop means a new timer gets its first Update one FixedUpdate
        // later, and callbacks that call Add never change m_ItemList during the loop.
        foreach(Timer added in m_AddList)
        {
            m_ItemList.Add(added);
        }
        m_AddList.Clear();
        
        // Each id removes at most one entry, searched from the end; an id queued twice or already
        // gone finds nothing.
        foreach(int id in m_RemoveList)
        {
            for(int i = m_ItemList.Count - 1;i >= 0;i --)
            {
                time = m_ItemList[i];
                if(time.id == id)
                {
                    m_ItemList.RemoveAt(i);
                    break;
                }
            }
        }
        m_RemoveList.Clear();
    }
}

/// <summary>
/// 定时器类
/// </summary>
public class Timer : IDisposable
{
    public bool isDisposable = false;
    public float startTime = 0;

    public int id;
    public float delay;
    public int total;
    public float interval;
    public TimeManager.VoidDelegate onCallback;
    public TimeManager.TimeType type;

    /// <summary>
    /// Number of interval ticks already fired; the next check waits for startTime + delay +
    /// interval * count.
    /// </summary>
    private int count;
    /// <summary>
    /// True until the first check passes; that pass may fire one extra call.
    /// </summary>
    public bool isDelay = true;

    public Timer()
    {
        
    }

    public void Update(float time)
    {
        // Nothing happens before the next tick time; for a new timer count is 0, so this first
        // opens once time reaches startTime + delay.
        if(time - delay >= interval * count + startTime)
        {
            if(isDelay)
            {
                isDelay = false;

                // The extra first call comes when a delay is set, or when total and interval are
                // both 0, since && binds tighter than ||. So Add(2, 1, 3, cb) calls at 2 seconds,
                // then at 3, 4 and 5.
                if(delay != 0 || total == 0 && interval == 0)
                {
                    if(onCallback != null)
                    {
                        onCallback();
                    }
                }
            }

            if(interval > 0)
            {
                // Catches up on missed ticks. With interval 0.5, startTime 10, delay 0 and time
                // 11.2, dueCount is 2, so a count of 0 means two calls in one update. A counted
                // timer catches up no further than its total.
                int dueCount = Mathf.FloorToInt((time - delay - startTime) / interval);
                if(total != -1 && dueCount > total)
                {
                    dueCount = total;
                }
                for(int i = 0;i < dueCount - count;i ++)
                {
                    if(onCallback != null)
                    {
                        onCallback();
                    }
                }

                // Removal is queued in the update of the last tick. A total of -1 never ends.
                if(dueCount >= total && total != -1)
                {
                    TimeManager.Remove(id);
                }

                count = dueCount;
            }
            else
            {
                // With interval 0, all total calls happen in this one update, and a total of -1
                // makes none.
                for(int i = 0;i < total;i ++)
                {
                    if(onCallback != null)
                    {
                        onCallback();
                    }
                }

                TimeManager.Remove(id);
            }
        }
    }

    public void Dispose()
    {
        // FixedUpdate skips the timer from now on, and the callback is cleared so nothing is held.
        isDisposable = true;

        startTime = 0;
        total = 0;
        interval = 0;
        onCallback = null;
        count = 0;
    }
}
