/*
 * Runs a customer exchange at the blacksmith counter. A dialogue shows the current order, and
 * accepting opens a second UI root with a tabbed grid of items from the shelf, the order stock or
 * the player's inventory. Picking an item calls Clicked, which processes a shop transaction,
 * removes one unit from the tab's source, closes the grid and sets the customer's reaction. The
 * constructor reads the shop data for the shop's home once, and every handler shares it through
 * shopdata and order. Pickup orders skip the accept/decline choice and steer the grid to the
 * orders tab, with non-matching items grayed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
using TopDownEditor.NewUI.Inventory;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor.NewUI.Blacksmith
{
    class Sell : UIElementBase
    {

        #region vars

        DialogueConversation conversation;
        CustomerOrder order;
        Shop shop;
        ShopLevelData shopdata;
        ScriptSimBase sim;
        UI_ObjectGrid inventory; //hero's items
        TabbedPanels tabs;
        List<NewLarder.ItemStack> playerInv;

        #endregion vars


        /// <summary>
        /// Builds a fresh root that blurs the world heavily, and the screen is created with that
        /// root as its parent.
        /// </summary>
        public static void Open(Shop shop)
        {
            var newroot = UIManager.Instance.AddNewRoot(false, true, true);
            newroot.BlurGameWorld = MonoProtoFramework.Blurer.Modes.Intense;
            new Sell(newroot, shop);
        }


        /// <summary>
        /// Returns early when the map has no data for this shop, so no conversation or options are
        /// created.
        /// </summary>
        private Sell(UIElementBase parent, Shop shop)
            : base(parent, false)
        {
            this.shop = shop;

            shopdata = GameStatePlayGame.currentMap.GetShopData(shop.HomeID);

            if (shopdata != null)
            {
                order = shopdata.currentlyServingOrder;
            }
            else
                return;


            conversation = new DialogueConversation(this, shopdata.currentlyServingSim, DialogueConversation.Modes.CustomSingle, null, false, null, 4, false, DialogueBox.Colors.Neutral, null, null);

            // A pickup order only shows a collect line, whose end action goes straight to the item
            // grid; other requests offer accept and decline.
            if (shopdata.CurrentCustomerRequest == CustomerRequest.PICKUP_ORDER)
            {
                conversation.SetText_FullText(TextManager.GetSub("UI_Blacksmith_Collect", StringCache.GetItemTag(order.ItemID), sim), true, DialogueBox.Colors.Neutral);
                conversation.SetEndAction(AcceptCustomer);
            }
            else
            {
                conversation.SetText_FullText(order.Text, true, DialogueBox.Colors.Neutral);
                conversation.AddOption("UI_Accept", AcceptCustomer, DialogueConversation.OptionButtons.Accept);
                conversation.AddOption("UI_Decline", DeclineCustomer, DialogueConversation.OptionButtons.Cancel);
            }

            BrassDisplay.CreateNormalPosition(Root);
        }



        /// <summary>
        /// Marks the order declined and swaps in a reaction line whose wording depends on whether
        /// it was a pickup.
        /// </summary>
        private void DeclineCustomer()
        {
            order.Declined = true;
            if (shopdata.CurrentCustomerRequest == CustomerRequest.PICKUP_ORDER)
            {
                conversation.SetText_FullText(TextManager.Get("ORDER_DECLINED", sim), true, DialogueBox.Colors.Neutral);
            }
            else
            {
                conversation.SetText_FullText(TextManager.Get("BS_BROWSER_LOOK_ELSEWHERE", sim), true, DialogueBox.Colors.Neutral);
            }
        }


        private void OpenInventory()
        {

        }

        /// <summary>
        /// Restores the accept and decline options that AcceptCustomer hid; the cancel hint uses
        /// this for non-pickup customers.
        /// </summary>
        private void ReturnToChat()
        {
            conversation.AddOption("UI_Accept", AcceptCustomer, DialogueConversation.OptionButtons.Accept);
            conversation.AddOption("UI_Decline", DeclineCustomer, DialogueConversation.OptionButtons.Cancel);
        }

        /// <summary>
        /// Hides the dialogue options and builds the item grid on a new root, starting from an
        /// empty list that ChangeTab fills.
        /// </summary>
        private void AcceptCustomer()
        {
            conversation.HideOptions();

            UIRoot inventoryroom = Manager.AddNewRoot(false, true, true);
            // A 6-by-3 grid; each click is forwarded to Clicked along with whether it came from
            // the ring.
            inventory = UI_ObjectGrid.CreateInNineSlice(inventoryroom, 6, 3, (obj, inRing) => Clicked(obj, inRing, true), new Point(0, -8), Aligns.MiddleCenter, new List<PickupableObject>());
            inventory.RestrictAccess = true;

            MiniCentralItemInfo miniInfo = new MiniCentralItemInfo(inventory.Parent, new Point(0, -16), false);
            miniInfo.ObjectGrid = inventory;
            miniInfo.Align(Aligns.BottomCenter);

            // The inventory tab reuses the shelf icon; the ChangeTab handler passes the key of the
            // newly selected tab.
            tabs = new TabbedPanels(inventory.Parent, new Point(-16, -15), TabbedPanels.Styles.Top);

            tabs.AddTabWithoutPanel("shelf", "bsshelf", TextManager.Get("UI_Inventory_BSShelf"), null, TabbedPanels.SideColors.Green);
            tabs.AddTabWithoutPanel("orders", "bsorders", TextManager.Get("UI_Inventory_BSOrders"), null, TabbedPanels.SideColors.Green);
            tabs.AddTabWithoutPanel("inventory", "bsshelf", TextManager.Get("UI_Storage_Inventory"), null, TabbedPanels.SideColors.Green);
            tabs.ChangeTab += () => { ChangeTab(tabs.CurrentPanelKey); };


            UI_ControlHint cancel = new UI_ControlHint(inventoryroom, UIRoot.Corners.BottomLeft, "UI_Cancel", UIManager.Actions.cancel);
            // Cancel closes the grid root; for a pickup it counts as declining, and otherwise the
            // customer goes back to the accept/decline choice.
            cancel.Activated += () =>
            {
                Manager.RequestCloseRoot();
                if (shopdata.CurrentCustomerRequest == CustomerRequest.PICKUP_ORDER)
                    DeclineCustomer();
                else
                    ReturnToChat();
            };


            // Pickup orders start on the orders tab, which is index 1.
            if (shopdata.CurrentCustomerRequest == CustomerRequest.PICKUP_ORDER)
            {
                tabs.SelectPanelOrTab(1, false, false, TabbedPanels.RunActions.OnUpdate);
            }

            // ChangeTab switches on tabs.CurrentPanelKey rather than its argument, so this call
            // loads whichever tab is selected, which is orders for a pickup.
            ChangeTab("shelf");
        }


        /// <summary>
        /// Fills the grid from the selected tab's source; the key parameter is not read. The player
        /// tab's list is rebuilt on every visit, so items removed since the last visit no longer
        /// appear.
        /// </summary>
        private void ChangeTab(string key)
        {
            switch (tabs.CurrentPanelKey)
            {
                case "shelf":
                    inventory.SetSpecificContents(shop.Larder_CraftedShelf.CurrentStackList, true, true);
                    break;

                case "orders":
                    inventory.SetSpecificContents(shop.Larder_BlacksmithOrders.CurrentStackList, true, true);
                    break;

                case "inventory":

                    SetPlayerInventory();
                    inventory.SetSpecificContents(playerInv, true, true);

                    break;
            }

            //gray out incorrect items
            if (shopdata.CurrentCustomerRequest == CustomerRequest.PICKUP_ORDER)
            {
                // For a pickup, every item whose ID differs from the order's item is drawn in
                // grayscale.
                foreach (UIPickupableObject uio in inventory.Contents)
                {
                    if (order.ItemID != uio.PickupableObject.UniqueID)
                    {
                        uio.OverrideGrayscale = true;
                    }
                }
            }

        }

        /// <summary>
        /// Copies blacksmith-crafted items into fresh stacks holding five per-rating counts; rating
        /// r goes to index r - 1, so a 3-star item counts at index 2.
        /// </summary>
        private void SetPlayerInventory()
        {
            playerInv = new List<NewLarder.ItemStack>();
            foreach (var q in GameStatePlayGame.player.Inventory.AllItems)
            {
                if (Component_Inventory.MatchesFilter(q.Key, FilterForItems.BLACKSMITH_CRAFTED))
                {
                    var newstack = new NewLarder.ItemStack() { UniqueID = q.Key };
                    for (int i = 0; i < 5; i++)
                        newstack.Count[i] = q.Value.Count[i];
                    playerInv.Add(newstack);
                }
            }
            // Each empty container linked to a crafted item adds its own one-item stack, so two
            // such containers with the same item give two entries.
            foreach (ItemContainer container in GameStatePlayGame.player.Inventory.Containers)
            {
                if (Component_Inventory.MatchesFilter(container.LinkedItemID, FilterForItems.BLACKSMITH_CRAFTED) && container.contents == BottleContent.EMPTY)
                {
                    var newstack = new NewLarder.ItemStack() { UniqueID = container.LinkedItemID };
                    newstack.Count[container.LinkedItemRating - 1] = 1;
                    playerInv.Add(newstack);
                }
            }
        }


        /// <summary>
        /// The grid calls this on a click. It marks the order accepted first, even when the clicked
        /// slot is empty and false is returned.
        /// </summary>
        private bool Clicked(UIPickupableObject obj, bool inRing, bool toStorage)
        {
            order.Accepted = true;


            PickupableObject po = obj.PickupableObject;

            if (po.Count == 0)
                return false;


            // Price and lode rating are worked out for every sale, and failed browser sales still
            // record the full price.
            int moneyValue = GameStatePlayGame.player.ui_BlacksmithCrafting.balancing.GetMoneyForItem(po);
            shop.RaiseLodeItemRating(po.StarRating);

            bool wrongItem = false;
            bool failedSale = false;
            int salesRepGain = 0;

            // Browser customers always buy a matching item; a non-matching one sells when Next(2)
            // returns 0, one result in two, and otherwise costs RepForBSBrowser.
            if (shopdata.CurrentCustomerRequest == CustomerRequest.BS_BROWSER)
            {
                int badRep = GameStatePlayGame.shopBalance.RepForBSBrowser;
                bool addWeight = MatchesFilter(obj.PickupableObject, order.customerRequirement);
                wrongItem = !addWeight;

                if (addWeight || BaseGame.randgenerator.Next(2) == 0)   //effectively equates to: !(!addWeight && randgenerator(2) == 1
                {
                    // Rep scales with star rating, then with the specialisation boost, and is
                    // truncated: 10 rep with a 1.25 boost gives 12.
                    salesRepGain = GameStatePlayGame.shopBalance.GetModifiedRepForStarRating(GameStatePlayGame.shopBalance.RepForBSBrowser, po.StarRating);
                    shop.ProcessTransaction(
                        new ShopTransaction()
                        {
                            rep = (int)(salesRepGain * shop.GetItemBoostForSpecialisation(po.UniqueID)),
                            item = po.UniqueID,
                            itemRating = po.StarRating,
                            afterBarterPrice = moneyValue,
                            price = moneyValue,
                            quantity = 1
                        }, order.CustomerID);
                }
                else
                {
                    failedSale = true;
                    shop.ProcessTransaction(
                        new ShopTransaction()
                        {
                            rep = -badRep,
                            item = po.UniqueID,
                            afterBarterPrice = moneyValue,
                            price = moneyValue,
                            quantity = 1,
                            itemRating = po.StarRating
                        }, order.CustomerID);
                }

            }
            else
            {
                // Orders and pickups always succeed, with RepForBSOrder as the base rep.
                int goodRep = GameStatePlayGame.shopBalance.GetModifiedRepForStarRating(GameStatePlayGame.shopBalance.RepForBSOrder, po.StarRating);
                shop.ProcessTransaction(
                    new ShopTransaction()
                    {
                        rep = (int)(goodRep * shop.GetItemBoostForSpecialisation(po.UniqueID)),
                        item = po.UniqueID,
                        itemRating = po.StarRating,
                        afterBarterPrice = moneyValue,
                        price = moneyValue,
                        quantity = 1
                    }, order.CustomerID);
            }

            // Takes one unit at the clicked rating from the tab's source; an unknown key only
            // shows a red banner and removes nothing.
            switch (tabs.CurrentPanelKey)
            {

                case "shelf":
                    shop.UseOneShelfItem(po.UniqueID, po.StarRating);
                    break;

                case "orders":
                    shop.UseOneOrderItem(po.UniqueID, po.StarRating);
                    break;

                case "inventory":
                    GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(po.UniqueID, po.StarRating);
                    break;

                default:
                    BaseGame.AddBanner("Invalid sales tab", Color.Red);
                    break;
            }

            // Closes two roots when the click came from the ring, otherwise one.
            Manager.RequestCloseRoot(inRing ? 2 : 1);




            // The placebo tag overrides every other reaction; wrongItem is only set for browsers,
            // so orders and pickups get the sale line.
            if (order.OnCompleteReactionTag == "BLACKSMITH_PLACEBO")
                conversation.SetText("BLACKSMITH_PLACEBO", DialogueConversation.Modes.Single);
            else if (wrongItem)
                conversation.SetText(failedSale ? "BS_BROWSER_WRONGITEM_FAIL" : "BS_BROWSER_WRONGITEM_PASS", DialogueConversation.Modes.Single);
            else
                conversation.SetText("BS_BROWSER_SALE", DialogueConversation.Modes.Single);

            return true;
        }

        /// <summary>
        /// Maps a requirement to an item filter; farming matches any name containing "Sickle"
        /// (case-sensitive). An unhandled requirement shows a red banner and counts as a match.
        /// </summary>
        private bool MatchesFilter(PickupableObject obj, CustomerRequirement req)
        {
            switch (req)
            {
                case CustomerRequirement.COLLECTING:
                    return Component_Inventory.MatchesFilter(obj.UniqueID, FilterForItems.JARS);

                case CustomerRequirement.DIGGING:
                    return Component_Inventory.MatchesFilter(obj.UniqueID, FilterForItems.SHOVELS);

                case CustomerRequirement.FARMING:
                    return (obj.Name.Contains("Sickle"));

                case CustomerRequirement.WEAPON:
                    return Component_Inventory.MatchesFilter(obj.UniqueID, FilterForItems.WEAPONS);

                default:
                    BaseGame.AddBanner(string.Format("{0} not set up yet", req), Color.Red);
                    return true;
            }
        }
    }
}
