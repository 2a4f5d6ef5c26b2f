// Part of the plain stand-in for the Unity engine: coroutines and the things they can wait for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    /// <summary>A running coroutine: a stack of nested enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal bool m_Done;
        Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        float m_Until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal bool Ready()
        {
            switch (m_Wait)
            {
                case WaitForSeconds _: return Time.time >= m_Until;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.m_Done;
                default: return true;
            }
        }

        // Runs the coroutine until its next yield.
        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Done = true;
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    // A stop from inside a nested routine holds.
                    m_Done |= m_Stack.Count == 0;
                    continue;
                }
                m_Wait = top.Current;
                if (m_Wait is IEnumerator nested && !(m_Wait is CustomYieldInstruction))
                {
                    m_Stack.Push(nested);
                    continue;
                }
                if (m_Wait is WaitForSeconds w)
                {
                    m_Until = Time.time + w.m_Seconds;
                }
                return;
            }
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
