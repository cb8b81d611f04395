/*
 * A scripted action that grants the global player the ability whose ID it holds. It is built from
 * an ID or from a line of text, and it saves itself as its type, a colon and the ID.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace TopDownEditor
{
    public class ScriptedActionGrantAbility : ScriptedActionBase
    {
        public static ScriptedActionType ID = ScriptedActionType.GRANT_ABILITY;

        int AbilityID;

        public ScriptedActionGrantAbility() 
        {
        }

        public ScriptedActionGrantAbility(int tid)
        {
            AbilityID = tid;
        }

        public ScriptedActionGrantAbility(string line)
        {
            // Only the first colon-separated field is parsed, so the line must begin with the
            // ability ID and not with the type that GetSaveInfo writes first.
            string[] idSplit = line.Split(':');
            AbilityID = UtilityFunctions.ParseInt(idSplit[0]);
        }

        public override void DoStuff(int uid)
        {
            // uid is not used; the ability always goes to GameStatePlayGame.player.
            GameStatePlayGame.player.SkillAcquired(AbilityID);
        }

        public override string GetDetails()
        {
            return "Grant Ability " + AbilityID;
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + AbilityID;
        }
    }
}
