using System;
using System.Collections.Generic;

namespace TopDownEditor.AI {
    /// <summary>
    /// Stores the state and all variables currently known to a behaviour tree.
    /// </summary>
    public class BehaviourTreeState {
        /// <summary>
        /// Local scope of variables known to this tree.
        /// </summary>
        public Dictionary<String, object> Variables = new Dictionary<string, object>();
        /// <summary>
        /// Events that behaviours can check for one tick to use them.
        /// </summary>
        public List<AIEvent> Events = new List<AIEvent>();

        /// <summary>
        /// Checks if there is an event in the events list with the same type & data.
        /// </summary>
        public bool TryFindEvent(AIEventType type, out AIEvent ev, object matchData = null) {
            for (int i = 0; i < Events.Count; ++i) {
                if (Events[i].Type == type) {
                    // Reference comparison: an equal string or boxed number built elsewhere does
                    // not count as a match.
                    if (matchData == null || matchData == Events[i].Data) {
                        ev = Events[i];
                        return true;
                    }
                }
            }
            ev = null;
            return false;
        }
    }
}
