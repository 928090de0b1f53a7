// Stand-in of the engine's analytics service (UnityEngine.Analytics), written for this project
// from its callers: a custom event is printed as one line and kept in a list for a reader of the
// run; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0 }

    public static class Analytics
    {
        /// <summary>Every event sent so far, with a copy of its data.</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> sentEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = new Dictionary<string, object>(eventData ?? new Dictionary<string, object>());
            sentEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, data));
            Console.WriteLine("[Analytics] " + customEventName + " {" + string.Join(", ", data.Select(p => p.Key + "=" + p.Value)) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
