/*
 * Runs the main menu screen each time it is enabled. It announces the screen, then either runs the
 * buy-weapon tutorial step or shows the current bow's stats and model image. In the tutorial step
 * with no bow owned, it locks every box collider on the main menu and status bar panels except the
 * bow shop button, and puts a vibration animation on that button. With a bow owned, it points the
 * player at the Next button instead. OnDisable undoes this: it hides the hints, re-enables the
 * colliders and destroys any vibration objects it created.
 */
using UnityEngine;
using System;
using Cynora.Behaviours;
using Cynora.GUI.nGUI;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.PushNotifications;
using Cynora.GUI.AlertView;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
	public class UIMainMenuController : MonoBehaviour {

		public UILabel lbPowerValue, lbStabilityValue, lbCapacityValue, 
					   lbBowSightValue, lbBowName;
	
		public UIWidget wdtBowAttributes, wdtInstWeaponPurchase, wdtInstPressNext, 
				wdtUpgradeButtons, wdtBtnBowShop, wdtBackButton, wdtBtnNext;
		
		
		public UITexture bowModelTexture, txrFadeOutBg, txrStatusBarFadeOutBg;

        public UIBowWindowPreviewController uiBowWindowPreview;

		private UIRootController uiRootController;
        private GameObject wdtVibrationShopBtn, wdtVibrationNextBtn;		

		private void OnEnable()
		{
            wdtBackButton.gameObject.SetActive(true);

			Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.MainMenuScreen.FriendlyName);

			// This must be assigned before ShowTutorialInstructions runs, because that method
			// reaches the panels through it.
			uiRootController = UIRootController.Instance;
			
			if(TutorialManager.Instance.CurrentTutorialState.Equals(TutorialState.BuyWeapon)){
				ShowTutorialInstructions();
			}else{
				
                wdtBowAttributes.gameObject.SetActive(true);

                ShowBowDetails();
			}

			// Lets Unity free assets nothing references any more, such as a bow texture replaced
			// in ShowBowDetails.
			Resources.UnloadUnusedAssets();
		}

		

        private void ShowTutorialInstructions()
        {
			if(Loadout.Instance.CurrentBow == null)
			{
                // Locks both panels so that only the control re-enabled below can be tapped.
                // OnDisable turns these colliders back on.
                uiRootController.panMainMenuScreen.transform.DisableBoxCollidetsInChildren();
                uiRootController.panStatusBarScreen.transform.DisableBoxCollidetsInChildren();

                // This has to come after the bulk disable above, otherwise it would be switched
                // off again.
                wdtBtnBowShop.GetComponent<BoxCollider>().enabled = true;
                wdtInstWeaponPurchase.gameObject.SetActive(true);

                wdtBowAttributes.gameObject.SetActive(false);
                wdtUpgradeButtons.gameObject.SetActive(false);

                if (!PushNotificationManager.Instance.HasRegisteredForPushNotifications)
                {
                    ShowPushNotificationAlertView();
                }

                // The returned object is kept so that OnDisable can destroy it.
                wdtVibrationShopBtn = UIHelpers.AddRectangularVibrationAnimation(wdtBtnBowShop.transform, 100, 140);
			}else{
				
                wdtInstPressNext.gameObject.SetActive(true);
                
                wdtBowAttributes.gameObject.SetActive(true);
                wdtUpgradeButtons.gameObject.SetActive(true);
				
				wdtVibrationNextBtn = UIHelpers.AddRectangularVibrationAnimation(wdtBtnNext.transform, 100, 140);

                ShowBowDetails();
			}
        }		

		private void ShowPushNotificationAlertView()
		{
		}
		
		/// <summary>
		/// Index 1 registers for push notifications and stores true under the permission key. Index
		/// 0 stores false. Any other index changes nothing. UINotifyMeButtonController reads the
		/// same key.
		/// </summary>
		private void OnAlertViewButtonClick(int buttonIndex)
		{
			var persistentStore = PersistentStoreFactory.GetPersistentStore();
			
			if(buttonIndex == 1)
			{
				UnityPersistentSingleton<PushNotificationManager>.Instance.RegisterForPushNotifications();
				persistentStore.SetBool("NotificationMyAlertViewPermission", true);
			}else if(buttonIndex == 0)
			{
				persistentStore.SetBool("NotificationMyAlertViewPermission", false);
			}		
		}

		/// <summary>
		/// Passes the labels to the preview controller, which fills them from the bow. It then
		/// loads the bow's model image from the UI asset bundle.
		/// </summary>
		private void ShowBowDetails()
		{
			Bow bow = Loadout.Instance.CurrentBow;

            uiBowWindowPreview.SetLabels(this.lbBowName, this.lbCapacityValue, this.lbPowerValue, this.lbBowSightValue, this.lbStabilityValue);
            uiBowWindowPreview.SetBow(bow, true);

            // The bundle reference is acquired and released around the single load, so the texture
            // has to be fetched in between.
            IAssetBundleRef uiAssetBundleRef = UnityPersistentSingleton<Wendy>.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
            this.bowModelTexture.mainTexture = uiAssetBundleRef.LoadAsset<Texture>(bow.ModelImagePath);
            UnityPersistentSingleton<Wendy>.Instance.ReleaseAssetBundleRef(uiAssetBundleRef);
		}
		

        private void OnSpecialsButtonPress()
        {
            // Sets the menu before showing the window, so the IAP screen opens on the combo
            // offers.
            uiRootController.panIAPScreen.GetComponent<UIIAPScreenController>().menu = UIIAPScreenController.Menu.ComboOfferMenu;
            UIWindow.Show(uiRootController.panIAPScreen);
        }
		
		private void OnDisable()
		{
            wdtInstWeaponPurchase.gameObject.SetActive(false);
            wdtInstPressNext.gameObject.SetActive(false);
            bowModelTexture.gameObject.SetActive(true);

			Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.MainMenuScreen.FriendlyName);

            // These run whether or not the tutorial locked the colliders, so leaving the screen
            // always restores input.
            uiRootController.panMainMenuScreen.transform.EnableBoxCollidetsInChildren();
			uiRootController.panStatusBarScreen.transform.EnableBoxCollidetsInChildren();

			if(wdtVibrationShopBtn != null)
			{
				GameObject.Destroy(wdtVibrationShopBtn.gameObject);
			}
			
			if(wdtVibrationNextBtn != null)
			{
				GameObject.Destroy(wdtVibrationNextBtn.gameObject);	
			}
		}
	}
}
