/*
 * Raises a permanent NPC's opinion rating by Amount and shows a friendship reward for it. Run does
 * nothing for IDs missing from PermanentSimLookup or for sims that are not ScriptSim_NPC, and
 * returns Success either way.
 */
using System;
using TopDownEditor.Editor;
using MonoProtoFramework;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class GiveFriendshipReward : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.GiveFriendshipReward) { }
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            [NPC]
            public int NPCID;
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public int Amount;
        }
        #endregion

        public BehaviourData Data;

        public GiveFriendshipReward(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.GiveFriendshipReward, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Checking the key first means an unknown NPCID is skipped rather than indexed.
            if (SimManager.PermanentSimLookup.ContainsKey(Data.NPCID))
            {
                var npc = SimManager.PermanentSimLookup[Data.NPCID] as ScriptSim_NPC;
                if (npc != null)
                {
                    // Happiness is read before AdjustRating, so the reward receives the cumulative
                    // happiness from before this change.
                    int happistAmount = SimManager.PermanentSimLookup[Data.NPCID].saveData.HappinessCumulative;
                    SimManager.PermanentSimLookup[Data.NPCID].Opinion.AdjustRating(Data.Amount);
                    NewUI.GenericReward.Create(true, null).AddFriendship(npc, happistAmount);
                }
            }
            return BehaviourStatus.Success;
        }
    }
}
