// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction and AsyncOperation. A coroutine runs
// to its first yield when started and is resumed by the frame loop in EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal string m_Method;
        internal object m_Wait;
        internal float m_WaitUntil;
        internal bool m_Done;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        internal bool Ready()
        {
            if (m_Wait is WaitForSeconds)
                return Time.time >= m_WaitUntil;
            if (m_Wait is Coroutine)
                return ((Coroutine)m_Wait).m_Done;
            if (m_Wait is AsyncOperation)
                return ((AsyncOperation)m_Wait).isDone;
            return true;
        }

        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    m_Stack.Clear();
                    m_Stack.Push(top);
                }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    m_Stack.Push((IEnumerator)current);
                    continue;
                }
                m_Wait = current;
                if (current is WaitForSeconds)
                    m_WaitUntil = Time.time + ((WaitForSeconds)current).m_Seconds;
                if (current is Coroutine && ((Coroutine)current).m_Done)
                    continue;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// Only isDone, progress and allowSceneActivation are given; Unity's AsyncOperation also has a
    /// completed event and a priority.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;

        public bool isDone
        {
            get { return m_Done; }
        }

        public float progress
        {
            get { return m_Progress; }
        }

        public bool allowSceneActivation { get; set; } = true;
    }
}
