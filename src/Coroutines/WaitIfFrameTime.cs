/*
 * Holds a maximum frame time, set once and readable by coroutine code.
 */
namespace Cynora.Coroutines
{
    public class WaitIfFrameTime
    {
        public WaitIfFrameTime(float maxFrameTime)
        {
            MaxFrameTime = maxFrameTime;
        }

        public float MaxFrameTime { get; protected set; }
    }
}
