/*
 * Fills the tier-unlock popup with a trophy count and the tier that count reaches, using the
 * localized TIER word followed by the plain tier number, then makes the tier label visible.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UITierUnlockPopupController : MonoBehaviour
	{
		public UILabel lbTierNumber;
		public UILabel lbTrophyCount;

		public void ShowPopup(int trophyCount)
		{
			OnlineArenaManager onlineArenaManager = Behaviours.UnityPersistentSingleton<OnlineArenaManager>.Instance;
			int tierNumber = onlineArenaManager.OnlineArenaGameInstance.GetTierForTrophies(trophyCount);
			lbTrophyCount.text = trophyCount.ToString();
			lbTierNumber.text = Localization.Get("TIER") + " " + tierNumber.ToString();

			lbTierNumber.gameObject.SetActive(true);
		}

		void OnEnable()
		{
		}
	}
}
