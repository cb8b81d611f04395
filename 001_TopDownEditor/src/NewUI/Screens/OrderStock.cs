/*
 * Shows a stock ordering table for one of the player's shops, listing each available item, its
 * current stock and either its pending delivery time or the price of a budget order. Clicking a
 * row opens a pop-up offering budget, normal and premium boxes, limited to the boxes the shop has
 * unlocked and priced by GetOrderCost. Picking a box places the order, refreshes the table's order
 * column and closes the pop-up. Table rows are added in the same order as availableStock, so
 * UpdateOrderStatuses can pair row i with item i.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Screens
{
    internal class OrderStock : UIElementBase
    {
        private Shop shop;

        private DataTable table;
        /// <summary>
        /// Item ids the shop can order, filled once in the constructor. Its indices match the
        /// table's row indices.
        /// </summary>
        private List<int> availableStock;

        /// <summary>
        /// Finds the first owned shop whose HomeID matches and opens the table in a new root. If no
        /// shop matches, shop stays null.
        /// </summary>
        public static void Open(int shopId)
        {
            Shop shop = null;
            for (int i = 0; i < GameStatePlayGame.player.OwnedShops.Count; i++)
            {
                if (shopId == GameStatePlayGame.player.OwnedShops[i].HomeID)
                {
                    shop = GameStatePlayGame.player.OwnedShops[i];
                    break;
                }
            }
            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true);
            new OrderStock(root, shop);
        }

        private OrderStock(UIElementBase parent, Shop shop)
            : base(parent, false)
        {
            this.shop = shop;

            UI_ControlHint close = new UI_ControlHint(Root, UIRoot.Corners.TopRight, "UI_Close", UIManagerBase.Actions.UI_Exit);
            close.Activated += Manager.RequestCloseRoot;

            UIElementBase note = new UINineSlice(this, UINineSlice.Types.Paper_LoadSave, new Rectangle(0, 0, 380, 280), UINineSlice.Modes.FullSize, true).Align(Aligns.Center);

            availableStock = new List<int>();
            shop.GetAvailableStock(availableStock);

            // Columns are weighted 2:1:3 across the paper's inner width. Each row holds the item
            // id, the number in stock and an order cell that starts null and is filled by
            // UpdateOrderStatuses.
            table = new DataTable(note, new Rectangle(16, 16, note.Offset.Width - 32, note.Offset.Height - 32),
                new List<KeyValuePair<string, float>>()
                {
                    new KeyValuePair<string, float>("Item", 2),
                    new KeyValuePair<string, float>("Stock", 1),
                    new KeyValuePair<string, float>("Order", 3)
                },
                new List<DataTable.DataType>()
                {
                    DataTable.DataType.PickupableObject,
                    DataTable.DataType.Number,
                    DataTable.DataType.String,
                }, true);

            for (int i = 0; i < availableStock.Count; i++)
            {
                int stock = availableStock[i];
                int numberInStock = shop.GetTotalItemsInStock(stock);

                // The item id is copied into a local so each row's click handler captures its own
                // item rather than the loop variable.
                DataTable.DataRow data = table.AddRow(new int?[] { stock, numberInStock, null }, () => OrderSelection(stock));
                data.ShowCursorForMouse = true;
            }

            BrassDisplay.CreateTopMiddle(Root);

            // Fills the third column right away, so no row is left with a null order cell.
            UpdateOrderStatuses();
        }

        private void UpdateOrderStatuses()
        {
            for (int i = 0; i < availableStock.Count; i++)
            {
                DataTable.DataRow row = table.GetRow(i);

                // Column 0 holds the item id added in the constructor, so it can be matched
                // against the shop's pending orders.
                StockOrder entry = ExistingOrder(row.data[0].Value);
                if (entry != null)
                {
                    IngameTime deliveryTime = entry.DeliveryTime;
                    
                    row.SetData(2, TextManager.GetSub("UI_OrderStock_Arriving", $"{StringCache.GetDate(deliveryTime.Day, deliveryTime.Season, GameStatePlayGame.CURRENT_DAY, GameStatePlayGame.CURRENT_SEASON)} {StringCache.GetTime(deliveryTime.Hour)}",null), UILabel.TextHAlignments.Center);
                }
                else
                {
                    // A budget box holds 5 + 5 = 10 items, which matches the "order 10" wording,
                    // and the budget price is the one shown.
                    row.SetData(2, TextManager.GetSub("UI_OrderStock_Order10From", StringCache.GetCost(GetOrderCost(availableStock[i], BudgetBox, BoxQuality.Budget))), UILabel.TextHAlignments.Center);
                }
            }

        }

        /// <summary>
        /// Linear search that returns the first pending order for the item, or null if there is
        /// none. Only one order per item is allowed.
        /// </summary>
        private StockOrder ExistingOrder(int item)
        {
            foreach (StockOrder stockOrder in shop.OrderedStock)
            {
                if (stockOrder.UID == item)
                {
                    return stockOrder;
                }
            }

            return null;
        }


        private void AlreadyOnOrder()
        {
            PopUpBoxPrefab.PopUpSimpleText("UI_OrderStock_AlreadyOrdered");
        }

        private void OrderSelection(int item)
        {
            // Re-ordering an item that is already on order only shows a message and opens no
            // pop-up.
            if (ExistingOrder(item) != null)
            {
                AlreadyOnOrder();
                return;
            }

            UIElementBase sprite = new UIEmpty(null , new Rectangle(0, 0, 220, 112));

            new UILabel(sprite, TextManager.GetSub("UI_OrderStock_OrderItem", StringCache.Get(item), StringCache.GetX(10, false)), new Rectangle(0, 0, 220, 16), UILabel.TextHAlignments.Center);

            // Option rows are spaced 38 pixels apart starting at y 24, and the final offset
            // becomes the content height. Three options give 24 + 3 × 38 = 138 pixels, and a
            // budget box alone gives 62.
            int offset = 24;
            new UISprite(sprite, "UI/Misc", "stock_order_1", new Point(0, offset));
            
            UIButton budgetBox = new UIButton(sprite, 48, offset, 172, TextManager.GetSub("UI_OrderStock_BudgetBox", StringCache.GetCost(GetOrderCost(item, BudgetBox, BoxQuality.Budget))), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press);
            budgetBox.Activated += () => PlaceOrder(item, BudgetBox, BoxQuality.Budget);

            offset += 38;

            if (GameStatePlayGame.player.BrassCount < GetOrderCost(item, BudgetBox, BoxQuality.Budget))
            {
                // A box the player cannot afford stays visible, but its button ignores
                // interaction.
                budgetBox.Disabled = UIElementBase.DisabledValues.OnlyInteractions;
            }

            if (shop.HasUnlockedNormalBox())
            {
                new UISprite(sprite, "UI/Misc", "stock_order_2", new Point(5, offset - 2));

                UIButton normalBox = new UIButton(sprite, 48, offset, 172, TextManager.GetSub("UI_OrderStock_NormalBox", StringCache.GetCost(GetOrderCost(item, MediumBox, BoxQuality.Normal))), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press);
                normalBox.Activated += () => PlaceOrder(item, MediumBox, BoxQuality.Normal);

                if (GameStatePlayGame.player.BrassCount < GetOrderCost(item, BudgetBox, BoxQuality.Normal))
                {
                    normalBox.Disabled = UIElementBase.DisabledValues.OnlyInteractions;
                }

                offset += 38;
            }

            if (shop.HasUnlockedPremiumBox())
            {
                new UISprite(sprite, "UI/Misc", "stock_order_3", new Point(1, offset));

                UIButton premiumBox = new UIButton(sprite, 48, offset, 172, TextManager.GetSub("UI_OrderStock_PremiumBox", StringCache.GetCost(GetOrderCost(item, PremiumBox, BoxQuality.Premium))), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press);
                premiumBox.Activated += () => PlaceOrder(item, PremiumBox, BoxQuality.Premium);

                if (GameStatePlayGame.player.BrassCount < GetOrderCost(item, PremiumBox, BoxQuality.Premium))
                {
                    premiumBox.Disabled = UIElementBase.DisabledValues.OnlyInteractions;
                }

                offset += 38;
            }

            sprite.Offset.Height = offset;


            // The choice pop-up opens in its own root with its own brass display. PlaceOrder's
            // RequestCloseRoot closes that root and leaves the table open.
            UIRoot root = Manager.AddNewRoot(false, true, true);
            BrassDisplay.CreateTopMiddle(root);
            PopUpBoxPrefab popUp = new PopUpBoxPrefab(root, sprite, null, null, null, null, UIRoot.ClickOutsideActions.requestCloseRoot, true);
            popUp.AddCancelButton("UI_Cancel",null);

        }

        /// <summary>
        /// quantity[i] is the number of items at rating i + 1. The raw cost is the sum over ratings
        /// of the per-item cost for that rating times the count.
        /// </summary>
        private int GetOrderCost(int item, List<int> quantity, BoxQuality quality)
        {
            if (quality == BoxQuality.Normal)
            {
                // A normal box is priced as the rounded average of the budget and premium prices,
                // each computed with its own discounts. For example, 40 and 90 give 65.
                float budget = GetOrderCost(item, BudgetBox, BoxQuality.Budget);
                float premium = GetOrderCost(item, PremiumBox, BoxQuality.Premium);
                return (int)System.Math.Round((budget + premium) / 2);
            }

            decimal total = 0;
            for (int i = 0; i < quantity.Count; i++)
            {
                total += (decimal)(LootManager.FullItemLookup[item].GetDecimalOrderCostBasedOnRating(i+1) * quantity[i]);
            }

            
            // The total is truncated to a whole number and a truncated 10% is taken off. For
            // example, 87 minus (int)8.7 gives 79. Any percentage perk discounts from the shop
            // balance are then rounded and subtracted in turn.
            int finalOrderCost = (int)total;
            finalOrderCost -= (int)(finalOrderCost / 100f * 10);//bulk discount

            if (shop.HasReducedBoxCost())
            {
                finalOrderCost -= (int)System.Math.Round(finalOrderCost / 100f * (float)GameStatePlayGame.shopBalance.stockQuality3PerkOrderedStockDiscountPercent);
            }

            if (shop.HasMerchant1PerkForShop() &&  quality == BoxQuality.Budget)
            {
                finalOrderCost -= (int)System.Math.Round(finalOrderCost / 100f * (float)GameStatePlayGame.shopBalance.merchantPerkOrderedStockDiscountPercent);
            }

            if (shop.HasMerchant2PerkForShop() && quality == BoxQuality.Normal)
            {
                finalOrderCost -= (int)System.Math.Round(finalOrderCost / 100f * (float)GameStatePlayGame.shopBalance.merchantPerkOrderedStockDiscountPercent);
            }

            return finalOrderCost;
        }

        private void PlaceOrder(int item, List<int> quantity, BoxQuality quality)
        {
            // The cost is recomputed here instead of reusing the value shown on the button. The
            // table is refreshed before closing so the row shows the new arrival time.
            shop.OrderStock(item, quantity, GetOrderCost(item, quantity, quality));

            UpdateOrderStatuses();

            Manager.RequestCloseRoot();
        }

        private enum BoxQuality
        { 
            Budget,
            Normal,
            Premium,
        }

        /// <summary>
        /// Each box is four counts indexed by rating 1 to 4 and always totals 10 items.
        /// Higher-quality boxes shift the counts toward higher ratings.
        /// </summary>
        private static readonly List<int> BudgetBox = new List<int>() { 5, 5, 0, 0 };
        private static readonly List<int> MediumBox = new List<int>() { 0, 5, 5, 0 };
        private static readonly List<int> PremiumBox = new List<int>() { 0, 0, 5, 5 };
    }
}
