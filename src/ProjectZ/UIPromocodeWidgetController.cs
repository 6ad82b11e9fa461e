/*
 * Runs the promocode panel, which shows the player's own code with share controls and, for a
 * player who has not redeemed a code yet, a redeem box that fades in. OnEnable reads the
 * PromocodeManager singleton and subscribes to its events and to PromocodeProvider. It then either
 * starts a dots animation and the device activity indicator while the code loads, or shows the
 * code right away. Later events fill in the code, enable sharing and show or hide the redeem box,
 * and StopLoading ends the animation and the indicator. OnDisable stops loading and removes every
 * subscription that OnEnable added.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Cynora.Behaviours;
using Cynora.GUI.AlertView;
using Cynora.Persistence;
using Cynora.Promocode;
using Cynora.Social;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIPromocodeWidgetController : MonoBehaviour
	{
		public UIWidget wdtShareCode;
		public UIWidget wdtRedeemCode;
		public UIWidget wdtShareBtn;
		public UIWidget wdtRedeemBtn;
		public TweenPosition tweenPositionShareCode;
		public TweenAlpha tweenAlphRedeemCode;
		public UILabel lbPromocode;
		public UILabel lbRedeemCode;
		public UILabel lbShareCodeInstruction;
		public Vector3 tweenPositionShareCodeFrom;
		public Vector3 tweenPositionShareCodeTo;
		public UITexture txrGoldIcon;
		public Texture goldIcon;

		const string SHARE_CODE_TEXT = "Use my gold code, [Promocode], and get [Reward] free gold in Dead Among Us. Redeem it at http://get.deadamongus.com";
		const string PROMOCODE_REWARD_REFERRAL_TYPE_KEY = "UIPromocodeWidgetController.PromocodeRedeem";

		ISocialNetwork socialNetwork;
		PromocodeManager promocodeManager;

		void OnEnable()
		{
			promocodeManager = UnityPersistentSingleton<PromocodeManager>.Instance;

			RegisterForCallbacks();
			// While the code is missing, the label animates dots and the share text uses "..." in
			// place of the code. OnPromocodeAvailable later fills in the real values.
			if (!promocodeManager.IsPromocodeAvalaible)
			{
				Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
				Handheld.StartActivityIndicator();
				StartCoroutine(ShowPromocodeLoading());
				DisableShareButton();
				SetShareCodeText(promocodeManager.RedeemGoldReward, promocodeManager.ShareGoldReward, "...");

			}
			else
			{
				SetPromocode();
				EnableShareButton();
				SetShareCodeText(promocodeManager.RedeemGoldReward, promocodeManager.ShareGoldReward, promocodeManager.Promocode);
			}

			// The redeem box stays hidden until redeem info has arrived and is shown only to a
			// player who has not redeemed. OnPromocodeRedeemedInfoAvailable handles info that
			// arrives after enabling.
			if (!promocodeManager.IsPromocodeRedeemedInfoAvailable)
			{
				wdtRedeemCode.gameObject.SetActive(false);
			}
			else if (!promocodeManager.IsPromocodeRedeemed)
			{
				ShowRedeemWidget();
			}

			txrGoldIcon.mainTexture = goldIcon;
		}

		/// <summary>
		/// Deactivates the redeem box only when its alpha has dropped below 0.1. A finished
		/// fade-out therefore hides it, while a finished fade-in, which ends at alpha 1, leaves it
		/// up.
		/// </summary>
		public void OnRedeemWidgetAnimationComplete()
		{
			if (wdtRedeemCode.alpha < 0.1f)
			{
				wdtRedeemCode.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Each += here has a matching -= in DeregisterForCallbacks. Because OnEnable adds and
		/// OnDisable removes, each enabled period holds one subscription per event.
		/// </summary>
		void RegisterForCallbacks()
		{
			promocodeManager.PromocodeAvalaible += OnPromocodeAvailable;
			promocodeManager.UserIdAvailable += OnUserIdsAvailable;
			promocodeManager.PromocodeRedeemedInfoAvailable += OnPromocodeRedeemedInfoAvailable;
			PromocodeProvider.Instance.RedeemSucceeded += OnRedeemSucceeded;
			PromocodeProvider.Instance.PromocodeQueryFailed += OnPromocodeQueryFailed;
			PromocodeProvider.Instance.RedeemFailed += OnRedeemFailed;
		}

		void DeregisterForCallbacks()
		{
			promocodeManager.PromocodeAvalaible -= OnPromocodeAvailable;
			promocodeManager.UserIdAvailable -= OnUserIdsAvailable;
			promocodeManager.PromocodeRedeemedInfoAvailable -= OnPromocodeRedeemedInfoAvailable;
			PromocodeProvider.Instance.RedeemSucceeded -= OnRedeemSucceeded;
			PromocodeProvider.Instance.PromocodeQueryFailed -= OnPromocodeQueryFailed;
			PromocodeProvider.Instance.RedeemFailed -= OnRedeemFailed;
		}

		void SetPromocode()
		{
			lbPromocode.text = promocodeManager.Promocode;
		}

		/// <summary>
		/// Activates the box first so the alpha tween is visible. It then slides the share section
		/// from tweenPositionShareCodeFrom to tweenPositionShareCodeTo while fading the box in from
		/// 0 to 1.
		/// </summary>
		void ShowRedeemWidget()
		{
			wdtRedeemCode.gameObject.SetActive(true);

			tweenPositionShareCode.from = tweenPositionShareCodeFrom;
			tweenPositionShareCode.to = tweenPositionShareCodeTo;

			tweenAlphRedeemCode.from = 0;
			tweenAlphRedeemCode.to = 1;

			tweenPositionShareCode.PlayForward();
			tweenAlphRedeemCode.PlayForward();
		}

		/// <summary>
		/// Reverses both tweens by swapping their ends. ResetToBeginning restarts them from the new
		/// start values. The slide back waits 1.5 seconds, while the fade-out begins at once.
		/// </summary>
		void HideRedeemWidget()
		{
			tweenPositionShareCode.from = tweenPositionShareCodeTo;
			tweenPositionShareCode.to = tweenPositionShareCodeFrom;
			tweenPositionShareCode.delay = 1.5f;

			tweenAlphRedeemCode.from = 1;
			tweenAlphRedeemCode.to = 0;

			tweenPositionShareCode.ResetToBeginning();
			tweenAlphRedeemCode.ResetToBeginning();

			tweenPositionShareCode.PlayForward();
			tweenAlphRedeemCode.PlayForward();
		}

		/// <summary>
		/// Dims the share button and disables its BoxCollider so presses stop reaching it, until
		/// EnableShareButton restores full alpha and the collider.
		/// </summary>
		void DisableShareButton()
		{
			wdtShareBtn.alpha = 0.5882353f;
			wdtShareBtn.GetComponent<BoxCollider>().enabled = false;
		}

		void EnableShareButton()
		{
			wdtShareBtn.alpha = 1f;
			wdtShareBtn.GetComponent<BoxCollider>().enabled = true;
		}

		void SetShareCodeText(uint redeemGoldReward, uint shareGoldReward, string promocode)
		{
			Debug.Log(Localization.Get(LocalizationKeys.SHARE_GOLD_TEXT_KEY));
			// The arguments fill format slots {0}, {1} and {2} with the code, the redeem reward
			// and the share reward, in that order.
			lbShareCodeInstruction.text = string.Format(Localization.Get(LocalizationKeys.SHARE_GOLD_TEXT_KEY), promocode, redeemGoldReward, shareGoldReward);
		}

		/// <summary>
		/// Runs until StopLoading calls StopAllCoroutines. It appends a dot every 0.5 seconds and
		/// clears the label once it reaches three characters, so starting from empty it shows ".",
		/// "..", "..." and then starts again.
		/// </summary>
		IEnumerator ShowPromocodeLoading()
		{
			while (true)
			{
				lbPromocode.text += ".";
				yield return new WaitForSeconds(0.5f);

				if (lbPromocode.text.Length >= 3)
				{
					lbPromocode.text = string.Empty;
				}
			}
		}

		void OnBtnRedeemCodePress()
		{
			Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
			// Sends the manager's user ids and the text in the redeem label. The outcome arrives
			// through OnRedeemSucceeded or OnRedeemFailed.
			PromocodeProvider.Instance.Redeem(promocodeManager.GetUserIds(), lbRedeemCode.text);
		}

		void OnBtnSharePress()
		{
			// Fills the share template with the player's code and the redeem reward, then hands
			// the text to the native share call.
			StringBuilder sb = new StringBuilder(Localization.Get(SHARE_CODE_TEXT));
			sb.Replace("[Promocode]", promocodeManager.Promocode);
			sb.Replace("[Reward]", promocodeManager.RedeemGoldReward.ToString());

			SocialNativeBridge.SharePost(sb.ToString());
		}

		/// <summary>
		/// A failed code query shows the localized error in an alert and stops the dots and the
		/// activity indicator.
		/// </summary>
		private void OnPromocodeQueryFailed(List<string> userIds, string errorMessage)
		{
			UnityPersistentSingleton<AlertView>.Instance.Init(Localization.Get(errorMessage), null, Localization.Get("Ok").ToUpper());
			StopLoading();
		}

		/// <summary>
		/// After a successful redeem, the box fades out and the share section slides back.
		/// OnRedeemWidgetAnimationComplete then deactivates the box.
		/// </summary>
		private void OnRedeemSucceeded(List<string> userIds, Hashtable data)
		{
			HideRedeemWidget();
			StopLoading();
		}

		private void OnRedeemFailed(List<string> userIds, string errorMessage)
		{
			UnityPersistentSingleton<AlertView>.Instance.Init(Localization.Get(errorMessage), null, Localization.Get("Ok").ToUpper());
		}

		void StopLoading()
		{
			StopAllCoroutines();
			Handheld.StopActivityIndicator();
		}

		/// <summary>
		/// Reads the code and the rewards from the manager passed by the event, whose parameter
		/// shadows the field of the same name.
		/// </summary>
		private void OnPromocodeAvailable(PromocodeManager promocodeManager)
		{
			SetPromocode();
			StopLoading();
			SetShareCodeText(promocodeManager.RedeemGoldReward, promocodeManager.ShareGoldReward, promocodeManager.Promocode);
			EnableShareButton();
		}

		/// <summary>
		/// Re-enables sharing as soon as the user ids arrive, whether or not the code has arrived.
		/// </summary>
		private void OnUserIdsAvailable(PromocodeManager promocodeManager)
		{
			EnableShareButton();
		}

		private void OnPromocodeRedeemedInfoAvailable(PromocodeManager promocodeManager)
		{
			if (!promocodeManager.IsPromocodeRedeemed)
			{
				ShowRedeemWidget();
			}
		}

		/// <summary>
		/// StopLoading runs here so that the dots coroutine and the device indicator do not outlive
		/// the panel.
		/// </summary>
		void OnDisable()
		{
			StopLoading();
			DeregisterForCallbacks();
		}

		string GetUserID()
		{
			IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();

			string Key = "Promocode.FakeId";
			string UserId = persistentStore.GetInt(Key, 0).ToString();
			persistentStore.SetInt(Key, persistentStore.GetInt(Key, 0) + 1); // Update
			Debug.Log(UserId);
			return UserId;
		}
	}
}
