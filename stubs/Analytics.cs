// Stand-in for the Unity Analytics service: it records each event and prints it to the console.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        internal static readonly List<(string name, IDictionary<string, object> data)> events = new List<(string, IDictionary<string, object>)>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add((customEventName, eventData));
            Debug.Log("Analytics event " + customEventName + ": " + string.Join(", ", eventData));
            return AnalyticsResult.Ok;
        }
    }
}
