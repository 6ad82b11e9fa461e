/*
 * Base class for promocode backends. Subclasses implement the five request methods and report each
 * outcome by calling the matching protected On... method. By default each On... method passes its
 * arguments to a private Raise... helper, which invokes the matching event only when it has
 * subscribers. Every request kind has a success and a failure event; all but the gift fetch hand
 * the user id list back, so listeners can match a result to the users it was requested for.
 * Because the Raise... helpers are private, subclasses can fire events only through the On...
 * methods, which they may override to change or drop results.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cynora.Promocode
{
    public abstract class AbstractPromocodeProvider
    {
        protected AbstractPromocodeProvider(string gameId)
        {
            GameId = gameId;
        }

        /// <summary>
        /// Gets the current game details.
        /// </summary>
        /// <value>The game identifier. Unique per game. This is set by CSR.</value>
        public string GameId { get; private set; }

        #region Events

        /// <summary>
        /// Raised when promocode query succeeds.
        /// </summary>
        public event Action<List<string>, Hashtable> PromocodeQuerySucceeded;
        /// <summary>
        /// Raised when promo code query fails.
        /// </summary>
        public event Action<List<string>, string> PromocodeQueryFailed;

        /// <summary>
        /// Redeem results: success carries a Hashtable, failure an error string.
        /// </summary>
        public event Action<List<string>, Hashtable> RedeemSucceeded;
        public event Action<List<string>, string> RedeemFailed;

        /// <summary>
        /// Redeem status results: success carries an ArrayList.
        /// </summary>
        public event Action<List<string>, ArrayList> RedeemStatusSucceeded;
        public event Action<List<string>, string> RedeemStatusFailed;

        /// <summary>
        /// Pending reward results: success carries an ArrayList of rewards.
        /// </summary>
        public event Action<List<string>, ArrayList> RewardSucceeded;
        public event Action<List<string>, string> RewardFailed;

        /// <summary>
        /// Gift fetch results carry no user ids, matching GetGifts taking none.
        /// </summary>
        public event Action<ArrayList> GiftsFetchSucceeded;
        public event Action<string> GiftsFetchFailed;

        #endregion

        /// <summary>
        /// Queries the promocode for the given user ids.
        /// </summary>
        /// <param name="userIds">User identifiers.</param>
        /// <param name="promocodeType">Promocode type.</param>
        public abstract void QueryPromocode(List<string> userIds, PromocodeType promocodeType);

        /// <summary>
        /// Subscribers hear about these calls only if the implementation calls the matching On...
        /// method, for example OnRedeemSuccess or OnRedeemFailed after Redeem.
        /// </summary>
        public abstract void Redeem(List<string> userId, string promocode);
        public abstract void GetRedeemStatus(List<string> userId);
        public abstract void GetPendingRewards(List<string> userIds);
        public abstract void GetGifts();

        /// <summary>
        /// Call this method to notify subscribers that query has succeeded.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        protected virtual void OnPromocodeQuerySuccess(List<string> userId, Hashtable promocodeData)
        {
            RaisePromocodeQuerySucceeded(userId, promocodeData);
        }

        /// <summary>
        /// Call this method to notify subscribers that query has failed.
        /// </summary>
        /// <param name="userIds">User identifiers.</param>
        /// <param name="error">Error message.</param>
        protected virtual void OnPromocodeQueryFailed(List<string> userIds, string error)
        {
            RaisePromocodeQueryFailed(userIds, error);
        }

        /// <summary>
        /// An override that does not call base stops RedeemSucceeded from firing.
        /// </summary>
        protected virtual void OnRedeemSuccess(List<string> userIds, Hashtable gifts)
        {
            RaiseRedeemSucceeded(userIds, gifts);
        }

        protected virtual void OnRedeemFailed(List<string> userIds, string error)
        {
            RaiseRedeemFailed(userIds, error);
        }

        protected virtual void OnRedeemStatusSuccess(List<string> userId, ArrayList redeemStatus)
        {
            RaiseRedeemStatusSucceeded(userId, redeemStatus);
        }

        protected virtual void OnRedeemStatusFailed(List<string> userId, string error)
        {
            RaiseRedeemStatusFailed(userId, error);
        }

        protected virtual void OnRewardSuccess(List<string> userIds, ArrayList rewards)
        {
            RaiseRewardSucceeded(userIds, rewards);
        }

        protected virtual void OnRewardFailed(List<string> userIds, string error)
        {
            RaiseRewardFailed(userIds, error);
        }

        protected virtual void OnGiftsFetchSuccess(ArrayList gifts)
        {
            RaiseGiftsFetchSucceeded(gifts);
        }

        protected virtual void OnGiftsFetchFailed(string error)
        {
            RaiseGiftsFetchFailed(error);
        }

        /// <summary>
        /// The null check skips the call when nobody has subscribed; invoking a null delegate would
        /// throw NullReferenceException.
        /// </summary>
        private void RaisePromocodeQuerySucceeded(List<string> userIds, Hashtable promocodeData)
        {
            if (PromocodeQuerySucceeded != null)
            {
                PromocodeQuerySucceeded(userIds, promocodeData);
            }
        }

        private void RaisePromocodeQueryFailed(List<string> userIds, string error)
        {
            if (PromocodeQueryFailed != null)
            {
                PromocodeQueryFailed(userIds, error);
            }
        }

        private void RaiseRedeemSucceeded(List<string> userIds, Hashtable gifts)
        {
            if (RedeemSucceeded != null)
            {
                RedeemSucceeded(userIds, gifts);
            }
        }

        private void RaiseRedeemFailed(List<string> userIds, string error)
        {
            if (RedeemFailed != null)
            {
                RedeemFailed(userIds, error);
            }
        }

        private void RaiseRedeemStatusSucceeded(List<string> userId, ArrayList redeemStatus)
        {
            if (RedeemStatusSucceeded != null)
            {
                RedeemStatusSucceeded(userId, redeemStatus);
            }
        }

        private void RaiseRedeemStatusFailed(List<string> userId, string error)
        {
            if (RedeemStatusFailed != null)
            {
                RedeemStatusFailed(userId, error);
            }
        }

        private void RaiseRewardSucceeded(List<string> userIds, ArrayList rewards)
        {
            if (RewardSucceeded != null)
            {
                RewardSucceeded(userIds, rewards);
            }
        }

        private void RaiseRewardFailed(List<string> userIds, string error)
        {
            if (RewardFailed != null)
            {
                RewardFailed(userIds, error);
            }
        }

        private void RaiseGiftsFetchSucceeded(ArrayList gifts)
        {
            if (GiftsFetchSucceeded != null)
            {
                GiftsFetchSucceeded(gifts);
            }
        }

        private void RaiseGiftsFetchFailed(string error)
        {
            if (GiftsFetchFailed != null)
            {
                GiftsFetchFailed(error);
            }
        }
    }
}
