// Stand-in for Unity's yield instructions: Coroutine, WaitForSeconds (game time),
// WaitForEndOfFrame and AsyncOperation (a queued scene load).
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitingOn;
        internal int yieldFrame;
        internal float resumeTime;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction, IWaitable
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// This is 0 until the load finishes and 1 after, unlike Unity, where progress rises while
        /// the load runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        bool IWaitable.Done { get { return isDone; } }
        internal void Finish() { isDone = true; }
    }
}
