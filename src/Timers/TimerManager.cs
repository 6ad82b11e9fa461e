/*
 * Tracks timers for the whole app as a persistent singleton. It keeps active and expired lists in
 * memory and mirrors each list into its own TimerPersistentStore. Awake reloads both stores,
 * resumes timers that were running or force-paused, and starts a 0.1-second polling loop. That
 * loop moves expired timers out of the active list and queues them. Queued timers raise
 * TimerExpired only once ReadyForCallbacks is true. App pause and resume messages force-pause
 * in-game timers and then resume all timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynora.Behaviours;
using UnityEngine;
using Cynora.Social;

namespace Cynora.Timers
{
    class CallbackRecord
    {
        public CallbackRecord(Timer timer, DateTime detectionTime)
        {
            this.Timer = timer;
            this.ExpirationDate = detectionTime;
        }

        public Timer Timer { get; private set; }

        public DateTime ExpirationDate { get; private set; }
    }

    public class TimerManager : UnityPersistentSingleton<TimerManager>
    {
        /// <summary>
        /// Passed to each store as MAXCount; a store evicts expired timers only once it holds more
        /// than this.
        /// </summary>
        private const int STORE_MAX_SIZE = 100;
        private const string ACTIVATED_TIMER_STORE_NAME = "activated";
        private const string EXPIRED_TIMER_STORE_NAME = "expired";

        private TimerPersistentStore activeTimersStore;
        private TimerPersistentStore expiredTimerStore;

        private List<Timer> allTimers = new List<Timer>();
        private List<Timer> activeTimers = new List<Timer>();
        private List<Timer> expiredTimers = new List<Timer>();
        /// <summary>
        /// Timers that expired during this run and have not yet been announced; it is held only in
        /// memory.
        /// </summary>
        private List<Timer> pendingCallbacks = new List<Timer>();

        public event TimerExpiredHandler TimerExpired;

        public ReadOnlyCollection<Timer> GetAllTimers()
        {
            return allTimers.AsReadOnly();
        }

        public ReadOnlyCollection<Timer> GetAllActiveTimers()
        {
            return activeTimers.AsReadOnly();
        }

        #region Unity Overrides
        protected override void Awake()
        {
            base.Awake();
            activeTimersStore = new TimerPersistentStore(ACTIVATED_TIMER_STORE_NAME);
            activeTimersStore.MAXCount = STORE_MAX_SIZE;
            expiredTimerStore = new TimerPersistentStore(EXPIRED_TIMER_STORE_NAME);
            expiredTimerStore.MAXCount = STORE_MAX_SIZE;
            // Expirations found before a subscriber sets this are queued, not raised.
            ReadyForCallbacks = false;
            InitializeTimers();
            // Must follow InitializeTimers, which fills activeTimers from the store.
            ResumeForceStoppedTimers();

            // Started by name, so this coroutine runs on the manager's own MonoBehaviour.
            StartCoroutine("UpdateTimerStates");

            Messenger.AddListener("AppPaused" , OnAppPaused);
            Messenger.AddListener("AppResumed" , OnAppResume);
        }
        #endregion

        public bool ReadyForCallbacks { get; set; }

        /// <summary>
        /// Adds a new timer to the TimerManager to observe the timer for expiration
        /// </summary>
        /// <param name="timer">The timer to observe.</param>
        public void RegisterTimer(Timer timer)
        {
            // Registering a timer twice adds it to both lists again before the store's dictionary
            // throws ArgumentException on the duplicate Id.
            this.allTimers.Add(timer);
            activeTimers.Add(timer);
            activeTimersStore.Add(timer);
        }

        /// <summary>
        /// Clears the passed in Timer from the stored local timers
        /// </summary>
        /// <param name="timer">The timer to clear</param>
        public void ClearTimer(Timer timer)
        {
            // Only expired timers are cleared; an active timer passed here is ignored.
            if (expiredTimers.Contains(timer))
            {
                expiredTimerStore.Remove(timer);
                expiredTimers.Remove(timer);
                pendingCallbacks.Remove(timer);
            }
        }

        /// <summary>
        /// Clears all timers.
        /// </summary>
        public void ClearAllTimers()
        {
            // Stopping marks these timers Expired, but the list is cleared before UpdateTimerList
            // can see them, so no TimerExpired is raised for them.
            activeTimers.ForEach(i => i.Stop());
            activeTimers.Clear();
            activeTimersStore.RemoveAll();

            expiredTimers.Clear();
            expiredTimerStore.RemoveAll();
        }

        private void InitializeTimers()
        {
            activeTimers.AddRange(activeTimersStore.GetAll());
            expiredTimers.AddRange(expiredTimerStore.GetAll());
            allTimers.AddRange(activeTimers);
            allTimers.AddRange(expiredTimers);
        }

        private void ResumeForceStoppedTimers() {
            // A timer loaded as Running is resumed too; for a Global timer, ForceResume adds the
            // offline gap. For example, saved with 4 seconds elapsed and reloaded 30 seconds
            // later, it shows 34 seconds and expires on its next tick if its total is under that.
            for (int i=activeTimers.Count-1; i>=0; i--){
                var timer = activeTimers[i];
                if (timer.State == TimerState.ForcePaused || timer.State == TimerState.Running)
                {
                    timer.ForceResume();
                }
            }
        }

        private void UpdateTimerList()
        {
            // Walks backwards so RemoveAt does not shift entries not yet visited.
            for (int i=activeTimers.Count-1; i>=0; i--){
                Timer timer = activeTimers[i];
                if(timer.State == TimerState.Expired)
                {
                    activeTimers.RemoveAt(i);
                    activeTimersStore.Remove(timer);
                    expiredTimers.Add(timer);
                    expiredTimerStore.Add(timer);
                    pendingCallbacks.Add(timer);
                }
            }
        }

        private IEnumerator UpdateTimerStates()
        {
            while(true)
            {
                UpdateTimerList();
                // While false, pendingCallbacks keeps growing; all queued timers are announced in
                // order once it turns true.
                if(ReadyForCallbacks)
                {
                    ProcessPendingCallbacks();
                }
                yield return new WaitForSeconds(0.1f);
            }
        }

        private void ProcessPendingCallbacks()
        {
            // Handlers must not call ClearTimer from here, since it removes from the list being
            // enumerated and the enumerator would throw outside the per-handler try.
            foreach (var timer in pendingCallbacks)
            {
                RaiseTimerExpired(timer);
            }
            pendingCallbacks.Clear();
        }

        private void RaiseTimerExpired(Timer timer)
        {
            // Natural expiry occurs when TimeRemaining reaches 0, so time left means the timer was
            // stopped early, e.g. a 10-second timer stopped at 5 seconds gives true.
            var isForceStopped = timer.TimeRemaining > 0 ? true : false;
            OnTimerExpired(timer, isForceStopped);
        }

        private void OnTimerExpired(Timer timer, bool isUserForced)
        {
            if (TimerExpired != null)
            {
                // Each handler is called separately so an exception from one is logged and the
                // rest still run.
                foreach (TimerExpiredHandler handler in TimerExpired.GetInvocationList())
                {
                    try
                    {
                        handler(this, new TimerExpiredEventArgs(timer, isUserForced));
                    }
                    catch (Exception ex)
                    {
                        UnityEngine.Debug.LogError(string.Format("Exception in TimerManager {0} : {1} - {2}", handler.Method.Name, ex.GetType().Name, ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Only InGame timers freeze; Global timers keep counting, and the store is flushed so the
        /// current state survives if the app is closed.
        /// </summary>
        public void OnAppPaused()
        {
            foreach (var timer in activeTimers)
            {
                if (timer.Category == TimerCategory.InGame)
                {
                    timer.ForcePause();
                }
            }

            activeTimersStore.OnAppPause();
        }

        /// <summary>
        /// ForceResume acts on Running and ForcePaused timers only; a Running Global timer gains
        /// the time since its last save, while user-paused timers stay paused.
        /// </summary>
        public void OnAppResume()
        {
            foreach (var timer in activeTimers)
            {
                timer.ForceResume();
            }
        }
    }
}
