/*
 * Owns at most one recommended-value popup and one bow-shop popup, and moves them between
 * gear-hint widgets. Showing either popup hides the other. Tapping the same parent again toggles
 * the popup, and a different parent reparents the existing instance instead of creating a new one.
 */
using UnityEngine;
using Cynora.Behaviours;
using Cynora.GUI.nGUI;

namespace Cynora.ProjectZ
{
	public class UIRecommendedGearValueWidget : MonoBehaviour
	{
		public GameObject				prefabRecommendedGearValueWidget;
		public GameObject				prefabBowShopWidget;
		public GameObject				prefabRecommendedGearValueWidgetInverted;
		
		private GameObject				wdtRecommendedGearValue;
		private GameObject				wdtBowShopWidget;
		/// <summary>
		/// The shared local offset of both popups inside their parent widget.
		/// </summary>
		private	static Vector3			RECOMMENDED_GEAR_VALUE_WIDGET_POSITION	=	new Vector3(45, -75, 0);
		
		public void ShowWidget(GameObject parent, BowAttributeCode recommendedAttributeCode, bool isRecommendedValueSatisfied, bool inverted)
		{
			if(wdtBowShopWidget != null)
			{
				wdtBowShopWidget.gameObject.SetActive(false);
			}
		
			// The parent's instance ID tells whether this is a repeat tap on the same gear widget,
			// in which case the popup only toggles.
			if(wdtRecommendedGearValue != null
			&& wdtRecommendedGearValue.transform.parent.gameObject.GetInstanceID() == parent.GetInstanceID())
			{
				wdtRecommendedGearValue.gameObject.SetActive(!wdtRecommendedGearValue.gameObject.activeSelf);
			}
			else
			{
				// The prefab is created only the first time. The inverted flag is used only then,
				// so later calls keep whichever variant was created first.
				if(wdtRecommendedGearValue == null)
				{
					if(inverted)
					{
						wdtRecommendedGearValue =	NGUITools.AddChild(parent, prefabRecommendedGearValueWidgetInverted);
					}
					else
					{
						wdtRecommendedGearValue =	NGUITools.AddChild(parent, prefabRecommendedGearValueWidget);
					}
				}
				
				// Turning the popup off and on restarts its OnEnable, so its controller re-reads
				// the hint of its new parent.
				wdtRecommendedGearValue.gameObject.SetActive(false);
				wdtRecommendedGearValue.gameObject.SetActive(true);
				
				wdtRecommendedGearValue.transform.parent	=	parent.transform;
				wdtRecommendedGearValue.transform.localPosition	=	RECOMMENDED_GEAR_VALUE_WIDGET_POSITION;
				
				wdtRecommendedGearValue.gameObject.SetActive(true);
			}
		}
		
		public void ShowBowShopWidget(GameObject parent, BowAttributeCode recommendedAttributeCode, bool isRecommendedValueSatisfied)
		{
			if(wdtRecommendedGearValue != null)
			{
				wdtRecommendedGearValue.gameObject.SetActive(false);
			}
		
			if(wdtBowShopWidget != null
			&& wdtBowShopWidget.transform.parent.gameObject.GetInstanceID() == parent.GetInstanceID())
			{
				wdtBowShopWidget.gameObject.SetActive(!wdtBowShopWidget.gameObject.activeSelf);
			}
			else
			{
				if(wdtBowShopWidget == null)
				{
					wdtBowShopWidget	=	NGUITools.AddChild(parent, prefabBowShopWidget);
				}
				
				wdtBowShopWidget.gameObject.SetActive(false);
				wdtBowShopWidget.gameObject.SetActive(true);
				
				wdtBowShopWidget.transform.parent	=	parent.transform;
				wdtBowShopWidget.transform.localPosition	=	RECOMMENDED_GEAR_VALUE_WIDGET_POSITION;
				
				wdtBowShopWidget.gameObject.SetActive(true);
			}
		}
		
		public void ShowUpgradeScreenWidget(GameObject parent, BowAttributeCode recommendedAttributeCode, bool isRecommendedValueSatisfied)
		{
			// Unlike ShowWidget, a repeat call for the same parent leaves the popup untouched
			// rather than toggling it.
			if((wdtRecommendedGearValue != null)
			&& (wdtRecommendedGearValue.transform.parent.gameObject.GetInstanceID() == parent.GetInstanceID()))
			{
			}
			else
			{						        
				if(wdtRecommendedGearValue == null)
				{
					wdtRecommendedGearValue	=	NGUITools.AddChild(parent, prefabRecommendedGearValueWidget);
				}
				
				wdtRecommendedGearValue.gameObject.SetActive(false);
				wdtRecommendedGearValue.gameObject.SetActive(true);
				
				wdtRecommendedGearValue.transform.parent	=	parent.transform;
				wdtRecommendedGearValue.transform.localPosition	=	RECOMMENDED_GEAR_VALUE_WIDGET_POSITION;
				
				wdtRecommendedGearValue.gameObject.SetActive(true);
			}
		}
		
		public void HideWidget()
		{
			if(wdtRecommendedGearValue != null)
			{
				wdtRecommendedGearValue.gameObject.SetActive(false);
			}
		}
		
		void OnDisable()
		{
			// Unity treats a destroyed object as null, so the next Show call creates the popup
			// again. The bow-shop popup is not destroyed here.
			Destroy(wdtRecommendedGearValue);
		}
	}
}
