/*
 * Keeps the status bar's cash, gold, level, energy and energy-timer readouts current, and shows or
 * hides the starter pack bar. Wallet events start a one-second count animation on the matching
 * label. An EnergyChanged message updates the energy count, and a drop in energy also plays a
 * fly-text effect that blocks UI colliders. Coroutines started on enable show the level after a
 * delay, tick the energy timer each second, and decide on the starter pack bar. The subscriptions
 * made in OnEnable are removed in OnDisable, which also undoes the energy effect.
 */
using System;
using UnityEngine;
using System.Timers;
using System.Collections;
using Cynora.GUI.nGUI;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
    public class UIStatusBarController : MonoBehaviour
	{
        public UIWidget wdtStarterPackBar;
        public AudioClip energyConsumptionClip;
        public UILabel lbCash;
        public UILabel lbGold;
        public UILabel lbLevel;
        public UILabel lbCurrentEnergy;
        public UILabel lbEnergyTimer;
        public UILabel lbEnergyFlyText;
        public TweenPosition tweenPositionFlyText;
        public TweenAlpha tweenAlphaFlyText;
        public TweenAlpha tweenAlphaCurrentEnergyOutline;
        public UISprite levelSprite;
        public UISprite sprtEnergyButton;
        public UISprite sprtIAPButton;
        public UISprite sprtEnergyIconOutline;

        private UIRootController uiRootController;
        private ProgressBar levelProgressBar;
        /// <summary>
        /// Gates re-showing the energy button in UpdateEnergyTimer. In this class it is set true
        /// only in OnEnable and set false on every energy change.
        /// </summary>
        private bool isEnergyFlyAnimationDone;

        /// <summary>
        /// Registered in Awake rather than OnEnable, so this listener stays subscribed across
        /// disable and enable cycles.
        /// </summary>
        private void Awake() {
            Messenger.AddListener<int, int>("EnergyChanged", OnEnergyChange);
        }

        private void OnEnable() {
            Wallet.Instance.CashSpent += HandleCashSpent;
            Wallet.Instance.GoldSpent += HandleGoldSpent;

            Wallet.Instance.CashEarned += HandleCashEarned;
            Wallet.Instance.GoldEarned += HandleGoldEarned;

            Messenger.AddListener("StarterPackActivated", OnStarterPackActivated);
            Messenger.AddListener("StarterPackExpired", OnStarterPackExpired);
            Messenger.AddListener("StarterPackPurchased", OnStarterPackPurchased);

            Messenger.AddListener<string>("ScreenEnabled", OnScreenEnabled);

            isEnergyFlyAnimationDone = true;

            uiRootController = UnityPersistentSingleton<UIRootController>.Instance;
            lbCash.text = string.Format("{0:#,###0}", Wallet.Instance.Cash);
            lbGold.text = string.Format("{0:#,###0}", Wallet.Instance.Gold);

            lbCurrentEnergy.text = UnityPersistentSingleton<EnergyManager>.Instance.CurrentEnergyUnits.ToString();
            lbLevel.text = UnityPersistentSingleton<LevelManager>.Instance.CurrentLevel.ToString();

            sprtEnergyButton.gameObject.SetActive(true);
            sprtIAPButton.gameObject.SetActive(true);

            // ShowLevelAfterDelay and ShowStarterPack are started by name, the form Unity can also
            // stop by name.
            StartCoroutine("ShowLevelAfterDelay");
            StopCoroutine("UpdateEnergyTimer");
            StartCoroutine(UpdateEnergyTimer());
            StartCoroutine("ShowStarterPack");
        }

        /// <summary>
        /// The 0.2 s wait lets screens activated in the same frame be seen as active. The bar shows
        /// only when none of the listed panels is active and the pack state is Active; otherwise it
        /// is hidden.
        /// </summary>
        private IEnumerator ShowStarterPack() {
            yield return new WaitForSeconds(0.2f);
            if (!uiRootController.panGameOverScreen.gameObject.activeSelf 
                && !uiRootController.panLoadingScreen.gameObject.activeSelf
                && !uiRootController.panHUDScreen.gameObject.activeSelf 
                && !uiRootController.panBeginMissionScreen.gameObject.activeSelf
                && !uiRootController.panStartScreen.gameObject.activeSelf
                && !uiRootController.panTierSelectionScreen.gameObject.activeSelf
                && !uiRootController.panOnlineArenaMatchMakingScreen.gameObject.activeSelf
                && !uiRootController.panOnlineArenaProgressScreen.gameObject.activeSelf
                && !uiRootController.panGameOverOnlineArenaScreen.gameObject.activeSelf
                && !uiRootController.panHUDOnlineArenaScreen.gameObject.activeSelf
                && StarterPackManager.Instance.State == StarterPackState.Active) 
            {
                wdtStarterPackBar.gameObject.SetActive(true);
            } else {
                wdtStarterPackBar.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Creates the ProgressBar on first use, then animates from the sprite's current fill to
        /// updateValue.
        /// </summary>
        private void UpdateLevel(int levelNumber, float updateValue) {
            lbLevel.text = levelNumber.ToString();
            if (levelProgressBar == null) {
                levelProgressBar = new ProgressBar(levelSprite);
            }

            StartCoroutine(levelProgressBar.ShowProgress(levelSprite.fillAmount, updateValue));
        }

        private void OnButtonIAPPress() {
            UIWindow.Show(uiRootController.panIAPScreen);
        }

        /// <summary>
        /// Gold and cash buttons both set the IAP screen to its main menu before showing it, so
        /// they open the same view.
        /// </summary>
        private void OnButtonIAPGoldPress() {
            uiRootController.panIAPScreen.GetComponent<UIIAPScreenController>().menu = UIIAPScreenController.Menu.MainMenu;
            UIWindow.Show(uiRootController.panIAPScreen);
        }

        private void OnButtonIAPCashPress() {
            uiRootController.panIAPScreen.GetComponent<UIIAPScreenController>().menu = UIIAPScreenController.Menu.MainMenu;
            UIWindow.Show(uiRootController.panIAPScreen);
        }

        private void OnButtonEnergyPress() {
            uiRootController.panRefillEnergyScreen.GetComponent<UIRefillEnergyScreenController>().SetHeaderText(RefillEnergyHeaderType.GetMoreStamina);
            uiRootController.panRefillEnergyScreen.gameObject.SetActive(true);
        }

        private void OnStarterPackBarPress() {
            uiRootController.panStarterPackScreen.gameObject.SetActive(true);
        }

        /// <summary>
        /// Waits 0.3 s, plus 3 s more when the game over screen is up. The update is skipped only
        /// when the fill is below 0.1 and XP is above 0.98. For example, fill 0.05 with XP 0.99
        /// skips, while fill 0.05 with XP 0.5 updates.
        /// </summary>
        IEnumerator ShowLevelAfterDelay() {
            yield return new WaitForSeconds(0.3f);

            LevelManager levelManager = UnityPersistentSingleton<LevelManager>.Instance;
            
            if (uiRootController.panGameOverScreen.gameObject.activeSelf) {
                //Wait for user to see change on progress bar
                yield return new WaitForSeconds(3);
            }

            if ((levelSprite.fillAmount >= 0.1f || levelManager.CurrentLevelXP <= 0.98f)) {
                UpdateLevel(levelManager.CurrentLevel, levelManager.CurrentLevelXP);
            }
        }
        
            /// <summary>
            /// The first argument is taken as the balance before the change: gold 500 with 120
            /// spent counts the label from 500 down to 380.
            /// </summary>
            private void HandleGoldSpent(uint gold, uint goldSpent) {
            StartCoroutine (ShowCurrencyChangeAnimation (lbGold, (int)gold, (int)(gold - goldSpent)));
        }

        private void HandleGoldEarned (uint gold, uint goldEarned, bool fromIAP) {
            StartCoroutine (ShowCurrencyChangeAnimation (lbGold, (int)gold, (int)(gold + goldEarned)));
        }

        private void HandleCashSpent (uint cash, uint cashSpent) {
            StartCoroutine (ShowCurrencyChangeAnimation (lbCash, (int)cash, (int)(cash - cashSpent)));
        }

        private void HandleCashEarned (uint cash, uint cashEarned, bool fromIAP) {
            StartCoroutine (ShowCurrencyChangeAnimation (lbCash, (int)cash, (int)(cash + cashEarned)));
        }

        /// <summary>
        /// Only a drop in energy plays the effect. It disables colliders under the UI root, shows
        /// fly text such as "-1", plays the three tweens, hides the IAP and energy buttons and
        /// plays the clip. OnDisable re-enables the colliders. The count label is updated for any
        /// change.
        /// </summary>
        private void OnEnergyChange(int currentEnergy, int change) {
            if (change < 0) {
                uiRootController.transform.DisableBoxCollidetsInChildren();
                sprtEnergyIconOutline.gameObject.SetActive(true);
                lbEnergyFlyText.text = change.ToString();
                lbEnergyFlyText.gameObject.SetActive(true);
                tweenAlphaFlyText.PlayForward();
                tweenPositionFlyText.PlayForward();
                tweenAlphaCurrentEnergyOutline.PlayForward();
                sprtIAPButton.gameObject.SetActive(false);
                sprtEnergyButton.gameObject.SetActive(false);
                AudioSource.PlayClipAtPoint(energyConsumptionClip, Vector3.zero);
            }

            isEnergyFlyAnimationDone = false;
            lbCurrentEnergy.text = currentEnergy.ToString();
        }

        /// <summary>
        /// Lerps over one second of game time, showing plain integers while counting; 500 to 380
        /// shows 440 at the halfway point. The final value gets digit grouping, so 12000 ends as
        /// "12,000".
        /// </summary>
        IEnumerator ShowCurrencyChangeAnimation(UILabel lbCurrency, int fromValue, int toValue) {
            float startTime = Time.time;
            float endTime = startTime + 1;

            while (Time.time < endTime) {
                float interpolationFactor = Mathf.InverseLerp(startTime, endTime, Time.time);
                lbCurrency.text = ((int)Mathf.Lerp(fromValue, toValue, interpolationFactor)).ToString();
                yield return null;
            }

            lbCurrency.text = string.Format("{0:#,###0}", toValue);
        }

        /// <summary>
        /// An energy count of 10 is treated as full: the label shows the localized "FULL" with a
        /// right pivot and the energy button is hidden. Otherwise it shows mm:ss until the next
        /// unit, so 2 min 5 s reads "02:05".
        /// </summary>
        IEnumerator UpdateEnergyTimer() {
            EnergyManager energyMgr = UnityPersistentSingleton<EnergyManager>.Instance;

            while (true) {
                string energyText = string.Empty;
                
                if (energyMgr.CurrentEnergyUnits == 10) {
                    //Update pivot point of the energy label so it won't seems like it's off center
                    lbEnergyTimer.pivot = UIWidget.Pivot.Right;
                    energyText = Localization.Get("FULL");
                    sprtEnergyButton.gameObject.SetActive(false);
                } else {
                    // Once the next unit time has passed, energyText stays empty and the label
                    // keeps its last text.
                    if (DateTime.Compare(DateTime.Now, energyMgr.NextEnergyUnitTime) < 0) {
                        TimeSpan timeLeft = energyMgr.NextEnergyUnitTime - DateTime.Now;
                        energyText = string.Format("{0:00}:{1:00}", timeLeft.Minutes, timeLeft.Seconds);
                    }

                    //Show energy button only if energy fly in animation is finished
                    if (isEnergyFlyAnimationDone) {
                        sprtEnergyButton.gameObject.SetActive(true);
                    }
                    lbEnergyTimer.pivot = UIWidget.Pivot.Center;
                }

                if (!string.IsNullOrEmpty(energyText))
                    lbEnergyTimer.text = energyText;

                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// The four excluded screens are filtered here. ShowStarterPack then re-checks a wider
        /// panel list after its delay, so passing this test does not by itself show the bar.
        /// </summary>
        private void OnScreenEnabled(string screenName) {
            if (screenName != ScreenCode.GameOverScreen.FriendlyName 
                    && screenName != ScreenCode.LoadingScreen.FriendlyName 
                    && screenName != ScreenCode.HUDScreen.FriendlyName 
                    && screenName != ScreenCode.BeginMissionScreen.FriendlyName 
                    && StarterPackManager.Instance.State == StarterPackState.Active) 
            {
                StartCoroutine("ShowStarterPack");
            }
        }

        /// <summary>
        /// The activated and expired messages set the bar directly, without the panel checks in
        /// ShowStarterPack.
        /// </summary>
        private void OnStarterPackActivated() {
            wdtStarterPackBar.gameObject.SetActive(true);
        }

        private void OnStarterPackExpired() {
            wdtStarterPackBar.gameObject.SetActive(false);
        }

        private void OnStarterPackPurchased() {
        }

        /// <summary>
        /// Removes the same subscriptions OnEnable added, resets the energy fly-text tweens and
        /// hides their widgets. It also re-enables the colliders that OnEnergyChange disabled and
        /// hides the starter pack bar.
        /// </summary>
        private void OnDisable() {
            Wallet.Instance.CashSpent -= HandleCashSpent;
            Wallet.Instance.GoldSpent -= HandleGoldSpent;

            Wallet.Instance.CashEarned -= HandleCashEarned;
            Wallet.Instance.GoldEarned -= HandleGoldEarned;

            Messenger.RemoveListener("StarterPackActivated", OnStarterPackActivated);
            Messenger.RemoveListener("StarterPackExpired", OnStarterPackExpired);
            Messenger.RemoveListener("StarterPackPurchased", OnStarterPackPurchased);

            Messenger.RemoveListener<string>("ScreenEnabled", OnScreenEnabled);

            tweenAlphaFlyText.ResetToBeginning();
            tweenPositionFlyText.ResetToBeginning();
            tweenAlphaCurrentEnergyOutline.ResetToBeginning();
            sprtEnergyIconOutline.gameObject.SetActive(false);
            lbEnergyFlyText.gameObject.SetActive(false);
            uiRootController.transform.EnableBoxCollidetsInChildren();
            wdtStarterPackBar.gameObject.SetActive(false);
            
        }
	}
}
