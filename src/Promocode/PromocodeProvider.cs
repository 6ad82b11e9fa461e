using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Cynora.Promocode
{
    /// <summary>
    /// The promocode service of the game set with InitWithGame. Each request goes to the service's
    /// base url with HttpRequest; a JSON answer raises the matching success event. A failed request,
    /// an answer the service gives as {"error": text} or an answer that is not the JSON expected
    /// raises the failed event with the error text.
    /// </summary>
    public class PromocodeProvider : AbstractPromocodeProvider
    {
        private const string PROD_BASE_URL = "https://promocode.game.example/promocode";
        private const string DEV_BASE_URL = "https://promocode-dev.game.example/promocode";

        private static PromocodeProvider instance;

        private readonly string baseUrl;

        private PromocodeProvider(string gameId, string baseUrl) : base(gameId)
        {
            this.baseUrl = baseUrl;
        }

        public static PromocodeProvider Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Sets the game once: later calls keep the first provider, with its subscribers. A
        /// production build uses prodBaseUrl, or the production service when it is null.
        /// </summary>
        public static void InitWithGame(string gameId, BuildType buildType, string prodBaseUrl)
        {
            if (instance == null)
            {
                instance = new PromocodeProvider(gameId, buildType == BuildType.Prod ? (prodBaseUrl ?? PROD_BASE_URL) : DEV_BASE_URL);
            }
        }

        public override void QueryPromocode(List<string> userIds, PromocodeType promocodeType)
        {
            NameValueCollection data = UserData(userIds);
            data.Add("promocodeType", ((int)promocodeType).ToString());
            Send("query", HttpMethod.GET, userIds, data, delegate(List<string> ids, object answer, string error)
            {
                if (answer is Hashtable) OnPromocodeQuerySuccess(ids, (Hashtable)answer);
                else OnPromocodeQueryFailed(ids, error);
            });
        }

        public override void Redeem(List<string> userIds, string promocode)
        {
            NameValueCollection data = UserData(userIds);
            data.Add("promocode", promocode);
            Send("redeem", HttpMethod.POST, userIds, data, delegate(List<string> ids, object answer, string error)
            {
                if (answer is Hashtable) OnRedeemSuccess(ids, (Hashtable)answer);
                else OnRedeemFailed(ids, error);
            });
        }

        public override void GetRedeemStatus(List<string> userIds)
        {
            Send("redeem_status", HttpMethod.GET, userIds, UserData(userIds), delegate(List<string> ids, object answer, string error)
            {
                if (answer is ArrayList) OnRedeemStatusSuccess(ids, (ArrayList)answer);
                else OnRedeemStatusFailed(ids, error);
            });
        }

        public override void GetPendingRewards(List<string> userIds)
        {
            Send("rewards", HttpMethod.GET, userIds, UserData(userIds), delegate(List<string> ids, object answer, string error)
            {
                if (answer is ArrayList) OnRewardSuccess(ids, (ArrayList)answer);
                else OnRewardFailed(ids, error);
            });
        }

        public override void GetGifts()
        {
            Send("gifts", HttpMethod.GET, null, UserData(null), delegate(List<string> ids, object answer, string error)
            {
                if (answer is ArrayList) OnGiftsFetchSuccess((ArrayList)answer);
                else OnGiftsFetchFailed(error);
            });
        }

        private NameValueCollection UserData(List<string> userIds)
        {
            NameValueCollection data = new NameValueCollection();
            data.Add("gameId", GameId);
            if (userIds != null)
            {
                data.Add("userIds", string.Join(",", userIds.ToArray()));
            }
            return data;
        }

        /// <summary>
        /// A GET carries the data in the url's query, a POST as form fields. The callback gets the
        /// decoded answer, or null and the error.
        /// </summary>
        private void Send(string route, HttpMethod method, List<string> userIds, NameValueCollection data, Action<List<string>, object, string> callback)
        {
            string url = baseUrl + "/" + route;
            if (method == HttpMethod.GET)
            {
                List<string> query = new List<string>();
                foreach (string key in data.Keys)
                {
                    query.Add(Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(data[key]));
                }
                url += "?" + string.Join("&", query.ToArray());
            }

            new HttpRequest(url, method, data).Send(userIds, delegate(List<string> ids, bool success, string text)
            {
                if (!success)
                {
                    callback(ids, null, text);
                    return;
                }
                object answer = MiniJSON.jsonDecode(text);
                Hashtable table = answer as Hashtable;
                if (table != null && table.ContainsKey("error"))
                {
                    callback(ids, null, table["error"] as string);
                }
                else
                {
                    callback(ids, answer, answer == null ? "Unreadable answer: " + text : "Unexpected answer: " + text);
                }
            });
        }
    }
}
