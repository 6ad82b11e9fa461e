/*
 * Runs the start screen. On each enable it hides the back button and the connect widget, and it
 * points the play button's navigator at the main menu or at nothing, depending on tutorial and
 * player-name state. It may also register for push notifications. While the screen is active it
 * polls the G+ login state every frame and shows or hides the achievements, leaderboard and name
 * widgets to match. The login sprite's collider is enabled only while logged out. Button handlers
 * start social logins, open a fixed URL, show the platform achievement and leaderboard UIs, or
 * build and send a friend invite.
 */
using UnityEngine;
using Cynora.GUI.nGUI;
using Cynora.Social;
using Cynora.PushNotifications;
using Cynora.Behaviours;

using System.Runtime.InteropServices;
using System;
using System.Text;

namespace Cynora.ProjectZ {
    public class UIStartScreenController : MonoBehaviour {

        private const string INVITE_FRIEND_SUBJECT = "I am inviting you to Dead Among Us";
        private const string INVITE_FRIEND_BODY = "Hey there! I've been playing Dead Among Us on [OS] and thought you might like it.";
        private const string SHARE_CODE_TEXT = "Use my gold code, [Promocode], and get [Reward] free gold in Dead Among Us. Redeem it at http://get.deadamongus.com";
        private const string MOTION_BOWLING_URL = "https://itunes.apple.com/app/apple-store/idYOUR_APP_ID?pt=YOUR_PROVIDER_TOKEN&ct=from-dau&mt=8";
        public UIWidget backButtonWidget;
        public UIWidget playButtonWidget;
        public UIWidget wdtConnect;
        public UIWidget wdtMotionBowling;
        public UISprite sprtGPlusLogIn;
        public UISprite sprtGPlusAchievemets;
        public UISprite sprtGPlusLeaderboard;
        public UILabel lbGPlusName;
        public UITexture txrTopBar;

        private UIRootController uiRootController;

        [DllImport ("__Internal")] private static extern void btn_invite_friend_pressed(string subject, string body);

        /// <summary>
        /// The login sprite starts visible and stays on screen in both login states; only its
        /// BoxCollider is toggled afterwards.
        /// </summary>
        private void Awake () {
            sprtGPlusLogIn.gameObject.SetActive (true);
        }

        private void Start () {
        }

        private void OnEnable () {
            Init();
        }

        /// <summary>
        /// Polling every frame keeps the G+ widgets in step with SocialManager even when no login
        /// or logout handler here runs. The motion bowling widget is hidden on every frame, so it
        /// does not show while this screen is active.
        /// </summary>
        private void Update () {
            if (SocialManager.Instance.IsLoggedIn (SocialNetworkType.GPlus)) {
                OnGPlsuLogInSucceeded (SocialManager.Instance.gplusSocialNetwork);
            } else {
                OnGPlusLogOutSucceeded ();
            }
            wdtMotionBowling.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs on every enable, so the play button's target is recomputed each time the screen
        /// comes back.
        /// </summary>
        private void Init() {
            Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.StartScreen.FriendlyName);

            uiRootController = UnityPersistentSingleton<UIRootController>.Instance;
            TutorialManager tutorialManager = UnityPersistentSingleton<TutorialManager>.Instance;

            backButtonWidget.gameObject.SetActive(false);
            wdtConnect.gameObject.SetActive(false);

            // With a null navigator window, pressing play does not navigate by itself and
            // OnPlayButtonPress decides instead. An unfinished tutorial starts the tutorial
            // mission, and a missing name opens the induction screen. Only when both are done does
            // the navigator open the main menu.
            if (tutorialManager.CurrentTutorialState == TutorialState.NotCompleted) {
                playButtonWidget.GetComponent<UIWindowNavigator>().window = null;
                uiRootController.panStatusBarScreen.gameObject.SetActive(false);
                txrTopBar.gameObject.SetActive(true);
            } else if (!UserProfile.Instance.IsNameAvailable) {
                playButtonWidget.GetComponent<UIWindowNavigator>().window = null;
            } else {
                playButtonWidget.GetComponent<UIWindowNavigator>().window = uiRootController.panMainMenuScreen;
            }

            lbGPlusName.text = string.Empty;

            // Registration waits until the first region's hunting series has moved on: a next
            // mission number of 3 or more registers, while 1 or 2 does not.
            if (RegionManager.Instance.GetFirstRegion().HuntingSeries.GetNextMission().Number > 2) {
                PushNotificationManager.Instance.RegisterForPushNotifications();
            }
        }

        /// <summary>
        /// Does nothing for a player who finished the tutorial and has a name, because the
        /// navigator set in Init handles that case.
        /// </summary>
        private void OnPlayButtonPress() {
            if (UnityPersistentSingleton<TutorialManager>.Instance.CurrentTutorialState == TutorialState.NotCompleted) {
                Mission missionLevelSet = RegionManager.Instance.GetFirstRegion().TutorialSeries.GetNextMission();
                GameManager.Instance.PrepareMission(missionLevelSet, GameType.Offline);
            } else if (!UserProfile.Instance.IsNameAvailable) {
                uiRootController.panInductionScreen.gameObject.SetActive(true);
                gameObject.SetActive(false);
            }
        }

        private void OnBtnConnectPress () {
            SocialManager.Instance.LogIn (SocialNetworkType.Facebook);
        }

        private void OnBtnGooglePlusPress () {
            SocialManager.Instance.LogIn (SocialNetworkType.GPlus);
        }

        private void OnBtnMotionBowlingPress() {
            Application.OpenURL(MOTION_BOWLING_URL);
        }

        /// <summary>
        /// The localized body gets a second line. When a code exists it is the share text with
        /// [Promocode] and [Reward] filled in, so a reward of 50 becomes "50"; otherwise it is a
        /// fixed link. [OS] is replaced last, over the joined text, so it is filled in whichever
        /// branch ran.
        /// </summary>
        private void OnBtnAddFriendPress() {
            string shareMessageText = Localization.Get(INVITE_FRIEND_BODY);

            if (PromocodeManager.Instance.IsPromocodeAvalaible) {
                StringBuilder builder = new StringBuilder(Localization.Get(SHARE_CODE_TEXT));
                builder.Replace("[Promocode]", PromocodeManager.Instance.Promocode);
                builder.Replace("[Reward]", PromocodeManager.Instance.RedeemGoldReward.ToString());
                shareMessageText += "\n" + builder;
            } else {
                shareMessageText += "\n" + "http://get.game.example";
            }
            shareMessageText = shareMessageText.Replace("[OS]", "Android");

            SocialNativeBridge.InviteFriend(Localization.Get(INVITE_FRIEND_SUBJECT), shareMessageText);
        }

        /// <summary>
        /// Turning the collider off at once stops repeated taps from starting a second login;
        /// OnGPlusLogOutSucceeded turns it back on.
        /// </summary>
        private void OnBtnGPlusLoginPress () {
            SocialManager.Instance.LogIn (SocialNetworkType.GPlus);
            sprtGPlusLogIn.GetComponent<BoxCollider>().enabled = false;
        }

        private void OnBtnGPlusAchievementsPress () {
            Debug.Log("SHOW ShowAchieve");
            UnityEngine.Social.ShowAchievementsUI();
        }

        private void OnBtnGPlusLeaderboardPress () {
            Debug.Log("SHOW LEADERBOARD");
            UnityEngine.Social.ShowLeaderboardUI();
        }

        private void OnSocialLogInSucceeded (SocialNetworkLoginEventArgs e) {
            if (e.Network.NetworkType == SocialNetworkType.GPlus) {
                OnGPlsuLogInSucceeded (e.Network);
            }
        }

        private void OnSocialLogOutSucceeded (SocialNetworkLoginEventArgs e) {
            if (e.Network.NetworkType == SocialNetworkType.GPlus) {
                OnGPlusLogOutSucceeded ();
            }
        }

        /// <summary>
        /// When the network has no profile, the label keeps its previous text, which Init set to
        /// empty.
        /// </summary>
        private void OnGPlsuLogInSucceeded (ISocialNetwork network) {
            sprtGPlusAchievemets.gameObject.SetActive (true);
            sprtGPlusLeaderboard.gameObject.SetActive (true);
            lbGPlusName.gameObject.SetActive (true);

            if (network.UserProfile != null) {
                lbGPlusName.text = network.UserProfile.Name;
            }

            sprtGPlusLogIn.GetComponent<BoxCollider>().enabled = false;
        }

        private void OnGPlusLogOutSucceeded () {
            sprtGPlusAchievemets.gameObject.SetActive (false);
            sprtGPlusLeaderboard.gameObject.SetActive (false);
            lbGPlusName.gameObject.SetActive (false);
            sprtGPlusLogIn.GetComponent<BoxCollider>().enabled = true;
        }

        /// <summary>
        /// Shows the back button again after Init hid it.
        /// </summary>
        private void OnDisable () {
            Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.StartScreen.FriendlyName);
            backButtonWidget.gameObject.SetActive(true);
        }
    }
}
