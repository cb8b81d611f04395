/*
 * Pairs an event type with an untyped payload, which GetData casts to T or returns default for
 * when the type does not match.
 */
using System;

namespace TopDownEditor.AI {
    public class AIEvent {
        public AIEventType Type;
        public object Data;

        public T GetData<T>() {
            if (Data is T) {
                return (T)Data;
            }
            return default(T);
        }
    }
}
