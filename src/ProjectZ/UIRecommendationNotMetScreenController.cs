/*
 * Warns that the loaded bow falls short of a mission's recommended attribute values, and offers to
 * upgrade, accept the challenge or dismiss. SetMission stores the mission and game type before
 * activation. OnEnable then sets the title and challenge button by series type and lists each
 * attribute whose recommended value is above the bow's current value. The upgrade handler opens
 * the upgrade screen preselected on the first such attribute. Accepting either prepares an offline
 * mission or fetches an online session.
 */
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.GUI.nGUI;
using Cynora.Types;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class UIRecommendationNotMetScreenController : MonoBehaviour
    {
        public UIWidget[] wdtRecommendedGears;
		public UISprite[] sprtRecommendedGearIcon;
        public UILabel[] lbRecommendedValues;
        public UILabel[] lbCurrentValues;
        public UILabel[] lbGearName;
        
        public UILabel lbBringItOn;
        public UILabel lbRecommendedValueTitle;
        
        public UIWidget wdtAcceptChallengeButton;
        
        public GameObject trophyGlowEffect;

        private Mission mission;
        private GameType gameType;
		/// <summary>
		/// Maps attribute codes to sprite names for the icon slots. The indexer throws
		/// KeyNotFoundException for a code not listed here, so any attribute that can appear in a
		/// row needs an entry.
		/// </summary>
		private static Dictionary<BowAttributeCode, string> BowAttributeIconSpriteMapper = new Dictionary<BowAttributeCode, string> {
			{ BowAttributeCode.BowSight, "img_icon_bowsight" },
			{ BowAttributeCode.Flashlight, "img_bow_attribute" },
			{ BowAttributeCode.Power, "img_icon_power" },
			{ BowAttributeCode.QuiverCapacity, "img_icon_capacity" },
			{ BowAttributeCode.Stability, "img_icon_stability" }
		};
		
		public void SetMission(Mission mission, GameType gameType)
        {
			this.mission = mission;
            this.gameType = gameType;
        }

        private void OnEnable()
        {
            Init();
        }

        private void Init()
        {
            // Only challenge series show the accept button.
            if(mission.Series.Type == SeriesType.ChallengeSeries)
            {
                wdtAcceptChallengeButton.gameObject.SetActive(true);
            }
            else
            {
                wdtAcceptChallengeButton.gameObject.SetActive(false);
            }
            
            // Trophy series title the column as required values, and every other series as
            // recommended.
            if(mission.Series.Type == SeriesType.TrophySeries)
            {
                lbRecommendedValueTitle.text = Localization.Get("Required").ToUpper();
            }
            else
            {
                lbRecommendedValueTitle.text = Localization.Get("Recommended").ToUpper();
            }

            // Hidden while this screen is open, and switched back on by OnBtnDismissPress.
            trophyGlowEffect.gameObject.SetActive(false);

            ShowMissionRecommendedGears();

            // Uppercases whatever the label already holds, so repeating this on each enable leaves
            // it unchanged.
            lbBringItOn.text = lbBringItOn.text.ToUpper();
        }

        /// <summary>
        /// Hides every row, then fills rows from slot 0 for each attribute whose recommended value
        /// compares greater than the bow's current value. The index moves only on shown rows, so
        /// rows stay packed. For example, Power recommended 5 with current 3 fills row 0. Stability
        /// recommended 2 with current 4 is skipped, so the next shortfall goes to row 1. The arrays
        /// need at least as many slots as there are shortfalls.
        /// </summary>
        private void ShowMissionRecommendedGears()
        {
            var loadedBow = Loadout.Instance.CurrentBow;
            
            foreach (var wdtRecommendedGear in wdtRecommendedGears)
            {
                wdtRecommendedGear.gameObject.SetActive(false);
            }
            
            var recommendedGears = mission.GetRecommendedGears();
            
            var index = 0;
            foreach (var recommendedGear in recommendedGears)
            {
                var currentValue = loadedBow.GetAttributeValue(recommendedGear.Key);

                if (recommendedGear.Value.CompareTo(currentValue) > 0)
                {
                    wdtRecommendedGears[index].gameObject.SetActive(true);
					sprtRecommendedGearIcon[index].spriteName = BowAttributeIconSpriteMapper[recommendedGear.Key];                        
                    lbRecommendedValues[index].text = recommendedGear.Value.ToString();
                    lbCurrentValues[index].text = loadedBow.GetAttributeValue(recommendedGear.Key).ToString();
                    lbGearName[index].text = Localization.Get(recommendedGear.Key.Id.ToUpper()).ToUpper();
                    index++;
                }
            }
        }

        /// <summary>
        /// Builds a map from attribute Id to the recommended value as text, for every attribute
        /// whose current bow value compares below its recommendation. The map is sent with the
        /// ChallengeAccepted message.
        /// </summary>
        private Dictionary<string,string> GetNonUpgradedGears()
        {
            var recommendedGears = mission.GetRecommendedGears();
            var nonUpgradedGears = new Dictionary<string, string>();
            
            foreach (var recommendedGear in recommendedGears)
            {
                if(Loadout.Instance.CurrentBow.GetAttributeValue(recommendedGear.Key).CompareTo(recommendedGear.Value) < 0)
                {
                    nonUpgradedGears.Add(recommendedGear.Key.Id,recommendedGear.Value.ToString());
                }                
            }

            return nonUpgradedGears;
        }
        
        private void OnButtonAcceptChallengePress()
        {
            // Offline play prepares the mission directly and reports which attributes were below
            // recommendation. Any other game type hands off to the quest specifications controller
            // to fetch a session.
            if(gameType == GameType.Offline)
            {
                gameObject.SetActive(false);
                UnityPersistentSingleton<GameManager>.Instance.PrepareMission(mission, GameType.Offline);
                var nonUpgradedGears = GetNonUpgradedGears();
                Messenger.Broadcast<Mission, Dictionary<string, string>>("ChallengeAccepted",mission,nonUpgradedGears);
            }
            else
            {
                gameObject.SetActive(false);
                UnityPersistentSingleton<UIRootController>.Instance.panTierSelectionScreen.GetComponentInChildren<UIQuestSpecificationsController>().FetchSession();
            }
        }
        
        private void OnBtnDismissPress()
        {
			trophyGlowEffect.gameObject.SetActive(true);
            gameObject.SetActive(false);  
        }

        /// <summary>
        /// Passes the mission to the upgrade controller and preselects the first attribute below
        /// its recommendation, stopping at the first match. If none falls short,
        /// selectedAttributeCode keeps its previous value.
        /// </summary>
        private void OnButtonUpgradePress()
        {
            gameObject.SetActive(false);

            Bow loadedBow = Loadout.Instance.CurrentBow;
            var recommendedGears = mission.GetRecommendedGears();

            var upgradeController = UnityPersistentSingleton<UIRootController>.Instance.panUpgradeScreen.GetComponent<UIUpgradeScreenController>();
            upgradeController.EnableRecommededGearForQuest(mission);

            foreach (var recommendedGear in recommendedGears)
            {
                var currentValue = loadedBow.GetAttributeValue(recommendedGear.Key);
                if(recommendedGear.Value.CompareTo(currentValue) > 0)
                {                    
                    upgradeController.selectedAttributeCode = recommendedGear.Key;
                    break;
                }   
            }

            UIWindow.Show(UnityPersistentSingleton<UIRootController>.Instance.panUpgradeScreen);
        }
    }
}
