/*
 * Follows the online arena timed event, fetches and updates the player's record for the running
 * event, and raises events when the current event ends or the next one begins. Start subscribes to
 * the event organiser, the user record manager and two messenger messages, then asks all three
 * services to refresh. Each EventsUpdated delivery goes to SetEventState, which stores the arena
 * EventSet, restarts a once-a-second polling coroutine and fetches the user record when a user id
 * is known. The record callbacks keep UserEventRecord current, and update results are also passed
 * to the game-over screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Cynora.Behaviours;
using Cynora.ProjectZ.TimedEvents;
using Cynora.ProjectZ.TimedEvents.OnlineArena;
using Cynora.Utils;

namespace Cynora.ProjectZ
{
  public class OnlineArenaManager : UnityPersistentSingleton<OnlineArenaManager>
  {
    private OnlineArenaGame onlineArenaGameInstance;
    private OnlineArenaRewardManager onlineArenaRewardManagerInstance;

    private EventOrganiser eventOrganizer;
    private EventSet eventSet;
    private UserEventRecordManager userEventRecordManager;
    private OnlineArenaUserEventRecord userRecord;

    public event Action<OnlineArenaManager> CurrentEventExpired;
    public event Action<OnlineArenaManager> NextEventStarted;

    /// <summary>
    /// Callbacks are registered before the refresh calls, so an EventsUpdated raised by
    /// RefreshEvents already reaches OnEventsUpdated.
    /// </summary>
    void Start()
    {
      eventOrganizer = EventOrganiser.Instance;
      userEventRecordManager = UserEventRecordManager.Instance;

      RegisterForCallbacks();

      eventOrganizer.RefreshEvents();
      OnlineArenaGameInstance.Refresh();
      OnlineArenaRewardManagerInstance.Refresh();
    }

    public bool EventsAvailable
    {
      get { return eventOrganizer.EventsAvailable; }
    }

    /// <summary>
    /// Reads eventSet directly, so callers should check CurrentEventAvailable first; the two
    /// time-left properties below have the same precondition.
    /// </summary>
    public TimedEvent CurrentEvent
    {
      get { return eventSet.CurrentEvent; }
    }

    public bool CurrentEventAvailable
    {
      get { return eventSet != null && eventSet.CurrentEvent != null; }
    }

    public bool NextEventAvailable
    {
      get { return eventSet != null && eventSet.NextEvent != null; }
    }

    /// <summary>
    /// False while a quest report is in flight and set to true by the update callback, whether or
    /// not the update succeeded.
    /// </summary>
    public bool UserRecordUpdated
    {
      get;
      private set;
    }

    /// <summary>
    /// Seconds until the current event's EndTime, negative once it has passed; with EndTime 90
    /// seconds from now this returns about 90.
    /// </summary>
    public float TimeLeftToEndCurrentEvent
    {
      get
      {
        return (float)(eventSet.CurrentEvent.EndTime - DateTime.UtcNow).TotalSeconds;
      }
    }

    public float TimeLeftToStartNextEvent
    {
      get
      {
        return (float)(eventSet.NextEvent.StartTime - DateTime.UtcNow).TotalSeconds;
      }
    }

    public bool UserEventRecordAvailable
    {
      get { return UserEventRecord != null; }
    }

    public OnlineArenaUserEventRecord UserEventRecord
    {
      get;
      private set;
    }

    /// <summary>
    /// Created on first access, so Start, OnAppResumed and outside callers all share one instance.
    /// </summary>
    public OnlineArenaGame OnlineArenaGameInstance
    {
      get
      {
        if (onlineArenaGameInstance == null)
          onlineArenaGameInstance = new OnlineArenaGame();

        return onlineArenaGameInstance;
      }
    }

    public OnlineArenaRewardManager OnlineArenaRewardManagerInstance
    {
      get
      {
        if (onlineArenaRewardManagerInstance == null)
          onlineArenaRewardManagerInstance = new OnlineArenaRewardManager();

        return onlineArenaRewardManagerInstance;
      }
    }

    /// <summary>
    /// The flag is cleared before the report is sent, so code watching UserRecordUpdated sees false
    /// until OnUserRecordUpdated runs.
    /// </summary>
    public void ReportOnlineArenaQuestReport(int cityNumber, int tierNumber, bool success)
    {
      UserRecordUpdated = false;
      userEventRecordManager.ReportOnlineArenaQuestResult(eventSet.CurrentEvent, cityNumber, tierNumber, success);
    }

    #region Private Methods
    private void RegisterForCallbacks()
    {
      eventOrganizer.EventsUpdated += OnEventsUpdated;
      userEventRecordManager.OnlineArenaUserRecordFetched += OnUserRecordFetched;
      userEventRecordManager.OnlineArenaUserRecordUpdated += OnUserRecordUpdated;
      Messenger.AddListener("AppResumed", OnAppResumed);
      Messenger.AddListener<string>("UserIdSet", OnUserIdSet);
    }

    /// <summary>
    /// SetEventState fetches only when a user id already exists; this handler covers a user id that
    /// arrives after the events, so either order leads to a fetch.
    /// </summary>
    private void OnUserIdSet(string userId)
    {
      if(CurrentEventAvailable)
      {
        userEventRecordManager.FetchOnlineArenaUserRecord(eventSet.CurrentEvent);
      }
    }

    /// <summary>
    /// The IDictionary indexer throws KeyNotFoundException when the map has no OnlineArena entry.
    /// </summary>
    private void SetEventState(IDictionary<TimedEventType, EventSet> eventSets)
    {
      eventSet = eventSets[TimedEventType.OnlineArena];

      // Stops the pollers from the previous event set so that one poller at most runs, and a stale
      // expiry cannot be raised for a replaced event.
      StopAllCoroutines();

      // A running event takes precedence; the next event is watched only when none is current.
      if (CurrentEventAvailable)
      {
        StartCoroutine(CheckForCurrentEventExpiry());
        if (UserProfile.Instance.UserIdAvailable)
          userEventRecordManager.FetchOnlineArenaUserRecord(eventSet.CurrentEvent);
      }
      else if (NextEventAvailable)
      {
        StartCoroutine(CheckForNextEventStartup());
      }
    }

    /// <summary>
    /// Polls once a second, so the expiry is raised up to about a second late, and only once,
    /// because the loop ends after raising it.
    /// </summary>
    private IEnumerator CheckForCurrentEventExpiry()
    {
      while (true)
      {
        yield return new WaitForSeconds(1.0f);

        if (TimeLeftToEndCurrentEvent <= 0)
        {
          RaiseCurrentEventExpired();
          yield break;
        }
      }
    }

    private IEnumerator CheckForNextEventStartup()
    {
      while (true)
      {
        yield return new WaitForSeconds(1.0f);

        if (TimeLeftToStartNextEvent <= 0)
        {
          RaiseNextEventStarted();
          yield break;
        }
      }
    }

    private void RaiseCurrentEventExpired()
    {
      DelegateUtils.SafeInvokeHandlers(CurrentEventExpired, this);
    }

    private void RaiseNextEventStarted()
    {
      DelegateUtils.SafeInvokeHandlers(NextEventStarted, this);
    }

    #endregion

    #region Callbacks

    private void OnUserRecordFetched(bool success, OnlineArenaUserEventRecord userEventRecord)
    {
      UserEventRecord = userEventRecord;
    }

    /// <summary>
    /// The flag is set before the success check so waiting code is released on failure too; the
    /// game-over screen is told in both cases.
    /// </summary>
    private void OnUserRecordUpdated(bool success, OnlineArenaUserEventRecord userEventRecord, Rewards rewards, List<int> tierRewards)
    {
      UserRecordUpdated = true;

      if (success)
      {
        UserEventRecord = userEventRecord;
      }

      UIOnlineArenaGameOverScreen onlineArenaGameOverScreen = UIRootController.Instance.panGameOverOnlineArenaScreen.GetComponent<UIOnlineArenaGameOverScreen>();
      onlineArenaGameOverScreen.OnUserEventUpdated(success, rewards, tierRewards);
    }

    /// <summary>
    /// Repeats the refresh done in Start without registering again; any resulting EventsUpdated
    /// restarts the pollers through SetEventState.
    /// </summary>
    private void OnAppResumed()
    {
      Debug.Log("OnAppResumed");
      eventOrganizer.RefreshEvents();
      OnlineArenaGameInstance.Refresh();
      OnlineArenaRewardManagerInstance.Refresh();
    }

    private void OnEventsUpdated(IDictionary<TimedEventType, EventSet> eventSets)
    {
      SetEventState(eventSets);
    }

    #endregion
  }
}
