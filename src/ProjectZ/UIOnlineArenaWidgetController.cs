/*
 * Shows the online arena event state on a city page and routes its buttons to the arena screens.
 * OnEnable caches the arena manager singleton and starts Init. At the end of the frame, Init hooks
 * the widget into the parent scroll view, subscribes to the manager's expiry and start events and
 * the rewards-claimed message, then picks a state. Each event state starts a countdown coroutine
 * that redraws every second until a state-change handler stops all coroutines.
 */
namespace Cynora.ProjectZ
{
    using Behaviours;
    using GUI.AlertView;
    using GUI.nGUI;
    using LitJson;
    using System;
    using System.Collections;
    using UnityEngine;

    public class UIOnlineArenaWidgetController : MonoBehaviour
    {
        public UILabel lbEventName;
        public UILabel lbTimeLeft;
        public UILabel lbObjective;
        public UILabel lbPlay;
        public UILabel lbNoEvents;
        public UILabel lbNoInternet;
        public UILabel lbCollectRewards;
        public UIWidget wdtRewards;
        public UIWidget wdtPlayBtn;
        public UIWidget wdtClaimBtn;
        public UIWidget wdtRewardsBtn;
        public UIWidget wdtConnectBtn;
        public UISprite sprtLock;

        /// <summary>
        /// Used as a localization key whose {0} receives the city number; for city 2, the source
        /// text reads "kill City 2 zombies".
        /// </summary>
        string OBJECTIVE_TEXT = "Challenge players online to kill City {0} zombies in shortest time!";

        UIWidget wdtOnlineArena;

        OnlineArenaManager onlineArenaManager;

        void OnEnable()
        {
            wdtOnlineArena = GetComponent<UIWidget>();
            onlineArenaManager = UnityPersistentSingleton<OnlineArenaManager>.Instance;
            StartCoroutine(Init());                        
        }

        IEnumerator Init()
        {                    
            // Waiting until the end of the frame lets the searches up the hierarchy find the quest
            // screen and city controller once the widget is in place.
            yield return new WaitForEndOfFrame();
            SetScrollViewReferences();           
            RegisterForCallbacks();
            SetWidgetState();
			
            string cityId = transform.GetComponentUpInHeirarchy<UICityWidgetController>().cityId; 
			lbObjective.text = string.Format(Localization.Get(OBJECTIVE_TEXT), RegionManager.Instance.GetRegion(cityId).Number);
        }

        void SetScrollViewReferences()
        {
            // Both components point at the quest screen's parent scroll view, so drags on this
            // widget go to that view.
            GetComponent<ScrollViewDirectionSetter>().horizontalScrollView = transform.GetComponentUpInHeirarchy<UIQuestScreenController>().parentScrollView;
            GetComponent<UIDragScrollView>().scrollView = transform.GetComponentUpInHeirarchy<UIQuestScreenController>().parentScrollView;         

        }

        void RegisterForCallbacks()
        {
            onlineArenaManager.CurrentEventExpired += OnCurrentEventExpired;
            onlineArenaManager.NextEventStarted += OnNextEventStarted;            
            // DeregisterForCallbacks, called from OnDisable, undoes these three subscriptions;
            // each enable adds them again.
            Messenger.AddListener<int, int, int, int>("OnOnlineArenaEventRewardsClaimed", OnEventRewardsClaimed);
        }

        void SetWidgetState()
        {		
            // With events and either a current or next event, a claimable reward outranks an
            // active event, and an active event outranks an upcoming one. The early return keeps
            // Deactivate from undoing Activate.
            if (onlineArenaManager.EventsAvailable)
            {
                if (onlineArenaManager.CurrentEventAvailable || onlineArenaManager.NextEventAvailable)
                {                             				
                    Activate(); 
					
                    if (UnityPersistentSingleton<OnlineArenaEventRewardsManager>.Instance.IsUserRewardAvailable)
                    {																												
                        SetStateForClaimRewards();
                    }                
                    else if (onlineArenaManager.CurrentEventAvailable)
                    {                        						
                        SetStateForCurrentEvent();					
                    }
                    else
                    {																																								                                                                  
                        SetStateForNextEvent();
                    }
                    return;
                }
            }
            Deactivate();
        }

        void SetStateForCurrentEvent()
        {			
            lbEventName.text = Localization.Get("CURRENT EVENT"); 
            lbObjective.gameObject.SetActive(true);
            wdtRewardsBtn.gameObject.SetActive(true);
            wdtRewards.gameObject.SetActive(false);
            wdtClaimBtn.gameObject.SetActive(false);
            lbPlay.gameObject.SetActive(true);
            sprtLock.gameObject.SetActive(false);
            lbCollectRewards.gameObject.SetActive(false);
            // Turns the collider back on after SetStateForNextEvent disabled it, so the play
            // button responds again.
            wdtPlayBtn.GetComponent<BoxCollider>().enabled = true;
            wdtPlayBtn.gameObject.SetActive(true);
            StartCoroutine(ShowTimeLeftForCurrentEvent()); 

        }

        void SetStateForNextEvent()
        {            
            lbEventName.text = Localization.Get("NEXT EVENT");
            lbObjective.gameObject.SetActive(false);
            // The play button stays visible with a lock sprite, but without its collider it takes
            // no presses until the current-event state is set.
            wdtPlayBtn.GetComponent<BoxCollider>().enabled = false;
            sprtLock.gameObject.SetActive(true);
            lbPlay.gameObject.SetActive(false);
            wdtClaimBtn.gameObject.SetActive(false);
            wdtRewardsBtn.gameObject.SetActive(true);
            wdtPlayBtn.gameObject.SetActive(true);
            lbCollectRewards.gameObject.SetActive(false);
            wdtRewards.gameObject.SetActive(false);
            StartCoroutine(ShowTimeLeftNextEventToStart());
        }

        void SetStateForClaimRewards()
        {
            wdtClaimBtn.gameObject.SetActive(true);
            wdtRewards.gameObject.SetActive(true);
            wdtRewardsBtn.gameObject.SetActive(false);
            wdtPlayBtn.gameObject.SetActive(false);
            lbObjective.gameObject.SetActive(false);
            wdtRewardsBtn.gameObject.SetActive(false);
            lbCollectRewards.gameObject.SetActive(true);
            // While rewards wait to be claimed, the countdown still runs: for the current event if
            // one is on, otherwise for the next.
            if(onlineArenaManager.CurrentEventAvailable)
            {            
                StartCoroutine(ShowTimeLeftForCurrentEvent());
            }
            else if(onlineArenaManager.NextEventAvailable)
            {         
                StartCoroutine(ShowTimeLeftNextEventToStart());
            }
        }

        /// <summary>
        /// The four reward amounts are ignored; the handler only stops the running countdown and
        /// moves to the current-event or next-event state.
        /// </summary>
        void OnEventRewardsClaimed(int cashUnits, int radarUnits, int killShotUnits, int slowTimeUnits)
        {            
            StopAllCoroutines();
            if(onlineArenaManager.CurrentEventAvailable)
            {
                SetStateForCurrentEvent();
            }
            else
            {
                SetStateForNextEvent();
            }
        }
		        
        IEnumerator ShowTimeLeftForCurrentEvent()
        {
            while(true)
            {       
                // The manager's remaining time is read fresh each second; for example, 90061
                // seconds becomes "1d 01h 01m 01s".
                TimeSpan time = TimeSpan.FromSeconds(onlineArenaManager.TimeLeftToEndCurrentEvent);                
                lbTimeLeft.text = string.Format("{0:D1}d {1:D2}h {2:D2}m {3:D2}s", time.Days, time.Hours, time.Minutes, time.Seconds);
                // The loop has no exit of its own; StopAllCoroutines in the state-change handlers
                // ends it.
                yield return new WaitForSeconds(1);
            }
        }

        IEnumerator ShowTimeLeftNextEventToStart()
        {
            while(true)
            {   
                TimeSpan time = TimeSpan.FromSeconds(onlineArenaManager.TimeLeftToStartNextEvent);                
                // Days are padded to two digits here, so 90061 seconds shows as "01d 01h 01m 01s".
                lbTimeLeft.text = string.Format("{0:D2}d {1:D2}h {2:D2}m {3:D2}s", time.Days, time.Hours, time.Minutes, time.Seconds);                                
                yield return new WaitForSeconds(1);
            }
        }      

        void Deactivate()
        {                        
            // Shows the connect button and the no-events texts and hides everything tied to an
            // event; pressing connect runs SetWidgetState again.
            wdtConnectBtn.gameObject.SetActive(true);
            wdtPlayBtn.gameObject.SetActive(false);
            lbObjective.gameObject.SetActive(false);
            wdtRewards.gameObject.SetActive(false);
            wdtRewardsBtn.gameObject.SetActive(false);
            lbEventName.gameObject.SetActive(false);
            lbTimeLeft.gameObject.SetActive(false);
            lbNoEvents.gameObject.SetActive(true);
            lbNoInternet.gameObject.SetActive(true);
            lbCollectRewards.gameObject.SetActive(false);
        }

        void Activate()
        {         
            // Only this path sets alpha, to 1; Deactivate leaves alpha as it was.
            wdtOnlineArena.alpha = 1;                        
            lbNoEvents.gameObject.SetActive(true);
            lbNoInternet.gameObject.SetActive(true);
            lbEventName.gameObject.SetActive(true);
            lbTimeLeft.gameObject.SetActive(true);
            lbNoEvents.gameObject.SetActive(false);
            lbNoInternet.gameObject.SetActive(false);
            wdtConnectBtn.gameObject.SetActive(false);
        }

        void DeregisterForCallbacks()
        {
            onlineArenaManager.CurrentEventExpired -= OnCurrentEventExpired;
            onlineArenaManager.NextEventStarted -= OnNextEventStarted;
            Messenger.RemoveListener<int, int, int, int>("OnOnlineArenaEventRewardsClaimed", OnEventRewardsClaimed);
        }

        void OnBtnPlayPress()
        {                                  
            string cityId = transform.GetComponentUpInHeirarchy<UICityWidgetController>().cityId; 
            RegionData city = RegionManager.Instance.GetRegion(cityId);
            // Builds the city's tier quest state before the tier selection screen is given the
            // city and shown. It then announces the entry with the current event's id and the city
            // number.
            UnityPersistentSingleton<OnlineArenaManager>.Instance.OnlineArenaGameInstance.BuildTierQuestStateForCity(city.Number);
            UnityPersistentSingleton<UIRootController>.Instance.panTierSelectionScreen.GetComponent<UIOnlineModeMainMenuBaseController>().city = city;
            Cynora.GUI.nGUI.UIWindow.Show(UnityPersistentSingleton<UIRootController>.Instance.panTierSelectionScreen);

            Messenger.Broadcast<string, int>("OnOnlineArenaEntered", UnityPersistentSingleton<OnlineArenaManager>.Instance.CurrentEvent.EventId, city.Number);
        }

        void OnBtnRewardPress()
        {                        
            UnityPersistentSingleton<UIRootController>.Instance.panOnlineArenaProgressScreen.gameObject.SetActive(true);
        }
        
        void OnBtnClaimPress()
        {   
            // The user's reward is handed to the claim screen, and that screen is shown, before
            // ClaimRewards runs.
            UnityPersistentSingleton<UIRootController>.Instance.panOnlineArenaEventRewardClaimScreen.GetComponent<UIOnlineArenaEventRewardClaimScreenController>().SetRewards(UnityPersistentSingleton<OnlineArenaEventRewardsManager>.Instance.UserReward);
            UnityPersistentSingleton<UIRootController>.Instance.panOnlineArenaEventRewardClaimScreen.gameObject.SetActive(true); 
            UnityPersistentSingleton<OnlineArenaEventRewardsManager>.Instance.ClaimRewards();
        }

        void OnBtnConnectPress()
        {                        
            // Rereads the manager's availability flags, so the widget leaves the connect state
            // once events are reported.
            SetWidgetState();
            Debug.Log("OnBtnConnectPress");
        }

        /// <summary>
        /// If no next event is reported, the countdown stops and the labels keep their last values.
        /// </summary>
        void OnCurrentEventExpired(OnlineArenaManager o)
        {            
            StopAllCoroutines();
            if(onlineArenaManager.NextEventAvailable)
            {
                SetStateForNextEvent();
            }
        }

        /// <summary>
        /// Works like the expiry handler: it switches to the current-event state only if the
        /// manager reports one, and otherwise leaves the labels frozen.
        /// </summary>
        void OnNextEventStarted(OnlineArenaManager o)
        {                        
            StopAllCoroutines();
            if(onlineArenaManager.CurrentEventAvailable)
            {
                SetStateForCurrentEvent();
            }            
        }

        void OnDisable()
        {
            DeregisterForCallbacks();
           
        }
    }
}
