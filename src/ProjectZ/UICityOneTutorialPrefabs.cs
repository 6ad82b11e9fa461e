/*
 * Holds the two tutorial prefabs that UIChallengeQuestController finds through
 * GetComponentInParent and instantiates.
 */
namespace Cynora.ProjectZ
{
	using UnityEngine;
	
	public class UICityOneTutorialPrefabs : MonoBehaviour
	{
		public GameObject prefabPeteInst;
		public GameObject prefabRecommendedGearInst;
	}
}
