/*
 * Drives one region tile on the level-selection map. On enable, Init looks up the region by
 * regionId and shows or hides the series widgets according to the lock state, the tutorial state
 * and the next hunting mission. A click pushes this region into the shared
 * UILevelSelectionScreenController, loads the series icons from the UI asset bundle and re-selects
 * a series. Selecting a series switches the energy sprites and labels, shows that series' next
 * mission, rebuilds the ring and spotlight animations, and turns off that series' collider so it
 * cannot be selected again. The "MissionStarted" message clears the remembered selection.
 */
using UnityEngine;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.GUI.nGUI;

namespace Cynora.ProjectZ
{	
	public class UIRegionSeriesController : MonoBehaviour 
	{	
		private const string IMG_COMPLETED_ICON = "img_icon_completed";
		private const string IMG_ANIMATION_RING = "img_series_slected_rim_3";
		private const string IMG_ANIMTION_LIGHT_BG = "img_series_selected_spotlight";

		public UIWidget wdtHuntingSeries;
		public UIWidget wdtTrophySeries;
		public UIWidget wdtContractKillingSeries;
		public UIWidget wdtHuntingSeriesSelectAnimation;
		public UIWidget wdtContractSeriesSelectAnimation;
		public UIWidget wdtTrophySeriesSelectAnimation;

		public UITexture txrHuntingSeriesIcon;
		public UITexture txrContractKillingSeriesIcon;
		public UITexture txrTrophySeriesIcon;

		public UISprite sprtHuntingProgressBarBg;
		public UISprite sprtHuntingProgressBar;
		public UISprite sprtHuntingSeriesEnergy;
		public UISprite sprtTrophySeriesEnergy;
		public UISprite sprtContractKillingSeriesEnergy;

		public UILabel lbHuntingSeriesLevelsCompleted;
		public UILabel lbTrophySeriesLevelsCompleted;
		public UILabel lbRegionLocked;

		public UIAtlas atlas;

		public Texture txrRegionLocked;
		public Texture txrBackgroundMap;

		public UIPanel panLevelSelection;

		public string regionId;
		
		private RegionData region;
		private ProgressBar huntingSeriesProgressBar;
		private UILevelSelectionScreenController levelSelectionController;

		private enum LastSeriesSelected 
		{
				HuntingSeries,
				ContractKillingSeries,
				TrophySeries,
				None
		}
		/// <summary>
		/// The enum's default value is HuntingSeries, so the assignment to None in Start matters.
		/// Start runs after the first OnEnable but before any click can read this field.
		/// </summary>
		private LastSeriesSelected lastSeriesSelected;

		void OnEnable() 
		{	
			Init();
		}	

		void Start()
		{
			// The listener is registered in Start, so the Init run by the first OnEnable happens
			// before it exists.
			Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
			lastSeriesSelected = LastSeriesSelected.None;
		}
	
		private void Init() 
		{
			region = RegionManager.Instance.GetRegion(regionId);
			levelSelectionController = panLevelSelection.GetComponent<UILevelSelectionScreenController>();
			
			// A locked region hides all three series, swaps the tile texture and shows the locked
			// label.
			if(region.IsLocked) 
			{
				wdtHuntingSeries.gameObject.SetActive(false);
				wdtTrophySeries.gameObject.SetActive(false);
				wdtContractKillingSeries.gameObject.SetActive(false);
				
				gameObject.GetComponent<UITexture>().mainTexture = txrRegionLocked;
				
				lbRegionLocked.gameObject.SetActive(true);
			} 
			else 
			{	
				if(TutorialManager.Instance.CurrentTutorialState!=TutorialState.Done)
				{	
					// During the tutorial the contract widget stays active but is disabled, and
					// its collider is turned off so it cannot be tapped.
					wdtContractKillingSeries.enabled = false;
					wdtContractKillingSeries.GetComponent<BoxCollider>().enabled = false;
				}
				else
				{		
					wdtHuntingSeries.gameObject.SetActive(true);
					wdtContractKillingSeries.gameObject.SetActive(true);
					gameObject.GetComponent<UITexture>().mainTexture = txrBackgroundMap;
					
					lbRegionLocked.gameObject.SetActive(false);	
					
					wdtContractKillingSeries.enabled = true;	
					wdtContractKillingSeries.GetComponent<BoxCollider>().enabled = true;
				}
				
				Mission mission = region.HuntingSeries.GetNextMission();
				// Trophy series visibility depends on the hunting series: a next mission number of
				// 10 hides it, and 11 shows it.
				if(mission.Number<11)
				{
					wdtTrophySeries.gameObject.SetActive(false);
					
				}
				else
				{
					wdtTrophySeries.gameObject.SetActive(true);
				}
			}
		}
		
		private void ShowRegionData() 
		{
			// Details are always shown first. Series icons and a default selection follow only for
			// unlocked regions, whose series widgets Init left visible.
			levelSelectionController.ShowRegionDetails(region);				
			
			if(region.IsLocked) 
			{
				levelSelectionController.ShowRegionLocked();
			} 			
			else 
			{	
				levelSelectionController.ShowRegionUnlocked();
				
				ShowRegionSeriesData();
				ShowRegionDefaultMissionDetails();
			}
		}
		
		private void ShowRegionSeriesData() 
		{	
			SetHuntingSeriesDetails();
			SetContractSeriesDetails();			
			SetTrophySeriesDetails();		
		}
		
		private void ShowRegionDefaultMissionDetails() 
		{
			// With no remembered choice, the first series not yet completed is chosen, in the
			// order hunting, trophy, contract. For example, if hunting is complete but trophy is
			// not, trophy is selected.
			switch(lastSeriesSelected)
			{
				case LastSeriesSelected.HuntingSeries:
				OnBtnHuntingSeriesPress();
				break;

				case LastSeriesSelected.TrophySeries:
				OnBtnTrophySeriesPress();
				break;

				case LastSeriesSelected.ContractKillingSeries:
				OnBtnContractKillingSeriesPress();
				break;

				case LastSeriesSelected.None:				
				if(!region.HuntingSeries.IsCompleted) 
				{
					OnBtnHuntingSeriesPress();								
				} 
				else if(!region.TrophySeries.IsCompleted) 
				{	
					OnBtnTrophySeriesPress();
				} 
				else 
				{
					OnBtnContractKillingSeriesPress();
				}
				break;
			}
		}
		
		private void SetHuntingSeriesDetails() 
		{		
			// A completed hunting series keeps whatever icon texture it already has.
			if(region.HuntingSeries.IsCompleted) 
			{							
			} 		
			else 
			{
				Mission mission = region.HuntingSeries.GetNextMission(); 							
			
				// Each icon load is paired with a release of the same bundle reference, right
				// after the texture is read.
				IAssetBundleRef uiAssetBundle = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
				txrHuntingSeriesIcon.mainTexture = uiAssetBundle.LoadAsset <Texture>(mission.Scene.HuntingSeriesIconPath);
				Wendy.Instance.ReleaseAssetBundleRef(uiAssetBundle);	
			}		
		}	
		
		private void SetContractSeriesDetails() 
		{
			// Unlike the other two series, the contract icon is loaded without checking whether
			// the series is completed.
			Mission mission = region.ContractKillingSeries.GetNextMission(); 	
			IAssetBundleRef uiAssetBundle = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
			txrContractKillingSeriesIcon.mainTexture = uiAssetBundle.LoadAsset <Texture>(mission.Scene.ContractKillingSeriesIconPath);
			Wendy.Instance.ReleaseAssetBundleRef(uiAssetBundle);				
		}		
		
		private void SetTrophySeriesDetails() 
		{			
			if(region.TrophySeries.IsCompleted) 
			{								
			}
			else 
			{
				Mission mission = region.TrophySeries.GetNextMission(); 		
				IAssetBundleRef uiAssetBundle = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
				txrTrophySeriesIcon.mainTexture = uiAssetBundle.LoadAsset <Texture>(mission.Scene.TrophySeriesIconPath);
				Wendy.Instance.ReleaseAssetBundleRef(uiAssetBundle);	
			}
		}
		
		private void OnBtnHuntingSeriesPress()
		{	
			sprtHuntingSeriesEnergy.gameObject.SetActive(true);
			lbHuntingSeriesLevelsCompleted.gameObject.SetActive(true);
			sprtHuntingProgressBarBg.gameObject.SetActive(true);
			
			sprtTrophySeriesEnergy.gameObject.SetActive(false);
			lbTrophySeriesLevelsCompleted.gameObject.SetActive(false);
			sprtContractKillingSeriesEnergy.gameObject.SetActive(false);
			
			Mission mission = region.HuntingSeries.GetNextMission(); 	
			uint missionCount = region.HuntingSeries.MaxMissionNumber;
            // Shows the next mission against the series maximum; for example, next mission 4 of 20
            // shows "4 / 20".
            lbHuntingSeriesLevelsCompleted.text = mission.Number.ToString()+ " / " + missionCount.ToString();
			levelSelectionController.ShowMissionDetails(mission);

			ShowHuntingSeriesProgressBar(mission);

			DestroyPreviousAnimations();
			ShowSeriesSelectedAnimation(wdtHuntingSeriesSelectAnimation);	

			wdtHuntingSeries.GetComponent<BoxCollider>().enabled = false;	

			// Until the tutorial is done, the trophy and contract colliders are left as they were,
			// so the contract series stays untappable after Init disabled it.
			if(TutorialManager.Instance.CurrentTutorialState == TutorialState.Done)
			{
				wdtTrophySeries.GetComponent<BoxCollider>().enabled = true;	
				wdtContractKillingSeries.GetComponent<BoxCollider>().enabled = true;	
			}

			lastSeriesSelected = LastSeriesSelected.HuntingSeries;
		}
		
		private void OnBtnTrophySeriesPress()
		{		
			sprtTrophySeriesEnergy.gameObject.SetActive(true);
			lbTrophySeriesLevelsCompleted.gameObject.SetActive(true);
			
			sprtContractKillingSeriesEnergy.gameObject.SetActive(false);
			sprtContractKillingSeriesEnergy.gameObject.SetActive(false);
			lbHuntingSeriesLevelsCompleted.gameObject.SetActive(false);
			sprtHuntingSeriesEnergy.gameObject.SetActive(false);
			sprtHuntingProgressBarBg.gameObject.SetActive(false);
			

			Mission mission = region.TrophySeries.GetNextMission(); 		
            // The trophy label divides by MissionCount, whereas the hunting label uses
            // MaxMissionNumber.
            int missionCount = region.TrophySeries.MissionCount;
			lbTrophySeriesLevelsCompleted.text = mission.Number.ToString()+ " / " + missionCount.ToString();
			levelSelectionController.ShowMissionDetails(mission);
			
			DestroyPreviousAnimations();
			ShowSeriesSelectedAnimation(wdtTrophySeriesSelectAnimation);

			wdtHuntingSeries.GetComponent<BoxCollider>().enabled = true;
			wdtTrophySeries.GetComponent<BoxCollider>().enabled = false;
			wdtContractKillingSeries.GetComponent<BoxCollider>().enabled = true;

			lastSeriesSelected = LastSeriesSelected.TrophySeries;
		}		
		
		private void OnBtnContractKillingSeriesPress()
		{		
			sprtContractKillingSeriesEnergy.gameObject.SetActive(true);
			sprtHuntingSeriesEnergy.gameObject.SetActive(false);
			sprtHuntingProgressBarBg.gameObject.SetActive(false);
			lbHuntingSeriesLevelsCompleted.gameObject.SetActive(false);
			sprtTrophySeriesEnergy.gameObject.SetActive(false);
			lbTrophySeriesLevelsCompleted.gameObject.SetActive(false);		

			Mission mission = region.ContractKillingSeries.GetNextMission(); 		
			levelSelectionController.ShowMissionDetails(mission);			

			DestroyPreviousAnimations();
			ShowSeriesSelectedAnimation(wdtContractSeriesSelectAnimation);

			wdtHuntingSeries.GetComponent<BoxCollider>().enabled = true;
			wdtTrophySeries.GetComponent<BoxCollider>().enabled = true;
			wdtContractKillingSeries.GetComponent<BoxCollider>().enabled = false;

			lastSeriesSelected = LastSeriesSelected.ContractKillingSeries;
		}	
		
		private void ShowHuntingSeriesProgressBar(Mission mission) 
		{
            // The ProgressBar wrapper is created on the first hunting selection and reused
            // afterwards.
            if (huntingSeriesProgressBar == null) 
			{
                huntingSeriesProgressBar = new ProgressBar(sprtHuntingProgressBar);
            }
		}

		private void ShowSeriesSelectedAnimation(UIWidget wdtParentContainer)
		{
			// Each ring loops a 3-second scale, and the start delays of 0, 1 and 2 seconds keep
			// the three rings a third of a cycle apart.
			CreateRingSprites(wdtParentContainer,"Ring-1",0f);
			CreateRingSprites(wdtParentContainer,"Ring-2",1f);
			CreateRingSprites(wdtParentContainer,"Ring-3",2f);	
			
			// A spotlight sprite sits 12 units above the container centre at the rings' depth and
			// fades between 0 and 1 over 2 seconds in ping-pong.
			UISprite sprtZombieShadow = UIHelpers.AddSprite(wdtParentContainer.gameObject, atlas, "ZombieShadow", IMG_ANIMTION_LIGHT_BG, 204, 133);
			sprtZombieShadow.gameObject.name = "ZombieShadow";
			sprtZombieShadow.transform.localPosition = new Vector3(0,12,0);
			sprtZombieShadow.depth = 3;
			sprtZombieShadow.alpha=0f;			

			TweenAlpha alpha = sprtZombieShadow.gameObject.AddComponent<TweenAlpha>();
			alpha.from = 0;
			alpha.to = 1;
			alpha.duration = 2.0f;
			alpha.style = UITweener.Style.PingPong;
			alpha.PlayForward();	
		}

		private void CreateRingSprites(UIWidget wdtParentContainer,string name,float delay)
		{
			UISprite sprtRing = UIHelpers.AddSprite(wdtParentContainer.gameObject, atlas, name, IMG_ANIMATION_RING, 100, 100);
			sprtRing.gameObject.name = name;
			sprtRing.depth = 3;
			sprtRing.alpha=0f;

			AddTwinScale(sprtRing.gameObject,delay);
			AddTwinAlpha(sprtRing.gameObject,delay);
		}

		private void AddTwinScale(GameObject targetObject, float delay)
		{
			// Grows the sprite from zero to twice its size over 3 seconds after the delay, then
			// restarts from zero.
			TweenScale scale = targetObject.AddComponent<TweenScale>();
			scale.from = Vector3.zero;
			scale.to = Vector3.one*2f;				
			scale.duration = 3f;
			scale.delay = delay;
			scale.style = UITweener.Style.Loop;
			scale.PlayForward();
		}

		private void AddTwinAlpha(GameObject targetObject, float delay)
		{
			// Sets the alpha to move between 0 and 1 over 1.5 seconds, back and forth, starting
			// after the same delay as the scale.
			TweenAlpha alpha = targetObject.AddComponent<TweenAlpha>();
			alpha.from = 0;
			alpha.to = 1;				
			alpha.duration = 1.5F;
			alpha.delay = delay;	
			alpha.style = UITweener.Style.PingPong;			
		}

		private void DestroyPreviousAnimations()
		{
			// Clears the children of all three animation containers, so only the newly selected
			// series shows rings and a spotlight.
			StopAllCoroutines();
			wdtHuntingSeriesSelectAnimation.transform.DeleteAllChildren();	
			wdtTrophySeriesSelectAnimation.transform.DeleteAllChildren();	
			wdtContractSeriesSelectAnimation.transform.DeleteAllChildren();	
		}	
		
		private void OnClick() 
		{
			// Both branches do the same work: the region is shown unless this tile is already the
			// current one. Clicking the same tile twice therefore does nothing.
			if (levelSelectionController.CurrentRegionGameObject == null) 
			{
				ShowRegionData();
				levelSelectionController.CurrentRegionGameObject = gameObject;
			} 
			else if (levelSelectionController.CurrentRegionGameObject != gameObject) 
			{
				ShowRegionData();
				levelSelectionController.CurrentRegionGameObject = gameObject;
			}
		}		

		private void OnMissionStart(MissionStartEventArgs e)
		{	
			// After a mission starts, the next region display picks a series by completion again
			// instead of restoring the last one.
			lastSeriesSelected = LastSeriesSelected.None;
		}
	}
}
