/*
 * Shows a one-time intro popup for the third city. On enable it fills localized labels, loads the
 * city image from the UI asset bundle, and then writes and saves a shown flag in the persistent
 * store. IsShown reads that flag, so callers can tell that the popup has already opened. Both
 * buttons close the popup and bring back the status bar and the level selection screen; View first
 * points the quest screen at the third region.
 */
using UnityEngine;
using Cynora.Behaviours;
using Cynora.Persistence;
using Cynora.ProjectZ.BobTheBuilder;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// UI city3 popup controller.
	/// Purpose of this script is to show city3 intro popup.
	/// </summary>
	public class UICity3PopupController : MonoBehaviour {

		/// <summary>
		/// Only the key's presence is checked, through HasKey in IsShown.
		/// </summary>
		private const string CITY_3_INTRO_SHOWN_KEY =	"UICity3PopupController.isShown";
		private const string CITY_INTOR_TEXT_KEY =	"Cops are coming for you!";
		public UILabel lbCityIntroText;
		public UILabel lbCityNumber;
		public UITexture txrCity;
		private IPersistentStore persistentStore;


		public bool IsShown
		{
			get
			{
				// The store is fetched lazily, so IsShown works even before the popup has ever
				// been enabled.
				if(persistentStore == null)
				{
					persistentStore = PersistentStoreFactory.GetPersistentStore ();
				}
				return persistentStore.HasKey(CITY_3_INTRO_SHOWN_KEY);
			}
		}
		void OnEnable ()
		{
			lbCityIntroText.text = Localization.Get (CITY_INTOR_TEXT_KEY).ToUpper();
			// Produces the localized word for CITY in upper case, followed by a space and 3.
			lbCityNumber.text = Localization.Get ("CITY").ToUpper () + " " + 3;
			IAssetBundleRef assetBundleRef=UnityPersistentSingleton<Wendy>.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
			// Index 2 is the third region, so GetAllRegions must return at least three entries.
			txrCity.mainTexture = assetBundleRef.LoadAsset<Texture>(RegionManager.Instance.GetAllRegions()[2].BackgroundImagePath);
			// The bundle ref is released as soon as the texture has been loaded from it.
			UnityPersistentSingleton<Wendy>.Instance.ReleaseAssetBundleRef (assetBundleRef);
			if(persistentStore == null)
			{
				persistentStore = PersistentStoreFactory.GetPersistentStore ();
			}
			persistentStore = PersistentStoreFactory.GetPersistentStore ();
			// The flag is written and saved when the popup opens, not when a button is pressed, so
			// dismissing it still counts as shown.
			persistentStore.SetBool (CITY_3_INTRO_SHOWN_KEY, true);
			persistentStore.Save ();

		}

		private void OnBtnViewPress()
		{
			// SetCity runs before the screens are reactivated, so level selection opens on the
			// third city.
			UnityPersistentSingleton<UIRootController>.Instance.panLevelSelectionScreen.GetComponent<UIQuestScreenController>().SetCity(RegionManager.Instance.GetAllRegions() [2]);
			gameObject.SetActive (false);
			UnityPersistentSingleton<UIRootController>.Instance.panStatusBarScreen.gameObject.SetActive (true);
			UnityPersistentSingleton<UIRootController>.Instance.panLevelSelectionScreen.gameObject.SetActive (true);
		}
		private void OnBtnDismissPress()
		{
			gameObject.SetActive (false);
			UnityPersistentSingleton<UIRootController>.Instance.panStatusBarScreen.gameObject.SetActive (true);
			UnityPersistentSingleton<UIRootController>.Instance.panLevelSelectionScreen.gameObject.SetActive (true);
		}

	}
}
