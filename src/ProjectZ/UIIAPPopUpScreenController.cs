/*
 * Shows a pop-up that offers two currency packs when the player lacks cash or gold, and closes
 * once a purchase succeeds. A caller sets the needed amount and currency through SetAmountRequired
 * before activating the object, because OnEnable reads both to choose which pack list to show.
 * OnEnable subscribes to the store's purchase event and hides the back and IAP buttons, and
 * OnDisable undoes both, so each activation pairs with one subscription. GetBestFitPack picks the
 * first offer as the smallest pack that covers the need. The second offer is a larger pack with a
 * discount.
 */
using UnityEngine;
using Cynora.ProjectZ.IAP;
using Cynora.Behaviours;
using Cynora.GUI.AlertView;
using Cynora.IAP;
using Cynora.ProjectZ.BobTheBuilder;

namespace Cynora.ProjectZ
{
	public class UIIAPPopUpScreenController : MonoBehaviour
	{
		private const string HEADER_CASH_TEXT = "YOU NEED MORE CASH!";
		private const string HEADER_GOLD_TEXT = "YOU NEED MORE GOLD!";

		public UILabel lbHeader;
		public UILabel lbFirstOfferHeader;
		public UILabel lbSecondOfferHeader;
		public UILabel lbFirstOfferCurrencyUnits;
		public UILabel lbSecondOfferCurrencyUnits;
		public UILabel lbFirstOfferPrice;
		public UILabel lbSecondOfferPrice;
		public UILabel lbDiscount;
		public UITexture txrFirstOfferIcon;
		public UITexture txrSecondOfferIcon;
		public UIWidget wdtBackButton;
		public UIWidget wdtFreeGoldButton;
		public UISprite sprtIAPButton;

		/// <summary>
		/// Fields keep their values between activations, so a pop-up enabled without a fresh
		/// SetAmountRequired call shows the last request again.
		/// </summary>
		private PurchaseCurrency purchaseCurrency;
		private int requiredAmount;
		private CurrencyPack firstPack;
		private CurrencyPack secondPack;

		public void SetAmountRequired (int amount, PurchaseCurrency purchaseCurrency)
		{
			this.purchaseCurrency = purchaseCurrency;
			requiredAmount = amount;
		}

		void OnEnable ()
		{
			Cynora.Behaviours.UnityPersistentSingleton<IAPManager>.Instance.Store.PurchaseSucceeded += OnPurchaseSucceeded;
			wdtBackButton.gameObject.SetActive(false);
			sprtIAPButton.gameObject.SetActive(false);
			// Any value other than Cash takes the gold branch, and only that branch shows the free
			// gold button.
			if (purchaseCurrency == PurchaseCurrency.Cash)
			{
				ShowCashPacks ();
				wdtFreeGoldButton.gameObject.SetActive(false);
			}
			else
			{
				ShowGoldPacks ();
				wdtFreeGoldButton.gameObject.SetActive(true);
			}
			// The same message is sent on enable and on disable, so listeners hear of each opening
			// and each closing.
			Messenger.Broadcast("PromptedForIAP");
		}

		private void ShowCashPacks ()
		{
			lbHeader.text = Localization.Get (LocalizationKeys.NEED_MORE_CASH_KEY);
			var packs = Cynora.Behaviours.UnityPersistentSingleton<IAPManager>.Instance.Assets.CashPacks;
			// Example with packs of 100, 500 and 1200 units and a need of 300: firstPack is 500,
			// and the loop then asks for 501 and gets 1200.
			firstPack = GetBestFitPack (packs, requiredAmount);
			int amount = firstPack.Units;
			// Looks for a larger pack with a positive discount. Each pass asks for one more unit
			// than the last candidate, so the loop stops when such a pack is found or no larger pack is left.
			do
			{
				secondPack = GetBestFitPack (packs, amount + 1);
				// If firstPack is already the largest pack, the search returns it again and the
				// loop ends here, so both offers show the same pack.
				if (secondPack.Units <= amount) break;
				amount = secondPack.Units + 1;
			} while (secondPack.GetDiscountPercentage () <= 0);
			lbFirstOfferHeader.text = Localization.Get(firstPack.Title).ToUpper();
			lbSecondOfferHeader.text = Localization.Get(secondPack.Title).ToUpper();
			lbFirstOfferPrice.text = firstPack.Price.ToString();
			lbSecondOfferPrice.text = secondPack.Price.ToString ();
			// Groups thousands with the current culture's separator, so 12500 shows as 12,500 in
			// English cultures and zero prints as 0.
			lbFirstOfferCurrencyUnits.text = string.Format("{0:#,###0}", firstPack.Units);
			lbSecondOfferCurrencyUnits.text = string.Format("{0:#,###0}", secondPack.Units);
			// The bundle ref is held only while the two icons load and is released right after.
			IAssetBundleRef assetBundleRef = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
			txrFirstOfferIcon.mainTexture = assetBundleRef.LoadAsset<Texture> (firstPack.ImagePath);
			txrSecondOfferIcon.mainTexture = assetBundleRef.LoadAsset<Texture> (secondPack.ImagePath);
			Wendy.Instance.ReleaseAssetBundleRef(assetBundleRef);
			lbDiscount.text = string.Format (Localization.Get(LocalizationKeys.MORE_FREE_KEY), secondPack.GetDiscountPercentage());
		}

		/// <summary>
		/// Returns the pack with the fewest units that still meets amount, or the largest pack when
		/// none does. The first pass finds the largest pack, and the second narrows to smaller
		/// packs that still cover amount. The list must hold at least one pack, since packs[0] is
		/// read first. With units 100, 500 and 1200, an amount of 300 gives 500 and an amount of
		/// 2000 gives 1200.
		/// </summary>
		private CurrencyPack GetBestFitPack (System.Collections.Generic.List<CurrencyPack> packs, int amount)
		{
			CurrencyPack bestFitPack = packs [0];
			foreach (CurrencyPack usefullPack in packs) {
				if (usefullPack.Units > bestFitPack.Units)
				{
					bestFitPack = usefullPack;
				}
			}
			foreach (CurrencyPack usefullPack in packs)
			{
				if (usefullPack.Units >= amount && usefullPack.Units < bestFitPack.Units)
				{
					bestFitPack = usefullPack;
				}
			}
			return bestFitPack;
		}

		private void ShowGoldPacks ()
		{
			lbHeader.text = Localization.Get (LocalizationKeys.NEED_MORE_GOLD_KEY);
			var packs = Cynora.Behaviours.UnityPersistentSingleton<IAPManager>.Instance.Assets.GoldPacks;
			firstPack = GetBestFitPack (packs, requiredAmount);
			int amount = firstPack.Units;
			do
			{
				secondPack = GetBestFitPack (packs, amount + 1);
				if (secondPack.Units <= amount) break;
				amount = secondPack.Units + 1;
			} while (secondPack.GetDiscountPercentage () <= 0);
			lbFirstOfferHeader.text = Localization.Get(firstPack.Title.ToUpper());
			lbSecondOfferHeader.text = Localization.Get(secondPack.Title.ToUpper());
			lbFirstOfferPrice.text = firstPack.Price.ToString();
			lbSecondOfferPrice.text = secondPack.Price.ToString ();
			lbFirstOfferCurrencyUnits.text = string.Format("{0:#,###0}", firstPack.Units);
			lbSecondOfferCurrencyUnits.text = string.Format("{0:#,###0}", secondPack.Units);
			IAssetBundleRef assetBundleRef = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
			txrFirstOfferIcon.mainTexture = assetBundleRef.LoadAsset<Texture> (firstPack.ImagePath);
			txrSecondOfferIcon.mainTexture = assetBundleRef.LoadAsset<Texture> (secondPack.ImagePath);
			Wendy.Instance.ReleaseAssetBundleRef(assetBundleRef);
			lbDiscount.text = string.Format (Localization.Get(LocalizationKeys.MORE_FREE_KEY), secondPack.GetDiscountPercentage());
		}

		private void OnFirstOfferBuyPress ()
		{
			// Buys one of the pack chosen on the last enable, which is the pack shown on screen.
			Cynora.Behaviours.UnityPersistentSingleton<IAPManager>.Instance.Store.PurchaseItem (firstPack, 1);
		}

		private void OnSecondOfferBuyPress ()
		{
			Cynora.Behaviours.UnityPersistentSingleton<IAPManager>.Instance.Store.PurchaseItem (secondPack, 1);
		}

		private void OnBtnDismissPress ()
		{
			gameObject.SetActive (false);
		}

		private void OnBtnFreeGoldPress ()
		{
			Cynora.Behaviours.UnityPersistentSingleton<UIRootController>.Instance.panPromocodeScreen.gameObject.SetActive(true);
		}

		/// <summary>
		/// Closing here triggers OnDisable, which unsubscribes this handler and restores the hidden
		/// buttons.
		/// </summary>
		private void OnPurchaseSucceeded(Cynora.IAP.IAPStore store, IAPTransaction transaction)
		{
			gameObject.SetActive (false);
		}

		private void OnDisable ()
		{
			Cynora.Behaviours.UnityPersistentSingleton<IAPManager>.Instance.Store.PurchaseSucceeded -= OnPurchaseSucceeded;
			wdtBackButton.gameObject.SetActive(true);
			sprtIAPButton.gameObject.SetActive(true);
			Messenger.Broadcast("PromptedForIAP");
		}
	}
}
