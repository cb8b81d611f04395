/*
 * Draws an item from a loot table and puts it into a cooking, lost-item, item-wanted or request
 * task. Any other task type throws. GetExamples lists the table's contents.
 */
using System;
using System.Text;

namespace TopDownEditor
{
    public class TriggerDetailLootTable : TriggerDetailBase
    {
        [LootTable]
        public int LootTableID;

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardCookingTask cookingTask = task as NoticeboardCookingTask;
            if (cookingTask != null)
            {
                // Each call draws from the table on its own, so two of these details in one list
                // can pick different items.
                cookingTask.SpecificID = LootManager.LootTables[LootTableID].GetRandomLoot();
                return;
            }
            NoticeboardLostItemTask lostItem = task as NoticeboardLostItemTask;
            if (lostItem != null)
            {
                lostItem.LostItemID = LootManager.LootTables[LootTableID].GetRandomLoot();
                return;
            }
            NoticeboardItemWantedTask itemWantedTask = task as NoticeboardItemWantedTask;
            if (itemWantedTask != null)
            {
                itemWantedTask.WantedItemID = LootManager.LootTables[LootTableID].GetRandomLoot();
                return;
            }
            NoticeboardRequestTask request = task as NoticeboardRequestTask;
            if (request != null)
            {
                request.requests.Add(new ItemRequest()
                {
                    UID = LootManager.LootTables[LootTableID].GetRandomLoot(),
                });
                return;
            }
            throw new Exception();
        }

        internal override string GetDisplayInfo()
        {
            return "Requires an item from lootable " + LootManager.LootTables[LootTableID].Name;
        }

        /// <summary>
        /// Lists the item name at every table position, each followed by ",", including a trailing
        /// one.
        /// </summary>
        internal override string GetExamples()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < LootManager.LootTables[LootTableID].Count; i++)
            {
                builder.Append(LootManager.FullItemLookup[LootManager.LootTables[LootTableID].GetLootAtPosition(i)].Name);
                builder.Append(",");
            }
            return builder.ToString();
        }
    }
}
