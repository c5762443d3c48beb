// Stands in for Firebase.Analytics (FirebaseAnalytics, Parameter): events are kept in memory (LoggedEvents) and
// written to the log; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Analytics
{
    public class Parameter
    {
        readonly string mName;
        readonly object mValue;

        public Parameter(string parameterName, string parameterValue) { mName = parameterName; mValue = parameterValue; }

        public Parameter(string parameterName, long parameterValue) { mName = parameterName; mValue = parameterValue; }

        public override string ToString() { return mName + "=" + mValue; }
    }

    public static class FirebaseAnalytics
    {
        public const string EventLevelUp = "level_up";
        public const string EventLogin = "login";
        public const string EventSignUp = "sign_up";
        public const string EventTutorialComplete = "tutorial_complete";
        public const string ParameterLevel = "level";
        public const string ParameterSignUpMethod = "sign_up_method";
        public const string UserPropertySignUpMethod = "sign_up_method";

        // Every logged event as "name" or "name param=value", oldest first.
        public static readonly List<string> LoggedEvents = new List<string>();

        static bool s_enabled = true;
        static string s_instanceId;

        static void Log(string what) { Console.Error.WriteLine("[FirebaseAnalytics] " + what); }

        public static void SetAnalyticsCollectionEnabled(bool enabled) { s_enabled = enabled; Log("collection enabled " + enabled); }

        /// <summary>
        /// The user property and user id are only logged. Firebase attaches them to later events,
        /// but here they never show up in LoggedEvents.
        /// </summary>
        public static void SetUserProperty(string name, string property) { Log("user property " + name + "=" + property); }

        public static void SetUserId(string userId) { Log("user id " + userId); }

        public static void SetMinimumSessionDuration(TimeSpan timeSpan) { Log("minimum session " + timeSpan); }

        public static void SetSessionTimeoutDuration(TimeSpan timeSpan) { Log("session timeout " + timeSpan); }

        public static void LogEvent(string name) { Record(name); }

        public static void LogEvent(string name, Parameter parameter) { Record(name + " " + parameter); }

        static void Record(string ev)
        {
            if (!s_enabled) return;
            LoggedEvents.Add(ev);
            Log("event " + ev);
        }

        public static void ResetAnalyticsData()
        {
            LoggedEvents.Clear();
            s_instanceId = null;
            Log("reset");
        }

        public static Task<string> GetAnalyticsInstanceIdAsync()
        {
            // The id is new in each process and after ResetAnalyticsData, whereas Firebase keeps
            // one per app install until it is reset.
            if (s_instanceId == null) s_instanceId = Guid.NewGuid().ToString("N");
            return Task.FromResult(s_instanceId);
        }
    }
}
