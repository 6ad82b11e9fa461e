/*
 * Fills a city's challenge-quest card and handles its buttons. OnEnable starts Init, which waits
 * until the end of the frame and then resolves the city from the nearest UICityWidgetController.
 * Init also links the card to the quest screen's parent scroll view. It then shows either the next
 * hunting mission's icon, objective, progress, stamina, reward and recommended-gear slots, or a
 * completed state. City number 1 with an unfinished series also gets a tutorial overlay chosen by
 * the next mission's number. The play button routes to the refill screen, the mission or the
 * recommendations-not-met screen.
 */
namespace Cynora.ProjectZ
{
	using Cynora.Behaviours;
	using Cynora.Types;
	using Cynora.GUI.nGUI;
	using Cynora.ProjectZ.BobTheBuilder;
	using Cynora.Utils;
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	public class UIChallengeQuestController : MonoBehaviour
	{			
		public UIWidget wdtQuestPreCompletion;
		public UIWidget wdtQuestPostCompletion;
		public UIWidget wdtPlayBtn;
		public UIWidget[] wdtRecommendedGear;
		public UITexture uiTxrIcon;
		public UILabel lbSeriesName;
		public UILabel lbQuestObjective;
		public UILabel lbQuestProgression;
		public UILabel lbQuestStaminRequired;
		public UILabel lbQuestReward;
		public UILabel lbGearAdvice;
		public UISprite[] sprtRecommendedGearIcon;
		public UISprite[] sprtRecommendedGearState;
		public Texture txrSeriesCompleted;

		/// <summary>
		/// These are the sprite names for a gear slot's state: check when the bow meets the
		/// recommendation, alert when it does not.
		/// </summary>
		static string IMG_ICON_ALERT = "img_icon_alert";
		static string IMG_ICON_CHECK_SMALL = "img_icon_check";

		RegionData city;
		/// <summary>
		/// This is set only in ShowPreCompletionData. On a completed series it keeps its previous
		/// value, which is null on a fresh component.
		/// </summary>
		Mission quest;
		int totalQuestCount;
		Bow currentBow;
		UIRootController uiRootController;
		UIRecommendedGearValueWidget recommendedGearValueWidget;
		GameObject wdtPeteInst;
		GameObject wdtRecommendedGearInst;
		GameObject wdtVibrationEffect;
		QuestIconManager questIconsManager;

		void Awake()
		{
			// The first access to QuestIconManager.Instance loads all icon JSON, so that cost
			// falls on the first card's Awake.
			questIconsManager = QuestIconManager.Instance;
		}

		void OnEnable()
		{
			StartCoroutine(Init());
		}

		IEnumerator Init()
		{			
			yield return new WaitForEndOfFrame();

			string cityId = transform.GetComponentUpInHeirarchy<UICityWidgetController>().cityId;
			city = RegionManager.Instance.GetRegion(cityId);
			// City 1 counts one extra quest: with MissionCount 4 it shows a total of 5, while
			// another city with 4 missions shows 4.
			totalQuestCount = city.Number == 1 ? city.HuntingSeries.MissionCount + 1 : city.HuntingSeries.MissionCount;

			GetComponent<ScrollViewDirectionSetter>().horizontalScrollView = transform.
				GetComponentUpInHeirarchy<UIQuestScreenController>().parentScrollView;
			
			GetComponent<UIDragScrollView>().scrollView = transform.
				GetComponentUpInHeirarchy<UIQuestScreenController>().parentScrollView;

			recommendedGearValueWidget = transform.GetComponentUpInHeirarchy<UIRecommendedGearValueWidget>();
			uiRootController = UnityPersistentSingleton<UIRootController>.Instance;
			currentBow = Loadout.Instance.CurrentBow;

			lbSeriesName.text = lbSeriesName.text.ToUpper();
			lbGearAdvice.text = lbGearAdvice.text.ToUpper();

			// Slots are hidden first so that, when this mission has fewer recommendations than an
			// earlier one, the leftover slots stay hidden.
			DisableAllRecommededGearWidgets();

			if (city.HuntingSeries.IsCompleted == true) 
			{
				ShowPostCompletionData();
			}
			else 
			{
				ShowPreCompletionData();
			}

			// An unfinished series here means ShowPreCompletionData ran above and set quest, which
			// the walkthrough switch reads.
			if(city.Number == 1 && !city.HuntingSeries.IsCompleted)
			{
				ShowWalkThroughInstructions();
			}
		}

		void ShowPreCompletionData()
		{
			wdtQuestPreCompletion.gameObject.SetActive(true);

			quest = city.HuntingSeries.GetNextMission();

			SetQuestIcon();

			string objective = Localization.Get(quest.Objective.TextUnformatted);
			// The localized objective is a format string whose {0} receives the mission's
			// ZombieCount.
			SetQuestObjective(string.Format(objective, quest.ZombieCount));
			
			SetQuestProgression(quest.Number);
			SetQuestStaminRequired(quest.Energy);
			SetQuestReward(quest.RewardMissionComplete);

			ShowQuestRecommendedGear();
		}

		void ShowPostCompletionData()
		{
			wdtQuestPreCompletion.gameObject.SetActive(false);
			wdtQuestPostCompletion.gameObject.SetActive(true);

			SetQuestCompletedIcon();
			// A completed series shows the total on both sides, for example (5/5).
			SetQuestProgression((uint)totalQuestCount);
		}

		private void SetQuestIcon()
		{
			// The bundle reference is held only for this one load and is released right after it.
			// The loaded texture stays assigned to uiTxrIcon.
			IAssetBundleRef assetBundleRef = UnityPersistentSingleton<Wendy>.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
			uiTxrIcon.mainTexture = assetBundleRef.LoadAsset<Texture>(questIconsManager.GetChallengeQuestIcon(city));
			UnityPersistentSingleton<Wendy>.Instance.ReleaseAssetBundleRef(assetBundleRef);
		}

		private void SetQuestCompletedIcon()
		{
			uiTxrIcon.mainTexture = txrSeriesCompleted;
		}

		private void SetQuestObjective(string objective)
		{
			lbQuestObjective.text = objective;
		}

		private void SetQuestProgression(uint currentQuestNumber)
		{
			// {0:0} prints whole numbers, so quest 3 of 5 reads "(3/5)".
			lbQuestProgression.text = string.Format("({0:0}/{1:0})", currentQuestNumber, totalQuestCount);
		}

		private void SetQuestStaminRequired(int questStamina)
		{
			lbQuestStaminRequired.text = questStamina.ToString();
		}

		private void SetQuestReward(int reward)
		{
			lbQuestReward.text = reward.ToString();
		}

		/// <summary>
		/// Recommendation i fills slot i of wdtRecommendedGear, sprtRecommendedGearIcon and
		/// sprtRecommendedGearState, so each array must be at least as long as the recommendation
		/// count; an extra recommendation throws IndexOutOfRangeException. Slot 0, which the
		/// tutorial steps use, receives whichever entry the dictionary enumerates first.
		/// </summary>
		private void ShowQuestRecommendedGear()
		{
			int i = 0;
			foreach (KeyValuePair<BowAttributeCode, BaseValue> gear in quest.GetRecommendedGears())
			{
				BowAttributeCode gearCode = gear.Key;
				wdtRecommendedGear[i].gameObject.SetActive(true);
				sprtRecommendedGearIcon[i].spriteName = BowAttributeIconManager.GetAttributeSpriteName(gearCode);

				UIRecommendedGearHint gearHint = wdtRecommendedGear[i].GetComponent<UIRecommendedGearHint>();
				gearHint.bowAttributeCode = gearCode;
				gearHint.quest = quest;

				BaseValue value = currentBow.GetAttributeValue(gear.Key);
				// CompareTo <= 0 means the recommendation does not exceed the bow's current value.
				// A recommendation of 10 shows the check with a current value of 12 and the alert
				// with a current value of 8.
				if (gear.Value.CompareTo(value) <= 0)
				{
					sprtRecommendedGearState[i].spriteName = IMG_ICON_CHECK_SMALL;
					gearHint.isRecommendedValueSatisfied = true;
				}
				else
				{
					sprtRecommendedGearState[i].spriteName = IMG_ICON_ALERT;
					gearHint.isRecommendedValueSatisfied = false;
				}

				BaseValue maxValue = currentBow.GetMaxAttributeValue(gear.Key);
				// A recommendation above the bow's maximum cannot be reached by upgrading this
				// bow, so OnBtnRecommendedGearPress opens the bow shop widget instead of the value
				// widget.
				if(gear.Value.CompareTo(maxValue) > 0)
				{
					gearHint.isBowRecommended = true; 
				}
				else
				{
					gearHint.isBowRecommended = false; 
				}

				gearHint.recommendedValue = gear.Value.ToString();
				i++;
			}
		}

		void ShowWalkThroughInstructions()
		{
			// Missions 2, 3 and 4 each get one tutorial step, and any other number shows none.
			switch(quest.Number)
			{
				case 2:
					ShowPeteInst();
					break;
				
				case 3:
					ShowRecommendedGearInst();
					break;
				
				case 4:
					ShowUpgradeGearInst();
					break;

				default:
					break;
			}
		}

		void ShowPeteInst()
		{
			UICityOneTutorialPrefabs tutorialPrefab = GetComponentInParent<UICityOneTutorialPrefabs>();
			wdtPeteInst = NGUITools.AddChild(wdtPlayBtn.gameObject, tutorialPrefab.prefabPeteInst);
			wdtPeteInst.transform.localPosition = new Vector3(0.0f, -82.0f, 0.0f);
			wdtVibrationEffect = UIHelpers.AddRectangularVibrationAnimation(wdtPlayBtn.transform, 50, 215);
		}

		void ShowRecommendedGearInst()
		{
			UICityOneTutorialPrefabs tutorialPrefab = GetComponentInParent<UICityOneTutorialPrefabs>();
			wdtRecommendedGearInst = NGUITools.AddChild(wdtRecommendedGear[0].gameObject, tutorialPrefab.prefabRecommendedGearInst);
			wdtRecommendedGearInst.transform.localPosition = new Vector3(0.0f, -72.0f, 0.0f);
			wdtVibrationEffect = UIHelpers.AddCircularSingleVibrarionAnimation(wdtRecommendedGear[0].transform, 30, 30);
		}

		void ShowUpgradeGearInst()
		{
			// Only when slot 0's recommendation is unmet does it send OnClick to that slot's
			// components and attach a vibration effect to the slot.
			if(!wdtRecommendedGear[0].GetComponent<UIRecommendedGearHint>().isRecommendedValueSatisfied)
			{
				wdtRecommendedGear[0].SendMessage("OnClick");
				wdtVibrationEffect = UIHelpers.AddCircularSingleVibrarionAnimation(wdtRecommendedGear[0].transform, 30, 30);
			}
		}

		/// <summary>
		/// This uses the same rule as the slot icons: every recommended value must be at most the
		/// current bow's value. An empty recommendation set counts as eligible.
		/// </summary>
		bool IsEligibleToPlayNextQuest()
		{
			Dictionary<BowAttributeCode, BaseValue> gears = quest.GetRecommendedGears();
			foreach (KeyValuePair<BowAttributeCode, BaseValue> gear in gears)
			{
				BaseValue value = currentBow.GetAttributeValue(gear.Key);
				if (gear.Value.CompareTo(value) > 0)
				{
					return false;
				}
			}
			return true;
		}

		private void DisableAllRecommededGearWidgets()
		{
			for (int i = 0; i < wdtRecommendedGear.Length; i ++)
			{
				wdtRecommendedGear[i].gameObject.SetActive(false);
			}
		}
	
		IEnumerator ShowStarQuestScreenAfterDelay()
		{
			yield return new WaitForSeconds(2.0f);
			uiRootController.panTrophySeriesScreen.GetComponent<UIRegionTrophySeriesController>().
				SetData(quest, UIRegionTrophySeriesController.TrophySeriesScreenState.PreMission);
			uiRootController.panStatusBarScreen.gameObject.SetActive(false);
			uiRootController.panLevelSelectionScreen.gameObject.SetActive(false);
		}

		/// <summary>
		/// Energy is checked before gear. With 3 energy units and a quest costing 5, the refill
		/// screen opens even when every recommendation is met.
		/// </summary>
		private void OnBtnPlayPress()
		{
			if (UnityPersistentSingleton<EnergyManager>.Instance.CurrentEnergyUnits < quest.Energy)
			{
				uiRootController.panRefillEnergyScreen.GetComponent<UIRefillEnergyScreenController>()
					.SetHeaderText(RefillEnergyHeaderType.NotEnoughStamina);
				uiRootController.panRefillEnergyScreen.gameObject.SetActive(true);
			}
			else if (IsEligibleToPlayNextQuest())
			{
				UnityPersistentSingleton<GameManager>.Instance.PrepareMission(quest, GameType.Offline);
			}
			else
			{
				uiRootController.panRecommendationsNotMetScreen.GetComponent<UIRecommendationNotMetScreenController>().
				SetMission(quest, GameType.Offline);
				uiRootController.panRecommendationsNotMetScreen.gameObject.SetActive(true);
			}
		}

		void OnBtnRecommendedGearPress(GameObject go)
		{
			UIRecommendedGearHint gearHint = go.GetComponent<UIRecommendedGearHint>();

			// For a reachable recommendation it shows the value widget and removes the
			// recommended-gear tutorial overlay. The vibration effect is removed only when it is
			// parented to the pressed slot, so a press on another slot leaves it in place.
			if(!gearHint.isBowRecommended)
			{
				recommendedGearValueWidget.ShowWidget(go, gearHint.bowAttributeCode, gearHint.isRecommendedValueSatisfied, false);

				if (wdtRecommendedGearInst != null)
				{
					Destroy(wdtRecommendedGearInst);
				}

				if (wdtVibrationEffect != null && wdtVibrationEffect.transform.parent == go.transform)
				{
					Destroy(wdtVibrationEffect);
				}
			}
			else
			{
				recommendedGearValueWidget.ShowBowShopWidget(go, gearHint.bowAttributeCode, gearHint.isRecommendedValueSatisfied);
			}
		}

		/// <summary>
		/// Destroying these here lets the next enable create fresh tutorial objects. Objects
		/// already destroyed earlier compare equal to null under Unity's overloaded ==, so they are
		/// skipped.
		/// </summary>
		void OnDisable()
		{
			if (wdtPeteInst != null)
			{
				Destroy(wdtPeteInst);
			}
			if (wdtRecommendedGearInst != null)
			{
				Destroy(wdtRecommendedGearInst);
			}
			if (wdtVibrationEffect != null)
			{
				Destroy(wdtVibrationEffect);
			}
		}
	}
}
