/*
 * Shows the login prompt on the promocode screen and swaps it for the promocode widget once a
 * social gaming network login succeeds. OnEnable subscribes to both login messages, selects the
 * Google+ button and fills the network name into the localized instruction. The press handler logs
 * in with the stored network type, and OnDisable removes the same two listeners.
 */
using Cynora.Behaviours;
using Cynora.Social;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UILogInWidgetController : MonoBehaviour
	{
		public UIWidget wdtPromocode;
		public UIWidget wdtFacebookBtn;
		public UIWidget wdtGooglePlusBtn;
		public UITexture txrGoldIcon;
		public Texture goldIcon;
		public UILabel lbLogInInst;
		/// <summary>
		/// The network passed to the login call; OnEnable sets it before any press can use it.
		/// </summary>
		SocialNetworkType socialNetworkType;

		void OnEnable()
		{
			Messenger.AddListener<SocialNetworkLoginEventArgs>("SocialNetworkLogInSucceeded", OnLogInSucceeded);
			Messenger.AddListener<UnityEngine.SocialPlatforms.ISocialPlatform>("SocialGamingNetworkLogInSucceeded", OnLogInSucceeded);

			System.Text.StringBuilder logInText = new System.Text.StringBuilder(Localization.Get(LocalizationKeys.LOGIN_WITH_NETWORK_KEY));

			socialNetworkType = SocialNetworkType.GPlus;
			wdtGooglePlusBtn.gameObject.SetActive(true);
			wdtFacebookBtn.gameObject.SetActive(false);
			// Replaces the [Network] placeholder in the localized instruction with the network's
			// display name.
			lbLogInInst.text = logInText.Replace("[Network]", "Google+").ToString();

			txrGoldIcon.mainTexture = goldIcon;
		}

		void OnBtnLogInPress()
		{
			UnityPersistentSingleton<SocialManager>.Instance.LogIn(socialNetworkType);
		}

		void OnLogInSucceeded(SocialNetworkLoginEventArgs e)
		{
		}

		void OnLogInSucceeded(UnityEngine.SocialPlatforms.ISocialPlatform user)
		{
			// Only the social gaming network message reaches this overload. Hiding this widget and
			// showing the promocode widget hands the screen over.
			gameObject.SetActive(false);
			wdtPromocode.gameObject.SetActive(true);
		}

		void OnDisable()
		{
			// These must mirror the AddListener calls, with the same message names and handler
			// overloads, so that removal matches what was added.
			Messenger.RemoveListener<SocialNetworkLoginEventArgs>("SocialNetworkLogInSucceeded", OnLogInSucceeded);
			Messenger.RemoveListener<UnityEngine.SocialPlatforms.ISocialPlatform>("SocialGamingNetworkLogInSucceeded", OnLogInSucceeded);
		}
	}
}
