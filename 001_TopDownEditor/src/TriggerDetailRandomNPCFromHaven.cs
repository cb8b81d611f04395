using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Fills a give-trait task with distinct random NPCs from the task giver's region.
    /// </summary>
    public class TriggerDetailRandomNPCFromHaven : TriggerDetailBase
    {
        public int Count;

        internal override void AdjustTask(NoticeboardTask task)
        {
            if (task is NoticeboardGiveSimItemTraitTask)
            {
                NoticeboardGiveSimItemTraitTask nt = task as NoticeboardGiveSimItemTraitTask;
                ScriptSimBase giver = SimManager.GetSimFromPermOrTempLists(task.TaskGiverID);
                // With no giver, the task keeps whatever sim IDs it already has.
                if (giver == null)
                {
                    return;
                }

                RegionRep rep = giver.GetAssociatedRegionRep();
                List<ScriptSim_NPC> allnpcs = SimManager.GetNPCsFromRegion(rep, true);

                // Picked NPCs are removed from the pool, so no NPC is added twice. The loop stops
                // once Count is reached, counting IDs already present, or once the pool is empty.
                while (nt.SimIDs.Count < Count && allnpcs.Count > 0)
                {
                    ScriptSim_NPC selectedNPC = allnpcs.GetRandomItem(BaseGame.randgenerator);
                    allnpcs.Remove(selectedNPC);
                    nt.SimIDs.Add(selectedNPC.UniqueID);
                }

                // The list goes back to the pool after use and must not be read again.
                GlobalObjectPool.Return(allnpcs);
            }
            else
            {
                throw new Exception();
            }
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("{0} random NPCs from task giver haven", Count);
        }
    }
}
