// The ad stand-ins' screen (not an SDK type): an ad shown stays on screen for ShowSeconds of
// frames (not slowed by Time.timeScale), then ends and its end is reported. One ad at a time.
using System;
using UnityEngine;

namespace StandIns
{
    public sealed class AdScreen : MonoBehaviour
    {
        public static float ShowSeconds = 1f;

        private static AdScreen screen;
        private Action ended;
        private float left;

        public static void Show(Action ended)
        {
            if (screen == null || screen.gameObject == null)
            {
                var go = new GameObject("AdScreen (stand-in)");
                DontDestroyOnLoad(go);
                screen = go.AddComponent<AdScreen>();
            }
            screen.ended = ended;
            screen.left = ShowSeconds;
        }

        private void Update()
        {
            if (ended == null || (left -= Time.unscaledDeltaTime) > 0f) return;
            Action done = ended;
            ended = null;
            done();
        }
    }
}
