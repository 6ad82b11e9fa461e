using UnityEngine;
using Cynora.GUI.nGUI;
using Cynora.Behaviours;
using Cynora.ProjectZ.IAP;
using Cynora.IAP;

namespace Cynora.ProjectZ {
	/// <summary>
	/// Starter pack offer screen. It fills the pack contents, price and dialogue on each enable,
	/// and starts the pack the first time it is closed while still InActive.
	/// </summary>
	public class UIStarterPackScreenController : MonoBehaviour {
        private const string KATE_DIALOGUE_TEXT = "Pete & Dr. Gray have great things to say about you so General has authorised me to open this special pack for you for limited time. Use it before it expires.";
        public UILabel lbCashUnits;
        public UILabel lbGoldUnits;
        public UILabel lbRadarunits;
        public UILabel lbFatalUnits;
        public UILabel lbSlowTimeUnits;
        public UILabel lbPackCost;
        public UILabel lbDiscout;
        public UILabel lbTimeLeft;
        public UILabel lbLimitedTime;
        public UILabel lbKateDialogue;
        public UITexture txrCashPackIcon;
        public UITexture txrGoldPackIcon;
        public Texture cashPackIcon;
        public Texture goldPackIcon;

        private IAPItem item;

        /// <summary>
        /// The countdown and its labels appear only once the pack is no longer InActive. On the
        /// first showing there is no running timer to display.
        /// </summary>
        private void OnEnable() {
            if (StarterPackManager.Instance.State == StarterPackState.InActive) {
                GetComponent<UIStarterPackTimeRemaining>().enabled = false;
                lbTimeLeft.gameObject.SetActive(false);
                lbLimitedTime.gameObject.SetActive(false);
            } else {
                GetComponent<UIStarterPackTimeRemaining>().enabled = true;
                lbTimeLeft.gameObject.SetActive(true);
                lbLimitedTime.gameObject.SetActive(true);
            }

            // Makes the IAP screen open on its main menu if it is reached from here.
            UnityPersistentSingleton<UIRootController>.Instance.panIAPScreen.GetComponent<UIIAPScreenController>().menu = UIIAPScreenController.Menu.MainMenu;
            LimitedDurationPack starterPack = StarterPackManager.Instance.GetStarterPack();
            // Kept for the purchase button, which buys one unit of this pack.
            item = starterPack;
            LoadStarterPack(starterPack);
            ShowCurrencyPackIcons();
            // The player's name is joined in front of the localized dialogue, after translation.
            lbKateDialogue.text = UserProfile.Instance.Name + ", " + Localization.Get(KATE_DIALOGUE_TEXT);

            Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.StarterPackScreen.FriendlyName);
            Messenger.AddListener("StarterPackPurchased", OnStarterPackPurchased);
            Messenger.AddListener("StarterPackExpired", OnStarterPackExpired);
        }

        private void LoadStarterPack(LimitedDurationPack starterPack) {
            // Thousands are grouped by the current culture: 12500 shows as "12,500" and 0 as "0".
            lbCashUnits.text = string.Format("{0:#,###0}", starterPack.CashUnits);
            lbGoldUnits.text = string.Format("{0:#,###0}", starterPack.GoldUnits);
            lbRadarunits.text = starterPack.RadarUnits.ToString();
            lbFatalUnits.text = starterPack.FatalUnits.ToString();
            lbSlowTimeUnits.text = starterPack.BulletTimeUnits.ToString();
            lbPackCost.text = starterPack.Price.ToString();
            // The discount figure is a fixed 40, inserted into the localized format string.
            lbDiscout.text = string.Format (Localization.Get(LocalizationKeys.MORE_FREE_KEY), 40);
        }

        private void ShowCurrencyPackIcons() {
            txrCashPackIcon.mainTexture = cashPackIcon;
            txrGoldPackIcon.mainTexture = goldPackIcon;
        }

        private void OnPurchaseButtonPress() {
            UnityPersistentSingleton<ProjectZ.IAP.IAPManager>.Instance.Store .PurchaseItem(item, 1);
        }

        private void OnBtnDismissPress() {
            gameObject.SetActive(false);
        }

        private void OnStarterPackExpired() {
            gameObject.SetActive(false);
        }

        private void OnStarterPackPurchased() {
            gameObject.SetActive(false);
        }

        private void OnDisable() {
            // Closing the offer while it is InActive is what starts the limited-time pack. The
            // level selection screen is toggled before activation.
            if (StarterPackManager.Instance.State == StarterPackState.InActive) {
                // Set true and shows a color animation on the button
                UnityPersistentSingleton<UIRootController>.Instance.panLevelSelectionScreen.gameObject.SetActive(false);
                UnityPersistentSingleton<UIRootController>.Instance.panLevelSelectionScreen.gameObject.SetActive(true);
                StarterPackManager.Instance.ActivateStarterPack();
            }

            Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.StarterPackScreen.FriendlyName);
            Messenger.RemoveListener("StarterPackPurchased", OnStarterPackPurchased);
            Messenger.RemoveListener("StarterPackExpired", OnStarterPackExpired);
        }
	}
}
