/*
 * Drives one tier entry in the arena's tier selector: its locked or unlocked icon, the connector
 * to the previous tier, a selection highlight and the trophy count that a win at this tier gives.
 * The parent UITierSelectionBaseController calls OnParentEnable and OnParentDisable, which
 * subscribe and unsubscribe this entry to the centering event on parentGameObject. A selection
 * comes from a click or from centering and is tracked in a static field shared by all entries.
 * Each selection is forwarded to the quest specifications controller.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UITierController : MonoBehaviour
	{
		public UISprite sprtTierIcon;
		public UISprite sprtTierSelected;
		public UISprite sprtTierBottomSector;
		public UISprite sprtConnector;
		public UILabel lbTrophyRewardCount;
		public int tierNumber;
		/// <summary>
		/// Shared by every tier entry. It holds the entry selected last, whose highlight OnClick
		/// turns off before selecting another.
		/// </summary>
		private static GameObject selectedTier;
		public GameObject parentGameObject;
		OnlineArenaManager onlineArenaManager;
		private UITierSelectionBaseController baseController;
		int userTrophies;
		int lastUnlockedTier;
		int cityNumber;
		UIOnlineModeMainMenuBaseController onlineArenaMainMenuBaseController;

		static string TIER_LOCKED_ICON_NAME = "img_icon_tier_locked";
		static string TIER_UNLOCKED_ICON_NAME = "img_icon_tier_unlocked";
		static string CONNECTOR_LOCKED_NAME = "img_tier_connector_deactive";
		static string CONNECTOR_UNLOCKED_NAME = "img_tier_connector_active";

		void Awake()
		{
			onlineArenaMainMenuBaseController = transform.GetComponentUpInHeirarchy<UIOnlineModeMainMenuBaseController>();
		}

		public void OnParentEnable()
		{
			onlineArenaManager = Behaviours.UnityPersistentSingleton<OnlineArenaManager>.Instance;
			cityNumber = GetComponentInParent<UIOnlineModeMainMenuBaseController>().city.Number;

			parentGameObject.GetComponent<UICenterOnChild>().onCenter += OnCenterOnChild;

			userTrophies = onlineArenaManager.UserEventRecord.Tropies;
			// The tier that the user's trophy count reaches. Tiers numbered at or below it show as
			// unlocked.
			lastUnlockedTier = onlineArenaManager.OnlineArenaGameInstance.GetTierForTrophies(userTrophies);
			SetTier();
		}

		public void OnParentDisable()
		{
			parentGameObject.GetComponent<UICenterOnChild>().onCenter -= OnCenterOnChild;
			gameObject.SetActive(true);
		}

		private void SetTier()
		{
			sprtTierIcon.spriteName = tierNumber <= lastUnlockedTier ? TIER_UNLOCKED_ICON_NAME : TIER_LOCKED_ICON_NAME;

			// Tier 1 has no tier before it, so its connector sprite is left unchanged.
			if (tierNumber > 1)
			{
				sprtConnector.spriteName = tierNumber <= lastUnlockedTier ? CONNECTOR_UNLOCKED_NAME : CONNECTOR_LOCKED_NAME;
			}

			// Highlights only the entry matching lastUnlockedTier. For example, with last unlocked
			// tier 3, tiers 1 to 3 get unlocked icons and only tier 3 is highlighted.
			sprtTierSelected.gameObject.SetActive(tierNumber == lastUnlockedTier);
			lbTrophyRewardCount.text = onlineArenaManager.OnlineArenaGameInstance.GetTrophiesGainedOnWin(tierNumber, cityNumber).ToString();
		}

		/// <summary>
		/// Every subscribed entry receives this event. Each one turns off its highlight, and only
		/// the entry whose tierNumber matches the centered object's selects itself.
		/// </summary>
		void OnCenterOnChild(GameObject centeredObject)
		{
			sprtTierSelected.gameObject.SetActive(false);

			if (centeredObject.GetComponent<UITierController>().tierNumber == tierNumber)
			{
				OnTierSelected();
			}
		}

		/// <summary>
		/// Reached on a click and through SendMessage from UITierSelectionBaseController when it
		/// selects the last unlocked tier.
		/// </summary>
		void OnClick()
		{
			if (selectedTier != null)
			{
				selectedTier.GetComponent<UITierController>().sprtTierSelected.gameObject.SetActive(false);
			}
			OnTierSelected();
		}

		/// <summary>
		/// Records this entry as selectedTier, highlights it and passes the tier number to the
		/// quest specifications controller, found through the main menu controller cached in Awake.
		/// </summary>
		void OnTierSelected()
		{
			selectedTier = gameObject;
			sprtTierSelected.gameObject.SetActive(true);
			onlineArenaMainMenuBaseController.wdtQuestSpecifications.GetComponent<UIQuestSpecificationsController>().OnTierSelected(tierNumber);
		}
	}
}
