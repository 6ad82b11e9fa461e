/*
 * Drives a bow selection screen that runs in one of three modes: the whole shop catalogue, the
 * player's owned bows, or a single bow given through SetBow. On enable it rebuilds the grid with
 * one button per bow and then selects a bow by sending OnClick to its button, whose
 * UIButtonMessage targets this object. OnBowButtonPress handles a pressed button, and
 * UpdateStatelayout with SetLevelStateLayout then shows the equip, already-equipped or purchase
 * controls. Purchase handlers buy straight away during the buy-weapon tutorial, ask for
 * confirmation otherwise, and open the in-app purchase popup when funds are short. selectedBow is
 * the state every handler acts on, and OnDisable undoes the tutorial's collider and hint changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.GUI.nGUI;
using Cynora.Persistence;
using Cynora.ProjectZ.BobTheBuilder;

namespace Cynora.ProjectZ
{
	public class UIShopScreenController : MonoBehaviour
	{
		private const string EQUIP_INSTRUCTION = "Click to equip weapon";

		/// <summary>
		/// Set by the caller before the screen is enabled; Init treats any value other than
		/// Inventory or ShowCase as Shop.
		/// </summary>
		public BowInfoScreenType bowInfoScreenType;
		public UIGrid grdBow;
		public GameObject wdtBow;
		public GameObject prefabBackBtnVibrationEffect; 
		
		public UILabel lbCapacityValue;
		public UILabel lbPowerValue;
		public UILabel lbSightValue;
		public UILabel lbStabilityValue;
		public UILabel lbGoldValue;
		public UILabel lbCashValue;
		public UILabel lbBuyInst;
		public UILabel lbOr;
		public UILabel lbBowMaxPower;
		
		public UIWidget buttonPurchaseByGold;
		public UIWidget buttonPurchaseByCash;
		public UIWidget wdtBackButton;
		public UIWidget wdtBuyWeaponInst;
		public UIWidget wdtBackInst;
		public UIWidget wdtEquipInst;
		public UISprite buttonEquip;
		public UISprite buttonCurrentelyEquipped;
		public UISprite sprtYellowOutline;
		public UITexture bowModelTexture;
		public UITexture txrFadeOutBg;
		public UITexture txrStatusBarFadeOutBg;
		public UITexture txrFadeOutScrollBar;
		public UIBowWindowPreviewController uiBowWindowPreviewController;

		/// <summary>
		/// Which set of action buttons SetLevelStateLayout shows for the selected bow.
		/// </summary>
		private enum LevelStateLayout
		{
			AlreadyEquipped,
			Equip,
			Purchase
		}
		
		/// <summary>
		/// Bow that every purchase and equip handler acts on; SetBow sets it for the showcase mode,
		/// and each bow button press replaces it.
		/// </summary>
		private Bow selectedBow;
		/// <summary>
		/// When set, the shop preselects this bow instead of the equipped one; OnDisable clears it,
		/// so it affects a single opening.
		/// </summary>
		private Bow recommendedBow;
		/// <summary>
		/// Label colour for the highlighted grid entry; all other entries are reset to white.
		/// </summary>
		private static Color SELECTED_COMPONENT_COLOR = new Color(0.8f, 0.709803939f , 0f);
		
		/// <summary>
		/// Pulsing highlights added during the buy-weapon tutorial, kept so they can be destroyed
		/// as the walkthrough moves on.
		/// </summary>
		private GameObject wdtVibrationEffectPurchaseBtn;
		private GameObject wdtVibrationEffectEquipBtn;
		private GameObject wdtVibrationEffectBackBtn;

		public void SetBow(Bow bow)
		{
			selectedBow = bow;
		}
		
		/// <summary>
		/// Takes the first bow in shop order whose RegionId matches and leaves recommendedBow
		/// unchanged when none does; call it before enabling the screen to change the initial
		/// selection.
		/// </summary>
		public void SetBowWithRegionId(string regionId)
		{
			List<Bow> bows = BowShop.Instance.GetAllBows();
			foreach (Bow bow in bows) 
			{
				if (bow.RegionId == regionId) 
				{
					recommendedBow = bow;
					break;
				}
			}
		}
		
		void Awake()
		{
		}

		void OnEnable()
		{
			Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.BowShopScreen.FriendlyName);
			// Subscribed here and removed in OnDisable, so repeated enables don't stack handlers.
			grdBow.GetComponent<UICenterOnChild>().onCenter += OnCenterOnChild;
			Init();
		}

		private void Init()
		{
			uiBowWindowPreviewController.SetLabels(null, lbCapacityValue, lbPowerValue, lbSightValue, lbStabilityValue);

			if(bowInfoScreenType != BowInfoScreenType.Inventory && bowInfoScreenType != BowInfoScreenType.ShowCase)
				bowInfoScreenType = BowInfoScreenType.Shop;
			
			PopulateBowScrollView();

			sprtYellowOutline.gameObject.SetActive(true);
			
			// Runs after the grid is built, so the walkthrough can switch colliders on the freshly
			// created buttons.
			if(TutorialManager.Instance.CurrentTutorialState.Equals(TutorialState.BuyWeapon))
				WalkThroughBowPurchase();
		}
		
		private void PopulateBowScrollView()
		{
			if(bowInfoScreenType == BowInfoScreenType.Shop)
				PopulateScrollViewForBowShop();
			else if(bowInfoScreenType == BowInfoScreenType.Inventory)
				PopulateScrollViewForInventory();
			else
				PopulateScrollViewForShowCase();
		}
		
		private void PopulateScrollViewForBowShop()
		{
			List<Bow> bows = BowShop.Instance.GetAllBows();
			
			// Removes buttons left from a previous opening before rebuilding.
			TransformExtensions.DeleteAllChildren(grdBow.transform);
			
			foreach (Bow bow in bows)
			{
				InstantiateBowButton(bow);
			}
			
			grdBow.repositionNow = true;

			// With a bow equipped, selection waits for SelectDefaultBow; with nothing equipped and
			// no recommended bow, the first button is clicked at once; with only a recommended
			// bow, no button is selected here.
			if(Loadout.Instance.CurrentBow != null)
				StartCoroutine(SelectDefaultBow());
			else if (recommendedBow == null)
				grdBow.transform.GetChild(0).SendMessage("OnClick");
		}
		
		/// <summary>
		/// Waits one frame, then clicks the button for the recommended bow if there is one,
		/// otherwise the equipped bow; buttons are matched by the Id stored in UIBowHint, and if no
		/// Id matches nothing is selected.
		/// </summary>
		IEnumerator SelectDefaultBow()
		{
			Bow currentBow = Loadout.Instance.CurrentBow;			
			
			yield return null;

			if(recommendedBow == null)
			{
				for(int i = 0; i < grdBow.transform.childCount; i++)
				{
					if(grdBow.transform.GetChild(i).GetComponent<UIBowHint>().Id == currentBow.Id)
					{
						grdBow.transform.GetChild(i).SendMessage("OnClick");
						break;
					}
				}
			}
			else
			{
				for(int i = 0; i < grdBow.transform.childCount; i++)
				{
					if(grdBow.transform.GetChild(i).GetComponent<UIBowHint>().Id == recommendedBow.Id)
					{
						grdBow.transform.GetChild(i).SendMessage("OnClick");
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Lists owned bows only and selects the first, so the loadout must own at least one bow
		/// for GetChild(0) to find a child.
		/// </summary>
		private void PopulateScrollViewForInventory()
		{
			List<Bow> bows = Loadout.Instance.OwnedBows;
			
			TransformExtensions.DeleteAllChildren(grdBow.transform);
			
			foreach (Bow bow in bows)
			{
				InstantiateBowButton(bow);
			}
			
			grdBow.repositionNow = true;
			grdBow.transform.GetChild(0).SendMessage("OnClick");
		}
		
		/// <summary>
		/// Shows only the bow passed to SetBow, so SetBow must be called before enabling in
		/// ShowCase mode.
		/// </summary>
		private void PopulateScrollViewForShowCase()
		{
			TransformExtensions.DeleteAllChildren(grdBow.transform);
			
			GameObject bowObj = InstantiateBowButton(selectedBow);
			
			grdBow.repositionNow = true;
			bowObj.SendMessage("OnClick");
		}
		
		private void ChangeSelectedComponenetLabelColor(GameObject component)
		{
			for(int i = 0; i < grdBow.transform.childCount; i++)
			{
				UILabel label = grdBow.transform.GetChild(i).GetComponentInChildren<UILabel>();
				label.color = Color.white;
			}
			
			component.GetComponentInChildren<UILabel>().color = SELECTED_COMPONENT_COLOR;
		}

		/// <summary>
		/// The Id stored in UIBowHint is what later lookups use to map a button back to its bow.
		/// </summary>
		private GameObject InstantiateBowButton(Bow bow)
		{
			GameObject bowObj = NGUITools.AddChild(grdBow.gameObject, wdtBow);
			
			UILabel lbLevelName = bowObj.GetComponentInChildren<UILabel>();
			lbLevelName.text = Localization.Get(bow.Name).ToUpper();

			bowObj.GetComponent<UIButtonMessage>().target = gameObject;
			
			UIBowHint uiBowHint = bowObj.GetComponent<UIBowHint>();
			uiBowHint.Id = bow.Id;

			// The bundle reference is released as soon as the texture is loaded, the same pattern
			// UpdateStatelayout uses.
			var assetBundleRef = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
			uiBowHint.txrModel = assetBundleRef.LoadAsset<Texture>(bow.ModelImagePath);
			Wendy.Instance.ReleaseAssetBundleRef(assetBundleRef);

			RegionData region = RegionManager.Instance.GetRegion(bow.RegionId);

			// Children are found by their exact names in the prefab, so renaming them breaks these
			// lookups.
			UILabel lbRegionNumber = bowObj.transform.FindChildRecursively("Label - Region Number").GetComponent<UILabel>();
			lbRegionNumber.text = region.Number.ToString();

			UISprite sprtYellowCircle = bowObj.transform.FindChildRecursively("Sprite - Yellow Circle").GetComponent<UISprite>();
			sprtYellowCircle.color = UICityIndicatorColorManager.GetCityColor(region.Id);

			return bowObj;
		}
		
		/// <summary>
		/// A persistent flag ensures the tutorial's cash deposit is made once across sessions, not
		/// on each visit. With no bow equipped, every collider on the shop, status bar and grid is
		/// disabled and only the equip or buy-by-cash button is re-enabled and highlighted, leaving
		/// a single possible action; otherwise only the back hint is shown.
		/// </summary>
		private void WalkThroughBowPurchase()
		{
			var store = PersistentStoreFactory.GetPersistentStore();
			
			if(!store.HasKey("Bow Purchase Amount Deposited"))
			{
				Wallet.Instance.DepositCash(selectedBow.Cost.Cash, false);
				store.SetBool("Bow Purchase Amount Deposited", true);
			}
			
			if(Loadout.Instance.CurrentBow == null)
			{
				UIRootController.Instance.panShopScreen.transform.DisableBoxCollidetsInChildren();
				UIRootController.Instance.panStatusBarScreen.transform.DisableBoxCollidetsInChildren();
				grdBow.transform.DisableBoxCollidetsInChildren();

				if(Loadout.Instance.OwnedBows.Contains(selectedBow))					
				{
					buttonEquip.GetComponent<BoxCollider>().enabled = true;
					wdtVibrationEffectEquipBtn = UIHelpers.AddRectangularVibrationAnimation(buttonEquip.transform, 80, 190);											
				}
				else
				{
					wdtBuyWeaponInst.gameObject.SetActive(true);
					buttonPurchaseByCash.GetComponent<BoxCollider>().enabled = true;
					wdtVibrationEffectPurchaseBtn = UIHelpers.AddRectangularVibrationAnimation(buttonPurchaseByCash.transform, 80, 190);					
				}
			}
			else
			{
				wdtBackInst.gameObject.SetActive(true);
			}
		}
		
		/// <summary>
		/// Resolves the pressed button's stored Id through BowShop in every mode, refreshes the
		/// action buttons and stats, highlights the label and shows the bow's maximum power.
		/// </summary>
		private void OnBowButtonPress(GameObject bowButton)
		{			
			string id = bowButton.GetComponent<UIBowHint>().Id;
			
			selectedBow = BowShop.Instance.GetBow(id);

			UpdateStatelayout(selectedBow);
			
			ChangeSelectedComponenetLabelColor(bowButton);

			lbBowMaxPower.text = Localization.Get("MAX") + ": " + selectedBow.Power.Maximum.ToString();
		}
		
		/// <summary>
		/// When gold can't cover the price, the popup is given the full gold cost as the amount
		/// required; otherwise a confirmation opens and OnAlertViewButtonClickGold completes the
		/// buy.
		/// </summary>
		private void OnPurchaseByGoldButtonPress()
		{
			if (PurchaseableManager.Instance.CanPurchase(selectedBow.Purchaseable, PurchaseCurrency.Gold)) 
			{
				UnityPersistentSingleton<Cynora.GUI.AlertView.AlertView>.Instance.Init(
					Localization.Get("Confirm Purchase?"),
					OnAlertViewButtonClickGold,
					Localization.Get("No"), 
					Localization.Get("Yes")
				);
			}
			else
			{
				UIRootController.Instance.panIAPPopUpScreen.GetComponent<UIIAPPopUpScreenController>().SetAmountRequired(System.Convert.ToInt32(selectedBow.Cost.Gold), PurchaseCurrency.Gold);
				UIRootController.Instance.panIAPPopUpScreen.gameObject.SetActive(true);
			}
		}
		
		
		private void OnPurchaseByCashButtonPress()
		{			
			if (PurchaseableManager.Instance.CanPurchase(selectedBow.Purchaseable, PurchaseCurrency.Cash))
			{
				// In the tutorial the purchase skips confirmation and moves the walkthrough to the
				// equip step, replacing the buy button's pulse with one on the equip button.
				if(TutorialManager.Instance.CurrentTutorialState.Equals(TutorialState.BuyWeapon))									
				{
					BowShop.Instance.PurchaseBow(selectedBow, PurchaseCurrency.Cash);
					UpdateStatelayout(selectedBow);						
					Destroy(wdtVibrationEffectPurchaseBtn.gameObject);	
					
					wdtBuyWeaponInst.gameObject.SetActive(false);
					wdtEquipInst.gameObject.SetActive(true);
										
					buttonEquip.GetComponent<BoxCollider>().enabled = true;					
					wdtVibrationEffectEquipBtn = UIHelpers.AddRectangularVibrationAnimation(buttonEquip.transform, 80, 190);						
					
					// Same broadcasts as the confirmed path in OnAlertViewButtonClickCash.
					Messenger.Broadcast<string>("WeaponBought", selectedBow.Id);
					Messenger.Broadcast<string, uint>("CashSpent", "Bow", selectedBow.Cost.Cash);
				}
				else
				{
					UnityPersistentSingleton<Cynora.GUI.AlertView.AlertView>.Instance.Init(
						Localization.Get("Confirm Purchase?"),
						OnAlertViewButtonClickCash,
						Localization.Get("NO"), 
						Localization.Get("YES")
					);
				}
			}
			else
			{
				UIRootController.Instance.panIAPPopUpScreen.GetComponent<UIIAPPopUpScreenController>().SetAmountRequired(System.Convert.ToInt32(selectedBow.Cost.Cash), PurchaseCurrency.Cash);
				UIRootController.Instance.panIAPPopUpScreen.gameObject.SetActive(true);
			}
		}
		
		/// <summary>
		/// Only buttonIndex 1 completes the purchase; any other index does nothing.
		/// </summary>
		private void OnAlertViewButtonClickCash(int buttonIndex)
		{
			if(buttonIndex == 1)
			{
				BowShop.Instance.PurchaseBow(selectedBow, PurchaseCurrency.Cash);
				UpdateStatelayout(selectedBow);
				Messenger.Broadcast<string>("WeaponBought", selectedBow.Id);
				Messenger.Broadcast<string, uint>("CashSpent", "Bow", selectedBow.Cost.Cash);
			}
		}
		
		private void OnAlertViewButtonClickGold(int buttonIndex)
		{
			if(buttonIndex == 1)
			{
				BowShop.Instance.PurchaseBow(selectedBow, PurchaseCurrency.Gold);
				UpdateStatelayout(selectedBow);
				Messenger.Broadcast<string>("WeaponBought", selectedBow.Id);
				Messenger.Broadcast<string, uint>("GoldSpent", "Bow", selectedBow.Cost.Gold);
			}
		}
		
		/// <summary>
		/// Sets the menu before showing the window, so the in-app purchase screen opens on its gold
		/// menu.
		/// </summary>
		private void OnPurchaseGoldAlertViewButtonClick(int buttonIndex)
		{
			if(buttonIndex == 1)
			{
				UIRootController.Instance.panIAPScreen.GetComponent<UIIAPScreenController>().menu = UIIAPScreenController.Menu.GoldMenu;
				UIWindow.Show(UIRootController.Instance.panIAPScreen);
			}
		}
		
		private void OnPurchaseCashAlertViewButtonClick(int buttonIndex)
		{
			if(buttonIndex == 1)
			{
				UIRootController.Instance.panIAPScreen.GetComponent<UIIAPScreenController>().menu = UIIAPScreenController.Menu.CashMenu;
				UIWindow.Show(UIRootController.Instance.panIAPScreen);
			}
		}
				
		/// <summary>
		/// In the tutorial, moves from the equip hint to the back hint and unlocks only the back
		/// button. Equipping then sets CurrentBow, which UpdateStatelayout reads to show the
		/// already-equipped state.
		/// </summary>
		private void OnEquipButtonPress()
		{
			if(TutorialManager.Instance.CurrentTutorialState.Equals(TutorialState.BuyWeapon))
			{				
				wdtEquipInst.gameObject.SetActive(false);
				wdtBackInst.gameObject.SetActive(true);
				
				wdtBackButton.GetComponent<BoxCollider>().enabled = true;
				
				if(wdtVibrationEffectEquipBtn != null)
					Destroy(wdtVibrationEffectEquipBtn.gameObject);				
				
				wdtVibrationEffectBackBtn = NGUITools.AddChild(wdtBackButton.gameObject, prefabBackBtnVibrationEffect);				
			}
			
			Loadout.Instance.CurrentBow = selectedBow;
			UpdateStatelayout(selectedBow);
		}
		
		/// <summary>
		/// Public so it can be called from outside this screen. The layout follows a precedence:
		/// equipped before owned, owned before for sale.
		/// </summary>
		public void UpdateStatelayout(Bow bow)
		{
			uiBowWindowPreviewController.SetBow(bow, true);

			var assetBundleRef = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
			Texture bowModelImage = assetBundleRef.LoadAsset<Texture>(bow.ModelImagePath);
			Wendy.Instance.ReleaseAssetBundleRef(assetBundleRef);

			bowModelTexture.mainTexture = bowModelImage;

			if(Loadout.Instance.CurrentBow == bow)
				SetLevelStateLayout(LevelStateLayout.AlreadyEquipped, bow);
			else if (Loadout.Instance.OwnedBows.Contains(bow))
				SetLevelStateLayout(LevelStateLayout.Equip, bow);
			else
				SetLevelStateLayout(LevelStateLayout.Purchase, bow);
		}
		
		/// <summary>
		/// Scrolling a grid entry to the centre selects it the same way a tap does, by sending
		/// OnClick.
		/// </summary>
		private void OnCenterOnChild(GameObject centeredObject)
		{
			if(centeredObject != null)
				centeredObject.SendMessage("OnClick");
		}
		
		/// <summary>
		/// Each case sets all five controls, so state left from a previous bow never shows. In
		/// Purchase mode the "or" label appears only when both currencies apply, and with neither
		/// applicable no buy button is shown. Prices are formatted with digit grouping, e.g. 12500
		/// becomes 12,500 and 0 stays 0.
		/// </summary>
		private void SetLevelStateLayout(LevelStateLayout levelStateLayout, Bow bow)
		{
			switch(levelStateLayout)
			{
				case LevelStateLayout.AlreadyEquipped:
					buttonCurrentelyEquipped.gameObject.SetActive(true);
					buttonEquip.gameObject.SetActive(false);
					buttonPurchaseByCash.gameObject.SetActive(false);
					buttonPurchaseByGold.gameObject.SetActive(false);
					lbOr.gameObject.SetActive(false);
				break;
				
				case LevelStateLayout.Equip:
					buttonCurrentelyEquipped.gameObject.SetActive(false);
					buttonEquip.gameObject.SetActive(true);
					buttonPurchaseByCash.gameObject.SetActive(false);
					buttonPurchaseByGold.gameObject.SetActive(false);
					lbOr.gameObject.SetActive(false);
				break;
				
				case LevelStateLayout.Purchase:
					buttonCurrentelyEquipped.gameObject.SetActive(false);
					buttonEquip.gameObject.SetActive(false);
					buttonPurchaseByCash.gameObject.SetActive(false);
					buttonPurchaseByGold.gameObject.SetActive(false);
					lbOr.gameObject.SetActive(false);
					
					if(bow.Cost.CashApplicable && bow.Cost.GoldApplicable)
					{
						lbOr.gameObject.SetActive(true);
						buttonPurchaseByCash.gameObject.SetActive(true);
						buttonPurchaseByGold.gameObject.SetActive(true);
						lbCashValue.text = string.Format("{0:#,###0}", bow.Cost.Cash);
						lbGoldValue.text = string.Format("{0:#,###0}", bow.Cost.Gold);
					}
					else if(bow.Cost.CashApplicable)
					{
						buttonPurchaseByCash.gameObject.SetActive(true);
						lbCashValue.text = string.Format("{0:#,###0}", bow.Cost.Cash);
					}
					else if(bow.Cost.GoldApplicable)
					{
						buttonPurchaseByGold.gameObject.SetActive(true);
						lbGoldValue.text = string.Format("{0:#,###0}", bow.Cost.Gold);
					}
				break;
			}
		}

		/// <summary>
		/// Re-enables the colliders that WalkThroughBowPurchase disabled and hides the buy and back
		/// hints.
		/// </summary>
		void OnDisable()
		{						
			wdtBuyWeaponInst.gameObject.SetActive(false);
			wdtBackInst.gameObject.SetActive(false);
			
			UIRootController.Instance.panShopScreen.transform.EnableBoxCollidetsInChildren();
			UIRootController.Instance.panStatusBarScreen.transform.EnableBoxCollidetsInChildren();
			grdBow.transform.EnableBoxCollidetsInChildren();
			
			Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.BowShopScreen.FriendlyName);
			grdBow.GetComponent<UICenterOnChild>().onCenter -= OnCenterOnChild;
			sprtYellowOutline.gameObject.SetActive(false);
			
			if(wdtVibrationEffectBackBtn != null)
				Destroy(wdtVibrationEffectBackBtn.gameObject);
			
			recommendedBow = null;
		}
	}
}
