/*
 * Routes game events to ad networks. It is a persistent singleton that builds one adapter per
 * network in Awake, then listens for screen, mission-end and reward-video messages. Interstitials
 * and reward videos are requested from adapters in the order given by an
 * AdNetworksPriorityManager, which is built from GeneralConfig and rebuilt whenever that config
 * updates. Interstitials are throttled by a cooldown stopwatch that restarts after each shown ad.
 * Non-bonus reward videos are throttled by a rolling one-day count of completed videos, kept as
 * timestamps in the persistent store. After most show attempts and after each finished video
 * callback, every adapter is asked to reload so the next request has inventory.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cynora.Behaviours;
using Cynora.Ads.MMedia;
using Cynora.Ads.Facebook;
using Cynora.Ads.AdMob;
using Cynora.Persistence;
using Cynora.Utils;
using Cynora.GUI.AlertView;

namespace Cynora.ProjectZ {
    public class AdManager : UnityPersistentSingleton<AdManager> {

        public AdManager() {

        }

        /// <summary>
        /// These are fallbacks used when GeneralConfig has no 'maxVideoAdsPerDay' or
        /// 'interstitialCooldownSeconds' entry; the configurable properties at the end of the class
        /// read those entries.
        /// </summary>
        private const int MAX_VIDEO_ADS_PER_DAY = 4;
        private const float INTERSTITIAL_COOLDOWN_SECONDS = 60f;
        /// <summary>
        /// Persistent store key for the '|'-separated list of reward-video completion times.
        /// </summary>
        private const string VIDEO_ADS_SHOWN_TIMESTAMPS_KEY = "AdManager.VideoAdsShownTimestamps";

        private AdNetworksPriorityManager adNetworksPriorityManager;
        /// <summary>
        /// One adapter per network id. Networks named in a priority list but missing here are
        /// skipped: with a warning in ShowInterstitial and HandleRewardAdVideoRequest, silently in
        /// HasRewardAdVideo.
        /// </summary>
        private IDictionary<AdNetworkId, AdNetworkAdapter> adNetworkAdapters;
        /// <summary>
        /// Only started once the first interstitial is actually shown; until then no cooldown
        /// applies.
        /// </summary>
        private Stopwatch interstitialCooldownStopwatch;

        /// <summary>
        /// Backing field that is loaded lazily from the persistent store on first access through
        /// VideoAdsShownTimestamps.
        /// </summary>
        private List<DateTime> _videoAdsShownTimestamps;

        /// <summary>
        /// The three Messenger listeners registered here are removed in OnDestroy with matching
        /// signatures. Dictionary.Add throws on a duplicate key, so each network id can appear only
        /// once.
        /// </summary>
        protected override void Awake() {
            base.Awake();

            Messenger.AddListener<string>("ScreenEnabled", HandleUIScreenEnable);
            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", HandleMissionEnd);
            Messenger.AddListener<AdLocation>("AdRewardVideoRequested", HandleRewardAdVideoRequest);

            adNetworkAdapters = new Dictionary<AdNetworkId, AdNetworkAdapter>();
            adNetworkAdapters.Add(AdNetworkId.AdMob, new AdMobAdapter());
            adNetworkAdapters.Add(AdNetworkId.Chartboost, new ChartboostAdapter());
            adNetworkAdapters.Add(AdNetworkId.FBAudienceNetwork, new FBAudienceNetworkAdaper());
            adNetworkAdapters.Add(AdNetworkId.MMedia, new MMediaAdapter());
            adNetworkAdapters.Add(AdNetworkId.UnityAds, new UnityAdsAdapter());
            adNetworkAdapters.Add(AdNetworkId.Heyzap, new HeyzapAdapter());

            // The priority manager reads the config once here; the ConfigUpdated subscription
            // keeps its lists in step with later config changes.
            adNetworksPriorityManager = new AdNetworksPriorityManager(GeneralConfig.Instance.Config);
            GeneralConfig.Instance.ConfigUpdated += HandleConfigUpdated;

            interstitialCooldownStopwatch = new Stopwatch();
        }

        private IEnumerator Start() {
            // Wait till the end of the frame so all Instances are created
            // Some Ad adapters are using the UnityPersistentSingleton.Instance results
            yield return new WaitForEndOfFrame();
            LoadAds();
        }

        /// <summary>
        /// Check whether a reward ad video is ready to show
        /// </summary>
        /// <returns><c>true</c>, if show reward ad video is ready to play, <c>false</c> otherwise.</returns>
        public bool HasRewardAdVideo(AdLocation location) {
            // Walks the reward-video priorities in order and stops at the first adapter reporting
            // a ready video for this location. The daily limit is not checked here, so true does
            // not by itself mean HandleRewardAdVideoRequest will play a video.
            AdNetworkAdapter availableNetwork = null;
            foreach(AdNetworkId networkId in adNetworksPriorityManager.RewardAdVideosPriorities) {
                if(adNetworkAdapters.ContainsKey(networkId)) {
                    AdNetworkAdapter networkCandidate = adNetworkAdapters[networkId];

                    if (networkCandidate.CanShowRewardAdVideo(location))
                    {
                        availableNetwork = networkCandidate;
                        break;
                    }
                }
            }

            return availableNetwork != null;
        }

        /// <summary>
        /// Goes straight to the Chartboost adapter, outside the priority list and the interstitial
        /// cooldown, and does not restart the cooldown stopwatch. A false return from
        /// ShowInterstitial is ignored, and ads are reloaded either way.
        /// </summary>
        private IEnumerator ShowMainMenuAd(float delay) {
            yield return new WaitForSeconds(delay);

            AdNetworkAdapter chartboostAdapter = adNetworkAdapters[AdNetworkId.Chartboost];
            chartboostAdapter.ShowInterstitial(AdLocation.MainMenuCrossPromotion);

            LoadAds();
        }

        /// <summary>
        /// Delayed end-of-mission path. Unlike the main menu ad, it goes through ShowInterstitial
        /// and so respects the cooldown and the priority order.
        /// </summary>
        private IEnumerator ShowQuestOverAd(float delay) {
            yield return new WaitForSeconds(delay);

            ShowInterstitial(AdLocation.QuestOver);
        }

        private void ShowInterstitial(AdLocation location) {
            // Example: with the default 60 second cooldown and 45 elapsed since the last shown
            // interstitial, this logs 15 left and returns without trying any network or reloading
            // ads. Before the first shown interstitial the stopwatch is not started, so nothing is
            // skipped.
            if (interstitialCooldownStopwatch.Started && interstitialCooldownStopwatch.ElapsedTime <= InterstitialCooldownSeconds) {
                Debug.Log(string.Format("Interstitial Cooldown period hit. Time left = {0}",
                    InterstitialCooldownSeconds - interstitialCooldownStopwatch.ElapsedTime));
                return;
            }

            ReadOnlyCollection<AdNetworkId> networksList = adNetworksPriorityManager.InterstitialPriorities;
            // The first adapter that actually shows an ad ends the loop. Adapters return false
            // when nothing is cached, which gives lower-priority networks their chance.
            foreach(AdNetworkId networkId in networksList) {
                if(adNetworkAdapters.ContainsKey(networkId)) {
                    AdNetworkAdapter network = adNetworkAdapters[networkId];
                    bool adWasShown = network.ShowInterstitial(AdLocation.QuestOver);

                    if(adWasShown) {
                        // Restarting here, and only after an ad was shown, is what starts the
                        // cooldown window.
                        OnInterstitialShow();
                        break;
                    }
                } else {
                    Debug.LogWarningFormat("Attempt to use Ad network '{0}' without corresponding adapter", networkId.Id);
                }
            }

            // Reloads every adapter whether or not an ad was shown, so a network that had no
            // inventory can cache an ad for next time.
            LoadAds();
        }

        /// <summary>
        /// Asks every registered adapter, whatever its priority or config enablement, to cache ads
        /// for all the locations it supports.
        /// </summary>
        private void LoadAds() {
            foreach(AdNetworkAdapter network in adNetworkAdapters.Values) {
                network.LoadAll();
            }
        }

        /// <summary>
        /// Writes go through the setter, which persists only when it is given a different list
        /// object. Callers therefore copy, change and assign a new list; changing the returned list
        /// in place would not be saved.
        /// </summary>
        private List<DateTime> VideoAdsShownTimestamps {
            get {
                if (_videoAdsShownTimestamps == null) {
                    _videoAdsShownTimestamps = LoadVideoAdsShownTimeStamps();
                }

                return _videoAdsShownTimestamps;
            }
            set {
                if (_videoAdsShownTimestamps != value) {
                    _videoAdsShownTimestamps = value;
                    SaveVideoAdsShownTimeStamps(_videoAdsShownTimestamps);
                }
            }
        }

        /// <summary>
        /// Prunes timestamps older than a day, saves the pruned list, and compares the remaining
        /// count with the limit. Example: with a limit of 4 and views 2, 10, 20 and 30 hours ago,
        /// the 30-hour entry is dropped and 3 &lt; 4 returns true. A view exactly 24 hours old is
        /// kept, because only TotalDays above 1 is removed.
        /// </summary>
        private bool AreVideoAdsUnderRateLimit() {
            DateTime currentTime = DateTime.Now;
            List<DateTime> adsShown = new List<DateTime>(VideoAdsShownTimestamps);

            adsShown.RemoveAll(delegate(DateTime t) {
                return (currentTime - t).TotalDays > 1d;
            });

            VideoAdsShownTimestamps = adsShown;

            return adsShown.Count < MaxVideoAdsPerDay;
        }

        private void HandleRewardAdVideoRequest(AdLocation location) {
            // Ends up holding the first network, in reward priority order, whose adapter reports a
            // ready video; it stays null if none does.
            AdNetworkAdapter availableNetwork = null;
            foreach(AdNetworkId networkId in adNetworksPriorityManager.RewardAdVideosPriorities) {
                if(adNetworkAdapters.ContainsKey(networkId)) {
                    AdNetworkAdapter networkCandidate = adNetworkAdapters[networkId];

                    if (networkCandidate.CanShowRewardAdVideo(AdLocation.Store))
                    {
                        availableNetwork = networkCandidate;
                        break;
                    }
                } else {
                    Debug.LogWarningFormat("Attempt to use Ad network '{0}' without corresponding adapter", networkId.Id);
                }
            }

            // BonusVideo requests skip the daily limit. Because of short-circuiting,
            // AreVideoAdsUnderRateLimit (and so the pruning of old timestamps) runs only for other
            // locations, and only when a network was found. No inventory and a reached limit both
            // show the same alert.
            bool showError = (availableNetwork == null) || (location != AdLocation.BonusVideo && !AreVideoAdsUnderRateLimit());
            if(showError) {
                AlertView.Instance.Init(Localization.Get("Video inventory is over for today. Come back tomorrow for more free gold."), null, Localization.Get("Ok").ToUpper());
                return;
            }

            // Only bonus videos after a hunting-series mission give a power-up: missions below 10
            // give slow time, 10 to 19 radar, 20 and up kill shot. Example: mission 15 gives a
            // radar. Everything else gives gold.
            AdRewardType rewardType = AdRewardType.Gold;
            if (location == AdLocation.BonusVideo)
            {
                Mission lastMission = GameManager.Instance.lastMission;
                if(lastMission.Series.Type == SeriesType.HuntingSeries)
                {
                    if (lastMission.Number < 10)
                        rewardType = AdRewardType.PowerupSlowTime;
                    else if (lastMission.Number < 20)
                        rewardType = AdRewardType.PowerupRadar;
                    else
                        rewardType = AdRewardType.PowerupFatal;
                }
            }
            else
            {
                rewardType = AdRewardType.Gold;
            }

            // The closure captures the requested location, the chosen network and the reward type,
            // so the adapter's later callback grants the reward decided at request time.
            Action<bool, int> adVideoFinishedCallback = delegate(bool sucess, int rewardAmount) {
                HandleRewardAdsVideoFinished(location, availableNetwork.NetworkId, sucess, rewardAmount, rewardType);
            };
            availableNetwork.ShowRewardAdVideo(AdLocation.Store, adVideoFinishedCallback);

            // Audio is paused right after the video is requested. It is resumed in
            // OnRewardAdVideoFinish once the adapter calls back.
            OnRewardAdVideoStart();
        }

        private void OnInterstitialShow() {
            interstitialCooldownStopwatch.Restart();
        }

        private void OnRewardAdVideoStart() {
            AudioManager.Instance.Pause();
        }

        /// <summary>
        /// Counts only successful views toward the daily limit, including bonus videos even though
        /// those are exempt from the check. Then it reloads ads so another video can be cached.
        /// </summary>
        private void OnRewardAdVideoFinish(bool success) {
            AudioManager.Instance.Resume();
            if (success) {
                List<DateTime> timestamps = new List<DateTime>(VideoAdsShownTimestamps);
                timestamps.Add(DateTime.Now);

                VideoAdsShownTimestamps = timestamps;
            }

            LoadAds();
        }

        /// <summary>
        /// Runs from the adapter's callback. On success it grants exactly one reward, shows the
        /// matching localized alert, and broadcasts 'VideoWatched'; on failure nothing is granted.
        /// In both cases OnRewardAdVideoFinish resumes audio and updates the count.
        /// </summary>
        private void HandleRewardAdsVideoFinished(AdLocation location, AdNetworkId network, bool success, int rewardAmount, AdRewardType rewardType) {
            if (success) {
                switch (rewardType)
                {
                    case AdRewardType.Gold:
                        // The gold amount is whatever the network passed to the callback.
                        Wallet.Instance.DepositGold((uint)rewardAmount, false);

                        // Show reward message
                        string goldAwardText = string.Format(Localization.Get(LocalizationKeys.EARNED_GOLD_KEY), 1);
                        AlertView.Instance.Init(goldAwardText, null, Localization.Get("Ok").ToUpper());
                        break;
                    case AdRewardType.PowerupSlowTime:
                        PowerupsInventory.Instance.AddBulletTime(1);

                        // Show reward message
                        string slowtimeAwardText = Localization.Get("YOU HAVE EARNED") + " 1 " + Localization.Get("SLOW TIME");
                        AlertView.Instance.Init(slowtimeAwardText, null, Localization.Get("Ok").ToUpper());
                        break;
                    case AdRewardType.PowerupRadar:
                        PowerupsInventory.Instance.AddRadar(1);
                        
                        // Show reward message
                        string radarAwardText = Localization.Get("YOU HAVE EARNED") + " 1 " + Localization.Get("RADAR");
                        AlertView.Instance.Init(radarAwardText, null, Localization.Get("Ok").ToUpper());
                        break;
                    case AdRewardType.PowerupFatal:
                        PowerupsInventory.Instance.AddFatal(1);
                        
                        // Show reward message
                        string killshotAwardText = Localization.Get("YOU HAVE EARNED") + " 1 " + Localization.Get("KILL SHOT");
                        AlertView.Instance.Init(killshotAwardText, null, Localization.Get("Ok").ToUpper());
                        break;
                }

                // Sent only on success. Listeners receive the network's display Name, such as
                // 'Chartboost', not its config id.
                Messenger.Broadcast<AdLocation, string>("VideoWatched", location, network.Name);
            }

            OnRewardAdVideoFinish(success);
        }

        #region Ad video persistance management
        /// <summary>
        /// Reads the string written by SaveVideoAdsShownTimeStamps. A missing or empty value yields
        /// an empty list, and any entry that is not a valid date makes DateTime.Parse throw.
        /// </summary>
        private List<DateTime> LoadVideoAdsShownTimeStamps() {
            List<DateTime> timestamps = new List<DateTime>();

            IPersistentStore ps = PersistentStoreFactory.GetPersistentStore();
            string timestampsString = ps.GetString(VIDEO_ADS_SHOWN_TIMESTAMPS_KEY, string.Empty);
            if (!string.IsNullOrEmpty(timestampsString)) {
                string[] stringArray = timestampsString.Split('|');
                foreach (string timeString in stringArray) {
                    // RoundtripKind keeps the DateTimeKind recorded by the 'O' format, so times
                    // taken from DateTime.Now read back as local and compare consistently with
                    // DateTime.Now.
                    timestamps.Add(DateTime.Parse(timeString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
                }
            }

            return timestamps;
        }

        /// <summary>
        /// Writes each time in the round-trip 'O' format, joined with '|'. An empty list stores an
        /// empty string, which loads back as an empty list.
        /// </summary>
        private void SaveVideoAdsShownTimeStamps(List<DateTime> timestamps) {
            IPersistentStore ps = PersistentStoreFactory.GetPersistentStore();

            List<string> stampsAsStringList = new List<string>();
            foreach (DateTime time in timestamps) {
                stampsAsStringList.Add(time.ToString("O"));
            }
            ps.SetString(VIDEO_ADS_SHOWN_TIMESTAMPS_KEY, string.Join("|", stampsAsStringList.ToArray()));
        }
        #endregion

        #region Event Handling

        private void HandleUIScreenEnable(string screenFriendlyName) {
            // Only the start screen triggers anything; every other screen name is ignored.
            if(screenFriendlyName.Equals(ScreenCode.StartScreen.FriendlyName)) {
                // Only show ad once the next mission number is above 4
                if(RegionManager.Instance.GetFirstRegion().HuntingSeries.GetNextMission().Number > 4) {
                    StartCoroutine(ShowMainMenuAd(1f));
                }
            }
        }

        private void HandleMissionEnd(MissionEndEventArgs e) {
            MixpanelReporter reporter = MixpanelReporter.Instance;

            // Do not show ads to paying customers
            if ((reporter.IsFirstTimeUser && !reporter.IsUserPaid) || 
                (!reporter.IsFirstTimeUser && !AppReceiptLogger.Instance.IsRecieptFound && !reporter.IsUserPaid)) {

                // Example: a next mission numbered 4 shows the quest-over ad four seconds later,
                // while 3 does not. The ad still passes through the cooldown check.
                if(RegionManager.Instance.GetFirstRegion().HuntingSeries.GetNextMission().Number > 3) {
                    StartCoroutine(ShowQuestOverAd(4f));
                }
            }
        }

        /// <summary>
        /// If the new config fails validation, the priority manager logs an error and keeps its
        /// previous lists.
        /// </summary>
        private void HandleConfigUpdated(Hashtable config) {
            adNetworksPriorityManager.UpdatePriorities(config);
        }

        #endregion
        #region lifecycle

        /// <summary>
        /// Removes the same three listeners added in Awake, so these messages stop reaching a
        /// destroyed instance.
        /// </summary>
        private void OnDestroy() {
            Messenger.RemoveListener<string>("ScreenEnabled", HandleUIScreenEnable);
            Messenger.RemoveListener<MissionEndEventArgs>("MissionEnded", HandleMissionEnd);
            Messenger.RemoveListener<AdLocation>("AdRewardVideoRequested", HandleRewardAdVideoRequest);
        }

        #endregion

        #region Configurable Values

        /// <summary>
        /// Read from GeneralConfig on every access, so a config update changes the limit without a
        /// restart. Convert.ToInt32 throws if the stored value cannot be converted.
        /// </summary>
        private int MaxVideoAdsPerDay {
            get {
                int maxVideoAds = MAX_VIDEO_ADS_PER_DAY;

                if (GeneralConfig.Instance.Config.ContainsKey("maxVideoAdsPerDay")) {
                    maxVideoAds = Convert.ToInt32(GeneralConfig.Instance.Config["maxVideoAdsPerDay"]);
                }

                return maxVideoAds;
            }
        }

        /// <summary>
        /// Read on every cooldown check, so a config update takes effect for the next interstitial.
        /// Convert.ToSingle throws on a value it cannot convert.
        /// </summary>
        private float InterstitialCooldownSeconds {
            get {
                float cooldown = INTERSTITIAL_COOLDOWN_SECONDS;

                if (GeneralConfig.Instance.Config.ContainsKey("interstitialCooldownSeconds")) {
                    cooldown = Convert.ToSingle(GeneralConfig.Instance.Config["interstitialCooldownSeconds"]);
                }

                return cooldown;
            }
        }

        #endregion
    }
}
