/*
 * Holds inspector-assigned references to every UI panel and exposes them through one persistent
 * singleton instance. Start picks the first screen: while the tutorial is pending it prepares the
 * first tutorial mission with the default bow and shows the loading screen, and otherwise it shows
 * the start screen and plays the menu theme. It then fills the screens list that
 * CurrentActiveScreen searches, measures the screen size at the end of the frame from two corner
 * anchors, and broadcasts that the app is ready.
 */
using System.Collections.Generic;

using UnityEngine;
using Cynora.Behaviours;
using Cynora.GUI.nGUI;

namespace Cynora.ProjectZ
{
	public class UIRootController : UnityPersistentSingleton<UIRootController>
	{	
		#region public members
		
		public UIAtlas referenceAtlas;
		
		public UIPanel panBeginMissionScreen;
		public UIPanel panGameOverScreen;
		public UIPanel panGamePauseScreen;
		public UIPanel panHUDScreen;
		public UIPanel panIAPScreen;
		public UIPanel panLevelSelectionScreen;
		public UIPanel panLevelUpPopUpScreen;
		public UIPanel panLoadingScreen;
		public UIPanel panMainMenuScreen;
		public UIPanel panOptionsScreen;
		public UIPanel panRecommendationsNotMetScreen;
		public UIPanel panRefillEnergyScreen;
		public UIPanel panShopScreen;
		public UIPanel panStartScreen;
		public UIPanel panStatusBarScreen;
		public UIPanel panWeaponSwapScreen;
		public UIPanel panUpgradeActivatedScreen;
		public UIPanel panUpgradeScreen;
		public UIPanel panLoadingScreenIAP;
		public UIPanel panComboOffferScreen;
		public UIPanel panTrophySeriesScreen;
		public UIPanel panStoryPage1Screen;
		public UIPanel panChatScreen;
		public UIPanel panRanOutOfArrowsScreen;
		public UIPanel panIAPPopUpScreen;
		public UIPanel panPowerupsScreen;
		public UIPanel panStarterPackScreen;
		public UIPanel panInductionScreen;
		public UIPanel panPowerupRewardScreen;
		public UIPanel panPromocodeScreen;
		public UIPanel panSettingsScreen;
		public UIPanel panCreditsScreen;
        public UIPanel panBonusVideoScreen;
		public UIPanel panStarQuestPopupScreen;
		public UIPanel panCity3IntroPopup;
		public UIPanel panTierSelectionScreen;
		public UIPanel panHUDOnlineArenaScreen;
		public UIPanel panGameOverOnlineArenaScreen;
		public UIPanel panOnlineArenaMatchMakingScreen;
		public UIPanel panQuestPreparationScreen;
		public UIPanel panOnlineArenaClaimRewardScreen;
		public UIPanel panOnlineArenaEventRewardClaimScreen;
		public UIPanel panOnlineArenaProgressScreen;
		
		public Font fontAmericanCaptain;
		public Font fontHelveticaBold;
		
		public UIAnchor leftTopAnchor;
		public UIAnchor rightBottomAnchor; 

		public AudioClip mainUIthemeClip;
		public Camera UICamera;
		
		public UISprite sprtBlackBg;
		
		#endregion
		
		#region private members

		/// <summary>
		/// Filled only by AddAllScreens in Start; panels that are not added there are never
		/// reported by CurrentActiveScreen.
		/// </summary>
		private List<UIPanel> screens = new List<UIPanel>(); 
		
		#endregion
		
		#region properties

		/// <summary>
		/// Stays 0 until SetScreenSize runs at the end of the first frame; ScreenHeight behaves the
		/// same way.
		/// </summary>
		public float ScreenWidth
		{
			get;
			private set;
		}
		
		public float ScreenHeight
		{
			get;
			private set;
		}

		/// <summary>
		/// Returns the active panel with the greatest depth. The first pass takes the first active
		/// panel in list order as a baseline, and the second replaces it only with a strictly
		/// deeper one, so ties go to the earlier entry. With active panels at depths 5, 10 and 10,
		/// the first depth-10 panel is returned.
		/// </summary>
		public UIPanel CurrentActiveScreen
		{
			get
			{
				UIPanel activeScreen = null;

				foreach (UIPanel screen in screens)
				{
					if(screen.gameObject.activeSelf)
					{
						activeScreen = screen;
						break;
					}
				}

				foreach (UIPanel screen in screens)
				{
					if(screen.gameObject.activeSelf && screen.depth > activeScreen.depth)
						activeScreen = screen;
				}

				return activeScreen;
			}
		}
		
		#endregion
		#region main methods

		void Start()
		{
            DontDestroyOnLoad(this.gameObject);
            
            if(TutorialManager.Instance.CurrentTutorialState == TutorialState.Pending)
            {
                
                Mission nextMission = RegionManager.Instance.GetFirstRegion().TutorialSeries.GetNextMission();
                
                // The tutorial mission is prepared with the default bow equipped.
                Loadout.Instance.CurrentBow = BowShop.Instance.DefaultBow;
                
                GameManager.Instance.PrepareMission(nextMission, GameType.Offline);
                // The start screen is pushed onto the window stack while the loading screen is
                // activated directly on top.
                UIWindow.PushWindow(panStartScreen);
                
                panLoadingScreen.gameObject.SetActive(true);
            }
            else
            {
                panStatusBarScreen.gameObject.SetActive(true);
                panStartScreen.gameObject.SetActive(true);
                
                AudioManager audioManager = AudioManager.Instance;
                // Audio is positioned at the UI camera before the looping theme starts.
                audioManager.SetAudioPosition(UICamera.transform.position);
                audioManager.PlayClip(mainUIthemeClip, true);
            }
			
			StartCoroutine("SetScreenSize");

			// The list is filled after the first screen has already been activated above, so the
			// property covers screens only from this point on.
			AddAllScreens();

			Messenger.MarkAsPermanent("AppReady");
			Messenger.Broadcast("AppReady");
        }
		
		void AddAllScreens()
		{
			screens.Add(panBeginMissionScreen);
			screens.Add(panGameOverScreen);
			screens.Add(panGamePauseScreen);
			screens.Add(panHUDScreen);
			screens.Add(panIAPScreen);
			screens.Add(panLevelSelectionScreen);
			screens.Add(panLevelUpPopUpScreen);
			screens.Add(panLoadingScreen);
			screens.Add(panMainMenuScreen);
			screens.Add(panRecommendationsNotMetScreen);
			screens.Add(panRefillEnergyScreen);
			screens.Add(panShopScreen);
			screens.Add(panStartScreen);
			screens.Add(panWeaponSwapScreen);
			screens.Add(panUpgradeActivatedScreen);
			screens.Add(panUpgradeScreen);
			screens.Add(panComboOffferScreen);
			screens.Add(panTrophySeriesScreen);
			screens.Add(panChatScreen);
			screens.Add(panRanOutOfArrowsScreen);
			screens.Add(panIAPPopUpScreen);
			screens.Add(panPowerupsScreen);
			screens.Add(panStarterPackScreen);
			screens.Add(panInductionScreen);
			screens.Add(panPowerupRewardScreen);
			screens.Add(panPromocodeScreen);
			screens.Add(panSettingsScreen);
			screens.Add(panCreditsScreen);
            screens.Add(panBonusVideoScreen);
            screens.Add(panStarQuestPopupScreen);
			screens.Add(panCity3IntroPopup);
			screens.Add(panTierSelectionScreen);
			screens.Add(panHUDOnlineArenaScreen);
			screens.Add(panGameOverOnlineArenaScreen);
			screens.Add(panOnlineArenaMatchMakingScreen);
			screens.Add(panQuestPreparationScreen);
			screens.Add(panOnlineArenaClaimRewardScreen);
			screens.Add(panOnlineArenaEventRewardClaimScreen);
			screens.Add(panOnlineArenaProgressScreen);
		}
		
		/// <summary>
		/// Turns off every active direct child of this object except one named "Camera", so open
		/// screens close while that child stays active.
		/// </summary>
		public void DeactivateActivatedScreen()
		{
			int childCount = transform.childCount;

			for (int i = 0; i < childCount; i++)
			{
				if(transform.GetChild(i).gameObject.activeSelf && transform.GetChild(i).gameObject.name != "Camera")
					transform.GetChild(i).gameObject.SetActive(false);
			}
		}
		#endregion
		
		#region private methods

		/// <summary>
		/// Waits for the end of the frame so the anchors are placed, then sums the absolute offsets
		/// of the two opposite corners. Anchors at x = -480 and x = 480 give a width of 960; the
		/// height is computed the same way from y.
		/// </summary>
		private System.Collections.IEnumerator SetScreenSize()
		{
			yield return new WaitForEndOfFrame();

			ScreenWidth = Mathf.Abs(leftTopAnchor.transform.localPosition.x) + 
			              Mathf.Abs(rightBottomAnchor.transform.localPosition.x);
			
			ScreenHeight = Mathf.Abs(leftTopAnchor.transform.localPosition.y) + 
			               Mathf.Abs(rightBottomAnchor.transform.localPosition.y);
		}
		
		#endregion
	}
}
