/*
 * Sets up the game-over screen each time its object is enabled and tears it down when disabled.
 * Enabling shows the buttons, outcome and reward box, turns on the status-bar panel while hiding
 * its back and IAP buttons, subscribes to LevelUp and broadcasts ScreenEnabled. Disabling hides
 * those widgets, shows the back and IAP buttons again, unsubscribes and broadcasts ScreenDisabled,
 * but leaves the status-bar panel active. A LevelUp message while enabled opens the level-up popup
 * 0.2 seconds later.
 */
using System.Collections;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIGameOverScreenBaseController : MonoBehaviour
	{
		public UIWidget wdtBtnBack;
		public UIWidget wdtBtnIAP;
		public UIWidget wdtButtons;
		public UIWidget wdtMissionOutcome;
		public UITexture txrRewardBox;

		private void OnEnable ()
		{
			Init();
		}

		private void Init()
		{
			Messenger.AddListener("LevelUp", OnLevelUp);

			EnableAllWidgets();
			
			UIRootController.Instance.panStatusBarScreen.gameObject.SetActive(true);
			DisableStatusBarButtons();
			
			Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.GameOverScreen.FriendlyName);
		}
		
		private void EnableAllWidgets()
		{
			wdtButtons.gameObject.SetActive(true);
			wdtMissionOutcome.gameObject.SetActive(true);
			txrRewardBox.gameObject.SetActive(true);
		}
		
		private void DisableAllWidgets()
		{
			wdtButtons.gameObject.SetActive(false);
			wdtMissionOutcome.gameObject.SetActive(false);
			txrRewardBox.gameObject.SetActive(false);
		}
		
		private void DisableStatusBarButtons()
		{
			wdtBtnBack.gameObject.SetActive(false);
			wdtBtnIAP.gameObject.SetActive(false);
		}

		private IEnumerator EnableLevelUpScreen ()
		{
			yield return new WaitForSeconds(0.2f);
			
			UIRootController.Instance.panLevelUpPopUpScreen.gameObject.SetActive(true);
		}
		
		private void OnLevelUp ()
		{
			StartCoroutine("EnableLevelUpScreen");
		}
		
		
		private void OnDisable ()
		{
			// Pairs with the AddListener in Init, so LevelUp is only handled while this screen is
			// enabled.
			Messenger.RemoveListener("LevelUp", OnLevelUp);

			DisableAllWidgets();
			
			wdtBtnBack.gameObject.SetActive(true);
			wdtBtnIAP.gameObject.SetActive(true);
			
			Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.GameOverScreen.FriendlyName);
		}
	}
}
