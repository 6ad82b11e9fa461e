/*
 * Drives the online arena end to end. Each test launches the game on a data folder, starts a
 * GameServer, and presses named widgets through Game.Touch, while RunUntil pumps engine frames
 * until the app's requests have answered. ToArenaCard brings Ann to the level selection with the
 * server's events and her record loaded. PlayTierOne then records Bob's session and starts tier
 * 1's match against it, and WinTierOne plays that match to a win. Server talks HTTP to the same
 * server directly, either to seed other players' data or to read back what the app sent. Each test
 * disposes the returned server through using, and the reward test reuses one data folder across
 * two launches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Cynora.ProjectZ;
using ProjectZ.Server;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    // The online arena and its timed events, from the start through typed touches, against the
    // server stand-in.
    public class ArenaTests
    {
        /// <summary>
        /// Waits by running whole engine frames, because a WWW request is not done until the frame
        /// count has moved past the frame that made it. The 1 ms sleep gives the background HTTP
        /// tasks time to run. The predicate is checked once more after the loop, so running out of
        /// time fails the test here and not at some later assertion.
        /// </summary>
        private static void RunUntil(Func<bool> done, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < seconds)
            {
                EngineHost.Frame();
                Thread.Sleep(1);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Returns null when no object has that name. Tests use this to tell which of two mutually
        /// exclusive labels is on screen, for example lbTimeLeft and lbNoEvents.
        /// </summary>
        private static string Text(string label)
        {
            GameObject found = GameObject.Find(label);
            return found == null ? null : found.GetComponent<UILabel>().text;
        }

        /// <summary>
        /// Sends its own request to the server on the loopback address, bypassing the game. A null
        /// form means a GET that returns the body. Any other string, the empty one included, is
        /// sent as a POST whose single field questData carries it. The calls block on .Result
        /// because tests are synchronous.
        /// </summary>
        private static string Server(string request, string form = null)
        {
            using (var client = new HttpClient())
            {
                string url = "http://127.0.0.1:" + GameServer.DefaultPort + request;
                if (form == null) return client.GetStringAsync(url).Result;
                return client.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> { ["questData"] = form })).Result.Content.ReadAsStringAsync().Result;
            }
        }

        // Another player's recorded session of the first city's first hunt: its kills at 2 and 4 s,
        // its end at the time given.
        private static void RecordBobsHunt(float end)
        {
            // The metadata names city 1 and quest 1, so matchmaking for Ann's tier-1 hunt can pick
            // this session. The two arrow hits at 2.0 and 4.0 s are what the replay test watches:
            // the opponent's zombie count drops at each of them.
            Server("/session_record", "{\"metadata\": {\"userId\": \"g-bob\", \"playerName\": \"Bob\", \"playerLevel\": 2, \"countryCode\": \"US\", \"cityNumber\": 1, \"questNumber\": 1},"
                + " \"timeline\": [{\"eventType\": \"arrow-hit\", \"result\": \"headshot\", \"time\": 2.0}, {\"eventType\": \"arrow-hit\", \"result\": \"kill\", \"time\": 4.0},"
                + " {\"eventType\": \"quest-ended\", \"success\": true, \"reason\": \"none\", \"time\": " + end + "}]}");
        }

        // Ann (user g-ann, level 3, past the first city's fourth hunt) launched on the data folder
        // given (a new one gets her preferences), back in the app with the server's events (as
        // given) and her record fetched, on the level selection where the first city's arena card
        // shows. The server stays up for the caller.
        private static GameServer ToArenaCard(string data, Action<GameServer> events = null)
        {
            // The preferences are written only into a folder that has none. A second launch on the
            // same folder therefore keeps whatever the first run saved, which the reward test
            // depends on.
            if (!File.Exists(Path.Combine(data, "PlayerPrefs.json")))
                File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"Ints\": {\"userLevel\": 3, \"city1_hunting_currentMission\": 3},"
                + " \"Strings\": {\"currentBow\": \"hunter-bow\", \"userProfile.userId\": \"g-ann\", \"userProfile.gpId\": \"g-ann\", \"userProfile.gpName\": \"Ann\"}}");
            Game.LaunchToUIScene(data, "Ann");
            // The server starts only after the launch, and the callback edits its event list
            // before the app is resumed. Whatever the callback leaves in place is what the app
            // sees.
            GameServer server = new GameServer().Start();
            events?.Invoke(server);
            // The pause and resume stand for leaving the app and returning to it. The wait below
            // counts on this return to load the server's events and Ann's record.
            EngineHost.ApplicationPause(true);
            EngineHost.ApplicationPause(false);
            // Ready means the events are known and, if an event is running, Ann's record for it
            // has also arrived. Without a current event no record is awaited.
            RunUntil(() => OnlineArenaManager.Instance.EventsAvailable && (!OnlineArenaManager.Instance.CurrentEventAvailable || OnlineArenaManager.Instance.UserEventRecordAvailable));
            Game.Touch("press playButtonWidget OnClick", "press wdtBtnNext OnClick");
            // Exactly one of the two labels is expected: the time left when an event runs, or the
            // no-events notice otherwise.
            RunUntil(() => Text("lbTimeLeft") != null || Text("lbNoEvents") != null);
            return server;
        }

        // From the arena card to tier 1's match against Bob, under way (the arena HUD shown).
        private static GameServer PlayTierOne(float bobsEnd, string data = null)
        {
            // The server has to be running before Bob's session can be posted, so the recording
            // comes after ToArenaCard.
            GameServer server = ToArenaCard(data ?? Game.NewDataFolder());
            RecordBobsHunt(bobsEnd);
            Game.Touch("press btnArenaPlay OnClick", "press Container - Tier 1 OnClick", "press wdtQuestSpecifications OnBtnPlayPress");
            // The wait is allowed 20 s because matchmaking and the mission scene load both happen
            // before the arena HUD turns on.
            RunUntil(() => UIRootController.Instance.panHUDOnlineArenaScreen.gameObject.activeSelf, 20);
            return server;
        }

        // Ann shoots every 4 s until the arena's game over shows, and her record is updated.
        private static void WinTierOne(UIRootController root)
        {
            // The loop is capped at 12 shots, so a match that never ends cannot hang the test; it
            // fails at the RunUntil below instead. The loop stops as soon as the arena's game-over
            // screen appears.
            for (int i = 0; i < 12 && !root.panGameOverOnlineArenaScreen.gameObject.activeSelf; i++)
            {
                Game.Shoot();
                EngineHost.RunFor(3.6f);
            }
            RunUntil(() => OnlineArenaManager.Instance.UserRecordUpdated);
            // "+10" is the trophy gain shown on the game-over screen. The win test checks the same
            // 10 in the stored record and on the server.
            Assert.Equal("+10", Text("lbPlayerTrophiesWon"));
        }

        [Fact]
        public void TheArenaCardShowsThatNoEventRunsAndOnceOneRunsItsTimeLeft()
        {
            // The callback empties the server's event list before the app fetches it, so the card
            // opens in its no-events state.
            using (GameServer server = ToArenaCard(Game.NewDataFolder(), events => events.ArenaEvents.Clear()))
            {
                Assert.Equal("NO EVENTS RIGHT NOW", Text("lbNoEvents"));
                Assert.Null(Text("lbTimeLeft"));

                // An event that started a day ago and ends an hour from now counts as running. The
                // app only learns about it after the next pause and resume.
                server.ArenaEvents.Add(("arena-1", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddHours(1)));
                EngineHost.ApplicationPause(true);
                EngineHost.ApplicationPause(false);
                RunUntil(() => OnlineArenaManager.Instance.CurrentEventAvailable);
                Game.Touch("press btnArenaConnect OnClick");
                Assert.Equal("CURRENT EVENT", Text("lbEventName"));
                // The event ends an hour after it was added, and a little time has passed since,
                // so the remaining time reads 59 minutes. The seconds keep changing, so they are
                // matched only as two digits.
                Assert.Matches(@"^0d 00h 59m \d\ds$", Text("lbTimeLeft"));
                Assert.Null(Text("lbNoEvents"));
            }
        }

        [Fact]
        public void MatchMakingSaysItFailedWithoutAnotherPlayersSessionAndFindsBobsOnceRecorded()
        {
            using (ToArenaCard(Game.NewDataFolder()))
            {
                UIRootController root = UIRootController.Instance;
                Game.Touch("press btnArenaPlay OnClick", "press Container - Tier 1 OnClick", "press wdtQuestSpecifications OnBtnPlayPress");
                // No other player's session has been recorded on this server yet, so matchmaking
                // has nothing to pick.
                RunUntil(() => Text("lbStatusMessage") == "Searching Failed");
                Game.Touch("press panOnlineArenaMatchMakingScreen OnBtnDismissPress");
                Assert.True(root.panTierSelectionScreen.gameObject.activeSelf);

                // Bob's end time of 9 s is not used by this test. It only needs a session to exist
                // when Play is pressed again from the tier selection.
                RecordBobsHunt(9f);
                Game.Touch("press wdtQuestSpecifications OnBtnPlayPress");
                RunUntil(() => Text("lbOpponentName") == "Bob");
                // Bob's level comes from the playerLevel of 2 in his recorded metadata.
                Assert.Equal("2", Text("lbOpponentLevel"));
                Assert.Equal("city1_bait", Application.loadedLevelName);
            }
        }

        [Fact]
        public void TheOpponentsRecordedKillsReplayOnItsTimelineAndQuittingLosesOnTheArenaGameOver()
        {
            using (PlayTierOne(9f))
            {
                UIRootController root = UIRootController.Instance;
                // Both sides start with 3 zombies. After 2.2 s the replay has passed Bob's
                // headshot at 2.0 s, and after another 2 s it has passed his kill at 4.0 s, so his
                // count goes 3, 2, 1. Ann has not shot, so hers stays at 3.
                Assert.Equal("3", Text("lbOpponentZombieCount"));
                EngineHost.RunFor(2.2f);
                Assert.Equal("2", Text("lbOpponentZombieCount"));
                EngineHost.RunFor(2f);
                Assert.Equal("1", Text("lbOpponentZombieCount"));
                Assert.Equal("3", Text("lbMyZombieCount"));

                // Quitting goes through a confirmation alert. Its second button confirms, and the
                // arena's game-over screen appears in the same touch.
                Game.Touch("press panHUDOnlineArenaScreen OnButtonQuitPress", "press prefabTwoBtnAlertView(Clone) OnBtnTwoClick");
                Assert.True(root.panGameOverOnlineArenaScreen.gameObject.activeSelf);
                Assert.False(root.panHUDOnlineArenaScreen.gameObject.activeSelf);
                Assert.Equal(OnlineArenaEndResult.Lose, OnlineArenaGameplayManager.Instance.QuestEndResult);
                Assert.Equal("Quest Failed", Text("lbPlayerTime"));
                Assert.Equal("Bob", Text("lbOpponentName"));
            }
        }

        [Fact]
        public void AWinAddsTheTiersTrophiesToTheRecordAndTheLeaderboardListsPlayersByTrophies()
        {
            // Bob's session ends at 30 s, so Ann's shots can finish the hunt before his replay
            // does, and the match counts as her win.
            using (PlayTierOne(30f))
            {
                UIRootController root = UIRootController.Instance;
                // This seeds a second player on the event with a tier-3 win, so the leaderboard
                // has a row above Ann. The empty form makes it a POST.
                Server("/timed_event/g-carl?eventId=arena-1&tierNumber=3&questResult=Win&cityNumber=1", "");
                WinTierOne(root);
                Assert.Equal(10, OnlineArenaManager.Instance.UserEventRecord.Tropies);
                Assert.Contains("\"trophies\":10", Server("/timed_event/g-ann?eventId=arena-1"));

                Game.Touch("press panGameOverOnlineArenaScreen OnBtnLeaderboardPress");
                var rows = root.panOnlineArenaProgressScreen.GetComponent<UIOnlineArenaLeaderboardController>().wdtUsers;
                // The leaderboard fills asynchronously. Row 1 becoming active means both rows are
                // filled.
                RunUntil(() => rows[1].gameObject.activeSelf);
                var first = rows[0].GetComponent<UIOnlineArenaLeaderboardUserInfo>();
                var second = rows[1].GetComponent<UIOnlineArenaLeaderboardUserInfo>();
                // g-carl's 14 trophies are what the server credited for his tier-3 win. They put
                // him first, ahead of Ann's 10.
                Assert.Equal(new[] { "1", "g-carl", "14" }, new[] { first.lbRank.text, first.lbName.text, first.lbTrophies.text });
                Assert.Equal(new[] { "2", "10" }, new[] { second.lbRank.text, second.lbTrophies.text });
                // The outline is checked on Ann's row, the second one, which belongs to the player
                // running the game.
                Assert.True(second.sprtOutline.gameObject.activeSelf);
            }
        }

        [Fact]
        public void AReachedThresholdsRewardIsClaimedOnceAndTheEventsRewardOnceItIsOver()
        {
            // The folder is kept in a variable so the second launch below runs on the same saved
            // preferences.
            string data = Game.NewDataFolder();
            using (GameServer server = PlayTierOne(30f, data))
            {
                UIRootController root = UIRootController.Instance;
                WinTierOne(root);
                uint cash = Wallet.Instance.Cash;
                Game.Touch("press panGameOverOnlineArenaScreen OnBtnNextPress");
                Assert.Equal("100", Text("lbRewardAmount0"));
                Game.Touch("press panOnlineArenaClaimRewardScreen OnBtnClaimPress");
                Assert.Equal(cash + 100, Wallet.Instance.Cash);
                Assert.True(root.panTierSelectionScreen.gameObject.activeSelf);
                // Program.Touch returns its result as text. After the claim the reward screen is
                // no longer active, so a second press on it finds nothing to press and nothing
                // more is paid.
                Assert.StartsWith("no active", ProjectZ.Host.Program.Touch("press panOnlineArenaClaimRewardScreen OnBtnClaimPress"));
                Assert.False(OnlineArenaEventRewardsManager.Instance.IsUserRewardAvailable);

                // The event is to end in 3 s: back in the app, the player learns it; then it ends.
                server.ArenaEvents[0] = ("arena-1", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddSeconds(3));
                EngineHost.ApplicationPause(true);
                EngineHost.ApplicationPause(false);
                // The default 10 s limit is enough for the 3 s until the event ends, after which
                // the event reward is expected to become available.
                RunUntil(() => OnlineArenaEventRewardsManager.Instance.IsUserRewardAvailable);
            }
            // The next launch: the arena card offers the event's reward (its 10 trophies reached 100
            // cash), paid once.
            using (ToArenaCard(data, events => events.ArenaEvents.RemoveAt(0)))
            {
                UIRootController root = UIRootController.Instance;
                uint cash = Wallet.Instance.Cash;
                Assert.Equal("COLLECT YOUR EVENT REWARDS", Text("lbCollectRewards"));
                Game.Touch("press btnArenaClaim OnClick");
                Assert.True(root.panOnlineArenaEventRewardClaimScreen.gameObject.activeSelf);
                Assert.Equal("100", Text("lbRewardAmount0"));
                // The 100 cash is credited by the claim touch itself, while the event reward
                // screen is showing.
                Assert.Equal(cash + 100, Wallet.Instance.Cash);
                Assert.Equal("NEXT EVENT", Text("lbEventName"));
                Assert.StartsWith("no active", ProjectZ.Host.Program.Touch("press btnArenaClaim OnClick"));
                Assert.False(OnlineArenaEventRewardsManager.Instance.IsUserRewardAvailable);
            }
        }

        [Fact]
        public void AnEnergyEntryOfARewardTableIsAnEnergyReward()
        {
            // A reward table is a plain Hashtable keyed by name. The "energy" entry of 2 has to
            // come out as an Energy reward of 2.
            var rewards = new Cynora.ProjectZ.TimedEvents.Rewards(new System.Collections.Hashtable { { "energy", 2 } });
            Assert.Equal(2, rewards.AvailableRewards[Cynora.ProjectZ.TimedEvents.EventRewardType.Energy]);
        }

        [Fact]
        public void OnlineArenaTestLogsTheBundledTiersAndRewards()
        {
            var logs = new List<string>();
            // The callback is removed again right after the single frame, so later tests do not
            // keep adding to this list.
            Application.LogCallback log = (text, stack, type) => logs.Add(text);
            Application.logMessageReceived += log;
            Game.Launch(Game.NewDataFolder(), "OnlineArenaTest");
            EngineHost.Frame();
            Application.logMessageReceived -= log;
            // The eight messages are looked for as a run starting at "GetTierForTrophies 8". If
            // that message is missing, IndexOf returns -1 and GetRange throws, which fails the
            // test.
            Assert.Equal(new[] { "GetTierForTrophies 8", "30", "45", "rewards are 100", "rewards are 200", "rewards are 300", "rewards are 500", "rewards are 1000" },
                logs.GetRange(logs.IndexOf("GetTierForTrophies 8"), 8));
        }
    }
}
