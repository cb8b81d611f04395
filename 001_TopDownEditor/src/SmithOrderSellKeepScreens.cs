/*
 * Two blacksmith shop screens share one pattern: a UI_ItemBox bound to either the shop's shelf
 * pile or its order pile, with tab headings, buttons and gamepad shortcuts to switch between them.
 * UI_BlacksmithSell lets the player pick an item and sell it to the customer currently being
 * served, then records a shop transaction with reputation. UI_BlacksmithStock moves items between
 * the two piles, or hands the selected item to a recycle subscreen and waits for its result. In
 * both screens Draw sets the mouse-over flags and the next Update reads them, so clicks act on
 * where things were drawn on the previous frame. InitForUse(Shop) must run before Update or Draw,
 * because SetShowingShelf reads the shop's piles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    /// <summary>
    /// Screen for handing one item from the shop's piles to the waiting customer, either to fill a
    /// pickup order or to sell to a browser.
    /// </summary>
    public class UI_BlacksmithSell : UI_ScreenBase
    {
        /// <summary>
        /// Each flag is written in Draw from the hit tests of the last drawn frame and read in
        /// Update to turn a primary click into an action.
        /// </summary>
        bool mouseOverShelf = false;
        bool mouseOverOrders = false;
        bool mouseOverAccept = false;
        bool mouseOverExit = false;

        /// <summary>
        /// These are read from UIPositionManager on every access rather than cached, so they follow
        /// the current layout.
        /// </summary>
        MonoProtoFramework.GUI.UIElementRectangleSetting gridSize { get { return UIPositionManager.BlacksmithSell_ItemGridSize; } }
        MonoProtoFramework.GUI.UIElementRectangleSetting gridBorder { get { return UIPositionManager.BlacksmithSell_ItemGridBorder; } }

        UI_ItemBox box = new UI_ItemBox();

        /// <summary>
        /// The order and shop data come from the map in InitForUse; the order may be null when no
        /// customer is being served.
        /// </summary>
        Shop associatedShop;
        CustomerOrder associatedOrder;
        ShopLevelData shopdata;

        /// <summary>
        /// itemToSell is an index into the pile named by sellingFromShelf, and -1 means nothing is
        /// chosen. The pile is saved at the moment of choosing, so switching tabs afterwards does
        /// not change which list the index points into.
        /// </summary>
        bool ShowingShelf = true;
        int itemToSell = -1;
        bool sellingFromShelf = false;

        public UI_BlacksmithSell(PlayerEntity parent) : base(parent) { }

        public void InitForUse(Shop shop)
        {
            associatedShop = shop;
            shopdata = GameStatePlayGame.currentMap.GetShopData(shop.HomeID);
            if (shopdata != null)
            {
                associatedOrder = shopdata.currentlyServingOrder;
                ShowingShelf = shopdata.CurrentCustomerRequest == CustomerRequest.BS_BROWSER;
                if (shopdata.CurrentCustomerRequest == CustomerRequest.PICKUP_ORDER)
                {
                    box.SetHighlightItemID(associatedOrder.ItemID);
                }
                else
                {
                    box.SetHighlightItemID(-1);
                }
            }
            // Clears stale hover flags so a hover left over from an earlier session cannot trigger
            // Sell or Cancel on the first click.
            mouseOverAccept = false;
            mouseOverExit = false;

            box.ShowRatings = true;
            itemToSell = -1;
            // Must follow the assignment of associatedShop, because it sorts and binds that shop's
            // piles.
            SetShowingShelf(ShowingShelf);

            base.InitForUse();
        }

        internal override void Update()
        {
            CommonUpdate();
            if (IsExitKeyPressed() || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverExit))
            {
                // Cancelling with an order present marks it Declined before the screen closes.
                if(associatedOrder != null)
                {
                    associatedOrder.Declined = true;
                }
                Finished = true;
            }

            if (shopdata != null)
            {
                // Grows by one for each Update frame while this screen is open.
                shopdata.patienceCounter++;
            }

            if (CanAccept())
            {
                // Accept can come from clicking Sell, the UI_ACCEPT mapping or the gamepad Y
                // button. This check runs before the selection code further down, so the press
                // that picks an item cannot also sell it in the same frame.
                if((GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverAccept) 
                    || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) 
                    || BaseGame.WasButtonPressed(Buttons.Y))
                {
                    if (associatedOrder != null)
                    {
                        SoundManager.PlaySound("SmithyDelivery");
                        associatedOrder.Accepted = true;
                        // The balancing price is used both as the price and as the after-barter
                        // price, so no barter discount applies here.
                        int mc = GameStatePlayGame.player.ui_BlacksmithCrafting.balancing.GetMoneyForItem(GetItemToSell());
                        if(shopdata.CurrentCustomerRequest == CustomerRequest.BS_BROWSER)
                        {
                            // A browser buys whatever was picked, and the item is removed by index
                            // from the pile it was taken from.
                            int repValue = GameStatePlayGame.shopBalance.RepForBSBrowser;
                            associatedShop.ProcessTransaction(new ShopTransaction { rep = repValue, item = GetItemToSell().UniqueID, afterBarterPrice = mc, price = mc, quantity = 1 });
                            if (sellingFromShelf)
                            {
                                associatedShop.ShelfPile.RemoveAt(itemToSell);
                            }
                            else
                            {
                                associatedShop.OrderPile.RemoveAt(itemToSell);
                            }
                        }
                        else
                        {
                            // An order customer is paid with the order reputation value, and the
                            // order's items are removed through the order itself, not by index.
                            int repValue = GameStatePlayGame.shopBalance.RepForBSOrder;
                            associatedShop.ProcessTransaction(new ShopTransaction { rep = repValue, item = GetItemToSell().UniqueID, afterBarterPrice = mc, price = mc, quantity = 1 });
                            associatedShop.RemoveOrderItems(associatedOrder);
                        }
                    }
                    Finished = true;
                }
            }
            box.Update();
            // The shoulder buttons or the heading clicks switch tabs. This rebinds the box but
            // keeps itemToSell and sellingFromShelf.
            if (BaseGame.WasButtonPressed(Buttons.RightShoulder) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverOrders))
            {
                SetShowingShelf(false);
            }
            if (BaseGame.WasButtonPressed(Buttons.LeftShoulder) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverShelf))
            {
                SetShowingShelf(true);
            }
            // A primary click inside the grid area chooses the box's current selection as the item
            // to sell.
            if (gridSize.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition) && box.IsValidSelection && GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                SetItemToSell();
            }
            if (BaseGame.WasKeyPressed(Keys.Tab, false))
            {
                SetShowingShelf(!ShowingShelf);
            }
            // Keyboard or pad selection through UI_ACCEPT only counts while the base class's
            // buttonDownOnUI is set.
            if (buttonDownOnUI)
            {
                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) && box.IsValidSelection)
                {
                    SetItemToSell();
                }
            }
        }

        /// <summary>
        /// Needs both a chosen item and an order. Browsers accept any item, while order customers
        /// need an exact ID match. For example, an order with ItemID 5 and a chosen item with
        /// UniqueID 7 gives false unless the request is BS_BROWSER.
        /// </summary>
        bool CanAccept()
        {
            return itemToSell != -1 && associatedOrder != null && (associatedOrder.ItemID == GetItemToSell().UniqueID || shopdata.CurrentCustomerRequest == CustomerRequest.BS_BROWSER);
        }

        /// <summary>
        /// Looks up the item by stored index in the pile recorded when it was chosen, not the one
        /// shown now.
        /// </summary>
        PickupableObject GetItemToSell()
        {
            if (sellingFromShelf)
            {
                return associatedShop.ShelfPile[itemToSell];
            }
            else
            {
                return associatedShop.OrderPile[itemToSell];
            }
        }

        /// <summary>
        /// Finds the recipe whose result has the selected item's name and returns the first
        /// ingredient whose type is ORE. It returns null when there is no recipe or the recipe has
        /// no ore.
        /// </summary>
        PickupableObject GetRawMaterialInstance()
        {
            int foundRecipe = RecipeManager.FindRecipeResult(box.currentCategoryList[box.selectedObjectIdx].Name);
            if (foundRecipe != -1)
            {
                for (int i = 0; i < RecipeManager.recipes[foundRecipe].itemsToCombo.Count; i++)
                {
                    if (LootManager.FullItemLookup[RecipeManager.recipes[foundRecipe].itemsToCombo[i]].typeOfPickup == PickupType.ORE)
                    {
                        return LootManager.FullItemLookup[RecipeManager.recipes[foundRecipe].itemsToCombo[i]];
                    }
                }
            }
            return null;
        }

        void SetItemToSell()
        {
            // Saves the current tab together with the index so that GetItemToSell reads the right
            // pile later.
            if (box.IsValidSelection)
            {
                sellingFromShelf = ShowingShelf;
                itemToSell = box.selectedObjectIdx;
            }
        }

        void SetShowingShelf(bool showShelf)
        {
            ShowingShelf = showShelf;
            // Sorting happens before binding, so the grid shows the pile in sorted order.
            associatedShop.SortPiles();
            box.InitItemBox(ShowingShelf ? associatedShop.ShelfPile : associatedShop.OrderPile, gridSize.OnScreenRect, gridBorder.OnScreenRect);
        }

        internal override void Draw(BaseGame game)
        {
            box.Draw(game);
            // Uses the stock screen's static heading helper; the returned hover state feeds the
            // tab-click checks in the next Update.
            mouseOverShelf = UI_BlacksmithStock.DrawHeading(game, "Shelf", UIPositionManager.BlacksmithStock_Shelf, ShowingShelf);
            mouseOverOrders = UI_BlacksmithStock.DrawHeading(game, "Orders", UIPositionManager.BlacksmithStock_Orders, !ShowingShelf);

            if (BaseGame.LastUsedController)
            {
                UI_Helpers.DrawSpriteAndGetDrawnSize(game, UI_SpecificHelp.LEFT_BUMPER_HC, UIPositionManager.BlacksmithStock_Shelf.OnScreenPosition - new Point(90, -10));
                UI_Helpers.DrawSpriteAndGetDrawnSize(game, UI_SpecificHelp.RIGHT_BUMPER_HC, UIPositionManager.BlacksmithStock_Orders.OnScreenPosition + new Point(200, 10));
            }

            // The Sell indicator is only drawn while CanAccept holds. Its label shows "Y" on a
            // controller, or else the key name bound to UI_ACCEPT.
            if (CanAccept())
            {
                mouseOverAccept = UI_Helpers.DrawControlIndicatorIsMouseOver(
                    game,
                    (BaseGame.LastUsedController ? "Y" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString()),
                    "Sell",
                    new Point(320, BaseGame.GameWindowHeight - 280)
                    );
            }
            mouseOverExit = UI_Helpers.DrawControlIndicatorIsMouseOver(game,
                BaseGame.LastUsedController ? "B" : "Esc",
                "Cancel", 
                new Point(800, BaseGame.GameWindowHeight - 280));

            // A pickup order gets a green box naming the ordered item; other requests show the
            // order's own text in a yellow box.
            if (associatedOrder != null)
            {
                if (shopdata.CurrentCustomerRequest == CustomerRequest.PICKUP_ORDER)
                {
                    UI_Helpers.DrawBoxWithText(game, "Am here to collect my " + LootManager.FullItemLookup[associatedOrder.ItemID].Name + " order",
                    new Point(20, BaseGame.GameWindowHeight - 120), GameStatePlayGame.HiGreenTileBoxSource);
                }
                else
                {
                    UI_Helpers.DrawBoxWithText(game, associatedOrder.ToString(), new Point(20, BaseGame.GameWindowHeight - 120), GameStatePlayGame.HiYellowTileBoxSource);
                }
            }

            // The tray previews the chosen item's sprite, name and brass value. The value shown
            // comes from the item's GetMoneyToSell, whereas the sale in Update uses the crafting
            // balancing's GetMoneyForItem.
            if (itemToSell != -1)
            {
                UI_TileBox tray = new UI_TileBox(UIPositionManager.BlacksmithSell_Tray.OnScreenRect, GameStatePlayGame.HiGreenTileBoxSource);
                tray.Draw(game);
                UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, GetItemToSell().spriteIdx, new Point(BaseGame.GameWindowWidth / 2, tray.Location.Y + 40));
                game.DrawStyledString(GetItemToSell().Name, new Vector2(BaseGame.GameWindowWidth / 2, tray.Location.Y + 90), TextStyleEnum.STANDARD, TextAlignment.MIDDLE);
                UI_Helpers.DrawBrassAmount(game, GetItemToSell().GetMoneyToSell(), new Vector2(BaseGame.GameWindowWidth / 2 - 10, tray.Location.Y + 120));
            }
        }

        /// <summary>
        /// Refits the grid to the rectangles computed for the new resolution.
        /// </summary>
        internal override void ResolutionChange()
        {
            box.AdjustItemBoxSize(gridSize.OnScreenRect, gridBorder.OnScreenRect);
        }
    }

    /// <summary>
    /// Screen for rearranging the shop's stock between the shelf and order piles, and for recycling
    /// items through UI_BlacksmithRecycle.
    /// </summary>
    public class UI_BlacksmithStock : UI_ScreenBase
    {
        bool mouseOverShelf = false;
        bool mouseOverOrders = false;
        bool mouseOverExit = false;

        MonoProtoFramework.GUI.UIElementRectangleSetting gridSize { get { return UIPositionManager.BlacksmithStock_ItemGridSize; } }
        MonoProtoFramework.GUI.UIElementRectangleSetting gridBorder { get { return UIPositionManager.BlacksmithStock_ItemGridBorder; } }

        UI_ItemBox box = new UI_ItemBox();

        Shop associatedShop;

        bool ShowingShelf = true;

        /// <summary>
        /// A single recycle screen is reused. While recycling is true, Update and Draw pass control
        /// to it, and this screen's own input is ignored.
        /// </summary>
        UI_BlacksmithRecycle recycleScreen = new UI_BlacksmithRecycle();
        bool recycling = false;

        public UI_BlacksmithStock(PlayerEntity parent) : base(parent) { }

        /// <summary>
        /// ShowingShelf is not reset here, so the screen reopens on whichever tab was last shown.
        /// </summary>
        public void InitForUse(Shop shop)
        {
            associatedShop = shop;
            SetShowingShelf(ShowingShelf);
            box.ShowRatings = true;
            box.HighlightSelects = true;
            InitForUse();
        }

        internal override void ResolutionChange()
        {
            box.AdjustItemBoxSize(gridSize.OnScreenRect, gridBorder.OnScreenRect);
        }

        internal override void Update()
        {
            // The normal input runs only while no recycle is in progress.
            if (!recycling)
            {
                if (IsExitKeyPressed() || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverExit))
                {
                    Finished = true;
                }
                box.Update();
                if (BaseGame.WasButtonPressed(Buttons.RightShoulder) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverOrders))
                {
                    SetShowingShelf(false);
                }
                if (BaseGame.WasButtonPressed(Buttons.LeftShoulder) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverShelf))
                {
                    SetShowingShelf(true);
                }
                // Mouse actions need the pointer inside the grid and over the selected item. A
                // primary click moves the item, and a secondary click starts recycling a valid
                // selection.
                if (gridSize.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition) && box.IsMouseOverSelectedItem)
                {
                    if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
                    {
                        SwitchCurrentItemBetweenShelfAndOrders();
                    }
                    else if(GameStatePlayGame.IsSecondaryMouseButtonClicked() && box.IsValidSelection)
                    {
                        StartRecycling();
                    }
                    
                }
                if (BaseGame.WasKeyPressed(Keys.Tab, false))
                {
                    SetShowingShelf(!ShowingShelf);
                }
                // On a gamepad, Y moves the selected item and X recycles it, matching the mouse
                // buttons.
                if (BaseGame.WasButtonPressed(Buttons.Y))
                {
                    SwitchCurrentItemBetweenShelfAndOrders();
                }
                if (BaseGame.WasButtonPressed(Buttons.X) && box.IsValidSelection)
                {
                    StartRecycling();
                    return;
                }
            }
            else
            {
                recycleScreen.Update();
                // The recycle screen reports NOT_COMPLETED until it is done. ABORT leaves the item
                // in place. SUCCESS also gives the player the raw material, and any other finished
                // result removes the item without a reward.
                if (recycleScreen.recycleSuccess != UI_BlacksmithRecycle.RecycleResult.NOT_COMPLETED)
                {
                    recycling = false;
                    if(recycleScreen.recycleSuccess != UI_BlacksmithRecycle.RecycleResult.ABORT)
                    {
                        if (recycleScreen.recycleSuccess == UI_BlacksmithRecycle.RecycleResult.SUCCESS)
                        {
                            // The raw material is looked up by the selected item's name through
                            // the static helper below.
                            GameStatePlayGame.player.StoreObject(GetRawMaterialInstance(box.currentCategoryList[box.selectedObjectIdx].Name), false);
                        }
                        
                        // Removes the item only when the selected index is still inside the list;
                        // otherwise a red banner is shown and nothing is removed.
                        if (box.currentCategoryList.Count > box.selectedObjectIdx && box.selectedObjectIdx != -1)
                        {
                            box.currentCategoryList.RemoveAt(box.selectedObjectIdx);
                        }
                        else
                        {
                            BaseGame.AddBanner("Invalid selected object", Color.Red);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the selected object to the recycle screen and sets the flag that sends the next
        /// Update and Draw there.
        /// </summary>
        void StartRecycling()
        {
            recycling = true;
            recycleScreen.Init(box.currentCategoryList[box.selectedObjectIdx]);
        }

        /// <summary>
        /// Static so that other code can map a crafted item's name to the ore it was made from. It
        /// returns the shared lookup entry for the first ORE ingredient, or null.
        /// </summary>
        internal static PickupableObject GetRawMaterialInstance(string itemname)
        {
            int foundRecipe = RecipeManager.FindRecipeResult(itemname);
            if (foundRecipe != -1)
            {
                for (int i = 0; i < RecipeManager.recipes[foundRecipe].itemsToCombo.Count; i++)
                {
                    if (LootManager.FullItemLookup[RecipeManager.recipes[foundRecipe].itemsToCombo[i]].typeOfPickup == PickupType.ORE)
                    {
                        return LootManager.FullItemLookup[RecipeManager.recipes[foundRecipe].itemsToCombo[i]];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Appends the selected item to the other pile, then removes it from the box's current list
        /// at the same index, so the item leaves the shown tab.
        /// </summary>
        void SwitchCurrentItemBetweenShelfAndOrders()
        {
            if (box.IsValidSelection)
            {
                if (ShowingShelf)
                {
                    associatedShop.OrderPile.Add(box.currentCategoryList[box.selectedObjectIdx]);
                    box.currentCategoryList.RemoveAt(box.selectedObjectIdx);
                }
                else
                {
                    associatedShop.ShelfPile.Add(box.currentCategoryList[box.selectedObjectIdx]);
                    box.currentCategoryList.RemoveAt(box.selectedObjectIdx);
                }
                SoundManager.PlaySound("switch");
            }
        }

        /// <summary>
        /// Also plays a tick, which happens on every tab switch and when the screen opens.
        /// </summary>
        void SetShowingShelf(bool showShelf)
        {
            ShowingShelf = showShelf;
            associatedShop.SortPiles();
            SoundManager.PlaySound("UITick");
            box.InitItemBox(ShowingShelf ? associatedShop.ShelfPile : associatedShop.OrderPile, gridSize.OnScreenRect, gridBorder.OnScreenRect);
        }

        /// <summary>
        /// With a controller, the bumper labels and mapped control hints are drawn, and the Send
        /// hint's text is updated each frame on the shared setting. With a mouse, only the Close
        /// indicator's hover result is kept; Send and Recycle are drawn as hints only.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            if (!recycling)
            {
                box.Draw(game);
                mouseOverShelf = DrawHeading(game, "Shelf", UIPositionManager.BlacksmithStock_Shelf, ShowingShelf);
                mouseOverOrders = DrawHeading(game, "Orders", UIPositionManager.BlacksmithStock_Orders, !ShowingShelf);
                if (BaseGame.LastUsedController)
                {
                    UI_Helpers.DrawMiniBox(game, "LB", UIPositionManager.BlacksmithStock_Shelf.OnScreenPosition - new Point(90, -10));
                    UI_Helpers.DrawMiniBox(game, "RB", UIPositionManager.BlacksmithStock_Orders.OnScreenPosition + new Point(200, 10));

                    UIPositionManager.BlacksmithStock_Send.Text = "Send to " + (ShowingShelf ? "Orders" : "Shelf");
                    UI_SpecificHelp.DrawControlHint(game, UIPositionManager.BlacksmithStock_Send, MappingLookup.GAME_ALT_USE);
                    UI_SpecificHelp.DrawControlHint(game, UIPositionManager.BlacksmithStock_Recycle, MappingLookup.GAME_DISCARD_NOT_USED);
                    UI_SpecificHelp.DrawControlHint(game, UIPositionManager.BlacksmithStock_Close, MappingLookup.UI_CANCEL);
                }
                else
                {
                    UI_Helpers.DrawControlIndicatorIsMouseOver(game,
                        BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetPrimaryMouseSprite()),
                        "Send to " + (ShowingShelf ? "Orders" : "Shelf"), 
                        new Point(1000, 200));
                    UI_Helpers.DrawControlIndicatorIsMouseOver(game,
                     BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetSecondaryMouseSprite()),
                     "Recycle", 
                     new Point(1000, 300));
                    mouseOverExit = UI_Helpers.DrawControlIndicatorIsMouseOver(game, 
                        BaseGame.LastUsedController?"B":"Esc", 
                        "Close", 
                        new Point(1000, 400));
                }
                // Returning here keeps the recycle screen from drawing while the stock view is
                // shown.
                return;
            }
            recycleScreen.Draw(game);
        }

        /// <summary>
        /// Draws the heading as selected or plain, then, while the mouse is over it and the last
        /// input was not a controller, draws the highlighted version on top and returns true. Both
        /// screens use the result as their tab hover flag.
        /// </summary>
        public static bool DrawHeading(BaseGame game, string headingName, MonoProtoFramework.GUI.UIElementSetting positionElement, bool selected)
        {
            Rectangle headingSize;
            if (selected)
            {
                headingSize = UI_Helpers.DrawSelectedHeading(game, headingName, positionElement.OnScreenPosition);
            }else
            {
                headingSize = UI_Helpers.DrawHeading(game, headingName, positionElement.OnScreenPosition);
            }
            if (headingSize.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
            {
                headingSize = UI_Helpers.DrawHighlightedHeading(game, headingName, positionElement.OnScreenPosition);
                return true;
            }
            return false;
        }
    }
}
