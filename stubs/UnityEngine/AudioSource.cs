// Stand-in for Unity's AudioSource component: no sound; it keeps what it was asked (clip, loop,
// mute, pitch, volume) and whether it is playing. A clip that does not loop stops playing once its
// length has passed in game time (at once for a blank clip); pausing holds it.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool playing;
        private bool paused;
        private float playedBeforePause;
        private float startTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;

        public bool isPlaying
        {
            get { return playing && !paused && clip != null && (loop || Time.time - startTime + playedBeforePause < clip.length); }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            playedBeforePause = 0f;
            startTime = Time.time;
            Debug.Log("[audio] " + name + " plays " + (clip == null ? "nothing" : clip.name) + (loop ? " (loop)" : ""));
        }

        public void Stop() { playing = false; paused = false; }

        public void Pause()
        {
            if (!playing || paused) return;
            paused = true;
            playedBeforePause += Time.time - startTime;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startTime = Time.time;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            Debug.Log("[audio] one-shot " + (clip == null ? "nothing" : clip.name) + " at " + position);
        }
    }
}
