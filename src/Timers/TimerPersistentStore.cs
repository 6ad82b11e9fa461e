/*
 * Persists one named group of timers through the shared persistent store. Each timer is held in
 * memory by Id and written as JSON under "timerStore.<name>.timer.<id>", while a '|'-joined list
 * of Ids is kept under "timerStore.<name>.ids". The constructor reloads every timer listed in that
 * index and starts a coroutine that rewrites all timers every second. Add writes the timer
 * immediately and then evicts expired timers if the store holds more than MAXCount.
 */
using Cynora.Behaviours;
using Cynora.Persistence;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace Cynora.Timers
{
    public class TimerPersistentStore
    {
        private const string PERSISTENT_TIMER_STORE_KEY_NAME = "timerStore";

        private string name;
        private IDictionary<int, Timer> storedTimers = new Dictionary<int, Timer>();
        private Coroutine periodicWriteCoroutine;
        private static char[] separator = new[] { '|' };
        /// <summary>
        /// Static, so every store instance shares one IPersistentStore obtained when the type is
        /// first used.
        /// </summary>
        private static IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();

        public TimerPersistentStore(string name)
        {
            this.name = name;
            RetrieveTimersFromStore();
            // Runs on the CoroutineScheduler singleton, not on the object that owns this store.
            periodicWriteCoroutine = UnityPersistentSingleton<CoroutineScheduler>.Instance.StartCoroutine(WriteAllTimersToStorePeriodically());
        }

        public int Count { get { return storedTimers.Count;} }

        /// <summary>
        /// Zero until set, and with zero every expired timer is evicted on the next Add;
        /// TimerManager sets it right after construction.
        /// </summary>
        public int MAXCount { get; set; }

        /// <summary>
        /// Gets the all Timers in the store.
        /// </summary>
        /// <returns>List of Timer objects in store</returns>
        public List<Timer> GetAll()
        {
            return storedTimers.Values.ToList();
        }

        /// <summary>
        /// Adds the specified timer to storage.
        /// </summary>
        /// <param name="timer">The timer to save in the store</param>
        public void Add(Timer timer)
        {
            // Dictionary.Add throws ArgumentException if a timer with this Id is already stored.
            storedTimers.Add(timer.Id, timer);
            WriteToStore(timer);
            CleanupExpiredTimers();
        }

        /// <summary>
        /// Removes all timers in store
        /// </summary>
        public void RemoveAll()
        {
            UnityPersistentSingleton<CoroutineScheduler>.Instance.StopCoroutine(periodicWriteCoroutine);
            foreach (int id in storedTimers.Keys)
            {
                // The private overload deletes only the persisted entry and leaves the dictionary
                // untouched, so enumerating Keys here is allowed.
                Remove(id);
            }
            // The index is not rewritten after clearing, so stale Ids can remain; on load they are
            // skipped because HasInStore finds no entry.
            storedTimers.Clear();
            periodicWriteCoroutine = UnityPersistentSingleton<CoroutineScheduler>.Instance.StartCoroutine(WriteAllTimersToStorePeriodically());
        }

        /// <summary>
        /// Removes the passed in timer from store.
        /// </summary>
        /// <param name="timer">The timer to delete.</param>
        public void Remove(Timer timer)
        {
            // A timer the full store already evicted is not held: nothing is left to remove.
            if (storedTimers.ContainsKey(timer.Id))
            {
                // Runs before the dictionary removal because the private overload looks the timer
                // up by Id and would throw once it is gone.
                Remove(timer.Id);
                storedTimers.Remove(timer.Id);
            }
        }

        public void OnAppPause()
        {
            // Flushes every timer immediately instead of waiting for the next one-second write.
            WriteAllTimersToStore();
        }

        /// <summary>
        /// Removes the timer with the specified Id from the Store
        /// </summary>
        /// <param name="id">The Id of the timer to remove.</param>
        private Timer Remove(int id)
        {
            // Throws KeyNotFoundException for an unknown Id; callers check or iterate existing
            // keys first.
            var timer = storedTimers[id];
            RemoveFromStore(timer);
            return timer;
        }

        private IEnumerator WriteAllTimersToStorePeriodically()
        {
            while(true)
            {
                // Each pass serializes every timer's elapsed time and last saved date, so a reload
                // sees state at most about a second old.
                WriteAllTimersToStore();
                yield return new WaitForSeconds(1f);
            }
        }

        private void WriteAllTimersToStore()
        {
            foreach (var timer in storedTimers.Values)
            {
                WriteToStore(timer);
            }
        }

        private void WriteToStore(Timer timer)
        {
            string timerKey = BuildKeyTimerKey(timer.Id);
            var timerTable = Timer.SerializeToHashtable(timer);
            var serializedTimer = MiniJSON.jsonEncode(timerTable);
            persistentStore.SetString(timerKey, serializedTimer);
            // Saves after each timer, and UpdateTimerIndex saves once more, so each written timer
            // costs two saves.
            persistentStore.Save();
            UpdateTimerIndex();
        }

        /// <summary>
        /// Removes expired timers if store is full
        /// </summary>
        private void CleanupExpiredTimers()
        {
            // For example, with MAXCount 100 and 101 timers, the first expired timer found
            // satisfies 101 - 1 <= 100 and the loop stops; with no expired timers nothing is
            // removed and the count stays above MAXCount.
            if (Count > MAXCount)
            {
                var expiredTimers = new List<Timer>();
                foreach (var timer in storedTimers.Values)
                {
                    if (timer.State == TimerState.Expired)
                        expiredTimers.Add(timer);
                    if (Count - expiredTimers.Count <= MAXCount)
                        break;
                }

                // Removal happens after the scan because changing storedTimers while enumerating
                // it would throw.
                foreach (var expiredTimer in expiredTimers)
                {
                    Remove(expiredTimer);
                }
            }
        }

        private void RetrieveTimersFromStore()
        {
            string timerIds = persistentStore.GetString(BuildKeyTimerIdsKey(), string.Empty);
            if (string.IsNullOrEmpty(timerIds))
                return;
            var ids = timerIds.Split(separator);
            foreach (var idString in ids)
            {
                // Throws FormatException if an index segment is not a number.
                var timerId = Convert.ToInt32(idString);
                // HasInStore decodes the entry once as a check and RetrieveFromStore decodes it
                // again; a missing entry or one that is not a JSON object is skipped, and a
                // repeated Id in the index makes Add throw.
                if (HasInStore(timerId))
                {
                    storedTimers.Add(timerId, RetrieveFromStore(timerId));
                }
            }
        }

        private bool HasInStore(int timerId)
        {
            string timerKey = BuildKeyTimerKey(timerId);
            if (persistentStore.HasKey(timerKey))
            {
                var timerTable = MiniJSON.jsonDecode(persistentStore.GetString(timerKey, string.Empty)) as Hashtable;
                if (timerTable != null)
                {
                    var timer = Timer.DeserializeFromHashtable(timerTable);
                    return timer != null;
                }
                return false;
            }
            return false;
        }

        private void RemoveFromStore(Timer timer)
        {
            var timerKey = BuildKeyTimerKey(timer.Id);
            persistentStore.DeleteKey(timerKey);
            UpdateTimerIndex();
        }

        private Timer RetrieveFromStore(int timerId)
        {
            var timerKey = BuildKeyTimerKey(timerId);
            var timerTable = MiniJSON.jsonDecode(persistentStore.GetString(timerKey, string.Empty)) as Hashtable;
            return Timer.DeserializeFromHashtable(timerTable);
        }

        private void UpdateTimerIndex()
        {
            // Timers with Ids 3 and 7 produce "3|7".
            var idString = string.Join(separator[0].ToString(), storedTimers.Select(e => e.Value.Id.ToString()).ToArray());
            persistentStore.SetString(BuildKeyTimerIdsKey(),idString);
            persistentStore.Save();    
        }

        private string BuildKeyTimerKey(int timerId)
        {
            // For store "activated" and Id 7 this gives "timerStore.activated.timer.7", so the
            // keys of differently named stores never collide.
            return string.Join(".", new [] { PERSISTENT_TIMER_STORE_KEY_NAME, name, "timer", timerId.ToString() });
        }

        private string BuildKeyTimerIdsKey()
        {
            // For store "activated" this gives "timerStore.activated.ids".
            return string.Join(".", new[] { PERSISTENT_TIMER_STORE_KEY_NAME, name, "ids" });
        }
    }
}
