/*
 * Persistent singleton component that, in Awake, creates a fresh BulletTimeManager with the
 * default config and takes the fatal arrow and radar singletons, exposing all three as properties.
 */
using UnityEngine;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
    public class PowerupsManager : UnityPersistentSingleton<PowerupsManager>
    {
        #region Unity overrides

        protected override void Awake()
        {
            base.Awake();
            BulletTimeManager = new BulletTimeManager(BulletTimeConfig.DefaultConfig);
            // Reading Instance here builds the singleton if needed, which also subscribes it to
            // MissionEnded.
            FatalArrowManager = Cynora.ProjectZ.FatalArrowManager.Instance;
            RadarManager = Cynora.ProjectZ.RadarManager.Instance;
        }

        #endregion

        public BulletTimeManager BulletTimeManager { get; private set; }
        public FatalArrowManager FatalArrowManager { get; private set; }
        public RadarManager RadarManager { get; private set; }
    }
}
