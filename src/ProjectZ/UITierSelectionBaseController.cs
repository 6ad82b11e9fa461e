/*
 * Sets up the tier selector each time it is enabled. It reads the user's trophies, works out the
 * last unlocked tier, tells each tier entry under parentObject to refresh through OnParentEnable,
 * and then selects the last unlocked tier. OnDisable calls OnParentDisable on each entry so that
 * their centering subscriptions are removed.
 */
using System.Collections;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UITierSelectionBaseController : MonoBehaviour
	{
		public int userTrophies;
		public int lastUnlockedTier;
		public GameObject parentObject;

		OnlineArenaManager onlineArenaManager;

		void Awake()
		{
			onlineArenaManager = Behaviours.UnityPersistentSingleton<OnlineArenaManager>.Instance;
		}

		void OnEnable()
		{
			userTrophies = onlineArenaManager.UserEventRecord.Tropies;
			lastUnlockedTier = onlineArenaManager.OnlineArenaGameInstance.GetTierForTrophies(userTrophies);

			// Each child of parentObject must carry a UITierController; otherwise GetComponent
			// returns null and the call throws.
			for (int i = 0; i < parentObject.transform.childCount; i++)
			{
				parentObject.transform.GetChild(i).GetComponent<UITierController>().OnParentEnable();
			}

			StartCoroutine(SelectLastUnlockedTier());
		}

		IEnumerator SelectLastUnlockedTier()
		{
			// Waits one frame before selecting, after the entries have refreshed. The child is
			// found by name, "Container - Tier " plus the tier number, for example "Container -
			// Tier 2".
			yield return null;
			parentObject.transform.FindChild("Container - Tier " + lastUnlockedTier).gameObject.SetActive(true);
			parentObject.transform.FindChild("Container - Tier " + lastUnlockedTier).SendMessage("OnClick");
		}

		void OnDisable()
		{
			for (int i = 0; i < parentObject.transform.childCount; i++)
			{
				parentObject.transform.GetChild(i).GetComponent<UITierController>().OnParentDisable();
			}
		}
	}
}
