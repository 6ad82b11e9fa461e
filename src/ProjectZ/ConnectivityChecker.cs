/*
 * While an online mission runs, pings a configured URL in a loop and broadcasts
 * InternetConnectivityStatus. A reply gives Good, fewer than five failures in a row give Low, and
 * five or more give Lost. Mission start and end messages start and stop the loop and reset the
 * failure count. Fifteen seconds or more in the background during pinging marks the connection
 * Lost at once.
 */
using System;
using System.Collections;
using UnityEngine;

using Cynora.Utils;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
	public class ConnectivityChecker : UnityPersistentSingleton<ConnectivityChecker>
	{
        private const int MAX_FAILED_PING_COUNT = 5;
        private const float MAX_PING_TIME = 3f;
        private const double MAX_BG_TIME = 15d;

        private int		failedPingCount;
        private bool	pinging;
        private DateTime bgTime = DateTime.MinValue;

		public ConnectivityChecker ()
		{}

		protected override void Awake () {
            base.Awake();
			Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnQuestStart);
			Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnQuestEnd);
		}

        /// <summary>
        /// Example: paused while pinging and resumed 20 s later. Since 20 &gt;= 15, the count jumps
        /// to the limit and Lost is broadcast; a later successful ping resets it to Good.
        /// </summary>
        private void OnApplicationPause(bool pause) {
            if (pause) {
                if (pinging) {
                    bgTime = DateTime.Now;
                }
            } else {
                if (pinging) {
                    if ((DateTime.Now - bgTime).TotalSeconds >= MAX_BG_TIME) {
                        failedPingCount = MAX_FAILED_PING_COUNT;
                        Messenger.Broadcast("InternetConnectivityStatus", InternetConnectivityStatus.Lost);
                    }
                    bgTime = DateTime.MinValue;
                }
            }
        }

		private void OnQuestStart (MissionStartEventArgs e) {
			if (UnityPersistentSingleton<GameManager>.Instance.gameType == GameType.Online) {
				pinging = true;
				// Stopping all coroutines first keeps a single Ping loop running even if a mission
				// starts twice.
				StopAllCoroutines();
                this.failedPingCount = 0;
				StartCoroutine("Ping");
			}
		}

		public void OnQuestEnd (MissionEndEventArgs e) {
			if (UnityPersistentSingleton<GameManager>.Instance.gameType == GameType.Online) {
				pinging = false;
				StopAllCoroutines();
			    this.failedPingCount = 0;
			}
		}

		private IEnumerator Ping() {
			while (true) {
                // The random query value makes each ping URL different.
                int randomAttr = UnityEngine.Random.Range(0, int.MaxValue - 1);
                string pingURL = (UnityPersistentSingleton<GeneralConfig>.Instance
                    .Config["pingURL"] as string) + "?p=" + randomAttr;
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start(0f);
				using (WWW www = new WWW(pingURL)) {
                    // Each ping waits up to 3 s. The next ping starts right after, with no delay
                    // in between.
                    while (!www.isDone && stopwatch.ElapsedTime < MAX_PING_TIME) {
                        yield return null;
                    }
                    // A ping that reaches the 3 s limit fails even if it reported no error.
                    bool success = String.IsNullOrEmpty(www.error) && 
                                   stopwatch.ElapsedTime < MAX_PING_TIME;
                    HandlePingResult(success);
				}
			}
		}

        private void HandlePingResult(bool success) {
            if (success) {
                failedPingCount = 0;
                Messenger.Broadcast("InternetConnectivityStatus", InternetConnectivityStatus.Good);
            } else {
                ++failedPingCount;
                // Example: failures 1 to 4 give Low, and the 5th and later give Lost.
                InternetConnectivityStatus status = (failedPingCount < MAX_FAILED_PING_COUNT) ?
                    InternetConnectivityStatus.Low : InternetConnectivityStatus.Lost;
                Messenger.Broadcast("InternetConnectivityStatus", status);
            }
        }

        /// <summary>
        /// Removes the same method groups that Awake subscribed.
        /// </summary>
        private void OnDestroy() {
            Messenger.RemoveListener<MissionStartEventArgs>("MissionStarted", OnQuestStart);
            Messenger.RemoveListener<MissionEndEventArgs>("MissionEnded", OnQuestEnd);
        }
	}
}
