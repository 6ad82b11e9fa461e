/*
 * Drives the region (level) selection screen, a paged grid of regions with page-indicator circles.
 * On enable it announces the screen and subscribes to the starter-pack expiry message and to the
 * grid's centering callback. It sizes the grid so each region fills one page. It also decides
 * whether to show the notify-me button. Centering a region updates the circles. OnDisable removes
 * both subscriptions, so they stay paired with Init.
 */
using UnityEngine;
using System.Collections;
using Cynora.Behaviours;
using Cynora.PushNotifications;
using Cynora.ProjectZ.TimedEvents;

namespace Cynora.ProjectZ
{
	public class UIMissionScreenController : MonoBehaviour 
	{
		public	UIScrollView	parentScrollView;
		
		public UIGrid			parentGrid;
		
		public	UIWidget	wdtBackButton, wdtParent;

        public UISprite sprtNotifyMeBtn;
		
		public  UISprite[]		sprtPageControlCircles;

		public	UIWidget				wdtOne, wdtTwo;
		
		/// <summary>
		/// Starts a coroutine that simulates a click on the given region's grid cell.
		/// </summary>
		public void ShowRegion(RegionData region){
			
			StartCoroutine(SendClick(region));
			
		}
		
		private void OnEnable(){
			
			Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.LevelSelectionScreen.FriendlyName);
			
			Init();
			
		}
		
		private void Init(){
			
			Messenger.AddListener("StarterPackExpired", OnStarterPackExpired);
            wdtBackButton.gameObject.SetActive(true);

			StartCoroutine("SetScrollViewAlpha");		
			
			SetGridProperties();
			
			parentGrid.GetComponent<UICenterOnChild>().onCenter += OnCenterOnChild;

            // Reads region 2's lock state. The notify-me button is shown only when region 2 is
            // unlocked and notifications are off. If region 2 is locked, the button stays in the
            // hidden state OnDisable left it in.
            RegionData region2 = RegionManager.Instance.GetAllRegions().Find(delegate(RegionData i) {
				return i.Number == 2;
			});
			if(!region2.IsLocked){
                if (PushNotificationManager.Instance.IsNotificationEnabled)
                {
                    sprtNotifyMeBtn.gameObject.SetActive(false);
                }
                else {
                    sprtNotifyMeBtn.gameObject.SetActive(true);
                }
			}
		}
		
		private void SetGridProperties(){
			
            // Each cell is as tall as the parent panel, so each region takes a full page.
            parentGrid.cellHeight = parentGrid.transform.parent.GetComponent<UIPanel>().height;
			parentGrid.repositionNow = true;
			// The clip region is centred at (0, -50) and is the screen width wide by 752 units
			// high.
			parentScrollView.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f,-50, UIRootController.Instance.ScreenWidth, 752f);
			
			if(StarterPackManager.Instance.State == StarterPackState.Active)
			{
				// While a starter pack is active, the content moves down 40 units.
				// OnStarterPackExpired moves it back.
				wdtParent.transform.localPosition = new Vector3(0f, -40f, 0f);
			}else{
				wdtParent.transform.localPosition = Vector3.zero;
			}
		}
			
			/// <summary>
			/// Activates both widgets and re-sorts the grid alphabetically. After one second it
			/// makes the scroll panel fully opaque, so it appears once the layout has settled.
			/// </summary>
			private IEnumerator SetScrollViewAlpha(){
				
				if(!wdtOne.gameObject.activeSelf){
					wdtOne.gameObject.SetActive(true);
				}
				if(!wdtTwo.gameObject.activeSelf){
					wdtTwo.gameObject.SetActive(true);
				}
                
                parentGrid.repositionNow = true;

                parentGrid.sorting = UIGrid.Sorting.Alphabetic;
				
                yield return new WaitForSeconds(1.0f);
				
				parentScrollView.GetComponent<UIPanel>().alpha = 1f;
			}
		
		private IEnumerator SendClick(RegionData region){
	
			// Waiting to the end of the frame gives the grid time to lay out its children first.
			yield return new WaitForEndOfFrame();	
			// Region numbers are 1-based and child indexes 0-based: region 3 clicks child 2. This
			// relies on the grid's child order matching region numbers.
			parentGrid.transform.GetChild( region.Number - 1 ).SendMessage("OnClick");
		}
		
		/// <summary>
		/// One second later it clicks the first cell and marks the first circle with the "bg"
		/// sprite and every other circle with "fg".
		/// </summary>
		private IEnumerator SendClickMessageButton()
		{			
			yield return new WaitForSeconds(1.0f);	
			
			parentGrid.transform.GetChild( 0 ).SendMessage("OnClick");
			
			sprtPageControlCircles[0].spriteName = "img_page_control_circle_bg";
			for(int i = 1; i < sprtPageControlCircles.Length; i++)
			{
				sprtPageControlCircles[i].spriteName = "img_page_control_circle_fg";
			}
		}
		
		private	void OnCenterOnChild(GameObject centeredObject)
		{
			var regionController = centeredObject.GetComponent<UIRegionController>();
			
			regionController.OnCenterOnClick();
			
			// The region index is 1-based. With regionIndex 3, circle 2 gets the "bg" sprite and
			// every other circle gets "fg".
			for(int i=0; i < sprtPageControlCircles.Length; i++)
			{
				if( regionController.regionIndex == (i+1))
				{
					sprtPageControlCircles[i].spriteName = "img_page_control_circle_bg";
				}else{
					sprtPageControlCircles[i].spriteName = "img_page_control_circle_fg";
				}
			}
		}
		
		private void OnStarterPackExpired()
		{			
			wdtParent.transform.localPosition = Vector3.zero;
		}
		
		private void OnDisable(){

            sprtNotifyMeBtn.gameObject.SetActive(false);                

			// Re-enables the scroll view so it is active when the screen next opens.
			parentScrollView.enabled = true;

			parentGrid.GetComponent<UICenterOnChild>().onCenter -= OnCenterOnChild;

			Messenger.RemoveListener("StarterPackExpired", OnStarterPackExpired);
				
			Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.LevelSelectionScreen.FriendlyName);
		}
	}
}
