// Stand-in for UnityEngine.EventSystems.EventTrigger and EventTriggerType (engine UI; input modules
// are not rebuilt, so no pointer event reaches the entries from input): holds the entries the code
// adds; an entry's callback runs when Invoke is called on it.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerDown, PointerUp }

    public class EventTrigger : MonoBehaviour
    {
        List<Entry> entries;
        int entriesOwner;

        /// <summary>Instantiate copies fields; a copy gets its own list, because entries and listeners
        /// added at run time are not copied.</summary>
        public List<Entry> triggers
        {
            get
            {
                if (entries == null || entriesOwner != GetInstanceID())
                {
                    entries = new List<Entry>();
                    entriesOwner = GetInstanceID();
                }
                return entries;
            }
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public UnityEvent<BaseEventData> callback = new UnityEvent<BaseEventData>();
        }
    }
}
