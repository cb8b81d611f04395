/*
 * Storyline action that removes a routine override from an NPC in the save data, naming the NPC
 * and the routine as two ints. Its text form and parsing match those of the action that sets such
 * an override.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class ScriptedActionClearNPCOverride : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.NPC_OVERRIDE;

        [NPC]
        public int NPC_ID;
        public int ROUTINE_ID;

        public ScriptedActionClearNPCOverride() { }
        public ScriptedActionClearNPCOverride(string line)
        {
            string[] data = line.Split(':');
            // The NPC at position 0 and the routine at position 1, as GetSaveInfo writes them
            // after the type tag that the loader strips.
            NPC_ID = UtilityFunctions.ParseInt(data[0]);
            ROUTINE_ID = UtilityFunctions.ParseInt(data[1]);
        }
        public ScriptedActionClearNPCOverride(NPCLookup npcID, NPCRoutineOverride routineID)
        {
            NPC_ID = (int)npcID;
            ROUTINE_ID = (int)routineID;
        }
        public override void DoStuff(int uid)
        {
            // ROUTINE_ID is kept as an int and cast back to NPCRoutineOverride only here, so a
            // value read from text reaches the save data as whatever enum value it casts to.
            GameStatePlayGame.saveData.ClearNPCRoutineOverride(NPC_ID, (NPCRoutineOverride)(ROUTINE_ID));
        }

        public override string GetDetails()
        {
            return "Set NPC ID " + NPC_ID + " to do routine " + ROUTINE_ID;
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + NPC_ID + ":" + ROUTINE_ID;
        }
    }
}
