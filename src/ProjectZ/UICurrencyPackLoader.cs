/*
 * Fills a scrolling grid with the cash or gold packs from the IAP manager, chosen by currencyType.
 * Init runs as a coroutine after the end of the enabling frame. It refreshes the store assets when
 * they are more than a day old and sizes the panel's clip region by the starter pack state. It
 * then builds one row per pack showing its icon, price, units, discount and title. Buy buttons
 * send OnBuyButtonPress to the IAP screen, and disabling clears the rows and resets the scroll.
 */
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.IAP;
using Cynora.ProjectZ.BobTheBuilder;
using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// UI currency pack loader.
	/// Purpose of this script is to load both
	/// cash and gold packs.
	/// </summary>
	public class UICurrencyPackLoader : MonoBehaviour
	{
		public GameObject currecyPackPrefab;
		public PurchaseCurrency currencyType;
		public UIGrid grdParent;
		public string spriteNameCurrencyIcon;
		public UIWidget wdtBg;
		IAPManager IAPInstance;
		CurrencyPack currencyPack;
		public Texture txrCashSet1;
		public Texture txrCashSet2;
		public Texture txrCashSet3;
		public Texture txrCashSet4;
		public Texture txrCashSet5;
		public Texture txrGoldSet1;
		public Texture txrGoldSet2;
		public Texture txrGoldSet3;
		public Texture txrGoldSet4;
		public Texture txrGoldSet5;
		public Texture txrGoldSet6;

		void OnEnable ()
		{
			StartCoroutine("Init");
		}

		private IEnumerator Init()
		{
			// Work starts after the end of the enabling frame, so the panel widths below are read
			// then rather than in OnEnable.
			yield return new WaitForEndOfFrame();
			IAPInstance = UnityPersistentSingleton<IAPManager>.Instance;
			
			if ((System.DateTime.Now - IAPInstance.Store.LastRefreshTime).TotalDays > 1)
			{
				IAPInstance.Store.RefreshAssets ();
			}

			// An active starter pack gives a shorter clip region (centre y -70, height 702) than
			// otherwise (centre y -55, height 742); the width in both cases is the root
			// controller's screen width.
			if(StarterPackManager.Instance.State == StarterPackState.Active)
			{
				GetComponent<UIPanel>().baseClipRegion= new Vector4(0, -70,
				                                                    UnityPersistentSingleton<UIRootController>.Instance.ScreenWidth, 702f);
			}
			else
			{
				GetComponent<UIPanel>().baseClipRegion= new Vector4(0, -55,
				                                                    UnityPersistentSingleton<UIRootController>.Instance.ScreenWidth, 742f);
			}

			// Refresh is called before the panel width is read on the next line.
			GetComponent<UIPanel>().Refresh();

			float screenWidth=GetComponent<UIPanel>().width;
			// Cells are 20 narrower than the panel and rows 10 narrower, so a 720-wide panel gives
			// 700-wide cells and 710-wide rows.
			grdParent.cellWidth = screenWidth-20;

			LoadCurrencyPackages();
			grdParent.Reposition();
			GetComponent<UIScrollView>().ResetPosition();
		}

		private void LoadCurrencyPackages()
		{
			// Rows from an earlier fill are removed, so every Init starts from an empty grid.
			grdParent.transform.DeleteAllChildren ();
			// Any currency type other than Cash shows the gold packs.
			if(currencyType == PurchaseCurrency.Cash)
			{
				List<CurrencyPack> cashPackages=IAPInstance.Assets.CashPacks;
				foreach(CurrencyPack package in cashPackages)
				{
					AddCurrencyPackItem(package);
				}
			}
			else
			{
				List<CurrencyPack> goldPackages=IAPInstance.Assets.GoldPacks;
				foreach(CurrencyPack package in goldPackages)
				{
					AddCurrencyPackItem(package);
				}
			}
		}

		private void AddCurrencyPackItem(CurrencyPack currencyPack)
		{
			float screenWidth=GetComponent<UIPanel>().width;
			GameObject objGrdChild = NGUITools.AddChild(grdParent.gameObject,
			                                            currecyPackPrefab);
			// The width is truncated to an int before subtracting, so 720.6 gives 710.
			objGrdChild.GetComponent<UIWidget>().width=((int)screenWidth)-10;
			objGrdChild.GetComponent<UIWidget>().name=currencyPack.ProductIdentifier;
			// Linking each row to this scroll view lets a drag that starts on a row scroll the
			// list.
			objGrdChild.GetComponent<UIDragScrollView>().scrollView=GetComponent<UIScrollView>();

			//Get child widgets for setting sprites/texts
			UITexture txrIcon = objGrdChild.transform.FindChild("Texture - Icon").GetComponent<UITexture>();
			UIWidget btnBuy=objGrdChild.transform.FindChild("Container - Cost").GetComponent<UIWidget>();
			btnBuy.GetComponent<UIButtonMessage>().target = UnityPersistentSingleton<UIRootController>.Instance.panIAPScreen.gameObject;
			btnBuy.GetComponent<UIButtonMessage>().functionName = "OnBuyButtonPress";
			// A bundle ref is taken and released for each row, around loading that pack's icon.
			IAssetBundleRef assetBundleRef=UnityPersistentSingleton<Wendy>.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
			txrIcon.mainTexture=assetBundleRef.LoadAsset<Texture>(currencyPack.ImagePath);
			UnityPersistentSingleton<Wendy>.Instance.ReleaseAssetBundleRef(assetBundleRef);
			// The cost label is nested deeper inside the row, so the search here is recursive.
			UILabel lbCost=objGrdChild.transform.FindChildRecursively("Label - Cost").GetComponent<UILabel>();
			lbCost.text=currencyPack.Price.ToString();

			UILabel lbUnits = objGrdChild.transform.FindChild("Label - Units").GetComponent<UILabel>();
			lbUnits.text = string.Format("{0:#,###0}",currencyPack.Units);

			UILabel lbDiscount = objGrdChild.transform.FindChild("Label - Discount").GetComponent<UILabel>();
			int percentage=currencyPack.GetDiscountPercentage();
			// A positive percentage such as 20 is formatted into the localized MORE_FREE text; at
			// zero or below, the label is hidden instead.
			if(percentage>0)
			{
				lbDiscount.text = string.Format(Localization.Get(LocalizationKeys.MORE_FREE_KEY), percentage);
			}
			else
			{
				lbDiscount.gameObject.SetActive (false);
			}

			UILabel lbTitle=objGrdChild.transform.FindChild("Label - Title").GetComponent<UILabel>();
			// The title is looked up through Localization and shown in upper case.
			lbTitle.text=Localization.Get(currencyPack.Title).ToUpper();
		}

		private void OnDisable()
		{
			// Clearing the rows and the scroll leaves the list empty until the next Init fills it
			// again.
			grdParent.transform.DeleteAllChildren ();
			GetComponent<UIScrollView>().ResetPosition();
		}
	}
}
