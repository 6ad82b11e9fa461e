/*
 * Draws one row of page-indicator circles, one per region, and marks the circle of the region
 * whose city widget the grid has centred. OnEnable hooks the grid's UICenterOnChild callback and
 * builds the circles. Each centre event then gives the centred object to SetPageControl, which
 * picks the circle by region number. OnDisable destroys the circles, empties the list and unhooks
 * the callback, so every enable starts from a fresh row.
 */
using UnityEngine;
using System.Collections.Generic;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
	public class UIQuestPageController : MonoBehaviour
	{
		private const string					PAGE_CONTROL_CIRCLE_FG	=	"img_page_control_circle_fg";
		private const string					PAGE_CONTROL_CIRCLE_BG	=	"img_page_control_circle_bg";
		
		public UIGrid 							parentGrid;
		public UIWidget							wdtPageControl;

		private List<UISprite>					sprtPageControlCircles;

		/// <summary>
		/// Horizontal distance between circle centres; it matches the 20-unit circle size set in
		/// InstantiatePageControlCircles.
		/// </summary>
		private int								interCirlceSpace		=	20;
		
		void Awake()
		{
			sprtPageControlCircles	=	new	List<UISprite>();
		}
		
		void OnEnable()
		{
			parentGrid.GetComponent<UICenterOnChild>().onCenter	+=	OnCenterOnChild;
			
			InstantiatePageControlCircles();	
		}
		
		public void SetPageControl(GameObject centeredObject)
		{
			UICityWidgetController	_uiCityWidgetController	=	centeredObject.GetComponent<UICityWidgetController>();
			
			for(int i = 0; i < sprtPageControlCircles.Count; i++)
			{
				// Circle i belongs to region number i + 1, so region 3 maps to index 2; the
				// centred region gets the BG sprite and every other circle gets FG.
				if(RegionManager.Instance.GetRegion(_uiCityWidgetController.cityId).Number == (i + 1))
				{
					sprtPageControlCircles[i].spriteName	=	PAGE_CONTROL_CIRCLE_BG;
				}
				else
				{
					sprtPageControlCircles[i].spriteName	=	PAGE_CONTROL_CIRCLE_FG;
				}
			}
		}
		
		private void InstantiatePageControlCircles()
		{
			int _initialXPosition	=	0;
			
			// The first x is chosen so the row is centred on zero. With 4 regions it is -(2*20)+10
			// = -30, giving -30, -10, 10, 30. With 3 regions integer division gives -(1*20) = -20,
			// giving -20, 0, 20.
			if(RegionManager.Instance.GetAllRegions().Count % 2 == 0)
			{
				_initialXPosition	=	-(RegionManager.Instance.GetAllRegions().Count / 2 * interCirlceSpace) + 10;
			}
			else
			{
				_initialXPosition	=	-(RegionManager.Instance.GetAllRegions().Count / 2 * interCirlceSpace);
			}
			
			for(int i = 0; i < RegionManager.Instance.GetAllRegions().Count; i++)
			{
				// Every circle starts with the BG sprite until the first centre event recolours
				// the row.
				UISprite	_circle	=	NGUITools.AddSprite(wdtPageControl.gameObject, UIRootController.Instance.referenceAtlas, PAGE_CONTROL_CIRCLE_BG);
				
				_circle.width	=	_circle.height	=	20;
				_circle.transform.localPosition	=	new Vector3(_initialXPosition, 0, 0);
				
				sprtPageControlCircles.Add(_circle);	
				
				_initialXPosition	+=	interCirlceSpace;
			}
		}
		
		private void OnCenterOnChild(GameObject centeredObject)
		{
			if(centeredObject != null)
			{
				SetPageControl(centeredObject);
			}
		}
		
		void OnDisable()
		{
			// The children are destroyed here, so OnEnable can build a new row without leaving
			// duplicates behind.
			wdtPageControl.transform.DeleteAllChildren();
			
			sprtPageControlCircles.Clear();
			
			parentGrid.GetComponent<UICenterOnChild>().onCenter	-=	OnCenterOnChild;
		}
	}
}
