/*
 * Records analytics for hunting-series quests and posts them as JSON when the quest ends. Message
 * handlers registered in OnEnable drive it: a mission start captures a metadata table and opens an
 * empty timeline, hit, kill and powerup messages append timestamped events while the recording
 * flag is set, and the mission end appends a QuestEndEvent, serializes metadata and timeline, and
 * posts them from a coroutine. Social network identities received earlier are kept in the
 * persistent store under per-network keys and copied into the metadata of later sessions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Cynora.Behaviours;
using Cynora.Persistence;
using Cynora.Social;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Records game session events during a quest.
	/// </summary>
	public class QuestSessionRecorder : UnityPersistentSingleton<QuestSessionRecorder>
	{
		/// <summary>
		/// These prefixes name both the persistent-store keys (through BuildKey) and the metadata
		/// keys, e.g. "fb" gives the metadata keys "fbId" and "fbName".
		/// </summary>
		private const string FB_NETWORK_PREFIX = "fb";

		private const string GC_NETWORK_PREFIX = "gc";

		private const string GP_NETWORK_PREFIX = "gp";

		/// <summary>
		/// Replaced with a new list at each recorded quest start; null until the first
		/// hunting-series quest starts.
		/// </summary>
		private IList<QuestSessionTimelineEvent> sessionTimeline;

		/// <summary>
		/// Rebuilt from scratch at each recorded quest start, so the "questSuccess" key added at
		/// quest end cannot collide with an earlier session's entry, which Hashtable.Add would
		/// reject.
		/// </summary>
		private Hashtable sessionMetadata;

		/// <summary>
		/// Gates AddTimelineEvent and OnQuestEnd: set only by OnQuestStart for hunting-series
		/// quests and cleared after the session is sent, so events outside such a quest are
		/// dropped.
		/// </summary>
		private bool recording;

		private IPersistentStore persistentStore;

		/// <summary>
		/// Set when the "ZombieSpawnsDone" message arrives and reset to 0 at each timeline start;
		/// used as the QuestEndEvent time instead of the current session clock.
		/// </summary>
		private float actualSessionEndTime;

		/// <summary>
		/// Hook up event listeners.
		/// </summary>
		private void OnEnable ()
		{
			// The store is fetched before the handlers are registered, so the social-data methods
			// that read and write it already have it when any handler runs.
			persistentStore = PersistentStoreFactory.GetPersistentStore ();

			// Missions.
			Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnQuestStart);
			Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnQuestEnd);

			// Zombies.
			Messenger.AddListener("ZombieSpawnsDone", OnAllZombiesKilled);
			Messenger.AddListener<Transform, float, ZombiePart>("OnZombieHit", OnZombieHit);
			Messenger.AddListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);

			// Powerups.
			Messenger.AddListener<BulletTimeConfig>("BulletTimeActivated", OnBulletTimeActivated);
			Messenger.AddListener("FatalArrowActivated", OnFatalArrowActivated);
			Messenger.AddListener("RadarActivated", OnRadarActivated);

			// Pause / Resume.
			Messenger.AddListener("GamePaused", OnGamePause);
			Messenger.AddListener("GameResumed", OnGameResume);

			// Social.
			Messenger.AddListener<UnityEngine.SocialPlatforms.ISocialPlatform>("SocialGamingNetworkLogInSucceeded", OnGamingNetworkLoggedIn);			
			Messenger.AddListener<UserProfileFetchEventArgs>("SocialNetworkUserProfileFetchSucceeded", OnUserProfileFetched);
		}

		/// <summary>
		/// Captures the session metadata.
		/// </summary>
		private void CaptureSessionMetadata (MissionStartEventArgs e)
		{
			// Reads the profile, app info, loadout, powerup inventory and level singletons at the
			// moment the quest starts, so changes made during the quest do not show in the
			// metadata.
			Mission quest = e.Mission;
			sessionMetadata = new Hashtable ();
			sessionMetadata.Add ("userId",           UserProfile.Instance.UserId);
			sessionMetadata.Add ("appVersion",       AppInfo.Instance.AppVersion);
			sessionMetadata.Add ("platform",         AppInfo.Instance.PlatformString);
			sessionMetadata.Add ("multiplayerVersion", "1.0.0");
			       
			// Quest Info
			sessionMetadata.Add ("cityNumber",       quest.Region.Number);
			sessionMetadata.Add ("questNumber",       quest.Number);
			sessionMetadata.Add ("questVersion",     quest.Version.ToString ());
			       
			// Loadout
			AddBowMetadata (sessionMetadata);
			       
			// Powerups
			AddPowerupMetadata (sessionMetadata);

			// Player Info
			AddPlayerMetadata (sessionMetadata);

			// Country Code.
			sessionMetadata.Add ("countryCode", UserProfile.Instance.CountryCode);
			
			// Session Type.
			sessionMetadata.Add ("sessionType", e.Online ? "online" : "offline");
		}

		/// <summary>
		/// Starts the session request.
		/// </summary>
		private void StartSessionTimeline ()
		{
			// Called after CaptureSessionMetadata in OnQuestStart; zeroing the end time here keeps
			// a value from a previous quest from leaking into this quest's end event.
			sessionTimeline = new List<QuestSessionTimelineEvent> ();
			actualSessionEndTime = 0f;
		}

		/// <summary>
		/// Gets the time of the game session.
		/// </summary>
		private float GetSessionTime ()
		{
			// Every hit, kill and powerup time comes from the game manager's session timer, so
			// timeline times are on that timer's clock, not wall-clock time.
			return GameManager.Instance.sessionTimer.ElapsedTime;
		}

		/// <summary>
		/// Add a new event to the timeline.
		/// </summary>
		private void AddTimelineEvent (QuestSessionTimelineEvent e)
		{
			// Handlers call this unconditionally; the guard drops hits, kills and powerups that
			// happen while no hunting-series quest is being recorded, and keeps it from touching
			// the timeline before the first recorded quest has created it.
			if (!recording) {
				return;
			}
			sessionTimeline.Add (e);
		}

		/// <summary>
		/// Finish session and send to server
		/// </summary>
		private void SendSession ()
		{
			// Builds {"metadata": ..., "timeline": [...]}, each timeline item being a fresh
			// Hashtable filled by that event's own WriteToHashtable, then encodes the whole
			// structure once with MiniJSON.
			Hashtable jsonData = new Hashtable ();
			
			// Session metadata
			jsonData.Add ("metadata", sessionMetadata);
			
			// Timeline
			ArrayList timeline = new ArrayList ();
			foreach (QuestSessionTimelineEvent item in sessionTimeline) {
				Hashtable timelineItem = new Hashtable ();
				item.WriteToHashtable(timelineItem);
				timeline.Add (timelineItem);
			}
			jsonData.Add ("timeline", timeline);
			
			// Construct Json
			string json = MiniJSON.jsonEncode (jsonData);
			// Posting runs in a coroutine so this method returns at once and OnQuestEnd can clear
			// the recording flag straight away.
			StartCoroutine (SendSessionJSON (json));
		}
		private IEnumerator SendSessionJSON (string json)
		{
			// Waits one frame before building the request.
			yield return null;
			// Send to server.	
			string url = GeneralConfig.Instance.Config["sessionRecordURL"] as string;	
			WWWForm postParams = new WWWForm ();
			postParams.AddField ("questData", json);
			// The using block disposes the request only after the yield resumes, that is once the
			// request has completed.
			using (WWW www = new WWW (url, postParams)) {
				yield return www;
			}
		}

		/// <summary>
		/// Quest start event handler.
		/// </summary>
		private void OnQuestStart (MissionStartEventArgs e)
		{
			Mission quest = e.Mission;
			// Only track sessions for Hunting Series.
			if (quest.Series.Type.Equals(SeriesType.HuntingSeries)) {
				recording = true;
				CaptureSessionMetadata(e);
				StartSessionTimeline ();
			}
		}
		
		/// <summary>
		/// All zombies killed event handler.
		/// </summary>
		private void OnAllZombiesKilled ()
		{
			// Overwritten each time the message arrives, so the latest arrival before the mission
			// ends is the one used.
			actualSessionEndTime = GetSessionTime ();
		}

		/// <summary>
		/// Quest end event handler.
		/// </summary>
		private void OnQuestEnd (MissionEndEventArgs e)
		{
			// A mission end with no recorded start, such as the end of a quest from another
			// series, sends nothing.
			if (!recording) {
				return;
			}

			// Actual session end time is updated when all zombies are killed.
			// If the player quits before all zombies are killed, then actualSessionEndTime
			// will not have been updated, and will instead have the initialized value of 0.
			QuestEndEvent endEvent = new QuestEndEvent (actualSessionEndTime, e.MissionSuccess, e.FailureReason);
			// The end event goes through AddTimelineEvent while recording is still true, making it
			// the last timeline item; clearing recording afterwards drops further events until the
			// next recorded start.
			AddTimelineEvent (endEvent);
			sessionMetadata.Add ("questSuccess", e.MissionSuccess);
			
			SendSession ();
			recording = false;
		}

		/// <summary>
		/// Zombie hit event handler.
		/// </summary>
		private void OnZombieHit (Transform transform, float health, ZombiePart damagedPart)
		{
			// Head hits produce no Hit entry here; head strikes are logged only by OnZombieDeath,
			// as a headshot.
			if (damagedPart != ZombiePart.Head) {
				ArrowHitSessionEvent hitEvent = new ArrowHitSessionEvent (GetSessionTime (), ArrowHitSessionEventResult.Hit);
				AddTimelineEvent (hitEvent);
			}
		}

		/// <summary>
		/// Zombie death event handler.
		/// </summary>
		private void OnZombieDeath (GameObject zombieObj, ZombieType zombieType, ZombiePart zombiePart)
		{
			// The part that took the killing blow chooses the result: Head gives Headshot, any
			// other part gives Kill.
			ArrowHitSessionEventResult eventResult = zombiePart == ZombiePart.Head ?
				ArrowHitSessionEventResult.Headshot :
				ArrowHitSessionEventResult.Kill;
			ArrowHitSessionEvent hitEvent = new ArrowHitSessionEvent (GetSessionTime (), eventResult);
			AddTimelineEvent (hitEvent);
		}
		
		/// <summary>
		/// Bullet time activated event handler.
		/// </summary>
		private void OnBulletTimeActivated (BulletTimeConfig config)
		{
			// The bullet time config is not used; only the activation time and powerup type are
			// logged.
			PowerupActivatedSessionEvent powerupEvent = new PowerupActivatedSessionEvent (GetSessionTime (), PowerupType.BulletTime);
			AddTimelineEvent (powerupEvent);
		}
		
		/// <summary>
		/// Fatal arrow activated event handler.
		/// </summary>
		private void OnFatalArrowActivated ()
		{
			PowerupActivatedSessionEvent powerupEvent = new PowerupActivatedSessionEvent (GetSessionTime (), PowerupType.FatalArrow);
			AddTimelineEvent (powerupEvent);
		}
		
		/// <summary>
		/// Radar activated event handler.
		/// </summary>
		private void OnRadarActivated ()
		{
			PowerupActivatedSessionEvent powerupEvent = new PowerupActivatedSessionEvent (GetSessionTime (), PowerupType.Radar);
			AddTimelineEvent (powerupEvent);
		}

		private void OnGamePause ()
		{
		}

		private void OnGameResume ()
		{
		}

		/// <summary>
		/// Gaming network logged in event handler.
		/// </summary>
		private void OnGamingNetworkLoggedIn (UnityEngine.SocialPlatforms.ISocialPlatform platform)
		{
		}

		/// <summary>
		/// User profile fetched event handler.
		/// </summary>
		private void OnUserProfileFetched (UserProfileFetchEventArgs e)
		{
			// Profiles from this message are stored under the "gp" prefix; the values stay in the
			// persistent store and are copied into metadata by AddPlayerMetadata at a later quest
			// start.
			string userId = e.Profile.UserId;
			string userName = e.Profile.Name;
			string networkPrefix = GP_NETWORK_PREFIX;
			SetSocialNetworkData (networkPrefix, userId, userName);
		}
		
		private void AddBowMetadata (Hashtable metadata)
		{
			// Records the current bow's id and the current values of its quiver capacity, power,
			// sight pins and stability.
			Bow bow = Loadout.Instance.CurrentBow;
			metadata.Add ("bowId", bow.Id);
			metadata.Add ("bowCapacity", bow.Quiver.Capacity.Current);
			metadata.Add ("bowPower", bow.Power.Current);
			metadata.Add ("bowSight", bow.BowSight.Pins.Current);
			metadata.Add ("bowStability", bow.Stability.Current);
		}
		
		private void AddPowerupMetadata (Hashtable metadata)
		{
			// Counts of each powerup held at quest start, keyed by the same names the powerup
			// events use ("slow-time", "radar", "kill-shot").
			metadata.Add ("powerUpSlowTimeCount", PowerupsInventory.Instance.Count (PowerupType.BulletTime));
			metadata.Add ("powerUpRadarCount", PowerupsInventory.Instance.Count (PowerupType.Radar));
			metadata.Add ("powerUpKillShotCount", PowerupsInventory.Instance.Count (PowerupType.FatalArrow));
		}
		
		private void AddPlayerMetadata (Hashtable metadata)
		{
			metadata.Add ("playerLevel", LevelManager.Instance.CurrentLevel);
			// The playerName key is left out entirely when no name is available.
			if (UserProfile.Instance.IsNameAvailable) {
				metadata.Add ("playerName", UserProfile.Instance.Name);
			}
			
			// Each network adds <prefix>Id and <prefix>Name only if an id was stored for it
			// earlier.
			AddSocialNetworkData (metadata, FB_NETWORK_PREFIX);
			AddSocialNetworkData (metadata, GP_NETWORK_PREFIX);
			AddSocialNetworkData (metadata, GC_NETWORK_PREFIX);
		}
		
		private void AddSocialNetworkData (Hashtable metadata, string networkPrefix)
		{
			// Presence is judged by the id key alone; if the name key is absent, its read falls
			// back to the empty-string default.
			if (HasSocialNetworkData (networkPrefix)) {
				metadata.Add (string.Format ("{0}Id", networkPrefix), GetSocialNetworkUserId (networkPrefix));
				metadata.Add (string.Format ("{0}Name", networkPrefix), GetSocialNetworkUserName (networkPrefix));
			}
		}

		private string BuildKey (string networkPrefix, string item)
		{
			// Example: prefix "gp" and item "id" give the key "QuestSessionRecorder.gp_id".
			return string.Format ("QuestSessionRecorder.{0}_{1}", networkPrefix, item);
		}

		private bool HasSocialNetworkData (string networkPrefix)
		{
			return persistentStore.HasKey (BuildKey (networkPrefix, "id"));
		}

		private void SetSocialNetworkData (string networkPrefix, string userId, string userName)
		{
			persistentStore.SetString (BuildKey (networkPrefix, "id"), userId);
			persistentStore.SetString (BuildKey (networkPrefix, "name"), userName);
			// Save is called after both values are set, so id and name are committed together.
			persistentStore.Save ();
		}

		private string GetSocialNetworkUserId (string networkPrefix)
		{
			return persistentStore.GetString (BuildKey (networkPrefix, "id"), string.Empty);
		}

		private string GetSocialNetworkUserName (string networkPrefix)
		{
			return persistentStore.GetString (BuildKey (networkPrefix, "name"), string.Empty);
		}

		/// <summary>
		/// Unhook event listeners.
		/// </summary>
		private void OnDisable ()
		{
			// Missions.
			Messenger.RemoveListener<MissionStartEventArgs>("MissionStarted", OnQuestStart);
			// Together with the other removals in this method, this mirrors OnEnable's
			// registrations one for one with the same type arguments; a mismatch would leave a
			// handler attached to a disabled object.
			Messenger.RemoveListener<MissionEndEventArgs>("MissionEnded", OnQuestEnd);
			
			// Zombies.
			Messenger.RemoveListener("ZombieSpawnsDone", OnAllZombiesKilled);
			Messenger.RemoveListener<Transform, float, ZombiePart>("OnZombieHit", OnZombieHit);
			Messenger.RemoveListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);
			
			// Powerups.
			Messenger.RemoveListener<BulletTimeConfig>("BulletTimeActivated", OnBulletTimeActivated);
			Messenger.RemoveListener("FatalArrowActivated", OnFatalArrowActivated);
			Messenger.RemoveListener("RadarActivated", OnRadarActivated);
			
			// Pause / Resume.
			Messenger.RemoveListener("GamePaused", OnGamePause);
			Messenger.RemoveListener("GameResumed", OnGameResume);
			
			// Social.
			Messenger.RemoveListener<UnityEngine.SocialPlatforms.ISocialPlatform>("SocialGamingNetworkLogInSucceeded", OnGamingNetworkLoggedIn);			
			Messenger.RemoveListener<UserProfileFetchEventArgs>("SocialNetworkUserProfileFetchSucceeded", OnUserProfileFetched);
		}
	}
}
