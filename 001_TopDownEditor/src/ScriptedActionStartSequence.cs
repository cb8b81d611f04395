using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace TopDownEditor
{
    /// <summary>
    /// A scripted action that carries a sequence ID. It is built from an ID or from a line whose
    /// first colon-separated field is that ID, and it describes and saves itself from that ID.
    /// </summary>
    public class ScriptedActionStartSequence : ScriptedActionBase
    {
        public static ScriptedActionType ID = ScriptedActionType.START_SEQUENCE;

        int seqID;

        public ScriptedActionStartSequence() 
        {
        }

        public ScriptedActionStartSequence(string line)
        {
            // Only the first field is read, so any type prefix must already be stripped from the
            // line.
            string[] idSplit = line.Split(':');
            seqID = UtilityFunctions.ParseInt(idSplit[0]);
        }

        public ScriptedActionStartSequence(int sid)
        {
            seqID = sid;
        }

        public override void DoStuff(int uid)
        {
        }

        public override string GetDetails()
        {
            return "Start sequence " + seqID;
        }

        public override string GetSaveInfo()
        {
            // ID here is the static action type, so the saved text starts with the type's string
            // form and ends with the sequence number.
            return ID + ":" + seqID.ToString();
        }
    }
}
