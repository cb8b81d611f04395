/*
 * Builds the orders spread for an inn's ledger: the left page lists orders due today and the right
 * page lists all other orders. Each page collects the item IDs held in the blacksmith-orders
 * larder, filters the shop's customer orders, sorts them by day and hour, and adds one Order row
 * per order, going season by season from the current season. A row shows the customer, the ordered
 * item and its due time, then either a tick when a stored unit can fill the order or the raw
 * material with the count the player and the shop hold.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TopDownEditor.NewUI.Screens.Ledger
{
    class Orders : UIElementBase
    {
        /// <summary>
        /// Two pages are added but only the due-today page gets a tab.
        /// </summary>
        public static void AddToBook(UIBook book, Ledger ledger, Shop shop)
        {
            BookPage due = new BookPage(book, "UI_Books", "ledger_page");
            BookPage upcoming = new BookPage(book, "UI_Books", "ledger_page");

            book.AddPage(due);
            book.AddPage(upcoming);
            new Orders(due, shop, false);
            new Orders(upcoming, shop, true);

            ledger.AddTab("UI/Ledger/Icons", "orders", due);
        }


        
        public Orders(BookPage page, Shop shop, bool right) : base(page)
        {
            if (!right)
            {
                new UILabel(this, TextManager.Get("UI_Ledger_Orders"), new Point(page.Offset.Width / 2, 16), UILabel.TextHAlignments.Center, bold: true);
            }

            new UILabel(this, TextManager.Get(right ? "UI_Ledger_Orders_Upcoming" : "UI_Ledger_Orders_DueToday"), new Point(10, 31));

            UINineSlice box = new UINineSlice(this, UINineSlice.Types.Paper_Border_Light, new Rectangle(10, 48, 252, 222), scrollBar: ScrollBar.Styles.Inventory);
            UIScrollableBox scrolly = new UIScrollableBox(box, new Rectangle(3, 3, box.Offset.Width-6, box.Offset.Height-6), UINineSlice.Types.Invisible, true, false, Order.HEIGHT, true, ScrollBar.Styles.Paper);

              
            // One entry per unit, so a stack of three of one item can tick off three orders for
            // that item.
            List<int> inOrders = new List<int>();
            foreach (NewLarder.ItemStack itemStack in shop.Larder_BlacksmithOrders.CurrentStackList)
            {
                for (int p = 0; p < itemStack.TotalCount; p++)
                {
                        inOrders.Add(itemStack.UniqueID);
                    
                }
            }

            List<CustomerOrder> clone = new List<CustomerOrder>(16);

            foreach (CustomerOrder order in shop.CustomerOrders)
            {
                bool isToday = order.time.IsToday();

                // The left page keeps today's orders and the right page keeps every other order.
                if (right ? !isToday : isToday) clone.Add(order);

            }

            // The second OrderBy re-sorts the whole list by a day key built from year, season and
            // day; because LINQ ordering is stable, orders on the same day keep the hour order
            // from the first sort.
            clone = clone.OrderBy(o => o.time.Hour).OrderBy(o => o.time.Year * GameStatePlayGame.DAYS_IN_YEAR + o.time.Season*GameStatePlayGame.DAYS_IN_SEASON +
                o.time.Day).ToList();

            // Visits seasons from the current one upward, wrapping from above 4 to 0, until it
            // returns to the current season.
            int season = GameStatePlayGame.CURRENT_SEASON;

            do
            {
                for (int i = 0; i < clone.Count; i++)
                {
                    // Rows are positioned by their index in the sorted list, so the season loop
                    // changes only the order in which rows are created, not where they appear.
                    if (clone[i].time.Season == season) new Order(scrolly, clone[i], i, inOrders, shop);
                }
                season++;
                if (season > 4) season = 0;
            } while (season != GameStatePlayGame.CURRENT_SEASON);

        }

        private class Order : UIElementBase
        {
            /// <summary>
            /// Also passed to the scroll box as its step size.
            /// </summary>
            public const int HEIGHT = 36;

            public Order(UIElementBase parent, CustomerOrder order, int id, List<int> itemsInOrders, Shop shop) : base(parent, new Rectangle(0, id * HEIGHT, 234, HEIGHT))
            {
                UISprite back = new UISprite(this, "UI/Misc", "avatarbox_paper", new Point(4, 4));

                // A customer ID of zero or below means the avatar is looked up by character name
                // instead of by ID.
                if(order.CustomerID <= 0)
                {
                    new UISim(back, order.CharacterName, new Point(2, 2), false, UISim.Types.Avatar, UISim.Outlines.None);
                } else
                {
                    new UISim(back, order.CustomerID, new Point(2, 2), false, UISim.Types.Avatar, UISim.Outlines.None);
                }

                UISprite ring = new UISprite(this, "UI/Ledger", "itemring", new Point(36, 1));
                PickupableObject item = LootManager.FullItemLookup[order.ItemID];
                new UIPickupableObject(ring, item, false) { DrawQuantity = UIPickupableObject.NumberModes.None, DrawStars = false }.Align(Aligns.MiddleCenter);
                new UILabel(this, item.DisplayName, new Point(72, 2));
                // order time
                IngameTime t = order.time;
                // The date is formatted relative to the current day and season.
                new UILabel(this, StringCache.GetDate(t.Day, t.Season, GameStatePlayGame.CURRENT_DAY, GameStatePlayGame.CURRENT_SEASON) + ", " + StringCache.GetTime(t.Hour), new Point(72, 16));
                // Removing the matched ID means each stored unit fills only one order; returning
                // skips the raw-material icon.
                if (itemsInOrders.Contains(order.ItemID))
                {
                    itemsInOrders.Remove(order.ItemID);
                    new UISprite(new UISprite(this, "UI/Ledger", "itemring", new Point(-1, 1)).Align(Aligns.TopRight), "UI/Ledger", "tick", Point.Zero).Align(Aligns.MiddleCenter);
                    return;
                }

                PickupableObject rawMat = CustomerOrder.GetRawMaterialInstance(order.ItemID);
                // Items with no raw material end the row without a second ring.
                if (rawMat == null)
                    return;
                int rawMatId = rawMat.UniqueID;
                // The count shown is the player's inventory plus the shop's materials larder.
                int invCount = GameStatePlayGame.player.Inventory.GetItemIDCount(rawMatId) +
                    shop.Larder_Materials.CountItems(rawMatId);
                UIPickupableObject rawMatObject = new UIPickupableObject(new UISprite(this, "UI/Ledger", "itemring", new Point(-1, 1)).Align(Aligns.TopRight),
                    new PickupableObject((ItemLookup)rawMatId) { Count = invCount }, false);
                rawMatObject.DrawStars = false;
                rawMatObject.Align(Aligns.MiddleCenter);
            }
        }
    }
}
