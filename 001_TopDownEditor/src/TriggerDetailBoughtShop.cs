/*
 * Copies an editor shop-purchase condition onto a NoticeboardBuyShopTask: shop type, home and the
 * half-price flag. Any other task type throws an exception. GetDisplayInfo describes the
 * condition, using generic wording when ShopType is ANY.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class TriggerDetailBoughtShop : TriggerDetailBase
    {
        /// <summary>
        /// ANY means no particular shop type and selects the generic display text.
        /// </summary>
        public ShopType ShopType = ShopType.ANY;
        public int HomeID = -1;

        public bool IsHalfPrice;

        public TriggerDetailBoughtShop()
        {

        }

        internal override string GetDisplayInfo()
        {
            if(ShopType != ShopType.ANY)
                return string.Format("Player needs to buy a {0} shop", ShopType);

            return string.Format("Player needs to buy any shop");
        }

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardBuyShopTask bstTask = task as NoticeboardBuyShopTask;
            if (bstTask != null)
            {
                bstTask.ShopType = ShopType;
                bstTask.HomeID = HomeID;
                bstTask.IsHalfPrice = IsHalfPrice;
            }
            else
            {
                throw new Exception();
            }
        }
    }
}
