/*
 * Lets the player pick an item from an inventory grid and hand it to whichever target the last
 * Setup call chose. The target can be an NPC, an animal, or an interactable object such as a
 * storage larder, an offering plinth, a farm plot or a shop plinth; on a shop plinth the screen
 * becomes a two-phase selling form with a quantity and a price. Setup must run before InitForUse,
 * which can refuse to open the screen when there is nothing to offer. Update then routes input by
 * mode, and Draw renders the matching layout. The pending sale fields and the hover flags are
 * shared between Update and Draw: Draw writes the hover flags while drawing the hints, and Update
 * reads the last values written.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor
{
    public class UI_Gifting : UI_ScreenBase
    {
        /// <summary>
        /// After any Setup call, at most one of these three target fields is non-null, because each
        /// overload clears the other two. The rest of the class tells the modes apart by which
        /// field is set.
        /// </summary>
        private ScriptSim_NPC npcInteract;
        private ScriptSim_Animal animalInteract;
        protected InteractableObject interactableObject;
        /// <summary>
        /// An item ID compared against the grid selection in GiftAccept. When this item is given to
        /// an animal, it starts a rename instead of being eaten.
        /// </summary>
        internal static int NAMING_NUT = 470;
        /// <summary>
        /// Both hover flags are set in Draw from the return value of DrawControlHint and read in
        /// Update for mouse clicks. A click therefore acts on the hover state from the most recent
        /// Draw.
        /// </summary>
        private bool mouseOverAccept;
        private bool mouseOverCancel;

        /// <summary>
        /// The item grid. Its selection drives every action; GetSelectedItem returns -1 when no
        /// real item is selected.
        /// </summary>
        protected UI_ItemBox box = new UI_ItemBox();
        private UI_PricingWidget priceWidget = new UI_PricingWidget();
        private bool mouseOverSetPrice;
        /// <summary>
        /// Frames left in the selling backdrop's slide-in. Draw moves the backdrop 40 pixels per
        /// remaining frame and returns early until the count reaches zero. Only the shop-plinth
        /// Setup sets it above zero.
        /// </summary>
        private int boxPopupCount;
        /// <summary>
        /// Copied into the accept hint's label on every Draw that shows that hint.
        /// </summary>
        public string text = "Gift";
        /// <summary>
        /// When true, Draw skips the accept and close hints, so mouseOverAccept and mouseOverCancel
        /// keep their last values.
        /// </summary>
        protected bool OverrideControlPrompts;
        private bool sellingVariantActive;
        /// <summary>
        /// Second phase of selling. Once set, Update only handles the price widget, accept and
        /// cancel, and Draw hides the grid.
        /// </summary>
        private bool settingPrice;
        private int itemCount = 1;
        /// <summary>
        /// The stock being prepared for the stall: item ID, unit count and star rating. A
        /// sellingItem of -1 means nothing is for sale.
        /// </summary>
        private int sellingItem = -1;
        private int itemQuality = 1;
        /// <summary>
        /// The player's flat larder. Only Setup(InteractableObject) assigns it, creating an empty
        /// one if none is saved. It is read only when IsStorage is true, which also needs that
        /// overload to have run.
        /// </summary>
        private Larder RelevantStorage;
        private UIItemPreviewPanel itemPreviewPanel; 
        /// <summary>
        /// Index into RelevantStorage.stock, or -1 for none. With a mouse it is reset and
        /// re-detected each Draw; with a controller it is moved by the shoulder buttons.
        /// </summary>
        private int mouseOverLarderItem;
        protected bool DrawCharacter = true;

        /// <summary>
        /// Item slots are laid out by the grid rather than by base button slots, and the price text
        /// gets its own colour.
        /// </summary>
        public UI_Gifting(PlayerEntity parent) : base(parent)
        {
            UsesButtonSlots = false;
            priceWidget.TextColor = new Color(196, 138, 68);
          
        }

        /// <summary>
        /// Storage types take precedence over the offering plinth; every other target falls back to
        /// the base help key.
        /// </summary>
        protected override string InitHelp()
        {
            if (IsStorage())
            {
                return "LarderHELP";
            }

            if (interactableObject != null && interactableObject.type == InteractType.OfferingPlinth)
            {
                return "OfferingHELP";
            }

            return base.InitHelp();
        }

        public override string ErrorTitle
        {
            get
            {
                return "No items";
            }
        }

        /// <summary>
        /// Farm plots are checked before storage, so a plot gets the seed message even though it is
        /// not storage.
        /// </summary>
        public override string ErrorMessage
        {
            get
            {
                if (interactableObject != null && interactableObject.type == InteractType.FarmableArea)
                {
                    return "You don't have any suitable seeds in your inventory";
                }
                if (IsStorage())
                    return "You don't have any items to store";
                return "You don't have any items in your inventory";
            }
        }

        /// <summary>
        /// False whenever no interactable is set, so NPC and animal sessions never count as
        /// storage.
        /// </summary>
        private bool IsStorage()
        {
           return interactableObject != null && (interactableObject.type == InteractType.Pantry || interactableObject.type == InteractType.ApothCabinet ||
                interactableObject.type == InteractType.ApothMatStorage);          
        }

        /// <summary>
        /// If the player is already in AnyKeyDismissRead when the screen closes, that mode is kept
        /// instead of the base class's choice.
        /// </summary>
        public override PlayerMode GetModeToReturnTo()
        {
            if (_parent.playerMode == PlayerMode.AnyKeyDismissRead)
            {
                return _parent.playerMode;
            }
            return base.GetModeToReturnTo();
        }

        /// <summary>
        /// Returns the screen to its unconfigured state, with no target, the grid phase, count 1,
        /// no item for sale, no slide-in and a price of 1, so the next Setup starts clean.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            animalInteract = null;
            npcInteract = null;
            interactableObject = null;
            sellingVariantActive = false;
            settingPrice = false;
            itemCount = 1;
            sellingItem = -1;
            boxPopupCount = 0;
            priceWidget.SetValue(1);
        }

        /// <summary>
        /// Storage with at least one stored stack opens even when the inventory has nothing
        /// matching, so the player can still take items out. Otherwise an empty category list plus
        /// no items under the overall filter makes the open fail. Reading RelevantStorage here
        /// relies on Setup(InteractableObject) having run, because IsStorage needs that overload's
        /// interactable.
        /// </summary>
        public override bool InitForUse()
        {
            if (IsStorage() && RelevantStorage.stock.Count > 0)
            {
                //carry on
            }
           
            else if (box.currentCategoryList.Count == 0 && !box.HasItemsOfOverallFilter())
            {
                return false;
            }          
           

            return base.InitForUse();
        }



        /// <summary>
        /// Gives the player a fresh pickup of the selected item at the grid's current star rating.
        /// It then refreshes the grid so the new count shows.
        /// </summary>
        internal override void DebugAdd()
        {
            if (box.IsValidSelection)
            {
                GameStatePlayGame.player.TakePickup(LootManager.GetNewPickupableBasedOnID(box.GetSelectedItem(), box.GetCurrentStarRating()), false, false);
                box.RefreshItems();
            }
        }

        /// <summary>
        /// Limits the grid to giftable items and marks this NPC as the one awaiting an item.
        /// </summary>
        internal void Setup(ScriptSim_NPC simInteract)
        {
            npcInteract = simInteract;
            animalInteract = null;
            interactableObject = null;
            sellingVariantActive = false;
            box.InitItemBox(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect, FilterForItems.TO_GIFT);
            box.ShowRatings = true;
            box.SetupForAwaitingItem(new List<ScriptSim_NPC> { npcInteract });
        }

        /// <summary>
        /// Limits the grid to edible items, then lets the grid check for the naming item for this
        /// animal.
        /// </summary>
        internal void Setup(ScriptSim_Animal simInteract)
        {
            animalInteract = simInteract;
            npcInteract = null;
            interactableObject = null;
            sellingVariantActive = false;
            box.InitItemBox(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect, FilterForItems.EDIBLE);
            box.CheckForNamingNut(animalInteract);
            box.ShowRatings = true;
        }

        /// <summary>
        /// The object chooses the grid filter. A shop plinth switches on the selling variant and
        /// the slide-in.
        /// </summary>
        internal void Setup(InteractableObject interact)
        {
            interactableObject = interact;
            npcInteract = null;
            animalInteract = null;
            sellingVariantActive = interact.type == InteractType.ShopPlinth;
            box.InitItemBox(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect, interact.GetRelevantFilterForItems());
            box.ShowRatings = true;
            if (sellingVariantActive)
            {
                boxPopupCount = 10;
                // If the stall already has stock, its item, count, quality and price are loaded.
                // The item is added to the grid's filtered items so it can be selected even when
                // none are left in the inventory.
                if (interact.stall.HasItemToSell)
                {
                    sellingItem = interact.stall.ItemToSell;
                    itemCount = interact.stall.quantity;
                    itemQuality = interact.stall.quality;
                    priceWidget.SetValue(interact.stall.setPrice);
                    box.AddToFilteredItems(sellingItem, itemCount, itemQuality);
                }
                // The placeholder with UniqueID -1 sits in the first cell, so selecting it makes
                // GetSelectedItem return -1, which Update treats as nothing for sale.
                box.currentCategoryList.Insert(0, new PickupableObject { UniqueID = -1 }); //hack for the sell nothing option
            }

            // Storage types need this for InitForUse, Update and Draw. This screen keeps the old
            // flat larder; the storage objects' own NewLarders are shown by the NewUI storage screen.
            RelevantStorage = GameStatePlayGame.saveData.PlayerData.larder ?? (GameStatePlayGame.saveData.PlayerData.larder = new Larder());
        }

        /// <summary>
        /// Refits the grid to the current on-screen rectangles and resets its cell spacing to 80 by
        /// 80.
        /// </summary>
        internal override void ResolutionChange()
        {
            box.AdjustItemBoxSize(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect);
            box.INVENTORY_ITEM_WIDTH_SPACE = 80;
            box.INVENTORY_ITEM_HEIGHT_SPACE = 80;
        }
      

        /// <summary>
        /// CommonUpdate runs first, and while the help screen is open no other input is handled.
        /// </summary>
        internal override void Update()
        {
            CommonUpdate();
            if (IsOnHelpScreen())
                return;

            // Closing is blocked during price entry; there the same exit input only leaves price
            // entry.
            if (!settingPrice)
            {
                if (buttonDownOnUI && (IsExitKeyPressed() || ((mouseOverCancel && GameStatePlayGame.IsPrimaryMouseButtonClicked()))))
                {
                    HandleEscape();
                }
            }
            if (sellingVariantActive)
            {
                if (!settingPrice)
                {
                    if (buttonDownOnUI)
                    {
                        // Because && binds tighter than ||, the accept mapping works anywhere,
                        // while a primary click counts only inside the item grid.
                        if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || GameStatePlayGame.IsPrimaryMouseButtonClicked() && (UIPositionManager.Gifting_ItemGridSize.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition)))
                        {
                            if (box.GetSelectedItem() != -1)
                            {
                                // Clicking the same item at the same rating adds one unit up to
                                // the maximum. For example, with 3 in the inventory and 2 already
                                // on the stall, each click raises itemCount until it reaches 5.
                                if (box.GetSelectedItem() == sellingItem && box.GetSelectedPickup().StarRating == itemQuality)
                                {
                                    if (CanSellMoreOfItem())
                                    {
                                        itemCount++;
                                        SoundManager.PlaySound("UITick");
                                    }
                                }
                                else
                                {
                                    // A different item or rating restarts the count at 1 and loads
                                    // that item's last price for this shop.
                                    sellingItem = box.GetSelectedItem();
                                    itemCount = 1;
                                    itemQuality = box.GetSelectedPickup().StarRating;
                                    AdjustPriceBasedOnSelectedItem(sellingItem);
                                    SoundManager.PlaySound("UITick");
                                }
                            }
                            else
                            {
                                sellingItem = -1;  //deselect, i.e.nothing for sale
                                SoundManager.PlaySound("UITick");
                            }

                        }
                    }

                    // The X button or a right click inside the grid fills the sale with everything
                    // available of the selected item and rating.
                    if (BaseGame.WasButtonPressed(Buttons.X) || GameStatePlayGame.IsSecondaryMouseButtonClicked() && (UIPositionManager.Gifting_ItemGridSize.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition)))
                    {  //autofill current selected
                        if (box.GetSelectedItem() == -1)
                        {
                            sellingItem = -1;  //deselect, i.e.nothing for sale
                            SoundManager.PlaySound("UITick");
                        }
                        else
                        {
                            // The remembered price is loaded only when the item changes, so
                            // switching to another rating of the same item keeps the current
                            // price.
                            if (box.GetSelectedItem() != sellingItem)
                            {
                                AdjustPriceBasedOnSelectedItem(box.GetSelectedItem());
                            }

                            // The sale fields are rewritten, and the sound played, only if
                            // something would change; pressing again at the maximum does nothing.
                            if (sellingItem != box.GetSelectedItem()
                           || itemQuality != box.GetSelectedPickup().StarRating
                           || itemCount != GetMaxSellingItemCount())
                            {
                                sellingItem = box.GetSelectedItem();
                                itemQuality = box.GetSelectedPickup().StarRating;
                                itemCount = GetMaxSellingItemCount();
                                SoundManager.PlaySound("switch");
                            }
                        }
                    }

                    // With an item chosen, this enters price entry. With nothing chosen, the stall
                    // is written with item -1 straight away and the screen closes, which empties
                    // the stall.
                    if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_ALT_USE) ||
                        mouseOverSetPrice && GameStatePlayGame.IsPrimaryMouseButtonClicked())
                    {
                        if (sellingItem != -1)
                        {
                            settingPrice = true;
                        }
                        else
                        {
                            if (interactableObject.stall != null)
                            {
                                interactableObject.stall.SetShopPlinth(sellingItem, itemCount, priceWidget.GetValue(), itemQuality);
                                SoundManager.PlaySound("switch");
                                Finished = true;
                            }
                        }
                    }
                }
                else
                {
                    // Cancelling here returns to item selection, not to the game.
                    if (IsExitKeyPressed() || (mouseOverCancel && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                    {
                        settingPrice = false;
                    }

                    // Commits the sale. The screen closes only when the object has a stall.
                    if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                    {
                        if (interactableObject.stall != null)
                        {
                            // The stand is overwritten with the full count, including units taken
                            // from its old stock. SetShopPlinth first gives that old stock back to
                            // the inventory, so the loop below removes the whole count from it.
                            interactableObject.stall.SetShopPlinth(sellingItem, itemCount, priceWidget.GetValue(), itemQuality);

                            //remove from items for sale
                            for (int i = 0; i < itemCount; i++)
                            {
                                // Example: stall held 2, inventory held 3 and itemCount is 5.
                                // SetShopPlinth returns the 2 so the inventory has 5, and this
                                // loop removes all 5.
                                GameStatePlayGame.player.Inventory.RemoveOneItemOfID(sellingItem, itemQuality);
                            }

                            // Records the price per item ID for this shop so
                            // AdjustPriceBasedOnSelectedItem can offer it next time. The entry is
                            // added first so the assignment below always has a key.
                            var shop = GameStatePlayGame.saveData.GetShopForHomeID(interactableObject.HomeID);
                            if (shop != null)
                            {
                                if (!shop.LastSetPrice.ContainsKey(sellingItem))
                                {
                                    shop.LastSetPrice.Add(sellingItem, 0);
                                }
                                shop.LastSetPrice[sellingItem] = priceWidget.GetValue();
                            }

                            SoundManager.PlaySound("switch");
                            Finished = true;
                        }
                    }
                    // The price widget takes input only in this phase. The return also skips
                    // box.Update, so the hidden grid cannot change its selection while the price
                    // is being set.
                    priceWidget.Update();
                    return;
                }
            }
            else
            {
                // Every non-selling target accepts through GiftAccept, by key or by a click inside
                // the grid.
                if (buttonDownOnUI)
                {
                    if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || GameStatePlayGame.IsPrimaryMouseButtonClicked() && (UIPositionManager.Gifting_ItemGridSize.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition)))
                    {
                        GiftAccept();
                    }
                }

                if (IsStorage())
                {
                    // Takes one unit from the highlighted or hovered larder stack, using a primary
                    // click or Y.
                    if(mouseOverLarderItem != -1)
                    {
                        if(GameStatePlayGame.IsPrimaryMouseButtonClicked() || BaseGame.WasButtonPressed(Buttons.Y))
                        {
                            TakeItemFromLarder();
                        }
                    }

                    // The shoulder buttons cycle the highlight with wrap-around. With 4 stacks, LB
                    // from 0 goes to 3 and RB from 3 goes back to 0.
                    if (BaseGame.WasButtonPressed(Buttons.LeftShoulder))
                    {
                        mouseOverLarderItem--;
                        if (mouseOverLarderItem < 0)
                        {
                            mouseOverLarderItem = RelevantStorage.stock.Count - 1;
                        }
                    }

                    if (BaseGame.WasButtonPressed(Buttons.RightShoulder))
                    {
                        mouseOverLarderItem++;
                        if (mouseOverLarderItem > RelevantStorage.stock.Count - 1)
                        {
                            mouseOverLarderItem = 0;
                        }
                    }
                }
            }
            // The grid updates last, after the mode-specific input, in every path that does not
            // return early.
            box.Update();
        }

        /// <summary>
        /// Virtual so a derived screen can change what closing does; by default it just finishes.
        /// </summary>
        protected virtual void HandleEscape()
        {
            Finished = true;
        }

        /// <summary>
        /// The grid is rebuilt because taking from the larder changes the inventory it lists. With
        /// a controller, the index is clamped to the last stack so the highlight stays on an item.
        /// For example, emptying stack 2 of 3 leaves the index at 1.
        /// </summary>
        private void TakeItemFromLarder()
        {
            RelevantStorage.TakeOneItem(mouseOverLarderItem);
            box.InitItemBox(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect, interactableObject.GetRelevantFilterForItems());

            if(BaseGame.LastUsedController && mouseOverLarderItem > RelevantStorage.stock.Count - 1)
            {
                mouseOverLarderItem = RelevantStorage.stock.Count - 1;
            }
        }

        /// <summary>
        /// True only when storage is set and the index falls inside the current stock list.
        /// </summary>
        private bool IsOverValidLarderItem()
        {
            return RelevantStorage != null && mouseOverLarderItem > -1 && mouseOverLarderItem < RelevantStorage.stock.Count; 
        }

        /// <summary>
        /// Uses the shop's remembered price for the item, or 1 if the item has none. If no shop
        /// matches the plinth's HomeID, the widget keeps its current value.
        /// </summary>
        private void AdjustPriceBasedOnSelectedItem(int itemID)
        {
            var shop = GameStatePlayGame.saveData.GetShopForHomeID(interactableObject.HomeID);
            if (shop != null)
            {
                if (shop.LastSetPrice.ContainsKey(itemID))
                {
                    priceWidget.SetValue(shop.LastSetPrice[itemID]);
                    return;
                }
                else
                {
                    priceWidget.SetValue(1);
                }
            }
        }

        private bool CanSellMoreOfItem()
        {
            return itemCount < GetMaxSellingItemCount();
        }

        /// <summary>
        /// The maximum is the inventory count at this rating, plus the stall's current quantity
        /// when the stall holds the same item at the same rating. Committing returns that old stock
        /// before removing the full count, so both are available. For example, 3 held plus 2 on the
        /// stall gives 5.
        /// </summary>
        private int GetMaxSellingItemCount()
        {
            int displayCases = 0;
            if(interactableObject.stall != null && interactableObject.stall.ItemToSell == sellingItem
                && interactableObject.stall.quality == itemQuality)
            {
                //include stock that's already for sale from this plinth
                displayCases = interactableObject.stall.quantity;
            }

            return GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(sellingItem, itemQuality) + displayCases;
        }

        /// <summary>
        /// Builds a fresh pickup of the selected item at the current rating and routes it to the
        /// active target. NPC and animal targets leave hasSucceeded true; storage and generic
        /// objects report their own result. One unit leaves the inventory only on success. Storage
        /// stays open and rebuilds its grid, while every other target closes the screen.
        /// </summary>
        protected virtual void GiftAccept()
        {
            if (box.GetSelectedItem() != -1)
            {
                if(CanAccept())
                {
                    PickupableObject newPlayerItem = LootManager.GetNewPickupableBasedOnID(box.GetSelectedItem(), box.GetCurrentStarRating());
                    bool hasSucceeded = true;
                    if (npcInteract != null)
                    {
                        npcInteract.ReactToGift(newPlayerItem, true);
                    }
                    else if (animalInteract != null)
                    {
                        if (box.GetSelectedItem() == NAMING_NUT)
                        {
                            // Giving the naming item starts a rename of the saved animal instead
                            // of feeding it. The item is still removed below.
                            GameStatePlayGame.player.PrepForNameChange(GameStatePlayGame.saveData.PlayerData.GetAnimal(animalInteract.UniqueID), true);
                        }
                        else
                        {
                            animalInteract.ReactToEating(newPlayerItem, true);
                        }
                    }
                    else if (IsStorage())
                    {
                        hasSucceeded = RelevantStorage.TryAdd(newPlayerItem);
                    }
                    else
                    {
                        hasSucceeded = interactableObject.ReactToItem(newPlayerItem);
                    }

                    if (hasSucceeded)
                    {
                        GameStatePlayGame.player.Inventory.RemoveOneItemOfID(box.GetSelectedItem(), box.GetCurrentStarRating());
                    }
                    if (IsStorage())
                    {
                        box.InitItemBox(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect, interactableObject.GetRelevantFilterForItems());
                        //carry on
                    }
                    else
                    {
                        Finished = true;
                    }
                }
              
            }
        }

        /// <summary>
        /// Draws in layers: storage backdrop, the selling slide-in, NPC likes and hates, the grid,
        /// the character or target box, hints, the preview panel, shoulder markers, the close hint
        /// and help. Later items draw on top of earlier ones.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            if (IsStorage())
            {
                Point contentPosition = new Point(BaseGame.GameWindowWidth / 2 + 30, 190);

                MonoProtoFramework.UI_Helpers.DrawCenteredSprite(game, 7490, contentPosition, Color.White);
            }

            if (!settingPrice)
            {
                // During the slide-in, the first frame draws the backdrop 400 pixels lower and
                // each frame after that 40 fewer. The early return hides everything else for those
                // frames; with the count of 10 set in Setup, that is ten frames.
                var size = UI_Helpers.DrawSpriteAndGetDrawnSize(game, 7584, new Point(300, 250) + new Point(0, boxPopupCount * 40));

                UI_Helpers.DrawPartialSprite(game, 7584, new Point(300, 250) + new Point(0, 400), new Rectangle(0, 200, -1, 200));
                if (boxPopupCount > 0)
                {
                    boxPopupCount--;
                    return;
                }
            }


            //draw npc box
            int spriteID = 6317;
            // Three like slots and three hate slots are always drawn. An icon fills a slot only
            // when the NPC's preset has that entry and the player has learned it, so unknown
            // preferences stay as empty frames.
            if (npcInteract != null)
            {
                game.DrawStyledString("Likes", new Vector2(265, 40), TextStyleEnum.DEFAULT_WHITE, TextAlignment.CENTER);
                MonoProtoFramework.UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, spriteID, new Point(200, 100));
                if (NPCInfoManager.GetLike(npcInteract.NPCInfoPreset, 0) != null)
                {
                    if (GameStatePlayGame.player.KnowsInfo(InfoType.LIKE_1, npcInteract.UniqueID))
                    {
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, NPCInfoManager.GetLike(npcInteract.NPCInfoPreset, 0).spriteIdx, new Point(200, 100));
                    }
                }
                MonoProtoFramework.UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, spriteID, new Point(290, 100));
                if (NPCInfoManager.GetLike(npcInteract.NPCInfoPreset, 1) != null)
                {
                    if (GameStatePlayGame.player.KnowsInfo(InfoType.LIKE_2, npcInteract.UniqueID))
                    {
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, NPCInfoManager.GetLike(npcInteract.NPCInfoPreset, 1).spriteIdx, new Point(290, 100));
                    }
                }
                MonoProtoFramework.UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, spriteID, new Point(380, 100));
                if (NPCInfoManager.GetLike(npcInteract.NPCInfoPreset, 2) != null)
                {
                    if (GameStatePlayGame.player.KnowsInfo(InfoType.LIKE_3, npcInteract.UniqueID))
                    {
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, NPCInfoManager.GetLike(npcInteract.NPCInfoPreset, 2).spriteIdx, new Point(380, 100));
                    }
                }
                game.DrawStyledString("Hates", new Vector2(985, 40), TextStyleEnum.DEFAULT_WHITE, TextAlignment.CENTER);
                MonoProtoFramework.UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, spriteID, new Point(920, 100));
                if (NPCInfoManager.GetHate(npcInteract.NPCInfoPreset, 0) != null)
                {
                    if (GameStatePlayGame.player.KnowsInfo(InfoType.HATE_1, npcInteract.UniqueID))
                    {
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, NPCInfoManager.GetHate(npcInteract.NPCInfoPreset, 0).spriteIdx, new Point(920, 100));
                    }
                }
                MonoProtoFramework.UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, spriteID, new Point(1010, 100));
                if (NPCInfoManager.GetHate(npcInteract.NPCInfoPreset, 1) != null)
                {
                    if (GameStatePlayGame.player.KnowsInfo(InfoType.HATE_2, npcInteract.UniqueID))
                    {
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, NPCInfoManager.GetHate(npcInteract.NPCInfoPreset, 1).spriteIdx, new Point(1010, 100));
                    }
                }
                MonoProtoFramework.UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, spriteID, new Point(1100, 100));
                if (NPCInfoManager.GetHate(npcInteract.NPCInfoPreset, 2) != null)
                {
                    if (GameStatePlayGame.player.KnowsInfo(InfoType.HATE_3, npcInteract.UniqueID))
                    {
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, NPCInfoManager.GetHate(npcInteract.NPCInfoPreset, 2).spriteIdx, new Point(1100, 100));
                    }
                }
            }

            // The grid is hidden while a price is being entered.
            if (!settingPrice)
            {
                box.Draw(game);
            }

            if (DrawCharacter)
            {
                DrawCharacterBox(game);
            }

            // The selling variant draws its own hints. Other targets show the accept hint only
            // when CanAccept passes, and its label comes from text.
            if (sellingVariantActive)
            {
                DrawSellingVariant(game);
            }
            else if (CanAccept() && !OverrideControlPrompts)
            {
                UIPositionManager.Gifting_AHint.Text = text;
                mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Gifting_AHint, MappingLookup.UI_ACCEPT); //need to put this here - before A indicator, so that click detection works

                if(BaseGame.LastUsedController && IsStorage())
                {
                    UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Gifting_AHint, MappingLookup.UI_ACCEPT);
                }
            }

            // The Y hint appears only while a real larder stack is under the cursor or highlight.
            if(IsOverValidLarderItem())
            {
                UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Gifting_YHint, MappingLookup.GAME_ALT_USE);
            }

            // The preview panel is used only for the two apothecary storage types. It is created
            // once on first need and reused. It shows the hovered larder stack if there is one,
            // otherwise the grid selection.
            if (ShowInfoPanel())
            {
                if (itemPreviewPanel == null)
                {
                    itemPreviewPanel = new UIItemPreviewPanel(null, new Point(20, 100), null, UIItemPreviewPanel.Modes.Generic)
                    {
                        HAlign = UIElementBase.HAligns.LEFT,
                        VAlign = UIElementBase.VAligns.TOP
                    };
                }

                if (IsOverValidLarderItem())
                {
                    itemPreviewPanel.SetObject(RelevantStorage.stock[mouseOverLarderItem].GetLookupItem());
                }
                else
                {
                    itemPreviewPanel.SetObject(box.GetSelectedPickup());
                }

                itemPreviewPanel.UpdatePosition();
                itemPreviewPanel.Update(game);
                itemPreviewPanel.Draw(game);
            }

            // The LB and RB markers appear only with a controller and a non-empty larder, matching
            // the cycling in Update.
            if (BaseGame.LastUsedController && IsStorage() && RelevantStorage.stock.Count > 0)
            {
                MonoProtoFramework.UI_Helpers.DrawMiniBox(game, "LB", new Point(5, 30), false);
                MonoProtoFramework.UI_Helpers.DrawMiniBox(game, "RB", new Point(BaseGame.GameWindowWidth - 100, 30), false);
            }

            // The close hint's label follows the phase, and drawing it refreshes mouseOverCancel
            // for Update.
            if (!OverrideControlPrompts)
            {
                UIPositionManager.Gifting_BHint.Text = settingPrice ? "Cancel sale" : "Close";
                mouseOverCancel = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Gifting_BHint, MappingLookup.UI_CANCEL);
            }

            DrawHelp(game);
        }

        /// <summary>
        /// True only for the two apothecary storage types; the pantry gets no preview panel.
        /// </summary>
        private bool ShowInfoPanel()
        {
            return interactableObject != null && (interactableObject.type == InteractType.ApothCabinet ||
                interactableObject.type == InteractType.ApothMatStorage);
        }

        /// <summary>
        /// Fails with no selection, and on a farm plot when the plot's growable cannot plant the
        /// selected item. Every other selected item passes.
        /// </summary>
        private bool CanAccept()
        {
            if (box.GetSelectedItem() == -1)
            {
                return false; 
            }
            if (interactableObject != null && interactableObject.type == InteractType.FarmableArea &&
                !interactableObject.growable.CanPlantThis(box.GetSelectedItem()))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// With a controller, the hints are fixed sprites plus text with no hover test. With a
        /// mouse, DrawControlIndicatorIsMouseOver both draws the hint and reports hover into
        /// mouseOverSetPrice.
        /// </summary>
        private void DrawSellingVariant(BaseGame game)
        {
            int prevYBoxSize = 0;
            if (!settingPrice)
            {
                if (sellingItem != -1)
                {
                    if (BaseGame.LastUsedController)
                    {
                        UI_Helpers.DrawSpriteAndGetDrawnSize(game, UI_SpecificHelp.OLD_Y_CONTROLHINT, UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition);
                        game.DrawString("Set Sell Price", new Vector2(UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition.X + 60,
                            UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition.Y + 16), Color.Black);
                    }
                    else
                    {
                        // Inside this branch LastUsedController is false, so the label is the
                        // keyboard key bound to GAME_ALT_USE.
                        mouseOverSetPrice = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "Y" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_ALT_USE].mappedkey.ToString(), "Set Sell Price", UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition);
                    }
                }
                else
                {
                    if (BaseGame.LastUsedController)
                    {
                        UI_Helpers.DrawSpriteAndGetDrawnSize(game, UI_SpecificHelp.OLD_Y_CONTROLHINT, UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition);
                        game.DrawString("Confirm No Item For Sale", new Vector2(UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition.X + 60,
                            UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition.Y + 16), Color.Black);
                    }
                    else
                    {
                        mouseOverSetPrice = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "Y" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_ALT_USE].mappedkey.ToString(), "Confirm No Item For Sale", UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition);
                    }
                }

                // The add hints appear only for a controller or when the mouse is over the grid,
                // which is the same area Update accepts clicks in.
                if (BaseGame.LastUsedController || UIPositionManager.Gifting_ItemGridSize.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    if (BaseGame.LastUsedController)
                    {
                        UI_Helpers.DrawSpriteAndGetDrawnSize(game, UI_SpecificHelp.OLD_A_CONTROLHINT, UIPositionManager.SellingBox_Add1ControlTip.OnScreenPosition);
                        game.DrawString("Add one", new Vector2(UIPositionManager.SellingBox_Add1ControlTip.OnScreenPosition.X+ 60,
                            UIPositionManager.SellingBox_Add1ControlTip.OnScreenPosition.Y+16), Color.Black);
                    }
                    else
                    {
                        // The width of the Add 1 indicator is kept and passed into the Add all
                        // indicator call below.
                        prevYBoxSize = UI_Helpers.DrawControlIndicator(game, BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetMouseSprite(MouseAction.LEFT)),
                                                                       "Add 1 to box", UIPositionManager.SellingBox_Add1ControlTip.OnScreenPosition).Width;
                    }

                    if (BaseGame.LastUsedController)
                    {
                        UI_Helpers.DrawSpriteAndGetDrawnSize(game, UI_SpecificHelp.OLD_X_CONTROLHINT, UIPositionManager.SellingBox_AddAllControlTip.OnScreenPosition);
                        game.DrawString("Add all", new Vector2(UIPositionManager.SellingBox_AddAllControlTip.OnScreenPosition.X + 60,
                            UIPositionManager.SellingBox_AddAllControlTip.OnScreenPosition.Y + 16), Color.Black);
                    }
                    else
                    {
                        UI_Helpers.DrawControlIndicator(game, BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetMouseSprite(MouseAction.RIGHT)),
                                                        "Add all", UIPositionManager.SellingBox_AddAllControlTip.OnScreenPosition, false, prevYBoxSize);
                    }
                }
            }
            else //selling variant SETTING PRICE
            {
                // In price entry, drawing the accept hint refreshes mouseOverAccept, which Update
                // uses to commit the sale.
                mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.GiftSellingItemSetItem, MappingLookup.UI_ACCEPT);
                // Debug overlay: the reputation that Editor_PriceSatisfaction gives for the
                // current price against the item's cost and rating, using a fresh ShopStat.
                if (GameStatePlayGame.DrawShopperDebug)
                {
                    int testRepState = Editor_PriceSatisfaction.GetReputationForPrice(LootManager.FullItemLookup[box.GetSelectedItem()].GetCost(), priceWidget.GetValue(), box.GetSelectedPickup().StarRating, new ShopStat(), 0, false);
                    game.DrawString(testRepState + " rep", new Vector2(300, 50), Color.Black);
                }
            }
        }

        /// <summary>
        /// Virtual so a derived screen can place the character box elsewhere.
        /// </summary>
        protected virtual UIElementRectangleSetting characterBox
        {
            get
            {
                return UIPositionManager.Gifting_CharacterBox;
            }
        }

        /// <summary>
        /// Storage draws its own stock grid and returns. Every other target gets a tile box, then
        /// an NPC or animal portrait, a sale summary, or the farm plot view.
        /// </summary>
        private void DrawCharacterBox(BaseGame game)
        {
            if (IsStorage())
            {
                //Fridge box
                UI_Helpers.DrawSprite(game, 7489, new Point(430, 268), Color.White);
                // With a mouse the index is cleared every frame, then set again only if a slot is
                // hovered. A larder item therefore stays selected only while the pointer is over
                // it.
                if(!BaseGame.LastUsedController)
                {   //reset
                    mouseOverLarderItem = -1;
                }

                // Slots sit 80 pixels apart starting at x 486 and y 50. After index 4, the row
                // wraps back to x 486 and moves 102 pixels down. For example, i 4 is drawn at x
                // 806 and i 5 at x 486, y 152. The wrap happens only at index 4, so every later
                // item continues along the second row.
                int X_OFFSET = 80;
                int XMODIFIER = 486;
                Point largerPosition = new Point(XMODIFIER, 50);
                for (int i = 0; i < RelevantStorage.stock.Count; i++)
                {
                    if(UI_Helpers.DrawSpriteIsMouseOver(game, 6317, largerPosition-new Point(16)) &&
                        !BaseGame.LastUsedController)
                    {
                        mouseOverLarderItem = i;
                    }
                    if(mouseOverLarderItem == i)
                    {
                        UI_Helpers.DrawItemSelectHighlight(game, largerPosition + new Point(21), new Point(42), true, 3426);
                    }
                    UI_Helpers.DrawExpandedSprite(game, RelevantStorage.stock[i].GetItemSprite(), largerPosition);
                    // Single units show no count label; every other count is drawn as x followed
                    // by the number.
                    if (RelevantStorage.stock[i].Count != 1)
                    {
                        game.DrawStyledString("x"+RelevantStorage.stock[i].Count, new Vector2(largerPosition.X + 20,
                           largerPosition.Y + 60), TextStyleEnum.SMALL_SHADOW, TextAlignment.CENTER);
                    }

                    largerPosition.X += X_OFFSET;
                    if(i == 4)
                    {
                        largerPosition.X = XMODIFIER;
                        largerPosition.Y += 102;
                    }
                }
                return;
            }

            // Light green is the normal frame; the selling variant switches to the paper source
            // before drawing.
            var tilebox = new UI_TileBox(characterBox.OnScreenRect, GameStatePlayGame.LightGreenTileBoxSource);

            if (!sellingVariantActive)
            {
                tilebox.Draw(game);
            }
            else
            {
                tilebox.SetSource(GameStatePlayGame.PaperTileBoxSource);
                tilebox.Draw(game);
            }

            if (npcInteract != null)
            {
                UI_Helpers.DrawCenteredMiniBox(game, npcInteract.Name, new Point(characterBox.OnScreenRect.Center.X, characterBox.OnScreenRect.Location.Y + 10), false);
                // The entity is drawn in a rectangle of its own size, centred on the box centre.
                npcInteract.AnimComp.EditorDraw(game, new Rectangle(characterBox.OnScreenRect.Center - (npcInteract.moveComp.Location.Size / new Point(2)), npcInteract.moveComp.Location.Size), npcInteract.UniqueID);
                UI_Helpers.DrawCenteredMiniBox(game, npcInteract.Opinion.GetFriendshipRatingContext(), new Point(characterBox.OnScreenRect.Center.X, characterBox.OnScreenRect.Bottom), false);
            }
            else if (animalInteract != null)
            {
                UI_Helpers.DrawCenteredMiniBox(game, animalInteract.Name, new Point(characterBox.OnScreenRect.Center.X, characterBox.OnScreenRect.Location.Y + 10), false);
                animalInteract.AnimComp.EditorDraw(game, new Rectangle(characterBox.OnScreenRect.Center - (animalInteract.moveComp.Location.Size / new Point(2)), animalInteract.moveComp.Location.Size), animalInteract.UniqueID);
                UI_Helpers.DrawCenteredMiniBox(game, animalInteract.Opinion.GetFriendshipRatingContext(), new Point(characterBox.OnScreenRect.Center.X, characterBox.OnScreenRect.Bottom), false);
            }
            else if(sellingVariantActive)
            {
                // The sale summary shows only once an item is chosen. Stars are drawn from 5 down
                // to 1, 30 pixels apart, and filled while itemQuality is at least i, so quality 3
                // fills stars 1 to 3 and leaves 4 and 5 empty.
                if(sellingItem != -1)
                {
                    game.DrawStyledString(LootManager.FullItemLookup[sellingItem].Name, UIPositionManager.Gifting_SellItemName.OnScreenPosition.ToVector2(), TextStyleEnum.DEFAULT_WHITE, TextAlignment.CENTER);
                    for (int i = 5; i >= 1; i--)
                    {
                        UI_Helpers.DrawSprite(game, itemQuality >= i ? 4162 : 4163,
                            new Point(UIPositionManager.Gifting_StarRating.OnScreenPosition.X + i * 30, UIPositionManager.Gifting_StarRating.OnScreenPosition.Y));
                    }
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[sellingItem].spriteIdx, UIPositionManager.Gifting_SellItem.OnScreenPosition);
                    game.DrawStyledString("x " + itemCount, UIPositionManager.Gifting_QuantityString.OnScreenPosition.ToVector2(), TextStyleEnum.DEFAULT_WHITE, TextAlignment.CENTER);
                    UI_Helpers.DrawSprite(game, 6568, UIPositionManager.Gifting_PriceBox.OnScreenRect.Location, Color.White);
                    priceWidget.Draw(game, UIPositionManager.Gifting_PriceString.OnScreenPosition, settingPrice);
                }
            }
            else if (interactableObject.type == InteractType.FarmableArea)
            {
                UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, 38598, tilebox.Location.Center);

                if(box.GetSelectedItem() != -1 &&
                    !interactableObject.growable.CanPlantThis(box.GetSelectedItem()))
                {
                    MonoProtoFramework.UI_Helpers.DrawCenteredMiniBox(game, "Out of season",
                       new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 50), false, TextStyleEnum.LARDER_NAME_SCALE);
                }
            }
           

        }
    }
}
