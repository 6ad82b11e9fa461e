/*
 * A persistent singleton that keeps the control sensitivity in the persistent store and caches it
 * in memory.
 */
using UnityEngine;

using Cynora.Behaviours;
using Cynora.Persistence;

namespace Cynora.ProjectZ 
{
	public class ControlSettings : UnityPersistentSingleton<ControlSettings>
	{
        private const string NORMALIZED_SENSITIVITY_KEY = "Settings.Controls.NormalizedSensitivity";
        private IPersistentStore persistentStore;
        /// <summary>
        /// -1 means not loaded yet. Any negative value makes GetSensitivity read the store again,
        /// falling back to 0.4.
        /// </summary>
        private float sensitivity = -1f;
		
		public ControlSettings ()
		{}

        protected override void Awake()
        {
            base.Awake();
            this.persistentStore = PersistentStoreFactory.GetPersistentStore();
        }

        public float GetSensitivity()
        {
            if (sensitivity < 0)
            {
                const float Default = 0.4f;
                sensitivity = persistentStore.GetFloat(NORMALIZED_SENSITIVITY_KEY, Default);
            }
            return sensitivity;
        }

        public void SetSensitivity(float sensitivity)
        {
            this.sensitivity = sensitivity;
            persistentStore.SetFloat(NORMALIZED_SENSITIVITY_KEY, sensitivity);
            // Every set is saved at once, so the value survives a restart.
            persistentStore.Save();
        }
    }
}
