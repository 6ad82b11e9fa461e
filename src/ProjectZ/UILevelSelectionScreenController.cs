/*
 * Runs the level selection screen. Each time it is enabled it announces itself on the messenger,
 * loads the region list, resets to the first region and subscribes to the region grid's centering
 * event, which it forwards as a click. ShowMissionDetails stores a mission and fills the
 * recommended gear slots, comparing each recommended bow attribute with the current bow and
 * setting a warning flag when any falls short. The play button then does one of four things:
 * starts the mission, hands it to the trophy series screen, opens the energy refill screen, or
 * opens a warning popup. From that popup, AcceptChallenge, Cancel or Upgrade continue. Slots and
 * popup rows are renamed to attribute Ids so that the click handlers can map them back to
 * attributes.
 */
using UnityEngine;
using System.Collections.Generic;
using Cynora.Types;
using Cynora.Behaviours;
using Cynora.GUI.nGUI;
using Cynora.GUI;
using Cynora.GUI.nGUI;

namespace Cynora.ProjectZ
{
    public class UILevelSelectionScreenController : MonoBehaviour
    {
        /// <summary>
        /// Written over the mission objective by ShowRegionLocked; only the next ShowMissionDetails
        /// writes an objective back.
        /// </summary>
        private const string REGION_LOCKED_INST = "You must complete the trophy series of all previous regions to unlock this region";

        /// <summary>
        /// Status sprite names: the checkmark marks a recommendation the current bow meets or
        /// exceeds, and the alert marks one it falls short of.
        /// </summary>
        private const string IMG_ICON_CHECKMARK = "img_checkmark";
        private const string IMG_ICON_ALERT = "img_alert_icon";

        public UILabel lbMissionObjective;
        public UILabel lbReward;
        public UILabel lbRegionName;

        public UIWidget wdtTrophySeries;
        public UIWidget wdtContractKillingSeries;
        public UIWidget wdtAlerts;
        public UIWidget wdtReward;
        public UIWidget wdtRecommendedGear;
        public UIWidget wdtPlayButton;
        public UIWidget wdtFirstRecommendedGear;

        public UIWidget wdtRecommendedGearWarningPopup;

        /// <summary>
        /// Filled in the dictionary's enumeration order by ShowRecommendedGear.
        /// sprtRecommendedGearIcons and sprtRecommendedGearStatus share the same index, so all
        /// three arrays need at least as many entries as a mission has recommendations, or the fill
        /// loop runs out of range.
        /// </summary>
        public UIWidget[] wdtRecommendedGears;

        public UISprite sprtSaveInstruction;
        public UISprite sprtRecommendedGearInst;

        public UISprite sprtNextRegionButton;
        public UISprite sprtPreviousRegionButton;

        public UISprite sprtAcceptTheChallenge;
        public UISprite[] sprtRecommendedGearIcons;
        public UISprite[] sprtRecommendedGearStatus;

        /// <summary>
        /// Indexed by selectedRegionIndex in the next/previous handlers, so it needs an entry for
        /// every index of regions.
        /// </summary>
        public UITexture[] regionMaps;

        public UIGrid parentGrid;
        public AudioClip mainUIClip;

        public UIRootController uiRootController;
        /// <summary>
        /// The one alert box open over a gear slot. It is destroyed before another one opens and
        /// again when the screen is disabled.
        /// </summary>
        private UISprite alertBoxSprite;

        /// <summary>
        /// Sprite name for each bow attribute. A recommended attribute missing from this map throws
        /// KeyNotFoundException when its slot or popup row is built.
        /// </summary>
        private Dictionary<BowAttributeCode, string> recommendeGearIcons = new Dictionary<BowAttributeCode, string>() { { BowAttributeCode.BowSight, "img_bow_attribute_zoom" }, 
                                                                                                                         { BowAttributeCode.Flashlight, "img_bow_attribute_flashlight" }, 
                                                                                                                         { BowAttributeCode.Power, "img_bow_attribute_power" }, 
                                                                                                                         { BowAttributeCode.QuiverCapacity, "img_bow_attribute_capacity" }, 
                                                                                                                         { BowAttributeCode.Stability, "img_bow_attribute_stability" }
                                                                                                                        };

        /// <summary>
        /// Attribute to recommended value for the current mission. Each method that reads it
        /// fetches it again from the mission first.
        /// </summary>
        private Dictionary<BowAttributeCode, BaseValue> recommendedGears;
        /// <summary>
        /// True when the current bow is below at least one recommended value; OnBtnPlayMissionPress
        /// shows the warning popup instead of starting.
        /// </summary>
        private bool showRecommendedGearWarningScreen;
        private Mission mission;
        /// <summary>
        /// Attribute Id of the gear whose alert box or popup row has focus; OnUpgradeButtonPress
        /// turns it into the attribute to preselect.
        /// </summary>
        private string selectedRecommendedGearName;
        private List<RegionData> regions;
        private int selectedRegionIndex;

        public GameObject CurrentRegionGameObject { get; set; }

        /// <summary>
        /// Besides hiding gear and reward, disables the play button's collider so taps no longer
        /// reach it.
        /// </summary>
        public void ShowRegionLocked()
        {
            lbMissionObjective.text = REGION_LOCKED_INST;
            wdtRecommendedGear.gameObject.SetActive(false);
            wdtReward.gameObject.SetActive(false);
            wdtPlayButton.enabled = false;
            wdtPlayButton.GetComponent<BoxCollider>().enabled = false;
        }

        /// <summary>
        /// Reverses the hiding and collider change made by ShowRegionLocked. The objective label
        /// keeps the locked text until ShowMissionDetails runs.
        /// </summary>
        public void ShowRegionUnlocked()
        {
            wdtRecommendedGear.gameObject.SetActive(true);
            wdtReward.gameObject.SetActive(true);
            wdtPlayButton.enabled = false;
            wdtPlayButton.GetComponent<BoxCollider>().enabled = true;
        }

        public void ShowRegionDetails(RegionData region)
        {
            lbRegionName.text = region.Name;
            // IndexOf gives -1 for a region that is not in the list, and then neither branch below
            // changes the buttons.
            selectedRegionIndex = regions.IndexOf(region);

            // At the first region only Next shows, and at the last only Previous. Middle regions
            // keep whatever the next/previous handlers set, since each step re-shows the opposite
            // button.
            if (selectedRegionIndex == 0)
            {
                sprtPreviousRegionButton.gameObject.SetActive(false);
                sprtNextRegionButton.gameObject.SetActive(true);
            }
            else if (selectedRegionIndex == regions.Count - 1)
            {
                sprtNextRegionButton.gameObject.SetActive(false);
                sprtPreviousRegionButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// OnBtnPlayMissionPress and the popup methods read the stored mission, so this has to run
        /// before play is pressed.
        /// </summary>
        public void ShowMissionDetails(Mission mission)
        {
            this.mission = mission;
            lbMissionObjective.text = mission.Objective.Text;
            lbReward.text = mission.RewardMissionComplete.ToString ();
            ShowRecommendedGear(); 
        }

        /// <summary>
        /// Runs on every activation, so region index, warning flag and button states start fresh
        /// each time the screen opens.
        /// </summary>
        private void OnEnable()
        {
            Init();
        }

        private void Init()
        {
            Messenger.Broadcast("ScreenEnabled", ScreenCode.LevelSelectionScreen.FriendlyName);

            uiRootController = UnityPersistentSingleton<UIRootController>.Instance;
            // Subscribed on every enable and removed in OnDisable. Delegate removal matches by
            // target and method, so the new instance there removes this one and leaves no
            // duplicate handlers.
            parentGrid.GetComponent<UICenterOnChild>().onCenter += new UICenterOnChild.OnCenterCallback(OnCenterOnChild);

            regions = RegionManager.Instance.GetAllRegions();
            selectedRegionIndex = 0;
            showRecommendedGearWarningScreen = false;

            sprtPreviousRegionButton.gameObject.SetActive(false);
            sprtNextRegionButton.gameObject.SetActive(true);                     
            
            CheckTutorialState();
        }

        private void CheckTutorialState()
        {
            // Shows at most one tutorial hint. OnDisable hides both, and opening an alert box
            // hides the recommended gear hint.
            TutorialManager tutManager = UnityPersistentSingleton<TutorialManager>.Instance;

            if (tutManager.CurrentTutorialState == TutorialState.BuyWeapon)
            {
                sprtSaveInstruction.gameObject.SetActive(true);
            }
            else if (tutManager.CurrentTutorialState == TutorialState.RecommendeGearIntro)
            {
                sprtRecommendedGearInst.gameObject.SetActive(true);
            }
        }

        private void ShowRecommendedGear()
        {
            TutorialManager tutManager = UnityPersistentSingleton<TutorialManager>.Instance;

            this.recommendedGears = mission.GetRecommendedGears();
            // Cleared before the loop so that only this mission's shortfalls can set it.
            showRecommendedGearWarningScreen = false;
            int index = 0;
            // All slots are hidden first, so a mission with fewer recommendations than the last
            // one leaves no stale slots visible.
            foreach (var wdtRecommendedGear in wdtRecommendedGears)
            {
                wdtRecommendedGear.gameObject.SetActive(false);
            }
            
            // Example: recommendations Power then Stability, with the bow meeting Power but not
            // Stability. Slot 0 gets a checkmark, slot 1 gets an alert, the flag becomes true, and
            // slots 2 and up stay hidden.
            foreach (var entry in recommendedGears)
            {
                wdtRecommendedGears[index].gameObject.SetActive(true);
                    // Renaming the slot to the attribute Id lets OnRecommendedGearClick recover
                    // the attribute from the clicked object's name.
                    wdtRecommendedGears[index].name = entry.Key.Id;
                    sprtRecommendedGearIcons[index].spriteName = recommendeGearIcons[entry.Key];
                    sprtRecommendedGearIcons[index].name = entry.Key.Id;

                    BaseValue currValue = Loadout.Instance.CurrentBow.GetAttributeValue(entry.Key);
                    // CompareTo of zero counts as met, so a value exactly equal to the
                    // recommendation gets a checkmark.
                    if (currValue.CompareTo(entry.Value) >= 0)
                    {
                        sprtRecommendedGearStatus[index].spriteName = IMG_ICON_CHECKMARK;
                    }
                    else
                    {
                        sprtRecommendedGearStatus[index].spriteName = IMG_ICON_ALERT;
                        showRecommendedGearWarningScreen = true;
                    }

                index++;              
            }

            // During the upgrade tutorial, the alert box opens by itself on the first slot when
            // the bow is short there. That slot's name must be a recommended attribute Id, or the
            // dictionary lookup throws.
            if (tutManager.CurrentTutorialState == TutorialState.UprgradeIntro)
            {
                string name =  wdtFirstRecommendedGear.name;
                BowAttributeCode bowAttributeCode = BowAttributeCode.GetAttribute(name);

                BaseValue mission = recommendedGears[BowAttributeCode.GetAttribute(name)];
                BaseValue currentBow = Loadout.Instance.CurrentBow.GetAttributeValue(bowAttributeCode);

                if (currentBow.CompareTo(mission) < 0)
                {
                    OnRecommendedGearClick(wdtFirstRecommendedGear.gameObject);
                }                
            }
        }

        private void OnRecommendedGearClick(GameObject spriteContainer)
        {
            // Destroy only takes effect after the current frame, so the old box is still a child
            // during the FindChild check below. Clicking the same slot again therefore closes its
            // box without reopening it, while a different slot swaps the box.
            if (alertBoxSprite != null)
            {
                Destroy(alertBoxSprite.gameObject);
            }

            if (!spriteContainer.transform.FindChild("AlertBox"))
            {
                sprtRecommendedGearInst.gameObject.SetActive(false);

                selectedRecommendedGearName = spriteContainer.name;
                // The box becomes a child of the clicked slot, so Unity destroys it along with
                // that slot.
                alertBoxSprite = UIHelpers.AddSprite(spriteContainer,uiRootController.referenceAtlas, "img_alert_msg_box", "img_alert_msg_box", 250, 150);

                alertBoxSprite.name = "AlertBox";
                UIHelpers.AnchorObject(alertBoxSprite, spriteContainer.transform, -40, 40, 150, 50);
                alertBoxSprite.transform.parent = spriteContainer.transform;
                alertBoxSprite.depth = 6;

                var lbInstruction = UIHelpers.AddLabel(alertBoxSprite.gameObject, "Instruction", uiRootController.fontAmericanCaptain, 20, 50, 100, 8);
                lbInstruction.pivot = UIWidget.Pivot.TopLeft;
                UIHelpers.AnchorObject(lbInstruction, alertBoxSprite.transform, 20, -20, -10, 50);

                BowAttributeCode bowAttributeCode = BowAttributeCode.GetAttribute(selectedRecommendedGearName);
                BaseValue mission = recommendedGears[BowAttributeCode.GetAttribute(selectedRecommendedGearName)];
                     BaseValue currentBow = Loadout.Instance.CurrentBow.GetAttributeValue(bowAttributeCode);

                    // The recommended value is shown through BaseValue's ToString.
                    lbInstruction.text = "Recommeded value for " + selectedRecommendedGearName + " is " + mission;

                    // The upgrade button exists only when the bow is short on this attribute, so
                    // an alert box for a met recommendation only shows the value.
                    if (currentBow.CompareTo(mission) < 0)
                    {
                        // The collider plus a UIButtonMessage make the whole alert box a button
                        // that sends OnUpgradeButtonPress to this controller on click.
                        NGUITools.AddWidgetCollider(alertBoxSprite.gameObject);
                        UIButtonMessage message = alertBoxSprite.gameObject.AddComponent<UIButtonMessage>();
                        message.target = gameObject;
                        message.functionName = "OnUpgradeButtonPress";

                        var upgradeButton =  UIHelpers.AddSprite(alertBoxSprite.gameObject, uiRootController.referenceAtlas, "background", "img_btn_upgrade", 100, 50);
                        UIHelpers.AnchorObject(upgradeButton, alertBoxSprite.transform, 30, -30, -80, 20);
                        // Depth 7 puts the button above the box, which is at depth 6.
                        upgradeButton.depth = 7;
                        message.trigger = UIButtonMessage.Trigger.OnClick;
                        var label =  UIHelpers.AddLabel(upgradeButton.gameObject, "label", uiRootController.fontAmericanCaptain, 20, 18, 100, 8);
                        UIHelpers.AnchorObject(label, upgradeButton.transform, 0, 0, -4, 8);
                        label.text = "Upgrade";
                        label.color = new Color(0.18039216f, 0.18039216f, 0.18039216f);
                    }
                }
            }

        /// <summary>
        /// Opens the upgrade screen with the attribute in focus preselected and broadcasts which
        /// attribute was prompted. selectedRecommendedGearName must be set first, since Equals on
        /// null throws.
        /// </summary>
        private void OnUpgradeButtonPress()
        {
            UIWindow.Show(uiRootController.panUpgradeScreen);
            wdtRecommendedGearWarningPopup.gameObject.SetActive(false);

            BowAttributeCode attrCode;

            // Any name other than these four selects QuiverCapacity.
            if (selectedRecommendedGearName.Equals("bowSight"))
            {
                attrCode = BowAttributeCode.BowSight;
            }
            else if (selectedRecommendedGearName.Equals("power"))
            {
                attrCode = BowAttributeCode.Power;
            }
            else if (selectedRecommendedGearName.Equals("stability"))
            {
                attrCode = BowAttributeCode.Stability;
            }
            else if (selectedRecommendedGearName.Equals("flashlight"))
            {
                attrCode = BowAttributeCode.Flashlight;
            }
            else
            {
                attrCode = BowAttributeCode.QuiverCapacity;
            }

            UIUpgradeScreenController controller = uiRootController.panUpgradeScreen.GetComponent<UIUpgradeScreenController>();
            controller.selectedAttributeCode = attrCode;

            Messenger.Broadcast<BowAttributeCode>("RecommendedGearPrompted",
                                               attrCode);
        }

        private void OnBtnPlayMissionPress()
        {
            // Energy equal to the current units is enough; for example, a cost of 5 with 5 units
            // continues.
            if (mission.Energy <= UnityPersistentSingleton<EnergyManager>.Instance.CurrentEnergyUnits)
            {
                if (showRecommendedGearWarningScreen)
                {
                    wdtRecommendedGearWarningPopup.gameObject.SetActive(true);

                    // The accept-the-challenge option is hidden for trophy series missions, so
                    // starting anyway is offered only for other series.
                    if (mission.Series.Type == SeriesType.TrophySeries)
                    {
                        sprtAcceptTheChallenge.gameObject.SetActive(false);
                    }
                    else
                    {
                        sprtAcceptTheChallenge.gameObject.SetActive(true);
                    }

                    ShowRecommendedGearWarningScreen();
                }
                else
                {
                    if (mission.Series.Type == SeriesType.TrophySeries)
                    {
                        uiRootController.panTrophySeriesScreen.GetComponent<UIRegionTrophySeriesController>().SetData(mission, UIRegionTrophySeriesController.TrophySeriesScreenState.PreMission);
                    }
                    else
                    {
                        // The bow model is acquired only on this direct start path;
                        // AcceptChallenge deactivates it instead.
                        Loadout.Instance.CurrentBow.AcquireAndActivateModel();
                        UnityPersistentSingleton<GameManager>.Instance.PrepareMission(mission, GameType.Offline);

                        uiRootController.panLoadingScreen.gameObject.SetActive(true);
                        uiRootController.panStatusBarScreen.gameObject.SetActive(false);
                    }

                    // Deactivating runs OnDisable: hints are hidden, the alert box is destroyed,
                    // the centering handler is removed and ScreenDisabled is broadcast.
                    gameObject.SetActive(false);
                }
            }
            else
            {
                uiRootController.panRefillEnergyScreen.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Rebuilds the popup's list with one row per recommended attribute the current bow falls
        /// short of.
        /// </summary>
        private void ShowRecommendedGearWarningScreen()
        {
            // Old rows are cleared so that reopening the popup does not stack rows.
            wdtAlerts.transform.DeleteAllChildren();
            recommendedGears = mission.GetRecommendedGears();

            const int szSpritePixels = 60;
            const int szY = 50;
            int i = 0;
            // Reset so the first short attribute found becomes the one Upgrade and
            // OnUpgradeButtonPress target.
            this.selectedRecommendedGearName = null;
            string iconName;

            foreach (var entry in recommendedGears)
            {
                if (Loadout.Instance.CurrentBow.GetAttributeValue(entry.Key).CompareTo(entry.Value) < 0)
                {
                    // Here name is this controller's own GameObject name; the row is renamed to
                    // the attribute Id a few lines below.
                    var spriteContainer = UIHelpers.AddSprite(wdtAlerts.gameObject, uiRootController.referenceAtlas, name, "img_top_bar", szY, szY);
                    spriteContainer.depth = 13;
                    // Each row shifts down by szY. Row 0 gets offset 0 and a last argument of
                    // alert height minus 60; row 1 gets -50 and height minus 110.
                    UIHelpers.AnchorObject(spriteContainer, wdtAlerts.transform, 0, 0, -1 * i, (int)wdtAlerts.localSize.y - i - szSpritePixels);
                    i += szY;

                    spriteContainer.name = entry.Key.Id;
                    iconName = recommendeGearIcons[entry.Key];

                    if (selectedRecommendedGearName == null)
                    {
                        selectedRecommendedGearName = entry.Key.Id;
                    }

                    // The icon is parented to wdtAlerts but anchored to its row, so
                    // DeleteAllChildren clears it along with the rows.
                    var spriteIcon = UIHelpers.AddSprite(wdtAlerts.gameObject, uiRootController.referenceAtlas, "Sprite - Icon", iconName, szY, szY);
                    spriteIcon.name = "Sprite - Icon";
                    spriteIcon.depth = 14;
                    UIHelpers.AnchorObject(spriteIcon, spriteContainer.transform, 10, -240, -5, 5);
                    
                    var label = UIHelpers.AddLabel(spriteContainer.gameObject, spriteContainer.name, uiRootController.fontAmericanCaptain, 28, 20, 80, 15);
                    label.text = "Recommended Value is " + entry.Value;
                    UIHelpers.AnchorObject(label, spriteContainer.transform, 70, 0, -5, 5);
                    label.name = "Label - Name";
                    label.pivot = UIWidget.Pivot.Left;
                    label.depth = 15;
                }
            }
        }

        /// <summary>
        /// Maps each attribute Id the bow falls short of to the recommended value as text. A
        /// repeated Id would make Add throw.
        /// </summary>
        private Dictionary<string, string> GetNonUpgradedGears()
        {
            recommendedGears = mission.GetRecommendedGears();
            Dictionary<string, string> nonUpgradedRecGears = new Dictionary<string, string>();

            foreach (var entry in recommendedGears)
            {
                if (Loadout.Instance.CurrentBow.GetAttributeValue(entry.Key).CompareTo(entry.Value) < 0)
                {
                    nonUpgradedRecGears.Add(entry.Key.Id,entry.Value.ToString());
                }
            }

            return nonUpgradedRecGears;
        }

        /// <summary>
        /// The shortfall broadcast goes out before energy is consumed and the mission is prepared,
        /// so listeners see which recommendations were skipped.
        /// </summary>
        private void AcceptChallenge()
        {
            Dictionary<string, string> nonUpgradedRecGears = GetNonUpgradedGears();
            Messenger.Broadcast<Mission, Dictionary<string, string>>("ChallengeAccepted", mission, nonUpgradedRecGears);
            wdtRecommendedGearWarningPopup.gameObject.SetActive(false);
            Loadout.Instance.CurrentBow.DeactivateModel();          
            UnityPersistentSingleton<EnergyManager>.Instance.ConsumeEnergy(mission.Energy);
            UnityPersistentSingleton<GameManager>.Instance.PrepareMission(mission, GameType.Offline);
            
            uiRootController.panLoadingScreen.gameObject.SetActive(true);
            uiRootController.panStatusBarScreen.gameObject.SetActive(false);

            gameObject.SetActive(false);
        }

        private void Cancel()
        {
            uiRootController.panStatusBarScreen.gameObject.SetActive(true);
            wdtRecommendedGearWarningPopup.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlike OnUpgradeButtonPress, this opens the upgrade screen without preselecting an
        /// attribute.
        /// </summary>
        private void Upgrade()
        {
            wdtRecommendedGearWarningPopup.gameObject.SetActive(false);
            UIWindow.Show(uiRootController.panUpgradeScreen);
        }

        void OnNextRegionButtonPress()
        {
            // Clamped at the last region; with 3 regions at index 2, Min(3, 2) keeps 2 and the
            // last map is clicked again.
            selectedRegionIndex = Mathf.Min(selectedRegionIndex + 1, regions.Count - 1);
            sprtPreviousRegionButton.gameObject.SetActive(true);
            // SendMessage simulates a tap on the region's map, so moving by button behaves like
            // tapping the map.
            regionMaps[selectedRegionIndex].SendMessage("OnClick");
        }

        void OnPreviousRegionButtonPress()
        {
            selectedRegionIndex = Mathf.Max(selectedRegionIndex - 1, 0);
            sprtNextRegionButton.gameObject.SetActive(true);
            regionMaps[selectedRegionIndex].SendMessage("OnClick");
        }

        void OnCenterOnChild(GameObject centeredObject)
        {
            // Centering the grid on a child acts as a tap on that child; a null center is ignored.
            if (centeredObject != null)
                centeredObject.SendMessage("OnClick");
       }

        void OnDisable()
        {
            // Teardown mirrors Init and the tutorial hints, so the next OnEnable starts without
            // leftovers or a doubled handler.
            sprtSaveInstruction.gameObject.SetActive(false);
            sprtRecommendedGearInst.gameObject.SetActive(false);

            if (alertBoxSprite != null)
            {
                Destroy(alertBoxSprite.gameObject);
            }

            parentGrid.GetComponent<UICenterOnChild>().onCenter -= new UICenterOnChild.OnCenterCallback(OnCenterOnChild);

            CurrentRegionGameObject = null;
            Messenger.Broadcast("ScreenDisabled", ScreenCode.LevelSelectionScreen.FriendlyName);
        }
    }
}
