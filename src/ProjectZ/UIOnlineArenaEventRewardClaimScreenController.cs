using UnityEngine;
using Cynora.ProjectZ.TimedEvents;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Shows the reward of an arena event that is over, as the arena widget's claim hands it over
	/// (the widget pays it in); the player closes it.
	/// </summary>
	public class UIOnlineArenaEventRewardClaimScreenController : MonoBehaviour
	{
		public UIRewardPopupController rewardPopup;

		public void SetRewards(Rewards rewards)
		{
			rewardPopup.ShowPopup(rewards);
		}

		private void OnBtnDismissPress()
		{
			gameObject.SetActive(false);
		}
	}
}
