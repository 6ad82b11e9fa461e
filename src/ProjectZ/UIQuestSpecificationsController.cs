using System.Collections.Generic;
using Cynora.Types;
using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// The quest panel of an online mode's tier selection: keeps the tier chosen there and fetches
	/// the online session for that tier's quest in the panel's city.
	/// </summary>
	public class UIQuestSpecificationsController : MonoBehaviour
	{
		private int tierNumber;

		public void OnTierSelected(int tierNumber)
		{
			this.tierNumber = tierNumber;
		}

		/// <summary>
		/// The match-making screen takes over from the tier selection (its back button returns
		/// there) and hears the fetch's result.
		/// </summary>
		public void FetchSession()
		{
			int cityNumber = GetComponentInParent<UIOnlineModeMainMenuBaseController>().city.Number;
			Mission quest = OnlineArenaGameplayManager.Instance.GetQuestForTier(tierNumber, cityNumber);
			UIRootController.Instance.panTierSelectionScreen.gameObject.SetActive(false);
			UIRootController.Instance.panOnlineArenaMatchMakingScreen.gameObject.SetActive(true);
			OnlineArenaGameplayManager.Instance.FetchSession(OnlineArenaManager.Instance.CurrentEvent, tierNumber, cityNumber, (int)quest.Number);
		}

		/// <summary>
		/// As a local quest's play: too little energy opens the refill, a bow below the tier's
		/// quest's recommended gear the recommendations screen (whose accept fetches the session),
		/// else match-making starts.
		/// </summary>
		private void OnBtnPlayPress()
		{
			UIRootController root = UIRootController.Instance;
			Mission quest = OnlineArenaGameplayManager.Instance.GetQuestForTier(tierNumber, GetComponentInParent<UIOnlineModeMainMenuBaseController>().city.Number);
			bool gearMet = true;
			foreach (KeyValuePair<BowAttributeCode, BaseValue> gear in quest.GetRecommendedGears())
			{
				gearMet &= gear.Value.CompareTo(Loadout.Instance.CurrentBow.GetAttributeValue(gear.Key)) <= 0;
			}
			if (EnergyManager.Instance.CurrentEnergyUnits < quest.Energy)
			{
				root.panRefillEnergyScreen.GetComponent<UIRefillEnergyScreenController>().SetHeaderText(RefillEnergyHeaderType.NotEnoughStamina);
				root.panRefillEnergyScreen.gameObject.SetActive(true);
			}
			else if (gearMet)
			{
				FetchSession();
			}
			else
			{
				root.panRecommendationsNotMetScreen.GetComponent<UIRecommendationNotMetScreenController>().SetMission(quest, GameType.Online);
				root.panRecommendationsNotMetScreen.gameObject.SetActive(true);
			}
		}
	}
}
