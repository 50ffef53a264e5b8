// Stands in for Unity Analytics (UnityEngine.Analytics): custom events are logged.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// This returns nothing, unlike Unity's, which returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
            Debug.Log("Analytics: " + customEventName + " {" + data + "}");
        }
    }
}
