/*
 * Writes the recommended value from the UIRecommendedGearHint above it into its label. It does
 * this one frame after each enable, using the localized format in upper case.
 */
using UnityEngine;
using System.Collections;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
	public class UIRecommendedValueController : MonoBehaviour
	{
		public UILabel				lbRecommendedValue;
		
		private UIRecommendedGearHint	gearHint;
		
		void OnEnable()
		{
			StartCoroutine(Init());
		}
		
		private IEnumerator Init()
		{
			yield return new WaitForEndOfFrame();
			
			gearHint	=	transform.GetComponentUpInHeirarchy<UIRecommendedGearHint>();
			
			lbRecommendedValue.text	=	string.Format(Localization.Get(LocalizationKeys.RECOMMENDED_VALUE_KEY), gearHint.recommendedValue).ToUpper();
		}
	}
}
