/*
 * Fills a reward popup's icon and amount slots from a set of rewards. The rewards come either from
 * the online arena's trophy-based reward or from a given timed-event Rewards object. Both
 * ShowPopup overloads replace availableRewards and then call ShowRewards, which activates the
 * rewards widget and writes one slot per entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIRewardPopupController : MonoBehaviour
	{
		public UISprite[] sprtRewardIcon;
		public UILabel[] lbRewardAmount;
		public UILabel lbTrophies;
		public UIWidget wdtRewards;

		IDictionary<TimedEvents.EventRewardType, object> availableRewards = new Dictionary<TimedEvents.EventRewardType, object>();

		public void ShowPopup(int trophies)
		{
			lbTrophies.text = trophies.ToString();

			OnlineArenaManager OnlineArenaManagerInstance = Behaviours.UnityPersistentSingleton<OnlineArenaManager>.Instance;

			availableRewards = OnlineArenaManagerInstance.OnlineArenaRewardManagerInstance.GetRewardForTrophy(trophies).AvailableRewards;

			ShowRewards();
		}

		public void ShowPopup(TimedEvents.Rewards rewards)
		{
			if (availableRewards == null)
			{
				availableRewards = new Dictionary<TimedEvents.EventRewardType, object>();
			}

			availableRewards = rewards.AvailableRewards;

			ShowRewards();
		}

		void ShowRewards()
		{
			wdtRewards.gameObject.SetActive(true);
			int i = 0;

			// Slot i gets the i-th entry in enumeration order, so both slot arrays need at least
			// as many entries as there are rewards. Slots beyond the reward count are not touched.
			foreach (KeyValuePair<TimedEvents.EventRewardType, object> pair in availableRewards)
			{
				sprtRewardIcon[i].spriteName = UIRewardIconManager.GetIcon(pair.Key);
				lbRewardAmount[i].text = pair.Value.ToString();

				i++;
			}
		}
	}
}
