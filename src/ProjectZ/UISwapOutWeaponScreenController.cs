using UnityEngine;
using System.Collections.Generic;
using Cynora.GUI.nGUI;
using System.Linq;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Lets the player pick one of the owned bows and make it the loadout's current bow.
	/// </summary>
	public class UISwapOutWeaponScreenController : MonoBehaviour 
	{
		private enum LevelStateLayout
		{
			AlreadyEquipped,
			Equip
		}

		#region Prefab Components

		public UILabel lbWeaponName;
		public UILabel lbCapacityValue;
		public UILabel lbPowerValue;
		public UILabel lbSightValue;
		public UILabel lbStabilityValue;
		public UIGrid gridBowComponents;
		public UISprite buttonEquip;
		public UISprite buttonCurrentelyEquipped;
		public UIAtlas atlas;
		public Font font;
		
		#endregion

		/// <summary>
		/// Currently selected bow index
		/// </summary>
		private int selectedBowIndex;

		/// <summary>
		/// List of owned bows in loadout
		/// </summary>
		private List<Bow> ownedBows;

		public UIBowWindowPreviewController uiBowWindowPreviewController;

		/// <summary>
		/// Update the button layout based on the bow in loadout
		/// </summary>
		/// <param name="bow">Bow.</param>
		public void UpdateStatelayout(Bow bow)
		{
			int bowIndex = Loadout.Instance.OwnedBows.IndexOf(bow);
			if(bowIndex >= 0)
			{
				selectedBowIndex = bowIndex;
			}

			// A bow that is neither current nor owned leaves the buttons as they were.
			if(Loadout.Instance.CurrentBow == bow)
			{
				SetLevelStateLayout(LevelStateLayout.AlreadyEquipped);	
			}
			else if(Loadout.Instance.OwnedBows.Contains(bow))
			{
				SetLevelStateLayout(LevelStateLayout.Equip);	
			}
		}
		
		private void OnEnable()
		{	
			ownedBows = Loadout.Instance.OwnedBows;
			PopulateScrollView();

			selectedBowIndex = 0;

			// Needs at least one owned bow. An empty list throws here.
			UpdateStatelayout(ownedBows[selectedBowIndex]);

			uiBowWindowPreviewController.SetLabels(lbWeaponName, lbCapacityValue, lbPowerValue, lbSightValue, lbStabilityValue);

			// Shows the grid's first entry, the first owned bow's.
			gridBowComponents.gameObject.transform.GetChild(0).GetComponent<UIWeaponShopBowSelectController>().ShowBow(true);
		}

		private void OnDisable()
		{
			DepopulateScrollView();
		}
		
		/// <summary>
		/// Adds a grid entry for each owned bow, in the owned bows' order, that shows its bow in this
		/// screen's preview.
		/// </summary>
		private void PopulateScrollView()
		{
			foreach(Bow bow in ownedBows)
			{
				UISprite uiSpriteButton = NGUITools.AddSprite(gridBowComponents.gameObject, atlas, bow.Id);
				AddComponentsToSprite(uiSpriteButton);

				UIWeaponShopBowSelectController bowSelectController = uiSpriteButton.GetComponent<UIWeaponShopBowSelectController>();
				bowSelectController.bow = bow;
				bowSelectController.uiBowWindowPreviewController = uiBowWindowPreviewController;
				bowSelectController.uiSwapOutWIndowController = this;
				bowSelectController.currentWindow = CurrentWindow.WeaponSwapWindow;
			}
			gridBowComponents.repositionNow = true;
		}
		
		/// <summary>
		/// Makes a sprite a grid entry that can be clicked, centres on click, drag-scrolls and
		/// selects a bow.
		/// </summary>
		private void AddComponentsToSprite(UISprite uiSpriteButton)
		{
			uiSpriteButton.gameObject.AddComponent<UIButton>();
			NGUITools.AddWidgetCollider(uiSpriteButton.gameObject);
			uiSpriteButton.gameObject.AddComponent<UICenterOnClick>();
			uiSpriteButton.gameObject.AddComponent<UIDragScrollView>();
			uiSpriteButton.gameObject.AddComponent<UIWeaponShopBowSelectController>();
		}

		/// <summary>
		/// Equip's the currently selected bow and set the button layout accordingly
		/// </summary>
		private void OnEquipButtonPress()
		{
			Loadout.Instance.CurrentBow = ownedBows[selectedBowIndex];

			// Runs after the assignment, so the current-bow check matches and the buttons switch
			// to the equipped layout.
			UpdateStatelayout(ownedBows[selectedBowIndex]);
		}

		/// <summary>
		/// Sets the layout of the buttons for the state.
		/// </summary>
		private void SetLevelStateLayout(LevelStateLayout levelStateLayout)
		{
			// Only one of the two buttons is ever active.
			switch(levelStateLayout)
			{
				case LevelStateLayout.AlreadyEquipped:
					buttonCurrentelyEquipped.gameObject.SetActive(true);
					buttonEquip.gameObject.SetActive(false);
					break;
				case LevelStateLayout.Equip:
					buttonCurrentelyEquipped.gameObject.SetActive(false);
					buttonEquip.gameObject.SetActive(true);
					break;
			}
		}
		
		/// <summary>
		/// Removes all bow components from the grid
		/// </summary>
		private void DepopulateScrollView()
		{
			// Destroy is deferred to the end of the frame, so childCount and the indices stay
			// stable during the loop and every child goes.
			for(int counter = 0; counter < gridBowComponents.transform.childCount; counter++)
			{
				Destroy(gridBowComponents.transform.GetChild(counter).gameObject);
			}
		}
	}
}
