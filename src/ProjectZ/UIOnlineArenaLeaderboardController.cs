/*
 * Loads and shows the online arena leaderboard for the current event. On enable it requests the
 * board for this user and event with a web request and shows a spinner. On failure, an empty board
 * or no current event it shows a localized "Failed" label. On success it fills one widget per
 * ranked entry, uses the last widget for the user's own row when they rank below tenth, and can
 * auto-select the user's row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.TimedEvents;

namespace Cynora.ProjectZ
{
    public class UIOnlineArenaLeaderboardController : MonoBehaviour
    {
        public UIWidget[] wdtUsers;
        public UILabel lbLoading;
        public UIGrid grdParent;
        public UISprite sprtLoading;
        public bool dragableScrollView;

        void OnEnable()
        {
            // With no current event nothing is fetched; the failure text shows at once.
            if (UnityPersistentSingleton<OnlineArenaManager>.Instance.CurrentEventAvailable)
            {
                lbLoading.gameObject.SetActive(false);
                StartCoroutine(FetchLeadderBoardData());
                ShowWaitAnimation();
            }
            else {
                lbLoading.gameObject.SetActive(true);
                lbLoading.text = Localization.Get("Failed").ToUpper();
            }
        }

        private IEnumerator FetchLeadderBoardData()
        {
            lbLoading.gameObject.SetActive(false);

            // The URL is the configured base, then the user ID, then the event ID as the eventId
            // query parameter.
            string url = string.Format("{0}{1}?eventId={2}", UnityPersistentSingleton<GeneralConfig>.Instance.Config["leaderboardURL"] as string,
                                                             UnityPersistentSingleton<UserProfile>.Instance.UserId,
                                                             UnityPersistentSingleton<OnlineArenaManager>.Instance.CurrentEvent.EventId);

            // The using block disposes the request only after the yield has let it complete and
            // the response has been handled.
            using (WWW www = new WWW(url))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    HandleLeaderboardData(true, www.text);
                }
                else
                {
                    HandleLeaderboardData(false, null);
                }
            }
        }

        private void HandleLeaderboardData(bool success, string responseText)
        {
            // The spinner stops before the branches, so it ends on both success and failure.
            sprtLoading.GetComponent<TweenRotation>().enabled = false;
            sprtLoading.gameObject.SetActive(false);

            if (success)
            {
                grdParent.gameObject.SetActive(true);
                var responseHashtable = MiniJSON.jsonDecode(responseText) as Hashtable;
                // The response is a JSON object holding the user's numeric rank and an array of
                // entries with name and trophies.
                int myRank = System.Convert.ToInt32(responseHashtable["userRank"]);
                ArrayList leaderboardData = responseHashtable["leaderboard"] as ArrayList;
                if (leaderboardData.Count > 0)
                {
                    SetLeaderboardUserInfo(leaderboardData, myRank);
                    StartCoroutine(SelectDefaultUser(myRank));
                    lbLoading.gameObject.SetActive(false);
                }
                else {
                    lbLoading.gameObject.SetActive(true);
                    lbLoading.text = Localization.Get("Failed").ToUpper(); 
                }
            }
            else {
                lbLoading.gameObject.SetActive(true);
                lbLoading.text = Localization.Get("Failed").ToUpper(); 
            }
        }

        private void SetLeaderboardUserInfo(ArrayList leaderboardData, int myRank)
        {
            // Last wdtUsers is set for myself
            UIWidget wdtMe = wdtUsers[wdtUsers.Length - 1];
            // The last widget is the user's own row, shown only below tenth place, since ranks 1
            // to 10 already appear among the entry rows.
            wdtMe.gameObject.SetActive(myRank > 10);
            wdtMe.GetComponent<UIOnlineArenaLeaderboardUserInfo>().SetUserInfo(myRank, UnityPersistentSingleton<UserProfile>.Instance.name, UnityPersistentSingleton<OnlineArenaManager>.Instance.UserEventRecord.Tropies, true);

            int index = 0;
            // Entries fill widgets from index 0 with rank index + 1, so their order in the
            // response is their rank order. The user's own entry is flagged when its rank matches
            // myRank. Each entry needs a widget before the last one, or it lands on the user's
            // row.
            foreach (Hashtable leaderboardUserInfo in leaderboardData)
            {
                wdtUsers[index].gameObject.SetActive(true);
                wdtUsers[index].GetComponent<UIOnlineArenaLeaderboardUserInfo>().SetUserInfo(index + 1, leaderboardUserInfo["name"] as string, System.Convert.ToInt32(leaderboardUserInfo["trophies"]), myRank == index + 1);
                index++;
            }
        }

        private IEnumerator SelectDefaultUser(int myRank)
        {
             // Waiting to the end of the frame lets the widgets activated above become live before
             // the click is sent.
             yield return new WaitForEndOfFrame();
             
             if (myRank > 0)
             {
                // Rank 4 selects wdtUsers[3]. Rank 15 selects the user's own row at the end. A
                // rank of 0 or less selects nothing.
                UIWidget wdtDefault = myRank <= 10 ? wdtUsers[myRank - 1] : wdtUsers[wdtUsers.Length - 1];
                 
                if (dragableScrollView)
                {
                    wdtDefault.SendMessage("OnClick");
                }
            }
        }

        private void ShowWaitAnimation()
        {
            sprtLoading.gameObject.SetActive(true);
            sprtLoading.GetComponent<TweenRotation>().PlayForward();
        }

        /// <summary>
        /// Clears every row and label, so the next enable starts from a blank board before its
        /// fetch completes.
        /// </summary>
        void OnDisable()
        {
			grdParent.gameObject.SetActive(false);
            lbLoading.gameObject.SetActive(false);

			foreach (UIWidget widget in wdtUsers)
            {
				widget.gameObject.SetActive(false);
			}

            sprtLoading.gameObject.SetActive(false);
    	}
    }
}
