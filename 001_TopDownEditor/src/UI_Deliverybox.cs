/*
 * Drives a delivery screen where the player hands inventory items to the NPCs living in the
 * interacted object's house. InitForUse refreshes the house's residents. RefreshItems then
 * rebuilds the item grid and the shared npclist, which Update, Draw and GiftOneItem all index
 * through npcIdx. GiftAccept stages an item, star rating and count, and GiftItem delivers that
 * count one unit at a time, rebuilding the grid after each unit. Draw also feeds state back to
 * Update: it sets mouseOverGift and can move npcIdx to the hovered NPC.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    class UI_Deliverybox : UI_Gifting
    {
        /// <summary>
        /// Index into npclist of the selected NPC. Update wraps it in both directions, and it can
        /// become -1 when npclist is empty.
        /// </summary>
        int npcIdx = 0;
        /// <summary>
        /// Set by Draw each frame when the mouse is over the Confirm indicator, and read by the
        /// next Update so that a primary click counts as confirming.
        /// </summary>
        bool mouseOverGift = false;
        List<ScriptSim_NPC> npclist = new List<ScriptSim_NPC>();
        /// <summary>
        /// ToSell is the staged item ID, with -1 meaning nothing is staged; itemRating is its star
        /// rating and itemCount is how many units to deliver.
        /// </summary>
        int ToSell = -1, itemRating = 1, itemCount = 1;

        public UI_Deliverybox(PlayerEntity parent) : base(parent)
        {
        }

        public override bool InitForUse()
        {
            // Captures the object from the parent player before the HomeID lookups below use it.
            this.interactableObject = _parent.ObjToInteract;

            // Residents are refreshed first so that RefreshItems, through GetListOfPeopleForHouse,
            // reads the current ActiveNPCS.
            if (GameStatePlayGame.monumentManagement.Houses.ContainsKey(interactableObject.HomeID))
            {
                GameStatePlayGame.monumentManagement.Houses[interactableObject.HomeID].RefreshNPCs(interactableObject.HomeID);
            }

            this.box.ShowRatings = true;

            npcIdx = 0;
            ResetItemInfo();
            RefreshItems();

            // Setup is evaluated only when the base initialisation succeeds, because &&
            // short-circuits.
            return base.InitForUse() && Setup();
        }

        /// <summary>
        /// Fails only for a house known to monumentManagement that has no active NPCs; an object
        /// without a home (-1) or with an unknown ID passes.
        /// </summary>
        internal bool Setup()
        {
            return interactableObject.HomeID == -1 || !GameStatePlayGame.monumentManagement.Houses.ContainsKey(interactableObject.HomeID) ||
                GameStatePlayGame.monumentManagement.Houses[interactableObject.HomeID].ActiveNPCS.Count > 0;
        }

        public override string ErrorTitle
        {
            get
            {
                // Same condition under which Setup fails, so the empty-house text appears exactly
                // when that check rejects; in every other case the base error text applies.
                if (interactableObject.HomeID != -1 && GameStatePlayGame.monumentManagement.Houses.ContainsKey(interactableObject.HomeID) &&
                    GameStatePlayGame.monumentManagement.Houses[interactableObject.HomeID].ActiveNPCS.Count == 0)
                {
                    return "Empty";
                }

                return base.ErrorTitle;
            }
        }

        public override string ErrorMessage
        {
            get
            {
                if (interactableObject.HomeID != -1 && GameStatePlayGame.monumentManagement.Houses.ContainsKey(interactableObject.HomeID) &&
                    GameStatePlayGame.monumentManagement.Houses[interactableObject.HomeID].ActiveNPCS.Count == 0)
                {
                    return "No one currently lives here";
                }

                return base.ErrorMessage;
            }
        }

        /// <summary>
        /// Clears the staged delivery. itemRating becomes 0 here, while GiftAccept uses -1 to force
        /// its rating to be read again.
        /// </summary>
        void ResetItemInfo()
        {
            ToSell = -1;
            itemRating = 0;
            itemCount = 1;
        }

        void RefreshItems()
        {
            // Called after every delivery and after DebugAdd, so the grid is rebuilt from the
            // changed inventory.
            box.InitItemBox(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect, FilterForItems.TO_GIFT);
            // Also refreshes npclist as a side effect, because GetListOfPeopleForHouse refills
            // that shared list before returning it.
            box.SetupForAwaitingItem(GetListOfPeopleForHouse());
        }

        List<ScriptSim_NPC> GetListOfPeopleForHouse()
        {
            // The same list instance is refilled and returned, so anything holding npclist sees
            // the new contents.
            npclist.Clear();
            if (interactableObject.HomeID != -1 && GameStatePlayGame.monumentManagement.Houses.ContainsKey(interactableObject.HomeID))
            {
                for (int i = 0; i < GameStatePlayGame.monumentManagement.Houses[interactableObject.HomeID].ActiveNPCS.Count; i++)
                {
                    // Resident IDs are resolved through the permanent sim table; the 'as' cast
                    // yields a null entry for any sim that is not a ScriptSim_NPC.
                    npclist.Add(SimManager.PermanentSimLookup[GameStatePlayGame.monumentManagement.Houses[interactableObject.HomeID].ActiveNPCS[i]] as ScriptSim_NPC);
                }
            }

            return npclist;
        }

        protected override void HandleEscape()
        {
            // The first escape only abandons a staged item; a second escape, with nothing staged,
            // reaches the base handling.
            if (ToSell != -1)
            {
                ResetItemInfo();
                return;
            }

            base.HandleEscape();
        }

        internal override void Update()
        {
            base.Update();

            // Confirm comes either from the alternate-use binding or from a click while the
            // previous Draw found the mouse over the Confirm indicator.
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_ALT_USE) ||
                (mouseOverGift && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                GiftItem();
            }

            //Cycle NPCS left and right
            if (BaseGame.WasButtonPressed(Buttons.RightShoulder) || (!BaseGame.IsShiftDown() && BaseGame.WasKeyPressed(Keys.Tab)))
            {
                // Stepping forward past the end wraps to 0; on an empty list it also lands on 0.
                npcIdx++;
                
                if (npcIdx >= npclist.Count)
                {
                    npcIdx = 0;
                }
            }
            if (BaseGame.WasButtonPressed(Buttons.LeftShoulder) || (BaseGame.IsShiftDown() && BaseGame.WasKeyPressed(Keys.Tab)))
            {
                // Stepping backward wraps to the last index; with an empty list this gives -1,
                // which GiftOneItem and Draw both check for.
                npcIdx--;
                
                if (npcIdx < 0)
                {
                    npcIdx = npclist.Count - 1;
                }
            }
        }

        /// <summary>
        /// Grants the selected grid item to the player at its current star rating, then rebuilds
        /// the grid so it shows.
        /// </summary>
        internal override void DebugAdd()
        {
            if (box.IsValidSelection)
            {
                GameStatePlayGame.player.TakePickup(LootManager.GetNewPickupableBasedOnID(box.GetSelectedItem(), box.GetCurrentStarRating()), false, false);
                RefreshItems();
            }
        }

        protected override void GiftAccept()
        {
            // Selecting a different item restarts staging, and itemRating -1 makes the rating
            // check below take its reset branch.
            if (ToSell != box.GetSelectedItem())
            {
                ToSell = box.GetSelectedItem();
                itemCount = 1;
                itemRating = -1;
            }

            // Repeated accepts on the same item and rating add one unit per call, capped at the
            // player's count at that rating. For example, with 3 held, successive accepts give 1,
            // 2, 3, 3. Changing the rating resets the count to 1.
            if (ToSell != -1)
            {
                if (itemRating != box.GetCurrentStarRating())
                {
                    itemRating = box.GetCurrentStarRating();
                    itemCount = 1;
                }
                else
                {
                    if (itemCount < _parent.Inventory.GetItemIDCountAtRating(ToSell, itemRating))
                    {
                        itemCount++;
                    }
                }
            }
        }

        protected void GiftItem()
        {
            if (ToSell == -1)
            {
                return;
            }

            // Each pass delivers a single unit, so the recipient is chosen again for every unit
            // and the grid is rebuilt between them.
            for (int i = 0; i < itemCount; i++)
            {
                GiftOneItem();
            }
            
            // itemRating and itemCount are left as they were; only ToSell marks whether something
            // is staged.
            ToSell = -1;
        }

        private void GiftOneItem()
        {
            // The first NPC in npclist that is waiting for the item wins regardless of selection;
            // the selected NPC is used only when nobody is waiting.
            int preferred = npcIdx;
            for (int i = 0; i < npclist.Count; i++)
            {
                if (npclist[i].WaitingForItem(ToSell))
                {
                    preferred = i;
                    break;
                }
            }
            
            // Covers an empty list and the -1 index that backward cycling gives on one; nothing
            // leaves the inventory unless a recipient exists.
            if (preferred < npclist.Count && preferred != -1 && npclist.Count > 0)
            {
                // The NPC reacts to a pickup built from the item ID alone, while one unit at the
                // staged rating is removed from the player's inventory.
                npclist[preferred].ReactToGift(LootManager.GetNewPickupableBasedOnID(ToSell), false);
                GameStatePlayGame.player.Inventory.RemoveOneItemOfID(ToSell, itemRating);
                GameStatePlayGame.player.ptm.Update(GameStatePlayGame.player.eventsController);
                RefreshItems();
            }
        }

        internal override void ResolutionChange()
        {
            box.AdjustItemBoxSize(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect);
            box.INVENTORY_ITEM_WIDTH_SPACE = 80;
            box.INVENTORY_ITEM_HEIGHT_SPACE = 80;
        }

        internal override void Draw(BaseGame game)
        {
            base.Draw(game);

            // The NPC panel is rebuilt on every frame from the current layout rectangle.
            UI_TileBox npcBox = new UI_TileBox(UIPositionManager.Delivery_NPCBox.OnScreenRect, GameStatePlayGame.LightGreenTileBoxSource);
            npcBox.Draw(game);

            // Portraits start at x 10 and advance 64 pixels each while being 128 wide, so
            // neighbours overlap; npcY is shared by the house title and the portrait row.
            int x = 10;
            int npcY = 30;
            bool foundWantedItem = false;
            int mouseOverNPC = -1;
            if (GameStatePlayGame.Overview.HomeLookup.ContainsKey(interactableObject.HomeID))
            {
                game.DrawStyledString(GameStatePlayGame.Overview.HomeLookup[interactableObject.HomeID].Name, new Vector2(npcBox.Location.Center.X, npcY), TextStyleEnum.MiniInfoBold, TextAlignment.Center_Center);
            }
            //Draw the NPC box
            for (int i = 0; i < npclist.Count; i++)
            {
                Rectangle npcRect = new Rectangle(x, npcY, 128, 128);
                // Full colour marks the selected NPC or, until one is found this frame, an NPC
                // waiting for the selected grid item; all other NPCs are drawn at half strength.
                Color clr = (i == npcIdx || (!foundWantedItem && npclist[i].WaitingForItem(box.GetSelectedItem())) ? Color.White : Color.White * 0.5f);
                
                // Sprite width picks the draw path. Narrower sprites are centred in the 128-wide
                // slot; for example, width 96 gives an x offset of 64 - 48 = 16 and a 4-pixel
                // drop.
                if (npclist[i].moveComp.Location.Width >= 128)
                {
                    npclist[i].AnimComp.DrawIdlePartial(game, npcRect, Color.White, 60);
                }
                else if (npclist[i].moveComp.Location.Width == 96)
                {
                    npclist[i].AnimComp.DrawIdlePartial(game, new Rectangle(npcRect.Location.X + 64 - npclist[i].moveComp.Location.Width/2, npcRect.Location.Y + 4, 96, 96), clr, 60);
                }
                else if (npclist[i].moveComp.Location.Width == 64)
                {
                    npclist[i].AnimComp.EditorDraw(game, new Rectangle(npcRect.Location.X + 64 - npclist[i].moveComp.Location.Width / 2, npcRect.Location.Y + 4, npclist[i].moveComp.Location.Width, npclist[i].moveComp.Location.Height), npclist[i].UniqueID);
                }
                else
                {
                    npclist[i].AnimComp.DrawIdlePartial(game, new Rectangle(npcRect.Location.X + 64 - npclist[i].moveComp.Location.Width/2, npcRect.Location.Y + 4, npclist[i].moveComp.Location.Width, npclist[i].moveComp.Location.Height), Color.White, 60);
                }

                // Later NPCs overwrite earlier ones, so where rectangles overlap the last hovered
                // NPC is kept.
                if (npcRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    mouseOverNPC = i;
                }

                // Only the first NPC waiting for the selected item gets its request and
                // wanted-item progress drawn.
                if (!foundWantedItem && npclist[i].WaitingForItem(box.GetSelectedItem()))
                {
                    game.DrawStyledString(npclist[i].Name + " - " + npclist[i].GetShortTextForItemWanted(box.GetSelectedItem()), new Vector2(50, 140), TextStyleEnum.MiniInfoBold, TextAlignment.Left_Top);
                    foundWantedItem = true;

                    var itemsWanted = npclist[i].GetItemsWantedList();
                    for(int j = 0; j < itemsWanted.Count; j++)
                    {
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[itemsWanted[j].UID].spriteIdx, new Point(80 + j * 68, 190));
                        if (itemsWanted[j].UID == ToSell)
                        {
                            // For the staged item, the pending itemCount is included in the
                            // progress text, which is drawn in the larger style.
                            game.DrawStyledString(itemsWanted[j].Given + itemCount  + "/" + itemsWanted[j].Count, new Vector2(58 + j * 68, 212), TextStyleEnum.HugeInfo, TextAlignment.Left_Top);
                        }
                        else
                        {
                            game.DrawStyledString(itemsWanted[j].Given + "/" + itemsWanted[j].Count, new Vector2(58 + j * 68, 212), TextStyleEnum.MiniInfoBold, TextAlignment.Left_Top);
                        }
                    }
                }
                x += 64;
            }

            // The hovered name is drawn at the same spot that the selected NPC's name uses further
            // down.
            if (mouseOverNPC != -1)
            {
                game.DrawStyledString(npclist[mouseOverNPC].Name, new Vector2(50, 110), TextStyleEnum.MiniInfoBold, TextAlignment.Left_Top);
            }

            // Reset every frame so that a stale hover cannot confirm once nothing is staged; only
            // the mouse branch below sets it again.
            this.mouseOverGift = false;
            if (ToSell != -1)
            {
                game.DrawStyledString(LootManager.FullItemLookup[ToSell].Name + " x " + itemCount, UIPositionManager.Delivery_SellItemName.OnScreenPosition.ToVector2(), TextStyleEnum.MiniInfoBold, TextAlignment.Center_Center);
                //Draw the item they have selected
                for (int i = (5); i >= 1; i--)
                {
                    int star = itemRating >= i ? 4162 : 4163;
                    UI_Helpers.DrawSprite(game, star, new Point(UIPositionManager.Delivery_StarRating.OnScreenPosition.X + i * 30,
                        UIPositionManager.Delivery_StarRating.OnScreenPosition.Y));
                }

                UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[ToSell].spriteIdx, UIPositionManager.Delivery_SellItem.OnScreenPosition);

                //Draw text that you're going to gift
                if (BaseGame.LastUsedController)
                {
                    UI_Helpers.DrawSpriteAndGetDrawnSize(game, UI_SpecificHelp.OLD_Y_CONTROLHINT, UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition);
                    game.DrawString("Confirm", new Vector2(UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition.X + 60, UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition.Y + 16), Color.Black);
                }
                else
                {
                    mouseOverGift = UI_Helpers.DrawControlIndicatorIsMouseOver(game, GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_ALT_USE].mappedkey.ToString(), "Confirm", UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition);
                }

                // When nobody wants the selected item, the hovered NPC becomes the selection, and
                // GiftOneItem then falls back to it.
                if (!foundWantedItem)
                {
                    if (mouseOverNPC != -1)
                    {
                        // Hovering overrides the cycled selection here. The highlight below sits
                        // at x 10 + 64 + npcIdx * 64, for example 202 for npcIdx 2.
                        npcIdx = mouseOverNPC;
                    }
                    //Need to draw this after need to avoid overlapping boxes issues
                    UI_Helpers.DrawItemSelectHighlight(game, new Point(10 + 64 + (npcIdx * (64)), npcY + 40),
                        new Point(40, 40), true, 3426);
                    // Covers an empty list and the -1 index from backward cycling.
                    if (npclist.Count > npcIdx && npcIdx != -1)
                    {
                        game.DrawStyledString(npclist[npcIdx].Name, new Vector2(50, 110), TextStyleEnum.MiniInfoBold, TextAlignment.Left_Top);
                    }
                }

            }
        }
    }
}
