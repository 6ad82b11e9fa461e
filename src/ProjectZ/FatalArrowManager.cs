/*
 * Lazily created singleton holding whether the fatal arrow is active. Activation and deactivation
 * each flip the flag and broadcast a message with no payload, while a repeated call only logs. The
 * MissionEnded listener is added in the private constructor, so mission end clears the flag only
 * once Instance has been read at least once.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class FatalArrowManager
    {
        private FatalArrowManager()
        {
            IsActive = false;

            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
        }

        #region Singleton implementation

        private static FatalArrowManager instance = null;

        /// <summary>
        /// The first read builds the instance and with it subscribes to MissionEnded.
        /// </summary>
        public static FatalArrowManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FatalArrowManager();
                }
                return instance;
            }
        }

        #endregion

        public bool IsActive { get; private set; }

        public void ActivateFatalArrow()
        {
            if (IsActive)
            {
                Debug.Log("Attempt to acticate fatal arrow when it is already active");
                return;
            }
            IsActive = true;
            Messenger.Broadcast("FatalArrowActivated");
        }

        public void DeactivateFatalArrow()
        {
            if (!IsActive)
            {
                Debug.Log("Attempt to deactivate fatal arrow when it is not active");
                return;
            }
            IsActive = false;
            Messenger.Broadcast("FatalArrowDeactivated");
        }

        private void OnMissionEnd(MissionEndEventArgs e)
        {
            if (IsActive)
            {
                DeactivateFatalArrow();
            }
        }
    }
}
