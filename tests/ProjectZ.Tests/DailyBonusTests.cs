/*
 * Claims the first daily bonus and follows the wait for the next one across launches on one data
 * folder. A claim raises BonusClaimed with the very same bonus object; day 1 pays 100 cash and
 * leaves almost 24 hours to wait. Setting the stored last-claim time a day back makes the next
 * launch offer day 2.
 */
using System;
using System.Globalization;
using Cynora.Persistence;
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class DailyBonusTests
    {
        private const string LAST_CLAIMED_KEY = "Cynora.ProjectZ.DailyBonus.LastBonusClaimed";

        [Fact]
        public void TheBonusIsClaimedOnceADayAndTheNextDayBringsTheNextBonus()
        {
            string data = Game.NewDataFolder();
            Game.Launch(data);
            EngineHost.RunFor(0.5f);
            DailyBonus claimed = null;
            // The handler is subscribed after the launch, on that launch's manager instance.
            DailyBonusManager.Instance.BonusClaimed += bonus => claimed = bonus;

            Assert.True(DailyBonusManager.Instance.IsBonusAvailable());
            DailyBonus first = DailyBonusManager.Instance.GetCurrentBonus();
            DailyBonusManager.Instance.ClaimBonus(first);

            Assert.Same(first, claimed);
            Assert.Equal(1, first.Day);
            Assert.Equal(100, first.Bonus.GetAmountOfBonus(BonusType.Cash));
            Assert.False(DailyBonusManager.Instance.IsBonusAvailable());
            Assert.InRange(DailyBonusManager.Instance.GetTimeLeftForNextBonus().TotalHours, 23.9, 24);

            // A restart still waits; a day after the claim the next day's bonus is available.
            Game.Launch(data);
            Assert.False(DailyBonusManager.Instance.IsBonusAvailable());
            // The round-trip format with the invariant culture keeps the stored time independent
            // of the machine's culture settings.
            PersistentStoreFactory.GetPersistentStore().SetString(LAST_CLAIMED_KEY, DateTime.Now.AddDays(-1).ToString("O", CultureInfo.InvariantCulture));
            Game.Launch(data);
            Assert.True(DailyBonusManager.Instance.IsBonusAvailable());
            Assert.Equal(2, DailyBonusManager.Instance.GetCurrentBonus().Day);
        }
    }
}
