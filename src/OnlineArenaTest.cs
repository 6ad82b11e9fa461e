/*
 * Runs the arena classes once when the scene starts and logs what they return. It queries tier
 * lookups on a new OnlineArenaGame. It then walks every threshold from OnlineArenaRewardManager
 * and logs the cash reward where that exact trophy count has an entry, or otherwise the tier the
 * count falls in. The three private handlers only log record fields.
 */
using UnityEngine;
using System.Collections.Generic;
using Cynora.ProjectZ;
using Cynora.ProjectZ.TimedEvents.OnlineArena;
using Cynora.ProjectZ.TimedEvents;

public class OnlineArenaTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		OnlineArenaGame arenaGame = new OnlineArenaGame();
		Debug.Log("GetTierForTrophies " + arenaGame.GetTierForTrophies(230));
		// Logs the per-win trophy value of tier 10 multiplied by city 1.
		Debug.Log(arenaGame.GetTrophiesGainedOnWin(10, 1));
		Debug.Log(arenaGame.GetTrophiesRequiredToUnlockTeir(4));

		OnlineArenaRewardManager rewardsManager = new OnlineArenaRewardManager();
		List<int> thresholds = rewardsManager.RewardThresholds;
		foreach(int threshold in thresholds) {
			Rewards rewards = rewardsManager.GetRewardForTrophy(threshold);
			if(rewards != null) {
				// The dictionary indexer throws when this threshold's reward table has no cash
				// entry.
				Debug.Log("rewards are " + rewards.AvailableRewards[EventRewardType.Cash]);
			}
			else {
				Debug.Log("Trophy unlocked is " + arenaGame.GetTierForTrophies(threshold));
			}
		}
	}

	void Update () {

	}

	private void EventAvailable(OnlineArenaUserEventRecord user)
	{
		Debug.Log("User profile " + user.Tropies);
	}

	private void UserProfileFetched(OnlineArenaUserEventRecord record)
	{
		Debug.Log("User Record is " + record.UserId + " " + record.Name + " " + record.Tropies);
	}

	private void UpdatedUserProfile(OnlineArenaUserEventRecord record, Bonus bonus)
	{
		Debug.Log("User Record is " + record.UserId + " " + record.Name + " " + record.Tropies + " " + bonus);
	}
}
