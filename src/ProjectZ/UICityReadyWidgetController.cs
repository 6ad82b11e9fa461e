/*
 * Sizes and orders the quest widgets of one city card. Start runs Init once, and Init waits until
 * the end of the frame. It then sizes the clip region, the grid cells and the four quest widgets
 * from the parent quest screen's scroll-view size, sorts the grid by widget name and resets the
 * scroll position. Region number 1 then gets renamed widgets, a subset made visible by progress
 * and player level, and a second reposition. Other regions get three series enabled, and OnDisable
 * hides those same three.
 */
namespace Cynora.ProjectZ
{
	using UnityEngine;
	using Cynora.Behaviours;
	using Cynora.Types;
	using Cynora.GUI.nGUI;
	using Cynora.Utils;
	using Cynora.ProjectZ.BobTheBuilder;
	using System.Collections;
	using System.Collections.Generic;

	public class UICityReadyWidgetController : MonoBehaviour
	{
		public UIPanel questScrollView;
		public UIGrid questGrid;
		public UIWidget wdtStarQuest;
		public UIWidget wdtChallengeQuest;
		public UIWidget wdtRegularQuest;
		public UIWidget wdtOnlineArenaQuest;

		private UIQuestScreenController questScreenController;
		string cityId;

		void Start()
		{
			StartCoroutine(Init());
		}

		IEnumerator Init()
		{

			yield return new WaitForEndOfFrame();
			questScreenController = transform.GetComponentUpInHeirarchy<UIQuestScreenController>();
			cityId = transform.GetComponentUpInHeirarchy<UICityWidgetController>().cityId;

			SetScrollViewDimensions();
			SetGridDimensions();
			SetQuestWidgetDimensions();
				
			// Alphabetic sorting orders the grid by GameObject name, so the numeric prefixes set
			// in SortQuestWidgets decide the order.
			questGrid.sorting = UIGrid.Sorting.Alphabetic;
			questGrid.repositionNow = true;
			questGrid.Reposition();

			questScrollView.GetComponent<UIScrollView>().ResetPosition();
			if (RegionManager.Instance.GetRegion(cityId).Number == 1)
			{
				SetRegionOneContraints(RegionManager.Instance.GetRegion(cityId));
				// SetRegionOneContraints renames and toggles widgets after the first reposition,
				// so the grid is repositioned again to apply the new order.
				questGrid.repositionNow = true;
				questGrid.Reposition();
			}
			else 
			{
				EnableAllQuestsSeries();
			}
		}

		void SetScrollViewDimensions()
		{
			// baseClipRegion is centre x, centre y, width and height. A 600 by 1000 parent gives a
			// 600 by 920 clip centred 40 units down.
			questScrollView.baseClipRegion = new Vector4(0.0f, -40.0f, questScreenController.parentScrollViewWidth,
				questScreenController.parentScrollViewHeight - 80.0f);
		}

		private void SetGridDimensions()
		{
			// A 600-wide parent gives cells 596 wide.
			questGrid.cellWidth = (float)questScreenController.parentScrollViewWidth - 4.0f;
		}

		private void SetQuestWidgetDimensions()
		{
			// The int cast truncates, so a cell width of 596.5 makes the widgets 596 wide.
			wdtStarQuest.width = (int)questGrid.cellWidth;
			wdtChallengeQuest.width = (int)questGrid.cellWidth;
			wdtRegularQuest.width = (int)questGrid.cellWidth;
			wdtOnlineArenaQuest.width = (int)questGrid.cellWidth;
		}

		void SetRegionOneContraints(RegionData region)
		{
			SortQuestWidgets(region);
			// If the next mission is 4, only the challenge quest shows and scrolling is off. From
			// mission 5, the star, challenge and regular quests show, and the online arena also
			// shows once the level is 3 or more.
			if (region.HuntingSeries.GetNextMission().Number < 5)
			{
				wdtChallengeQuest.gameObject.SetActive(true);
				wdtStarQuest.gameObject.SetActive(false);
				wdtRegularQuest.gameObject.SetActive(false);
				wdtOnlineArenaQuest.gameObject.SetActive(false);
				questScrollView.GetComponent<UIScrollView>().enabled = false;
				wdtChallengeQuest.GetComponent<ScrollViewDirectionSetter>().isVerticalScrollViewDisabled = true;
			}
			else
			{
				wdtChallengeQuest.gameObject.SetActive(true);
				wdtStarQuest.gameObject.SetActive(true);
				wdtRegularQuest.gameObject.SetActive(true);

				if(UnityPersistentSingleton<LevelManager>.Instance.CurrentLevel < 3)
				{
					wdtOnlineArenaQuest.gameObject.SetActive(false);
				}
				else
				{
					wdtOnlineArenaQuest.gameObject.SetActive(true);
				}

				questScrollView.GetComponent<UIScrollView>().enabled = true;
				wdtChallengeQuest.GetComponent<ScrollViewDirectionSetter>().isVerticalScrollViewDisabled = false; 
			}
		}

		void SortQuestWidgets(RegionData region)
		{
			// The online arena moves to the top only when neither clause holds, for example region
			// 1 at mission 5 with level 3. Otherwise the star quest leads.
			if ((region.Number == 1 && region.HuntingSeries.GetNextMission().Number < 5) ||
				UnityPersistentSingleton<LevelManager>.Instance.CurrentLevel < 3)
			{
				wdtStarQuest.name = "1. Star Quest";
				wdtChallengeQuest.name = "2. Challenge Quest";
				wdtRegularQuest.name = "3. Regular Quest";
				wdtOnlineArenaQuest.name = "4. Online Arena";
			}
			else
			{
				wdtOnlineArenaQuest.name = "1. Online Arena";
				wdtStarQuest.name = "2. Star Quest";
				wdtChallengeQuest.name = "3. Challenge Quest";
				wdtRegularQuest.name = "4. Regular Quest";
			}
		}

		/// <summary>
		/// The online arena widget keeps whatever state it already has.
		/// </summary>
		void EnableAllQuestsSeries()
		{
			wdtStarQuest.gameObject.SetActive(true);
			wdtChallengeQuest.gameObject.SetActive(true);
			wdtRegularQuest.gameObject.SetActive(true);
		}

		void DisableAllQuestsSeries()
		{
			wdtStarQuest.gameObject.SetActive(false);
			wdtChallengeQuest.gameObject.SetActive(false);
			wdtRegularQuest.gameObject.SetActive(false);
		}

		void OnDisable()
		{
			DisableAllQuestsSeries();
		}
	}
}
