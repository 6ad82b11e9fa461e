/*
 * Shows a popup for the next mission of the last unlocked region, with its objective text, a
 * dialogue line carrying the player's name, and a quest icon. Enabling it loads the mission and,
 * half a second later, selects that region on the quest screen. Entering either opens the refill
 * screen when energy is short, or spends the energy and, after two seconds with this panel hidden
 * through alpha 0, hands the mission to the trophy series screen and closes the other screens.
 * OnDisable restores the alpha.
 */
using UnityEngine;
using System.Collections;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;

namespace Cynora.ProjectZ
{
public class UIStarQuestPopupScreenController : MonoBehaviour 
{
	public UILabel lbQuestObjective;
	public UILabel lbKateDialogue;
	public UITexture txrQuestIcon;

	private Mission quest;
	
	void OnEnable()
	{
		quest = RegionManager.Instance.GetLastUnlockedRegion().TrophySeries.GetNextMission();
		StartCoroutine(SelectCityAfterDelay());
		lbKateDialogue.text = Localization.Get(LocalizationKeys.KATE_DAILOGUE_4_KEY).Replace("[Player Name]", UserProfile.Instance.Name);

		var assetBundleRef = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
		txrQuestIcon.mainTexture = assetBundleRef.LoadAsset<Texture>(QuestIconManager.Instance.GetStarQuestUnlockedIcon(quest));		
		
		SetQuestObjective();
	}
	
	private void SetQuestObjective()
	{
		string objectiveText = quest.Objective.TextUnformatted;
		
		if(quest.Objective.TextUnformatted.Contains("sector"))
		{
			// "the sector" becomes a {1} placeholder before localizing, and the sector label is
			// passed as the second format argument.
			objectiveText = objectiveText.Replace("the sector", "sector {1}");
			// Five quests per region: region 2, quest 3 gives number 5*1+3 = 8 and letter code
			// 5*1+65+2 = 72, which is 'H', so the label reads "8H".
			int letter = 5 * (quest.Region.Number- 1) + 65 + (int)quest.Number - 1;
			int number = 5 * (quest.Region.Number - 1) + (int)quest.Number;
			
			lbQuestObjective.text = string.Format(Localization.Get(objectiveText), quest.ZombieCount, number.ToString() + (char)letter);
		}
		else
		{
			lbQuestObjective.text = string.Format(Localization.Get(objectiveText), quest.ZombieCount);
		}
	}
	
	private IEnumerator SelectCityAfterDelay()
	{
		yield return new WaitForSeconds(0.5f);		
		UIRootController.Instance.panLevelSelectionScreen.GetComponent<UIQuestScreenController>().SelecityCity(quest.Region.Number);
	}
	
	private IEnumerator ShowStarQuestScreenAfterDelay()
	{
		GetComponent<UIPanel>().alpha = 0;
		
		yield return new WaitForSeconds(2f);
		
		UIRootController.Instance.panTrophySeriesScreen.GetComponent<UIRegionTrophySeriesController>().SetData(quest, UIRegionTrophySeriesController.TrophySeriesScreenState.PreMission);
		UIRootController.Instance.panStatusBarScreen.gameObject.SetActive(false);
		UIRootController.Instance.panLevelSelectionScreen.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}
	
	void OnBtnEnterPress()
	{
		// Energy is checked before anything else, so a player without enough energy never reaches
		// the mission screen.
		if(UnityPersistentSingleton<EnergyManager>.Instance.CurrentEnergyUnits < quest.Energy)
		{
			UIRootController.Instance.panRefillEnergyScreen.GetComponent<UIRefillEnergyScreenController>().SetHeaderText(RefillEnergyHeaderType.NotEnoughStamina);
			UIRootController.Instance.panRefillEnergyScreen.gameObject.SetActive(true);
		}
		else
		{
			// The panel goes transparent at once, while energy is consumed immediately, before the
			// two-second delay ends.
			StartCoroutine(ShowStarQuestScreenAfterDelay());
			UnityPersistentSingleton<EnergyManager>.Instance.ConsumeEnergy(quest.Energy);
		}
	}
	
	void OnBtnDismissPress()
	{
		gameObject.SetActive(false);
	}

	void OnDisable()
	{
		GetComponent<UIPanel>().alpha = 1;
	}
}
}
