/*
 * Settings screen that reflects the current audio, recording, sensitivity and login state each
 * time it opens, and writes changes back to the owning singletons. Button handlers toggle paired
 * on/off widgets so that one widget of each pair is visible; the sensitivity value is saved only
 * when the screen is disabled.
 */
using UnityEngine;
using Cynora.GUI.AlertView;
using Cynora.Persistence;
using Cynora.Timers;

namespace Cynora.ProjectZ
{
	public class UISettingsScreenController : MonoBehaviour
	{
		#region public members

		public AudioClip mainUIClip;

		public UIWidget wdtLeaderboardButton;
		public UIWidget wdtMusicOnButton;
		public UIWidget wdtMusicOffButton;
		public UIWidget wdtBtnKamcordOn;
		public UIWidget wdtBtnKamcordOff;
		public UIWidget wdtLogoutButton;
		public UIWidget wdtKamcord;

		public UISlider sensitivitySlider;

		#endregion

		#region private members

		private const string KAMCORD_TURN_ON_WARNING_TEXT = "Recording might affect gameplay performance";

		#endregion

		#region main methods

		void OnEnable()
		{
			bool isMusicOn = AudioManager.Instance.GetAudioState();
			// The music pair shows the action to take: with music on, the off button is visible.
			wdtMusicOffButton.gameObject.SetActive(isMusicOn);
			wdtMusicOnButton.gameObject.SetActive(!isMusicOn);
			wdtLogoutButton.gameObject.SetActive(false);
			sensitivitySlider.value = ControlSettings.Instance.GetSensitivity();

			if(Kamcord.IsEnabled())
			{
				wdtKamcord.gameObject.SetActive(true);
			}
			else
			{
				wdtKamcord.gameObject.SetActive(false);
			}

			// Unlike music, the recording pair shows the current state: the on button is visible
			// while recording is enabled.
			SetKamcordState();

			// The leaderboard button stays hidden; logout starts hidden here, and Update then sets
			// it from the login state.
			wdtLeaderboardButton.gameObject.SetActive(false);
		}

		void Update()
		{
			// Polled every frame so the logout button follows logins and logouts made while the
			// screen is open.
			wdtLogoutButton.gameObject.SetActive(SocialManager.Instance.IsLoggedIn(Cynora.Social.SocialNetworkType.Facebook));
		}

		#endregion

		#region private methods

		void SetKamcordState()
		{
			wdtBtnKamcordOn.gameObject.SetActive(KamcordSettings.Instance.IsKamcordEnabled);
			wdtBtnKamcordOff.gameObject.SetActive(!KamcordSettings.Instance.IsKamcordEnabled);
		}

		#region event callback methods

		void OnBtnContactUsPressed()
		{
			ContactUsAndroid();
		}

		void OnBtnMoreGamesPressed()
		{
			Application.OpenURL("market://search?q=pub:Cynora+Games");
		}

        void OnMusicButtonPress()
        {
			bool currentState = AudioManager.Instance.GetAudioState();
            AudioManager.Instance.SetAudioState(!currentState);
			AudioManager.Instance.PlayClip(mainUIClip, true);

			// Uses the state read before toggling, so music that was on leaves the on button
			// visible.
			wdtMusicOnButton.gameObject.SetActive(currentState);
			wdtMusicOffButton.gameObject.SetActive(!currentState);
        }

		void OnBtnKamcordOnPress()
		{
			KamcordSettings.Instance.DisableKamcord();

			wdtBtnKamcordOn.gameObject.SetActive(false);
			wdtBtnKamcordOff.gameObject.SetActive(true);
		}

		void OnBtnKamcordOffPress()
		{
			AlertView.Instance.Init(Localization.Get(KAMCORD_TURN_ON_WARNING_TEXT), null, Localization.Get("Ok"));
			KamcordSettings.Instance.EnableKamcord();

			wdtBtnKamcordOn.gameObject.SetActive(true);
			wdtBtnKamcordOff.gameObject.SetActive(false);
		}

		void OnBtnGameCenterPress()
		{
			Debug.Log("SHOW LEADERBOARD");
			UnityEngine.Social.ShowLeaderboardUI();
		}

		void OnResetButtonPress()
		{
			AlertView.Instance.Init("Now kill the app and start" + "again to complete the process", null, "OK");

			// Timers and the persistent store are wiped at once; the alert only tells the player
			// to restart the app.
			TimerManager.Instance.ClearAllTimers();
			PersistentStoreFactory.GetPersistentStore().DeleteAll();
		}

		void OnBtnLogoutPress()
		{
			SocialManager.Instance.LogOut(Cynora.Social.SocialNetworkType.Facebook);
		}
		#endregion

		void ContactUsAndroid()
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.cynora.projectz.SettingsScreen"))
			{
				jc.CallStatic("showContactUsEmail");
			}

		}
		#endregion

		// Save the settings
		void OnDisable()
		{
			// Slider changes are written back only here, when the screen closes.
			ControlSettings.Instance.SetSensitivity(sensitivitySlider.value);
		}

	}
}
