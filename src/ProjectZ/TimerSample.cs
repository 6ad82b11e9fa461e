/*
 * Exercises the timer system from a scene object. It starts a global 10-second timer that is
 * stopped after 5 seconds, and an in-game 10-second timer that is paused at about 3 seconds and
 * resumed at about 20, so the in-game timer expires around 27 seconds in. Both timers are
 * registered with the TimerManager singleton. OnTimerExpired logs each expiry once
 * ReadyForCallbacks lets the manager deliver it.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Cynora.Behaviours;
using Cynora.Timers;
using Cynora.Persistence;
using Timer = Cynora.Timers.Timer;
using UnityEngine;
namespace Cynora.ProjectZ
{
    public class TimerSample : MonoBehaviour
    {
        void Awake()
        {
            // Keeps this object, and the coroutines it starts, alive across scene loads so the
            // delayed Pause, Resume and Stop calls still run.
            DontDestroyOnLoad(gameObject);
        }

        // Use this for initialization
        void Start()
        {

            IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();

            Timer timer = Timer.BuildTimer(10f, TimerCategory.Global);
            Dictionary<string, string> test1Data = new Dictionary<string, string>();
            test1Data.Add("TimerType", "Gobal");
            timer.Data = test1Data;
            UnityPersistentSingleton<TimerManager>.Instance.RegisterTimer(timer);

            timer.Start();
            StartCoroutine(StopGlobalTimer(timer));

            Timer inGameTimer = Timer.BuildTimer(10f, TimerCategory.InGame);
            Dictionary<string, string> test2Data = new Dictionary<string, string>();
            test2Data.Add("TimerType", "InGame");
            UnityPersistentSingleton<TimerManager>.Instance.RegisterTimer(inGameTimer);
            inGameTimer.Data = test2Data;

            inGameTimer.Start();
            persistentStore.SetBool("timer2", true);
            StartCoroutine(Pause(inGameTimer));
            // Both coroutines start at the same moment, so Resume waits 20 seconds from start
            // rather than from the pause.
            StartCoroutine(Resume(inGameTimer));

            UnityPersistentSingleton<TimerManager>.Instance.TimerExpired += OnTimerExpired;

            // Set after subscribing, so any expirations the manager queued earlier reach this
            // handler.
            UnityPersistentSingleton<TimerManager>.Instance.ReadyForCallbacks = true;

            UnityEngine.Debug.Log("StartTime:" + DateTime.Now);

        }

        private IEnumerator Pause(Timer timer)
        {
            yield return new WaitForSeconds(3f);
            timer.Pause();
        }

        private IEnumerator Resume(Timer timer)
        {
            yield return new WaitForSeconds(20f);
            timer.Resume();
        }

        private IEnumerator StopGlobalTimer(Timer timer)
        {
            yield return new WaitForSeconds(5f);
            timer.Stop();
        }

        private void OnTimerExpired(TimerManager timerManager, TimerExpiredEventArgs e)
        {
            IDictionary<string, string> data = new Dictionary<string, string>();

            data = e.Timer.Data;
            UnityEngine.Debug.Log(e.IsUserForced);
            // A timer whose Data lacks TimerType makes this indexer throw; TimerManager catches
            // and logs that per handler.
            UnityEngine.Debug.Log(data["TimerType"].ToString());
            UnityEngine.Debug.Log(DateTime.Now);
        }
    }
}
