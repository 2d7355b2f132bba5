// Stand-in for the Google Analytics for Unity plug-in's GoogleAnalyticsV4 (global namespace). Nothing
// is sent: each LogEvent / LogScreen / LogTiming call is recorded (host: GoogleAnalyticsV4.Calls) and
// printed with Debug.Log. A scene carries one on a GameObject; its Awake sets the static instance.
// EngineHost.ResetWorld clears instance and Calls.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    /// <summary>One recorded call. LogScreen: Category = screen name. LogTiming: Action = timing name,
    /// Value = interval in ms.</summary>
    public sealed class Call
    {
        internal Call(string method, string category, string action, string label, long value)
        {
            Method = method; Category = category; Action = action; Label = label; Value = value;
        }

        public string Method { get; }
        internal string Category { get; }
        public string Action { get; }
        public string Label { get; }
        public long Value { get; }

        public override string ToString() => Method switch
        {
            "LogScreen" => "LogScreen(" + Category + ")",
            "LogTiming" => "LogTiming(" + Category + ", " + Value + ", " + Action + ", " + Label + ")",
            _ => Method + "(" + Category + ", " + Action + ", " + Label + ", " + Value + ")",
        };
    }

    public static GoogleAnalyticsV4 instance;

    static readonly List<Call> calls = new List<Call>();

    static GoogleAnalyticsV4() { EngineHost.ResetHooks += Reset; }

    static void Reset()
    {
        instance = null;
        calls.Clear();
    }

    /// <summary>Host: every call so far, in order.</summary>
    public static IReadOnlyList<Call> Calls => calls;

    void Awake() { instance = this; }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
        Record(new Call("LogEvent", eventCategory, eventAction, eventLabel, value));

    public void LogScreen(string title) => Record(new Call("LogScreen", title, null, null, 0));

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel) =>
        Record(new Call("LogTiming", timingCategory, timingName, timingLabel, timingInterval));

    static void Record(Call call)
    {
        calls.Add(call);
        Debug.Log("GoogleAnalyticsV4." + call);
    }
}
