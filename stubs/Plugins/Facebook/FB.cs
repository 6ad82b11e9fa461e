// Stand-in for the Facebook Unity SDK's FB class (sign-in, Graph API, app events): no Facebook
// service is behind it. Init completes at once; the login dialog answers as AcceptLogin says
// (default: the user cancels it); a "me" query answers with Profile. Every call is recorded in
// Log and printed. The settings go back to their defaults when the engine starts afresh.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

public delegate void InitDelegate();

public delegate void FacebookDelegate(FBResult result);

public static class FB
{
    public static readonly CallLog Log = new CallLog("Facebook");

    // The stand-in's settings (not SDK members), set by a test or the host.
    public static bool AcceptLogin;
    public static Dictionary<string, object> Profile;

    static FB()
    {
        EngineHost.Started += Reset;
        Reset();
    }

    private static void Reset()
    {
        AcceptLogin = false;
        Profile = new Dictionary<string, object>
        {
            { "id", "100000000000001" }, { "name", "Stand-in Player" }, { "birthday", "01/31/1990" },
            { "gender", "female" }, { "email", "player@example.com" }, { "age_range", new Dictionary<string, object> { { "min", 21 } } },
        };
        IsInitialized = false;
        IsLoggedIn = false;
    }

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get { return IsLoggedIn ? (string)Profile["id"] : string.Empty; } }

    public static void Init(InitDelegate onInitComplete)
    {
        Log.Record("FB.Init");
        IsInitialized = true;
        onInitComplete();
    }

    public static void ActivateApp() { Log.Record("FB.ActivateApp"); }

    public static void Login(string scope, FacebookDelegate callback)
    {
        Log.Record("FB.Login " + scope + (AcceptLogin ? ": accepted" : ": cancelled by the user"));
        IsLoggedIn = AcceptLogin;
        string text = AcceptLogin
            ? MiniJSON.jsonEncode(new Dictionary<string, object> { { "user_id", UserId }, { "access_token", "stand-in-token" }, { "granted_scopes", scope } })
            : "{\"cancelled\":true}";
        callback(new FBResult(text));
    }

    public static void Logout()
    {
        Log.Record("FB.Logout");
        IsLoggedIn = false;
    }

    public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback)
    {
        Log.Record("FB.API " + method + " " + query);
        if (!IsLoggedIn) callback(new FBResult(null, "no user is logged in"));
        else if (!query.StartsWith("me")) callback(new FBResult(null, "the stand-in answers only \"me\" queries"));
        else callback(new FBResult(MiniJSON.jsonEncode(Profile)));
    }

    public static class AppEvents
    {
        public static void LogPurchase(float amount, string currency, Dictionary<string, object> parameters)
        {
            Log.Record("FB.AppEvents.LogPurchase " + amount + " " + currency);
        }
    }
}
