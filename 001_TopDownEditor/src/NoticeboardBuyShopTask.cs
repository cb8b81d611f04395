/*
 * Tracks a noticeboard goal of buying a shop, optionally limited to one shop type and one home.
 * Update subscribes to BuyShopMessage on its first call and also checks once whether every buyable
 * matching shop is already owned. Either that check or a later matching purchase message calls
 * Complete, which sets Completed and unsubscribes. All four text methods build the same "Buy ..."
 * string, except that the task display text prefers a localized description when DescKey is set.
 */
using System.Xml.Serialization;

namespace TopDownEditor;

public class NoticeboardBuyShopTask : NoticeboardTask
{
    public ShopType ShopType = ShopType.ANY;
    public int HomeID = -1;
    public bool IsHalfPrice;

    /// <summary>
    /// Neither flag is serialized, so after a load the task subscribes again and repeats the
    /// ownership check on its next Update.
    /// </summary>
    [XmlIgnore]
    private bool _totalChecked;

    [XmlIgnore]
    private bool _subscribed = false;

    public NoticeboardBuyShopTask()
    {

    }

    public NoticeboardBuyShopTask(int triggerUID) : base(triggerUID)
    {

    }

    internal override TriggerTaskType GetTaskType()
    {
        return TriggerTaskType.BuyShop;
    }

    protected override string InternalGetTaskDisplayText()
    {
        if (!string.IsNullOrWhiteSpace(DescKey))
        {
            return GetTaskDescByKey();
        }

        if (ShopType == ShopType.ANY)
        {
            return "Buy Any Shop";
        }

        return $"Buy A {ShopType}";
    }

    protected override string InternalGetNoticeboardText()
    {
        if (ShopType == ShopType.ANY)
        {
            return "Buy Any Shop";
        }

        return $"Buy A {ShopType}";
    }

    internal override void LogTaskComplete()
    {
    }

    internal override bool RequiresItemDelivery()
    {
        return false;
    }

    protected override string InternalGetPinnedTaskText()
    {
        if (ShopType == ShopType.ANY)
        {
            return "Buy Any Shop";
        }

        return $"Buy A {ShopType}";
    }

    protected override string InternalGetDisplayDescription()
    {
        if (ShopType == ShopType.ANY)
        {
            return "Buy Any Shop";
        }

        return $"Buy A {ShopType}";
    }

    /// <summary>
    /// Counts the shops the player can buy that pass the HomeID filter (-1 means any home) and the
    /// type filter, and how many of those the player owns. Example: three buyable bakeries in the
    /// home with two owned gives 2 and 3.
    /// </summary>
    private void GetShopCount(out int ownedCount, out int totalCount)
    {
        ownedCount = 0;
        totalCount = 0;
        foreach (var shop in GameStatePlayGame.saveData.SavedShops)
        {
            if (HomeID == -1 || shop.HomeID == HomeID)
            {
                if (ShopType == ShopType.ANY ||
                    ShopType == shop.typeOfShop)
                {
                    if (shop.CanPlayerBuy())
                    {
                        totalCount++;
                        if (shop.IsPlayerOwned())
                        {
                            ownedCount++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Filters by shop type only; the HomeID field plays no part here.
    /// </summary>
    internal void OnBuyShop(BuyShopMessage message)
    {
        if (ShopType == ShopType.ANY ||
                    message.Shop.typeOfShop == ShopType)
        {
           Complete();
        }
    }

    internal void Complete()
    {
        Completed = true;
        GlobalMessageService.Unsubscribe<BuyShopMessage>(this);
    }

    internal override void Update()
    {
        if (!_subscribed)
        {
            GlobalMessageService.Subscribe<BuyShopMessage>(this, OnBuyShop);
            _subscribed = true;
        }

        if (!_totalChecked)
        {
            GetShopCount(out int ownedCount, out int totalCount);
            // When no shop matches, both counts are 0, and 0 >= 0 completes the task at once.
            if (ownedCount >= totalCount)
            {
                Complete();
            }
            _totalChecked = true;
        }
    }

    internal override bool RequiresItem(int itemID)
    {
        return false;
    }
}
