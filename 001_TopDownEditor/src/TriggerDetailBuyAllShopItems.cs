/*
 * Copies the editor's home ID onto a NoticeboardBuyAllShopItemsTask and throws an exception for
 * any other task type. GetDisplayInfo shows the home ID in its summary.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class TriggerDetailBuyAllShopItems : TriggerDetailBase
    {
        [Home]
        public int HomeID;

        public TriggerDetailBuyAllShopItems() : base() { }

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardBuyAllShopItemsTask daTask = task as NoticeboardBuyAllShopItemsTask;
            if (daTask != null)
            {
                daTask.HomeID = HomeID;
                return;
            }
            throw new Exception();
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Buy all items in shop {0}", HomeID);
        }
    }
}
