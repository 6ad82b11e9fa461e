/*
 * Tracks which purchaseables are bought and what each one costs, and charges the Wallet in cash or
 * gold. The single instance is created with the class and loads the bought ids from the persistent
 * store. RegisterPurchaseable must be called with an item's cost before CanPurchase or the
 * two-argument Purchase, since both look the cost up by id. A successful purchase marks the id
 * Purchased and rewrites the whole list to the store.
 */
using System.Collections.Generic;
using System;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
		public class PurchaseableManager
		{
				/// <summary>
				/// Purchased ids are stored joined by this one character, so ids a and b are saved
				/// as a|b.
				/// </summary>
				private static readonly char[] purchasesSerializationSeperator = new char[]{'|'};

				private static readonly PurchaseableManager instance = new PurchaseableManager ();

				private Dictionary<string, Cost> costs = new Dictionary<string, Cost> ();
				private Dictionary<string, PurchaseState> purchaseStates = new Dictionary<string, PurchaseState> ();

				private PurchaseableManager ()
				{
						LoadPurchases ();
				}

				public static PurchaseableManager Instance {
						get {
								return instance;
						}
				}

				/// <summary>
				/// An existing state is kept, including one loaded as Purchased. The method always
				/// returns true.
				/// </summary>
				public bool RegisterPurchaseable (Purchaseable purchaseable, Cost cost)
				{
						if (!purchaseStates.ContainsKey (purchaseable.Id)) {
								purchaseStates [purchaseable.Id] = PurchaseState.NotPurchased;
						}

						// Always in sync with game configuration, so always reassign
						costs [purchaseable.Id] = cost;

						return true;
				}

				public PurchaseState GetPurchaseState (Purchaseable purchaseable)
				{
						if (purchaseStates.ContainsKey (purchaseable.Id)) {
								return purchaseStates [purchaseable.Id];
						}

						return PurchaseState.NotPurchased;
				}

				/// <summary>
				/// Checks funds only, not whether the cost applies to that currency. An
				/// unregistered id throws KeyNotFoundException.
				/// </summary>
				public bool CanPurchase (Purchaseable purchaseable, PurchaseCurrency currency)
				{
						Wallet wallet = Wallet.Instance;
						Cost cost = costs [purchaseable.Id];

						if (currency == PurchaseCurrency.Cash && !wallet.CanWithdrawCash (cost.Cash)) {
								return false;
						}

						if (currency == PurchaseCurrency.Gold && !wallet.CanWithdrawGold (cost.Gold)) {
								return false;
						}

						return true;
				}

				public PurchaseAttemptResult Purchase (Purchaseable purchaseable, PurchaseCurrency currency)
				{
						return Purchase (purchaseable, currency, costs [purchaseable.Id]);
				}

				public PurchaseAttemptResult Purchase (Purchaseable purchaseable, PurchaseCurrency currency, Cost cost)
				{
						// Consumables skip this check, so they can be bought again even after
						// being marked Purchased.
						if (GetPurchaseState (purchaseable) == PurchaseState.Purchased && purchaseable.Type == PurchaseableType.NonConsumable) {
								return PurchaseAttemptResult.AlreadyPurchased;
						}

						// The checks run in order: ownership, currency applicability, funds, then
						// the withdrawal. The first one that fails decides the result.
						if (currency == PurchaseCurrency.Cash && !cost.CashApplicable) {
								return PurchaseAttemptResult.CashNotSupported;
						}

						if (currency == PurchaseCurrency.Gold && !cost.GoldApplicable) {
								return PurchaseAttemptResult.GoldNotSupported;
						}

						Wallet wallet = Wallet.Instance;

						if (currency == PurchaseCurrency.Cash && !wallet.CanWithdrawCash (cost.Cash)) {
								return PurchaseAttemptResult.NotEnoughCash;
						}

						if (currency == PurchaseCurrency.Gold && !wallet.CanWithdrawGold (cost.Gold)) {
								return PurchaseAttemptResult.NotEnoughGold;
						}

						// A cost field is 0 when its currency does not apply, but the checks above
						// have already returned in that case.
						uint value = currency == PurchaseCurrency.Cash ? cost.Cash : cost.Gold;

						if (wallet.Withdraw (value, currency)) {
								purchaseStates [purchaseable.Id] = PurchaseState.Purchased;
								SavePurchases ();
								return PurchaseAttemptResult.Success;
						}

						return PurchaseAttemptResult.IndeterminateFailure;
				}

				/// <summary>
				/// Unlike Purchase, this also refuses consumables already marked Purchased, and it
				/// charges nothing.
				/// </summary>
				public PurchaseAttemptResult PurchaseForFree (Purchaseable purchaseable)
				{
						if (GetPurchaseState (purchaseable) == PurchaseState.Purchased) {
								return PurchaseAttemptResult.AlreadyPurchased;
						}

						purchaseStates [purchaseable.Id] = PurchaseState.Purchased;
						SavePurchases ();
						return PurchaseAttemptResult.Success;
				}

				/// <summary>
				/// Charges a fixed 10 gold and records no purchase state.
				/// </summary>
				public PurchaseAttemptResult PurchaseEnergy ()
				{
						const uint EnergyCost = 10; // Currency : Gold (the only accepted currency)
						Wallet wallet = Wallet.Instance;
						if (wallet.CanWithdrawGold (EnergyCost)) {
								wallet.WithdrawGold (EnergyCost);
								return PurchaseAttemptResult.Success;
						}

						return PurchaseAttemptResult.NotEnoughGold;
				}

				private void LoadPurchases ()
				{
						IPersistentStore store = PersistentStoreFactory.GetPersistentStore ();

						string serializedPurchases = store.GetString ("purchases", string.Empty);

						// Splitting an empty stored string would yield one empty id, so an empty
						// string is skipped.
						if (serializedPurchases.Length > 0) {
								string[] idStringArray = serializedPurchases.Split (purchasesSerializationSeperator);

								foreach (string id in idStringArray) {
										purchaseStates [id] = PurchaseState.Purchased;
								}
						}
				}

				private void SavePurchases ()
				{
						List<string> purchasedIds = new List<string> ();

						// Only Purchased entries are written. NotPurchased entries exist only for
						// the current session.
						foreach (KeyValuePair<string,PurchaseState> entry in purchaseStates) {
								if (entry.Value == PurchaseState.Purchased) {
										purchasedIds.Add (entry.Key);
								}
						}

						// Store purchases as seperation of id name + seperator + id name
						string stringSeperator = purchasesSerializationSeperator [0].ToString ();
						string serializedPurchases = String.Join(stringSeperator, purchasedIds.ToArray());

						IPersistentStore store = PersistentStoreFactory.GetPersistentStore ();
						store.SetString ("purchases", serializedPurchases);
						store.Save ();
				}
		}
}
