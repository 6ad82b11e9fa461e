/*
 * Builds a grid of buttons, one for each combo pack the player has not bought yet, each as wide as
 * the UI camera. On enable it caches the root controller, the UI camera and the IAP manager. It
 * asks the store to refresh when the last refresh is more than a day old, then clears the grid and
 * adds the buttons. Each button sends OnViewDetailsButtonPress to the IAP screen.
 */
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.IAP;
using UnityEngine;
using System;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// UI combo pack loader.
	/// Purpose of this script is to load combo packs.
	/// </summary>
	public class UIComboPackLoader : MonoBehaviour {

		public GameObject comboPackButtonPrefab;
		public UIGrid grdParent;
		private UIRootController uiRootController;
		private Camera uiCamera;
		IAPManager IAPInstance;

		void OnEnable ()
		{
			Init ();
		}


		private void Init()
		{
			uiRootController = UnityPersistentSingleton<UIRootController>.Instance;
			// Needs an object tagged UICamera; its pixel width sets both the grid cell width and
			// the width of each button.
			uiCamera = GameObject.FindGameObjectWithTag ("UICamera").GetComponent <Camera>();
			IAPInstance = UnityPersistentSingleton<IAPManager>.Instance;
			grdParent.cellWidth = uiCamera.pixelWidth;

			// A refresh 30 hours ago gives 1.25 days and triggers RefreshAssets; one 20 hours ago
			// does not. The pack list is read right after this either way.
			if ((DateTime.Now - IAPInstance.Store.LastRefreshTime).TotalDays > 1)
			{
				IAPInstance.Store.RefreshAssets ();
			}

			LoadComboPackages ();
			grdParent.repositionNow = true;
		}



		
		private void LoadComboPackages()
		{
			List<ComboPack> comboPacks = IAPInstance.Assets.ComboPacks;
			// Earlier buttons are removed first, so enabling the loader again does not duplicate
			// them.
			grdParent.transform.DeleteAllChildren ();
			grdParent.Reposition ();
			foreach (ComboPack comboPack in comboPacks) {
				// Packs that HasBeenPurchased reports as bought get no button.
				if (!UnityPersistentSingleton<IAPManager>.Instance.HasBeenPurchased (comboPack)) {
					AddComboPackItem(comboPack);
				}
			}
		}


		private void AddComboPackItem(ComboPack comboPack)
		{
			GameObject objGrdChild = NGUITools.AddChild(grdParent.gameObject,comboPackButtonPrefab);
			objGrdChild.GetComponent
				<UIWidget>().width=uiCamera.pixelWidth;
			// Setting name through the component renames the whole button GameObject to the
			// product identifier.
			objGrdChild.GetComponent<UIWidget>().name=comboPack.ProductIdentifier;
			objGrdChild.GetComponent<UIButtonMessage>().target = uiRootController.panIAPScreen.gameObject;
			objGrdChild.GetComponent<UIButtonMessage>().functionName = "OnViewDetailsButtonPress";
			
			UILabel lbTitle=objGrdChild.transform.FindChild("Label - Name").GetComponent<UILabel>();
			lbTitle.text=comboPack.Title.ToString();
		}
	}
}
