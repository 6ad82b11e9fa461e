/*
 * Runs the end-of-mission results screen. Enabling it subscribes to the LevelUp and MissionEnded
 * messages, announces the screen, hides the back and IAP buttons, places the Next button after a
 * frame and starts the entry tweens plus a delayed count-up of the total reward. OnMissionEnd
 * fills the result labels, plays the victory or defeat clip, deposits the reward into the wallet
 * and stores the mission, which the Next and Restart handlers need, so MissionEnded must arrive
 * after enabling and before any button press. Both handlers may show a powerup suggestion before
 * leaving, and disabling the object undoes the enable-time setup and rewinds the tweens.
 */
using UnityEngine;
using System.Collections;
using Cynora.Behaviours;
using Cynora.ProjectZ.IAP;
using Cynora.ProjectZ;

namespace Cynora.ProjectZ {
    public class UIGameOverScreenController : MonoBehaviour {

        private const string missionSuccessText = "Quest Completed";
        private const string missionFailText = "Quest Failed";
        private const string baitKilledText = "You failed to defend Chris";
        private const string outOfArrowsText = "You ran out of arrows";
        private const string goalNotReached = "You failed to reach your goal";
        private const string humanKilled = "You killed your fellow companion";

        /// <summary>
        /// Set only by OnMissionEnd; the Next and Restart handlers read it, and the restarted
        /// mission is taken from here.
        /// </summary>
        private Mission mission;
        private UIRootController uiRootController;
        private bool isMissionSuccessful;

        public AudioClip mainUIClip;
        public AudioClip victoryClip;
        public AudioClip defeatClip;

        public UILabel lbMissionRsult;
        public UILabel lbHeadshotReward;
        public UILabel lbMissionSpecificResult;
        public UILabel lbTotalReward;
        public UILabel lbMissionReward;
        public UIWidget backButton;
        public UIWidget wdtRestartButton;
		public UIWidget wdtNextButton;
        public UIWidget wdtButtons;
        public UISprite sprtIAPButton;
        public UISprite sprtTopBar;
		public UITexture txrMissionResult;
		public UITexture txrBottomBar;
        public UIAnchor anchorBottomCenter;
        public UIAnchor anchorBottomRight;

        /// <summary>
        /// Title color for a successful mission, applied to the result label in OnMissionEnd.
        /// </summary>
        private Color missionSuccessColor = new Color(101f / 256f, 197f / 256f, 49 / 256f);
        private Color missionFailColor = new Color(219f / 256f, 53 / 256f, 24 / 256f);

        /// <summary>
        /// Waits briefly before showing the level-up popup, via the named coroutine.
        /// </summary>
        private void OnLevelUp() {
            StartCoroutine("ShowLevelUpScreen");
        }

        private void OnEnable() {
            Init();
        }

        private void Init() {
            Messenger.AddListener("LevelUp", OnLevelUp);
            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);

            // Other listeners learn this screen is showing; OnDisable sends the matching
            // ScreenDisabled message.
            Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.GameOverScreen.FriendlyName);

            uiRootController = UnityPersistentSingleton<UIRootController>.Instance;
            sprtIAPButton.gameObject.SetActive(false);
            uiRootController.panStatusBarScreen.gameObject.SetActive(true);
            backButton.gameObject.SetActive(false);
            // Run as a coroutine so the position is computed after the current frame's updates
            // rather than during enable.
            StartCoroutine("SetGameOverButtonPosition");
            PlayAnimations();
        }

        private IEnumerator SetGameOverButtonPosition() {
            yield return new WaitForEndOfFrame();
            // The Next button is placed halfway to the bottom-right anchor plus 55 units, e.g. an
            // anchor at x = 400 gives x = 255.
            float nextButtonPositionX = (anchorBottomRight.transform.localPosition.x / 2) + 55;
            wdtNextButton.transform.localPosition = new Vector3(nextButtonPositionX, 0, 0);
        }

        private void PlayAnimations() {
            // Every tween played forward here is rewound by ResetPositions on disable, so each
            // time the screen opens the entry animation replays from its start.
            lbMissionRsult.GetComponent<TweenPosition>().PlayForward();
            lbMissionSpecificResult.GetComponent<TweenPosition>().PlayForward();
			txrMissionResult.GetComponent<TweenPosition> ().PlayForward ();
            lbHeadshotReward.GetComponent<TweenPosition>().PlayForward();
            lbMissionReward.GetComponent<TweenPosition>().PlayForward();
            wdtButtons.GetComponent<TweenPosition>().PlayForward();
            lbMissionRsult.GetComponent<TweenAlpha>().PlayForward();
            // The total reward label is revealed and counted up three seconds after the screen
            // opens.
            StartCoroutine(ShowRewardAnimation(lbTotalReward));
        }

        private void OnButtonNextPress() {

            // While the tutorial waits for a weapon purchase and no bow is equipped, the player is
            // sent to the main menu instead of level selection.
            if (UnityPersistentSingleton<TutorialManager>.Instance.CurrentTutorialState.Equals(TutorialState.BuyWeapon)
                && Loadout.Instance.CurrentBow == null) {
                uiRootController.panMainMenuScreen.gameObject.SetActive(true);
                Cynora.GUI.nGUI.UIWindow.PushWindow(uiRootController.panMainMenuScreen);
            }
            else { 

                // A won trophy-series mission first hands the mission to the trophy-series screen
                // in its post-mission state; level selection opens in both cases.
                if (mission.Series.Type == SeriesType.TrophySeries && isMissionSuccessful) {
                  uiRootController.panTrophySeriesScreen.GetComponent<UIRegionTrophySeriesController>().SetData(mission, UIRegionTrophySeriesController.TrophySeriesScreenState.PostMission);
                }

                uiRootController.panLevelSelectionScreen.gameObject.SetActive(true);
            }

            // Passing false means no mission is handed to the powerups screen, and the returned
            // flag is not used here.
            CheckForPowerupsPopup(false);
            PlayAudioClip();
            // Deactivating triggers OnDisable, which pops this panel and removes the listeners.
            gameObject.SetActive(false);

        }

        private void PlayAudioClip() {
			AudioManager am = UnityPersistentSingleton<AudioManager>.Instance;
			am.PlayClip(mainUIClip, true);
        }

        private IEnumerator ShowLevelUpScreen(){
            yield return new WaitForSeconds(0.2f);
            uiRootController.panLevelUpPopUpScreen.gameObject.SetActive(true);
        }

        private IEnumerator ShowRewardAnimation(UILabel label){

            // Counts from 0 to the total over one second, e.g. a total of 1200 reads about 600
            // halfway through.
            yield return new WaitForSeconds(3f);
            lbTotalReward.gameObject.SetActive(true);

            int fromValue = 0;
            int toValue = (int)UnityPersistentSingleton<GameManager>.Instance.lastMissionReward.TotalReward;

            float startTime = Time.time;
            float endTime = startTime + 1f;
            while (Time.time < endTime) {
                float interpolationFactor = Mathf.InverseLerp(startTime, endTime, Time.time);
				label.text = ((int)Mathf.Lerp(fromValue, toValue, interpolationFactor)).ToString();
                yield return null;
            }

			// Sets the exact final value, since the loop can end before the factor reaches 1; it
			// is shown with digit grouping, e.g. 1200 as 1,200 under a comma-grouping culture.
			label.text = string.Format("{0:#,###0}", toValue);
        }

        private void OnMissionEnd(MissionEndEventArgs e) {
            Mission mission = e.Mission;
            bool success = e.MissionSuccess;
            FailureReason failureReason = e.FailureReason;

            this.mission = mission;
            isMissionSuccessful = e.MissionSuccess;

            GameManager gameManager = UnityPersistentSingleton<GameManager>.Instance;
            if (success) {
				UnityPersistentSingleton<AudioManager>.Instance.PlayClip(victoryClip, true);
                wdtRestartButton.gameObject.SetActive(false);
                lbMissionReward.text = string.Format("{0:#,###0}", gameManager.lastMission.RewardMissionComplete);
                lbMissionRsult.color = missionSuccessColor;
                // Alpha starts at 0 so the TweenAlpha played on enable fades the title in.
                lbMissionRsult.alpha = 0;
                lbMissionRsult.text = missionSuccessText.ToUpper();
                lbMissionSpecificResult.text = gameManager.lastMission.SuccessMessage.ToUpper();
            }
            else {
				UnityPersistentSingleton<AudioManager>.Instance.PlayClip(defeatClip, true);
                wdtRestartButton.gameObject.SetActive(true);
                lbMissionReward.text = string.Format("{0:#,###0}", gameManager.lastMission.RewardMissionFail);
                lbMissionRsult.color = missionFailColor;
                lbMissionRsult.text = missionFailText.ToUpper();
                lbMissionRsult.alpha = 0;

                // Out-of-arrows and killed-target failures get fixed texts; every other failure
                // reason shows the mission's own failure message.
                if (failureReason == FailureReason.OutOfArrows) {
                    lbMissionSpecificResult.text = outOfArrowsText.ToUpper();
                } else if (failureReason == FailureReason.TargetKilledByArrow) {
                    lbMissionSpecificResult.text = humanKilled;
                } else {
                    lbMissionSpecificResult.text = mission.FailureMessage.ToUpper();
                }
            }

            // The deposit is made for each MissionEnded message received while the screen is
            // enabled.
            Wallet.Instance.DepositCash(gameManager.lastMissionReward.TotalReward, false);
            lbHeadshotReward.text = gameManager.lastMissionReward.HeadshotReward.ToString();
            lbTotalReward.text = string.Format("{0:#,###0}", gameManager.lastMissionReward.TotalReward);
        }

        private void OnRestartButtonPres(){

            // Restart needs enough energy, e.g. a mission costing 5 proceeds with exactly 5 units.
            if (mission.Energy <= UnityPersistentSingleton<EnergyManager>.Instance.CurrentEnergyUnits) {
                // When a powerup suggestion opens, the mission is not prepared here;
                // CheckForPowerupsPopup hands it to the powerups screen instead.
                if (!CheckForPowerupsPopup(true)) {
                    UnityPersistentSingleton<GameManager>.Instance.PrepareMission(mission, GameType.Offline);
                    backButton.gameObject.SetActive(false);
                }
                // The results screen closes whether or not the suggestion appeared.
                gameObject.SetActive(false);
            }
            else {
                // Without enough energy the refill screen opens with the not-enough-stamina
                // header, and this panel is pushed onto the window stack.
                uiRootController.panRefillEnergyScreen.GetComponent<UIRefillEnergyScreenController>().SetHeaderText(RefillEnergyHeaderType.NotEnoughStamina);
                uiRootController.panRefillEnergyScreen.gameObject.SetActive(true);
                Cynora.GUI.nGUI.UIWindow.PushWindow(gameObject.GetComponent<UIPanel>());
            }

        }

        /// <summary>
        /// Returns true only when a purchase or tip suggestion was shown; the suggestion is then
        /// cleared so it appears once. When called from Restart, the mission is passed along so the
        /// powerups screen can start it.
        /// </summary>
        private bool CheckForPowerupsPopup(bool isRestartButtonPress){
            SuggestionType powerupSuggestion = UnityPersistentSingleton<PowerupSuggestionsManager>.Instance.IsSuggestionAvailable;
            UIPowerupsScreenBaseController powerupsController = uiRootController.panPowerupsScreen.GetComponent<UIPowerupsScreenBaseController>();
            switch (powerupSuggestion) {
                case SuggestionType.Purchase:
                    powerupsController.ShowPowerupIAP(GetComboPack());
                    UnityPersistentSingleton<PowerupSuggestionsManager>.Instance.ClearSuggestion();

                    if (isRestartButtonPress) {
                        powerupsController.SetMissionOnRestartBtnPress(mission);
                    }

                    return true;
                case SuggestionType.Tip:
                    // With no suggested powerup, GetValueOrDefault yields the enum's default
                    // value.
                    PowerupType suggestedPowerup = UnityPersistentSingleton<PowerupSuggestionsManager>.Instance.GetSuggestedPowerup().GetValueOrDefault();
                    powerupsController.ShowPowerupTip(suggestedPowerup);
                    UnityPersistentSingleton<PowerupSuggestionsManager>.Instance.ClearSuggestion();

                    if (isRestartButtonPress) {
                        powerupsController.SetMissionOnRestartBtnPress(mission);
                    }

                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first configured powerup pack, or null when the list is empty.
        /// </summary>
        private PowerupsPack GetComboPack(){

            foreach(PowerupsPack pack in UnityPersistentSingleton<IAPManager>.Instance.Assets.PowerupsPacks){
                return pack;
            }

            return null;
        }

        private void ResetPositions() {
            lbMissionRsult.GetComponent<TweenPosition>().ResetToBeginning();
            lbMissionSpecificResult.GetComponent<TweenPosition>().ResetToBeginning();
            txrMissionResult.GetComponent<TweenPosition> ().ResetToBeginning ();
            lbHeadshotReward.GetComponent<TweenPosition>().ResetToBeginning();
            lbMissionReward.GetComponent<TweenPosition>().ResetToBeginning();
            wdtButtons.GetComponent<TweenPosition>().ResetToBeginning();
        }

        /// <summary>
        /// Undoes Init: pops the panel, re-shows the back and IAP buttons, hides the total reward
        /// until the next count-up and removes both listeners.
        /// </summary>
        private void OnDisable() {
            Cynora.GUI.nGUI.UIWindow.PopWindow(gameObject.GetComponent<UIPanel>());
            backButton.gameObject.SetActive(true);
            sprtIAPButton.gameObject.SetActive(true); 
            lbTotalReward.gameObject.SetActive(false);
            Messenger.RemoveListener("LevelUp", OnLevelUp);
            Messenger.RemoveListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
            Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.GameOverScreen.FriendlyName);
            ResetPositions();
            // Keeps the title invisible so the next fade-in starts from zero.
            lbMissionRsult.alpha = 0;
        }

    }
}
