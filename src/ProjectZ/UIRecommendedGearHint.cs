/*
 * A component with no methods that only holds a quest's recommended-gear hint values for other
 * code.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIRecommendedGearHint : MonoBehaviour
	{
		public BowAttributeCode bowAttributeCode;
		public bool isRecommendedValueSatisfied = false;
		public bool isBowRecommended = false;
		public string recommendedValue;
		public Mission quest;
	}
}
