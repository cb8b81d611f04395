/*
 * Storyline action that puts a fake task carrying a heading and details onto the current
 * noticeboard task list at a random position.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class ScriptedActionSetupNoticeboardNote : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.NOTICEBOARD_NOTE;

        public string Heading;
        public string Details;
        

        public ScriptedActionSetupNoticeboardNote() { }
        public ScriptedActionSetupNoticeboardNote(string line)
        {
            string[] data = line.Split(':');
            // Heading and Details are the second and third ':' fields, so neither may contain ':'
            // or the fields shift when read back.
            this.Heading = data[1];
            this.Details = data[2];
        }
        public ScriptedActionSetupNoticeboardNote(string header, string deets)
        {
            this.Heading = header;
            this.Details = deets;
        }
        public override void DoStuff(int uid)
        {
            List<NoticeboardTask> board = GameStatePlayGame.GetTasksForNoticeboard();
            if (board != null)
            {
                // Nothing is added when GetTasksForNoticeboard returns null. The position comes
                // from the framework's shared random generator, bounded by the list count, and the
                // note gets Text "N/A" and no world event type.
                board.Insert(MonoProtoFramework.BaseGame.randgenerator.Next(board.Count), new NoticeboardFakeTask() { Description = Details, NoticeboardText = Heading, Text = "N/A", worldEventType = WorldEventType.NONE});
            }
        }

        public override string GetDetails()
        {
            return "Setup Note " + Heading + " : " + Details;
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + Heading + ":" + Details;
        }
    }
}
