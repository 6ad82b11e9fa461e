/*
 * Plays the start, settings, induction, chat, store and promocode screens through touch commands
 * and typed text, and checks the profile, wallet, inventory and server traffic that result. Most
 * tests launch straight to the UI scene; the promocode tests also start a local game server and
 * poll with RunUntil while HTTP answers come back. The promocode test involves two players: this
 * game, and a second user whose requests go directly to the server through Friend, so each can
 * redeem the other's code and the reward shows after the app resumes.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using Cynora.ProjectZ;
using GooglePlayGames;
using ProjectZ.Server;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    // Signing in, the player's name, the chat and promocodes, from the start through typed touches.
    public class SocialScreenTests
    {
        /// <summary>
        /// Runs engine frames until the condition holds or five real seconds pass; it returns
        /// nothing, so a test that needs the condition asserts it afterwards.
        /// </summary>
        private static void RunUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < 5) EngineHost.Frame();
        }

        // Another player's request to the server's promocode service.
        private static string Friend(string request)
        {
            // Blocks on Result for the response body; a non-success status makes GetStringAsync
            // throw, which fails the test.
            using (var client = new HttpClient())
                return client.GetStringAsync("http://127.0.0.1:" + GameServer.DefaultPort + "/promocode/" + request).Result;
        }

        [Fact]
        public void AFacebookLoginKeepsThePlayersFacebookNameUntilTheSettingsLogout()
        {
            // The same data folder is launched twice, so the second launch shows what the first
            // one saved.
            string data = Game.NewDataFolder();
            Game.LaunchToUIScene(data);
            // Accepted before connect is pressed, so the press logs in at once and fills the
            // Facebook name.
            FB.AcceptLogin = true;
            Game.Touch("press panStartScreen OnBtnConnectPress");
            Assert.Equal("Stand-in Player", UserProfile.Instance.FBName);

            // Relaunch: the name must come back from saved data before any new login.
            UIRootController root = Game.LaunchToUIScene(data);
            Assert.Equal("Stand-in Player", UserProfile.Instance.FBName);
            FB.AcceptLogin = true;
            Game.Touch("press panStartScreen OnBtnConnectPress", "press btnSettings OnClick");
            var settings = root.panSettingsScreen.GetComponent<UISettingsScreenController>();
            Assert.True(settings.wdtLogoutButton.gameObject.activeSelf);
            // Logging out hides the logout button again and clears the Facebook id.
            Game.Touch("press panSettingsScreen OnBtnLogoutPress");
            Assert.False(settings.wdtLogoutButton.gameObject.activeSelf);
            Assert.False(UserProfile.Instance.FBIdAvailable);
        }

        [Fact]
        public void AGooglePlusSignInShowsItsNameOnTheStartScreenAndACancelledOneKeepsNothing()
        {
            // Sign-in is not accepted for these two presses, so neither keeps an id and the name
            // label stays hidden.
            UIRootController root = Game.LaunchToUIScene();
            var start = root.panStartScreen.GetComponent<UIStartScreenController>();
            Game.Touch("press panStartScreen OnBtnGPlusLoginPress", "press panStartScreen OnBtnConnectPress");
            Assert.False(start.lbGPlusName.gameObject.activeSelf);
            Assert.False(UserProfile.Instance.GPIdAvailable || UserProfile.Instance.FBIdAvailable);

            // Accepted now: the sign-in fills the name label and the id, and the achievements
            // press reaches the library's call log.
            PlayGamesPlatform.AcceptSignIn = true;
            Game.Touch("press panStartScreen OnBtnGPlusLoginPress", "press panStartScreen OnBtnGPlusAchievementsPress");
            Assert.Equal("Stand-in Player", start.lbGPlusName.text);
            Assert.True(start.lbGPlusName.gameObject.activeSelf && start.sprtGPlusAchievemets.gameObject.activeSelf);
            Assert.Equal("g100000000000000000001", UserProfile.Instance.GPId);
            Assert.Contains("PlayGamesPlatform.ShowAchievementsUI", PlayGamesPlatform.Log.Calls);
        }

        [Fact]
        public void TheInductionScreenTakesANameOfTwoLettersOrMoreAndTheNextDialogueShowsIt()
        {
            // Launched with no player name set, so Play leads to the induction screen.
            UIRootController root = Game.LaunchToUIScene(playerName: null);
            Game.Touch("press playButtonWidget OnClick");
            var induction = root.panInductionScreen.GetComponent<UIInductionScreenController>();
            Assert.True(induction.gameObject.activeSelf);
            // One letter leaves the Next button's collider off, so it cannot be pressed; the short
            // frame run lets the screen react to the typed text.
            ProjectZ.Host.Program.Touch("type lbPlayerName A");
            EngineHost.RunFor(0.2f);
            Assert.False(induction.sprtBtnNext.GetComponent<BoxCollider>().enabled);

            // Three letters turn the collider on; the test's name puts the lower limit at two.
            ProjectZ.Host.Program.Touch("type lbPlayerName Ann");
            EngineHost.RunFor(0.2f);
            Assert.True(induction.sprtBtnNext.GetComponent<BoxCollider>().enabled);
            Game.Touch("press panInductionScreen OnBtnNextPress");
            // Pressing Next saves the typed name to the profile and places it in the next dialogue
            // line.
            Assert.Equal("Ann", UserProfile.Instance.Name);
            Assert.Equal("I am Ann, what the heck were you doing out there, all by yourself?", induction.lbDariusDialogue.text);
        }

        [Fact]
        public void AfterTheFourthHuntTheChatShowsKateAndItsPowerupRewardIsGrantedOnce()
        {
            UIRootController root = Game.LaunchToUIScene();
            Loadout.Instance.CurrentBow = BowShop.Instance.DefaultBow;
            // A saved hunt position of 3 makes these screens behave as after the fourth hunt,
            // which opens the chat.
            PlayerPrefs.SetInt("city1_hunting_currentMission", 3);
            Game.Touch("press playButtonWidget OnClick", "press wdtBtnNext OnClick");
            var chat = root.panChatScreen.GetComponent<UIChatScreenController>();
            Assert.StartsWith("Player, Kate here.", chat.lbOtherPersonDialogue.text);

            // Claiming the chat's reward leaves three radar powerups in the inventory.
            Game.Touch("press panChatScreen OnNextButtonPress", "press panPowerupRewardScreen OnClaimRewardScreenController");
            Assert.Equal(3u, PowerupsInventory.Instance.Count(PowerupType.Radar));
            // Turning the quest screen off and on reruns its activation; the chat must stay
            // hidden, so the reward cannot be offered a second time.
            root.panLevelSelectionScreen.gameObject.SetActive(false);
            root.panLevelSelectionScreen.gameObject.SetActive(true);
            Assert.False(chat.gameObject.activeSelf);
        }

        [Fact]
        public void APromocodeIsFetchedOnceAndRedeemingAnothersPaysBothPlayersWhileUnknownAndOwnCodesAreRefused()
        {
            UIRootController root = Game.LaunchToUIScene();
            // The server is disposed when the using block ends, so every request in the test
            // reaches it.
            using (var server = new GameServer().Start())
            {
                // Free gold opened before any sign-in shows a login widget; signing in there lets
                // the promocode manager ask the server for this player's code.
                Game.Touch("press panStatusBarScreen OnButtonIAPPress", "press panIAPScreen OnBtnFreeGoldPress");
                PlayGamesPlatform.AcceptSignIn = true;
                Game.Touch("press wdtLogin OnBtnLogInPress");
                // Waits for the server's answer on redeemed codes before reading the player's own
                // code.
                RunUntil(() => PromocodeManager.Instance.IsPromocodeRedeemedInfoAvailable);
                string own = PromocodeManager.Instance.Promocode;
                Assert.Equal(own, PlayerPrefs.GetString("PromocodeManager.Promocode.ReferralUsers"));
                // Exactly one query request, so the code is fetched once.
                Assert.Single(server.Requests, "/promocode/query");
                // The second user asks the server for its own code, which this game redeems below.
                string other = (string)((Hashtable)MiniJSON.jsonDecode(Friend("query?userIds=friend"))) ["promocode"];

                Game.Touch("press panPromocodeScreen OnBtnDismissPress", "press panIAPScreen OnBtnFreeGoldPress");
                var alerts = new List<string>();
                // Four attempts in order: an empty field, an unknown code, the player's own code,
                // then the other user's code; each shows one alert, whose title is recorded and
                // which is dismissed before the next try.
                foreach (string code in new[] { "", "zzzz", own, other })
                {
                    // The empty attempt types nothing into the field.
                    if (code != "") ProjectZ.Host.Program.Touch("type lbRedeemCode " + code);
                    Game.Touch("press wdtPromocode OnBtnRedeemCodePress");
                    RunUntil(() => GameObject.Find("lbTitle") != null);
                    alerts.Add(GameObject.Find("lbTitle").GetComponent<UILabel>().text);
                    Game.Touch("press prefabOneBtnAlertView(Clone) OnBtnOneClick");
                }
                Assert.Equal(new[] { "Invalid promocode", "Invalid promocode", "You cannot redeem your own promocode", "EARNED_GOLD" }, alerts);
                // Only the last attempt pays: 8 gold here, then 18 once the other user redeems
                // this player's code, 10 more, which matches the sharing user's gift in the sample
                // test below.
                Assert.Equal(8u, Wallet.Instance.Gold);

                Friend("redeem?userIds=friend&promocode=" + own);
                // The test relies on this pause and resume to make the game check the server for
                // rewards earned by its own code.
                EngineHost.ApplicationPause(true);
                EngineHost.ApplicationPause(false);
                RunUntil(() => Wallet.Instance.Gold > 8);
                Assert.Equal(18u, Wallet.Instance.Gold);
            }
        }

        [Fact]
        public void EachSampleButtonShowsTheServersAnswerOrItsError()
        {
            // The server runs for the whole test; the Sample scene writes each answer into the
            // first GUI label.
            using (new GameServer().Start())
            {
                Game.Launch(Game.NewDataFolder(), "Sample");
                EngineHost.RunFor(0.1f);
                Game.Touch("press Promocode");
                // The code request answers with a fixed code, which the test waits for in the
                // label.
                RunUntil(() => GUI.Labels[0].Contains("\"promocode\":\"ds89\""));
                Assert.Contains("\"promocode\":\"ds89\"", GUI.Labels[0]);
                // Types that same code into the text field at this screen position, so Redeem is
                // refused as the player's own code.
                ProjectZ.Host.Program.Touch("type 220,10 ds89");
                Game.Touch("press Redeem");
                RunUntil(() => !GUI.Labels[0].Contains("ds89"));
                Assert.Equal("Result = You cannot redeem your own promocode", GUI.Labels[0]);
                Game.Touch("press Gifts");
                // The gifts answer lists the gold for the sharing user and for the redeeming user.
                RunUntil(() => GUI.Labels[0].Contains("sharingUser"));
                Assert.Contains("\"sharingUser\":{\"gold\":10}", GUI.Labels[0]);
                Assert.Contains("\"redeemingUser\":{\"gold\":3}", GUI.Labels[0]);
            }
        }
    }
}
