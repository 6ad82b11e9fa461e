/*
 * Runs a single-powerup tutorial inside the first region's hunting series. Each instance listens
 * for mission starts and acts only when the mission number equals its missionNumber. It then
 * disables HUD colliders, shows the prompt, pauses the game and adds a vibration effect. When a
 * persistent key is absent, it also grants one unit of the powerup. Tapping the powerup deletes
 * the key and either resumes the game or, for Radar, shows an indicator that needs one more tap
 * before resuming.
 */
using System.Collections;
using Cynora.GUI.nGUI;
using Cynora.Persistence;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIPowerupTutorial : MonoBehaviour
	{
		public UILabel lbPowerupUnits;
		public UILabel lbTapToContinue;
		public UIWidget wdtRadarIndicator;
		public UIWidget wdtPowerupInt;
		public UIWidget wdt;
		public UISprite sprtPlusIcon;
		public UISprite sprtCircle;
		public PowerupType powerupType;
		public int missionNumber;
		private GameObject vibrationEffect;

		private Mission mission;

		private void Awake()
		{
			Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
		}

		private void AddPowerup()
		{
			switch (powerupType)
			{
				case PowerupType.BulletTime:
					PowerupsInventory.Instance.AddBulletTime(1);
					break;
				case PowerupType.FatalArrow:
					PowerupsInventory.Instance.AddFatal(1);
					break;
				case PowerupType.Radar:
					PowerupsInventory.Instance.AddRadar(1);
					break;
			}
		}
		
		//Show the powerup screen which asks to tap for powerups
		private IEnumerator ShowTutorial()
		{
			// HUD colliders are disabled first so other HUD buttons cannot be pressed during the
			// tutorial. OnBtnPowerupPress or OnWidgetClick re-enables them.
			UIRootController.Instance.panHUDScreen.transform.DisableBoxCollidetsInChildren();
			if (powerupType == PowerupType.Radar)
			{
				lbTapToContinue.gameObject.SetActive(false);
			}
			wdtPowerupInt.gameObject.SetActive(true);
			// The prompt appears first, and the game keeps running for 0.25 seconds before it
			// pauses.
			yield return new WaitForSeconds(0.25f);
			GameManager.Instance.PauseGame();
			gameObject.GetComponent<BoxCollider>().enabled = true;
			vibrationEffect = UIHelpers.AddCircularVibrarionAnimation(transform, 80, 80);
		}
		
		private void OnMissionStart(MissionStartEventArgs e)
		{
			mission = e.Mission;
			// Radar widgets are hidden at every mission start and shown again only when the
			// tutorial applies.
			if (powerupType == PowerupType.Radar)
			{
				wdt.gameObject.SetActive(false);
				lbTapToContinue.gameObject.SetActive(false);
			}
			IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
			// Applies only to region 1, the hunting series and the configured mission number.
			if (mission.Region.Number == 1 && mission.Series.Type == SeriesType.HuntingSeries && mission.Number == missionNumber)
			{
				if (powerupType == PowerupType.Radar)
				{
					wdt.gameObject.SetActive(true);
				}
				StartCoroutine("ShowTutorial");
				// The key is absent on first run and again after OnBtnPowerupPress deletes it. So
				// the grant happens again on any later matching mission start that follows a
				// completed tutorial.
				if (!persistentStore.HasKey(BuildKeyForPowerupTutorial()))
				{
					persistentStore.SetBool(BuildKeyForPowerupTutorial(), true);
					AddPowerup();
					sprtPlusIcon.gameObject.SetActive(false);
					lbPowerupUnits.gameObject.SetActive(true);
					// Shows the count after the grant; for example, 0 owned becomes 1.
					lbPowerupUnits.text = PowerupsInventory.Instance.Count(powerupType).ToString();
					sprtCircle.color = new Color(0.39215687f, 0.5294118f, 0.18431373f);
				}
			}
		}
		
		private void OnBtnPowerupPress()
		{
			// Depends on mission having been set by OnMissionStart. Taps outside the tutorial's
			// mission are ignored.
			if (mission.Series.Type == SeriesType.HuntingSeries && mission.Number == missionNumber)
			{
				Destroy(vibrationEffect);
				wdtPowerupInt.gameObject.SetActive(false);
				IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
				persistentStore.DeleteKey(BuildKeyForPowerupTutorial());
				// Radar keeps the game paused and waits for OnWidgetClick, while the other types
				// resume at once.
				if (powerupType == PowerupType.Radar)
				{
					wdtRadarIndicator.gameObject.SetActive(true);
					lbTapToContinue.gameObject.SetActive(true);
					// Enables the collider on wdt so it can receive the tap that ends the Radar
					// step.
					wdt.GetComponent<BoxCollider>().enabled = true;
				}
				else
				{
					UIRootController.Instance.panHUDScreen.transform.EnableBoxCollidetsInChildren();
					GameManager.Instance.ResumeGame();
				}
			}
		}
		
		private void OnWidgetClick()
		{
			if (mission.Series.Type == SeriesType.HuntingSeries && mission.Number == missionNumber)
			{
				wdtRadarIndicator.gameObject.SetActive(false);
				wdt.gameObject.SetActive(false);
				lbTapToContinue.gameObject.SetActive(false);
				UIRootController.Instance.panHUDScreen.transform.EnableBoxCollidetsInChildren();
				GameManager.Instance.ResumeGame();
			}
		}
		
		/// <summary>
		/// Maps each of the three powerup types to its own store key. Any other value returns null.
		/// </summary>
		private string BuildKeyForPowerupTutorial()
		{
			string key = null;
			switch (powerupType)
			{
				case PowerupType.BulletTime:
					key = "bulletTime_added";
					break;
				case PowerupType.FatalArrow:
					key = "fatal_added";
					break;
				case PowerupType.Radar:
					key = "radar_added";
					break;
			}
			return key;
		}
	}
}
