/*
 * Runs the store screen, which lists gold, cash, combo and starter pack offers and opens
 * sub-panels through the UIWindow stack. On enable it caches the UI root and starts the Init
 * coroutine. After the end of the frame, Init sizes the offer rows and shows the panel selected by
 * menu. Buy presses look up an item by the parent widget's name and send it to the IAP store. On
 * disable every panel is hidden and menu falls back to MainMenu, so a caller must set menu before
 * each enable to open another panel.
 */
using System.Collections;
using UnityEngine;
using Cynora.Behaviours;
using Cynora.GUI.AlertView;
using Cynora.GUI.nGUI;
using Cynora.ProjectZ.IAP;
using System;
using Cynora.IAP;
using Cynora.ProjectZ.BobTheBuilder;

namespace Cynora.ProjectZ
{
	public class UIIAPScreenController : MonoBehaviour
	{
		public enum Menu
		{
			MainMenu,
			GoldMenu,
			CashMenu,
			ComboOfferMenu
		};

		public Menu menu;

		public UIPanel mainScrollView;
		public UIPanel cashScrollView;
		public UIPanel goldScrollView;
		public UIPanel comboOfferScrollView;

		public UIGrid grdParent;
		public UIWidget wdtGoldOffers;
		public UIWidget wdtCashOffers;
		public UIWidget wdtSpecialsOffers;
		public UIWidget wdtFreeGold;
		public UIWidget wdtStarterPackOffers;
		public UIWidget wdtBg;

		public UISprite sprtIAPCashButton;
		public UISprite sprtIAPGoldButton;
		public UISprite sprtIAPButton;

		private UIRootController uiRootController;
		/// <summary>
		/// Assigned in Start, which Unity runs after the first OnEnable, so only the button
		/// handlers read it.
		/// </summary>
		private IAPManager IAPInstance;

		void OnEnable ()
		{
			uiRootController = Cynora.Behaviours.UnityPersistentSingleton<UIRootController>.Instance;
			StartCoroutine("Init");
			Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.IAPScreen.FriendlyName);
		}

		IEnumerator Init ()
		{
			mainScrollView.Refresh();
			yield return new WaitForEndOfFrame();
			// Each row is as wide as the screen less 4 units; a width of 1280.6 is truncated by
			// the cast to 1280 and then gives 1276.
			wdtGoldOffers.width = (int) uiRootController.ScreenWidth - 4;
			wdtCashOffers.width = (int) uiRootController.ScreenWidth - 4;
			wdtSpecialsOffers.width = (int) uiRootController.ScreenWidth - 4;
			wdtFreeGold.width = (int) uiRootController.ScreenWidth - 4;
			wdtStarterPackOffers.width = (int) uiRootController.ScreenWidth - 4;
			wdtStarterPackOffers.gameObject.SetActive(StarterPackManager.Instance.State == StarterPackState.Active);
			// Runs after the widths and the starter pack visibility change, so the grid lays out
			// with their final state.
			grdParent.Reposition();
			sprtIAPButton.gameObject.SetActive(false);
			ShowMenu ();
		}

		void Start ()
		{
			IAPInstance = Cynora.Behaviours.UnityPersistentSingleton<IAPManager> .Instance;
		}

		void OnButtonGoldMenuPress ()
		{
			// The main list is pushed so the window stack can return to it from the gold panel.
			UIWindow.PushWindow(mainScrollView);
			UIWindow.Show(goldScrollView);
		}

		void OnButtonCashMenuPress ()
		{
			UIWindow.PushWindow(mainScrollView);
			UIWindow.Show(cashScrollView);
		}

		void OnComboOfferMenuPress ()
		{
			UIWindow.PushWindow(mainScrollView);
			UIWindow.Show(comboOfferScrollView);
		}

		void OnBtnFreeGoldPress ()
		{
			uiRootController.panPromocodeScreen.gameObject.SetActive(true);
		}

		void OnBuyButtonPress (GameObject go)
		{
			var wdtParent = go.transform.parent.GetComponent<UIWidget>();
			// The item id is the GameObject name of the button's parent widget, so each offer row
			// must be named after its store item.
			var item = IAPInstance.Assets.GetItem (wdtParent.name);
			IAPInstance.Store.PurchaseItem(item, 1);
		}

		void OnViewDetailsButtonPress(GameObject go)
		{
			// Pops the combo panel and then the main list, the reverse of the push order, before
			// showing the combo details screen.
			UIWindow.PopWindow(comboOfferScrollView);
			UIWindow.PopWindow(mainScrollView);
			UIWindow.Show(uiRootController.panComboOffferScreen);
		}

		void OnBtnStarterPackPress()
		{
			uiRootController.panStarterPackScreen.gameObject.SetActive(true);
		}

		void OnFreeAdButtonClick ()
		{
			Messenger.Broadcast<AdLocation>("AdRewardVideoRequested", AdLocation.Store);
		}

		/// <summary>
		/// Grants a fixed one gold only when isShown is true, but unmutes audio in both cases.
		/// </summary>
		void OnVideoFinished(bool isShown)
		{
			if (isShown)
			{
				Wallet.Instance.DepositGold(1, false);
				string message = string.Format(Localization.Get(LocalizationKeys.EARNED_GOLD_KEY), 1);
				UnityPersistentSingleton<AlertView>.Instance.Init(message, null, Localization.Get("Ok").ToUpper());
			}
			UnityPersistentSingleton<AudioManager>.Instance.UnMuteAudio();
		}

		void ShowMenu ()
		{
			switch (menu)
			{
			case Menu.MainMenu:
				mainScrollView.alpha = 1;
				mainScrollView.gameObject.SetActive (true);
				break;
			case Menu.CashMenu:
				cashScrollView.alpha = 1;
				cashScrollView.gameObject.SetActive (true);
				break;
			case Menu.GoldMenu:
				goldScrollView.alpha = 1;
				goldScrollView.gameObject.SetActive (true);
				break;
			case Menu.ComboOfferMenu:
				comboOfferScrollView.alpha = 1;
				comboOfferScrollView.gameObject.SetActive (true);
				break;
			}
		}

		void OnDisable ()
		{
			mainScrollView.gameObject.SetActive (false);
			cashScrollView.gameObject.SetActive (false);
			goldScrollView.gameObject.SetActive (false);
			comboOfferScrollView.gameObject.SetActive (false);
			menu = Menu.MainMenu;
			sprtIAPButton.gameObject.SetActive(true);
			Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.IAPScreen.FriendlyName);
		}
	}
}
