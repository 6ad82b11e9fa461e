using UnityEngine;

namespace Cynora.Utils
{
    /// <summary>
    /// Measures game time (Time.time) from Start, less the time spent paused. Start takes the
    /// elapsed time to begin with; Restart begins again from zero.
    /// </summary>
    public class Stopwatch
    {
        private float startTime;
        private float pauseTime;

        public bool Started { get; private set; }

        public bool Paused { get; private set; }

        public float ElapsedTime
        {
            get
            {
                if (!Started) {
                    return 0f;
                }
                return (Paused ? pauseTime : Time.time) - startTime;
            }
        }

        public void Start(float startTime)
        {
            this.startTime = Time.time - startTime;
            Started = true;
            Paused = false;
        }

        public void Restart()
        {
            Start(0f);
        }

        public void Pause()
        {
            if (!Started || Paused) {
                return;
            }
            pauseTime = Time.time;
            Paused = true;
        }

        public void Resume()
        {
            if (!Paused) {
                return;
            }
            startTime += Time.time - pauseTime;
            Paused = false;
        }
    }
}
