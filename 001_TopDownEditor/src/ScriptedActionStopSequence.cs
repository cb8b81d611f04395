using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace TopDownEditor
{
    /// <summary>
    /// A scripted action that holds a sequence ID. It can be made from an ID or from text whose
    /// first colon field is the ID, and it reports and saves that ID.
    /// </summary>
    public class ScriptedActionStopSequence : ScriptedActionBase
    {
        public static ScriptedActionType ID = ScriptedActionType.STOP_SEQUENCE;

        int seqID;

        public ScriptedActionStopSequence() 
        {
        }

        public ScriptedActionStopSequence(string line)
        {
            // Only field 0 is parsed; text that still starts with the saved type would not give
            // the sequence number.
            string[] idSplit = line.Split(':');
            seqID = UtilityFunctions.ParseInt(idSplit[0]);
        }

        public ScriptedActionStopSequence(int sid)
        {
            seqID = sid;
        }

        public override void DoStuff(int uid)
        {
        }

        public override string GetDetails()
        {
            return "Stop sequence " + seqID;
        }

        public override string GetSaveInfo()
        {
            // The static type is written ahead of the number, in the same type:ID form that the
            // other scripted actions use.
            return ID + ":" + seqID.ToString();
        }
    }
}
