/*
 * Runs the bow upgrade screen. It chooses which bow component to show, works out the level to show
 * and its activation time, and carries gold or cash purchases through to activation, a delayed
 * local notification and the analytics broadcasts. OnEnable/Init sets the screen state (bow,
 * component, level, attribute), UI message handlers change it, and OnDisable clears it. If a quest
 * is handed in through EnableRecommededGearForQuest before the screen opens, a row of widgets
 * marks each quest attribute as met or unmet, and after each purchase the selection moves to an
 * attribute that still falls short. Timed upgrades are tracked by notifications whose LocalData
 * (screen, bow, component, level) names the upgrade, and ActivateUpgrade reads that same
 * dictionary back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Cynora.Types;
using Cynora.Utils;
using Cynora.Behaviours;
using Cynora.Notifications;
using Cynora.GUI.AlertView;
using Cynora.GUI.nGUI;

namespace Cynora.ProjectZ{
	public class UIUpgradeScreenController : MonoBehaviour {
		
		/// <summary>
		/// Sprite names for the state icons in ShowQuestRecommendedGear: the alert sprite when the
		/// quest value is not yet met, the check sprite when it is.
		/// </summary>
		private static string IMG_ICON_ALERT = "img_icon_alert";
		private static string IMG_ICON_CHECK_SMALL = "img_icon_check";
		
		/// <summary>
		/// Set by component clicks, by notification data in ActivateUpgrade, and to null after a
		/// quest purchase. Null makes SelectNextAssociatedComponent choose the first entry of the
		/// possibly sorted list.
		/// </summary>
		public BowComponentCode selectedComponentCode;
		public List<GameObject> componentsList;
		/// <summary>
		/// If this is set before the screen is enabled, Init records it as the suggested attribute
		/// and opens its recommended-gear widget. If it is null, Init falls back to BowSight.
		/// </summary>
		public BowAttributeCode selectedAttributeCode;
		public UIGrid grdComponentParent;
		public GameObject holyExplosionEffect;
		public AudioClip weaponUpgradeClip;
		
		public UIWidget wdtRecommendedGears;
		/// <summary>
		/// The three arrays are parallel: slot i of the icon and state sprites belongs to widget i.
		/// ShowQuestRecommendedGear fills them in the quest dictionary's enumeration order, so
		/// there must be at least as many slots as recommended attributes.
		/// </summary>
		public UIWidget[] wdtRecommendedGear;
		public UISprite[] sprtRecommendedGearIcon;
		public UISprite[] sprtRecommendedGearState;
		public UIRecommendedGearValueWidget recommendedGearValueWidget;
		
		private GameObject explosionEffect;
		/// <summary>
		/// Level the layout controller shows for the selected component. It is usually one past the
		/// last activated level, and the level up/down buttons move it within 0 and the component's
		/// max.
		/// </summary>
		private int selectedLevel;
		private Bow selectedBow;
		private UIUpgradeScreenLayoutController upgradeScreenLayoutController;
		
		/// <summary>
		/// Local position each widget is moved back to before its TweenPosition is reset and
		/// replayed.
		/// </summary>
		private Vector3 recommendedGearStartPosition = new Vector3(-400.0f, 0.0f, 0.0f);
		
		/// <summary>
		/// Holds the attribute preselected when the screen opened. PurchaseUpgrade compares it with
		/// the attribute at purchase time to set the isSuggestedAttribute flag of "GearBought".
		/// </summary>
		private BowAttributeCode suggestedAttributeCode;
		private UIRootController uiRootController;
		
		//Quest upgrade related variables
		private bool isRecommendedGearEnabled = false;
		private Mission quest;
		
		/// <summary>
		/// Init reads the flag when the screen is enabled, and OnDisable clears it. This therefore
		/// has to be called again before each opening of the screen for a quest.
		/// </summary>
		public void EnableRecommededGearForQuest(Mission quest){
			isRecommendedGearEnabled = true;
			this.quest = quest;
		}
		
		/// <summary>
		/// Expects a dictionary as built by GetLocalData, with "Bow", "BowComponentCode" and
		/// "Level" naming the upgrade. The level is activated even while the screen is inactive,
		/// but the component button is clicked only when the GameObject is active.
		/// </summary>
		public void ActivateUpgrade(IDictionary<string, string> LocalData){
			selectedBow = BowShop.Instance.GetBow (LocalData["Bow"]);
			selectedComponentCode = BowComponentCode.GetComponent (LocalData["BowComponentCode"]);
			selectedLevel = Convert.ToInt32 (LocalData["Level"]);
			selectedBow.ActivateUpgrade (selectedComponentCode, selectedLevel, true);
			
			if(gameObject.activeSelf){
				SelectComponentGameObject (selectedComponentCode);
			}
			
			if(isRecommendedGearEnabled){
				ShowQuestRecommendedGear();
			}
		}

		private void OnEnable () {
			Init();
		}
		/// <summary>
		/// Order matters here: all widgets are hidden and their tweens reset before
		/// ShowQuestRecommendedGear reactivates the ones the quest needs. selectedBow is also
		/// resolved, from the loadout when nothing chose it beforehand, before the layout
		/// controller is given it.
		/// </summary>
		private void Init(){
			
			Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.UpgradeScreen.FriendlyName);
			DisableAllRecommededGearWidgets ();
			explosionEffect = Instantiate (holyExplosionEffect) as GameObject;
			explosionEffect.transform.position = new Vector3 (-10, -10, 10);
			// OnDisable removes this handler, so each enable leaves exactly one subscription.
			grdComponentParent.GetComponent<UICenterOnChild>().onCenter += OnCenterOnChild;
			uiRootController = UnityPersistentSingleton<UIRootController>.Instance;
			upgradeScreenLayoutController = GetComponent<UIUpgradeScreenLayoutController>();
			ResetRecommendedGearAnimations();
			upgradeScreenLayoutController.enabled = true;
			if(selectedBow==null){
				selectedBow = Loadout.Instance.CurrentBow;
			}
			upgradeScreenLayoutController.SelectBow(selectedBow);
			wdtRecommendedGears.gameObject.SetActive (isRecommendedGearEnabled);
			if(isRecommendedGearEnabled){
				ShowQuestRecommendedGear ();
			}
			// With no preselected attribute, suggestedAttributeCode stays null and BowSight's
			// first component is clicked. Otherwise the attribute opens through the same path as a
			// press on its widget, which needs a widget whose hint carries that attribute.
			if(selectedAttributeCode == null)
			{
				suggestedAttributeCode = selectedAttributeCode;
				selectedAttributeCode = BowAttributeCode.BowSight;
				SelectDefaultAssociatedComponent(selectedAttributeCode);
			} else {
				suggestedAttributeCode = selectedAttributeCode;
				OnBtnRecommendedGearPress(GetAssociatedAttributeGameobject(selectedAttributeCode));
			}
		}
		
		/// <summary>
		/// Clicks the first component listed for the attribute; the list must have at least one
		/// entry.
		/// </summary>
		private void SelectDefaultAssociatedComponent(BowAttributeCode bowAttributeCode){
			List<BowComponentCode> associatedComponents = 
				BowAttributeAssociatedComponents.Instance.GetAssociatedComponentCodes (bowAttributeCode);
			SelectComponentGameObject(associatedComponents[0]);
		}
		
		/// <summary>
		/// Cycles through the components tied to an attribute. Example with [A, B, C]: if B is
		/// selected, C comes next, and if C is selected, index (2 + 1) % 3 = 0 wraps to A. A
		/// selection outside the list gets the first entry, taken after sorting when a quest is
		/// active. A one-entry list always gives that entry. The coroutine ends within a frame, and
		/// the real click waits in SendClickMessageButton.
		/// </summary>
		private IEnumerator SelectNextAssociatedComponent(BowAttributeCode bowAttributeCode){
			BowComponentCode nextAssociatedComponent = selectedComponentCode;
			List<BowComponentCode> components = 
				BowAttributeAssociatedComponents.Instance.GetAssociatedComponentCodes (bowAttributeCode);
			
			if (components.Count > 1){
				if(!components.Contains (selectedComponentCode)){
					
					if(isRecommendedGearEnabled){
						components = GetSortedComponentList(components);
					}
					selectedComponentCode = components[0];
					nextAssociatedComponent = selectedComponentCode;
				} else {
					int currentComponentCodeIndex = components.IndexOf(selectedComponentCode);
					int nextComponentCodeIndex = (currentComponentCodeIndex + 1) % components.Count;
					nextAssociatedComponent = components[nextComponentCodeIndex];
				}
			} else {
				nextAssociatedComponent = components[0];
			}
			
			SelectComponentGameObject(nextAssociatedComponent);
			yield return null;
		}
		
		/// <summary>
		/// Reorders the given list in place and returns that same list, checking each pair i &lt;
		/// j. Nothing moves when component j has no levels left. A fully activated component at i
		/// is swapped behind an unfinished one. Between two unfinished components, a zero result
		/// (exact match) is preferred over a positive one (overshoot), a positive one over a
		/// negative one (shortfall), and then the code compares the raw values. quest must be set
		/// and must list selectedAttributeCode.
		/// </summary>
		private List<BowComponentCode> GetSortedComponentList(List<BowComponentCode> componentCodes){
			for (int i=0;i<(componentCodes.Count - 1);i++){
				for (int j=(i+1);j<(componentCodes.Count);j++){
					if(!IsComponentFullyActivated(componentCodes[j])){
						if(IsComponentFullyActivated(componentCodes[i])){
							BowComponentCode swapTempBow = componentCodes[i];
							componentCodes[i] = componentCodes[j];
							componentCodes[j] = swapTempBow;
						} else {
							
							int upGradeDelta1 = CompareUpgradeDeltas(componentCodes[i],quest.GetRecommendedGears ()[selectedAttributeCode]);
							int upGradeDelta2 = CompareUpgradeDeltas(componentCodes[j], quest.GetRecommendedGears ()[selectedAttributeCode]);
							
							// Example: component i gives +3 and component j gives -1, so the first
							// test holds and i keeps its place. With i at +3 and j at 0, the first
							// test fails and the second swaps them.
							if (upGradeDelta1 == 0 || 
								(upGradeDelta1 > 0 && upGradeDelta2 < 0)){
								// if the first component is exactly equal to needed quest item or if the next component delta which is not 
								// fulfilling the criteria then continue with the original ordering. 
								continue;
							}else if(upGradeDelta2 == 0 || 
										(upGradeDelta2 > 0 && upGradeDelta1 < 0)){
								// if the next component item is exactly equal to needed quest item or if the first component delta which is not 
								// fulfilling the criteria then swap both in the list. 
								BowComponentCode swapTempBow = componentCodes[i];
								componentCodes[i] = componentCodes[j];
								componentCodes[j] = swapTempBow;
							}else if(upGradeDelta1 < 0 && upGradeDelta2 < 0){
								/*
								 * Both of them are not equal to the needed quest item so the one which is nearer will be positioned first.
								 * 		UPGRADE			QUESTITEM		UPGRADEDELTA
								 * 		component1		10				-9
								 * 		component2		3				-2
								 * 		then positioned the component2 first & next componentn will be compared with it.
								 * */ 
								if(upGradeDelta1 < upGradeDelta2){
									BowComponentCode swapTempBow = componentCodes[i];
									componentCodes[i] = componentCodes[j];
									componentCodes[j] = swapTempBow;
								} else {
									continue;
								}
							} else {
								//if both are more than quest item then position the one which close to the item first.
								/*
								 * 		UPGRADE		QUESTITEM		UPGRADEDELTA
								 * 		component1		10				9
								 * 		component2		13				12
								 */ 
								
								if(upGradeDelta1 > upGradeDelta2){
									BowComponentCode swapTempBow = componentCodes[i];
									componentCodes[i] = componentCodes[j];
									componentCodes[j] = swapTempBow;
								} else {
									continue;
								}
							}
							
							
						}
						
					}
					
				}
			}
			
			return componentCodes;
		}
		
		/// <summary>
		/// Works out the current bow's value for selectedAttributeCode as if this component were
		/// raised to its next possible level, then returns simulated.CompareTo(recommended).
		/// Example: 3 sight pins now plus a +2 sight delta gives IntBackedValue(5), which is
		/// compared with the quest value. Only the four attributes below produce a simulated value.
		/// </summary>
		private int CompareUpgradeDeltas(BowComponentCode component, BaseValue recommendedBaseValue){
			
			Bow currentBow = Loadout.Instance.CurrentBow;
			BowUpgradeDelta upGradesDeltas = CalcualteUpgradeDeltas (component, GetNextPossibleLevel (component));
			BaseValue simulatedBowValue = null;
			
			if(selectedAttributeCode == BowAttributeCode.BowSight){
				int bowSightSimulatedValue = currentBow.BowSight.Pins.Current + upGradesDeltas.bowSightDelta;
				simulatedBowValue = new IntBackedValue(bowSightSimulatedValue);
			}
			if(selectedAttributeCode == BowAttributeCode.Power){
				int bowStrengthSimulatedValue = currentBow.Power.Current + upGradesDeltas.powerDelta;
				simulatedBowValue = new IntBackedValue(bowStrengthSimulatedValue);
			}
			if(selectedAttributeCode == BowAttributeCode.QuiverCapacity){
				int quiverCapacitySimulatedValue = currentBow.Quiver.Capacity.Current + upGradesDeltas.capacityDelta;
				simulatedBowValue = new IntBackedValue(quiverCapacitySimulatedValue);
			}
			if(selectedAttributeCode == BowAttributeCode.Stability){
				float stabilitySimulatedValue = currentBow.Stability.Current + upGradesDeltas.stabilityDelta;
				simulatedBowValue = new FloatBackedValue(stabilitySimulatedValue);
			}
			return simulatedBowValue.CompareTo(recommendedBaseValue);
		}
		
		/// <summary>
		/// Adds up the per-level deltas between the last equipped level and the target. Example:
		/// equipped 2 and target 4 adds levels 3 and 4 with direction +1. Equipped 4 and target 2
		/// subtracts levels 3 and 4 with direction -1. Equal levels leave the loop empty and every
		/// delta zero.
		/// </summary>
		private BowUpgradeDelta CalcualteUpgradeDeltas(BowComponentCode component, int targetLevel){
			Bow currentBow = Loadout.Instance.CurrentBow;
			int currentLevel = currentBow.GetLastEquippedLevel(component);
			int direction = 1;
			int minLevel = currentLevel;
			int maxLevel = targetLevel;
			if(currentLevel > targetLevel) {
				direction = -1;
				maxLevel = currentLevel;
				minLevel = targetLevel;
			}
			var deltas = new BowUpgradeDelta();
			for(int i = minLevel + 1; i <= maxLevel; i++) {
				BowComponentUpgrade upgradeInQuestion = currentBow.GetUpgrade(component,i);
				deltas.bowSightDelta += upgradeInQuestion.BowSightDelta * direction;
				deltas.capacityDelta += upgradeInQuestion.CapacityDelta * direction;
				deltas.powerDelta += upgradeInQuestion.PowerDelta * direction;
				deltas.stabilityDelta += upgradeInQuestion.StabilityDelta * direction;

				// The changed flags are only ever switched on, so each one ends true if any level
				// in the range changed that attribute.
				if (upgradeInQuestion.BowSightChanged) {
					deltas.hasSightChanged = upgradeInQuestion.BowSightChanged;
				}
				if (upgradeInQuestion.CapacityChanged) {
					deltas.hasCapacityChanged = upgradeInQuestion.CapacityChanged;
				}
				if (upgradeInQuestion.PowerChanged) {
					deltas.hasPowerChanged = upgradeInQuestion.PowerChanged;
				}
				if (upgradeInQuestion.StabilityChanged) {
					deltas.hasStabilityChanged = upgradeInQuestion.StabilityChanged;
				}
			}
			
			return deltas;
		}
		
		private void SwapComponents(ref BowComponentCode componentOne, ref BowComponentCode componentTwo ){
			BowComponentCode tempSwap = componentOne;
			componentOne = componentTwo;
			componentTwo = tempSwap;
		}
		
		/// <summary>
		/// A component counts as finished when its last activated level equals its max level on the
		/// loadout's current bow.
		/// </summary>
		private bool IsComponentFullyActivated(BowComponentCode componentCode){
			Bow currentBow = Loadout.Instance.CurrentBow;
			return currentBow.GetLastActivatedUpgrade (componentCode) == currentBow.GetMaxUpgradeLevel(componentCode);
		}
		
		
		/// <summary>
		/// Looks for the button whose hint id resolves to this code and clicks it after a short
		/// delay. If no button matches, nothing happens.
		/// </summary>
		private void SelectComponentGameObject(BowComponentCode bowComponentCode){
			foreach (GameObject component in componentsList){
				BowComponentHint bowComponentHint = component.GetComponent<BowComponentHint>();
				if(BowComponentCode.GetComponent(bowComponentHint.bowComponentId).Equals(bowComponentCode)){
					StartCoroutine (SendClickMessageButton(component));
					break;
				}
			}
		}
		
		/// <summary>
		/// Fills one widget per quest attribute and replays its slide-in tween. A widget is marked
		/// met when recommended.CompareTo(current) &lt;= 0, meaning the bow's value has reached the
		/// recommendation. Widgets past the quest's count keep whatever state they had.
		/// </summary>
		private void ShowQuestRecommendedGear(){
			int index = 0;
			Bow currentBow = Loadout.Instance.CurrentBow;
			foreach (KeyValuePair<BowAttributeCode, BaseValue> pair in quest.GetRecommendedGears ()) {
				BowAttributeCode attributeCode = pair.Key as BowAttributeCode;
				wdtRecommendedGear[index].gameObject.SetActive (true);
				wdtRecommendedGear[index].GetComponent<TweenPosition>().PlayForward();
				sprtRecommendedGearIcon [index].spriteName = BowAttributeIconManager.GetAttributeSpriteName (attributeCode);
				UIRecommendedGearHint recommendedGearHint = wdtRecommendedGear[index].GetComponent<UIRecommendedGearHint>();
				recommendedGearHint.bowAttributeCode = attributeCode;
				BaseValue currentBowAttributeValue = currentBow.GetAttributeValue (pair.Key);
				if(pair.Value.CompareTo(currentBowAttributeValue) <= 0){
					sprtRecommendedGearState[index].spriteName = IMG_ICON_CHECK_SMALL;
					recommendedGearHint.isRecommendedValueSatisfied = true;
				} else {
					sprtRecommendedGearState[index].spriteName = IMG_ICON_ALERT;
					recommendedGearHint.isRecommendedValueSatisfied = false;
				}
				recommendedGearHint.recommendedValue = pair.Value.ToString ();
				index++;
			}
		}
		
		/// <summary>
		/// Uses the same test as the widget marking. It returns false at the first recommended
		/// value still above the bow's value, and true for an empty set.
		/// </summary>
		private bool AreAllRecommendedGearSatisfied(){
			int index = 0;
			Bow currentBow = Loadout.Instance.CurrentBow;
			
			foreach (KeyValuePair<BowAttributeCode, BaseValue> pair in quest.GetRecommendedGears()) {
				BaseValue currentBowAttributeValue = currentBow.GetAttributeValue (pair.Key);
				if(pair.Value.CompareTo(currentBowAttributeValue) > 0){
					return false;
				}
				index++;
			}
			return true;
		}
		
		/// <summary>
		/// Checks only the attribute currently selected. The quest's recommendations must contain
		/// that attribute.
		/// </summary>
		private bool IsSelectedRecommendedGearSatisfied(){
			Bow currentBow = Loadout.Instance.CurrentBow;
			BaseValue recommendedGearValue = quest.GetRecommendedGears()[selectedAttributeCode];
			BaseValue currentBowAttributeValue = currentBow.GetAttributeValue (selectedAttributeCode);
		
			if(recommendedGearValue.CompareTo(currentBowAttributeValue) <= 0){
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns the first attribute, in enumeration order, that is still below its
		/// recommendation, or null when all are met. The purchase paths call it only after
		/// AreAllRecommendedGearSatisfied returned false, so there it finds one.
		/// </summary>
		private BowAttributeCode GetNextRecommendedAttribute(){
			int index = 0;
			Bow currentBow = Loadout.Instance.CurrentBow;
			BowAttributeCode nextRecommendedAttriubte = null;
			foreach (KeyValuePair<BowAttributeCode, BaseValue> pair in quest.GetRecommendedGears()) {
				BowAttributeCode attributeCode = pair.Key as BowAttributeCode;
				BaseValue currentBowAttributeValue = currentBow.GetAttributeValue (pair.Key);
				if(pair.Value.CompareTo(currentBowAttributeValue) > 0){
					nextRecommendedAttriubte = attributeCode;
					break;
				}
				index++;
			}
			
			return nextRecommendedAttriubte;
		}
		
		/// <summary>
		/// Searches every widget, including hidden ones, by the attribute stored on its hint.
		/// Returns null when no widget carries that attribute.
		/// </summary>
		private GameObject GetAssociatedAttributeGameobject(BowAttributeCode bowAttributeCode){
			GameObject requiredGameObject = null;
			for (int i=0;i<wdtRecommendedGear.Length;i++){
				if(wdtRecommendedGear[i].GetComponent<UIRecommendedGearHint>().bowAttributeCode == bowAttributeCode){
					requiredGameObject = wdtRecommendedGear[i].gameObject;
					break;
				}
			}
			return requiredGameObject;
		}
		
		private void DisableAllRecommededGearWidgets(){
			for (int i=0; i<wdtRecommendedGear.Length;i++){
				wdtRecommendedGear[i].gameObject.SetActive 	(false);
			}
		}
		
		private void ResetRecommendedGearAnimations(){
			for( int i =0; i < wdtRecommendedGear.Length; i++){
				wdtRecommendedGear[i].transform.localPosition = recommendedGearStartPosition;
				wdtRecommendedGear[i].GetComponent<TweenPosition>().ResetToBeginning();
			}
		}
		
		
		
		/// <summary>
		/// Waits 0.1 seconds, then sends "OnClick" by name. If the button has no receiver the call
		/// passes silently.
		/// </summary>
		private IEnumerator SendClickMessageButton(GameObject component){
			yield return new WaitForSeconds(0.1f);
			component.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		
		/// <summary>
		/// The four attribute handlers record the attribute before restarting the cycling
		/// coroutine. The sort and the delta simulation inside it read selectedAttributeCode, so it
		/// has to be set first.
		/// </summary>
		private void OnPowerAttributeClick(){
			selectedAttributeCode = BowAttributeCode.Power;
			StopCoroutine(SelectNextAssociatedComponent(BowAttributeCode.Power));
			StartCoroutine(SelectNextAssociatedComponent(BowAttributeCode.Power));
			
		}
		
		private void OnCapacityAttributeClick(){
			selectedAttributeCode = BowAttributeCode.QuiverCapacity;
			StopCoroutine(SelectNextAssociatedComponent(BowAttributeCode.QuiverCapacity));
			StartCoroutine(SelectNextAssociatedComponent(BowAttributeCode.QuiverCapacity));
			
		}
		
		private void OnStabilityAttributeClick(){
			selectedAttributeCode = BowAttributeCode.Stability;
			StopCoroutine(SelectNextAssociatedComponent(BowAttributeCode.Stability));
			StartCoroutine(SelectNextAssociatedComponent(BowAttributeCode.Stability));
			
		}
		
		private void OnBowSightAttributeClick(){
			selectedAttributeCode = BowAttributeCode.BowSight;
			StopCoroutine(SelectNextAssociatedComponent(BowAttributeCode.BowSight));
			StartCoroutine(SelectNextAssociatedComponent(BowAttributeCode.BowSight));
			
		}
		
		/// <summary>
		/// Shows the next possible level. Its time is the pending notification's remaining seconds
		/// if that level is already bought, and otherwise its build duration. A bought level with
		/// no time left that is still not activated gets activated here, and the screen moves on.
		/// Example: last activated 2, level 3 bought with no notification pending, so 3 is
		/// activated and level 4 is shown.
		/// </summary>
		private void OnComponentButtonClick(GameObject component){
			BowComponentHint bowComponentHint = component.GetComponent<BowComponentHint>();
			string componentid = bowComponentHint.bowComponentId;
			 selectedComponentCode = BowComponentCode.GetComponent(componentid);
			selectedLevel = GetNextPossibleLevel(selectedComponentCode);
			int activationTime = isUpgradePurchased(selectedBow, selectedComponentCode , selectedLevel) ? GetUpgradeActivationTime(): GetActivationTime(selectedComponentCode, selectedLevel);
			if(activationTime == 0 && 
				isUpgradePurchased(selectedBow,selectedComponentCode, selectedLevel) && 
				!selectedBow.IsUpgradeActivated(selectedComponentCode, selectedLevel)) {
				selectedBow.ActivateUpgrade(selectedComponentCode, selectedLevel, true);
				selectedLevel = GetNextPossibleLevel(selectedComponentCode);
				activationTime = isUpgradePurchased(selectedBow,selectedComponentCode, selectedLevel) ? GetUpgradeActivationTime(): GetActivationTime(selectedComponentCode, selectedLevel);
			}
			upgradeScreenLayoutController.OnComponentSelected(component, selectedLevel, activationTime);
			
		}
		
		/// <summary>
		/// Equips the level on show and then refreshes the quest widgets against the bow's values.
		/// </summary>
		private void OnEquipButtonPress(){
			selectedBow.EquipUpgrade(selectedComponentCode, selectedLevel);
			int activationTime = GetActivationTime(selectedComponentCode, selectedLevel);
			upgradeScreenLayoutController.OnEquipUpgrade(selectedComponentCode, selectedLevel, activationTime);
			if(isRecommendedGearEnabled){
				ShowQuestRecommendedGear();
			}
		}

		/// <summary>
		/// Clamped at the component's max level. The down button below clamps at 0.
		/// </summary>
		private void OnButtonLevelUpPress() {
			selectedLevel = Mathf.Min(
				selectedBow.GetMaxUpgradeLevel(selectedComponentCode), selectedLevel + 1);
			int activationTime = isUpgradePurchased(selectedBow,selectedComponentCode, selectedLevel) ? GetUpgradeActivationTime(): GetActivationTime(selectedComponentCode, selectedLevel);
			upgradeScreenLayoutController.OnLevelUp(
				selectedComponentCode, selectedLevel, activationTime);
		}

		private void OnButtonLevelDownPress() {
			selectedLevel = Mathf.Max(0, selectedLevel - 1);
			upgradeScreenLayoutController.OnLevelDown(
				selectedComponentCode,
				selectedLevel);
		}

		/// <summary>
		/// The name is localized from the upper-cased FriendlyName key, then lower-cased and
		/// title-cased with fixed en-US rules that do not follow user overrides, so casing does not
		/// vary by device. The callback acts only when index 1 is reported.
		/// </summary>
		private void OnPurchaseByGoldButtonPress() {
			TextInfo textInfo = new CultureInfo("en-US",false).TextInfo;
			string formattedComponent = 
				textInfo.ToTitleCase(Localization.Get(((string)selectedComponentCode.FriendlyName).ToUpper()).ToLower());
			UnityPersistentSingleton<AlertView>.Instance.Init(string.Format(Localization.Get(LocalizationKeys.UPGRADE_GEAR_KEY),formattedComponent), OnAlertViewButtonClickGold, Localization.Get("NO"), Localization.Get("YES"));
		}
		
		private void OnPurchaseByCashButtonPress() {
			TextInfo textInfo = new CultureInfo("en-US",false).TextInfo;
			string formattedComponent = 
				textInfo.ToTitleCase(Localization.Get(((string)selectedComponentCode.FriendlyName).ToUpper()).ToLower());
			UnityPersistentSingleton<AlertView>.Instance.Init(string.Format(Localization.Get(LocalizationKeys.UPGRADE_GEAR_KEY),formattedComponent), OnAlertViewButtonClickCash, Localization.Get("NO"), Localization.Get("YES"));
		}
		
		/// <summary>
		/// On confirm, the upgrade is bought if the player can pay in cash. Otherwise the IAP
		/// pop-up opens with the upgrade's cash cost as the amount required.
		/// </summary>
		private void OnAlertViewButtonClickCash (int buttonIndex) {
			if (buttonIndex == 1) {
				BowComponentUpgrade upgrade = selectedBow.GetUpgrade(selectedComponentCode, selectedLevel);

				if (PurchaseableManager.Instance.CanPurchase(upgrade.Purchaseable, PurchaseCurrency.Cash)){
					PurchaseUpgrade(PurchaseCurrency.Cash);
				} else {
					UnityPersistentSingleton<UIRootController>.Instance.panIAPPopUpScreen.GetComponent<UIIAPPopUpScreenController>().SetAmountRequired(Convert.ToInt32(upgrade.Cost.Cash), PurchaseCurrency.Cash);
					UnityPersistentSingleton<UIRootController>.Instance.panIAPPopUpScreen.gameObject.SetActive(true);
				}
 			}	
		}
		
		/// <summary>
		/// Gold version of the confirm handler. It buys when affordable and otherwise opens the IAP
		/// pop-up with the gold cost.
		/// </summary>
		private void OnAlertViewButtonClickGold (int buttonIndex) {
			if (buttonIndex == 1) {
				BowComponentUpgrade upgrade = selectedBow.GetUpgrade(selectedComponentCode, selectedLevel);
			
				if (PurchaseableManager.Instance.CanPurchase(upgrade.Purchaseable, PurchaseCurrency.Gold)){
					PurchaseUpgrade(PurchaseCurrency.Gold);
				} else {
					UnityPersistentSingleton<UIRootController>.Instance.panIAPPopUpScreen.GetComponent<UIIAPPopUpScreenController>().SetAmountRequired(Convert.ToInt32(upgrade.Cost.Gold), PurchaseCurrency.Gold);
					UnityPersistentSingleton<UIRootController>.Instance.panIAPPopUpScreen.gameObject.SetActive(true);
				}
			}
		}
		
		/// <summary>
		/// These alert callbacks open the IAP screen on its gold or cash menu when button 1 is
		/// pressed.
		/// </summary>
		private void OnPurchaseGoldAlertViewButtonClick (int buttonIndex) {
			if (buttonIndex == 1) {
				uiRootController.panIAPScreen.GetComponent<UIIAPScreenController>().menu = UIIAPScreenController.Menu.GoldMenu;
				UIWindow.Show(uiRootController.panIAPScreen);
			}
		}
		
		private void OnPurchaseCashAlertViewButtonClick (int buttonIndex) {
			if (buttonIndex == 1) {
				uiRootController.panIAPScreen.GetComponent<UIIAPScreenController>().menu = UIIAPScreenController.Menu.CashMenu;
				UIWindow.Show(uiRootController.panIAPScreen);
			}
		}
		
		/// <summary>
		/// The speed-up price comes from the remaining notification time, or from the full build
		/// duration if the level is not bought. On success, the pending notification is cancelled
		/// and its LocalData is replayed through ActivateUpgrade, which activates the level and
		/// clicks the component again.
		/// </summary>
		private void OnSpeedUpButtonClick () {
			BowComponentUpgrade upgrade = selectedBow.GetUpgrade(selectedComponentCode, selectedLevel);
			int activationTime = isUpgradePurchased(selectedBow,selectedComponentCode, selectedLevel)? GetUpgradeActivationTime():GetActivationTime(selectedComponentCode, selectedLevel);
				Cost cost = upgrade.BuildData.GetDeprecatedSpeedupCost(TimeSpan.FromSeconds(activationTime));
			PurchaseAttemptResult purchaseAttemptResult = 
				PurchaseableManager.Instance.Purchase(upgrade.BuildData.SpeedupPurchaseable, PurchaseCurrency.Gold, cost);
			if (purchaseAttemptResult == PurchaseAttemptResult.NotEnoughGold) {
				UnityPersistentSingleton<UIRootController>.Instance.panIAPPopUpScreen.GetComponent<UIIAPPopUpScreenController>().SetAmountRequired(Convert.ToInt32(cost.Gold), PurchaseCurrency.Gold);
				UnityPersistentSingleton<UIRootController>.Instance.panIAPPopUpScreen.gameObject.SetActive(true);
			} else if (purchaseAttemptResult == PurchaseAttemptResult.Success) {
				// The match is made on the current bow, component and level, so these must still
				// equal the values the notification was scheduled with.
				Notification notification = GetAssociatedNotification();
				UnityPersistentSingleton<NotificationsManager>.Instance.CancelScheduledNotification(notification);

				ActivateUpgrade( notification .LocalData);
				upgradeScreenLayoutController.OnUpgradePurchaseSuccessful();
				
				if(!isRecommendedGearEnabled){
					upgradeScreenLayoutController.OnUpgradePurchase(selectedComponentCode, selectedLevel, activationTime);
				} else { //quest logic 
					// When every recommendation is met, the value popup child is removed and the
					// normal purchase update runs. Otherwise, if the current attribute still falls
					// short, clearing selectedComponentCode makes the cycling restart at the
					// best-sorted component. If it does not fall short, the next unmet attribute
					// is opened.
					if(AreAllRecommendedGearSatisfied()){
						if (GetComponentInChildren<UIRecommendedValueController>() != null){
							Destroy (GetComponentInChildren<UIRecommendedValueController>().gameObject);
						}
						upgradeScreenLayoutController.OnUpgradePurchase(selectedComponentCode, selectedLevel, activationTime);
					} else {
						if(!IsSelectedRecommendedGearSatisfied()){
							selectedComponentCode = null;
							OnBtnRecommendedGearPress (GetAssociatedAttributeGameobject(selectedAttributeCode));
						} else {
							OnBtnRecommendedGearPress (GetAssociatedAttributeGameobject(GetNextRecommendedAttribute ()));
						}
					}
				}
				Messenger.Broadcast <string, uint>("GoldSpent", "Speed Up", cost.Gold);
			}
		}

		/// <summary>
		/// Centering the grid on a child clicks it, so scrolling the grid selects a component. A
		/// null child is ignored.
		/// </summary>
		private void OnCenterOnChild (GameObject centeredObject) {
			if (centeredObject != null)
				centeredObject.SendMessage("OnClick");
		}

		/// <summary>
		/// boughtLevel is captured before selectedLevel moves on, so the broadcasts report the
		/// level actually bought. Gold activates at once and advances. Cash with a build duration
		/// schedules a notification and leaves the level in place. Cash with zero duration
		/// activates like gold. A failed purchase changes nothing.
		/// </summary>
		private void PurchaseUpgrade (PurchaseCurrency currency) {
			BowComponentUpgrade upgrade = selectedBow.GetUpgrade(selectedComponentCode, selectedLevel);
			int boughtLevel = selectedLevel;
			if (PurchaseableManager.Instance.Purchase(upgrade.Purchaseable, currency) == PurchaseAttemptResult.Success) {
				int activationTime;
				if (currency == PurchaseCurrency.Gold) {
					selectedBow.ActivateUpgrade(selectedComponentCode, selectedLevel, true);
					selectedLevel = GetNextPossibleLevel(selectedComponentCode);
					activationTime = GetActivationTime(selectedComponentCode, selectedLevel);
					upgradeScreenLayoutController.OnUpgradePurchaseSuccessful();
					if(isRecommendedGearEnabled){
						ShowQuestRecommendedGear();
					}
					
				} else {
					// The bought level is not activated yet, so this is its full build duration,
					// and that duration decides between a notification and instant activation.
					activationTime = GetActivationTime(
						selectedComponentCode, selectedLevel);
					if (activationTime > 0) {
						SetLocalNotification(activationTime);
					} else {
						upgradeScreenLayoutController.OnUpgradePurchaseSuccessful();
						selectedBow.ActivateUpgrade(selectedComponentCode, selectedLevel, true);
						selectedLevel = GetNextPossibleLevel(selectedComponentCode);
						activationTime = GetActivationTime(
							selectedComponentCode, selectedLevel);
						if(isRecommendedGearEnabled){
							ShowQuestRecommendedGear();
						}
					}
				}

				if (currency == PurchaseCurrency.Gold ) {
					// True when the attribute at purchase time is the one preselected on opening.
					bool isSuggestedAttribute = (suggestedAttributeCode == selectedAttributeCode);
					Messenger.Broadcast<string, Bow, int, PurchaseCurrency, bool>("GearBought", selectedComponentCode.Id, 
						selectedBow, boughtLevel, PurchaseCurrency.Gold, isSuggestedAttribute);
					Messenger.Broadcast <string, uint>("GoldSpent", "Gear", upgrade.Cost.Gold);
				} else if (currency == PurchaseCurrency.Cash){
					bool isSuggestedAttribute = (selectedAttributeCode == suggestedAttributeCode);
					Messenger.Broadcast<string, Bow, int, PurchaseCurrency, bool>("GearBought", selectedComponentCode.Id, 
						selectedBow, boughtLevel, PurchaseCurrency.Cash, isSuggestedAttribute);
					Messenger.Broadcast <string, uint>("CashSpent", "Gear", upgrade.Cost.Cash);
				}
				
				// Same quest follow-up as after a speed-up, so the selection moves on once the
				// current attribute's recommendation is reached.
				if(!isRecommendedGearEnabled){
					upgradeScreenLayoutController.OnUpgradePurchase(selectedComponentCode, selectedLevel, activationTime);
				} else {
					if(AreAllRecommendedGearSatisfied()){
						if(GetComponentInChildren<UIRecommendedValueController>() != null){
							Destroy(GetComponentInChildren<UIRecommendedValueController>().gameObject);
						}
						upgradeScreenLayoutController.OnUpgradePurchase(selectedComponentCode, selectedLevel, activationTime);
					}else {
						if(!IsSelectedRecommendedGearSatisfied()){
							selectedComponentCode = null;
							OnBtnRecommendedGearPress (GetAssociatedAttributeGameobject(selectedAttributeCode));
						} else {
							OnBtnRecommendedGearPress (GetAssociatedAttributeGameobject(GetNextRecommendedAttribute ()));
						}
					}
				}
			}
		}

		/// <summary>
		/// Example: last activated 2 and max 5 gives 3. Last activated 5 stays at 5, so a maxed
		/// component shows its top level.
		/// </summary>
		private int GetNextPossibleLevel (BowComponentCode bowComponentCode) {
			return Mathf.Min(selectedBow.GetLastActivatedUpgrade(bowComponentCode) + 1, selectedBow.GetMaxUpgradeLevel(bowComponentCode));
		}

		/// <summary>
		/// Returns the build duration for a level above the last activated one. The activated level
		/// and anything below it return 0.
		/// </summary>
		private int GetActivationTime (BowComponentCode componentCode, int level) {
			int activationTime;
			if (selectedBow.GetLastActivatedUpgrade(componentCode) < level) {
				BowComponentUpgrade upgrade = selectedBow.GetUpgrade(componentCode, level);
				activationTime = upgrade.BuildData.Duration;
			} else activationTime = 0;
			return activationTime;
		}

		/// <summary>
		/// The notification fires activationTime seconds from now. Its LocalData names this exact
		/// upgrade, so GetAssociatedNotification can find it later and ActivateUpgrade can replay
		/// it.
		/// </summary>
		private void SetLocalNotification (int activationTime) {
			Notification notification = Notification.BuildNotification(UnityPersistentSingleton<UserProfile>.Instance.Name
				+ ", " + Localization.Get("your gear has arrived"), DateTime.Now.AddSeconds(activationTime));
			notification.AndroidTitle = "Activated";
			notification.LocalData = GetLocalData();

			UnityPersistentSingleton<NotificationsManager>.Instance.ScheduleNotification(notification);
		}

		/// <summary>
		/// Returns the seconds left on the notification for the current bow, component and level,
		/// or 0 when none is scheduled.
		/// </summary>
		private int GetUpgradeActivationTime () {
			Notification notification = GetAssociatedNotification();
			return notification != null ? notification.SecondsTillFire : 0;
		}

		/// <summary>
		/// Returns the first scheduled notification whose LocalData equals the current selection's
		/// data, or null.
		/// </summary>
		private Notification GetAssociatedNotification () {
			Notification[] notifications = UnityPersistentSingleton<NotificationsManager>.Instance.ScheduledNotifications;
			foreach (Notification notification in notifications) {
				if (CompareNotificationLocalData(notification)) return notification;
			}
			return null;
		}

		private bool isUpgradePurchased (Bow bow, BowComponentCode component, int level) {
			return PurchaseableManager.Instance.GetPurchaseState(bow.GetUpgrade(component, level).Purchaseable).Equals(PurchaseState.Purchased);
		}

		private bool CompareNotificationLocalData (Notification notification) {
			var notificationLocalData = notification.LocalData;
			return DictionaryUtils.DictionaryEqual(notificationLocalData, GetLocalData());
		}

		/// <summary>
		/// The array alternates key and value. These keys are the ones ActivateUpgrade reads, and
		/// selectedBow and selectedComponentCode must not be null here.
		/// </summary>
		private IDictionary<string, string> GetLocalData () {
			return DictionaryUtils.StringDictionary(new string[] {
				"ScreenCode", ScreenCode.UpgradeScreen.Id,
				"Bow", selectedBow.Id,
				"BowComponentCode", selectedComponentCode.Id,
				"Level", selectedLevel.ToString() });
		}
		
		/// <summary>
		/// Clears the selection and the quest flag, so the next enable starts from the loadout's
		/// bow and the default attribute unless they are set again first. Also removes the
		/// centering handler added in Init.
		/// </summary>
		private void OnDisable () {
			suggestedAttributeCode = null;
			selectedComponentCode = null;
			selectedAttributeCode = null;
			selectedBow = null;
			upgradeScreenLayoutController.enabled = false;
			Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.UpgradeScreen.FriendlyName);
			grdComponentParent.GetComponent<UICenterOnChild>().onCenter -= OnCenterOnChild;
			isRecommendedGearEnabled = false;

		}
		
		/// <summary>
		/// Shows the value popup for the pressed widget, then routes to the matching attribute
		/// handler. For an attribute outside the four, only the popup appears. go must not be null.
		/// </summary>
		private void OnBtnRecommendedGearPress (GameObject go){
			UIRecommendedGearHint hint = go.GetComponent<UIRecommendedGearHint>();
			this.recommendedGearValueWidget.ShowUpgradeScreenWidget(go, hint.bowAttributeCode, hint.isRecommendedValueSatisfied);
			if(hint.bowAttributeCode == BowAttributeCode.BowSight){
				OnBowSightAttributeClick();
			} else if(hint.bowAttributeCode == BowAttributeCode.Power){
				OnPowerAttributeClick();
			} else if(hint.bowAttributeCode == BowAttributeCode.Stability){
				OnStabilityAttributeClick();
			}else if(hint.bowAttributeCode == BowAttributeCode.QuiverCapacity){
				OnCapacityAttributeClick();
			}
			
		}
	}
}
