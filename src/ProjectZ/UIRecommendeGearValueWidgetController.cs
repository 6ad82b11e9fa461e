/*
 * Fills a recommended-value tooltip from the UIRecommendedGearHint found above it in the
 * hierarchy. When the current bow falls short, it shows an upgrade button, and a click opens the
 * upgrade screen on that quest and attribute.
 */
using UnityEngine;
using System.Collections;
using Cynora.Behaviours;
using Cynora.GUI.nGUI;

namespace Cynora.ProjectZ
{
	public class UIRecommendeGearValueWidgetController : MonoBehaviour
	{
		public UISprite				btnUpgrade;
		public UILabel				lbRecommendedValue;
		
		private UIRecommendedGearHint	gearHint;
		
		void OnEnable()
		{
			StartCoroutine(Init());
		}
		
		private IEnumerator Init()
		{
			// The hint is read one frame after enabling. ShowWidget re-enables this object each
			// time it is moved, so the text follows the new parent.
			yield return new WaitForEndOfFrame();
			
			gearHint	=	transform.GetComponentUpInHeirarchy<UIRecommendedGearHint>();
			
			lbRecommendedValue.text	=	string.Format(Localization.Get(LocalizationKeys.RECOMMENDED_VALUE_KEY), gearHint.recommendedValue).ToUpper();
			
			// A satisfied value centres the label and turns off both the button and the collider,
			// so clicks do nothing.
			if(gearHint.isRecommendedValueSatisfied)
			{
				lbRecommendedValue.pivot	=	UIWidget.Pivot.Center;
				btnUpgrade.gameObject.SetActive(false);
				GetComponent<BoxCollider>().enabled	=	false;
			}
			else
			{
				lbRecommendedValue.pivot	=	UIWidget.Pivot.Top;
				btnUpgrade.gameObject.SetActive(true);
				GetComponent<BoxCollider>().enabled	=	true;
			}
		}
		
		private void OnClick()
		{
			UIUpgradeScreenController	uiUpgradeScreenController	=	UIRootController.Instance.panUpgradeScreen.GetComponent<UIUpgradeScreenController>();
			
			uiUpgradeScreenController.EnableRecommededGearForQuest(gearHint.quest);
			uiUpgradeScreenController.selectedAttributeCode	=	gearHint.bowAttributeCode;
			
			UIWindow.Show(UIRootController.Instance.panUpgradeScreen);
			
			// The broadcast carries the attribute the player was prompted to upgrade.
			Messenger.Broadcast<BowAttributeCode>("RecommendedGearPrompted", gearHint.bowAttributeCode);
		}
	}
}
