// Stand-in for the Unity engine: coroutine handles and the yield instructions the Engine waits on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>
    /// Unlike Unity's Coroutine, which wraps native engine state, this handle holds its own run
    /// state, starting with the root enumerator on its stack.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal readonly string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal int m_wakeFrame;
        internal float m_wakeTime;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            m_owner = owner;
            m_root = root;
            m_methodName = methodName;
            m_stack.Push(root);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }




}
