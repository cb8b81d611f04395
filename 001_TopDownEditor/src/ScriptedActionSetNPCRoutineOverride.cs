/*
 * Storyline action that sets a routine override for an NPC in the save data and can also move the
 * NPC into that routine at once. The override is always recorded first, and only then is the sim's
 * OverrideRoutine checked to place the NPC.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class ScriptedActionSetNPCRoutineOverride : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.NPC_OVERRIDE;

        [NPC]
        public int NPC_ID;
        public int ROUTINE_ID;

        /// <summary>
        /// Not part of the text form, so an action read from text only records the override.
        /// </summary>
        public bool PlaceImmediately;

        public ScriptedActionSetNPCRoutineOverride() { }
        public ScriptedActionSetNPCRoutineOverride(string line)
        {
            string[] data = line.Split(':');
            // The NPC at position 0 and the routine at position 1, as GetSaveInfo writes them
            // after the type tag that the loader strips.
            NPC_ID = UtilityFunctions.ParseInt(data[0]);
            ROUTINE_ID = UtilityFunctions.ParseInt(data[1]);
        }
        public ScriptedActionSetNPCRoutineOverride(NPCLookup npcID, NPCRoutineOverride routineID, bool place)
        {
            NPC_ID = (int)npcID;
            ROUTINE_ID = (int)routineID;
            PlaceImmediately = place;
        }
        public override void DoStuff(int uid)
        {
            GameStatePlayGame.saveData.OverrideNPCRoutine(NPC_ID, (NPCRoutineOverride)(ROUTINE_ID));
            // With PlaceImmediately set, NPC_ID must be a key in PermanentSimLookup, since the
            // table is indexed directly.
            if (PlaceImmediately && SimManager.PermanentSimLookup[NPC_ID].OverrideRoutine != null)
            {
                SimManager.PermanentSimLookup[NPC_ID].OverrideRoutine.SetBrainOrder(SimManager.PermanentSimLookup[NPC_ID]);
                // The level is taken from the brain orders after SetBrainOrder, so the sim is
                // moved to the level of the routine it was just given.
                SimManager.SetSimToLevel(SimManager.PermanentSimLookup[NPC_ID], SimManager.PermanentSimLookup[NPC_ID].BrainOrders.GetLevelAssociatedWithOrder());
            }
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
