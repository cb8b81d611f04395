/*
 * Noticeboard task that completes once the shop tied to HomeID has sold out its goods; it needs no
 * item delivery.
 */
using MonoProtoFramework;

using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using TopDownEditor.Combat;

namespace TopDownEditor
{
    public class NoticeboardBuyAllShopItemsTask : NoticeboardTask
    {
        public int HomeID;

        public NoticeboardBuyAllShopItemsTask()
        {
            
        }

        public NoticeboardBuyAllShopItemsTask(int triggerUID) : base(triggerUID)
        {
            
        }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.BuyAllShopItems;
        }

        internal override void LogTaskComplete()
        {
            
        }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        internal override void Update()
        {
            // The check runs only while the current map is the shop's level, so the sell-out is
            // noticed on that map alone. Once set, Completed is never reset here.
            Shop theShop = GameStatePlayGame.saveData.GetShopForHomeID(HomeID);
            if (theShop.LevelID != GameStatePlayGame.GetCurrentMapID()) return;

            if (theShop.IsGoodStoreSoldOut())
            {
                Completed = true;
            }
        }
        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
