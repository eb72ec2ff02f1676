// Stand-in for UnityEngine.Events.UnityEvent and UnityEvent<T0> (engine events, not rebuilt): listeners
// added at run time, called in the order they were added. There are no inspector (persistent) listeners
// in the blank scene. The UnityAction delegates are declared in Misc/SceneManagement.cs.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        /// <summary>Calls every listener; a listener added meanwhile waits for the next Invoke.</summary>
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
                call(arg0);
        }
    }
}
