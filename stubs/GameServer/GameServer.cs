// Stand-in for the game's server: a small HTTP server on 127.0.0.1 that answers only what the
// game asks at start-up: the ping, the version check (liveVersion, minimumVersion), the config
// download, the asset-bundle manifest asset_bundles_manifest_current4.json and the zipped bundles
// it lists. The bundles are blank files it builds itself (a bundle of scenes lists its scenes, one
// a line). A quest session posted to session_record (its questData form field) is kept in
// SessionRecords, and the game statistics posted to game_stats (gameStatsLoggerURL; its
// gameProperties field) in GameStats. Any other path answers 404. Every request path is recorded
// in Requests and printed. It also answers the promocode service's routes (see Promocode) and the online
// arena's (see Arena).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace ProjectZ.Server
{
    public class GameServer : IDisposable
    {
        // The port the game's bundled config names.
        public const int DefaultPort = 8642;

        // The bundles the game knows; the first eleven are the prerequisites every player needs
        // (the common ones and the first city). abl_ui_scenes holds UIScene, each *_scene bundle
        // one scene named after it, the others no scene.
        private static readonly string[] BundleIds =
        {
            "abl_weapons", "abl_zombies", "abl_characters", "abl_props", "abl_ui_scenes", "abl_ui_assets",
            "abl_city1_bait_scene", "abl_city1_survivor_scene", "abl_city1_supply_collector_scene",
            "abl_city1_sample_collector_scene", "abl_city1_safehouse_scene",
            "abl_city2_burger_scene", "abl_city2_computer_shop_scene", "abl_city2_container_scene",
            "abl_city2_cross_roads_scene", "abl_city2_hotel_scene",
            "abl_city3_building_trio_scene", "abl_city3_cargo_port_scene", "abl_city3_slum_scene",
            "abl_city3_slum_dock_scene", "abl_city3_warehouse_scene",
            "abl_city4_env1_scene",
        };
        private const int PrerequisiteCount = 11;

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();

        public GameServer(int port = DefaultPort)
        {
            Port = port;
            foreach (string id in BundleIds)
                bundles[id + ".zip"] = Zip(id, id == "abl_ui_scenes" ? "Assets/Scenes/UIScene.unity" : id.EndsWith("_scene") ? id : "");
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public int Port { get; private set; }
        public string LiveVersion { get; set; } = "1.0.0";
        public string MinimumVersion { get; set; } = "1.0.0";
        public string ConfigVersion { get; set; } = "1.1";
        public string BundleVersion { get; set; } = "1.0";
        public List<string> Requests { get; } = new List<string>();
        public List<string> SessionRecords { get; } = new List<string>();
        public List<string> GameStats { get; } = new List<string>();

        public GameServer Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
            Console.WriteLine("[server] listening on 127.0.0.1:" + Port + " (liveVersion " + LiveVersion + ", minimumVersion " + MinimumVersion + ")");
            return this;
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception e) { Console.WriteLine("[server] " + e.Message); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            lock (Requests) Requests.Add(path);
            Console.WriteLine("[server] " + context.Request.HttpMethod + " " + path);
            byte[] body = null;
            if (path == "/ping") body = Text("pong");
            else if (path == "/version_check") body = Text("{\"liveVersion\": \"" + LiveVersion + "\", \"minimumVersion\": \"" + MinimumVersion + "\"}");
            else if (path == "/general_config_android.json") body = Text(Config());
            else if (path == "/AssetBundles/Android/asset_bundles_manifest_current4.json") body = Text(Manifest());
            else if (path.StartsWith("/AssetBundles/Android/")) bundles.TryGetValue(path.Substring("/AssetBundles/Android/".Length), out body);
            else if (path == "/session_record" && context.Request.HttpMethod == "POST")
            {
                string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                string record = form.Split('&').Where(f => f.StartsWith("questData=")).Select(f => WebUtility.UrlDecode(f.Substring("questData=".Length))).FirstOrDefault();
                lock (SessionRecords) SessionRecords.Add(record);
                Console.WriteLine("[server] session recorded: " + record);
                body = Text("ok");
            }
            else if (path.StartsWith("/promocode/")) body = Promocode(path.Substring("/promocode/".Length), context.Request);
            else if (path == "/game_stats" && context.Request.HttpMethod == "POST") body = Text(RecordGameStats(context.Request));
            else body = Arena(path, context.Request);
            context.Response.StatusCode = body == null ? 404 : 200;
            body = body ?? Text("not found");
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        // The promocode service (the config's promocodeBaseURL, routes under /promocode/), state in
        // memory. A user is named by the ids the game sends (userIds, comma-separated; the first is
        // the one the state is kept under). query gives the user's one referral code (made on the
        // first query); redeem takes another user's code once a user (the redeemer's gift in the
        // answer, the owner's reward queued); redeem_status says whether the user has redeemed a
        // code; rewards hands over the user's queued rewards (then none are left); gifts gives what
        // the sharing and the redeeming user get. A refusal answers {"error": text}.
        public uint SharingGold { get; set; } = 10;
        public uint RedeemingGold { get; set; } = 3;
        private readonly Dictionary<string, string> promocodes = new Dictionary<string, string>();
        private readonly Dictionary<string, string> redeemed = new Dictionary<string, string>();
        private readonly Dictionary<string, int> pendingRewards = new Dictionary<string, int>();
        // Codes are made from a fixed seed: each run of the server hands out the same ones in turn.
        private readonly Random random = new Random(16);

        private byte[] Promocode(string route, HttpListenerRequest request)
        {
            var data = System.Web.HttpUtility.ParseQueryString(request.Url.Query);
            if (request.HttpMethod == "POST")
                using (var reader = new StreamReader(request.InputStream)) data.Add(System.Web.HttpUtility.ParseQueryString(reader.ReadToEnd()));
            string user = (data["userIds"] ?? "").Split(',')[0];
            string code = data["promocode"] ?? "";
            lock (promocodes)
            {
                if (route == "gifts")
                    return Text("[{\"promocodeType\": 0, \"gift\": {\"sharingUser\": {\"gold\": " + SharingGold + "}, \"redeemingUser\": {\"gold\": " + RedeemingGold + "}}}]");
                if (user == "") return Text("{\"error\": \"No user id\"}");
                if (route == "query")
                {
                    if (!promocodes.ContainsKey(user))
                    {
                        string made;
                        do made = new string(Enumerable.Range(0, 4).Select(i => "abcdefghijklmnopqrstuvwxyz0123456789"[random.Next(36)]).ToArray());
                        while (promocodes.ContainsValue(made));
                        promocodes[user] = made;
                    }
                    return Text("{\"promocode\": \"" + promocodes[user] + "\", \"promocodeType\": 0}");
                }
                if (route == "redeem_status")
                    return Text("[{\"promocodeType\": 0, \"isRedeemed\": " + (redeemed.ContainsKey(user) ? "true" : "false") + "}]");
                if (route == "rewards")
                {
                    pendingRewards.TryGetValue(user, out int count);
                    pendingRewards.Remove(user);
                    string rewards = count == 0 ? "" : "{\"reward\": {\"rewardCount\": " + count + ", \"gift\": {\"gold\": " + SharingGold + "}}}";
                    return Text("[{\"userId\": \"" + user + "\", \"rewards\": [" + rewards + "]}]");
                }
                if (route == "redeem")
                {
                    string owner = promocodes.FirstOrDefault(entry => entry.Value == code).Key;
                    if (owner == null) return Text("{\"error\": \"Invalid promocode\"}");
                    if (owner == user) return Text("{\"error\": \"You cannot redeem your own promocode\"}");
                    if (redeemed.ContainsKey(user)) return Text("{\"error\": \"Promocode already redeemed\"}");
                    redeemed[user] = code;
                    pendingRewards[owner] = pendingRewards.TryGetValue(owner, out int queued) ? queued + 1 : 1;
                    return Text("{\"promocode\": \"" + code + "\", \"gift\": {\"gold\": " + RedeemingGold + "}}");
                }
            }
            return null;
        }

        // The online arena's routes (the config's timedEventsDataURL, timedEventBaseURL, tierDataURL,
        // onlineRewadsURL, leaderboardURL and the GET side of sessionRecordURL), state in memory.
        // ArenaEvents are the arena's timed events (id, start, end; UTC); a user's record in an event
        // (trophies, named after the player of the user's latest recorded session) is made at its
        // first fetch; a won quest adds the trophies of its tier (the tier data's per-tier trophies
        // times the city number) and answers the reward thresholds it crossed. Match-making hands out
        // the latest recorded session of the same city and quest by another user while the event
        // runs. The tier and reward tables are the game's own bundled ones (Resources/Data/TimedEvents).
        public List<(string Id, DateTime Start, DateTime End)> ArenaEvents { get; } = new List<(string, DateTime, DateTime)>
        {
            ("arena-1", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(2)),
            ("arena-2", DateTime.UtcNow.AddDays(3), DateTime.UtcNow.AddDays(10)),
        };
        private readonly Dictionary<(string Event, string User), int> trophies = new Dictionary<(string, string), int>();
        private static readonly string ArenaData = Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "TimedEvents", "OnlineArena");

        // The arena's running event, or null.
        private string RunningEvent()
        {
            return ArenaEvents.Where(e => e.Start <= DateTime.UtcNow && e.End > DateTime.UtcNow).Select(e => e.Id).FirstOrDefault();
        }

        private byte[] Arena(string path, HttpListenerRequest request)
        {
            var query = System.Web.HttpUtility.ParseQueryString(request.Url.Query);
            string eventId = query["eventId"], user = path.Split('/').Last();
            if (path == "/tier_data") return File.ReadAllBytes(Path.Combine(ArenaData, "TierData.json"));
            if (path == "/online_rewards") return File.ReadAllBytes(Path.Combine(ArenaData, "OnlineRewards.json"));
            if (path == "/timed_events_data")
                return Json(new JsonObject
                {
                    ["onlineArenaEvents"] = new JsonArray(ArenaEvents.Select(e => (JsonNode)new JsonObject
                    {
                        ["eventId"] = e.Id, ["startTime"] = e.Start.ToString("s"), ["endTime"] = e.End.ToString("s"), ["isEnabled"] = true,
                    }).ToArray()),
                    ["massacreModeEvents"] = new JsonArray(),
                });
            if (path == "/session_record" && request.HttpMethod == "GET")
            {
                if (eventId == null || eventId != RunningEvent()) return Json(new JsonObject { ["status"] = "failed", ["failureType"] = 1 });
                JsonNode session;
                lock (SessionRecords)
                    session = SessionRecords.Where(r => r != null).Select(r => JsonNode.Parse(r)).LastOrDefault(r => r["metadata"]["userId"]?.ToString() != query["userId"]
                        && r["metadata"]["cityNumber"]?.ToString() == query["cityNumber"] && r["metadata"]["questNumber"]?.ToString() == query["questNumber"]);
                if (session != null) return Json(new JsonObject { ["status"] = "ok", ["questData"] = session });
                Console.WriteLine("[server] no recorded session of city " + query["cityNumber"] + " quest " + query["questNumber"] + " by another user");
                return Json(new JsonObject { ["status"] = "failed", ["failureType"] = 0 });
            }
            if (eventId == null || !ArenaEvents.Any(e => e.Id == eventId)) return null;
            lock (trophies)
            {
                if (path.StartsWith("/leaderboard/"))
                {
                    var board = trophies.Where(t => t.Key.Event == eventId).OrderByDescending(t => t.Value).ThenBy(t => t.Key.User).ToList();
                    return Json(new JsonObject
                    {
                        ["userRank"] = board.FindIndex(t => t.Key.User == user) + 1,
                        ["leaderboard"] = new JsonArray(board.Take(10).Select(t => (JsonNode)new JsonObject { ["name"] = PlayerName(t.Key.User), ["trophies"] = t.Value }).ToArray()),
                    });
                }
                if (!path.StartsWith("/timed_event/")) return null;
                trophies.TryGetValue((eventId, user), out int before);
                int after = before;
                var crossed = new JsonArray();
                if (request.HttpMethod == "POST")
                {
                    if (eventId != RunningEvent()) return null;
                    JsonNode tiers = JsonNode.Parse(File.ReadAllText(Path.Combine(ArenaData, "TierData.json")));
                    if (query["questResult"] == "Win")
                        after += (int)tiers["numOfTropiesWonPerTier"][int.Parse(query["tierNumber"]) - 1] * int.Parse(query["cityNumber"]);
                    foreach (JsonNode threshold in JsonNode.Parse(File.ReadAllText(Path.Combine(ArenaData, "OnlineRewards.json")))["rewardThresholds"].AsArray())
                        if ((int)threshold > before && (int)threshold <= after) crossed.Add((int)threshold);
                    Console.WriteLine("[server] arena " + eventId + ": " + user + " " + query["questResult"] + " at tier " + query["tierNumber"] + ", trophies " + before + " -> " + after);
                }
                trophies[(eventId, user)] = after;
                var record = new JsonObject
                {
                    ["userId"] = user, ["userName"] = PlayerName(user), ["trophies"] = after,
                    ["rank"] = trophies.Count(t => t.Key.Event == eventId && t.Value > after) + 1,
                };
                if (request.HttpMethod != "POST") return Json(new JsonObject { ["userRecord"] = record });
                return Json(new JsonObject { ["userRecord"] = record, ["rewards"] = new JsonObject { ["gameReward"] = new JsonObject(), ["tierReward"] = crossed } });
            }
        }

        // The player's name of the user's latest recorded session, or the user id.
        private string PlayerName(string user)
        {
            lock (SessionRecords)
                return SessionRecords.Where(r => r != null).Select(r => JsonNode.Parse(r)["metadata"]).LastOrDefault(m => m["userId"]?.ToString() == user)?["playerName"]?.ToString() ?? user;
        }

        private static byte[] Json(JsonNode node) { return Text(node.ToJsonString()); }

        private string Config()
        {
            string url = "http://127.0.0.1:" + Port;
            var entries = new[]
            {
                "\"version\": \"" + ConfigVersion + "\"",
                "\"versionCheck2URL\": \"" + url + "/version_check\"", "\"pingURL\": \"" + url + "/ping\"",
                "\"resourcesURLBase\": \"" + url + "\"", "\"promocodeBaseURL\": \"" + url + "/promocode\"",
                "\"leaderboardURL\": \"" + url + "/leaderboard/\"", "\"onlineRewadsURL\": \"" + url + "/online_rewards\"",
                "\"sessionRecordURL\": \"" + url + "/session_record\"", "\"tierDataURL\": \"" + url + "/tier_data\"",
                "\"timedEventBaseURL\": \"" + url + "/timed_event\"", "\"timedEventsDataURL\": \"" + url + "/timed_events_data\"",
                "\"gameStatsLoggerURL\": \"" + url + "/game_stats\"",
                "\"interstitialCooldownSeconds\": 120", "\"maxVideoAdsPerDay\": 10",
                "\"adPriorities\": {\"interstitials\": {\"adMob\": 1, \"heyzap\": 2, \"chartboost\": 3, \"fbAudienceNetwork\": 4, \"mMedia\": 5}, "
                    + "\"rewardAdVideos\": {\"chartboost\": 1, \"unityAds\": 2}}",
            };
            return "{" + string.Join(", ", entries) + "}";
        }

        private string RecordGameStats(HttpListenerRequest request)
        {
            string form;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) form = reader.ReadToEnd();
            string stats = System.Web.HttpUtility.ParseQueryString(form)["gameProperties"];
            lock (GameStats) GameStats.Add(stats);
            Console.WriteLine("[server] game stats " + stats);
            return "ok";
        }

        private string Manifest()
        {
            var entries = BundleIds.Select((id, i) => "{\"id\": \"" + id + "\", \"version\": \"" + BundleVersion
                + "\", \"name\": \"" + id + ".zip\", \"compressedSize\": " + bundles[id + ".zip"].Length
                + ", \"pinned\": false, \"prerequisite\": " + (i < PrerequisiteCount ? "true" : "false") + "}");
            return "{\"bundles\": [" + string.Join(", ", entries) + "]}";
        }

        private static byte[] Zip(string name, string scenes)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                writer.Write(scenes);
            return stream.ToArray();
        }

        private static byte[] Text(string text) { return Encoding.UTF8.GetBytes(text); }
    }
}
