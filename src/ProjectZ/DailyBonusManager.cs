/*
 * A lazy singleton that runs the daily bonus cycle. On creation it reads the bonus table and reset
 * day from a JSON resource, and the last claim time from the persistent store. A bonus is
 * available once a full day has passed since the last claim. Claiming stores the time and the
 * claimed day; the next bonus is for the following day, wrapping to day 1 after the reset day.
 */
using System;
using System.Collections;
using System.Globalization;

using UnityEngine;

using Cynora.Persistence;

namespace Cynora.ProjectZ
{
	public class DailyBonusManager
	{
        private const string DAILY_BONUS_FILE_PATH = "Data/Bonus/DailyBonus";
        private const string LAST_BONUS_CLAIMED_KEY = "Cynora.ProjectZ.DailyBonus.LastBonusClaimed";
        private const string CURRENT_DAY_KEY = "Cynora.ProjectZ.DailyBonus.CurrentDay";
        private const string DATE_SERIALIZATION_FORMAT = "O";
        private const int DEFAULT_RESET_DAY = 30;

        private DateTime lastBonusClaimed;
        private int resetDay;
        private ArrayList bonusData;

		private DailyBonusManager () {
            Initialize();
		}

        private static DailyBonusManager instance = null;
        /// <summary>
        /// Created on first access, which also loads the JSON resource.
        /// </summary>
        public static DailyBonusManager Instance
        {
            get {
                if (instance == null)
                    instance = new DailyBonusManager();

                return instance;
            }
        }

        public event Action<DailyBonus> BonusClaimed;

        public int ResetDay
        {
            get
            {
                return resetDay;
            }
        }

        public bool IsBonusAvailable()
        {
            // TimeSpan.Days counts whole days, so 23 h 59 min gives 0 and 24 h gives 1. With no
            // stored claim, lastBonusClaimed is DateTime.MinValue and the bonus is available.
            TimeSpan timeSpan = DateTime.Now.Subtract(lastBonusClaimed);
            return (timeSpan.Days >= 1);
        }

        public DailyBonus GetCurrentBonus()
        {
            int currentDay = GetCurrentDay();
            // Example: a stored day of 3 gives current day 4, which reads bonusData[3].
            return GetBonusForDay(currentDay);
        }

        public DailyBonus GetBonusForDay(int day)
        {
            // Days are 1-based, while the list is 0-based. A day past the end of the list throws.
            Bonus bonus = new Bonus(bonusData[day - 1] as Hashtable);
            return new DailyBonus(day, bonus);
        }

        public TimeSpan GetTimeLeftForNextBonus()
        {
            // The result is negative when the bonus is already available.
            DateTime nextBonusDate = lastBonusClaimed.AddDays(1);
            TimeSpan timeLeft = nextBonusDate - DateTime.Now;
            return timeLeft;
        }

        /// <summary>
        /// The claim time and day are stored before listeners run, so a handler that calls
        /// IsBonusAvailable gets false.
        /// </summary>
        public void ClaimBonus (DailyBonus bonus)
        {
            lastBonusClaimed = UpdateLastClaimedBonus();
            SaveCurrentDay(bonus.Day);
            RaiseBonusClaimed(bonus);
        }

        private void RaiseBonusClaimed(DailyBonus bonus)
        {
            if (BonusClaimed != null)
                BonusClaimed(bonus);
        }

        private void Initialize()
        {
            TextAsset asset = Resources.Load<TextAsset>(DAILY_BONUS_FILE_PATH);
            // The casts expect a top-level JSON object holding a bonus array and resetDay.
            Hashtable data = MiniJSON.jsonDecode(asset.text) as Hashtable;
            bonusData = GetBonusData(data);
            resetDay = GetResetDay(data);
            lastBonusClaimed = GetLastBonusClaimed();
        }

        private ArrayList GetBonusData(Hashtable data)
        {
            if (data != null)
            {
                bonusData = data["bonus"] as ArrayList;

                if (bonusData != null)
                    return bonusData;
            }
            return null;
        }

        private int GetResetDay(Hashtable data)
        {
            if (data != null)
            {
                resetDay = System.Convert.ToInt32(data["resetDay"]);
                return resetDay;
            }
            // Without data, the default of 30 applies. With data but no resetDay, Convert.ToInt32
            // of null gives 0.
            return DEFAULT_RESET_DAY;
        }

        private DateTime GetLastBonusClaimed()
        {
            IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();

            if (persistentStore.HasKey(LAST_BONUS_CLAIMED_KEY))
            {
                string lastBonusAsString = persistentStore.GetString(LAST_BONUS_CLAIMED_KEY, string.Empty);
                // The round-trip parse reads back the O-format string written by
                // UpdateLastClaimedBonus and keeps its DateTimeKind.
                DateTime lastBonus = DateTime.Parse(lastBonusAsString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

                return lastBonus;
            }
            return DateTime.MinValue;
        }

        private int GetCurrentDay()
        {
            IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();

            if (persistentStore.HasKey(CURRENT_DAY_KEY))
            {
                int day = persistentStore.GetInt(CURRENT_DAY_KEY, 0);
                ++day;
                return day;
            }
            return 1;
        }

        private DateTime UpdateLastClaimedBonus()
        {
            DateTime currentTime = DateTime.Now;
            IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
            persistentStore.SetString(LAST_BONUS_CLAIMED_KEY, currentTime.ToString(DATE_SERIALIZATION_FORMAT));

            return currentTime;
        }

        private void SaveCurrentDay(int currentDay)
        {
            IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
            // With resetDay 30, claiming day 30 stores 0, so the next current day is 1. Other days
            // are stored as they are.
            if (currentDay == resetDay)
                currentDay = 0;
            persistentStore.SetInt(CURRENT_DAY_KEY, currentDay);
        }
	}
}
