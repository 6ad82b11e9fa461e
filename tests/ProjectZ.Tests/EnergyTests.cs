/*
 * Checks energy regeneration, its cap, the gold refill and the pause reminder. It relaunches on
 * one data folder after moving the stored time of the last regenerated unit back, which reproduces
 * time that passed while the game was closed. One unit returns per 900 seconds counted from that
 * stored time, both at launch and while frames run. The bar never goes past 10 units. RunRealTime
 * drives frames against the wall clock for timers that follow DateTime.Now; IAPTests uses it too.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Cynora.Notifications;
using Cynora.Persistence;
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class EnergyTests
    {
        /// <summary>
        /// Persistent-store key for the time of the last regenerated unit; a launch counts the
        /// units owed from this time.
        /// </summary>
        private const string LAST_UNIT_KEY = "energyManager.lastEnergyUnitGeneratedTime";

        private static EnergyManager StartGame(string data)
        {
            Game.Launch(data);
            EngineHost.RunFor(0.5f);
            return EnergyManager.Instance;
        }

        // As if the last unit had come that many seconds earlier (time that passed while closed).
        private static void MoveLastUnitBack(double seconds)
        {
            IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
            // With no stored time, the current time is the base, so the move back still produces
            // the requested offset.
            store.SetDate(LAST_UNIT_KEY, store.GetDate(LAST_UNIT_KEY, DateTime.Now).AddSeconds(-seconds));
        }

        // Runs frames until the given wall-clock time has passed.
        internal static void RunRealTime(double seconds)
        {
            // Each loop runs one frame and sleeps 5 ms, so DateTime.Now advances between frames
            // until the given seconds have passed.
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                EngineHost.Frame();
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void SpentEnergyComesBackOneUnitPer900SecondsAlsoWhileClosed()
        {
            string data = Game.NewDataFolder();
            EnergyManager energy = StartGame(data);
            Assert.Equal(10, energy.CurrentEnergyUnits);

            energy.ConsumeEnergy(3);
            Assert.Equal(7, energy.CurrentEnergyUnits);
            // Spending from a full bar starts the wait, so the next unit is due 900 s from now,
            // within a second.
            Assert.InRange((energy.NextEnergyUnitTime - DateTime.Now).TotalSeconds, 899, 900);

            // 2000 s while closed: two units, the third 700 s later.
            MoveLastUnitBack(2000);
            // 2000 = 2 × 900 + 200, so 7 becomes 9 and the third unit already has 200 of its 900
            // s.
            energy = StartGame(data);
            Assert.Equal(9, energy.CurrentEnergyUnits);
            Assert.InRange((energy.NextEnergyUnitTime - DateTime.Now).TotalSeconds, 699, 700);

            // The last unit comes while the game runs.
            MoveLastUnitBack(899);
            energy = StartGame(data);
            // Moving 899 s back leaves about a second before the tenth unit. After 1.5 s of real
            // frames the bar is full, and a full bar reports DateTime.MinValue as its next unit
            // time.
            RunRealTime(1.5);
            Assert.Equal(10, energy.CurrentEnergyUnits);
            Assert.Equal(DateTime.MinValue, energy.NextEnergyUnitTime);
        }

        [Fact]
        public void EnergyNeverPassesTheCap()
        {
            string data = Game.NewDataFolder();
            EnergyManager energy = StartGame(data);
            // Spending 12 from 10 stops at 0 rather than going negative.
            energy.ConsumeEnergy(12);
            Assert.Equal(0, energy.CurrentEnergyUnits);

            // Ten hours closed would give 40 units; a refill and a level-up fill it too.
            MoveLastUnitBack(36000);
            energy = StartGame(data);
            Assert.Equal(10, energy.CurrentEnergyUnits);
            // From 9, a refill of 5 stops at 10. Then from 6, the LevelUp event also brings the
            // bar back to exactly 10.
            energy.ConsumeEnergy(1);
            energy.RefillEnergy(5);
            Assert.Equal(10, energy.CurrentEnergyUnits);
            energy.ConsumeEnergy(4);
            Messenger.Broadcast("LevelUp");
            Assert.Equal(10, energy.CurrentEnergyUnits);
        }

        [Fact]
        public void SpendingFromAFullBarLongAfterTheLastUnitStartsAFreshWait()
        {
            string data = Game.NewDataFolder();
            StartGame(data);
            // The last unit's time is made an hour old while the bar is full. If that old time
            // counted after the spend, the relaunch would give back 3600 / 900 = 4 units and show
            // 10 instead of 7.
            MoveLastUnitBack(3600);

            EnergyManager energy = StartGame(data);
            energy.ConsumeEnergy(3);
            energy = StartGame(data);

            Assert.Equal(7, energy.CurrentEnergyUnits);
        }

        [Fact]
        public void ARefillCostsTenGoldAndIsRefusedWithLess()
        {
            StartGame(Game.NewDataFolder());
            // The starting 5 gold is refused. After adding 7, the 12 gold pays the refill and
            // leaves 2, so the refill costs 10.
            Assert.Equal(PurchaseAttemptResult.NotEnoughGold, PurchaseableManager.Instance.PurchaseEnergy());
            Assert.Equal(5u, Wallet.Instance.Gold);
            Wallet.Instance.DepositGold(7);
            Assert.Equal(PurchaseAttemptResult.Success, PurchaseableManager.Instance.PurchaseEnergy());
            Assert.Equal(2u, Wallet.Instance.Gold);
        }

        [Fact]
        public void PausingWithTheBarNotFullSchedulesTheFullBarReminderAndResumingCancelsIt()
        {
            Game.Launch(Game.NewDataFolder(), "UIScene");
            EngineHost.RunFor(0.1f);
            UserProfile.Instance.Name = "Ann";
            EnergyManager.Instance.ConsumeEnergy(3);

            // Pausing schedules the reminder, with its fire time set to the missing units times
            // 900 s from now: here 3 × 900 = 2700 s.
            EngineHost.ApplicationPause(true);
            // (Beside the retention reminders UIScene's notification scheduler keeps.)
            Notification reminder = Assert.Single(NotificationsManager.Instance.ScheduledNotifications, n => n.BodyText.Contains("stamina"));
            Assert.Equal("Ann, your stamina is now full! Let's hunt some zombies!", reminder.BodyText);
            int missing = EnergyManager.MAX_ENERGY_UNITS - EnergyManager.Instance.CurrentEnergyUnits;
            Assert.InRange((reminder.FireDate - DateTime.Now).TotalSeconds, missing * 900 - 1, missing * 900);
            // The reminder's text also reaches the Android scheduling call, not only the manager's
            // list.
            Assert.Contains(EngineHost.AndroidCalls, call => call.Contains("scheduleNotifications") && call.Contains("Ann, your stamina"));

            // Resuming takes the stamina reminder off the scheduled list.
            EngineHost.ApplicationPause(false);
            Assert.DoesNotContain(NotificationsManager.Instance.ScheduledNotifications, n => n.BodyText.Contains("stamina"));
        }
    }
}
