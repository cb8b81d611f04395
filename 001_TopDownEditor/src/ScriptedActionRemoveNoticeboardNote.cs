/*
 * Storyline action that removes a note with a given heading from whichever noticeboard holds it.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class ScriptedActionRemoveNoticeboardNote : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.REMOVE_NOTE;

        public string Heading;

        public ScriptedActionRemoveNoticeboardNote() { }
        public ScriptedActionRemoveNoticeboardNote(string line)
        {
            string[] data = line.Split(':');
            // The heading is the second ':' field. A line with no second field leaves Heading
            // null, and DoStuff passes that null on.
            if (data.Length > 1)
            {
                this.Heading = data[1];
            }
        }
        public override void DoStuff(int uid)
        {
            GameStatePlayGame.RemoveTaskFromAnyNoticeboard(Heading);
        }

        public override string GetDetails()
        {
            return "RemoveNote " + Heading;
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + Heading;
        }
    }
}
