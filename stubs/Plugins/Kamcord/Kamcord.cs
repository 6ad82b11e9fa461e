// Stand-in for the Kamcord SDK's Kamcord class (gameplay video recording and sharing): nothing is
// recorded on screen. Each call is recorded in Log and printed. IsEnabled() is false unless a test
// sets Enabled; while enabled, a recording that stops raises videoThumbnailReadyAtFilePath. No
// video is ever shared, so videoSharedTo is never raised. Settings and handlers go back to their
// defaults when the engine starts afresh.
using System;
using StandIns;
using UnityEngine;

public class Kamcord
{
    public enum MetadataType { Other, Level, Score }

    public static readonly CallLog Log = new CallLog("Kamcord");

    // The stand-in's setting (not an SDK member).
    public static bool Enabled;

    private static bool recording;

    public static event Action<string, string, bool> videoSharedTo;
    public static event Action<string> videoThumbnailReadyAtFilePath;

    static Kamcord()
    {
        EngineHost.Started += () => { Enabled = false; recording = false; instance = new Kamcord(); videoSharedTo = null; videoThumbnailReadyAtFilePath = null; };
        instance = new Kamcord();
    }

    public static Kamcord instance { get; private set; }

    public string developerKey { get; set; }
    public string developerSecret { get; set; }

    public static bool IsEnabled() { return Enabled; }

    public static void SetNotificationsEnabled(bool enabled) { Log.Record("Kamcord.SetNotificationsEnabled " + enabled); }
    public static void SetVideoTitle(string title) { Log.Record("Kamcord.SetVideoTitle " + title); }
    public static void SetYouTubeSettings(string description, string tags) { Log.Record("Kamcord.SetYouTubeSettings " + description + " | " + tags); }
    public static void SetDefaultTweet(string tweet) { Log.Record("Kamcord.SetDefaultTweet " + tweet); }
    public static void SetTwitterDescription(string description) { Log.Record("Kamcord.SetTwitterDescription " + description); }
    public static void SetFacebookDescription(string description) { Log.Record("Kamcord.SetFacebookDescription " + description); }
    public static void SetDefaultEmailSubject(string subject) { Log.Record("Kamcord.SetDefaultEmailSubject " + subject); }
    public static void SetDefaultEmailBody(string body) { Log.Record("Kamcord.SetDefaultEmailBody " + body); }

    public static void SetDeveloperMetadata(MetadataType type, string key, string value) { Log.Record("Kamcord.SetDeveloperMetadata " + type + " " + key + "=" + value); }

    public static void SetDeveloperMetadataWithNumericValue(MetadataType type, string key, string value, double numericValue)
    {
        Log.Record("Kamcord.SetDeveloperMetadataWithNumericValue " + type + " " + key + "=" + value + " (" + numericValue + ")");
    }

    public static void StartRecording()
    {
        Log.Record("Kamcord.StartRecording");
        recording = Enabled;
    }

    public static void StopRecording()
    {
        Log.Record("Kamcord.StopRecording");
        if (!recording) return;
        recording = false;
        if (videoThumbnailReadyAtFilePath != null) videoThumbnailReadyAtFilePath(System.IO.Path.Combine(Application.temporaryCachePath, "kamcord-thumbnail.jpg"));
    }

    public static void Pause() { Log.Record("Kamcord.Pause"); }
    public static void Resume() { Log.Record("Kamcord.Resume"); }
    public static void ShowView() { Log.Record("Kamcord.ShowView"); }
}
