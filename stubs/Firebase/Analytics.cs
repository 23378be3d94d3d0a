// Stand-in for Firebase.Analytics: records every logged event (name and parameters) in
// FirebaseAnalytics.Logged, which tests read. Nothing is sent. Written from the game's calls.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string name, long value) { Name = name; Value = value; }
        public Parameter(string name, string value) { Name = name; Value = value; }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    public static class FirebaseAnalytics
    {
        static bool collectionEnabled = true;

        /// <summary>The events logged while collection was enabled, oldest first. Tests may clear it.</summary>
        public static readonly List<(string Name, Parameter[] Parameters)> Logged = new List<(string Name, Parameter[] Parameters)>();

        public static void SetAnalyticsCollectionEnabled(bool enabled) { collectionEnabled = enabled; }

        public static void LogEvent(string name) { Record(name); }
        public static void LogEvent(string name, string parameterName, long parameterValue) { Record(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, string parameterValue) { Record(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, params Parameter[] parameters) { Record(name, parameters); }

        static void Record(string name, params Parameter[] parameters)
        {
            if (collectionEnabled) Logged.Add((name, (Parameter[])parameters.Clone()));
        }
    }
}
