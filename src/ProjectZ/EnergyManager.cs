/*
 * Keeps a persistent energy meter, capped at MAX_ENERGY_UNITS, that regains one unit every fifteen
 * minutes, including time that passed while the app was closed or paused. Units and the time of
 * the last generated unit are cached in fields and saved to the persistent store when they change.
 * On wake and on resume, elapsed time is turned into units, and a coroutine then counts down to
 * each later unit. On pause the coroutine stops and a local notification is scheduled for the
 * moment the meter would be full; wake and resume cancel it again.
 */
using Cynora.Behaviours;
using Cynora.Persistence;
using System;
using System.Collections.Generic;
using System.Collections;
using Cynora.Notifications;
using Cynora.Utils;

namespace Cynora.ProjectZ
{
    public class EnergyManager : UnityPersistentSingleton<EnergyManager>
    {
        /// <summary>
        /// Also the starting amount on a fresh install, used when nothing is stored yet.
        /// </summary>
        public const int MAX_ENERGY_UNITS = 10;

        // time between units in seconds
        private const int DELAY_IN_ENERGY_UNITS_GENERATION = 900;

        private const string CURRENT_ENERGY_UNITS_KEY = "energyManager.currentEnergyUnits"; // int
        private const string LAST_ENERGY_UNIT_GENERATED_TIME_KEY = "energyManager.lastEnergyUnitGeneratedTime"; // DateTime
        private const string REFILL_MESSAGE = "Your stamina is now full! Let's hunt some zombies!";
        private const string NOTIFICATION_MARKER = "EnergyManagerMarker";

        private IPersistentStore persistentStore;

        // The good persistence API library automatically caches the value of the variable and writes values to
        // device, only where neccesary. Since the variable lastEnenrgyUnitGeneratedTime is set to update unnecessarily,
        // a caching member variable is used to track changes and save to device when appriopriate.
        private DateTime lastEnergyUnitGeneratedTime = DateTime.MinValue;

        // Also caching the energy units to prevent consecutive reads from device. Would be nicer if put-get is not
        // done consecutively for the energy units.
        private int currentEnergyUnits = -1;

        protected override void Awake()
        {
            base.Awake();
            // The store must be set before Init, because Init reads the cached properties, which
            // load from it.
            persistentStore = PersistentStoreFactory.GetPersistentStore();

            Init();

            Messenger.AddListener("LevelUp", OnLevelUp);
            Messenger.AddListener("AppPausing", OnAppPausing);
            Messenger.AddListener("AppResuming", OnAppResuming);

            // Cancels notifications left from an earlier pause, since the meter has just been
            // recomputed from elapsed time.
            ClearRefillNotification();
        }

        public int CurrentEnergyUnits
        {
            get
            {
                // -1 marks the cache as not loaded yet; with nothing stored, the meter reads as
                // full.
                if (currentEnergyUnits == -1)
                {
                    currentEnergyUnits = persistentStore.GetInt(CURRENT_ENERGY_UNITS_KEY, MAX_ENERGY_UNITS);
                }

                return currentEnergyUnits;
            }

            private set 
            {
                // Every set writes and saves at once, so the new value survives the app being
                // killed.
                currentEnergyUnits = value;            
                persistentStore.SetInt(CURRENT_ENERGY_UNITS_KEY, currentEnergyUnits);
                persistentStore.Save();                
            }
        }

        /// <summary>
        /// Moment the running timer grants its next unit; set back to DateTime.MinValue when the
        /// timer ends with a full meter, and it is also DateTime.MinValue before any timer has run.
        /// </summary>
        public DateTime NextEnergyUnitTime { get; private set; }

        private DateTime LastEnergyUnitGeneratedTime
        {
            get 
            {
                // DateTime.MinValue marks the cache as not loaded. With no stored value, the
                // setter stores the current time, so a fresh install counts from its first read.
                if (lastEnergyUnitGeneratedTime == DateTime.MinValue)
                {
                    if (!persistentStore.HasKey(LAST_ENERGY_UNIT_GENERATED_TIME_KEY))
                    {                        
                        LastEnergyUnitGeneratedTime = DateTime.Now;
                    }
                    else
                    {                        
                        lastEnergyUnitGeneratedTime = persistentStore.GetDate(LAST_ENERGY_UNIT_GENERATED_TIME_KEY, default(DateTime));
                    }
                }

                return lastEnergyUnitGeneratedTime;
            }                

            set 
            {
                // Skips the write and Save when the value is unchanged.
                if (lastEnergyUnitGeneratedTime != value)
                {
                    lastEnergyUnitGeneratedTime = value;
                    persistentStore.SetDate(LAST_ENERGY_UNIT_GENERATED_TIME_KEY, lastEnergyUnitGeneratedTime);
                    persistentStore.Save();
                }
            }
        }

        /// <summary>
        /// Defaults to a full meter; GenerateEnergy caps the total and moves the generation
        /// baseline to now.
        /// </summary>
        public void RefillEnergy(int energyUnits = MAX_ENERGY_UNITS)
        {
            GenerateEnergy(energyUnits);
        }

        public void ConsumeEnergy(int amount)
        {
            if (CurrentEnergyUnits == MAX_ENERGY_UNITS)
            {
                // Timer will now be started from current moment, stopping the current one,
                // which probably was for some time before; the saved baseline moves with it, so
                // the time spent full is not counted after a restart or resume.
                LastEnergyUnitGeneratedTime = DateTime.Now;
                StopCoroutine("EnergyGenerationTimer");
                StartCoroutine("EnergyGenerationTimer", DELAY_IN_ENERGY_UNITS_GENERATION);
            }

            // Clamped at zero, while the broadcast delta is always -amount: 2 units minus 5 stores
            // 0 and reports -5.
            CurrentEnergyUnits = Math.Max(0, CurrentEnergyUnits - amount);
            Messenger.Broadcast<int, int>("EnergyChanged", CurrentEnergyUnits, -amount);
        }

        private void GenerateEnergy(int amount)
        {
            // Clamped to the cap: 8 + 5 stores 10, and the broadcast reports +5.
            CurrentEnergyUnits = Math.Min(MAX_ENERGY_UNITS, CurrentEnergyUnits + amount);

            // Moving the baseline makes the next offline catch-up count from this moment.
            LastEnergyUnitGeneratedTime = DateTime.Now;

            Messenger.Broadcast<int, int>("EnergyChanged", CurrentEnergyUnits, amount);
        }

        private void Init()
        {            
            UpdateEnergyUnitsForLostTime();
        }

        private void UpdateEnergyUnitsForLostTime()
        {
            // Example: the last unit came 2000 s ago, so totalSeconds is 2000, unitsGenerated is
            // 2000 / 900 = 2, and delayForNextUnit is 900 - 200 = 700, so two units are added and
            // the timer fires in 700 s.
            TimeSpan ts = DateTime.Now - LastEnergyUnitGeneratedTime;

            // Convert.ToInt32 rounds the seconds to the nearest whole number.
            int totalSeconds = Convert.ToInt32(ts.TotalSeconds);
            int unitsGenerated = totalSeconds / DELAY_IN_ENERGY_UNITS_GENERATION;
            int delayForNextUnit = DELAY_IN_ENERGY_UNITS_GENERATION - (totalSeconds % DELAY_IN_ENERGY_UNITS_GENERATION);

            // Skipped when full, so the baseline does not move while the meter stays full.
            if (unitsGenerated > 0 && CurrentEnergyUnits != MAX_ENERGY_UNITS)
            {
                // Adds no more than the missing units: 4 earned with 8 stored adds only 2.
                GenerateEnergy(Math.Min(unitsGenerated, MAX_ENERGY_UNITS - CurrentEnergyUnits));
            }

            // When full, no timer starts here; ConsumeEnergy starts one when energy first drops
            // below the cap.
            if (CurrentEnergyUnits != MAX_ENERGY_UNITS)
            {
                // Started by name so that StopCoroutine with the same string can stop it on pause
                // or on consume.
                StartCoroutine("EnergyGenerationTimer", delayForNextUnit);
            }
        }

        private void OnLevelUp()
        {
            RefillEnergy();
        }

        #region Local Notification

        private void SetupRefillNotification()
        {
            // No notification is needed when the meter is already full.
            if (CurrentEnergyUnits == MAX_ENERGY_UNITS) return;

            int unitsNeeded = MAX_ENERGY_UNITS - CurrentEnergyUnits;
            // The pending unit arrives at NextEnergyUnitTime and each further unit takes one more
            // interval: with 7 units, unitsNeeded is 3 and the trigger is NextEnergyUnitTime +
            // 1800 s.
            DateTime triggerTime = NextEnergyUnitTime.AddSeconds(DELAY_IN_ENERGY_UNITS_GENERATION * (unitsNeeded - 1));

            string message = Localization.Get(REFILL_MESSAGE);
            if (UserProfile.Instance.IsNameAvailable)
            {
                // Prefixes the player's name and lowercases the message's first letter, giving
                // "<name>, your stamina is now full!...".
                message = UserProfile.Instance.Name + ", " + Char.ToLowerInvariant(message[0]) + message.Substring(1);
            }
            Notification notification = Notification.BuildNotification(message, triggerTime);
            // Marking as local and using to clear when app resumes
            notification.LocalData = new Dictionary<string, string> { { NOTIFICATION_MARKER, "true" } };
            NotificationsManager.Instance.ScheduleNotification(notification);
        }

        private void ClearRefillNotification()
        {
            NotificationsManager notificationManager = NotificationsManager.Instance;
            foreach (Notification notification in notificationManager.ScheduledNotifications)
            {
                // Only notifications that carry the marker are cancelled; others stay scheduled.
                if (notification.LocalData != null && notification.LocalData.ContainsKey(NOTIFICATION_MARKER))
                {
                    notificationManager.CancelScheduledNotification(notification);
                }
            }
        }

        #endregion

        private void OnAppPausing()
        {
            SetupRefillNotification();
            // With the timer stopped, the paused time is counted on resume by
            // UpdateEnergyUnitsForLostTime from the saved baseline.
            StopCoroutine("EnergyGenerationTimer");
        }

        private void OnAppResuming()
        {
            // Adds the units earned while paused and restarts the timer if the meter is not full.
            UpdateEnergyUnitsForLostTime();

            ClearRefillNotification();
        }

        private IEnumerator EnergyGenerationTimer(int delayForNextUnit)
        {
            bool firstUnit = true;

            do
            {
                // The first wait uses the remainder passed in; every later wait is one full
                // interval.
                int delay = firstUnit ? delayForNextUnit : DELAY_IN_ENERGY_UNITS_GENERATION;
                NextEnergyUnitTime = DateTime.Now.AddSeconds(delay);
                firstUnit = false;

                // Checks the clock once per frame until the target time has passed.
                while (DateTime.Compare(DateTime.Now, NextEnergyUnitTime) < 0)
                {
                    yield return null;
                }

                // Checked again because a refill or level-up can fill the meter during the wait.
                if (CurrentEnergyUnits < MAX_ENERGY_UNITS)
                {
                    GenerateEnergy(1);
                }
            }
            while (CurrentEnergyUnits < MAX_ENERGY_UNITS);
            
            // Tells readers that no unit is pending.
            NextEnergyUnitTime = DateTime.MinValue;
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener("AppPausing", OnAppPausing);
            Messenger.RemoveListener("AppResuming", OnAppResuming);
            Messenger.RemoveListener("LevelUp", OnLevelUp);
        }
    }
}
