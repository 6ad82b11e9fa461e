/*
 * Drives the stamina refill popup. On enable it announces itself and shows the gold price. At 10
 * units it shows a full-stamina message with the refill button hidden; otherwise it runs a
 * once-per-second countdown to the next stamina unit. A gold refill opens the IAP popup when the
 * wallet is short. A successful purchase instead refills by 10, closes the popup and broadcasts
 * the spend. Ad video and alert callbacks can also close the popup, and OnEnable and OnDisable
 * bracket its lifetime with ScreenEnabled and ScreenDisabled broadcasts.
 */
using UnityEngine;
using System;
using System.Collections;
using Cynora.GUI.nGUI;
using Cynora.Behaviours;
using Cynora.GUI.AlertView;

namespace Cynora.ProjectZ
{    
    public class UIRefillEnergyScreenController : MonoBehaviour
    {
        /// <summary>
        /// Used as localization keys, passed through Localization.Get before display.
        /// </summary>
        private const string NOT_ENOUGH_STAMINA_TEXT = "Not Enough Stamina!";
        private const string GET_MORE_STAMINA_TEXT = "Get More Stamina!";

		public UILabel lbHeader;
        public UILabel lbGoldRequired;
        public UILabel lbInstruction;
        public GameObject trophyGlowEffect;
        public UIWidget wdtRefillButton;

        private UIRootController uiRootController;

        /// <summary>
        /// Price of a refill in gold; compared with Wallet.Instance.Gold and sent as the GoldSpent
        /// amount.
        /// </summary>
        public uint goldRequired = 10;

        /// <summary>
        /// Called by other screens before they activate this one; any header type other than these
        /// two leaves the previous header text in place.
        /// </summary>
        public void SetHeaderText(RefillEnergyHeaderType type)
        {
            if ( type == RefillEnergyHeaderType.GetMoreStamina )
            {
                lbHeader.text = Localization.Get(GET_MORE_STAMINA_TEXT).ToUpper();
            }
            else if (type == RefillEnergyHeaderType.NotEnoughStamina)
            {
                lbHeader.text = Localization.Get(NOT_ENOUGH_STAMINA_TEXT).ToUpper();
            }            
        }

        void OnEnable()
        {
            Messenger.Broadcast("ScreenEnabled", ScreenCode.EnergyRefillScreen.FriendlyName);

            uiRootController = UIRootController.Instance;

            // This text is replaced in the full-stamina branch below, or by the timer coroutine on
            // its first pass when the next unit time is still ahead.
            lbInstruction.text = string.Format(Localization.Get(LocalizationKeys.STAMINA_REFILL_INST_KEY), 10);
            lbGoldRequired.text = goldRequired.ToString();

            trophyGlowEffect.gameObject.SetActive(false);

            // At exactly 10 units the button is hidden; otherwise the countdown starts. Unity
            // stops coroutines when the object is deactivated, so each enable has to start it
            // again.
            if(EnergyManager.Instance.CurrentEnergyUnits==10)
            {
                wdtRefillButton.gameObject.SetActive(false);
                lbInstruction.text = Localization.Get(LocalizationKeys.STAMINA_IS_FULL_KEY);
			}
            else
            {
                wdtRefillButton.gameObject.SetActive(true);
                StopCoroutine("UpdateEnergyTimer");
                StartCoroutine(UpdateEnergyTimer());
            }
        }

        void OnBtnRefillPress()
        {
            // Short on gold: the IAP popup is given the full price, not the difference, and this
            // screen stays open.
            if (Wallet.Instance.Gold < goldRequired)
            {
                UnityPersistentSingleton<UIRootController>.Instance.panIAPPopUpScreen.GetComponent<UIIAPPopUpScreenController>().SetAmountRequired(Convert.ToInt32(goldRequired), PurchaseCurrency.Gold);
                UnityPersistentSingleton<UIRootController>.Instance.panIAPPopUpScreen.gameObject.SetActive(true);
            }
            else
            {
                // Energy is refilled and the events broadcast only when the purchase reports
                // Success; any other result changes nothing here.
                if (PurchaseableManager.Instance.PurchaseEnergy() == PurchaseAttemptResult.Success)
                {
                    EnergyManager.Instance.RefillEnergy(10);

                    gameObject.SetActive(false);
                    
                    Messenger.Broadcast("GoldSpent", "Energy", goldRequired);

                    Messenger.Broadcast("EnergyRefilled");
                }
            }
        }

		private IEnumerator UpdateEnergyTimer ()
		{
            // Loops until the object is deactivated, refreshing the instruction label once a
            // second.
            EnergyManager energyMgr = UnityPersistentSingleton<EnergyManager>.Instance;
            while (true)
            {
                string energyText = string.Empty;
                

                if (energyMgr.CurrentEnergyUnits == 10)
                {
                    energyText = Localization.Get(LocalizationKeys.STAMINA_IS_FULL_KEY);
                }
                else if (DateTime.Compare(DateTime.Now, energyMgr.NextEnergyUnitTime) < 0)
                {
                    TimeSpan timeLeft = energyMgr.NextEnergyUnitTime - DateTime.Now;
                    // Minutes and seconds are not zero-padded: 1 minute 5 seconds left gives
                    // "1:5". Hours are not included.
                    string strTimeLeft = timeLeft.Minutes.ToString() + ":" + timeLeft.Seconds.ToString();

                    energyText = string.Format(Localization.Get(LocalizationKeys.STAMINA_REFILL_INST_KEY), strTimeLeft);
                }

                // When stamina is not full and the next unit time has already passed, energyText
                // stays empty and the label keeps its previous text.
                if(! string.IsNullOrEmpty(energyText))
                    lbInstruction.text = energyText;

                yield return new UnityEngine.WaitForSeconds(1);
            }            
		}
        
		void OnBtnFreeGoldPress()
		{
			uiRootController.panPromocodeScreen.gameObject.SetActive(true);
		}

        /// <summary>
        /// Ad video callback: a shown video grants one unit, shows an alert and closes the screen;
        /// MuteAudio runs whether or not it was shown.
        /// </summary>
        void OnVideoFinished(bool isShown)
        {
            if (isShown)
            {
                EnergyManager.Instance.RefillEnergy(1);
                UnityPersistentSingleton<Cynora.GUI.AlertView.AlertView>.Instance.Init("Stamina Refilled by 1", null, "Ok");
                Messenger.Broadcast<AdLocation>("VideoWatched", AdLocation.Energy);
                gameObject.SetActive(false);
            }

            UnityPersistentSingleton<AudioManager>.Instance.MuteAudio();
        }

        /// <summary>
        /// Only button 0 acts: it closes this screen and opens the IAP screen on its gold menu.
        /// </summary>
        void OnAltertViewClick(int buttonIndex)
        {
            if (buttonIndex == 0)
            {
                gameObject.SetActive(false);
                uiRootController.panIAPScreen.GetComponent<UIIAPScreenController>().menu = UIIAPScreenController.Menu.GoldMenu;
                UIWindow.Show(uiRootController.panIAPScreen);
            }
        }

        void OnBtnDismissPress()
        {
            // Dismissing shows the trophy glow that OnEnable hid.
            trophyGlowEffect.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }

		void OnFreeAdButtonClick ()
		{
			Messenger.Broadcast<AdLocation>("AdRewardVideoRequested", AdLocation.Store);
		}
        
        void OnDisable()
        {
            Messenger.Broadcast("ScreenDisabled", ScreenCode.EnergyRefillScreen.FriendlyName);
        }
	}
}
