using System.Collections;
using UnityEngine;

namespace Cynora.Coroutines
{
    /// <summary>
    /// Runs a coroutine on its owner and keeps the last value it yields. Every yielded value goes
    /// on to the engine, so a value that is no yield instruction waits one frame. Value is the
    /// last yielded value if it is a T, else default(T): a coroutine that ends with
    /// "yield return null" gives null. Read it after yielding Coroutine.
    /// </summary>
    public class CoroutineWrapper<T>
    {
        private object lastYielded;

        private CoroutineWrapper()
        {
        }

        public Coroutine Coroutine { get; private set; }

        public T Value
        {
            get { return lastYielded is T ? (T)lastYielded : default(T); }
        }

        public static CoroutineWrapper<T> Start(MonoBehaviour owner, IEnumerator routine)
        {
            var wrapper = new CoroutineWrapper<T>();
            wrapper.Coroutine = owner.StartCoroutine(wrapper.Run(routine));
            return wrapper;
        }

        public static CoroutineWrapper<T> Start(MonoBehaviour owner, MonitorCoroutine<T> coroutine)
        {
            return Start(owner, coroutine.Routine);
        }

        private IEnumerator Run(IEnumerator routine)
        {
            while (routine.MoveNext()) {
                lastYielded = routine.Current;
                yield return lastYielded;
            }
        }
    }
}
