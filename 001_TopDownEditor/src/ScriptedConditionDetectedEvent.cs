using MonoProtoFramework;
using Microsoft.Xna.Framework;
using TopDownEditor;

namespace TopDownEditor
{
    public class ScriptedConditionDetectedEvent : ScriptedConditionBase
    {
        public static new ScriptedConditionType ID = ScriptedConditionType.DETECTED_EVENT;

        /// <summary>
        /// if -1 then this is the extent of the restriction
        /// if its another number then this is the object of interest
        /// </summary>
        public int ObjectID;

        public EventType eventType;
        public ScriptedConditionDetectedEvent() { }
        public ScriptedConditionDetectedEvent(EventType eventid, int oid)
        {
            this.eventType = eventid;
            ObjectID = oid;
        }
        public ScriptedConditionDetectedEvent(string line)
        {
            string[] data = line.Split(':');
            // The event type comes first, then the ObjectID.
            this.eventType = (EventType)UtilityFunctions.ParseInt(data[0]);
            this.ObjectID = UtilityFunctions.ParseInt(data[1]);
        }

        public override string GetDetails()
        {
            return "Check when " + eventType.ToString() + " has happened with ID " + ObjectID;
        }

        public override bool IsConditionMet()
        {
            // ContainsEvent gives -1 when the event has not happened, otherwise an id. For
            // example, if it gives 4, the condition is met when ObjectID is 4 or -1.
            int foundEvent = GameStatePlayGame.player.eventsController.ContainsEvent(eventType);
            if (foundEvent != -1)
                return foundEvent == ObjectID || ObjectID == -1;
            return false;
        }

        internal override string GetSaveInfo()
        {
            return ID + ":" + ((int)eventType) + ":" + ObjectID.ToString() ;
        }
    }
}
