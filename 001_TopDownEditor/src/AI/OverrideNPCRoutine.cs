/*
 * Replaces an NPC's routine in the save data and can move the NPC onto that routine at once. Run
 * finds the sim by its permanent ID and writes the override to the save data. When placement is
 * requested, it then re-issues the sim's brain orders and moves the sim to the level those orders
 * name.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Newtonsoft.Json;
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class OverrideNPCRoutine : Behaviour
    {
        public BehaviourData Data;

        public OverrideNPCRoutine(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.OverrideNPCRoutine, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            ScriptSimBase target = null;

            // Only permanent sims are looked up. An ID missing from PermanentSimLookup fails
            // before the save data is touched.
            if (!SimManager.PermanentSimLookup.TryGetValue(Data.SimID, out target))
            {
                return BehaviourStatus.Failure;
            }

            // The save write happens first. The placement branch below reads
            // target.OverrideRoutine only after this call.
            GameStatePlayGame.saveData.OverrideNPCRoutine(Data.SimID, Data.Routine);

            // If PlaceImmediately is false or the sim has no OverrideRoutine, the sim keeps its
            // current position and level, and the node still succeeds.
            if (Data.PlaceImmediately && target.OverrideRoutine != null)
            {
                // Move to the new position now. Updating the brain order will change the pre-calculated destinations to be based on the new routine
                target.OverrideRoutine.SetBrainOrder(target);

                // Switch to the new level
                SimManager.SetSimToLevel(target, target.BrainOrders.GetLevelAssociatedWithOrder());
            }

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            [NPC]
            public int SimID;

            [EditorTooltip("MISSING.")]
            public NPCRoutineOverride Routine;

            [EditorTooltip("MISSING.")]
            public bool PlaceImmediately;

            public BehaviourData() : base(BehaviourType.OverrideNPCRoutine)
            {
            }
        }
    }
}
