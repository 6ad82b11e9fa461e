/*
 * Initializes the MAT SDK and measures a session at startup, outside debug builds only, and marks
 * returning users as existing.
 */
using System.Collections;
using UnityEngine;
using Cynora.Behaviours;
using MATSDK;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
    public class MATReporter : MonoBehaviour
    {
        private static string PROD_ADVERTISING_ID = "YOUR_MAT_ADVERTISER_ID";
        private static string PROD_CONVERSION_KEY = "YOUR_MAT_CONVERSION_KEY";

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        private IEnumerator Start()
        {
            // Waits one frame so that AppInfo is read after other objects have started.
            yield return new WaitForEndOfFrame();

            if (!UnityPersistentSingleton<AppInfo>.Instance.IsDebug)
            {
                MATBinding.Init(PROD_ADVERTISING_ID, PROD_CONVERSION_KEY);

                if (IsExistingUser())
                {
                    MATBinding.SetExistingUser(true);
                }
                MATBinding.MeasureSession();
            }
        }

        private static bool IsExistingUser()
        {
            IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
            // A user counts as existing when this key is already present in the persistent store.
            return persistentStore.HasKey("MotionComic-Scene1");
        }
    }
}
