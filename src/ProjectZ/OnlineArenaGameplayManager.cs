using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cynora.Behaviours;
using Cynora.ProjectZ;
using Cynora.ProjectZ.TimedEvents;
using Cynora.Utils;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class OnlineArenaGameplayManager : UnityPersistentSingleton<OnlineArenaGameplayManager>
	{
		public event Action<bool, Hashtable> SessionFetchCompleted;
		float startTime;

		float endTime;

		public int SelectedTier { get; private set; }
		public OnlineArenaEndResult QuestEndResult { get; private set; }
		public PlayerMetadata CurrentPlayerMetadata {
			get {
				return PlayerMetadata.CurrentPlayer;
			}
		}
        public Mission Mission { get; private set; }
        public bool Success { get; private set; }
        public float OpponentEndTime { get; private set; }

        public float MyTime
        {
            get { return myTime; }
        }
        float opponentEndTime;
        bool opponentSuccess;
        bool mySuccess;
        int myZombieCount;
        bool lastSessionFetchedSuccessfully;
        float myTime;
        public float OpponentTime
        {
            get { return opponentEndTime; }
        }

        public FailureReason OpponentFailureReason { get; private set; }

        public FailureReason PlayerFailureReason { get; private set; }
        
        bool fetchingSession;
        int zombiesKilledByOpponent;
		int tierNumber;
        public OpponentSessionSimulator opponentSessionSimulator;
        public int trophiesWon;
        bool opponentSessionFinished;
        public PlayerMetadata opponenMetadata;

		public void FetchSession(TimedEvent timedEvent, int tierNumber, int cityNumber, int questNumber)
		{
			if (fetchingSession)
			{
				return;
			}
            this.tierNumber = tierNumber;
            SelectedTier = tierNumber;
			this.trophiesWon = OnlineArenaManager.Instance.OnlineArenaGameInstance.GetTrophiesGainedOnWin(tierNumber, cityNumber);
			StartCoroutine(_FetchSession(timedEvent, tierNumber, cityNumber, questNumber));
		}

		IEnumerator _FetchSession(TimedEvent timedEvent, int	tierNumber, int cityNumber, int questNumber)
		{
				string os = "android";
		#if UNITY_IPHONE || UNITY_IOS
				os = "ios";
		#endif

				var url = string.Format("{0}?questNumber={1}&cityNumber={2}&userId={3}&eventId={4}&questVersion={5}&eventType={6}&levelNum={7}&os={8}", GeneralConfig.Instance.Config ["sessionRecordURL"] as string,
						questNumber, cityNumber, UserProfile.Instance.UserId, timedEvent.EventId, "1.0", "onlineArena", LevelManager.Instance.CurrentLevel, os);
                Debug.Log(url);
				using (var www = new WWW(url))
				{
						yield return www;
						if (String.IsNullOrEmpty(www.error))
						{
								HandleSessionFetched(true, www.text);
						}
						else 
						{
								HandleSessionFetched(false, null);
						}
				}
		}

        

		public Mission GetQuestForTier(int tierNumber, int cityNumber)
		{
			return OnlineArenaManager.Instance.OnlineArenaGameInstance.GetQuestForTier(cityNumber, tierNumber);
		}
        
		Mission GetQuest(int cityNum, int questNum)
		{
			List<RegionData> allRegions = RegionManager.Instance.GetAllRegions();
		    if(cityNum <= allRegions.Count)
		    {
		        var quests = allRegions[cityNum - 1].HuntingSeries.missions;
		        if (questNum <= quests.Count)
		        {
		            return quests[questNum - 1];
		        }
		    }
		    return null;
		}

		void ShuffleQuests(List<int> quests)
		{
			System.Random rand = new System.Random();

			int count = quests.Count;
			for (int i = 0; i < count; i++)
			{
				int rnd = i + (int)(rand.NextDouble() * (count - i));
				int tmp = quests[rnd];
				quests[rnd] = quests[i];
				quests[i] = tmp;
			}
		}

		public enum SessionFetchFailureReason
		{
			NoOpponentFound,
			NoEventFound
		}

		void HandleSessionFetched(bool success, string responseText)
		{
			Hashtable sessionData = null;
            sessionData = MiniJSON.jsonDecode(responseText) as Hashtable;
			if (success)
			{
				success &= MiniJSON.lastDecodeSuccessful() && (sessionData["status"] as string).Equals("ok");
				lastSessionFetchedSuccessfully = true;
				if (success)
				{
					SetOpponentData(sessionData);
                    opponentSessionSimulator = new OpponentSessionSimulator(sessionData);
                    opponentSessionSimulator.QuestEnded += OnOpponentQuestEnded;
					PrepareQuest(sessionData);
					opponenMetadata = PlayerMetadata.CreateFromSession(sessionData);
                    RegisterForCallbacks();
				}
				else if(sessionData != null && Convert.ToInt32(sessionData["failureType"]) == (int)SessionFetchFailureReason.NoOpponentFound)
				{
					OnlineArenaManager.Instance.OnlineArenaGameInstance.RefreshQuestForTier(tierNumber);
				}
			}
			DelegateUtils.SafeInvokeHandlers(SessionFetchCompleted, success, sessionData);
		}

        void OnOpponentQuestEnded(float questEndTime, bool success, FailureReason failureReason)
        {
            opponentSessionFinished = true;
            OpponentEndTime = questEndTime;
            OpponentFailureReason = failureReason;
            if(myZombieCount == 0)
            {
                GameManager.Instance.OpponentDone();
            }
            else
            {
                GameManager.Instance.opponentPlaying = false;
            }
        }

        void OnPlayerSessionDoneEvent()
        {

        }

		void SetOpponentData(Hashtable sessionData)
		{
			var questData = sessionData["questData"] as Hashtable;

			List<Tuple<float, bool>> zombieDeathsTimeline = new List<Tuple<float, bool>>();

			foreach (Hashtable eachEvent in questData["timeline"] as ArrayList)
			{
				var eventType = eachEvent["eventType"] as string;
				var result = eachEvent["result"] as string;
				var time = Convert.ToSingle(eachEvent["time"]);
				{
					if (eventType.Equals("quest-ended"))
					{
						opponentEndTime = time;
						opponentSuccess = Convert.ToBoolean(eachEvent["success"]);
					}
				}
			}
		}

        void RegisterForCallbacks()
        {
            Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
            Messenger.AddListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);
        }

        void OnMissionStart(MissionStartEventArgs e)
        {
            myZombieCount = (int)e.Mission.ZombieCount;
            startTime = Time.time;
            SetJoystickState(true);
            opponentSessionFinished = false;
        }

        void OnMissionEnd(MissionEndEventArgs e)
        {
            StopAllCoroutines();
            CalculateEndResult(e);
            PlayerFailureReason = e.FailureReason;
            Messenger.RemoveListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
            Messenger.RemoveListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
            Messenger.RemoveListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);
            UIRootController.Instance.panGameOverOnlineArenaScreen.gameObject.SetActive(true);
            OnlineArenaManager.Instance.OnlineArenaGameInstance.RefreshQuestForTier(tierNumber);
			Wallet.Instance.DepositCash(GameManager.Instance.lastMissionReward.HeadshotReward, false);
        }

        void OnZombieDeath(GameObject zombie, ZombieType zombieType, ZombiePart damagedPart)
        {
            --myZombieCount;
            if (myZombieCount == 0)
            {
                myTime = GameManager.Instance.sessionTimer.ElapsedTime;
            }
        }
        

        void CalculateEndResult(MissionEndEventArgs e)
        {
            if (e.MissionSuccess && (!opponentSuccess || myTime < opponentEndTime))
            {
                Success = true;
                QuestEndResult = OnlineArenaEndResult.Win;
            }
            else if(!e.MissionSuccess && !opponentSuccess)
            {
                Success = true;
                QuestEndResult = OnlineArenaEndResult.Draw;
            }
            else
            {
                Success = false;
                QuestEndResult = OnlineArenaEndResult.Lose;
            }
            if (!opponentSessionFinished)
            {
                OpponentEndTime = GameManager.Instance.sessionTimer.ElapsedTime;
            }

            Messenger.Broadcast("OnOnlineArenaQuestEnded", e.Mission, tierNumber, Success);
            OnlineArenaManager.Instance.ReportOnlineArenaQuestReport(e.Mission.Region.Number, tierNumber, Success);
        }

		void SetZombiesKilledByOpponent(Hashtable sessionData)
		{
			zombiesKilledByOpponent = 0;
			foreach (Hashtable eachEvent in sessionData["timeline"] as ArrayList)
			{
				var eventType = eachEvent["eventType"] as string;
				var result = eachEvent["result"] as string;
				var time = Convert.ToSingle(eachEvent["time"]);
				if (eventType.Equals("arrow-hit"))
				{
					if (result.Equals("kill") || result.Equals("headshot"))
					{
						zombiesKilledByOpponent++;
					}
				}
			}
		}

		public void PrepareQuest(Hashtable sessionData)
		{
			var questData = sessionData["questData"] as Hashtable;
			var metadata = questData["metadata"] as Hashtable;
            var cityNumber = Convert.ToInt32(metadata["cityNumber"]);
            var questNumber = Convert.ToInt32(metadata["questNumber"]);

			List<RegionData> allRegions = RegionManager.Instance.GetAllRegions();
            if(cityNumber <= allRegions.Count)
            {
                var quests = allRegions[cityNumber - 1].HuntingSeries.missions;
                if (questNumber <= quests.Count)
                {
					// Hunts count from 1 in every city (the first city's tutorial is a series of
					// its own), as the recorded session's quest number does.
					Mission = quests[questNumber - 1];
                }
            }
			GameManager.Instance.PrepareMission(Mission, GameType.Online);
		}

        void SetJoystickState(bool isEnabled)
        {
            var joystickParent = GameObject.FindGameObjectWithTag(Tags.Controls);
            if (!joystickParent)
            {
                return;
            }

            for (int i = 0; i < joystickParent.transform.childCount; ++i)
            {
                joystickParent.transform.GetChild(i).gameObject.SetActive(isEnabled);
            }
        }
	}
}
