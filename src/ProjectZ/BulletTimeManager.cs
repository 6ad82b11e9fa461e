/*
 * Tracks two nested bullet time flags: active, switched by callers, and enabled, switched by
 * archer zoom messages only while active. Each transition broadcasts a message carrying the shared
 * config, and a repeated transition is logged and ignored without broadcasting. Deactivation first
 * disables, so subscribers get BulletTimeDisabled before BulletTimeDeactivated and enabled never
 * stays true once active is false. A MissionEnded message deactivates, so no mission ends with
 * bullet time left on. Both listeners are registered in the constructor, so a new instance starts
 * reacting as soon as it is built.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class BulletTimeManager
    {
        public BulletTimeManager(BulletTimeConfig config)
        {
            BulletTimeConfig = config;

            IsBulletTimeActive = false;
            IsBulletTimeEnabled = false;

            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
            Messenger.AddListener<bool>("ArcherZoomStateChanged", OnArcherZoom);
        }

        public BulletTimeConfig BulletTimeConfig { get; private set; }
        public bool IsBulletTimeActive { get; private set; }
        public bool IsBulletTimeEnabled { get; private set; }

        public void ActivateBulletTime()
        {
            if (IsBulletTimeActive)
            {
                Debug.Log("Attempt to activate BulletTime when it is already active");
                return;
            }

            IsBulletTimeActive = true;
            Messenger.Broadcast("BulletTimeActivated", BulletTimeConfig);
        }

        public void DeactivateBulletTime()
        {
            if (!IsBulletTimeActive)
            {
                Debug.Log("Attempt to deactivate BulletTime when it is not active");
                return;
            }

            // Disabling here keeps the rule that enabled implies active; without it, a zoomed
            // archer would keep the slowdown after deactivation.
            if (IsBulletTimeEnabled)
            {
                DisableBulletTime();
            }

            IsBulletTimeActive = false;
            Messenger.Broadcast("BulletTimeDeactivated", BulletTimeConfig);
        }

        private void EnableBulletTime()
        {
            if (IsBulletTimeEnabled)
            {
                Debug.Log("Attempt to enable BulletTime when it is already enabled");
                return;
            }

            IsBulletTimeEnabled = true;
            Messenger.Broadcast("BulletTimeEnabled", BulletTimeConfig);
        }

        private void DisableBulletTime()
        {
            if (!IsBulletTimeEnabled)
            {
                Debug.Log("Attempt to disable BulletTime when it is not enabled");
                return;
            }

            IsBulletTimeEnabled = false;
            Messenger.Broadcast("BulletTimeDisabled", BulletTimeConfig);
        }

        private void OnArcherZoom(bool zoom)
        {
            // Zoom changes while inactive are dropped, so zooming alone never enables bullet time;
            // a zoom that began before activation takes effect only at the next zoom message.
            if (!IsBulletTimeActive)
            {
                return;
            }

            if (zoom)
            {
                EnableBulletTime();
            }
            else
            {
                DisableBulletTime();
            }
        }

        /// <summary>
        /// Goes through DeactivateBulletTime so the disable-then-deactivate broadcast order also
        /// holds at mission end.
        /// </summary>
        private void OnMissionEnd(MissionEndEventArgs e)
        {
            if (IsBulletTimeActive)
            {
                DeactivateBulletTime();
            }
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<bool>("ArcherZoomStateChanged", OnArcherZoom);
        }
    }
}
