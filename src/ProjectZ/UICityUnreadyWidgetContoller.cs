/*
 * Shows a city page's state while its asset bundles are missing, the city is locked or not yet
 * released, and drives the download. Init reads the city from the parent UICityWidgetController
 * and picks which of the download button, progress widget and coming-soon label to show.
 * Confirming a download starts Wendy's download and sets showProgress, after which Update polls
 * Wendy each frame for stage, counts and connectivity. Once the city's bundles are available,
 * Update hands over to the parent's OnRegionDownloaded, which swaps the unready content for the
 * ready one.
 */
using System.Collections;
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using Cynora.GUI.nGUI;
using Cynora.Behaviours;
using Cynora.PushNotifications;
using Cynora.ProjectZ.BobTheBuilder;

namespace Cynora.ProjectZ
{
    public class UICityUnreadyWidgetContoller : MonoBehaviour
    {
        private const string NO_INTERNET_TEXT = "Please check your internet connection";
        private const string DOWNLOAD_FAILED_TEXT = "Download Failed";

        public UISprite sprtCityLocked;
        public UISprite sprtProgressBarFg;
        public UISprite sprtprogressBarBg;
        public UITexture txrCity;
        public UIWidget wdtDownloadBtn;
        public UIWidget wdtTryAgainBtn;
        public UIWidget wdtDownloadProgress;
        public UIWidget wdtDownloadPermissionPopup;
        public UIWidget wdtNotifyMeBtn;
        public UILabel lbComingSoon;
        public UILabel lbBundlesProgress;
        public UILabel lbDownloadCityHeader;
        public UILabel lbDownloadingInstruction;
        public UILabel lbDownloadSizeInst;
        public UILabel lbCityIntroText;
        public UILabel lbCityNumber;
        public UILabel lbTrophies;

        private UICityWidgetController uiCityController;
        private RegionData city;
        /// <summary>
        /// While true, Update polls Wendy every frame. It is set by confirming a download, or when
        /// Wendy is already checking for updates at setup. It is cleared once the bundles are
        /// available.
        /// </summary>
        private bool showProgress;

        private UIQuestScreenController questScreenController;

        /// <summary>
        /// These flags make each broadcast go out at most once for the life of this component,
        /// since nothing here sets them back to false.
        /// </summary>
        bool isDownloadingAssetBundleEventFired = false;
        bool isUpdatingAssetBundleEventFired = false;

        private void OnEnable()
        {
            StartCoroutine (Init ());
        }

        /// <summary>
        /// Setup waits until the end of the frame, so the object already sits under its parent and
        /// the searches up the hierarchy can find the quest screen and city controllers.
        /// </summary>
        IEnumerator Init()
        {
            yield return new WaitForEndOfFrame ();

            questScreenController = transform.GetComponentUpInHeirarchy<UIQuestScreenController> ();
            // The widget fills the parent scroll view, less 80 units of height; for example, a
            // 1280 × 720 view gives 1280 × 640.
            GetComponent<UIWidget>().width = (int)questScreenController.parentScrollViewWidth;
            GetComponent<UIWidget>().height = (int)questScreenController.parentScrollViewHeight - 80;
            uiCityController = transform.GetComponentUpInHeirarchy<UICityWidgetController> ();
            city = RegionManager.Instance.GetRegion (uiCityController.cityId);
            var assetBundle = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
            txrCity.mainTexture = assetBundle.LoadAsset<Texture>(city.BackgroundImagePath);
            Wendy.Instance.ReleaseAssetBundleRef (assetBundle);
            sprtCityLocked.gameObject.SetActive (city.IsLocked);
            lbComingSoon.gameObject.SetActive (false);
            lbCityNumber.text = Localization.Get("CITY").ToUpper() + " " + city.Number;
            lbCityIntroText.text = Localization.Get(city.IntroText).ToUpper();

            if (city.IsReady)
            {
                lbDownloadCityHeader.text = string.Format(Localization.Get(LocalizationKeys.CITY_DOWNLOAD_KEY), city.Number);
                // The reported size is divided by 1048576 (1024 × 1024) before formatting, so a
                // size of 52428800 shows as 50.
                lbDownloadSizeInst.text = string.Format(Localization.Get(LocalizationKeys.DOWNLOAD_SIZE_INST_KEY), Wendy.Instance.GetAssetBundlesDownloadSize (city) / 1048576, city.Number);
                lbDownloadingInstruction.text = string.Format(Localization.Get (LocalizationKeys.DOWNLOADING_CITY_INST_KEY), city.Number);
            }

            // The branches run in priority order. An unreleased city hides the download button and
            // shows coming soon only if it is unlocked. A locked city, or one whose bundles are
            // already present, also hides the button. If Wendy is already checking for updates,
            // progress shows at once. Otherwise the button is offered.
            if (!city.IsReady)
            {
                wdtDownloadBtn.gameObject.SetActive (false);
                if(!city.IsLocked)
                {
                    lbComingSoon.gameObject.SetActive (true);
                }
            }

            else if (city.IsLocked || Wendy.Instance.AreAssetBundlesAvailable(city))
            {
                wdtDownloadBtn.gameObject.SetActive (false);
            }
            else if (Wendy.Instance.CheckingForUpdates)
            {
                showProgress = true;
                wdtDownloadBtn.gameObject.SetActive (false);
                wdtDownloadProgress.gameObject.SetActive (true);
            }
            else
            {
                wdtDownloadBtn.gameObject.SetActive (true); 
            }

            lbTrophies.text = city.Number.ToString() + "x";
        }

        private void OnBtnDownloadPress()
        {
            wdtDownloadPermissionPopup.gameObject.SetActive (true);
        }

        private void OnBtnConfirmDownloadPress()
        {	
            // The download button stays hidden from here on; Update can reveal the try-again
            // button, but never this one.
            wdtDownloadBtn.gameObject.SetActive (false);
            Wendy.Instance.DownloadAssetBundles (city);
            wdtDownloadPermissionPopup.gameObject.SetActive (false);
            showProgress = true;
            wdtDownloadProgress.gameObject.SetActive (true);	
        }

		private void OnBtnCancelDownloadPress()
		{
			wdtDownloadBtn.gameObject.SetActive (true);
			wdtDownloadPermissionPopup.gameObject.SetActive (false);
		}

        /// <summary>
        /// Restarts the download without touching showProgress, which stays true through a
        /// connectivity failure. Update keeps polling and switches back to the progress display on
        /// the first frame NetworkConnectivityIssue is false.
        /// </summary>
        private void OnBtnTryAgainPress()
        {
            Wendy.Instance.DownloadAssetBundles (city);
        }

        void Update()
        {
            if (showProgress)
            {
                // The TotalDownloadCount check means no broadcast goes out when there was nothing
                // to download.
                if (Wendy.Instance.UpdateStage == UpdateStage.PreparingAssetBundles && !isDownloadingAssetBundleEventFired && Wendy.Instance.TotalDownloadCount > 0)
                {
                    Messenger.Broadcast("AssetBundleDonwloaded", city.Number);
                    isDownloadingAssetBundleEventFired = true;
                }

                if (Wendy.Instance.AreAssetBundlesAvailable (city))
                {

                    // When the city is unlocked, the parent destroys its unready container and
                    // builds the ready one. GameObject.Destroy is deferred to the end of the
                    // frame, so the remaining lines of this branch still run.
                    transform.GetComponentUpInHeirarchy<UICityWidgetController> ().OnRegionDownloaded (city.Id);
                    if (!isUpdatingAssetBundleEventFired && Wendy.Instance.TotalDownloadCount > 0)
                    {
                        Messenger.Broadcast("AssetBundleLoadedPost", city.Number);
                        isUpdatingAssetBundleEventFired = true;
                    }
                    showProgress = false;
                }
                else if(Wendy.Instance.NetworkConnectivityIssue)
                {
                    // The two text constants act as localization keys. A failure during the
                    // downloading stage shows the download-failed text; a failure at any other
                    // stage shows the no-internet one.
                    var statusText = Wendy.Instance.UpdateStage == UpdateStage.DownloadingAssetBundle ? Localization.Get(DOWNLOAD_FAILED_TEXT) : Localization.Get(NO_INTERNET_TEXT);
                    lbDownloadingInstruction.text = statusText;
                    wdtTryAgainBtn.gameObject.SetActive(true);
                    lbBundlesProgress.text = string.Empty;
                    sprtprogressBarBg.gameObject.SetActive(false);
                }
                else
                {
                    if (Wendy.Instance.UpdateStage == UpdateStage.PreparingAssetBundles)
                    {
                        sprtprogressBarBg.gameObject.SetActive (false);
                        lbBundlesProgress.text = string.Empty;
                        lbDownloadingInstruction.text = Localization.Get(LocalizationKeys.LOADING_KEY);
                        // Multiplying by 100f makes the division run in floating point before
                        // rounding up; for example, 3 of 7 gives 42.86, shown as "43%".
                        lbBundlesProgress.text = Mathf.Ceil(Wendy.Instance.CurrentDownloadCount * 100f / Wendy.Instance.TotalDownloadCount) + "%";
                    }
                    else
                    {
                        sprtprogressBarBg.gameObject.SetActive (true);
                        lbDownloadingInstruction.text = string.Format(Localization.Get(LocalizationKeys.DOWNLOADING_CITY_INST_KEY), city.Number);
                        sprtProgressBarFg.fillAmount = Wendy.Instance.Progress;
                        lbBundlesProgress.text = string.Format("({0}/{1})", Wendy.Instance.CurrentDownloadCount, Wendy.Instance.TotalDownloadCount);
                    }
                    // Any frame without a connectivity issue hides the try-again button again, so
                    // it disappears as soon as the issue clears.
                    wdtTryAgainBtn.gameObject.SetActive(false);

                }
            }
        }

        /// <summary>
        /// Asks for push permission the first time. If permission was already sought but
        /// notifications are off, shows an alert pointing to the device settings. In any other
        /// case, does nothing.
        /// </summary>
        private void OnBtnNotifyMePress()
        {
            if(!PushNotificationManager.Instance.HasOptedForPushNotificationsPermission)
            {
                PushNotificationManager.Instance.RegisterForPushNotifications();
            }
            else if(!PushNotificationManager.Instance.IsNotificationEnabled)
            {
                UnityPersistentSingleton<Cynora.GUI.AlertView.AlertView>.Instance.Init(Localization.Get("You can turn on notifications for DAU through Settings -> Notifications."), null, Localization.Get("OK"));
            }
        }
    }
}
