/*
 * Picks one of four reward layouts by how many rewards apply and passes the data to that layout's
 * UIRewardPopupController. SetTrophies looks up the reward by trophy count, hides all layouts and
 * the tier label, and lets SetRewardWidgets show either the tier label (no rewards) or the
 * matching layout. SetRewards takes a Rewards object directly and makes the same choice, without
 * the reset or the tier case.
 */
using System.Collections.Generic;
using Cynora.ProjectZ.TimedEvents;

namespace Cynora.ProjectZ
{
	public class UIRewardsWidgetController : UnityEngine.MonoBehaviour
	{
		public UIWidget wdtOneReward;
		public UIWidget wdtTwoRewards;
		public UIWidget wdtThreeRewards;
		public UIWidget wdtFourRewards;
		public UILabel lbTierNumber;
		public UILabel lbTrophies;
		int trophyCount;
		Rewards rewards;
		IDictionary<EventRewardType, object> availableRewards = new Dictionary<EventRewardType, object>();

		public void SetTrophies(int trophyCount)
		{
			rewards = Behaviours.UnityPersistentSingleton<OnlineArenaManager>.Instance.OnlineArenaRewardManagerInstance.GetRewardForTrophy(trophyCount);
			// Starts from an empty set, so a null reward for this trophy count falls through to
			// the tier display in SetRewardWidgets.
			availableRewards = new Dictionary<EventRewardType, object>();

			if (rewards != null)
			{
				availableRewards = rewards.AvailableRewards;
			}

			// Stored for SetRewardWidgets, which passes it to the chosen layout or uses it for the
			// tier label.
			this.trophyCount = trophyCount;

			wdtOneReward.gameObject.SetActive(false);
			wdtTwoRewards.gameObject.SetActive(false);
			wdtThreeRewards.gameObject.SetActive(false);
			wdtFourRewards.gameObject.SetActive(false);

			lbTierNumber.gameObject.SetActive(false);

			SetRewardWidgets();
		}

		public void SetRewards(Rewards rewards)
		{
			availableRewards = rewards.AvailableRewards;

			// Counts outside 1 to 4 show nothing, because no case matches.
			switch (availableRewards.Count)
			{
				case 1:
					wdtOneReward.GetComponent<UIRewardPopupController>().ShowPopup(rewards);
					break;
				case 2:
					wdtTwoRewards.GetComponent<UIRewardPopupController>().ShowPopup(rewards);
					break;
				case 3:
					wdtThreeRewards.GetComponent<UIRewardPopupController>().ShowPopup(rewards);
					break;
				case 4:
					wdtFourRewards.GetComponent<UIRewardPopupController>().ShowPopup(rewards);
					break;
			}
		}

		void OnEnable()
		{
		}

		void SetRewardWidgets()
		{
			switch (availableRewards.Count)
			{
				case 0:
					// With no rewards, the tier label shows the tier for this trophy count,
					// converted by NumberSystemUtils.GetRomanNumber, along with the trophy count.
					lbTierNumber.gameObject.SetActive(true);
					int tierNumber = Behaviours.UnityPersistentSingleton<OnlineArenaManager>.Instance.OnlineArenaGameInstance.GetTierForTrophies(trophyCount);
					lbTierNumber.text = "Tier " + NumberSystemUtils.GetRomanNumber(tierNumber);
					lbTrophies.text = trophyCount.ToString();
					break;
				case 1:
					// Each layout's popup looks up the reward for the same trophy count again.
					wdtOneReward.GetComponent<UIRewardPopupController>().ShowPopup(trophyCount);
					break;
				case 2:
					wdtTwoRewards.GetComponent<UIRewardPopupController>().ShowPopup(trophyCount);
					break;
				case 3:
					wdtThreeRewards.GetComponent<UIRewardPopupController>().ShowPopup(trophyCount);
					break;
				case 4:
					wdtFourRewards.GetComponent<UIRewardPopupController>().ShowPopup(trophyCount);
					break;
			}
		}

	}
}
