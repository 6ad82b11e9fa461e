/*
 * Handles the options screen: a reset button that wipes the persistent store and tells the player
 * to restart, plus a set of debug buttons. The two quest buttons read a region id and a quest
 * number from labels and check the id against RegionManager and the number against the series'
 * mission count. They then write a current-mission value to the store and remove that series'
 * completion key. Other debug buttons unlock a tapped region, or add cash, gold and powerups.
 */
using Cynora.Behaviours;
using Cynora.GUI.AlertView;
using Cynora.Persistence;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIOptionScreenController : MonoBehaviour
	{
		public UILabel lbChallengeQuestCityId;
		public UILabel lbStartQuestCityId;
        public UILabel lbChallengeQuest;
        public UILabel lbStartQuest;

		#region Button event handling

		private void OnResetButtonPress()
		{
			// The alert is shown before the store is wiped. Its callback does nothing, so the
			// restart is left to the player.
			UnityPersistentSingleton<AlertView>.Instance.Init("Now kill the app and start again to complete the process", OnNotificationButtonPress, "OK");
			PersistentStoreFactory.GetPersistentStore().DeleteAll();
		}

		private void OnNotificationButtonPress(int buttonIndex)
		{
            
		}

		private void OnAboutButtonPress()
		{
		}

		#endregion

		#region Debug methods

		private void OnRegionEnterPress()
		{
		}

        /// <summary>
        /// Linear search over all regions. It returns true on the first matching Id, and false when
        /// there is no match or the region list is empty.
        /// </summary>
        private bool ValidateCityId(string id)
        {
            foreach(RegionData data in RegionManager.Instance.GetAllRegions())
            {
                if(data.Id == id)
                    return true;
            }
            return false;
        }

        private void OnBtnChallengeQuestPress()
        {
            if(ValidateCityId(lbChallengeQuestCityId.text))
            {
                string id = lbChallengeQuestCityId.text;
                RegionData data = RegionManager.Instance.GetRegion(id);
                // The valid range is 1 to the hunting series' MissionCount inclusive.
                // Convert.ToInt32 throws on label text that is not a number.
                if(System.Convert.ToInt32 (lbChallengeQuest.text) < 1 || System.Convert.ToInt32(lbChallengeQuest.text) > data.HuntingSeries.MissionCount)
                {
                    UnityPersistentSingleton<AlertView>.Instance.Init("Invalid Quest Number", null, "OK");
                    return;
                }
                // Key format is regionId_seriesId_currentMission. For example, region "r1" with
                // series "h1" gives r1_h1_currentMission.
                string key = id + "_" + data.HuntingSeries.Id + "_currentMission";
                IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
                // The stored value is the quest number minus 3 for the first region and minus 2
                // for any other region. For example, quest 5 stores 2 in the first region and 3
                // elsewhere.
                if(RegionManager.Instance.GetFirstRegion().Id == id)
                    persistentStore.SetInt(key, System.Convert.ToInt32 (lbChallengeQuest.text) - 3);
                else
                    persistentStore.SetInt(key, System.Convert.ToInt32 (lbChallengeQuest.text) - 2);
                // Removing this key, if present, clears the stored completion record for this
                // region's hunting series.
                string completionKey = lbChallengeQuestCityId.text + "_" + data.HuntingSeries.Id + "_SeriesCompletion";
                if(persistentStore.HasKey(completionKey))
                    persistentStore.DeleteKey(completionKey);
                persistentStore.Save();
            }
            else
                UnityPersistentSingleton<AlertView>.Instance.Init ("Invalid City Id", null, "OK");
        }

        private void OnBtnStarQuestPress()
        {
            if(ValidateCityId(lbStartQuestCityId.text))
            {
                string id = lbStartQuestCityId.text;
                RegionData data = RegionManager.Instance.GetRegion(id);
                // Same flow as the challenge button, but checked against the trophy series.
                if(System.Convert.ToInt32(lbStartQuest.text) < 1 || System.Convert.ToInt32(lbStartQuest.text) > data.TrophySeries.MissionCount)
                {
                    UnityPersistentSingleton<AlertView>.Instance.Init("Invalid Quest Number", null, "OK");
                    return;
                }
                string key = id + "_" + data.TrophySeries.Id + "_currentMission";
                IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
                Debug.Log(System.Convert.ToInt32(lbStartQuest.text) + 2);
                // The offset here is always 2, whatever the region; for example, quest 4 stores 2.
                persistentStore.SetInt(key, System.Convert.ToInt32(lbStartQuest.text) - 2);
                string completionKey = id + "_" + data.TrophySeries.Id + "_SeriesCompletion";
                if(persistentStore.HasKey(completionKey))
                    persistentStore.DeleteKey(completionKey);
                persistentStore.Save();
            }
            else
                UnityPersistentSingleton<AlertView>.Instance.Init ("Invalid City Id", null, "OK");
        }

        private void OnBtnCityPress(GameObject go)
        {
            // The tapped object must carry a UICityHint, whose cityId is the region that gets
            // unlocked.
            UICityHint hint = go.GetComponent<UICityHint>();
            RegionManager.Instance.UnlockRegion(hint.cityId);
        }

		private void OnGiveCashPress()
		{
			Wallet.Instance.DepositCash(100000, false);
		}
		
		private void OnGiveGoldPress()
		{
			Wallet.Instance.DepositGold(100000, false);
		}
		
		private void OnGivePowerupsPress()
		{
			// Adds 100 units of each of the three powerup types.
			PowerupsInventory.Instance.AddBulletTime(100);
			PowerupsInventory.Instance.AddFatal(100);
			PowerupsInventory.Instance.AddRadar(100);
		}

		#endregion
	}
}
