/*
 * Drives the trophy-series screen shown before and after a mission in a region. A caller passes
 * the mission and screen state to SetData, which activates the object so that OnEnable runs Init
 * with those fields already set. Init fills the shared widgets, then branches to the pre-mission
 * or post-mission view. The post-mission view is a small state machine: each step starts a tween,
 * and OnAnimationComplete advances to and plays the next step until Done re-enables background
 * taps. OnDisable destroys the vibration effect and clears the icon textures, so the next
 * activation starts blank.
 */
using System.Collections.Generic;
using UnityEngine;
using Cynora.GUI.nGUI;
using Cynora.ProjectZ.BobTheBuilder;

namespace Cynora.ProjectZ
{
	public class UIRegionTrophySeriesController : MonoBehaviour
	{
		#region nested types

		private enum PostMissionAnimationState
		{
			MissionCompletedIconFadeIn,
			CheckMarkAnimation,
			NextMissionIconFadeIn,
			Done
		}
		
		public enum TrophySeriesScreenState
		{
			PreMission,
			PostMission
		}

		#endregion
		
		#region private constants
		
		private const string SECTOR_LOCALIZATION_KEY = "SECTOR";
		
		/// <summary>
		/// Keyed by region id; Init indexes it directly, so a region id missing from this table
		/// throws KeyNotFoundException.
		/// </summary>
		private static Dictionary<string, Color> BOW_CIRCLE_COLORS = new Dictionary<string, Color>()
		{
			{ "city1", new Color(207/255f, 183/255f, 0/255f) },
			{ "city2", new Color(98/255f, 132/255f, 213/255f) },
			{ "city3", new Color(100/255f, 135/255f, 47/255f) }
		};

		/// <summary>
		/// Indexed by region number minus one when a region's series is completed, so region 1 uses
		/// the first line; the strings are passed to Localization.Get as keys.
		/// </summary>
		private readonly string[] REGION_COMPLETED_TEXT = new string[] 
		{"We shall heal our wounds, collect our dead and continue fighting",
		"Organize before they rise!",
		"If you can fight, fight. Our war has just begun."};

		#endregion
		
		#region public members
		
		public UIWidget wdtRegionUnlocked;
		
		public UITexture[] txrMissionFadeOutIcons;
		public UITexture[] txrMissionFadeInIcons;
		public UITexture   txrBg;
		
		public UISprite[] sprtMissionCompleted;
		public UISprite sprtCityCircle;
		
		public UILabel[] lbSectorName;
		public UILabel lbRegionNumber;
		public UILabel lbRegionUnlocked;
		public UILabel lbMissionSpecificText;
		public UILabel lbTapToContinue;
				
		#endregion
		
		#region private members
		
		/// <summary>
		/// Current step of the post-mission sequence; ShowPostMissionScreen sets it to the first
		/// step, and only OnAnimationComplete advances it.
		/// </summary>
		private PostMissionAnimationState postMissionAnimationState;
		private QuestIconManager questIconMapper;
		private TrophySeriesScreenState screenState;
		private GameObject vibrationEffect;
		/// <summary>
		/// Cached from mission.Region in SetData and read by ShowIcons, ShowSectorNames and the
		/// circle colour lookup.
		/// </summary>
		private RegionData region;
		private Mission mission;
		
		#endregion
		
		#region main methods
		
		/// <summary>
		/// Stores the data before activating, because activation fires OnEnable and Init reads
		/// these fields. If the object is already active, Unity does not call OnEnable again, so
		/// the screen is not rebuilt.
		/// </summary>
		public void SetData(Mission mission, TrophySeriesScreenState state)
		{
			region = mission.Region;
			
			this.screenState = state;
			this.mission = mission;
			
			this.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Advances one step and plays it. Calling it again after Done keeps the state at Done and
		/// re-enables the background collider each time.
		/// </summary>
		public void OnAnimationComplete()
		{
			postMissionAnimationState = (PostMissionAnimationState)GetNextAnimationState();
			
			ShowPostMissionAnimations();
		}

		#endregion
		
		#region private methods
				
		private void OnEnable()
		{
			Init();
		}
				
		private void Init()
		{
			questIconMapper = QuestIconManager.Instance;
			
			SetFadeOutIconsAlpha();
			SetFadeInIconsAlpha();
			
			// Before a mission a background tap starts it. After one, background taps stay off until
			// the sequence reaches Done or the unlock widget is dismissed.
			txrBg.GetComponent<BoxCollider>().enabled = screenState == TrophySeriesScreenState.PreMission;
			
			lbRegionNumber.text = mission.Region.Number.ToString();
			
			ShowSectorNames();
			
			lbTapToContinue.text = lbTapToContinue.text.ToUpper();
			
			sprtCityCircle.color = BOW_CIRCLE_COLORS[region.Id];
			
			switch(screenState)
			{
				case TrophySeriesScreenState.PreMission:
					ShowPreMissionScreen();
					break;
				
				case TrophySeriesScreenState.PostMission:
					ShowPostMissionScreen();
					break;
			}
		}

		private void SetMissionSpecificText(string text)
		{
			// Wraps the uppercased text in double quotes, so "go" is shown as "GO" with the quotes
			// included.
			lbMissionSpecificText.text = "\"" + text.ToUpper() + "\"";
		}

		#region misc

		private void SetFadeOutIconsAlpha()
		{
			for(int i = 0; i < txrMissionFadeOutIcons.Length; i++)
			{
				txrMissionFadeOutIcons[i].alpha = 1;
			}
		}
		
		private void SetFadeInIconsAlpha()
		{
			for(int i = 0; i < txrMissionFadeInIcons.Length; i++)
			{
				txrMissionFadeInIcons[i].alpha = 0;
			}
		}

		#endregion
		
		#region pre mission screen methods
		
		private void ShowPreMissionScreen()
		{
			ShowIcons();

			// Mission 5 gets a larger vibration circle (170 instead of 140); the same value is
			// passed as both height and width.
			int height;
			if(mission.Number == 5)
				height = 170;
			else
				height = 140;

			SetMissionSpecificText(Localization.Get(mission.MissionSpecifics["starScreenText"] as string));

			// Mission numbers are 1-based while the icon arrays are 0-based, so mission 3
			// highlights txrMissionFadeOutIcons[2].
			ShowQuestSelectionAnimation(txrMissionFadeOutIcons[mission.Number - 1], height, height);
		}

		#endregion
		
		#region post mission screen methods
		
		private void ShowPostMissionScreen()
		{
			// A completed series shows the region's closing line; otherwise the screen quotes the
			// next mission to play.
			if(mission.Region.TrophySeries.IsCompleted)
			{
				SetMissionSpecificText(Localization.Get(REGION_COMPLETED_TEXT[mission.Region.Number-1]));
			}
			else
			{
				SetMissionSpecificText(Localization.Get(mission.Region.TrophySeries.GetNextMission().MissionSpecifics["starScreenText"] as string));
			}
				
			
			ShowIcons();
			
			// Starts the sequence at its first step; the later steps run only when
			// OnAnimationComplete is called.
			postMissionAnimationState = PostMissionAnimationState.MissionCompletedIconFadeIn;
			ShowPostMissionAnimations();
		}		
		
		/// <summary>
		/// Sets each mission slot's static icon relative to the current mission: earlier missions
		/// get the completed icon with the check mark shown at its resting position, the current
		/// one the unlocked icon, and later ones the locked icon. Slots follow the order of the
		/// series' mission list, so the icon and check arrays need at least as many entries as
		/// there are missions. For mission 3 of 5: slots 0-1 are completed, slot 2 is unlocked and
		/// slots 3-4 are locked.
		/// </summary>
		private void ShowIcons()
		{
			int index = 0;
			// One bundle reference serves all loads in the loop and is released at the end of the
			// method.
			IAssetBundleRef assetBundle = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
			
			foreach (Mission mission in region.TrophySeries.missions)
			{
				if(mission.Number < this.mission.Number)
				{
					sprtMissionCompleted[index].transform.localPosition = Vector3.zero;
					sprtMissionCompleted[index].gameObject.SetActive(true);
					txrMissionFadeOutIcons[index].mainTexture = assetBundle.LoadAsset<Texture>(questIconMapper.GetStartQuestCompletedIcon(mission));
				}
				else if(mission.Number == this.mission.Number)
				{
					sprtMissionCompleted[index].gameObject.SetActive(false);
					txrMissionFadeOutIcons[index].mainTexture = assetBundle.LoadAsset<Texture>(questIconMapper.GetStarQuestUnlockedIcon(mission));
				}
				else
				{
					sprtMissionCompleted[index].gameObject.SetActive(false);
					txrMissionFadeOutIcons[index].mainTexture = assetBundle.LoadAsset<Texture>(questIconMapper.GetStarQuestLockedIcon(mission));
				}

				index++;
			}

			Wendy.Instance.ReleaseAssetBundleRef(assetBundle);
		}

		/// <summary>
		/// Each region owns five sectors, numbered continuously across regions with a letter
		/// suffix. For region 2 and i = 0: the letter code is 5*1 + 65 + 0 = 70 ('F') and the
		/// sector number is 5*1 + 0 + 1 = 6, giving the uppercased localized sector word followed
		/// by " 6F".
		/// </summary>
		private void ShowSectorNames()
		{
			for (int i = 0; i < lbSectorName.Length; i++)
			{
				int asciiEquialent = 5*(region.Number-1) + 65 + i;	// ASCII for 'A' = 65
				int sectorNumber = 5*(region.Number-1) + i + 1;

				lbSectorName[i].text = Localization.Get(SECTOR_LOCALIZATION_KEY).ToUpper() + " " + sectorNumber + (char)asciiEquialent;
			}
		}
		
		private int GetNextAnimationState()
		{
			// Pre-increments the field itself, then clamps the cast value to 3 (Done). From Done
			// the field briefly holds 4, until the caller assigns the clamped 3 back.
			int state = (int)++postMissionAnimationState;
			state = Mathf.Min(state, 3);

			return state;
		}

		private void ShowPostMissionAnimations()
		{	
			IAssetBundleRef assetBundle = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);

			switch(postMissionAnimationState)
			{
				case PostMissionAnimationState.MissionCompletedIconFadeIn:
					// The fade-in layer gets the completed icon and cross-fades over the unlocked
					// icon on the fade-out layer in the same slot.
					txrMissionFadeInIcons[mission.Number-1].mainTexture = assetBundle.LoadAsset<Texture>(questIconMapper.GetStartQuestCompletedIcon(mission));
					
					FadeOutIcon(txrMissionFadeOutIcons[mission.Number - 1]);
					
					FadeInIcon(txrMissionFadeInIcons[mission.Number - 1]);
					
					break;
				
				case PostMissionAnimationState.CheckMarkAnimation:
					
					// ShowIcons hid this sprite for the current mission; the check-mark tween now
					// activates it and plays it.
					ShowCheckMarkAnimtion(sprtMissionCompleted[mission.Number-1]);
					
					break;
				
				case PostMissionAnimationState.NextMissionIconFadeIn:

					if(!mission.Region.TrophySeries.IsCompleted)
					{
						// Index mission.Number is the 0-based slot of the next mission, so after
						// mission 2 the icon in slot 2 (mission 3) fades in.
						txrMissionFadeInIcons[mission.Number].mainTexture = assetBundle.LoadAsset<Texture>(questIconMapper.GetStarQuestUnlockedIcon(mission.Region.TrophySeries.GetNextMission()));
						
						FadeInIcon(txrMissionFadeInIcons[mission.Number]);
					}
					else
					{
						// With the series completed, region 3 goes straight to the level selection
						// view; other regions show the unlock widget after a short delay.
						if(this.mission.Region.Number == 3)
							OnViewButtonPress();
						else
							StartCoroutine("ShowRegionUnlockedWidget");
                    }	
					
					break;
				
				case PostMissionAnimationState.Done:
					txrBg.GetComponent<BoxCollider>().enabled = true;
					break;
			}

			Wendy.Instance.ReleaseAssetBundleRef(assetBundle);
		}

		/// <summary>
		/// Waits 0.2 seconds before showing the unlock widget, then fills its text with the last
		/// unlocked region's number through a localized format string.
		/// </summary>
		private System.Collections.IEnumerator ShowRegionUnlockedWidget()
		{
			yield return new WaitForSeconds(0.2f);

			wdtRegionUnlocked.gameObject.SetActive(true);
			lbRegionUnlocked.text = string.Format(Localization.Get(LocalizationKeys.CITY_UNLOCKED_KEY), RegionManager.Instance.GetLastUnlockedRegion().Number);
		}
		#endregion
		
		#region animations - fade, checkmark, circle vibrate
		
		/// <summary>
		/// Both fade helpers reuse the icon's single TweenAlpha, overwriting from and to before
		/// playing forward, so one component serves either direction.
		/// </summary>
		private void FadeOutIcon(UITexture txrMissionIcon)
		{
			TweenAlpha alphaFadeOut = txrMissionIcon.GetComponent<TweenAlpha>();

			alphaFadeOut.from = 1;
			alphaFadeOut.to = 0;

			alphaFadeOut.PlayForward();
		}

		private void FadeInIcon(UITexture txrMissionIcon)
		{
			TweenAlpha alphaFadeIn = txrMissionIcon.GetComponent<TweenAlpha>();

			alphaFadeIn.from = 0;
			alphaFadeIn.to = 1;

			alphaFadeIn.PlayForward();
		}
		
		private void ShowCheckMarkAnimtion(UISprite sprite)
		{
			TweenPosition checkMarkTween = sprite.GetComponent<TweenPosition>();

			// Resetting first lets the check mark replay from its starting position even if its
			// tween has run before.
			checkMarkTween.ResetToBeginning();
			checkMarkTween.gameObject.SetActive(true);

			checkMarkTween.PlayForward();
		}
		
		private void ShowQuestSelectionAnimation(UITexture txrIcon, int height, int width)
		{
			// The effect is parented to the icon's parent and kept in a field so that OnDisable
			// can destroy it.
			vibrationEffect = UIHelpers.AddCircularVibrarionAnimation(txrIcon.transform.parent, height, width);
		}

		#endregion
		
		#region event methods

		/// <summary>
		/// On a background tap before a mission, the screen hides and the mission is prepared
		/// offline. After a mission, region 1 mission 1 opens a popup and every other mission
		/// returns to level selection.
		/// </summary>
		void OnClick()
		{
			if(screenState == TrophySeriesScreenState.PreMission)
			{
				this.gameObject.SetActive(false);
				GameManager.Instance.PrepareMission(mission, GameType.Offline);
			}
			else
			{
				if(mission.Region.Number == 1 && mission.Number == 1)
				{
					UIRootController.Instance.panCity3IntroPopup.gameObject.SetActive(true);
					this.gameObject.SetActive(false);
				}
				else
				{
					this.gameObject.SetActive(false);
					UIRootController.Instance.panLevelSelectionScreen.gameObject.SetActive(true);
				}
			}
		}

		void OnContinueButtonPress()
		{
			// Dismissing the unlock widget restores background taps so the player can leave the
			// screen.
			wdtRegionUnlocked.gameObject.SetActive(false);
			txrBg.GetComponent<BoxCollider>().enabled = true;
		}

		void OnViewButtonPress()
		{
			wdtRegionUnlocked.gameObject.SetActive(false);
			this.gameObject.SetActive(false);
			// The quest screen's city is set before the screen is activated.
			UIRootController.Instance.panLevelSelectionScreen.GetComponent<UIQuestScreenController>().SetCity(RegionManager.Instance.GetLastUnlockedRegion());
			UIRootController.Instance.panLevelSelectionScreen.gameObject.SetActive(true);
		}
		
		#endregion

		void OnDisable()
		{
			Destroy(vibrationEffect);

			// Clearing the textures means each activation reloads them from the asset bundle in
			// ShowIcons.
			foreach(UITexture fadeIn in txrMissionFadeInIcons)
				fadeIn.mainTexture = null;

			foreach(UITexture fadeOut in txrMissionFadeOutIcons)
				fadeOut.mainTexture = null;
		}
		
		#endregion
	}
}
