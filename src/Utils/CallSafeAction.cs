using System;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Holds a multicast Action&lt;T&gt; and calls its handlers one at a time. An exception in one
    /// handler is logged and the remaining handlers still run; a null Action does nothing.
    /// </summary>
    public class CallSafeAction<T>
    {
        public Action<T> Action
        {
            get; set;
        }

        public void SafeInvoke(T val)
        {
            if (Action == null)
                return;

            foreach (Delegate proc in Action.GetInvocationList())
            {
                try
                {
                    // DynamicInvoke wraps a handler's exception in TargetInvocationException, and
                    // the logged text includes the inner exception.
                    proc.DynamicInvoke(new object[] { val });
                }
                catch (System.Exception e)
                {
                    // Target is null for static handlers, which are named by their type.
                    Debug.LogError("CallSafeAction exception proc:" + (proc.Target ?? proc.Method.DeclaringType) + "." + proc.Method.Name + " :" + e.ToString());
                }
            }
        }
    }
}
