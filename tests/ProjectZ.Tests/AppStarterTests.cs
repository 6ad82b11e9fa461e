/*
 * Compares what the first launch on a data folder grants with a later launch on the same folder,
 * by listening on the messenger. The first launch deposits 100 cash and 5 gold, announces the
 * first start, and goes to the motion comic's scene. Once the comic is marked as seen in the
 * persistent store, a relaunch only announces the start and goes to AppInitializer.
 */
using System.Collections.Generic;
using Cynora.Persistence;
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class AppStarterTests
    {
        private readonly List<string> heard = new List<string>();

        private void Listen()
        {
            Messenger.AddListener<uint>("OnInitialCashDeposited", amount => heard.Add("cash " + amount));
            Messenger.AddListener<uint>("OnInitialGoldDeposited", amount => heard.Add("gold " + amount));
            Messenger.AddListener("FirstTimeGameStarted", () => heard.Add("started"));
        }

        [Fact]
        public void TheFirstLaunchGrantsCashAndGoldOnceAndTheNextLaunchGoesToAppInitializer()
        {
            string data = Game.NewDataFolder();
            Game.Launch(data);
            // Listening must follow Launch, because Restart empties the messenger's event table
            // and would drop listeners added earlier.
            Listen();
            EngineHost.RunFor(0.5f);

            // The order is checked as well: cash, then gold, then the started event.
            Assert.Equal(new[] { "cash 100", "gold 5", "started" }, heard);
            Assert.Equal(100u, Wallet.Instance.Cash);
            Assert.Equal(5u, Wallet.Instance.Gold);
            Assert.Equal("MotionComic-Scene1", Application.loadedLevelName);

            // The comic's scene records the comic as seen; the next launch grants nothing.
            PersistentStoreFactory.GetPersistentStore().SetBool("MotionComic-Scene1", true);
            heard.Clear();
            Game.Launch(data);
            Listen();
            EngineHost.RunFor(0.5f);

            Assert.Equal(new[] { "started" }, heard);
            Assert.Equal(100u, Wallet.Instance.Cash);
            Assert.Equal(5u, Wallet.Instance.Gold);
            Assert.Equal("AppInitializer", Application.loadedLevelName);
        }
    }
}
