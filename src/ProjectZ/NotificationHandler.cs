/*
 * Reacts to fired or clicked local notifications in any scene by reading their local data. For an
 * upgrade-screen request, it activates the upgrade and shows the upgrade-activated panel. It also
 * tells NotificationsManager when it may deliver callbacks. ReadyForCallbacks is set true only
 * while one of five listed screens is active after a ScreenEnabled message, and false once this
 * component is disabled.
 */
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.Persistence;
using UnityEngine;
using Cynora.Notifications;

namespace Cynora.ProjectZ
{
	public class NotificationHandler : MonoBehaviour
	{
		private void Awake() 
		{
			// Both events go to ReadLocalData, so firing and clicking are handled the same way.
			UnityPersistentSingleton<NotificationsManager>.Instance.NotificationFired += HandleFire;
			UnityPersistentSingleton<NotificationsManager>.Instance.NotificationClicked += HandleClick;

			DontDestroyOnLoad (gameObject);
		}

		private void OnEnable()
		{
			Messenger.AddListener<string> ("ScreenEnabled", OnScreenEnabled);
		}
		
		private void HandleFire (NotificationsManager o, NotificationFiredEventArgs e)
		{
			ReadLocalData (e.Notification.LocalData);
		}
		
		private void HandleClick (NotificationsManager o, NotificationClickedEventArgs e)
		{
			ReadLocalData (e.Notification.LocalData);
		}
		
		private void ReadLocalData (IDictionary<string, string> LocalData)
		{
			// Notifications without a "ScreenCode" entry are ignored.
			if(!LocalData.ContainsKey ("ScreenCode"))
			{
				return;
			}
			
			ScreenCode requestedScreen = ScreenCode.GetScreen (LocalData["ScreenCode"]);
			Debug.Log (requestedScreen.FriendlyName);
			
			// Only the upgrade screen is acted on; other screen codes are just logged.
			if(requestedScreen == ScreenCode.UpgradeScreen)
			{
				// The upgrade screen controller receives the whole local data before the activated
				// panel is shown.
				UnityPersistentSingleton<UIRootController>.Instance.panUpgradeScreen.GetComponent<UIUpgradeScreenController>().ActivateUpgrade(LocalData);	
				ShowUpgradeActivatedScreen (LocalData);
			}
		}
		
		private void OnScreenEnabled (string screenName)
		{
			UIRootController rootController = UnityPersistentSingleton<UIRootController>.Instance;
			// The main menu, upgrade, start, level selection and shop panels count as ready; any
			// other screen blocks callbacks.
			if (rootController.panMainMenuScreen.gameObject.activeSelf ||
			    rootController.panUpgradeScreen.gameObject.activeSelf ||
			    rootController.panStartScreen.gameObject.activeSelf ||
			    rootController.panLevelSelectionScreen.gameObject.activeSelf ||
			    rootController.panShopScreen.gameObject.activeSelf) 
			{
				UnityPersistentSingleton<NotificationsManager>.Instance.ReadyForCallbacks = true;				
			} 
			else 
			{
				UnityPersistentSingleton<NotificationsManager>.Instance.ReadyForCallbacks = false;
			}
		}
		
		private void ShowUpgradeActivatedScreen (IDictionary<string, string> LocalData)
		{
			// Reads the "BowComponentCode" entry from the same local data that carried the screen
			// code. The panel shows its friendly name and is then made active.
			BowComponentCode component = BowComponentCode.GetComponent (LocalData["BowComponentCode"]);
			UnityPersistentSingleton<UIRootController>.Instance.panUpgradeActivatedScreen.GetComponent<UIUpgradeActivatedScreenController> ().SetActivatedComponent (component.FriendlyName);
			UnityPersistentSingleton<UIRootController>.Instance.panUpgradeActivatedScreen.gameObject.SetActive (true);
		}

		private void OnDisable()
		{
			// Callbacks stop while this handler is disabled. The ScreenEnabled listener added in
			// OnEnable is removed here, so each enable/disable pair adds and removes it once.
			UnityPersistentSingleton<NotificationsManager>.Instance.ReadyForCallbacks = false;
			Messenger.RemoveListener<string> ("ScreenEnabled", OnScreenEnabled);
		}
	}
}
