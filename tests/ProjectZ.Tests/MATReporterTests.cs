/*
 * Marks the first comic scene as seen in a fresh store, then checks that MATReporter makes no MAT
 * call until a frame runs, after which it initialises, flags an existing user and measures the
 * session, in that order.
 */
using Cynora.Persistence;
using Cynora.ProjectZ;
using MATSDK;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class MATReporterTests
    {
        [Fact]
        public void AfterTheFirstFrameMATReporterMeasuresTheSessionOfAUserWhoSawTheComicAsExisting()
        {
            Game.Restart(Game.NewDataFolder());
            PersistentStoreFactory.GetPersistentStore().SetBool("MotionComic-Scene1", true);

            new GameObject().AddComponent<MATReporter>();
            Assert.Empty(MATBinding.Log.Calls);
            EngineHost.RunFor(0.1f);

            Assert.Equal(new[] { "MATBinding.Init YOUR_MAT_ADVERTISER_ID YOUR_MAT_CONVERSION_KEY", "MATBinding.SetExistingUser True", "MATBinding.MeasureSession" },
                MATBinding.Log.Calls);
        }
    }
}
