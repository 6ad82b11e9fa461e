/*
 * Sets up the first region's three series containers each time the object is enabled, choosing a
 * layout from the tutorial state and the number of the next hunting mission. Init hides all three
 * containers, then one of three Handle methods renames them so the alphabetic UIGrid sort puts
 * them in the wanted order, turns their children on or off, and restores full alpha. During the
 * tutorial, WalkThroughTutorial also opens the chat screen and adds ring or vibration effects. The
 * chat flags stop a chat from reopening on every enable, and OnDisable removes the tap
 * instructions and the last stored effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.GUI.nGUI;


namespace Cynora.ProjectZ
{
	public class UIRegionOneConstaintsController : MonoBehaviour
	{	
		public UIScrollView panHorizontalScrollView;
		public UIScrollView panVerticalScrollView;

		public UIWidget wdtTrophySeries;
		public UIWidget wdtHuntingSeries;
		public UIWidget wdtContractKillingSeries;

		public UIWidget wdtInstProtectPete;
		public UIWidget wdtInstTapIcons;
		public UIWidget wdtRecommendedGearTutorialButton;
		public UIWidget wdtPlayBtn;

		public UILabel lbInst;

		public GameObject prefabRingEffect;

		/// <summary>
		/// Awake resets the three chat flags once per component lifetime, so each chat opens at
		/// most once while the component exists, however often it is re-enabled.
		/// </summary>
		private bool isPeteChatShown;
		private bool isScientistChatShown;
		private bool isGeneratorChatShwon;
		private bool isRecommededGearInstShown;

		private static string UNLOCK_TROPHY_SERIES_INST = string.Empty;
		private static string UNLOCK_NEXT_REGION_INST = "Complete star quests to unlock more cities";
		private GameObject wdtVibrationEffect;

		void Awake()
		{
			isPeteChatShown=false;
			isScientistChatShown = false;
			isGeneratorChatShwon = false;
		}

		void OnEnable()
		{
			Init();
		}

		private void Init()
		{	
			// The containers stay invisible until one of the Handle methods has renamed them,
			// queued a grid reposition and set alpha back to 1.
			wdtHuntingSeries.alpha = 0f;
			wdtContractKillingSeries.alpha = 0f;
			wdtTrophySeries.alpha = 0f;

			// An unfinished tutorial takes priority. Otherwise the next hunting mission number
			// decides: 3 takes the pre-trophy layout, 5 takes the post-trophy layout and opens the
			// generator chat once, and 7 takes the post-trophy layout with no chat.
			if(TutorialManager.Instance.CurrentTutorialState!=TutorialState.Done)
			{
				WalkThroughTutorial();
				lbInst.text = UNLOCK_TROPHY_SERIES_INST;
			}		
			else if(RegionManager.Instance.GetFirstRegion ().HuntingSeries.GetNextMission().Number<5)
			{
				HandleConstraintsBeforeTrophySeriesActivation();
				lbInst.text = UNLOCK_TROPHY_SERIES_INST;
			}
			else
			{
				HandleConstaintsAfterTrophySeriesActivation();			
				lbInst.text = UNLOCK_NEXT_REGION_INST;

				if(RegionManager.Instance.GetFirstRegion ().HuntingSeries.GetNextMission().Number==5)
				{
					if(!isGeneratorChatShwon)
					{
						UIRootController.Instance.panChatScreen.gameObject.SetActive(true);
					}
					isGeneratorChatShwon=true;
				}
			}			
		}

		private void WalkThroughTutorial()
		{	
			HandleConstraintsDuringTutorial();
			if(TutorialManager.Instance.CurrentTutorialState == TutorialState.BuyWeapon)
			{
				if(!isPeteChatShown)
				{
					UIRootController.Instance.panChatScreen.gameObject.SetActive(true);
				}
				wdtInstProtectPete.gameObject.SetActive(true);
				StartCoroutine("ShowPlayBtnAnimation");
				isPeteChatShown = true;
			}
			else if(TutorialManager.Instance.CurrentTutorialState == TutorialState.RecommendeGearIntro)
			{	
				if(!isScientistChatShown)
				{
					UIRootController.Instance.panChatScreen.gameObject.SetActive(true);
				}
				if(!isRecommededGearInstShown)
				{				
					// The ring is parented to the gear button so it appears over that button; once
					// OnRecommendedGearButtonPress has set isRecommededGearInstShown, later
					// enables in this state skip both the ring and the tap hint.
					wdtVibrationEffect = NGUITools.AddChild(wdtRecommendedGearTutorialButton.gameObject, prefabRingEffect);	
					wdtInstTapIcons.gameObject.SetActive(true);
				}
				isScientistChatShown = true;
			}
			else if(TutorialManager.Instance.CurrentTutorialState == TutorialState.UprgradeIntro)
			{
				// Starting the coroutine by name means it can also be stopped by that string.
				StartCoroutine("ClickRecommendedGear");
			}
		}

		private void HandleConstraintsDuringTutorial()
		{	
			// The tutorial hides the contents of the trophy and contract containers and leaves
			// only hunting populated.
			DisableWidgetChildren(wdtTrophySeries.gameObject);
			DisableWidgetChildren(wdtContractKillingSeries.gameObject);

			// With a shared prefix, the alphabetic sort orders the containers by the digit:
			// Hunting, Trophy, Contract.
			wdtHuntingSeries.name = "Container - 1. Hunting Series";
			wdtTrophySeries.name="Container - 2. Trophy Series";
			wdtContractKillingSeries.name= "Container - 3. Contract Killing Series";					

			// GetComponentInChildren searches this object and its active descendants and returns
			// the first match.
			GetComponentInChildren<UIScrollView>().enabled  =false;
			GetComponentInChildren<UIGrid>().sorting  = UIGrid.Sorting.Alphabetic;
			GetComponentInChildren<UIGrid>().repositionNow = true;

			wdtHuntingSeries.alpha = 1f;
			wdtContractKillingSeries.alpha = 1f;
			wdtTrophySeries.alpha = 1f;
		}

		private void HandleConstraintsBeforeTrophySeriesActivation()
		{
			EnableWidgetChildren(wdtContractKillingSeries.gameObject);
			DisableWidgetChildren(wdtTrophySeries.gameObject);
			
			// Sorting these names alphabetically gives Hunting, Contract, Trophy.
			wdtHuntingSeries.name = "1. Hunting Series";
			wdtContractKillingSeries.name = "2. Contract Killing Series";
			wdtTrophySeries.name = "3. Trophy Series";

			GetComponentInChildren<UIScrollView>().enabled  =false;
			GetComponentInChildren<UIGrid>().sorting  = UIGrid.Sorting.Alphabetic;
			GetComponentInChildren<UIGrid>().repositionNow = true;

			wdtHuntingSeries.alpha = 1f;
			wdtContractKillingSeries.alpha = 1f;
			wdtTrophySeries.alpha = 1f;
		}

		private void HandleConstaintsAfterTrophySeriesActivation()
		{
			EnableWidgetChildren(wdtContractKillingSeries.gameObject);
			EnableWidgetChildren(wdtTrophySeries.gameObject);
			
			// The trophy container moves to the front, and vertical scrolling is re-allowed on all
			// three containers.
			wdtTrophySeries.name = "1. Trophy Series";
			wdtHuntingSeries.name = "2. Hunting Series";
			wdtContractKillingSeries.name = "3. Contract Killing Series";

			GetComponentInChildren<UIGrid>().sorting  = UIGrid.Sorting.Alphabetic;
			GetComponentInChildren<UIGrid>().repositionNow = true;

			wdtHuntingSeries.alpha = 1f;
			wdtContractKillingSeries.alpha = 1f;
			wdtTrophySeries.alpha = 1f;

			wdtTrophySeries.GetComponent<ScrollViewDirectionSetter>().isVerticalScrollViewDisabled = false;
			wdtContractKillingSeries.GetComponent<ScrollViewDirectionSetter>().isVerticalScrollViewDisabled = false;
			wdtHuntingSeries.GetComponent<ScrollViewDirectionSetter>().isVerticalScrollViewDisabled = false;

			// Setting enabled to false on an active behaviour runs OnDisable at once, which hides
			// the tap icons and destroys the stored effect. A later re-enable runs Init again.
			enabled = false; //So that the widgets are not re arranged on every update.
		}

		private IEnumerator ShowPlayBtnAnimation()
		{
			yield return new WaitForSeconds(1f);
			wdtVibrationEffect = UIHelpers.AddRectangularVibrationAnimation(wdtPlayBtn.transform,50,215);
		}	

		private IEnumerator ClickRecommendedGear()
		{
			yield return new WaitForSeconds(0.5f);
			// After the half-second wait, the coroutine attaches the ring and sends OnClick to the
			// button, but only while the hint reports that the recommended value is not yet met.
			UIRecommendedGearHint gearHint = wdtRecommendedGearTutorialButton.GetComponent<UIRecommendedGearHint>();
			if(!gearHint.isRecommendedValueSatisfied)
			{
				wdtVibrationEffect = NGUITools.AddChild(wdtRecommendedGearTutorialButton.gameObject, prefabRingEffect);
				wdtRecommendedGearTutorialButton.SendMessage("OnClick");
			}
		}
		
		/// <summary>
		/// Only direct children are switched off; the child count is read once before the loop.
		/// </summary>
		private void DisableWidgetChildren(GameObject wdtParent)
		{
			int childCount = wdtParent.transform.childCount;
			for(int count=0;count<childCount;count++)
			{
				wdtParent.transform.GetChild(count).gameObject.SetActive(false);
			}
		}

		private void EnableWidgetChildren(GameObject wdtParent)
		{
			int childCount = wdtParent.transform.childCount;
			for(int count=0;count<childCount;count++)
			{
				wdtParent.transform.GetChild(count).gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Only in the RecommendeGearIntro state does a press record that the instruction was seen
		/// and hide the tap icons.
		/// </summary>
		void OnRecommendedGearButtonPress()
		{
			if(TutorialManager.Instance.CurrentTutorialState == TutorialState.RecommendeGearIntro)
			{
				isRecommededGearInstShown = true;
				wdtInstTapIcons.gameObject.SetActive(false);
			}
		}

		void OnDisable()
		{	
			wdtInstTapIcons.gameObject.SetActive(false);
			Destroy(wdtVibrationEffect);			
		}
	}
}
