/*
 * Shows the recommended value for one bow attribute. When clicked, it opens the shop set to the
 * quest region's bow and broadcasts "RecommendedGearPrompted". Init waits until the end of the
 * frame before reading the nearest ancestor UIRecommendedGearHint. OnClick reads the same hint, so
 * it depends on Init having finished.
 */
namespace Cynora.ProjectZ
{
	using UnityEngine;
	using System.Collections;
	using Cynora.Behaviours;

	public class UIBowShopWidgetController : MonoBehaviour
	{
		public UILabel lbRecommendedValue;

		private UIRecommendedGearHint gearHint;

		void OnEnable()
		{
			StartCoroutine(Init());
		}

		IEnumerator Init()
		{
			yield return new WaitForEndOfFrame();

			gearHint = transform.GetComponentUpInHeirarchy<UIRecommendedGearHint>();

			// The localized template receives the recommended value as {0} and the localized,
			// upper-cased attribute id as {1}, and the whole result is upper-cased.
			lbRecommendedValue.text = string.Format(Localization.Get(LocalizationKeys.RECOMMENDED_BOW_INST_KEY), 
				gearHint.recommendedValue, Localization.Get(gearHint.bowAttributeCode.Id.ToUpper())).ToUpper();
		}

		void OnClick()
		{
			UnityPersistentSingleton<UIRootController>.Instance.panShopScreen.
				GetComponent<UIShopScreenController>().SetBowWithRegionId(gearHint.quest.Region.Id);

			Cynora.GUI.nGUI.UIWindow.Show(UnityPersistentSingleton<UIRootController>.Instance.panShopScreen);

			Messenger.Broadcast<BowAttributeCode>("RecommendedGearPrompted", gearHint.bowAttributeCode);
		}
	}
}
