using System;
using System.Collections.Generic;
using UnityEngine;
using Cynora.Behaviours;
using Cynora.ProjectZ.TimedEvents;
using Cynora.ProjectZ.TimedEvents.OnlineArena;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// The online arena's reward screen after a match: it shows the rewards won, or those of the
	/// tiers just reached, and pays them in when the player claims them. Tier selection opens next.
	/// </summary>
	public class UIOnlineArenaClaimRewardScreenController : MonoBehaviour
	{
		public UIRewardPopupController rewardPopup;

		private List<Rewards> rewardsToClaim = new List<Rewards>();

		public void SetRewards(Rewards rewards)
		{
			rewardsToClaim.Clear();
			rewardsToClaim.Add(rewards);
			rewardPopup.ShowPopup(rewards);
		}

		/// <summary>
		/// Each entry is the trophy count of a tier reached; the arena's reward table gives its
		/// rewards. The popup shows the last tier's.
		/// </summary>
		public void SetTier(List<int> tierRewards)
		{
			rewardsToClaim.Clear();
			OnlineArenaRewardManager rewardManager = UnityPersistentSingleton<OnlineArenaManager>.Instance.OnlineArenaRewardManagerInstance;
			foreach (int trophies in tierRewards)
			{
				Rewards rewards = rewardManager.GetRewardForTrophy(trophies);
				if (rewards != null)
				{
					rewardsToClaim.Add(rewards);
				}
			}
			rewardPopup.ShowPopup(tierRewards[tierRewards.Count - 1]);
		}

		private void OnBtnClaimPress()
		{
			foreach (Rewards rewards in rewardsToClaim)
			{
				foreach (KeyValuePair<EventRewardType, object> reward in rewards.AvailableRewards)
				{
					Pay(reward.Key, reward.Value);
				}
			}
			rewardsToClaim.Clear();

			gameObject.SetActive(false);
			UnityPersistentSingleton<UIRootController>.Instance.panTierSelectionScreen.gameObject.SetActive(true);
		}

		/// <summary>
		/// A bow reward names the bow, which is then owned; the others are amounts.
		/// </summary>
		internal static void Pay(EventRewardType type, object value)
		{
			switch (type)
			{
				case EventRewardType.Cash: Wallet.Instance.DepositCash(Convert.ToUInt32(value)); break;
				case EventRewardType.Gold: Wallet.Instance.DepositGold(Convert.ToUInt32(value)); break;
				case EventRewardType.PowerupRadar: PowerupsInventory.Instance.AddRadar(Convert.ToUInt32(value)); break;
				case EventRewardType.PowerupSlowTime: PowerupsInventory.Instance.AddBulletTime(Convert.ToUInt32(value)); break;
				case EventRewardType.PowerupFatal: PowerupsInventory.Instance.AddFatal(Convert.ToUInt32(value)); break;
				case EventRewardType.Energy: UnityPersistentSingleton<EnergyManager>.Instance.RefillEnergy(Convert.ToInt32(value)); break;
				case EventRewardType.Bow: PurchaseableManager.Instance.PurchaseForFree(BowShop.Instance.GetBow(value as string).Purchaseable); break;
			}
		}
	}
}
