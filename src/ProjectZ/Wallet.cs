/*
 * Holds the player's cash and gold as a lazily created singleton whose constructor loads both
 * balances from the persistent store. Every successful change saves both balances at once and then
 * raises a Spent or Earned event with the balance before the change and the amount. The
 * currency-generic methods dispatch on PurchaseCurrency and return false for any other currency. A
 * withdrawal larger than the balance is refused, and the balance is left unchanged.
 */
using System;
using UnityEngine;
using Cynora.Persistence;
using Cynora.Utils;

namespace Cynora.ProjectZ {
public class Wallet {
    private const string CASH_KEY = "wallet_cash";
    private const string GOLD_KEY = "wallet_gold";

    private static Wallet instance;
    private Wallet () {
        Load();
    }

    /// <summary>
    /// Spent handlers receive (balance before, amount); Earned handlers also receive whether the
    /// amount came from an in-app purchase.
    /// </summary>
    public event Action<uint, uint> CashSpent;
    public event Action<uint, uint, bool> CashEarned;
    public event Action<uint, uint> GoldSpent;
    public event Action<uint, uint, bool> GoldEarned;

    #region Property: Instance
    public static Wallet Instance {
        get {
            // The first access creates the instance and so loads the balances.
            if (instance == null) {
                instance = new Wallet();
            }
            return instance;
        }
    }
    #endregion

    #region Property: Cash
    public uint Cash { 
        get; 
        private set; 
    }
    #endregion

    #region Property: Gold
    public uint Gold { 
        get; 
        private set; 
    }
    #endregion

    #region Can withdraw
    public bool CanWithdraw(uint amount, PurchaseCurrency currency) {
        if (currency == PurchaseCurrency.Cash) {
            return CanWithdrawCash(amount);
        } else if (currency == PurchaseCurrency.Gold) {
            return CanWithdrawGold(amount);
        }
        return false;
    }

    public bool CanWithdrawCash(uint amountInCash) {
        return (Cash >= amountInCash);
    }

    public bool CanWithdrawGold(uint amountInGold) {
        return (Gold >= amountInGold);
    }
    #endregion

    #region Withdraw
    public bool Withdraw(uint amount, PurchaseCurrency currency) {
        if (currency == PurchaseCurrency.Cash) {
            return WithdrawCash(amount);
        } else if (currency == PurchaseCurrency.Gold) {
            return WithdrawGold(amount);
        }
        return false;
    }

    public bool WithdrawCash(uint amountInCash) {
        // Example: with 100 cash, withdrawing 30 leaves 70 and raises CashSpent(100, 30);
        // withdrawing 120 returns false.
        if (CanWithdrawCash(amountInCash)) {
            Cash -= amountInCash;
            Save();
            DelegateUtils.SafeInvokeHandlers(CashSpent, Cash + amountInCash, amountInCash);
            return true;
        }
        return false;
    }

    public bool WithdrawGold(uint amountInGold) {
        if (CanWithdrawGold(amountInGold)) {
            Gold -= amountInGold;
            Save();
            DelegateUtils.SafeInvokeHandlers(GoldSpent, Gold + amountInGold, amountInGold);
            return true;
        }
        return false;
    }
    #endregion

    #region Deposit
    public bool Deposit(uint amount, PurchaseCurrency currency, bool fromIAP = false) {
        if (currency == PurchaseCurrency.Cash) {
            return DepositCash(amount, fromIAP);
        } else if (currency == PurchaseCurrency.Gold) {
            return DepositGold(amount, fromIAP);
        }
        return false;
    
    }

    /// <summary>
    /// Deposits always succeed and return true.
    /// </summary>
    public bool DepositCash(uint amountInCash, bool fromIAP = false) {
        Cash += amountInCash;
        Save();
        // Example: 70 cash plus a deposit of 50 gives 120 and raises CashEarned(70, 50, fromIAP).
        DelegateUtils.SafeInvokeHandlers(CashEarned, Cash - amountInCash, amountInCash, fromIAP);
        return true;
    }
    
    public bool DepositGold(uint amountInGold, bool fromIAP = false) {
        Gold += amountInGold;
        Save();
        DelegateUtils.SafeInvokeHandlers(GoldEarned, Gold - amountInGold, amountInGold, fromIAP);
        return true;
    }
    #endregion

    private void Load() {
        IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
        // Balances missing from the store default to 0; the store holds ints, so they are
        // converted to uint here.
        Cash = Convert.ToUInt32(store.GetInt(CASH_KEY, 0));
        Gold = Convert.ToUInt32(store.GetInt(GOLD_KEY, 0));
    }
    
    private void Save() {
        IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
        // Both balances are written on every save, whichever one changed.
        store.SetInt(CASH_KEY, Convert.ToInt32(Cash));
        store.SetInt(GOLD_KEY, Convert.ToInt32(Gold));
        store.Save();
    }
}
}
