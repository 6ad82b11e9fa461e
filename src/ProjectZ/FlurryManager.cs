/*
 * Starts Flurry analytics sessions and records session-start events, using the dev key when
 * AppInfo reports a debug build and the live key otherwise, and gates this on the tutorial state
 * being Done.
 */
using System.Collections;
using Cynora.Behaviours;
using Cynora.FlurryBridge;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class FlurryManager : MonoBehaviour
    {
        public string flurryIOSDevKey;
        public string flurryAndroidDevKey;

        public string flurryIOSLiveKey;
        public string flurryAndroidLiveKey;

        private void Awake()
        {
            // Keeps this object, and the listeners added in Start, alive across scene loads.
            DontDestroyOnLoad(this.gameObject);
        }

        private IEnumerator Start()
        {
            // Start runs as a coroutine. Waiting for the end of the first frame lets other
            // objects' Awake and Start run before the singletons are read.
            yield return new WaitForEndOfFrame();

            string key = GetFlurryKey();

            // A session starts at launch only once the tutorial is Done. OnTutorialCompleted
            // starts one when it finishes.
            if (UnityPersistentSingleton<TutorialManager>.Instance.CurrentTutorialState == TutorialState.Done)
            {
                Flurry.StartSession(key);
                Flurry.TrackSessionStartedEvent();
            }

            Messenger.AddListener("AppWillEnterForeground", OnAppEnterForeground);
            Messenger.AddListener<uint>("TutorialCompleted", OnTutorialCompleted);
        }

        private string GetFlurryKey()
        {
            if (UnityPersistentSingleton<AppInfo>.Instance.IsDebug)
            {
                return this.flurryAndroidDevKey;
            }
            else
            {
                return this.flurryAndroidLiveKey;
            }
        }

        private void OnTutorialCompleted(uint arrowsUsed)
        {
            // The arrows-used count is ignored. Completing the tutorial opens a full session with
            // a fresh key lookup.
            Flurry.StartSession(GetFlurryKey());
            Flurry.TrackSessionStartedEvent();
        }

        private void OnAppEnterForeground()
        {
            // Foreground returns re-track a session start only once the tutorial is Done.
            if (UnityPersistentSingleton<TutorialManager>.Instance.CurrentTutorialState == TutorialState.Done)
            {
                // Unlike launch, no StartSession call is made here. Only the session-start event
                // is tracked again.
                Flurry.TrackSessionStartedEvent();
            }
        }
    }
}
