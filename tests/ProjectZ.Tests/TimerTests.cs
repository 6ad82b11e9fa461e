/*
 * Drives the timer manager through a launched game and checks the expiry events it raises. Each
 * test boots the game on a data folder through StartGame, which hooks TimerExpired into a shared
 * list. It then advances engine or real time and asserts on that list and on timer state.
 * Relaunching on the same folder checks what the timer store keeps across restarts.
 */
using System.Collections.Generic;
using Timer = Cynora.Timers.Timer;
using Cynora.Timers;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class TimerTests
    {
        private readonly List<TimerExpiredEventArgs> expired = new List<TimerExpiredEventArgs>();

        /// <summary>
        /// Runs the engine half a second after launch before reading TimerManager.Instance; the
        /// handler is attached before ReadyForCallbacks is set, so expiries reported once callbacks
        /// are on reach the list.
        /// </summary>
        private TimerManager StartGame(string data)
        {
            Game.Launch(data);
            EngineHost.RunFor(0.5f);
            TimerManager manager = TimerManager.Instance;
            manager.TimerExpired += (sender, e) => expired.Add(e);
            manager.ReadyForCallbacks = true;
            return manager;
        }

        [Fact]
        public void APausedAndResumedTimerExpiresOnceWithoutCountingThePause()
        {
            TimerManager manager = StartGame(Game.NewDataFolder());
            Timer timer = Timer.BuildTimer(1f, TimerCategory.InGame);
            manager.RegisterTimer(timer);

            timer.Start();
            EnergyTests.RunRealTime(0.3);
            timer.Pause();
            EnergyTests.RunRealTime(1.0);
            Assert.Equal(TimerState.Paused, timer.State);

            // Running time is 0.3 seconds before the pause; 0.3 more makes 0.6 with no expiry, and
            // 0.9 more makes 1.5, past the one-second length. Had the 1.0 paused seconds counted,
            // the timer would already have expired by the first check.
            timer.Resume();
            EnergyTests.RunRealTime(0.3);
            Assert.Empty(expired);
            EnergyTests.RunRealTime(0.9);
            Assert.Single(expired);
            Assert.Same(timer, expired[0].Timer);
            Assert.False(expired[0].IsUserForced);
            Assert.Equal(TimerState.Expired, timer.State);
        }

        [Fact]
        public void ATimerTheFullExpiredStoreDroppedIsClearedLikeTheOthers()
        {
            string data = Game.NewDataFolder();
            TimerManager manager = StartGame(data);
            var timers = new List<Timer>();
            // One more than the store keeps: the last expiry drops the oldest from the store.
            for (int i = 0; i < 101; i++)
            {
                Timer timer = Timer.BuildTimer(60f, TimerCategory.InGame);
                manager.RegisterTimer(timer);
                timer.Stop();
                timers.Add(timer);
            }
            // Stopping each 60-second timer expires it at once, so a short engine run yields all
            // 101 events.
            EngineHost.RunFor(0.2f);
            Assert.Equal(101, expired.Count);

            // Clears every timer, including the one dropped from the store; a relaunch on the same
            // folder must then find none.
            timers.ForEach(manager.ClearTimer);
            Assert.Empty(StartGame(data).GetAllTimers());
        }

        [Fact]
        public void AGlobalTimerThatRunsOutWhileClosedIsReportedOnceAfterTheRestart()
        {
            string data = Game.NewDataFolder();
            TimerManager manager = StartGame(data);
            Timer timer = Timer.BuildTimer(1f, TimerCategory.Global);
            timer.Data = new Dictionary<string, string> { { "TimerType", "Global" } };
            manager.RegisterTimer(timer);
            timer.Start();
            // The store saves its timers once a second.
            EngineHost.RunFor(1.2f);
            Assert.Empty(expired);

            // Real time passes the timer's one second while no game runs, so its expiry must come
            // from the saved state on the next launch.
            System.Threading.Thread.Sleep(1000);
            StartGame(data);
            EnergyTests.RunRealTime(0.3);
            Assert.Single(expired);
            Assert.Equal("Global", expired[0].Timer.Data["TimerType"]);
            Assert.False(expired[0].IsUserForced);

            // A second relaunch must not report the same expiry again.
            expired.Clear();
            StartGame(data);
            EnergyTests.RunRealTime(0.3);
            Assert.Empty(expired);
        }
    }
}
