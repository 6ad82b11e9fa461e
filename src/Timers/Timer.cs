using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Cynora.Behaviours;
using Cynora.Persistence;
using Cynora.Utils;
using UnityEngine;

namespace Cynora.Timers
{
    /// <summary>
    /// Countdown timer. Progress is kept as elapsedTime up to lastSavedDate, and that value is
    /// brought forward on every state change and every 0.1 s tick. Persisted copies therefore stay
    /// close to the live value.
    /// </summary>
    public class Timer
    {
        private const string LAST_USED_ID = "TimerStore.LastUsedId";
        private const string GAME_PAUSED_DATE = "TimerStore.GamePausedDate";
        private const string TIME_PAUSED = "TimeStore.TimePaused";
        private const string DATE_SERIALIZATION_FORMAT = "O";

        private IEnumerator timerStateCoroutine;
        private DateTime lastSavedDate;
        /// <summary>
        /// While Running, this holds only the seconds counted up to lastSavedDate. The live value
        /// adds the time from lastSavedDate to now.
        /// </summary>
        private float elapsedTime;

        private Timer(int id, float duration)
        {
            this.Id = id;
            this.TotalTime = duration;
            this.Data = new Dictionary<string, string>();
        }

        public int Id { get; private set; }

        // The start date or the timer
        public DateTime StartDate { get; private set; }

        // The category of the timer
        public TimerCategory Category { get; private set; }

        // The total time associated to the timer in seconds
        public float TotalTime { get; private set; }

        // The elapsed time of the time in seconds
        public float ElapsedTime
        {
            // Example: Running with elapsedTime 4 and lastSavedDate 1.5 s ago gives 5.5.
            get
            {
                float elapsedTime = 0f;
                switch (State)
                {
                    case TimerState.Ready:
                        elapsedTime = 0;
                        break;
                    case TimerState.Paused:
                    case TimerState.ForcePaused:
                        elapsedTime = this.elapsedTime;
                        break;
                    case TimerState.Running:
                        elapsedTime = this.elapsedTime + Convert.ToSingle((DateTime.Now - lastSavedDate).TotalSeconds);
                        break;
                    case TimerState.Expired:
                        elapsedTime = this.elapsedTime;
                        break;
                }

                return elapsedTime;
            }
        }

        // The current state of the timer
        public TimerState State { get; private set; }

        // The time remaining for the timer in seconds
        public float TimeRemaining { get { return Math.Max(TotalTime - elapsedTime, 0); } }

        // Any additional associated data to the timer
        public IDictionary<string, string> Data { get; set; }

        // Class methods
        /// <summary>
        /// Starts the timer. The timer starts running
        /// </summary>
        public void Start()
        {
            // Only a Ready timer starts. Start on any other state does nothing.
            if (State == TimerState.Ready)
            {
                this.StartDate = DateTime.Now;
                this.State = TimerState.Running;
                lastSavedDate = DateTime.Now;
                elapsedTime = 0;
                // 0.1 is the tick interval in seconds.
                this.StartTimerStateCoroutine(0.1f);
            }
        }

        /// <summary>
        /// Stops the current running timer. Timers cannot be resumed once stopped.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If a timer is stopped it is no longer marked Running and is marked Expired. Timer stop will
        /// be recognised by the TimerManager at the next update cycle which raises an event for times expired.
        /// </para>
        /// </remarks>
        public void Stop()
        {
            if (this.State == TimerState.Running)
            {
                elapsedTime += Convert.ToSingle((DateTime.Now - lastSavedDate).TotalSeconds);
            }
            this.State = TimerState.Expired;
            StopTimerStateCoroutine();
            // Clearing the reference makes a later StopTimerStateCoroutine do nothing.
            timerStateCoroutine = null;
        }

        /// <summary>
        /// Pauses the current running timer. A timer will only be able to be paused if it is currently marked
        /// as running.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The elapsed time will not be updated whilst the timer is paused, and the time spent paused is not
        /// counted. Resuming the timer will return it to running.
        /// </para>
        /// </remarks>
        public void Pause()
        {
            if (State == TimerState.Running)
            {
                State = TimerState.Paused;
                StopTimerStateCoroutine();
                // Example: elapsedTime 3 and lastSavedDate 2 s ago freezes the value at 5.
                elapsedTime += Convert.ToSingle((DateTime.Now - lastSavedDate).TotalSeconds);
                lastSavedDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Resumes a paused timer.
        /// </summary>
        /// <remarks>
        /// If the timer state is not paused then the timer will not do anything. If the timer is paused it will resume
        /// running and the time state will be updated by the TimerManager on the next update cycle.
        /// </remarks>
        public void Resume()
        {
            if (State == TimerState.Paused)
            {
                State = TimerState.Running;
                // Resetting lastSavedDate here leaves the paused interval out of the count.
                lastSavedDate = DateTime.Now;
                StartTimerStateCoroutine(0.1f);
            }
        }

        /// <summary>
        /// Pauses the running timer by force.
        /// </summary>
        /// <remarks>
        /// The TimerManager force pauses in-game timers when the app is paused.
        /// </remarks>
        public void ForcePause()
        {
            if (State == TimerState.Running)
            {
                State = TimerState.ForcePaused;
                StopTimerStateCoroutine();
                elapsedTime += Convert.ToSingle((DateTime.Now - lastSavedDate).TotalSeconds);
                lastSavedDate = DateTime.Now;
                StopTimerStateCoroutine();
            }
        }

        /// <summary>
        /// Resumes a timer stopped by force
        /// </summary>
        public void ForceResume()
        {
            // Running is accepted too, because timers loaded from the store as Running have no
            // tick coroutine until this starts one.
            if (State == TimerState.ForcePaused || State == TimerState.Running)
            {
                State = TimerState.Running;
                // Global timers count the time spent force-paused, including time the app was
                // closed, measured from the saved lastSavedDate. InGame timers do not count it.
                // Example: elapsedTime 4 and lastSavedDate 60 s ago gives 64 for Global and stays
                // 4 for InGame.
                if (Category == TimerCategory.Global)
                {
                    elapsedTime += Convert.ToSingle((DateTime.Now - lastSavedDate).TotalSeconds);
                }

                lastSavedDate = DateTime.Now;
                StartTimerStateCoroutine(0.1f);
            }
        }

        /// <summary>
        /// Builds a timer object from the provided parameters
        /// </summary>
        /// <returns>A timer object with the provided parameters.</returns>
        /// <param name="duration">Duration the time for the timer to expire.</param>
        /// <param name="category">Category The category of the current timer.</param>
        public static Timer BuildTimer(float duration, TimerCategory category)
        {
            // Ids come from a counter kept in the persistent store, so they stay distinct across
            // sessions.
            int id = GenerateId();
            Timer timer = new Timer(id, duration);
            timer.Category = category;
            // StartDate stays at its default value until Start is called.
            timer.State = TimerState.Ready;
            timer.elapsedTime = 0;
            return timer;
        }

        /// <summary>
        /// Serializes the timer to hashtable.
        /// </summary>
        /// <returns>The hashtable with all timer fields serialized to a primitive Type.</returns>
        /// <param name="timer">Timer.</param>
        public static Hashtable SerializeToHashtable(Timer timer)
        {
            Hashtable serializedTimer = new Hashtable();
            serializedTimer["id"] = timer.Id;
            serializedTimer["data"] = timer.Data.StringDictionaryToHashtable();
            // Enums are saved as ints, so reordering TimerCategory or TimerState members changes
            // the meaning of saved timers.
            serializedTimer["category"] = Convert.ToInt32(timer.Category);
            serializedTimer["state"] = Convert.ToInt32(timer.State);
            serializedTimer["totalTime"] = timer.TotalTime;
            // The raw field is saved rather than ElapsedTime. Together with lastSavedDate, this
            // lets time since the last save be recomputed after a reload.
            serializedTimer["elapsedTime"] = timer.elapsedTime;
            // The "O" format keeps full precision and DateTimeKind, so parsing with RoundtripKind
            // returns the same value.
            serializedTimer["startDate"] = timer.StartDate.ToString(DATE_SERIALIZATION_FORMAT);
            serializedTimer["lastSavedDate"] = timer.lastSavedDate.ToString(DATE_SERIALIZATION_FORMAT);
            return serializedTimer;
        }

        /// <summary>
        /// Deserializes a hashtable containing a serialized Timer object.
        /// </summary>
        /// <returns>A deserialized Timer object</returns>
        /// <param name="serializedTimer">The hashtable containing the time object.</param>
        public static Timer DeserializeFromHashtable(Hashtable serializedTimer)
        {
            int id = Convert.ToInt32(serializedTimer["id"]);
            float totalTime = Convert.ToSingle(serializedTimer["totalTime"]);
            Timer timer = new Timer(id, totalTime);
            timer.Data = (serializedTimer["data"] as Hashtable).HashtableToStringDictionary();
            timer.Category = (TimerCategory)Convert.ToInt32(serializedTimer["category"]);
            timer.elapsedTime = Convert.ToSingle(serializedTimer["elapsedTime"]);
            // The restored timer has no tick coroutine even when State is Running. ForceResume
            // starts one.
            timer.State = (TimerState)Convert.ToInt32(serializedTimer["state"]);
            timer.StartDate = DateTime.Parse(serializedTimer["startDate"] as string, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            timer.lastSavedDate = DateTime.Parse(serializedTimer["lastSavedDate"] as string, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

            return timer;
        }

        /// <summary>
        /// Generates a new unique timerId using the persistentstore.
        /// </summary>
        /// <returns>A new timer Id</returns>
        private static int GenerateId()
        {
            IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
            int newId = persistentStore.GetInt(LAST_USED_ID, 0);

            // The counter defaults to 0, so the first id is 1. Each new value is written back
            // before it is returned.
            ++newId;
            persistentStore.SetInt(LAST_USED_ID, newId);
            return newId;
        }

        private void StartTimerStateCoroutine(float duration)
        {
            timerStateCoroutine = SetTimerState(duration);
            // Timer is not a MonoBehaviour, so its coroutine runs on the shared
            // CoroutineScheduler.
            UnityPersistentSingleton<CoroutineScheduler>.Instance.StartCoroutine(timerStateCoroutine);
        }

        private void StopTimerStateCoroutine()
        {

            if (timerStateCoroutine != null)
            {
                UnityPersistentSingleton<CoroutineScheduler>.Instance.StopCoroutine(timerStateCoroutine);
            }
        }

        /// <summary>
        /// TimeRemaining reads the field, not ElapsedTime, so each tick is checked before it is
        /// brought forward. Expiry is noticed on the tick after the field reaches TotalTime, and
        /// Stop then leaves elapsedTime slightly above TotalTime.
        /// </summary>
        private IEnumerator SetTimerState(float duration)
        {
            while(true)
            {

                yield return new WaitForSeconds(duration);
                if(TimeRemaining <= 0)
                {
                    Stop();
                }
                else
                {
                    elapsedTime += Convert.ToSingle((DateTime.Now - lastSavedDate).TotalSeconds);
                    lastSavedDate = DateTime.Now;
                }
            }
        }
    }
}
