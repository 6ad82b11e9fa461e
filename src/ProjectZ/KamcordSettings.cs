/*
 * Configures the Kamcord video-sharing SDK when the persistent singleton starts. It picks the
 * debug or release developer credentials, applies the notification setting, restores the saved
 * on/off state and sets share texts for Twitter, YouTube, Facebook and email. The on/off state
 * lives in the persistent store under one key and is exposed through IsKamcordEnabled. After
 * start-up it listens for the MissionEnded message and sets the recorded video's title from the
 * finished mission.
 */
using Cynora.Behaviours;
using Cynora.Persistence;
using UnityEngine;
namespace Cynora.ProjectZ
{
public class KamcordSettings : UnityPersistentSingleton<KamcordSettings>
{
	/// <summary>
	/// Key of the saved enabled flag in the persistent store.
	/// </summary>
	private const string KAMCORD_SETTINGS_STATE_KEY	= "UISettingsScreenController.KamcordState";
	
	/// <summary>
	/// Most texts below are looked up through Localization.Get, so the English text doubles as the
	/// localization key.
	/// </summary>
	const string VIDEO_TITLE_TEXT = "Dead Among Us - Insane Zombie Shooting gameplay video";
	const string YOUTUBE_DESCRIPTION_TEXT = "Watch me kill zombies in Dead Among Us. Play for free on iOS/Android - http://get.deadamongus.com/ Official website: http://www.deadamongus.com/";
	const string YOUTUBE_TAGS = "iPhone,iPad,iPod Touch,iPad mini,zombie,gameplay,review,trailer,game,games,rpg,fps,shooter,hunt,hunter,hunting,video,how to play, mobile,video game,gaming,let's play,itunes,appstore,iOS,kill,shot,deer,trigger,free,Android,Google Play,Samsung,galaxy,Droid,Nexus,lollipop,kitkat,store";
	const string TWITTER_TWEET_TEXT = "Watch me kill #zombies in #DeadAmongUs. Play for free on iOS/Android – http://get.deadamongus.com";
	const string TWITTER_VIDEO_DESCRIPTION_TEXT = "Zombies are walking the streets and humans are fighting back! Check out how I shoot zombies in Dead Among Us. Play for free on iOS/Android - http://get.deadamongus.com";
	const string MAIL_SUBJECT_TEXT = "Watch me kill zombies in Dead Among Us!";
	const string MAIL_BODY_TEXT = "You should also play this. Dead Among Us is free on iOS/Android - http://get.deadamongus.com\n\nEnjoy!";
	
	public string developerKeyDebug;
	public string developerSecretDebug;
	
	public string developerKeyRelease;
	public string developerSecretRelease;
	
	/// <summary>
	/// Passed to Kamcord.SetNotificationsEnabled once, at start.
	/// </summary>
	public bool EnableNotification;

	public bool IsKamcordEnabled { get; private set; }

	private IPersistentStore persistentStore;
	
	void Start()
	{
		Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
		
		// persistentStore is assigned here, so EnableKamcord and DisableKamcord can only be called
		// after Start.
		persistentStore = PersistentStoreFactory.GetPersistentStore();
        
		// AppInfo.Instance.IsDebug decides which credential pair goes to the Kamcord instance.
		if(AppInfo.Instance.IsDebug)
        {
            Kamcord.instance.developerKey = developerKeyDebug;
            Kamcord.instance.developerSecret = developerSecretDebug;
        }
        else
        {
			Kamcord.instance.developerKey = developerKeyRelease;
            Kamcord.instance.developerSecret = developerSecretRelease;
        }
		
		Kamcord.SetNotificationsEnabled (EnableNotification);
		
		// A missing flag counts as disabled. The Enable or Disable call below writes the loaded
		// value back and sets the property.
		IsKamcordEnabled = persistentStore.GetBool(KAMCORD_SETTINGS_STATE_KEY, false);
		if(IsKamcordEnabled)
		{
			EnableKamcord ();
		}
		else
		{
			DisableKamcord ();
		}
		
		SetTwitterSettings ();
		SetYoutubeSettings ();
		SetFacebookSettins ();
		SetMailSettings ();
	}
	
	public void EnableKamcord()
	{
		// Only the saved flag and the property change here; no Kamcord call is made.
		persistentStore.SetBool(KAMCORD_SETTINGS_STATE_KEY, true);
		IsKamcordEnabled = true;
	}
	
	public void DisableKamcord()
	{
		persistentStore.SetBool(KAMCORD_SETTINGS_STATE_KEY, false);
		IsKamcordEnabled = false;
	}
	
	void SetVideoTitle (MissionEndEventArgs e)
	{
		string missionType = null;
		// The mission's series type chooses a localization key; hunting and tutorial series share
		// the CHALLENGE key.
		switch(e.Mission.Series.Type)
		{
			case SeriesType.ContractKillingSeries:
				missionType = Localization.Get ("REGULAR");
				break;
			
			case SeriesType.HuntingSeries:
				missionType = Localization.Get ("CHALLENGE");
				break;
			
			case SeriesType.TrophySeries:
				missionType = Localization.Get ("STAR");
				break;
				
			case SeriesType.TutorialSeries:
				missionType = Localization.Get ("CHALLENGE");
				break;
				
			default:
				break;
		}
		
		// The localized title format receives three arguments: the mission type name, the mission
		// number and the region number.
		string title = string.Format (Localization.Get(LocalizationKeys.KAMCORD_VIDEO_TITLE_KEY),
			Localization.Get(missionType.ToUpper()),
			e.Mission.Number,
			e.Mission.Region.Number);
		
		Kamcord.SetVideoTitle (title);
	}
	
	void SetYoutubeSettings ()
	{
		Kamcord.SetYouTubeSettings (Localization.Get(YOUTUBE_DESCRIPTION_TEXT), YOUTUBE_TAGS);
	}
	
	void SetTwitterSettings()
	{
		Kamcord.SetDefaultTweet(Localization.Get(TWITTER_TWEET_TEXT));
        Kamcord.SetTwitterDescription (Localization.Get(TWITTER_VIDEO_DESCRIPTION_TEXT));
	}
	
	void SetFacebookSettins ()
	{
		// Facebook gets the same localized description as the Twitter video.
		Kamcord.SetFacebookDescription (Localization.Get(TWITTER_VIDEO_DESCRIPTION_TEXT));
	}
	
	void SetMailSettings ()
	{
		Kamcord.SetDefaultEmailSubject (Localization.Get(MAIL_SUBJECT_TEXT));
		Kamcord.SetDefaultEmailBody (Localization.Get(MAIL_BODY_TEXT));
	}
	
	void OnMissionEnd(MissionEndEventArgs e)
	{
		SetVideoTitle(e);
	}
}
}
