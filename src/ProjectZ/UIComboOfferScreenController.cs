/*
 * Shows the first combo pack from the IAP manager's assets with its cash, gold and price, and buys
 * one of it on the purchase button. Enabling also resets the IAP screen's menu to MainMenu and
 * broadcasts ScreenEnabled with the IAP screen's name. Disabling broadcasts ScreenDisabled with
 * the same name.
 */
using UnityEngine;
using Cynora.Behaviours;
using Cynora.IAP;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// UI combo offer screen controller.
	/// Purpose of this script is to controll the ui combo offer functionalities.
	/// </summary>
	public class UIComboOfferScreenController : MonoBehaviour {

		public UILabel lbCashUnits;
		public UILabel lbGoldUnits;
		public UILabel lbPackCost;
		IAPItem item;

		void OnEnable()
		{

			UnityPersistentSingleton<UIRootController>.Instance.panIAPScreen.GetComponent<UIIAPScreenController>().menu = UIIAPScreenController.Menu.MainMenu;
			// Only index 0 is read, so ComboPacks needs at least one entry.
			Cynora.ProjectZ.IAP.ComboPack comboPack = UnityPersistentSingleton<Cynora.ProjectZ.IAP.IAPManager>.Instance.Assets.ComboPacks[0];
			// Kept so that OnPurchaseButtonPress buys the same pack that is on display.
			item = comboPack;
			LoadComboPack (comboPack);
			Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.IAPScreen.FriendlyName);
		}

		private void LoadComboPack(Cynora.ProjectZ.IAP.ComboPack comboPack)
		{
			// The #,###0 format groups thousands and keeps at least one digit: 12500 shows as
			// 12,500 and 0 shows as 0.
			lbCashUnits.text = string.Format("{0:#,###0}",comboPack.CashUnits);
			lbGoldUnits.text = string.Format("{0:#,###0}",comboPack.GoldUnits);
			lbPackCost.text =comboPack.Price.ToString();
		}

		private void OnPurchaseButtonPress()
		{
			UnityPersistentSingleton<Cynora.ProjectZ.IAP.IAPManager>.Instance.Store.PurchaseItem(item,1);
		}
		void OnDisable()
		{
			Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.IAPScreen.FriendlyName);
		}
	}
}
