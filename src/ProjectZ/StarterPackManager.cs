/*
 * Lazily created singleton that tracks the starter pack through the InActive, Active and Expired
 * states, persisting the state as an int under a key built from the pack id. ActivateStarterPack
 * starts a TimerManager timer tagged with that id. TimeRemainig finds the timer by the same tag,
 * and OnTimerExpired uses the tag to mark the pack Expired. The pack's duration comes from the
 * LimitedDurationPack found in IAPManager's assets when the manager is constructed.
 */
namespace Cynora.ProjectZ
{
    using Cynora.Behaviours;
    using Cynora.Persistence;
    using Cynora.ProjectZ.IAP;
    using Cynora.Timers;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class StarterPackManager
    {
        private static StarterPackManager instance;

        private IPersistentStore persistentStore;

        private LimitedDurationPack starterPack;

        /// <summary>
        /// Private, so Instance is the only way in. The first access needs TimerManager and
        /// IAPManager to exist, since this constructor uses both.
        /// </summary>
        private StarterPackManager()
        {
            persistentStore = PersistentStoreFactory.GetPersistentStore();

            Messenger.AddListener("StarterPackPurchased", OnStarterPackPurchased);

            // The expiry handler is attached before ReadyForCallbacks is set to true.
            UnityPersistentSingleton<TimerManager>.Instance.TimerExpired += OnTimerExpired;
            UnityPersistentSingleton<TimerManager>.Instance.ReadyForCallbacks = true;

            State = GetPackStateFromStore();

            // Writing the state back at once makes the key exist from the first run, with InActive
            // as the default.
            SaveStateToStore();

            starterPack = GetStarterPack();
        }

        public static StarterPackManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StarterPackManager();
                }

                return instance;
            }
        }

        public StarterPackState State { get; private set; }

        public float TimeRemainig
        {
            get
            {
                // Only an Active pack has a timer. Other states report 0 seconds.
                if(State == StarterPackState.Active)
                {
                    Timer starterPackTimer = GetStarterPackTimer();
                    return starterPackTimer.TimeRemaining;
                }
                else
                {
                    return 0;
                }
            }
        }

        public void ActivateStarterPack()
        {
            // Activation only moves InActive to Active. Repeat calls, and calls after expiry, do
            // nothing.
            if (State == StarterPackState.InActive)
            {
                // A LimitDuration of 48 hours becomes 172800 seconds for the timer.
                float duration = Convert.ToSingle(starterPack.LimitDuration.TotalSeconds);
                Timer  starterPackTimer = Timer.BuildTimer(duration, TimerCategory.InGame);

                IDictionary<string, string> data = new Dictionary<string, string>();
                // This id tag is how GetStarterPackTimer and OnTimerExpired later tell the starter
                // pack's timer apart from other timers.
                data.Add("id", LimitedPackType.StarterPack.Id);

                starterPackTimer.Data = data;

                UnityPersistentSingleton<TimerManager>.Instance.RegisterTimer(starterPackTimer);
                starterPackTimer.Start();

                State = StarterPackState.Active;
                // State is persisted before StarterPackActivated is broadcast.
                SaveStateToStore();

                Messenger.Broadcast("StarterPackActivated");
            }
        }

        public LimitedDurationPack GetStarterPack()
        {
            List<LimitedDurationPack> limitedDurationPacks = UnityPersistentSingleton<IAPManager>.Instance.Assets.LimitedDurationPacks;

            // List.Find returns null when no pack carries the starter id.
            LimitedDurationPack starterPack = limitedDurationPacks.Find(

                item =>
                {
                    return item.Id.Equals(LimitedPackType.StarterPack.Id);
                }
            );

            return starterPack;
        }

        private StarterPackState GetPackStateFromStore()
        {
            StarterPackState storedState;

            if (!persistentStore.HasKey(BuildKeyForStarterPack(LimitedPackType.StarterPack.Id)))
            {
                storedState = StarterPackState.InActive;
            }
            else
            {
                // The stored int is cast straight to the enum.
                storedState = (StarterPackState)persistentStore.GetInt(BuildKeyForStarterPack(LimitedPackType.StarterPack.Id), 0);
            }

            return storedState;
        }

        private void SaveStateToStore()
        {
            this.persistentStore.SetInt(BuildKeyForStarterPack(LimitedPackType.StarterPack.Id), (int)State);
        }

        private string BuildKeyForStarterPack(string id)
        {
            // For the starter pack, this builds "starter-pack-1.StaterPackState".
            return string.Join(".", new string[] { id, "StaterPackState" });
        }

        private Timer GetStarterPackTimer()
        {
            ReadOnlyCollection<Timer> activeTimers = UnityPersistentSingleton<TimerManager>.Instance.GetAllTimers();

            IDictionary<string, string> data = new Dictionary<string, string>();

            foreach (Timer t in activeTimers)
            {
                data = t.Data;
                // Data values are strings, so == compares their contents. The first matching timer
                // is returned, or null if none matches.
                if (data != null && data.ContainsKey("id") && data["id"] == LimitedPackType.StarterPack.Id)
                {
                    return t;
                }
            }

            return null;
        }

        private void OnTimerExpired(TimerManager timerManager, TimerExpiredEventArgs e)
        {
            IDictionary<string, string> data = new Dictionary<string, string>();
            data = e.Timer.Data;
            // Timers without the starter id are ignored. A match marks the pack Expired, persists
            // that state and broadcasts StarterPackExpired.
            if (data != null && data.ContainsKey("id") && data["id"] == LimitedPackType.StarterPack.Id)
            {
                State = StarterPackState.Expired;
                SaveStateToStore();
                Messenger.Broadcast("StarterPackExpired");
            }
        }

        private void OnStarterPackPurchased()
        {

        }
    }

}
