/*
 * Shows a region's next contract-killing mission on a city card: icon, objective, energy cost,
 * reward and recommended-gear badges. Init runs one frame after enable. It finds the owning city
 * widget, quest screen and popup owner up the hierarchy, then fills the labels. Each badge's
 * UIRecommendedGearHint is filled here and later read by the popups and the play and gear button
 * handlers.
 */
using UnityEngine;
using System.Collections;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Types;

namespace Cynora.ProjectZ
{
	public class UIRegularQuestController : MonoBehaviour
	{
		private static string 				IMG_ICON_ALERT					=	"img_icon_alert";
		private static string 				IMG_ICON_CHECK_SMALL			=	"img_icon_check";
		
		private RegionData			region;
		
		public UIWidget[]			wdtRecommendedGear;

		public UITexture			uiTxrIcon;
		public UILabel				lbSeriesName;
		public UILabel				lbQuestObjective;
		public UILabel				lbQuestStaminRequired;
		public UILabel				lbQuestReward;
		public UILabel				lbGearAdvice;
		public UISprite[]			sprtRecommendedGearIcon;
		public UISprite[]			sprtRecommendedGearState;
		public Texture				txrSeriesCompleted;

		private Mission				quest;
		private Bow					currentBow;
		private UIRootController	uiRootController;
		private UIRecommendedGearValueWidget	recommendedGearValueWidget;
		private QuestIconManager	questIconsManager;

		void Awake()
		{
			questIconsManager	=	QuestIconManager.Instance;
		}
		
		void OnEnable()
		{
			StartCoroutine(Init());
		}
		
		private IEnumerator Init()
		{
			yield return new WaitForEndOfFrame();
			
			// The region comes from the city ID of the enclosing UICityWidgetController.
			string cityId									=	transform.GetComponentUpInHeirarchy<UICityWidgetController>().cityId;
			region                                          =   RegionManager.Instance.GetRegion(cityId);
			uiRootController								=	UIRootController.Instance;
			
			// Drags on this card are passed to the quest screen's horizontal scroll view.
			GetComponent<ScrollViewDirectionSetter>().horizontalScrollView	=	transform.GetComponentUpInHeirarchy<UIQuestScreenController>().parentScrollView;
			GetComponent<UIDragScrollView>().scrollView										=	transform.GetComponentUpInHeirarchy<UIQuestScreenController>().parentScrollView;
			
			recommendedGearValueWidget						=	transform.GetComponentUpInHeirarchy<UIRecommendedGearValueWidget>();
			
			SetQuestIcon();

			currentBow										=	Loadout.Instance.CurrentBow;
			
			lbSeriesName.text								=	lbSeriesName.text.ToUpper();
			lbGearAdvice.text								=	lbGearAdvice.text.ToUpper();
			
			// Every badge is hidden first, so slots beyond this quest's gear count stay off.
			DisableAllRecommededGearWidgets();
			
			ShowQuestData();
		}
		
		private void ShowQuestData()
		{
			// The next mission is read on each enable, so the card follows the player's progress.
			quest                                = region.ContractKillingSeries.GetNextMission();
			string objectiveText                 = Localization.Get(quest.Objective.TextUnformatted);			
			SetQuestObjective(string.Format(objectiveText, quest.ZombieCount));
			
			SetQuestStaminRequired(quest.Energy);
			
			SetQuestReward(quest.RewardMissionComplete);
			
			ShowQuestRecommendedGear();
		}
		
		private void SetQuestIcon()
		{
			IAssetBundleRef     uiAssetBundleRef      = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
			// The asset bundle reference is released right after the texture loads.
			uiTxrIcon.mainTexture 					  = uiAssetBundleRef.LoadAsset<Texture>(this.questIconsManager.GetRegulaQuestIcon(this.region));
			Wendy.Instance.ReleaseAssetBundleRef(uiAssetBundleRef);
		}
		
		private void SetQuestObjective(string objective)
		{
			lbQuestObjective.text                  = objective;
		}
		
		private void SetQuestStaminRequired(int questStamina)
		{
			lbQuestStaminRequired.text                  = questStamina.ToString();
		}
		
		private void SetQuestReward(int reward)
		{
			lbQuestReward.text                  = reward.ToString();
		}

		private void ShowQuestRecommendedGear()
		{
			int	widgetCount	=	0;
			
			// Badges are filled in order, one per recommended attribute. The quest must not list
			// more attributes than wdtRecommendedGear has slots.
			foreach(var recommendedGear in quest.GetRecommendedGears())
			{
				wdtRecommendedGear[widgetCount].gameObject.SetActive(true);
				
				BowAttributeCode bowAttributeCode	=	recommendedGear.Key;
				
				sprtRecommendedGearIcon[widgetCount].spriteName	=	BowAttributeIconManager.GetAttributeSpriteName(bowAttributeCode);
				
				UIRecommendedGearHint uiRecommendedGearHint 	=	wdtRecommendedGear[widgetCount].GetComponent<UIRecommendedGearHint>();
				uiRecommendedGearHint.bowAttributeCode 			=	bowAttributeCode;
				uiRecommendedGearHint.recommendedValue 			=	recommendedGear.Value.ToString();
				uiRecommendedGearHint.quest						=	quest;

				BaseValue currentValue					=	currentBow.GetAttributeValue(recommendedGear.Key);
				
				// CompareTo <= 0 means the bow already meets or exceeds the value, which shows the
				// check icon; otherwise the alert icon is shown.
				if(recommendedGear.Value.CompareTo(currentValue) <= 0)
				{
					sprtRecommendedGearState[widgetCount].spriteName	=	IMG_ICON_CHECK_SMALL;
					
					uiRecommendedGearHint.isRecommendedValueSatisfied	=	true;
				}
				else
				{
					sprtRecommendedGearState[widgetCount].spriteName	=	IMG_ICON_ALERT;
					
					uiRecommendedGearHint.isRecommendedValueSatisfied	=	false;
				}
				
				BaseValue	maxValue					=	currentBow.GetMaxAttributeValue(recommendedGear.Key);
				
				// If the recommended value is above the bow's maximum for that attribute,
				// upgrading cannot reach it. OnBtnRecommendedGearPress then opens the bow-shop
				// popup instead.
				if(recommendedGear.Value.CompareTo(maxValue) > 0)
				{
					uiRecommendedGearHint.isBowRecommended	=	true;
				}
				else
				{
					uiRecommendedGearHint.isBowRecommended	=	false;
				}
				
				widgetCount++;
			}
		}
		
		private void DisableAllRecommededGearWidgets()
		{
			for(int i = 0; i < wdtRecommendedGear.Length; i++)
			{
				wdtRecommendedGear[i].gameObject.SetActive(false);
			}
		}
		
		private void OnBtnPlayPress()
		{
			// With too little energy, the refill screen opens with the not-enough-stamina header
			// instead of starting the mission.
			if(EnergyManager.Instance.CurrentEnergyUnits < quest.Energy)
			{
				uiRootController.panRefillEnergyScreen.GetComponent<UIRefillEnergyScreenController>().SetHeaderText(RefillEnergyHeaderType.NotEnoughStamina);
				uiRootController.panRefillEnergyScreen.gameObject.SetActive(true);
			}
			else	
			{
				GameManager.Instance.PrepareMission(quest, GameType.Offline);
			}
		}
		
		private void OnBtnRecommendedGearPress(GameObject go)
		{
			// The pressed badge carries the hint that ShowQuestRecommendedGear filled.
			UIRecommendedGearHint	uiRecommendedGearHint	=	go.GetComponent<UIRecommendedGearHint>();
			
			if(!uiRecommendedGearHint.isBowRecommended)
			{
				recommendedGearValueWidget.ShowWidget(go, uiRecommendedGearHint.bowAttributeCode, uiRecommendedGearHint.isRecommendedValueSatisfied, false);
			}
			else
			{
				recommendedGearValueWidget.ShowBowShopWidget(go, uiRecommendedGearHint.bowAttributeCode, uiRecommendedGearHint.isRecommendedValueSatisfied);
			}
		}
	}
}
