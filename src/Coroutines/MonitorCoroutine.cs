using System.Collections;

namespace Cynora.Coroutines
{
    /// <summary>
    /// A coroutine whose result CoroutineWrapper&lt;T&gt; reads: the last value of type T it
    /// yields.
    /// </summary>
    public class MonitorCoroutine<T>
    {
        public MonitorCoroutine(IEnumerator routine)
        {
            Routine = routine;
        }

        public IEnumerator Routine { get; private set; }
    }
}
