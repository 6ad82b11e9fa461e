/*
 * Handles the "notify me" button that asks for push notifications. It keeps a persisted permission
 * flag under the same key the main menu alert writes. On click it registers or, if the user
 * allowed notifications but the device has them off, shows an alert pointing to the device
 * settings. The button hides itself when registration succeeds, and on app resume it shows or
 * hides depending on whether notifications are enabled.
 */
using UnityEngine;
using System.Collections;
using Cynora.Persistence;
using Cynora.PushNotifications;
using Cynora.GUI.AlertView;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
    public class UINotifyMeButtonController : MonoBehaviour
    {
        #region Unity Callbacks

        private IPersistentStore persistentStore;

        void OnEnable()
        {
            // Paired with the removal in OnDisable, so the handler is attached only while the
            // button is enabled.
            UnityPersistentSingleton<PushNotificationManager>.Instance.RegistrationSuccess += OnPushNotificationRegistrationSuccess;
            persistentStore = PersistentStoreFactory.GetPersistentStore();
        }

        void Start()
        {
            Messenger.AddListener("AppResuming", OnAppResumed);
        }
        /// <summary>
        /// No stored key means this is the first request, so it stores true and registers. A stored
        /// false registers again, and the success handler later stores true. A stored true with
        /// notifications off shows the settings alert. A stored true with notifications on does
        /// nothing.
        /// </summary>
        void OnBtnClick()
        {
            if (persistentStore.HasKey("NotificationMyAlertViewPermission"))
            {
                bool permission = persistentStore.GetBool("NotificationMyAlertViewPermission", false);
                if (!permission)
                {
                    UnityPersistentSingleton<PushNotificationManager>.Instance.RegisterForPushNotifications();
                }
                else if (!UnityPersistentSingleton<PushNotificationManager>.Instance.IsNotificationEnabled)
                {
                    UnityPersistentSingleton<AlertView>.Instance.Init("Enable Push Notifications for Dead Among Us through your device settings and we'll notify you when becomes available", null, "Cancel");           
                }
            }
            else
            {
                persistentStore.SetBool("NotificationMyAlertViewPermission", true);
                UnityPersistentSingleton<PushNotificationManager>.Instance.RegisterForPushNotifications();
            }
        }

        /// <summary>
        /// Turns the box collider back on after one second.
        /// </summary>
        private IEnumerator EnableBoxCollider()
        {
            yield return new WaitForSeconds(1);
            GetComponent<BoxCollider>().enabled = true;
        }

        private void OnPushNotificationRegistrationSuccess(string deviceToken)
        {
            persistentStore.SetBool("NotificationMyAlertViewPermission", true);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The user may have changed notification settings while the app was in the background, so
        /// visibility is re-checked on every resume.
        /// </summary>
        private void OnAppResumed()
        {
            if (UnityPersistentSingleton<PushNotificationManager>.Instance.IsNotificationEnabled)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);                
            }
        }

        void OnDisable()
        {
            UnityPersistentSingleton<PushNotificationManager>.Instance.RegistrationSuccess -= OnPushNotificationRegistrationSuccess;
        }

        #endregion
    }
}
