/*
 * Sets up the level-selection screen: a horizontally scrolling grid of city widgets, a chat panel
 * and a star-quest popup. OnEnable picks the city to show, may open the chat panel, and otherwise
 * lays out and fills the grid through a series of end-of-frame coroutines. If the chat panel
 * blocks that layout, OnBtnChatScreenNextPress runs the same coroutines once the player continues.
 * The "StarterPackExpired" message redoes the layout, because the starter pack changes how much
 * height is reserved. OnDisable stores the centred city, so the next enable returns to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
	public class UIQuestScreenController : MonoBehaviour
	{
		private const string					POWERUP_REWARD_KEY					=	"ChatScreenController.PowerupRewarded";
			
		public UIPanel							panChatScreen;
		public UIPanel							panStarQuestPopup;
		public UIScrollView						parentScrollView;
		public UIGrid 							parentGrid;
		public UIWidget[]						wdtCities;
		public float							parentScrollViewWidth;
		public float							parentScrollViewHeight;

		private float							screenWidth;
		private float							screenHeight;
		
		private bool							isScientistChatShown;
		private bool							isGeneralChatShown;

		/// <summary>
		/// Highest star-quest key whose popup has already opened while this component exists; it
		/// stops the popup from reopening for the same quest.
		/// </summary>
		private int								currentStarQuestNumber;

		private RegionData						city;

		public void SetCity(RegionData region)
		{
			this.city					=	region;	
		}
		
		void OnEnable()
		{
			parentGrid.GetComponent<UICenterOnChild>().onCenter	+=	OnCenterOnChild;
			
			screenWidth			=	UIRootController.Instance.ScreenWidth;
			screenHeight		=	UIRootController.Instance.ScreenHeight;
			
			// A stored city, from SetCity or the previous OnDisable, skips this fallback.
			if(this.city == null)
			{
				RegionData	_lastUnlocked					=	RegionManager.Instance.GetLastUnlockedRegion();
				
				if(_lastUnlocked.IsReady && Wendy.Instance.AreAssetBundlesAvailable(_lastUnlocked))
				{
					this.city	=	RegionManager.Instance.GetLastUnlockedRegion();
				}
				else if(_lastUnlocked.Number > 1)
				{
					// This treats list index as Number - 1, so it takes the entry before the last
					// unlocked region, which is not ready or has no asset bundles. For example,
					// number 3 gives index 1.
					this.city	=	RegionManager.Instance.GetAllRegions()[_lastUnlocked.Number - 2];
				}
				else
				{
					this.city	=	RegionManager.Instance.GetFirstRegion();
				}
			}
			
			// The tutorial branches only open the chat panel. The grid setup below still runs
			// unless the next check also opens the chat panel.
			if(TutorialManager.Instance.CurrentTutorialState == TutorialState.BuyWeapon 
			&& !isScientistChatShown)
			{
				panChatScreen.gameObject.SetActive(true);
				
				isScientistChatShown	=	true;
			}
			else if(TutorialManager.Instance.CurrentTutorialState == TutorialState.RecommendeGearIntro 
			&& !isGeneralChatShown)
			{
				panChatScreen.gameObject.SetActive(true);
				
				isGeneralChatShown		=	true;
			}
			
			// When the first region's next hunting mission is number 5 and the reward key is not
			// stored, the grid setup is postponed until OnBtnChatScreenNextPress.
			if(RegionManager.Instance.GetFirstRegion().HuntingSeries.GetNextMission().Number	==	5
			&& !PersistentStoreFactory.GetPersistentStore().HasKey(POWERUP_REWARD_KEY))
			{
				panChatScreen.gameObject.SetActive(true);
			}
			else
			{
				RegionData lastUnlockedRegion = RegionManager.Instance.GetLastUnlockedRegion();
                
				// The key is region number * 10 + quest number, so region 2 quest 3 gives 23. The
				// popup opens only when that key is above the last one shown.
				if(IsEligibleForNextStarQuest() 
				&& currentStarQuestNumber < BuildKeyForStarQuestNumber(lastUnlockedRegion.TrophySeries.GetNextMission()))
				{
					currentStarQuestNumber	= BuildKeyForStarQuestNumber(lastUnlockedRegion.TrophySeries.GetNextMission());
					UIRootController.Instance.panStarQuestPopupScreen.gameObject.SetActive(true);
				}
                
				// Each coroutine waits for end of frame. The grid layout and the city selection
				// wait two frames, after the clip region from SetScrollViewDimensions is set.
				StartCoroutine(SetScrollViewDimensions());
				StartCoroutine(SetGridData());
				StartCoroutine(EnableAllCities());
				StartCoroutine(SelectCityAfterDelay(this.city));
			}
			
			Messenger.AddListener("StarterPackExpired", OnStarterPackExpired);
			Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.LevelSelectionScreen.FriendlyName);
		}
		
		public void OnBtnChatScreenNextPress()
		{
			panChatScreen.gameObject.SetActive(false);
			
			StartCoroutine(SetScrollViewDimensions());
			StartCoroutine(SetGridData());
			StartCoroutine(EnableAllCities());
			
			parentGrid.GetComponent<UICenterOnChild>().enabled	=	true;
			
			StartCoroutine(SelectCityAfterDelay(this.city));
		}
		
		public void SelecityCity(int cityNumber)
		{
			foreach(RegionData _city in RegionManager.Instance.GetAllRegions())
			{
				if(_city.Number == cityNumber)
				{
					// Grid children are expected to be ordered by region number, so child Number -
					// 1 is that city. The loop only checks that such a region exists.
					parentGrid.transform.GetChild(_city.Number - 1).SendMessage("OnClick");
					break;	
				}
			}
		}
		
		private IEnumerator EnableAllCities()
		{
			yield return new WaitForEndOfFrame();
			
			foreach(var city in wdtCities)
			{
				// The scroll panel is refreshed before each city is activated.
				parentScrollView.GetComponent<UIPanel>().Refresh();
				
				city.gameObject.SetActive(true);
			}
			
			// This turns centring back on after OnDisable or the chat path turned it off.
			parentGrid.GetComponent<UICenterOnChild>().enabled	=	true;
		}
		
		private void DisableAllCities()
		{
			foreach(var city in wdtCities)
			{
				city.gameObject.SetActive(false);
				city.GetComponent<UICityWidgetController>().Clean();
			}
		}
		
		private IEnumerator SetScrollViewDimensions()
		{
			yield return new WaitForEndOfFrame();
			
			parentScrollViewWidth		=	screenWidth;
			
			// An active starter pack reserves 140 units of height instead of 100. The clip centre
			// moves down by half of that (70 or 50). For example, a height of 1000 gives an
			// 860-tall region centred at -70.
			if(StarterPackManager.Instance.State == StarterPackState.Active)
			{
				parentScrollViewHeight		=	screenHeight - 140;
				
				parentScrollView.GetComponent<UIPanel>().baseClipRegion	=	new Vector4(0, -70, parentScrollViewWidth, parentScrollViewHeight); 
			}
			else
			{
				parentScrollViewHeight		=	screenHeight - 100;
				
				parentScrollView.GetComponent<UIPanel>().baseClipRegion	=	new Vector4(0, -50, parentScrollViewWidth, parentScrollViewHeight);
			}
		}
		
		private IEnumerator SetGridData()
		{
			// This waits one frame more than SetScrollViewDimensions, so the grid cells take their
			// size from the new clip height.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
			if(StarterPackManager.Instance.State == StarterPackState.Active)
			{
				parentGrid.transform.localPosition			=	new Vector3(0, -65, 0);
				parentGrid.cellHeight						=	screenHeight - 140;
			}
			else
			{
				parentGrid.transform.localPosition			=	new Vector3(0, -45, 0);
				parentGrid.cellHeight						=	screenHeight - 100;
			}
			
			parentGrid.cellWidth						=	screenWidth;
			// This asks UIGrid to lay out its children again with the new cell size.
			parentGrid.repositionNow					=	true;
		}
		
		private IEnumerator SelectCityAfterDelay(RegionData city)
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
			// Selection reuses the same click path as a tap on the city widget.
			parentGrid.transform.GetChild(city.Number - 1).SendMessage("OnClick");
		}
		
		private void ShowChatScreen()
		{
			this.panChatScreen.gameObject.SetActive(true);
		}
		
		private void OnCenterOnChild(GameObject centeredObject)
		{
			
		}
		
		private void OnStarterPackExpired()
		{
			DisableAllCities();
			
			StartCoroutine(SetScrollViewDimensions());
			StartCoroutine(SetGridData());
			StartCoroutine(EnableAllCities());
			
			parentGrid.GetComponent<UICenterOnChild>().enabled	=	true;
		}
		
		private bool IsEligibleForNextStarQuest()
		{
			RegionData currentRegion = RegionManager.Instance.GetLastUnlockedRegion();
                
			// The player qualifies only if the last unlocked region still has trophy missions
			// left, is ready and has its asset bundles.
			if(currentRegion.TrophySeries.IsCompleted 
			|| !currentRegion.IsReady 
            || !Wendy.Instance.AreAssetBundlesAvailable(currentRegion))
			{
				return false;
			}
            
			Mission currentTrophyMission = RegionManager.Instance.GetLastUnlockedRegion().TrophySeries.GetNextMission();
                
			foreach(KeyValuePair<BowAttributeCode, Types.BaseValue> recommendedGear in currentTrophyMission.GetRecommendedGears())
			{
				// Any recommended attribute above the current bow's value rules the player out.
				if(recommendedGear.Value.CompareTo(Loadout.Instance.CurrentBow.GetAttributeValue(recommendedGear.Key)) > 0)
				{
					return false;
				}
			}
                
			return true;
		}
		
		private int BuildKeyForStarQuestNumber(Mission quest)
		{
			return (quest.Region.Number * 10 + (int)quest.Number);
		}
		
		void OnDisable()
		{
			DisableAllCities();
			
			// The city centred now becomes the one OnEnable shows next time.
			GameObject centeredGameObject = parentGrid.GetComponent<UICenterOnChild>().centeredObject;
			
			if(centeredGameObject != null)
			{
				city	=	RegionManager.Instance.GetRegion(centeredGameObject.GetComponent<UICityWidgetController>().cityId);
			}
			
			Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.LevelSelectionScreen.FriendlyName);
			
			// Centring stays off until EnableAllCities or OnBtnChatScreenNextPress turns it back
			// on.
			parentGrid.GetComponent<UICenterOnChild>().enabled	=	false;
			
			parentGrid.GetComponent<UICenterOnChild>().onCenter	-=	OnCenterOnChild;
			
			Messenger.RemoveListener("StarterPackExpired", OnStarterPackExpired);
		}
	}
}
