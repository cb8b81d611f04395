/*
 * Narrows the candidate list to the sim whose UniqueID equals NPCID, and holds if that sim was
 * among them.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class TriggerConditionTaskGiver : TriggerConditionBase
    {
        [NPC]
        public int NPCID = 8;

        internal override string GetDisplayInfo()
        {
            // The display text needs NPCID to be present in PermanentSimLookup.
            return $"Requires task giver to be {SimManager.PermanentSimLookup[NPCID].Name}";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            for (int i = 0; i < charactersToFilter.Count; i++)
            {
                if (SimManager.PermanentSimLookup[charactersToFilter[i]].UniqueID != NPCID)
                {
                    charactersToFilter.RemoveAt(i);
                    // The decrement keeps the next entry, shifted into slot i, from being skipped.
                    i--;
                }
            }
            return charactersToFilter.Count > 0;
        }
    }
}
