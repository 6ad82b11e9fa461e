/*
 * Adapts the Google Play in-app billing plugin to the IAPStore base class. The constructor
 * subscribes to the plugin manager's static events and then starts billing, and the store becomes
 * Ready only when the billing-supported event arrives. RefreshAssets requests inventory for every
 * known product; the success handler consumes owned consumables and updates each matching IAPItem
 * from its SKU data. A consumable purchase is reported only after its consume call succeeds, while
 * other item types are reported as soon as the purchase succeeds. Purchase and consume failures
 * both surface as cancellations.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Cynora.IAP
{
	public class IAPStoreAndroidImpl : IAPStore
	{
		/// <summary>
		/// Set by the billing-supported and billing-not-supported events; false until the plugin
		/// answers.
		/// </summary>
		private bool ready;
		/// <summary>
		/// True between a queryInventory request and its success or failure handler.
		/// </summary>
		private bool isQuerying;
		
		public IAPStoreAndroidImpl (IIAPAssets assets, string licenseKey) : base (assets)
		{
			// Handlers are attached before GoogleIAB.init, so any answer raised by init reaches
			// them.
			GoogleIABManager.billingSupportedEvent += HandleBillingSupported;
			GoogleIABManager.billingNotSupportedEvent += HandleBillingNotSupported;
			GoogleIABManager.queryInventorySucceededEvent += HandleQueryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent += HandleQueryInventoryFailed;
			GoogleIABManager.purchaseSucceededEvent += HandlePurchaseSucceeded;
			GoogleIABManager.purchaseFailedEvent += HandlePurchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent += HandleConsumePurchaseSucceeded;
			GoogleIABManager.consumePurchaseFailedEvent += HandleConsumePurchaseFailed;
			
			ready = false;
			GoogleIAB.init (licenseKey);
		}
		
		#region IAPStore overridden properties and methods
		
		public override bool Ready {
			get { return ready; }
		}
		
		public override void RefreshAssets ()
		{
			// A refresh while a query is pending is dropped, so only one inventory request runs at
			// a time.
			if (isQuerying)
			{
				return;
			}
			
			base.RefreshAssets ();
			
			string[] identifiers = assets.AllItems.Select (i => i.ProductIdentifier).ToArray ();
			// Results arrive later through HandleQueryInventorySucceeded or
			// HandleQueryInventoryFailed, and both clear isQuerying.
			GoogleIAB.queryInventory (identifiers);
			
			isQuerying = true;
		}

		public override void PurchaseItem (IAPItem item, int quantity)
		{
			// Only the product identifier is sent, and FromGooglePurchase gives each Google
			// purchase a Quantity of 1.
			GoogleIAB.purchaseProduct (item.ProductIdentifier);
		}
		
		public override void RestoreTransactions ()
		{
			// Not Supported on Android
		}
		
		#endregion
		
		private void HandleBillingSupported ()
		{
			ready = true;
		}

		private void HandleBillingNotSupported (string message)
		{
			Debug.LogError ("Google IAB not supported on this device: " + message);
			ready = false;
		}
		
		private void HandleQueryInventorySucceeded (List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos)
		{
			// Cancelled or refunded purchases are skipped. Consumables still owned are consumed
			// now, and HandleConsumePurchaseSucceeded then reports them as purchases. Other item
			// types are left as they are.
			foreach (GooglePurchase purchase in purchases)
			{
				bool itemIsNotConsumed = 
					   purchase.purchaseState == GooglePurchase.GooglePurchaseState.CANCELLED
					|| purchase.purchaseState == GooglePurchase.GooglePurchaseState.REFUNDED;
				
				if(itemIsNotConsumed)
				{
					continue;
				}
				
				IAPItem item = assets.GetItem (purchase.productId);
				if(item.Type == IAPItemType.Consumable)
				{
					GoogleIAB.consumeProduct (purchase.productId);
				}
			}
			
			// Starts with every known identifier and removes each one that receives SKU data, then
			// logs whatever remains. Example: items A, B and C with SKU data for A and C leaves
			// "B" in the log.
			List<string> itemNotUpdated = assets.AllItems.Select (i => i.ProductIdentifier).ToList ();
			foreach (GoogleSkuInfo skuInfo in skuInfos)
			{
				IAPItem item = assets.AllItems.Find(i => i.ProductIdentifier.Equals(skuInfo.productId));
				if(item == null)
				{
					Debug.LogError (string.Format ("Received product {0} with no matching IAPItem", skuInfo.productId));
					continue;
				}
				
                item.Update(skuInfo);
				
				itemNotUpdated.Remove (item.ProductIdentifier);
			}
			
			if(itemNotUpdated.Count != 0)
			{
				string missingSkus = string.Join (",", itemNotUpdated.ToArray());
				Debug.Log (string.Format ("Did not receive data for the following items from product store {{{0}}}", missingSkus));
			}
			
			// LastRefreshTime is set only on success; a failed query just clears isQuerying.
			isQuerying = false;
			LastRefreshTime = DateTime.Now;
		}
		
		private void HandleQueryInventoryFailed (string message)
		{
			Debug.LogError ("Could not retrieve data from store: " + message);
			
			isQuerying = false;
		}
		
		private void HandlePurchaseSucceeded (GooglePurchase purchase)
		{
			// Cancelled or refunded states end here without raising any event.
			bool itemIsNotConsumed = 
				   purchase.purchaseState == GooglePurchase.GooglePurchaseState.CANCELLED
				|| purchase.purchaseState == GooglePurchase.GooglePurchaseState.REFUNDED;
			
			if(itemIsNotConsumed)
			{
				return;
			}
			
			IAPItem item = assets.GetItem (purchase.productId);
			if(item.Type == IAPItemType.Consumable)
			{
				// Consumables are reported later from HandleConsumePurchaseSucceeded, once the
				// store confirms the consume.
				GoogleIAB.consumeProduct (purchase.productId);
			}
			else
			{
				IAPTransaction transaction = IAPTransaction.FromGooglePurchase (purchase, item);
				RaisePurchaseSucceeded (transaction);
			}
		}
		
		private void HandlePurchaseFailed (string message, int response)
		{
			// Failures reach listeners through the cancelled event, with the plugin message and
			// response code in the text.
			RaisePurchaseCancelled (string.Format ("Error : {0}, Response code: {1}", message, response));
		}
		
		private void HandleConsumePurchaseSucceeded (GooglePurchase purchase)
		{
			IAPItem item = assets.GetItem (purchase.productId);
			IAPTransaction transaction = IAPTransaction.FromGooglePurchase (purchase, item);
			RaisePurchaseSucceeded (transaction);
		}
		
		private void HandleConsumePurchaseFailed (string error)
		{
			// The consume failure event carries no response code, so -1 is passed and the failure
			// is reported as a cancellation, like a purchase failure.
			HandlePurchaseFailed (error, -1);
		}
	}
}
