/*
 * Fills one region page of the level selection screen and handles its buttons. Enabling starts
 * Init, which waits for the end of the frame, looks up the region by regionId and sizes panels and
 * cards from the screen width. It then shows a locked or coming-soon state for regionIndex 2, or
 * fills the hunting, trophy and contract killing cards otherwise. Those fill methods store each
 * series' next mission in fields that the play handlers later read. The trophy and hunting
 * handlers check stamina, then recommended gear, while contract killing checks stamina only. At
 * most one gear info box is kept in recommededGearInfoBox, and it is destroyed on play, on a tap
 * on the page and on disable.
 */
using System.Collections.Generic;
using UnityEngine;
using Cynora.Behaviours;
using Cynora.Types;
using Cynora.GUI.nGUI;
using System;

namespace Cynora.ProjectZ
{
	public class UIRegionController : MonoBehaviour
	{
        /// <summary>
        /// Static, so every region page shares it; each Init assigns it again from the persistent
        /// singleton.
        /// </summary>
        private static UIRootController uiRootController;
        private const string IMG_ICON_ALERT = "img_icon_alert";
        private const string IMG_ICON_CHECK_SMALL = "img_icon_check";
        private const string IMG_ICON_SERIES_COMPLETED = "img_icon_series_completed";
        private const string RECOMMENDED_VALUE_TEXT = "Recommended Value is";

        /// <summary>
        /// Local offset of the info box from the gear widget it is parented to.
        /// </summary>
        private static Vector3 RECOMMENDED_GEAR_BOX_POSITION = new Vector3(45, -75, 0);

        /// <summary>
        /// Sprite for each bow attribute in the gear slots; ShowMissionRecommendedGears indexes it
        /// directly, so an attribute missing here throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<BowAttributeCode, string> BowAttributeIconSpriteMapper = new Dictionary<BowAttributeCode, string>
        {
            {BowAttributeCode.BowSight, "img_icon_bowsight"},                  
            {BowAttributeCode.Flashlight, "img_bow_attribute"},
            {BowAttributeCode.Power, "img_icon_power"},                
            {BowAttributeCode.QuiverCapacity, "img_icon_capacity"},
            {BowAttributeCode.Stability, "img_icon_stability"}                    
        };                   
            

        public string regionId;

		public UIPanel panParentScrollView;
		public UIPanel panChildScrollView;

		public Texture regionTwoTexture;
        
        public UIGrid grdParent;        
        
        /// <summary>
        /// Index 1 enables the constraints component and scroll handling; index 2 shows only a
        /// locked or coming-soon state; other values show the three series cards.
        /// </summary>
        public int regionIndex;

        public GameObject recommededGearInfoButtonPrefab;
        
        public UIWidget wdtTrophySeries;
        public UIWidget wdtHuntingSeries;
        public UIWidget wdtContractKillingSeries;
        public UIWidget wdtInstMissionInfo;

		public UIWidget wdtTrophySeriesElementsToHide;
        public UIWidget wdtHuntingSeriesElementsToHide;
        public UIWidget wdtInst;
        public UIWidget wdtTrophySeriesRecommendedGear;
        public UIWidget wdtHuntingSeriesRecommendedGear;
		public UIWidget wdtNotifyValue;
        public UIWidget wdtCityName;
        public UIWidget wdtRegionUnlock;
        public UIWidget[] gearAdviceTrophySeries;
        public UIWidget[] gearAdviceHuntingSeries;
        public UIWidget[] gearAdviceContractKillingSeries;

        public UITexture txrTrophySeriesIcon;
        public UITexture txrHuntingSeriesIcon;
        public UITexture txrContractKillingSeriesIcon;

		public UISprite sprtLocked;
        public UISprite[] sprtGearIconsTrophySeries;
        public UISprite[] sprtGearIconsHuntingSeries;
        public UISprite[] sprtGearIconsContractKillingSeries;
        public UISprite[] sprtGearStatusTrophySeries;
        public UISprite[] sprtGearStatusHuntingSeries;
        public UISprite[] sprtGearStatusContractKillingSeries;

        public UILabel lbTrophySeriesObjective;
        public UILabel lbHuntingSeriesObjective;
        public UILabel lbContractKillingSeriesObjective;
        public UILabel lbTrophySeriesMissionsCompleted;
        public UILabel lbHuntingSeriesMissionsCompleted;        
        public UILabel lbTrophySeriesEnergyRequired;
        public UILabel lbHuntingSeriesEnergyRequired;
        public UILabel lbContractKillingSeriesEnergyRequired;
        public UILabel lbTrophySeriesReward;
        public UILabel lbHuntingSeriesReward;
        public UILabel lbContractKillingSeriesReward;
        public UILabel lbHuntingSeriesCompleted;
        public UILabel lbTrophySeriesCompleted;
        public UILabel lbRegionName;
        public UILabel lbRegionNumber;

		public UILabel lbComingSoon;
        public UILabel lbInst;

        private RegionData region;
        /// <summary>
        /// Set by the Show*SeriesData methods and read by the play handlers; the trophy and hunting
        /// missions are assigned only while their series is not completed.
        /// </summary>
        private Mission trophySeriesMission;
        private Mission huntingSeriesMission;
        private Mission contractKillingSeriesMission;
        /// <summary>
        /// The single gear info popup currently open, or null.
        /// </summary>
        private GameObject recommededGearInfoBox;
        /// <summary>
        /// Blocks repeat presses of the trophy play button during the delay in
        /// ShowTrophySeriesScreen; cleared there and in OnDisable.
        /// </summary>
        private bool trophySeriesScreenPending;
        
        void OnEnable()
        {
            // Started by name; Init assigns uiRootController and region, which the button handlers
            // use.
            StartCoroutine("Init");

            Messenger.Broadcast("ScreenEnabled", ScreenCode.LevelSelectionScreen.FriendlyName);
        }

        System.Collections.IEnumerator Init()
        {
            // Setup runs only after the frame in which the page was enabled has finished.
            yield return new WaitForEndOfFrame();

            uiRootController = UnityPersistentSingleton<UIRootController>.Instance;

            region = RegionManager.Instance.GetRegion(regionId);

            SetScrollViewPanelSize();

            SetUIElementsSize();

            wdtInst.gameObject.SetActive(true);
            // wdtInst is always shown, but its label is hidden once the first region's trophy
            // series is completed.
            if( RegionManager.Instance.GetFirstRegion().TrophySeries.IsCompleted )
                lbInst.gameObject.SetActive(false);

            if (regionIndex == 2)
            {
                if (region.IsLocked)
                {
                    sprtLocked.gameObject.SetActive(true);
                    lbComingSoon.text = "LOCKED";                    
                }
                else
                {
                    sprtLocked.gameObject.SetActive(false);
                    lbComingSoon.text = "COMING SOON";
                }
                wdtTrophySeries.gameObject.SetActive(false);
                wdtHuntingSeries.gameObject.SetActive(false);
                wdtContractKillingSeries.gameObject.SetActive(false);
            }
            else
            {
                // Hunting is filled before trophy; ShowTrophySeriesData unlocks the next region
                // when its series is complete.
                ShowHuntingSeriesData();
                ShowTrophySeriesData();
                ShowContractKillingSeriesData();
            }            

            if (regionIndex == 1)
            {
                GetComponent<UIRegionOneConstaintsController>().enabled = true;
            }

            // Called after content is set so each card's collider matches its new width.
            SetWidgetColliders();
        }

        void SetScrollViewPanelSize()
        {            
            // Refreshed first so the parent panel's width and height are current before this
            // widget copies them.
            panParentScrollView.Refresh();            
            
            UIWidget thisUIWidget = GetComponent<UIWidget>();            
            thisUIWidget.width = (int) panParentScrollView.width;
            thisUIWidget.height = (int) panParentScrollView.height;
            
            UIPanel childPanel = GetComponentInChildren<UIPanel>(); 
            
            // The clip region is (center x, center y, width, height). With an active starter pack
            // it is offset -25 and 642 tall, otherwise -40 and 672 tall, and it is as wide as the
            // screen in both cases.
            if (StarterPackManager.Instance.State == StarterPackState.Active)
				childPanel.baseClipRegion = new Vector4(0, -25, (float)Convert.ToInt32(uiRootController.ScreenWidth), 642);
            else
                childPanel.baseClipRegion = new Vector4(0, -40, (float)Convert.ToInt32(uiRootController.ScreenWidth), 672);
            
            // Grid cells are 20 units narrower than the screen (1136 gives 1116), while the cards
            // are 4 narrower.
            grdParent.cellWidth = (Convert.ToInt32(uiRootController.ScreenWidth) - 20);
        }

        void SetUIElementsSize()
        {            
            wdtTrophySeries.width = Convert.ToInt32(uiRootController.ScreenWidth) - 4;
            wdtHuntingSeries.width = Convert.ToInt32(uiRootController.ScreenWidth) - 4;
            wdtContractKillingSeries.width = Convert.ToInt32(uiRootController.ScreenWidth) - 4;
        }

        void SetWidgetColliders()
        {
            wdtTrophySeries.ResizeCollider();
            wdtHuntingSeries.ResizeCollider();  
            wdtContractKillingSeries.ResizeCollider();
        }

        void ShowTrophySeriesData()
        {            
            wdtTrophySeries.gameObject.SetActive(true);
            
            NormalSeries trophySeries = region.TrophySeries;
            
            // An unfinished series shows its next mission; a finished one shows the completed
            // state instead.
            if (!trophySeries.IsCompleted)
            {                
                trophySeriesMission = region.TrophySeries.GetNextMission();
                
                txrTrophySeriesIcon.mainTexture = (TrophySeriesIconsMapper.Instance.GetMissionUnlockedIcon(trophySeriesMission));
                
                lbTrophySeriesObjective.text = trophySeriesMission.Objective.Text;
                // Shows the next mission's number against the series maximum, e.g. "(3/10)".
                lbTrophySeriesMissionsCompleted.text = "(" + trophySeriesMission.Number + "/" + trophySeries.MaxMissionNumber + ")";

                lbTrophySeriesEnergyRequired.text = trophySeriesMission.Energy.ToString();
                // Group separators and at least one digit: 12500 becomes "12,500" and 0 becomes
                // "0".
                lbTrophySeriesReward.text = string.Format("{0:#,###0}", trophySeriesMission.RewardMissionComplete);

                //Setting the Status and Recommended Gears for Trophy Series                
                ShowMissionRecommendedGears(trophySeriesMission, gearAdviceTrophySeries, sprtGearIconsTrophySeries, sprtGearStatusTrophySeries);
                lbTrophySeriesCompleted.gameObject.SetActive(false);
            }
            else
            {
                // Runs every time a page with a completed trophy series is filled.
                RegionManager.Instance.UnlockNextRegion();                
                lbTrophySeriesMissionsCompleted.text = "(" + trophySeries.MaxMissionNumber + "/" + trophySeries.MaxMissionNumber + ")";

                txrTrophySeriesIcon.mainTexture = null;
                // Earlier children are removed so repeated enables don't stack another completed
                // sprite on the icon.
                if (txrTrophySeriesIcon.transform.childCount > 0)
				{
                	txrTrophySeriesIcon.transform.DeleteAllChildren();                
				}
				var chain = UIHelpers.AddSprite( txrTrophySeriesIcon.gameObject, uiRootController.referenceAtlas, "Sprite - Series Completed", IMG_ICON_SERIES_COMPLETED, 150, 150 );
                chain.depth = 4;

                wdtTrophySeriesElementsToHide.gameObject.SetActive(false);
                wdtTrophySeriesRecommendedGear.gameObject.SetActive(false);                
                lbTrophySeriesCompleted.gameObject.SetActive(true);
			}
        }

        void ShowHuntingSeriesData()
        {
            wdtHuntingSeries.gameObject.SetActive(true);

            NormalSeries huntingSeries = region.HuntingSeries;         
            
            if (!huntingSeries.IsCompleted)
            {                   
                huntingSeriesMission = region.HuntingSeries.GetNextMission();
                
                lbHuntingSeriesObjective.text = huntingSeriesMission.Objective.Text;
                lbHuntingSeriesMissionsCompleted.text = "(" + huntingSeriesMission.Number + "/" + huntingSeries.MaxMissionNumber + ")";

                lbHuntingSeriesEnergyRequired.text = huntingSeriesMission.Energy.ToString();
                lbHuntingSeriesReward.text = string.Format("{0:#,###0}", huntingSeriesMission.RewardMissionComplete);

                //Setting the Status and Recommended Gears for Hunting Series
                ShowMissionRecommendedGears(huntingSeriesMission, gearAdviceHuntingSeries, sprtGearIconsHuntingSeries, sprtGearStatusHuntingSeries);
                lbHuntingSeriesCompleted.gameObject.SetActive(false);
            }
            else
            {
                // Same completed-state handling as the trophy card, but without unlocking a
                // region.
                txrHuntingSeriesIcon.mainTexture = null;
                
                if (txrHuntingSeriesIcon.transform.childCount > 0)
				{
                	txrHuntingSeriesIcon.transform.DeleteAllChildren(); 
                }
                              
				var chain = UIHelpers.AddSprite( txrHuntingSeriesIcon.gameObject, uiRootController.referenceAtlas, "Sprite - Series Completed", IMG_ICON_SERIES_COMPLETED, 150, 150 );
                chain.depth = 4;
                lbHuntingSeriesMissionsCompleted.text = "(" + huntingSeries.MaxMissionNumber + "/" + huntingSeries.MaxMissionNumber + ")";

                wdtHuntingSeriesElementsToHide.gameObject.SetActive(false);
                wdtHuntingSeriesRecommendedGear.gameObject.SetActive(false);
                lbHuntingSeriesCompleted.gameObject.SetActive(true);
            }
        }

        void ShowContractKillingSeriesData()
        {
            wdtContractKillingSeries.gameObject.SetActive(true);

            ContractKillingSeries contractKillingSeries = region.ContractKillingSeries;

            // No completion check here: the contract killing card always shows the result of
            // GetNextMission and has no missions-completed label.
            contractKillingSeriesMission = contractKillingSeries.GetNextMission();

            lbContractKillingSeriesObjective.text = contractKillingSeriesMission.Objective.Text;

            lbContractKillingSeriesEnergyRequired.text = contractKillingSeriesMission.Energy.ToString();
            lbContractKillingSeriesReward.text = string.Format("{0:#,###0}", contractKillingSeriesMission.RewardMissionComplete);

            //Setting the Status and Recommended Gears for Contract Killing Series
            ShowMissionRecommendedGears(contractKillingSeriesMission, gearAdviceContractKillingSeries, sprtGearIconsContractKillingSeries, sprtGearStatusContractKillingSeries);
        }

        /// <summary>
        /// The three arrays are parallel by slot index, and each must hold at least as many entries
        /// as the mission has recommended gears or the indexing throws.
        /// </summary>
        void ShowMissionRecommendedGears(Mission mission, UIWidget[] wdtRecommendedGears, UISprite[] sprtSeriesIcons, UISprite[] sprtGearStatus)
        {
            // Arguments are : mission, recommended gears, gear icons, gear status

            Bow bow = Loadout.Instance.CurrentBow;
            
            // Every slot is hidden first so that slots left over from a mission with more
            // recommendations stay hidden.
            foreach (UIWidget wdt  in wdtRecommendedGears)
                wdt.gameObject.SetActive(false);
            Dictionary<BowAttributeCode, BaseValue> recommendedGears = mission.GetRecommendedGears();
            int i = 0;            
            foreach (KeyValuePair<BowAttributeCode, BaseValue> kvp in recommendedGears)
            {
                wdtRecommendedGears[i].gameObject.SetActive(true);
                UIRecommendedGearHint gear = wdtRecommendedGears[i].GetComponent<UIRecommendedGearHint>();
                gear.bowAttributeCode = kvp.Key;

                BaseValue bowAttributeValue = bow.GetAttributeValue(kvp.Key);

                sprtSeriesIcons[i].spriteName = BowAttributeIconSpriteMapper[kvp.Key];

                // A CompareTo result of zero or less counts as the bow meeting the recommendation,
                // which gives a check icon and the satisfied flag; otherwise the slot gets an
                // alert icon.
                if (kvp.Value.CompareTo(bowAttributeValue) <= 0)
                {
                    sprtGearStatus[i].spriteName = IMG_ICON_CHECK_SMALL;
                    gear.isRecommendedValueSatisfied = true;
                }
                else
                {
                    sprtGearStatus[i].spriteName = IMG_ICON_ALERT;
                    gear.isRecommendedValueSatisfied = false;
                }

                // The hint component keeps the attribute, value text and satisfied flag so
                // OnRecommendedGearButtonPress can build its info box without the mission.
                gear.recommendedValue = kvp.Value.ToString();
                i++;
            }
        }

        /// <summary>
        /// Returns true as soon as any recommendation is not met by the current bow, the opposite
        /// test to ShowMissionRecommendedGears; a mission with no recommendations returns false.
        /// </summary>
        private bool CheckForRecommendedGears(Mission mission)
        {
            Bow bow = Loadout.Instance.CurrentBow;

            Dictionary<BowAttributeCode, BaseValue> recommendedGears = mission.GetRecommendedGears();

            foreach (KeyValuePair<BowAttributeCode, BaseValue> kvp in recommendedGears)
            {
                BaseValue bowAttributeValue = bow.GetAttributeValue(kvp.Key);
                if (kvp.Value.CompareTo(bowAttributeValue) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        void OnTrophySeriesPlayButtonPress()
        {          
            if (trophySeriesScreenPending)
                return;

            // Stamina is checked first, then gear, and only then does the mission start, so a
            // player short on stamina never sees the gear warning.
            if (EnergyManager.Instance.CurrentEnergyUnits < trophySeriesMission.Energy)
            {
                //Refill Stamina Screen
                uiRootController.panRefillEnergyScreen.GetComponent<UIRefillEnergyScreenController>().SetHeaderText(RefillEnergyHeaderType.NotEnoughStamina);
                uiRootController.panRefillEnergyScreen.gameObject.SetActive(true);
            }
            else if ( CheckForRecommendedGears( trophySeriesMission ) )
            {
                // OPEN RECOMMENDED GEARS NOT FULLFILLED SCREEN
                uiRootController.panRecommendationsNotMetScreen.GetComponent<UIRecommendationNotMetScreenController>().SetMission(trophySeriesMission, GameType.Offline);
                uiRootController.panRecommendationsNotMetScreen.gameObject.SetActive(true);
            }
            else
            {
                // Stamina is taken at once while the screen opens after the delay; the pending
                // flag stops a second press from charging again.
                trophySeriesScreenPending = true;
                StartCoroutine("ShowTrophySeriesScreen");
                EnergyManager.Instance.ConsumeEnergy(trophySeriesMission.Energy);
            }

            // Any open gear info box is closed whichever branch ran.
            if (recommededGearInfoBox != null)
            {
                Destroy(recommededGearInfoBox);
            }
        }

        System.Collections.IEnumerator ShowTrophySeriesScreen()
        {
            yield return new WaitForSeconds(2f);

            // If the page's GameObject is deactivated before the two seconds pass, Unity stops
            // this coroutine and OnDisable clears the flag instead.
            trophySeriesScreenPending = false;
            uiRootController.panTrophySeriesScreen.GetComponent<UIRegionTrophySeriesController>().SetData(trophySeriesMission, UIRegionTrophySeriesController.TrophySeriesScreenState.PreMission);
            uiRootController.panStatusBarScreen.gameObject.SetActive(false);
            uiRootController.panLevelSelectionScreen.gameObject.SetActive(false);            
        }
        
        void OnHuntingSeriesPlayButtonPress()
        {
            if (EnergyManager.Instance.CurrentEnergyUnits < huntingSeriesMission.Energy)
            {
                //Refill Stamina Screen
                uiRootController.panRefillEnergyScreen.GetComponent<UIRefillEnergyScreenController>().SetHeaderText(RefillEnergyHeaderType.NotEnoughStamina);
                uiRootController.panRefillEnergyScreen.gameObject.SetActive(true);
            }
            else if ( CheckForRecommendedGears( huntingSeriesMission ) )
            {
                // OPEN RECOMMENDED GEARS NOT FULLFILLED SCREEN
                uiRootController.panRecommendationsNotMetScreen.GetComponent<UIRecommendationNotMetScreenController>().SetMission(huntingSeriesMission, GameType.Offline);
                uiRootController.panRecommendationsNotMetScreen.gameObject.SetActive(true);
            }
            else 
            {
                // Unlike the trophy path, there is no delay or pending flag, and energy is not
                // consumed in this class.
                UnityPersistentSingleton<GameManager>.Instance.PrepareMission(huntingSeriesMission, GameType.Offline);
            }

            if (recommededGearInfoBox != null)
            {
                Destroy(recommededGearInfoBox);
            }
        }

        void OnContractKillingSeriesButtonPress()
        {
            // Contract killing skips the recommended gear check.
            if (EnergyManager.Instance.CurrentEnergyUnits < contractKillingSeriesMission.Energy)
            {
                //Refill Stamina Screen
                uiRootController.panRefillEnergyScreen.GetComponent<UIRefillEnergyScreenController>().SetHeaderText(RefillEnergyHeaderType.NotEnoughStamina);
                uiRootController.panRefillEnergyScreen.gameObject.SetActive(true);
            }
            else
            {
                UnityPersistentSingleton<GameManager>.Instance.PrepareMission(contractKillingSeriesMission, GameType.Offline);
            }

            if (recommededGearInfoBox != null)
            {
                Destroy(recommededGearInfoBox);
            }
        }

        void OnRecommendedGearButtonPress(GameObject gearObject)
        {                    
            // Tapping the gear that already owns the box closes it. Tapping another gear, or any
            // gear while no box is open, creates a new box under the tapped gear and replaces any
            // old one.
            if(recommededGearInfoBox == null || !recommededGearInfoBox.transform.parent.gameObject.Equals(gearObject))
            {
                if (recommededGearInfoBox != null)
                {
                    Destroy(recommededGearInfoBox);
                }

                recommededGearInfoBox = NGUITools.AddChild(gearObject, recommededGearInfoButtonPrefab);
				recommededGearInfoBox.transform.localPosition = RECOMMENDED_GEAR_BOX_POSITION;
				UIButtonMessage buttonMessage = recommededGearInfoBox.GetComponent<UIButtonMessage>();
                // The box's button calls OnUpgradeButtonPress on this page.
                buttonMessage.target = gameObject;
                UIRecommendedGearHint wdtGearClicked = gearObject.GetComponent<UIRecommendedGearHint>();
                
                buttonMessage.functionName = "OnUpgradeButtonPress";                                               
                
                // The prefab must have children with exactly these names.
                UILabel lbRecommendedValue = recommededGearInfoBox.transform.FindChild("Label - Recommended Value").GetComponent<UILabel>();
                lbRecommendedValue.text = RECOMMENDED_VALUE_TEXT.ToUpper() + " " + wdtGearClicked.recommendedValue;                
                
                GameObject buttonUpgrade = recommededGearInfoBox.transform.FindChild("Sprite - Button Upgrade").gameObject;
                
                // A met recommendation shows only the centred value and disables the collider, so
                // the box sends no upgrade message; an unmet one shows the upgrade button.
                if (wdtGearClicked.isRecommendedValueSatisfied)
                {                    
                    buttonUpgrade.gameObject.SetActive(false);
                    lbRecommendedValue.pivot = UIWidget.Pivot.Center;
                    recommededGearInfoBox.GetComponent<BoxCollider>().enabled = false;
                }
                else
                {
                    buttonUpgrade.gameObject.SetActive(true);
                    lbRecommendedValue.pivot = UIWidget.Pivot.Top;
                    // Renamed to the attribute Id because OnUpgradeButtonPress reads the attribute
                    // back from the sender's name.
                    recommededGearInfoBox.name = wdtGearClicked.bowAttributeCode.Id;
                }
            }
            else
            {
                Destroy(recommededGearInfoBox);
            }
        }

        void OnUpgradeButtonPress(GameObject go)
        {                    
		    UIUpgradeScreenController upgradeScreen = uiRootController.panUpgradeScreen.GetComponent<UIUpgradeScreenController>();
            // go is the info box sent by its UIButtonMessage, named after the attribute Id.
            BowAttributeCode attributeCode = BowAttributeCode.GetAttribute(go.name);
            upgradeScreen.selectedAttributeCode = attributeCode;            
            UIWindow.Show(uiRootController.panUpgradeScreen);                           
            Messenger.Broadcast("RecommendedGearPrompted", attributeCode);
        }

        /// <summary>
        /// A tap on the region page closes any open gear info box.
        /// </summary>
        void OnClick()
        {
            if (recommededGearInfoBox != null)
            {
                Destroy(recommededGearInfoBox);
            }
        }

        public void OnCenterOnClick()
        {
            // Scrolling is enabled for region 1 only once the first region's next hunting mission
            // number reaches 5.
            if(regionIndex == 1 &&  RegionManager.Instance.GetFirstRegion().HuntingSeries.GetNextMission().Number >= 5)            
                panChildScrollView.GetComponent<UIScrollView>().enabled = true;
        }

		private void OnNotifyMeButtonClick()
		{
		}

        void OnDisable()
        {
            // Reset to hidden so the next Init starts from a clean layout.
            foreach (UIWidget wdt in gearAdviceTrophySeries)
                wdt.gameObject.SetActive(false);
            foreach (UIWidget wdt in gearAdviceHuntingSeries)
                wdt.gameObject.SetActive(false);
            foreach (UIWidget wdt in gearAdviceContractKillingSeries)
                wdt.gameObject.SetActive(false);

            if (regionIndex == 1)
            {
                wdtInstMissionInfo.gameObject.SetActive(false);
            }
            wdtTrophySeries.gameObject.SetActive(false);
            wdtHuntingSeries.gameObject.SetActive(false);
            wdtContractKillingSeries.gameObject.SetActive(false);
            wdtInst.gameObject.SetActive(false);

            Destroy(recommededGearInfoBox);
            // Disabling stops ShowTrophySeriesScreen, so the flag must be cleared here or the
            // trophy button would stay blocked.
            trophySeriesScreenPending = false;

            Messenger.Broadcast("ScreenDisabled", ScreenCode.LevelSelectionScreen.FriendlyName);
            uiRootController.panLevelSelectionScreen.transform.EnableBoxCollidetsInChildren();
            
            
        }
    }
}
