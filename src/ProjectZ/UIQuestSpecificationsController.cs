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

		public void FetchSession()
		{
			int cityNumber = GetComponentInParent<UIOnlineModeMainMenuBaseController>().city.Number;
			Mission quest = OnlineArenaGameplayManager.Instance.GetQuestForTier(tierNumber, cityNumber);
			OnlineArenaGameplayManager.Instance.FetchSession(OnlineArenaManager.Instance.CurrentEvent, tierNumber, cityNumber, (int)quest.Number);
		}
	}
}
