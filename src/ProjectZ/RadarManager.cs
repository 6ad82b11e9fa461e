/*
 * Lazily created singleton holding whether the radar is active and which GameObject shows it.
 * Activation stores and shows the object the caller passes, deactivation hides that stored object,
 * and each broadcasts a message with no payload. A repeated call only logs. MissionEnded
 * deactivates, but only after Instance has been read once, since the listener is added in the
 * constructor.
 */
using UnityEngine;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
    public class RadarManager
    {
        private GameObject radarObject;

        private RadarManager()
        {
            IsActive = false;
            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
        }

        #region Singleton implementation

        private static RadarManager instance = null;

        public static RadarManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RadarManager();
                }
                return instance;
            }
        }

        #endregion

        public bool IsActive { get; private set; }

        /// <summary>
        /// radarObject must not be null: SetActive would throw after IsActive is already true,
        /// leaving the flag set with no object shown.
        /// </summary>
        public void ActivateRadar(GameObject radarObject)
        {
            if (IsActive)
            {
                Debug.Log("Attempt to acticate radar when it is already active");
                return;
            }
            IsActive = true;
            this.radarObject = radarObject;
            this.radarObject.SetActive(true);
            Messenger.Broadcast("RadarActivated");
        }

        public void DeactivateRadar()
        {
            if (!IsActive)
            {
                Debug.Log("Attempt to deactivate radar when it is not active");
                return;
            }
            IsActive = false;
            // Hides the object stored at activation, so that object must still exist when this
            // runs.
            radarObject.SetActive(false);
            Messenger.Broadcast("RadarDeactivated");
        }

        private GameObject GetRadarObj()
        {
            return UnityPersistentSingleton<UIRootController>.Instance.transform.FindChildWithTagRecursively(Tags.Radar).gameObject;
        }

        private void OnMissionEnd(MissionEndEventArgs e)
        {
            if (IsActive)
            {
                DeactivateRadar();
            }
        }
    }
}
