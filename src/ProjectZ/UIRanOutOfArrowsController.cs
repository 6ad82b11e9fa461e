/*
 * Runs the out-of-arrows prompt, which offers an arrow refill bought with gold and gives up the
 * mission if the player does nothing. SetZombieCount must be called before activation, because
 * OnEnable reads the count. OnEnable also plays the entrance tweens, fills labels from
 * VirtualGoodManager's capacity refill and starts the DisableAfterDelay countdown. Paying through
 * OnPlayOnButtonPress adds arrows and resumes play. OnDisable rewinds the tweens and restores the
 * buttons that OnEnable hid.
 */
using System.Collections;
using Cynora.Behaviours;
using Cynora.GUI.nGUI;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class UIRanOutOfArrowsController : MonoBehaviour
    {
        public UIWidget wdtParent;
        public UIWidget wdtBackButton;
        public UISprite sprtIAPButton;
        public UISprite sprtPauseButton;

        public UILabel lbZombieCount;
        public UILabel lbCounter;
        public UILabel lbArrowIncrement;
        public UILabel lbCost;       
        public UILabel lbWindowCloseInst;
        public UILabel lbWindowTimeRemaining;

        public TweenPosition tweenOutOfArrows;
        public TweenAlpha tweenZombieInfo;        
        public TweenAlpha tweenCapacityIcon;
        public TweenPosition tweenGetArrows;
        public TweenPosition tweenPlayOn;
        public TweenPosition tweenGiveUp;

        public UIPanel panZombieInfoHUD;

        private int aliveZombieCount;
        /// <summary>
        /// Cached in OnEnable, so the price shown and the price charged in OnPlayOnButtonPress come
        /// from the same refill object.
        /// </summary>
        private CapacityIncrement capacityRefill;

        public void SetZombieCount(int aliveZombieCount)
        {
            this.aliveZombieCount = aliveZombieCount;
        }

        private void OnEnable()
        {
            lbWindowCloseInst.gameObject.SetActive(false);
            lbWindowTimeRemaining.gameObject.SetActive(false);

            tweenOutOfArrows.PlayForward();
            tweenZombieInfo.PlayForward();
            tweenCapacityIcon.PlayForward();
            tweenGetArrows.PlayForward();
            tweenPlayOn.PlayForward();
            tweenGiveUp.PlayForward();

            // Counts above 1 use the plural format with the number inserted. A count of 1, and
            // also 0 or a negative value, gets the singular text.
            if(aliveZombieCount > 1)
            {
                lbZombieCount.text = string.Format(Localization.Get(LocalizationKeys.ZOMBIES_LEFT_KEY),aliveZombieCount);
            }
            else
            {
                lbZombieCount.text = Localization.Get(LocalizationKeys.ZOMBIE_LEFT_KEY);
            }            
            panZombieInfoHUD.gameObject.SetActive(false);
            
            UnityPersistentSingleton<UIRootController>.Instance.panStatusBarScreen.gameObject.SetActive(true);
            
            sprtIAPButton.gameObject.SetActive(false);
            lbCounter.gameObject.SetActive(false);

            capacityRefill = VirtualGoodManager.Instance.CapacityRefill;

            lbCost.text = capacityRefill.Cost.Gold.ToString();
            lbArrowIncrement.text = string.Format(Localization.Get(LocalizationKeys.ARROWS_GET_KEY),capacityRefill.Amount);
            
            wdtBackButton.gameObject.SetActive(false);

			// Paired with the matching Resume call in OnDisable.
			Kamcord.Pause();
            // Unity stops a behaviour's coroutines when its GameObject is deactivated, so closing
            // the window by any path cancels the pending give-up.
            StartCoroutine("DisableAfterDelay");
        }

        private void OnPlayOnButtonPress()
        {
            // Only NotEnoughGold takes the popup branch. Every other result is treated as a
            // completed purchase.
            var purchaseAttemptResult = PurchaseableManager.Instance.Purchase(capacityRefill.Purchaseable,PurchaseCurrency.Gold);
            
            if (purchaseAttemptResult == PurchaseAttemptResult.NotEnoughGold)
            {
                // Opens the IAP popup with the refill's gold cost as the amount required. This
                // window stays active, so its countdown keeps running meanwhile.
                UnityPersistentSingleton<UIRootController>.Instance.panIAPPopUpScreen.GetComponent<UIIAPPopUpScreenController>().SetAmountRequired(System.Convert.ToInt32(capacityRefill.Cost.Gold), PurchaseCurrency.Gold);
                UnityPersistentSingleton<UIRootController>.Instance.panIAPPopUpScreen.gameObject.SetActive(true);
            }
            else
            {
                // Finds the archer in the scene, adds the refill amount to its remaining arrows,
                // then resets it.
                var archer = FindObjectOfType(typeof(ArcherController)) as ArcherController;
                archer.arrowsLeft += capacityRefill.Amount;
                archer.ResetArcher();

                UnityPersistentSingleton<UIRootController>.Instance.panStatusBarScreen.gameObject.SetActive(false);
                UnityPersistentSingleton<UIRootController>.Instance.panHUDScreen.GetComponent<UIHUDScreenController>().ResumeGame();
                // Deactivating here stops the DisableAfterDelay coroutine, so the mission is not
                // given up after a refill.
                gameObject.SetActive(false);

                Messenger.Broadcast<string, uint>("GoldSpent","Extra Arrows", capacityRefill.Cost.Gold);
                Messenger.Broadcast("ArrowsRefilled");
            }
        }
        
        /// <summary>
        /// Waits 1 second, then shows the close notice and counts 5 down to 1, one second per step,
        /// before giving up the mission. That is about 6 seconds after enabling.
        /// </summary>
        private IEnumerator DisableAfterDelay()
        {
            yield return new WaitForSeconds(1.0f);

            int counter = 5;
            lbWindowCloseInst.gameObject.SetActive(true);
            lbWindowTimeRemaining.gameObject.SetActive(true);
            while(counter > 0)
            {
                Debug.Log("i" + counter);
                lbWindowTimeRemaining.text = counter.ToString();
                yield return new WaitForSeconds(1.0f);      
                counter--;

            }

            OnBtnDismissPress();
        }

        private void OnBtnDismissPress()
        {
            gameObject.SetActive(false);
			UnityPersistentSingleton<GameManager>.Instance.GiveUpMission();
        }

        /// <summary>
        /// Shows 3, 2, 1 on lbCounter one second apart, then closes the window and resumes through
        /// GameManager.
        /// </summary>
        private IEnumerator ResumeGame()
        {
            var i = 3;
            
            while(i > 0)
            {
                lbCounter.text = i.ToString();
                yield return new WaitForSeconds(1.0f);
                
                i--;
            }

            gameObject.SetActive(false);
            UnityPersistentSingleton<GameManager>.Instance.ResumeGame();
        }

        /// <summary>
        /// Restores the IAP and back buttons hidden in OnEnable and rewinds every tween, so the
        /// next OnEnable plays them from the start.
        /// </summary>
        private void OnDisable()
        {
            sprtIAPButton.gameObject.SetActive(true);
            wdtBackButton.gameObject.SetActive(true);

            tweenOutOfArrows.ResetToBeginning();
            tweenZombieInfo.ResetToBeginning();            
            tweenCapacityIcon.ResetToBeginning();
            tweenGetArrows.ResetToBeginning();
            tweenPlayOn.ResetToBeginning();
            tweenGiveUp.ResetToBeginning();
            
			Kamcord.Resume();
        }
    }
}
