/*
 * Keeps the player's social state. In Awake it creates the Facebook and Google+ network wrappers,
 * and when a saved flag shows the player was logged in at an earlier run and a ping succeeds, it
 * logs in again on startup. It turns each login, logout and profile-fetch result into Messenger
 * broadcasts. It also listens for zombie deaths and, once the Unity Social local user is
 * authenticated, adds to persisted kill and headshot totals and reports the new totals as
 * leaderboard scores. Login flags and totals share one persistent store, and every write is
 * followed by Save. Authentication with UnityEngine.Social starts when the AppReady message
 * arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Cynora.Behaviours;
using Cynora.Coroutines;
using Cynora.Persistence;
using Cynora.Social;

namespace Cynora.ProjectZ
{
	public class SocialManager : UnityPersistentSingleton<SocialManager>
	{
		// Player persistance keys
		private const string TOTAL_KILLS_KEY = "SocialManager.TotalKills";
		private const string TOTAL_HEADSHOTS_KEY = "SocialManager.TotalHeadshots";

		// GC leaderboards
		private const string GC_TOTAL_KILLS_LEADERBOARD_ID = "com.cynora.projectz.totalzombiekills";
		private const string GC_TOTAL_HEADSHOTS_LEADERBOARD_ID = "com.cynora.projectz.totalzombieheadshots";

		// GPlus leaderboards
		private const string GPLUS_TOTAL_KILLS_LEADERBOARD_ID = "GPLUS_TOTAL_KILLS_LEADERBOARD_ID_PLACEHOLDER";
		private const string GPLUS_TOTAL_HEADSHOTS_LEADERBOARD_ID = "GPLUS_TOTAL_HEADSHOTS_LEADERBOARD_ID_PLACEHOLDER";

		private const string FB_PERMISSIONS = "email,public_profile";

		/// <summary>
		/// These store keys mark that the network was logged in at the last run. OnFBInitialized
		/// and OnGPlusInitialized only check HasKey, not the stored value, and a successful logout
		/// deletes the key.
		/// </summary>
		private const string FB_LOGIN = "SocialManager.IsFBLogin";
		private const string GPLUS_LOGIN = "SocialManager.IsGPlusLogin";

		private ISocialNetwork fbSocialNetwork;
		public ISocialNetwork gplusSocialNetwork;

		private bool appReady;
		
		private enum Leaderboard
		{
			TotalKills,
			TotalHeadshots
		}

		/// <summary>
		/// A value of -1 means the total is not loaded yet. The first read of TotalKills fills it
		/// from the store (0 if the key is absent), and later reads use the cached copy.
		/// </summary>
		private int totalKills = -1;
		public uint TotalKills
		{
			get
			{
				if(totalKills == -1)
				{
					IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
					totalKills = store.GetInt(TOTAL_KILLS_KEY, 0);
				}
				return (uint)totalKills;
			}
			// The setter writes through: it updates the cache, stores the value as an int and
			// saves at once, so the count is on disk right after each kill.
			private set
			{
				totalKills = (int)value;
				IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
				store.SetInt(TOTAL_KILLS_KEY, totalKills);
				store.Save();
			}
		}

		/// <summary>
		/// Uses the same lazy-load and write-through scheme as totalKills, under its own key.
		/// </summary>
		private int totalHeadshots = -1;
		public uint TotalHeadshots
		{
			get
			{
				if(totalHeadshots == -1)
				{
					IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
					totalHeadshots = store.GetInt(TOTAL_HEADSHOTS_KEY, 0);
				}
				return (uint)totalHeadshots;
			}
			private set
			{
				totalHeadshots = (int)value;
				IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
				store.SetInt(TOTAL_HEADSHOTS_KEY, totalHeadshots);
				store.Save();
			}
		}

		/// <summary>
		/// Both network wrappers are created before the listeners are added, so they are set before
		/// any handler registered here can run.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			InitFB();
			InitGPlus();

			Messenger.AddListener("AppReady", OnAppReady);
			Messenger.AddListener("AppResumed", OnAppResume);

			Messenger.AddListener<GameObject, ZombieType, ZombiePart>("ZombieDead",
				OnZombieDeath);
		}

		/// <summary>
		/// Starts Unity Social authentication only when the local user is not yet authenticated;
		/// the result arrives in OnUserAuthenticationDone.
		/// </summary>
		public void TriggerAuthentication()
		{
			if(!UnityEngine.Social.localUser.authenticated)
			{
				UnityEngine.Social.localUser.Authenticate(OnUserAuthenticationDone);
			}
		}

		/// <summary>
		/// Returns false instead of throwing for a network type that GetSocialNetwork does not map.
		/// </summary>
		public bool IsLoggedIn(SocialNetworkType networkType)
		{
			ISocialNetwork network = GetSocialNetwork(networkType);
			return network != null && network.LoggedIn;
		}

		public void LogIn(SocialNetworkType networkType)
		{
			ISocialNetwork network = GetSocialNetwork(networkType);
			if(network != null)
				LogIn(network);
		}

		public void LogOut(SocialNetworkType networkType)
		{
			ISocialNetwork network = GetSocialNetwork(networkType);
			if(network != null)
				LogOut(network);
		}

		/// <summary>
		/// Dispatches on the network's own type; types other than Facebook and GPlus are ignored.
		/// </summary>
		private void LogIn(ISocialNetwork network)
		{
			switch(network.NetworkType)
			{
			case SocialNetworkType.Facebook:
				LogInFB();
				break;
			case SocialNetworkType.GPlus:
				LogInGPlus();
				break;
			default:
				break;
			}
		}

		private void LogOut(ISocialNetwork network)
		{
			switch(network.NetworkType)
			{
			case SocialNetworkType.Facebook:
				LogOutFB();
				break;
			case SocialNetworkType.GPlus:
				LogOutGPlus();
				break;
			default:
				break;
			}
		}

		private void LogInFB()
		{
			// A login request made before Initialize has called back is dropped, not queued.
			if(!fbSocialNetwork.Initialized)
			{
				return;
			}

			if(!fbSocialNetwork.LoggedIn)
			{
				fbSocialNetwork.LogIn(FB_PERMISSIONS, OnFBLogInCallback);
			}
			else
			{
				// When already logged in, the success path runs directly, so listeners still get
				// the broadcast and the profile is fetched again.
				OnFBLoggedIn();
			}
		}

		private void LogOutFB()
		{
			if(!fbSocialNetwork.Initialized && !fbSocialNetwork.LoggedIn)
			{
				return;
			}

			fbSocialNetwork.LogOut(OnFBLogOutCallback);
		}

		private void LogInGPlus()
		{
			if(!gplusSocialNetwork.Initialized)
			{
				return;
			}

			if(!gplusSocialNetwork.LoggedIn)
			{
				// Google+ login passes an empty permission string, unlike Facebook's
				// FB_PERMISSIONS.
				gplusSocialNetwork.LogIn(string.Empty, OnGPlusLogInCallback);
			}
			else
			{
				OnGPlusLoggedIn();
			}
		}

		private void LogOutGPlus()
		{
			if(!gplusSocialNetwork.Initialized && !gplusSocialNetwork.LoggedIn)
			{
				return;
			}

			gplusSocialNetwork.LogOut(OnGPlusLogOutCallback);
		}

		/// <summary>
		/// Adds the increment through the persisting setter, then reports the new running total,
		/// not the increment. For example, a stored 41 plus 1 saves and reports 42. The report's
		/// success flag is ignored.
		/// </summary>
		private void UpdateAndReportTotalKills(uint increment)
		{
			TotalKills += increment;
			ulong scoreToReport = TotalKills;
			string leaderboardId = GetLeaderboardId(Leaderboard.TotalKills);
			UnityEngine.Social.ReportScore((long)scoreToReport, leaderboardId, delegate(bool success){});
		}

		/// <summary>
		/// Same as the kill path: for example, 7 stored headshots plus 1 saves and reports 8.
		/// </summary>
		private void UpdateAndReportTotalHeadshots(uint increment)
		{
			TotalHeadshots += increment;
			ulong scoreToReport = TotalHeadshots;
			string leaderboardId = GetLeaderboardId(Leaderboard.TotalHeadshots);
			UnityEngine.Social.ReportScore((long)scoreToReport, leaderboardId, delegate(bool success){});
		}

		private void OnUserAuthenticationDone(bool success)
		{
			if(success)
				OnUserAuthenticationSucceeded();
			else
				OnUserAuthenticationFailed();
		}
		
		public ISocialNetwork GetSocialNetwork(SocialNetworkType networkType)
		{
			switch(networkType)
			{
			case SocialNetworkType.Facebook:
				return fbSocialNetwork;
			case SocialNetworkType.GPlus:
				return gplusSocialNetwork;
			default:
				return null;
			}
		}

		/// <summary>
		/// A successful Unity Social authentication also runs the Google+ logged-in path, which
		/// saves the GPLUS_LOGIN flag and starts a Google+ profile fetch before the platform-level
		/// success is broadcast.
		/// </summary>
		private void OnUserAuthenticationSucceeded()
		{
			OnGPlusLoggedIn();

			Messenger.Broadcast<ISocialPlatform>("SocialGamingNetworkLogInSucceeded", UnityEngine.Social.Active);
		}

		private void OnUserAuthenticationFailed()
		{
			Messenger.Broadcast<ISocialPlatform>("SocialGamingNetworkLogInFailed", UnityEngine.Social.Active);
		}

		private void OnAppResume()
		{
		}

		/// <summary>
		/// Authentication is tied to the AppReady message rather than Awake; appReady is only set
		/// here.
		/// </summary>
		private void OnAppReady()
		{
			appReady = true;

			TriggerAuthentication();
		}

		/// <summary>
		/// Nothing is counted while the local user is unauthenticated; those kills are not kept for
		/// later. A head hit adds to both totals: one headshot and one kill.
		/// </summary>
		private void OnZombieDeath(GameObject zombie, ZombieType zombieType, ZombiePart hitPart)
		{
			if(!UnityEngine.Social.localUser.authenticated)
			{
				return;
			}
			
			if(hitPart == ZombiePart.Head)
			{
				UpdateAndReportTotalHeadshots(1);
			}
			
			UpdateAndReportTotalKills(1);
		}

		private void InitFB()
		{
			fbSocialNetwork = new FacebookSocialNetwork();
			fbSocialNetwork.Initialize(OnFBInitialized);
		}

		private void InitGPlus()
		{
			gplusSocialNetwork = new GPlusSocialNetwork();
			gplusSocialNetwork.Initialize(OnGPlusInitialized);
		}

		/// <summary>
		/// Restores an earlier Facebook session, but only when the saved flag exists and a
		/// connectivity check succeeds.
		/// </summary>
		private void OnFBInitialized()
		{
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			if(store.HasKey(FB_LOGIN))
			{
				StartCoroutine(LogInFacebookOnInternetConnectivity());
			}
		}
		
		private void OnGPlusInitialized()
		{
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			if(store.HasKey(GPLUS_LOGIN))
			{
				StartCoroutine(LogInGPlusOnInternetConnectivity());
			}
		}

		private void OnFBLogInCallback(ISocialResult result)
		{
			if(result.Success)
			{
				OnFBLoggedIn();
			}
			else
			{
				OnFBLoginFailed(result);
			}
		}

		/// <summary>
		/// Logout counts as successful only when the result says so and the network also reports it
		/// is no longer logged in. Otherwise the failure path runs with the result's error.
		/// </summary>
		private void OnFBLogOutCallback(ISocialResult result)
		{
			if(result.Success && !fbSocialNetwork.LoggedIn)
			{
				OnFBLoggedOut();
			}
			else
			{
				OnFBLogoutFailed(result);
			}
		}

		private void OnGPlusLogInCallback(ISocialResult result)
		{
			if(result.Success)
			{
				OnGPlusLoggedIn();
			}
			else
			{
				OnGPlusLoginFailed(result);
			}
		}

		private void OnGPlusLogOutCallback(ISocialResult result)
		{
			if(result.Success && !gplusSocialNetwork.LoggedIn)
			{
				OnGPlusLoggedOut();
			}
			else
			{
				OnGPlusLogoutFailed(result);
			}
		}

		private void OnFBLoggedIn()
		{
			// Inform listeners that Facebook network currently logged in
			Messenger.Broadcast("SocialNetworkLogInSucceeded", 
				new SocialNetworkLoginEventArgs(fbSocialNetwork, "Login succeeded"));

			// Save the login status in the persistent store
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			// The flag is saved after the broadcast, then the profile fetch starts; its result
			// comes back through OnFBUserProfileCallback.
			store.SetBool(FB_LOGIN, true);
			store.Save();
			
			fbSocialNetwork.FetchUserProfile(OnFBUserProfileCallback);
		}
		
		/// <summary>
		/// A null or empty error from the network becomes "Unknown error", so listeners always get
		/// a message.
		/// </summary>
		private void OnFBLoginFailed(ISocialResult result)
		{
			// Inform listeners that Facebook network login failed
			string errorMessage = !string.IsNullOrEmpty(result.Error) ? result.Error : "Unknown error";
			Messenger.Broadcast("SocialNetworkLogInFailed", 
				new SocialNetworkLoginEventArgs(fbSocialNetwork, errorMessage));
		}

		private void OnFBLoggedOut()
		{
			// Inform listeners that Facebook network currently logged out
			Messenger.Broadcast("SocialNetworkLogOutSucceeded", 
				new SocialNetworkLoginEventArgs(fbSocialNetwork, "Logout succeeded"));

			// Clear login status in the persistent store
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			// Deleting the key, rather than writing false, is what stops OnFBInitialized from
			// restoring the session at the next launch.
			store.DeleteKey(FB_LOGIN);
			store.Save();
		}
		
		private void OnFBLogoutFailed(ISocialResult result)
		{
			// Inform listeners that Facebook network logout failed
			string errorMessage = !string.IsNullOrEmpty(result.Error) ? result.Error : "Unknown error";
			Messenger.Broadcast("SocialNetworkLogOutFailed", 
				new SocialNetworkLoginEventArgs(fbSocialNetwork, errorMessage));
		}

		private void OnGPlusLoggedIn()
		{
			// Inform listeners that Google+ network currently logged in
			Messenger.Broadcast("SocialNetworkLogInSucceeded", 
				new SocialNetworkLoginEventArgs(gplusSocialNetwork, "Login succeeded"));
			
			// Save the login status in the persistent store
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			store.SetBool(GPLUS_LOGIN, true);
			store.Save();
			
			gplusSocialNetwork.FetchUserProfile(OnGPlusUserProfileCallback);
		}
		
		private void OnGPlusLoginFailed(ISocialResult result)
		{
			// Inform listeners that Google+ network login failed
			string errorMessage = !string.IsNullOrEmpty(result.Error) ? result.Error : "Unknown error";
			Messenger.Broadcast("SocialNetworkLogInFailed", 
				new SocialNetworkLoginEventArgs(gplusSocialNetwork, errorMessage));
		}

		private void OnGPlusLoggedOut()
		{
			// Inform listeners that Google+ network currently logged out
			Messenger.Broadcast("SocialNetworkLogOutSucceeded", 
				new SocialNetworkLoginEventArgs(gplusSocialNetwork, "Logout succeeded"));

			// Clear login status in the persistent store
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			store.DeleteKey(GPLUS_LOGIN);
			store.Save();
		}
		
		private void OnGPlusLogoutFailed(ISocialResult result)
		{
			// Inform listeners that Google+ network logout failed
			string errorMessage = !string.IsNullOrEmpty(result.Error) ? result.Error : "Unknown error";
			Messenger.Broadcast("SocialNetworkLogOutFailed", 
				new SocialNetworkLoginEventArgs(gplusSocialNetwork, errorMessage));
		}

		private void OnFBUserProfileCallback(ISocialResult result)
		{
			if(result.Success)
			{
				OnFBUserProfileFetched();
			}
			else
			{
				OnFBUserProfileFetchFailed(result);
			}
		}
		
		/// <summary>
		/// Reads the profile from the network once the fetch has succeeded and sends it with a null
		/// error.
		/// </summary>
		private void OnFBUserProfileFetched()
		{
			Cynora.Social.IUserProfile profile = fbSocialNetwork.UserProfile;
			Messenger.Broadcast("SocialNetworkUserProfileFetchSucceeded", 
				new UserProfileFetchEventArgs(fbSocialNetwork, profile, null));
		}
		
		/// <summary>
		/// A failure sends a null profile with the raw error, which can be null or empty because no
		/// "Unknown error" fallback is applied here.
		/// </summary>
		private void OnFBUserProfileFetchFailed(ISocialResult result)
		{
			Messenger.Broadcast("SocialNetworkUserProfileFetchFailed", 
				new UserProfileFetchEventArgs(fbSocialNetwork, null, result.Error));
		}

		private void OnGPlusUserProfileCallback(ISocialResult result)
		{
			if(result.Success)
			{
				OnGPlusUserProfileFetched();
			}
			else
			{
				OnGPlusUserProfileFetchFailed(result);
			}
		}
		
		private void OnGPlusUserProfileFetched()
		{
			Cynora.Social.IUserProfile profile = gplusSocialNetwork.UserProfile;
			Messenger.Broadcast("SocialNetworkUserProfileFetchSucceeded", 
				new UserProfileFetchEventArgs(gplusSocialNetwork, profile, null));
		}
		
		private void OnGPlusUserProfileFetchFailed(ISocialResult result)
		{
			Messenger.Broadcast("SocialNetworkUserProfileFetchFailed", 
				new UserProfileFetchEventArgs(gplusSocialNetwork, null, result.Error));
		}

		/// <summary>
		/// Every leaderboard id comes from the Google+ table, whatever platform UnityEngine.Social
		/// is using; this lookup does not use the GC ids.
		/// </summary>
		private static string GetLeaderboardId(Leaderboard leaderboard)
		{
			return GetLeaderboardIdGPlus(leaderboard);
		}

		private static string GetLeaderboardIdGPlus(Leaderboard leaderboard)
		{
			switch(leaderboard)
			{
			case Leaderboard.TotalKills:
				return GPLUS_TOTAL_KILLS_LEADERBOARD_ID;
			case Leaderboard.TotalHeadshots:
				return GPLUS_TOTAL_HEADSHOTS_LEADERBOARD_ID;
			// An unmapped leaderboard yields an empty id.
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Waits for the wrapped connectivity check to finish, then logs in only if the check
		/// reported success. With no connection the saved flag stays, so the restore is tried again
		/// at the next initialization.
		/// </summary>
		private IEnumerator LogInFacebookOnInternetConnectivity()
		{
			CoroutineWrapper<bool> checkInternetCouroutine = this.WrapCoroutine<bool>(CheckInternetConnectivity());
			
			yield return checkInternetCouroutine.Coroutine;
			
			if(checkInternetCouroutine.Value)
			{
				SocialManager.Instance.LogIn(SocialNetworkType.Facebook);
			}
		}

		private IEnumerator LogInGPlusOnInternetConnectivity()
		{
			CoroutineWrapper<bool> checkInternetCouroutine = this.WrapCoroutine<bool>(CheckInternetConnectivity());
			
			yield return checkInternetCouroutine.Coroutine;
			
			if(checkInternetCouroutine.Value)
			{
				SocialManager.Instance.LogIn(SocialNetworkType.GPlus);
			}
		}
		
		private IEnumerator CheckInternetConnectivity()
		{
			string pingURL = GeneralConfig.Instance.Config["pingURL"] as string;
			int randomAttr = UnityEngine.Random.Range(0, int.MaxValue - 1);
			pingURL += pingURL.Contains("?") ? "&" : "?";
			pingURL += "p=" + randomAttr;
			using(WWW www = new WWW(pingURL))
			{
				yield return www;
				yield return string.IsNullOrEmpty(www.error);
			}
		}
	}
}
