using System;
using UnityEngine;

namespace Cynora.IAP
{
	/// <summary>
	/// The app store the game sells its items through. Each platform's store says whether it is
	/// ready, refreshes the items' store data, runs purchases and reports them through the events.
	/// </summary>
	public abstract class IAPStore
	{
		protected IIAPAssets assets;

		protected IAPStore(IIAPAssets assets)
		{
			this.assets = assets;
		}

		public event Action<IAPStore, IAPTransaction> PurchaseSucceeded;
		public event Action<IAPStore, string> PurchaseFailed;
		public event Action<IAPStore, string> PurchaseCancelled;

		public abstract bool Ready { get; }

		/// <summary>
		/// When the items' store data was last refreshed.
		/// </summary>
		public DateTime LastRefreshTime { get; protected set; }

		public virtual void RefreshAssets()
		{
			Debug.Log("Refreshing the store's items");
		}

		public abstract void PurchaseItem(IAPItem item, int quantity);

		public abstract void RestoreTransactions();

		protected void RaisePurchaseSucceeded(IAPTransaction transaction)
		{
			if (PurchaseSucceeded != null)
				PurchaseSucceeded(this, transaction);
		}

		/// <summary>
		/// Nothing listens for a failed restore: it is logged.
		/// </summary>
		protected void RaiseRestoreTransactionsFailed(string message)
		{
			Debug.LogWarning("Restoring purchases failed: " + message);
		}

		protected void RaisePurchaseCancelled(string message)
		{
			if (PurchaseCancelled != null)
				PurchaseCancelled(this, message);
		}
	}
}
