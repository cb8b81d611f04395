/*
 * Storyline action that opens or closes a named level exit through the overview and, by default,
 * starts the portal sequence on matching exits. The text form is 'T' or 'F' followed by the exit
 * name. Portal is not saved, so an action read from text keeps it true.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class ScriptedActionChangeExitState : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.CHANGE_EXIT_STATE;

        public bool ShouldNowBeOpen;
        public string ExitName;

        public bool Portal = true;
        
        public ScriptedActionChangeExitState() { }
        public ScriptedActionChangeExitState(bool shouldOpen, string lid)
        {
            this.ShouldNowBeOpen = shouldOpen;
            this.ExitName = lid;
        }
        public ScriptedActionChangeExitState(string line)
        {
            string[] data = line.Split(':');
            // Any value other than exactly "T" reads as closed.
            this.ShouldNowBeOpen = data[0] == "T";
            this.ExitName = data[1];
        }
        public override void DoStuff(int uid)
        {
            GameStatePlayGame.Overview.SetLevelLinkState(ExitName, ShouldNowBeOpen);

            // The portal sequence starts whether the exit was opened or closed. Every map is
            // searched, and the break leaves only that map's inner loop after its first matching
            // exit, so at most one exit per map starts.
            if (Portal)
            {
                for (int i = 0; i < GameStatePlayGame.Overview.allMaps.Count; i++)
                {
                    List<ScriptObject_LevelExit> exits = GameStatePlayGame.Overview.allMaps[i].LevelLinks;
                    foreach (ScriptObject_LevelExit exit in exits)
                    {
                        if (exit.Name == ExitName)
                        {
                            exit.StartPortalOpenSequence();
                            break;
                        }
                    }
                }
            }
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + (ShouldNowBeOpen ? "T" : "F") + ":" + ExitName;
        }

        public override string GetDetails()
        {
            return "Have " + this.ExitName + (this.ShouldNowBeOpen ? " Open" : " Close");
        }
    }
}
