/*
 * Invokes each handler of a multicast delegate in turn, so a handler that throws is logged and the
 * rest still run. The typed overloads cast to Delegate and pass their arguments to the params
 * overload, which calls each handler through DynamicInvoke.
 */
using System;
using UnityEngine;

namespace Cynora.Utils
{
    /// <summary>
    /// Calls every handler of an event; a null event does nothing, and a handler that throws is
    /// logged without stopping the others.
    /// </summary>
    public static class DelegateUtils
    {
        public static void SafeInvokeHandlers(Action handlers)
        {
            SafeInvokeHandlers((Delegate)handlers);
        }

        public static void SafeInvokeHandlers<T>(Action<T> handlers, T arg)
        {
            SafeInvokeHandlers((Delegate)handlers, arg);
        }

        public static void SafeInvokeHandlers<T1, T2>(Action<T1, T2> handlers, T1 arg1, T2 arg2)
        {
            SafeInvokeHandlers((Delegate)handlers, arg1, arg2);
        }

        public static void SafeInvokeHandlers<T1, T2, T3>(Action<T1, T2, T3> handlers, T1 arg1, T2 arg2, T3 arg3)
        {
            SafeInvokeHandlers((Delegate)handlers, arg1, arg2, arg3);
        }

        public static void SafeInvokeHandlers<T1, T2, T3, T4>(Action<T1, T2, T3, T4> handlers, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            SafeInvokeHandlers((Delegate)handlers, arg1, arg2, arg3, arg4);
        }

        public static void SafeInvokeHandlers(Delegate handlers, params object[] args)
        {
            if (handlers == null) {
                return;
            }
            // Invoking the whole delegate at once would stop at the first throw, so each handler
            // gets its own try block.
            foreach (Delegate handler in handlers.GetInvocationList()) {
                try {
                    handler.DynamicInvoke(args);
                } catch (Exception e) {
                    // DynamicInvoke wraps a handler's exception in TargetInvocationException, so
                    // the inner one is logged when present.
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }
    }
}
