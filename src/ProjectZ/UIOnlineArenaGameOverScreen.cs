/*
 * Shows the online arena result screen after a match. On enable it fills the player and opponent
 * panels from the gameplay manager and plays a win or loss clip. It shows the trophy count and
 * next reward if the user record is already updated. If not, it shows loading spinners until
 * OnUserEventUpdated delivers the server result. The Next button then routes to reward claiming,
 * tier rewards or tier selection, depending on what that update stored.
 */
using UnityEngine;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.ProjectZ.TimedEvents;

namespace Cynora.ProjectZ
{
    public class UIOnlineArenaGameOverScreen : MonoBehaviour
    {
        /// <summary>
        /// Flag textures load from Resources at this path plus "img_country_" and the country code.
        /// </summary>
        private const string COUNTRY_FLAG_PATH = "UI/Images/Flags/";

        public UIScrollView leaderboard;

        public AudioClip mainUIClip, audioMissionSuccess, audioMissionFailure;

        public UIWidget wdtPlayer, wdtOpponent, wdtRewards, wdtBackBtn;
        public UIWidget wdtPlayerWin, wdtOpponentWin;

        public UILabel lbPlayerTrophyCount, lbPlayerName, lbPlayerTime, lbPlayerTrophiesWon;
        public UILabel lbOpponentName, lbOpponentTime, lbOpponentTrophiesWon;

        public UITexture txrPlayerPhoto, txrPlayerCountryFlag, txrOpponentPhoto, txrOpponentCountyFlag;

        public UISprite sprtTrophiesLoading, sprtRewardsLoading;
        
        private OnlineArenaGameplayManager onlineGamePlayManager;
        private OnlineArenaManager onlineArenaManager;
        private Rewards rewardsWon;
        /// <summary>
        /// Kept across updates: a null list in OnUserEventUpdated leaves the previous value in
        /// place.
        /// </summary>
        private List<int> tierRewards;

        /// <summary>
        /// Acquired from Wendy on every enable.
        /// </summary>
        private IAssetBundleRef wendy;

        void OnEnable()
        {
            onlineGamePlayManager = UnityPersistentSingleton<OnlineArenaGameplayManager>.Instance;
            onlineArenaManager = UnityPersistentSingleton<OnlineArenaManager>.Instance;

            wendy = UnityPersistentSingleton<Wendy>.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);

            UIRootController.Instance.panStatusBarScreen.gameObject.SetActive(true);

            lbPlayerTrophyCount.text = UnityPersistentSingleton<OnlineArenaManager>.Instance.UserEventRecord.Tropies.ToString();

            // Hidden while the result is on screen. OnDisable shows it again.
            wdtBackBtn.gameObject.SetActive(false);

            SetQuestOutcome();
            SetUserRecord();
        }

        /// <summary>
        /// Entry point for the server result. A failed update shows "-" as the trophy count. The
        /// next reward and spinners are touched only while the screen is active, but the
        /// leaderboard is turned on either way.
        /// </summary>
        public void OnUserEventUpdated(bool success, Rewards rewards, List<int> tierRewards)
        {
            rewardsWon = rewards;

            if (tierRewards != null)
            {
                this.tierRewards = tierRewards;
            }

            if (success)
            {
                SetUserTrophies(onlineArenaManager.UserEventRecord.Tropies.ToString());
            }
            else {
                SetUserTrophies("-");
            }

            if (gameObject.activeSelf)
            {
                SetNextRewad();
                StopUserRecordLoading();
            }

            leaderboard.gameObject.SetActive(true);
        }

		/// <summary>
		/// Win gives the player the success view and the opponent the failure view with the
		/// opponent's reason. Lose is the mirror image. Any other result gives both sides the
		/// non-success view with no reason, so both show their times, neither gets a win badge and
		/// no clip plays.
		/// </summary>
		private void SetQuestOutcome(){
            
			if( onlineGamePlayManager.QuestEndResult == OnlineArenaEndResult.Win){

                UnityPersistentSingleton<AudioManager>.Instance.PlayClip(audioMissionSuccess);

                SetPlayerData(true, FailureReason.None);
				           
                SetOpponentData(false, onlineGamePlayManager.OpponentFailureReason);
			}
			else if( onlineGamePlayManager.QuestEndResult == OnlineArenaEndResult.Lose){

                UnityPersistentSingleton<AudioManager>.Instance.PlayClip(audioMissionFailure);

                SetOpponentData(true, FailureReason.None);
			
                SetPlayerData(false, onlineGamePlayManager.PlayerFailureReason);
			}
            else
            {
                SetOpponentData(false, FailureReason.None);

                SetPlayerData(false, FailureReason.None);
            }
		}

        /// <summary>
        /// The spinners are reset first, so that a record that is already updated never leaves one
        /// visible from an earlier showing.
        /// </summary>
        private void SetUserRecord()
        {
            sprtRewardsLoading.gameObject.SetActive(false);
            sprtTrophiesLoading.gameObject.SetActive(false);

            if (onlineArenaManager.UserRecordUpdated)
            {
                SetUserTrophies(onlineArenaManager.UserEventRecord.Tropies.ToString());
                SetNextRewad();
            }
            else
            {
                ShowUserRecordLoading();
            }
        }

        private void SetUserTrophies(string text)
        {
            lbPlayerTrophyCount.gameObject.SetActive(true);
            lbPlayerTrophyCount.text = text;
        }

        private void ShowUserRecordLoading()
        {
            wdtRewards.gameObject.SetActive(false);
            lbPlayerTrophyCount.gameObject.SetActive(false);

            sprtRewardsLoading.gameObject.SetActive(true);
            sprtTrophiesLoading.gameObject.SetActive(true);

            sprtRewardsLoading.GetComponent<TweenRotation>().PlayForward();
            sprtTrophiesLoading.GetComponent<TweenRotation>().PlayForward();
        }

        private void StopUserRecordLoading()
        {
            sprtRewardsLoading.GetComponent<TweenRotation>().enabled = false;
            sprtTrophiesLoading.GetComponent<TweenRotation>().enabled = false;
            sprtRewardsLoading.gameObject.SetActive(false);
            sprtTrophiesLoading.gameObject.SetActive(false);
        }

        /// <summary>
        /// Expects at least one threshold, because the last one is read without a check. At or
        /// above the last threshold the reward widget is hidden. Otherwise the first threshold
        /// greater than the trophy count is shown. With thresholds [10, 25, 50] and 30 trophies, 50
        /// is chosen. With 50 trophies the widget is hidden. Picking the next reward this way
        /// assumes ascending order.
        /// </summary>
        private void SetNextRewad()
        {
            List<int> thresholds = new List<int>();
            thresholds = onlineArenaManager.OnlineArenaRewardManagerInstance.RewardThresholds;
            int trophyCount = onlineArenaManager.UserEventRecord.Tropies;
            int lastRewardThreshold = thresholds[thresholds.Count - 1];

            if (trophyCount >= lastRewardThreshold)
            {
                wdtRewards.gameObject.SetActive(false);
            }
            else
            {
                //Set my next reward
                foreach (int threshold in thresholds)
                {
                    if (threshold > trophyCount)
                    {
                        wdtRewards.GetComponent<UIRewardsWidgetController>().SetTrophies(threshold);
                        wdtRewards.gameObject.SetActive(true);
                        break;
                    }
                }
            }
        }

        private void SetPlayerData(bool success, FailureReason failureReason)
        {
            PlayerMetadata metadata = onlineGamePlayManager.CurrentPlayerMetadata;

            lbPlayerName.text = metadata.DisplayName;
            txrPlayerPhoto.mainTexture = metadata.DisplayImage;

            // If no texture exists at this path, Resources.Load returns null and the flag is left
            // blank.
            string textureName = COUNTRY_FLAG_PATH + "img_country_" + metadata.CountryCode;
            this.txrPlayerCountryFlag.mainTexture =  Resources.Load<Texture>(textureName);

            if (success)
            {
                wdtPlayerWin.gameObject.SetActive(true);
                // One decimal place: 12.34 seconds shows as "12.3s".
                lbPlayerTime.text = string.Format("{0:0.0}s", onlineGamePlayManager.MyTime);
                lbPlayerTrophiesWon.text = "+" + onlineGamePlayManager.trophiesWon.ToString();
            }
            else
            {
                wdtPlayerWin.gameObject.SetActive(false);
                // ConnectionLost shows "Connection Lost", None still shows the time, and any other
                // reason shows "Quest Failed".
                lbPlayerTime.text = failureReason == FailureReason.ConnectionLost ? "Connection Lost" : failureReason == FailureReason.None ? string.Format("{0:0.0}s", onlineGamePlayManager.MyTime) : "Quest Failed";
            }           
        }

        private void SetOpponentMetadata()
        {
        }

        private void SetOpponentData(bool success, FailureReason failureReason)
        {
            PlayerMetadata metadata = onlineGamePlayManager.opponenMetadata;

            lbOpponentName.text = metadata.DisplayName;
            txrOpponentPhoto.mainTexture = metadata.DisplayImage;

            string textureName = COUNTRY_FLAG_PATH + "img_country_" + metadata.CountryCode;
            this.txrOpponentCountyFlag.mainTexture = Resources.Load<Texture>(textureName);

            if (success)
            {
                wdtOpponentWin.gameObject.SetActive(true);
                lbOpponentTime.text = string.Format("{0:0.0}s", onlineGamePlayManager.OpponentEndTime);
                // This uses the same trophiesWon value as the player panel.
                lbOpponentTrophiesWon.text = "+" + onlineGamePlayManager.trophiesWon.ToString();
            }
            else
            {
                wdtOpponentWin.gameObject.SetActive(false);
                lbOpponentTime.text = failureReason == FailureReason.ConnectionLost ? "Connection Lost" : failureReason == FailureReason.None ? string.Format("{0:0.0}s", onlineGamePlayManager.OpponentEndTime) : "Quest Failed";
            }
        }

        private void SetLoserData(Vector3 wdtPosition, PlayerMetadata metadata, float time, FailureReason failureReason)
        {
            wdtPlayer.transform.localPosition = wdtPosition;

            lbOpponentName.text = metadata.DisplayName;
            txrOpponentPhoto.mainTexture = metadata.DisplayImage;

            string textureName = COUNTRY_FLAG_PATH + "img_country_" + metadata.CountryCode;
            this.txrOpponentCountyFlag.mainTexture = Resources.Load<Texture>(textureName);

            lbOpponentTime.text = failureReason == FailureReason.ConnectionLost ? "Connection Lost" : failureReason == FailureReason.None ? string.Format("{0:0.0}s", time) : "Quest Failed";
        }

        private void OnBtnFullListPress()
        {
            UnityPersistentSingleton<UIRootController>.Instance.panOnlineArenaProgressScreen.gameObject.SetActive(true);
        }

		private void OnBtnNextPress()
		{
            // Hiding this screen first runs OnDisable, which plays the main UI clip and shows the
            // back button again.
            this.gameObject.SetActive(false);

            // Won rewards take priority over tier rewards, and tier selection opens only when
            // neither list has entries.
            if (rewardsWon != null && rewardsWon.AvailableRewards.Count > 0)
            {
                UnityPersistentSingleton<UIRootController>.Instance.panOnlineArenaClaimRewardScreen.GetComponent<UIOnlineArenaClaimRewardScreenController>().SetRewards(this.rewardsWon);
                UnityPersistentSingleton<UIRootController>.Instance.panOnlineArenaClaimRewardScreen.gameObject.SetActive(true);
            }
            else if (tierRewards != null && tierRewards.Count > 0)
            {
                UnityPersistentSingleton<UIRootController>.Instance.panOnlineArenaClaimRewardScreen.GetComponent<UIOnlineArenaClaimRewardScreenController>().SetTier(this.tierRewards);
                UnityPersistentSingleton<UIRootController>.Instance.panOnlineArenaClaimRewardScreen.gameObject.SetActive(true);
            }
            else {
                UnityPersistentSingleton<UIRootController>.Instance.panTierSelectionScreen.gameObject.SetActive(true);
            }
		}

        private void OnBtnLeaderboardPress()
        {
            UnityPersistentSingleton<UIRootController>.Instance.panOnlineArenaProgressScreen.gameObject.SetActive(true);
        }

        void OnDisable()
        {
            leaderboard.gameObject.SetActive(false);
            wdtBackBtn.gameObject.SetActive(true);
            UnityPersistentSingleton<AudioManager>.Instance.PlayClip(mainUIClip);
        }
	}
}
