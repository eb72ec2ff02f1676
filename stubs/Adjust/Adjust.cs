// Stand-in for the Adjust attribution SDK (com.adjust.sdk; outside service, not rebuilt): nothing is
// sent; a tracked event is logged.
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        internal readonly string eventToken;

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
    }

    public static class Adjust
    {
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            Debug.Log("Adjust: event " + (adjustEvent == null ? "(none)" : adjustEvent.eventToken) + " tracked (not sent)");
        }
    }
}
