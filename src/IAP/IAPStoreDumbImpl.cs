/*
 * Provides a store that needs no platform billing. It is always Ready, completes every purchase at
 * once with a fixed transaction identifier, and fails every restore request. The same file defines
 * IAPTransaction, the record passed to RaisePurchaseSucceeded. A transaction is built either
 * directly through Build or from a Google purchase, and can be flattened into a Hashtable keyed by
 * product id, transaction identifier, quantity and state.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Cynora.IAP
{
	public class IAPStoreDumbImpl : IAPStore
	{
		public IAPStoreDumbImpl (IIAPAssets assets) : base (assets)
		{
			
		}
		
		#region implemented abstract members of IAPStore
		
		public override bool Ready { get { return true; } }
		
		public override void RefreshAssets ()
		{
			// No store query runs here, so LastRefreshTime is stamped right after the base
			// refresh.
			base.RefreshAssets ();
			
			LastRefreshTime = DateTime.Now;
		}
		
		public override void PurchaseItem (IAPItem item, int quantity)
		{
			// The purchase succeeds before PurchaseItem returns, with the requested quantity and
			// state Purchased.
			IAPTransaction transaction = IAPTransaction.Build (item, "DUMMY_TRANSACTION_IDENTIFIER", quantity, IAPTransactionState.Purchased);
			RaisePurchaseSucceeded (transaction);
		}
		
		public override void RestoreTransactions ()
		{
			// Restores always fail because this store keeps no purchase history.
			RaiseRestoreTransactionsFailed ("IAPStoreDumbImpl can't keep track of past purchases");
		}
		
		#endregion
	}
		
		public class IAPTransaction
		{
			public IAPItem Item { get; protected set; }
			public string TransactionIdentifier { get; protected set; }
			public int Quantity { get; protected set; }
			public IAPTransactionState State { get; protected set; }
			/// <summary>
			/// The store's signed purchase data and its signature, checked by the receipt verifier.
			/// </summary>
			public string Receipt { get; protected set; }
			public string ReceiptSignature { get; protected set; }
	
			public IAPTransaction ()
			{
			}
	
			/// <summary>
			/// Leaves Receipt and ReceiptSignature null; only FromGooglePurchase fills them.
			/// </summary>
			public static IAPTransaction Build (IAPItem item, string transactionIdentifier, int quanity, IAPTransactionState state)
			{
				return new IAPTransaction {
					Item = item,
					TransactionIdentifier = transactionIdentifier,
					Quantity = quanity,
					State = state
				};
			}
	
			public static IAPTransaction FromGooglePurchase (GooglePurchase purchase, IAPItem item)
			{
				// Throws ArgumentException when the purchase's product id differs from the item's
				// identifier, so a transaction never pairs an item with another product's receipt.
				if (!purchase.productId.Equals (item.ProductIdentifier)) {
					throw new ArgumentException (string.Format ("IAPItem passed {0} does not match the StoreKit product {1}", item.ProductIdentifier, purchase.productId));
				}

				// Each Google purchase counts as one unit. The order id becomes the transaction
				// identifier, and the raw JSON and signature become the receipt pair.
				return new IAPTransaction {
					Item = item,
					TransactionIdentifier = purchase.orderId,
					Quantity = 1,
					State = FromGooglePurchaseState (purchase.purchaseState),
					Receipt = purchase.originalJson,
					ReceiptSignature = purchase.signature
				};
			}
	
			private static IAPTransactionState FromGooglePurchaseState (GooglePurchase.GooglePurchaseState purchaseState)
			{
                // Only PURCHASED maps to Purchased; every other Google state, including cancelled
                // and refunded, becomes Failed.
                switch (purchaseState) {
				case GooglePurchase.GooglePurchaseState.PURCHASED :
					return IAPTransactionState.Purchased;
				    default:
					return IAPTransactionState.Failed;
				}
			}
			
			public Hashtable ToHashtable()
			{
				Hashtable transactionData = new Hashtable ();
				transactionData["productId"] = Item.ProductIdentifier;
				transactionData["transactionIdentifier"] = TransactionIdentifier;
				transactionData["quantity"] = Quantity;
				// The table holds the enum's numeric value rather than its name.
				transactionData["state"] = (int) State;

				return transactionData;
			}
		}
}
