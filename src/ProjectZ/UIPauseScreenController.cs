/*
 * Pauses gameplay while the pause screen is shown. On enable it announces the screen, pauses the
 * game, pauses audio on every Zombie-tagged object and on the UI root, and mutes the audio
 * manager. Resume reverses these steps and shows the HUD. Quit asks for confirmation and quits the
 * mission only on the second button. Disable announces that the screen has closed.
 */
using Cynora.Behaviours;
using Cynora.GUI.AlertView;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIPauseScreenController : MonoBehaviour
	{
		private UIRootController uiRootController;
		private GameManager gameManager;
		
		private void OnEnable() 
		{
			Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.GamePauseScreen.FriendlyName);
			uiRootController = UnityPersistentSingleton<UIRootController>.Instance;
			gameManager = GameManager.Instance;
			gameManager.PauseGame();

			// GetComponent is used without a null check, so every Zombie-tagged object is expected
			// to carry an AudioSource.
			GameObject[] audioSources = GameObject.FindGameObjectsWithTag(Tags.Zombie);
			foreach(GameObject source in audioSources)
			{
				source.GetComponent<AudioSource>().Pause();
			}
			AudioManager.Instance.MuteAudio();
			uiRootController.GetComponent<AudioSource>().Pause();
		}

		#region Button handling logic
		private void OnButtonResumePress()
		{
			uiRootController.panHUDScreen.gameObject.SetActive (true);
			gameManager.ResumeGame ();
			this.gameObject.SetActive(false);
			if(UnityPersistentSingleton<KamcordSettings>.Instance.IsKamcordEnabled)
			{
				Kamcord.Resume();
			}
			// The tag lookup is repeated on resume, so it covers whatever Zombie-tagged objects
			// exist now.
			GameObject[] audioSources = GameObject.FindGameObjectsWithTag(Tags.Zombie);
			foreach(GameObject source in audioSources)
			{
				source.GetComponent<AudioSource>().Play();
			}
			AudioManager.Instance.UnMuteAudio();
			uiRootController.GetComponent<AudioSource>().Play();
		}

        private void OnButtonQuitPress()
        {
			UnityPersistentSingleton<AlertView>.Instance.Init(Localization.Get("Are you sure you want to quit?"), OnAlertViewButtonClick, Localization.Get("No"), Localization.Get("Yes"));
        }

		private void OnAlertViewButtonClick(int buttonIndex)
		{
			// Index 1 is the second button, labelled Yes. Pressing No leaves the pause screen
			// open.
			if (buttonIndex == 1)
			{
				this.gameObject.SetActive(false);
				gameManager.QuitMission(false);
				// Undoes the mute applied in OnEnable, since the resume path is skipped on quit.
				AudioManager.Instance.UnMuteAudio();
			}
		}
		#endregion

		private void OnDisable() 
		{
			Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.GamePauseScreen.FriendlyName);
		}
	}
}
