/*
 * Copies an item ID and a quantity onto a NoticeboardFarmGrowingTask and throws an exception for
 * any other task type. GetDisplayInfo looks up the item's name to build a summary such as "Grow
 * Carrot x3".
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class TriggerDetailFarmGrowing : TriggerDetailBase
    {
        [Item]
        public int ItemID = 1;
        /// <summary>
        /// The default is 0, and the Counter attribute here carries the bounds 0 and 100.
        /// </summary>
        [Counter(0, 100)]
        public int Quantity = 0;

        public TriggerDetailFarmGrowing() : base() { }

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardFarmGrowingTask daTask = task as NoticeboardFarmGrowingTask;
            if (daTask != null)
            {
                daTask.ItemID = ItemID;
                daTask.Quantity = Quantity;
                return;
            }
            throw new Exception();
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Grow {0} x{1}", LootManager.FullItemLookup[ItemID].Name, Quantity);
        }
    }
}
