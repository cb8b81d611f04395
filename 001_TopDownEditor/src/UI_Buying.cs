/*
 * A shop screen where the player spends brass on items from an NPC's selling list. Setup must run
 * first. It finds the shop tied to the NPC's home, and unless the player owns that shop it fills
 * the NPC's selling list from it, then keeps the list the NPC returns. Draw lays the items out in
 * a grid and, as a side effect, records which cell is under the mouse and how many cells fit on
 * the first row; Update and the up/down handlers read these values on the next frame. Update
 * either closes the screen or calls ConfirmPurchase, which pays for the item, hands it over, uses
 * up shop stock and removes sold-out entries.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System.Collections.Generic;

namespace TopDownEditor
{

    public class UI_Buying : UI_ScreenBase
    {
        /// <summary>
        /// The NPC given to Setup: its selling list supplies the items, and its animation is drawn
        /// in the portrait.
        /// </summary>
        ScriptSim_NPC npcInteract;

        public string text = "Gift";

        /// <summary>
        /// Shop of the NPC's home, or null when there is none or when the player owns it; stock is
        /// consumed on purchase only while this is non-null.
        /// </summary>
        private Shop shop;
        bool mouseOverAccept;
        /// <summary>
        /// Set by Draw from the cancel hint and read by Update on the following frame, so a click
        /// there closes the screen.
        /// </summary>
        bool mouseOverCancel;

        List<PickupableObject> sellinglist;

        /// <summary>
        /// Index of the selected entry in sellinglist; it becomes -1 when the last remaining item
        /// sells out, and IsValidSelection rejects that value.
        /// </summary>
        int highlight;
        int mouseOverItem = -1; //used to track mouse over cells.
        /// <summary>
        /// Cells in the first row as measured by the last Draw; -1 means no row has wrapped, so up
        /// and down do nothing. If the third cell's advance reaches the right edge, this becomes 3.
        /// </summary>
        int itemsPerRow = -1;

        protected virtual UIElementRectangleSetting characterBox { get { return UIPositionManager.Gifting_CharacterBox; } }

        public UI_Buying(PlayerEntity parent) : base(parent)
        {
            UsesButtonSlots = false;
        }

        public override string ErrorTitle
        {
            get
            {
                return "Not enough brass";
            }
        }

        public override string ErrorMessage
        {
            get
            {
                return "You can't afford any items";
            }
        }

        /// <summary>
        /// Binds the d-pad, the stick and the mapped UI directions to the same four handlers under
        /// the UI_GENERIC id, so any of them moves the highlight.
        /// </summary>
        private void InitKeys()
        {
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.UI_GENERIC, Buttons.DPadDown, KeyBindingType.JUST_DOWN), PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.UI_GENERIC, Buttons.DPadUp, KeyBindingType.JUST_DOWN), PressUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.UI_GENERIC, Buttons.DPadLeft, KeyBindingType.JUST_DOWN), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.UI_GENERIC, Buttons.DPadRight, KeyBindingType.JUST_DOWN), PressRight);


            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.UI_GENERIC, StickDirection.DOWN, KeyBindingType.JUST_DOWN), PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.UI_GENERIC, StickDirection.UP, KeyBindingType.JUST_DOWN), PressUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.UI_GENERIC, StickDirection.LEFT, KeyBindingType.JUST_DOWN), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.UI_GENERIC, StickDirection.RIGHT, KeyBindingType.JUST_DOWN), PressRight);


            GameStatePlayGame.keybindings.SetInputManagerAction((int)InputManagerID.UI_GENERIC, MappingLookup.UI_DOWN, KeyBindingType.JUST_DOWN, PressDown);
            GameStatePlayGame.keybindings.SetInputManagerAction((int)InputManagerID.UI_GENERIC, MappingLookup.UI_UP, KeyBindingType.JUST_DOWN, PressUp);
            GameStatePlayGame.keybindings.SetInputManagerAction((int)InputManagerID.UI_GENERIC, MappingLookup.UI_LEFT, KeyBindingType.JUST_DOWN, PressLeft);
            GameStatePlayGame.keybindings.SetInputManagerAction((int)InputManagerID.UI_GENERIC, MappingLookup.UI_RIGHT, KeyBindingType.JUST_DOWN, PressRight);



        }
        

        public override void Cleanup()
        {
            base.Cleanup();
            // Removes every action registered under UI_GENERIC, so the handlers bound in InitKeys
            // stop firing once the screen is closed.
            BaseGame.inputManager.RemoveAllKeyActionsForID((int)InputManagerID.UI_GENERIC);
        }

        /// <summary>
        /// Debug helper that gives the player brass equal to the selected item's cost.
        /// </summary>
        internal override void DebugAdd()
        {
            if (IsValidSelection())
            {
                GameStatePlayGame.player.ChangeBrass(sellinglist[highlight].GetCost());
            }
        }

        /// <summary>
        /// Moves the highlight one item forward and clamps it at the last index; on an empty list
        /// this leaves it at -1.
        /// </summary>
        void PressRight()
        {
            highlight++;
            if (highlight > sellinglist.Count - 1)
            {
                highlight = sellinglist.Count - 1;
            }
        }

        void PressLeft()
        {
            highlight--;
            if (highlight < 0)
            {
                highlight = 0;
            }
        }

        /// <summary>
        /// Moves up a whole row only if the index stays at or above zero. With 5 per row, index 7
        /// goes to 2, while index 3 stays put.
        /// </summary>
        void PressUp()
        {
            if (itemsPerRow != -1)
            {
                if (highlight - itemsPerRow >= 0)
                {
                    highlight -= itemsPerRow;
                }
            }
        }

        /// <summary>
        /// Moves down a row only if that entry exists. With 5 per row and 8 items, index 2 goes to
        /// 7, but index 4 stays because 9 is past the end.
        /// </summary>
        void PressDown()
        {
            if (itemsPerRow != -1)
            {
                if (highlight + itemsPerRow < sellinglist.Count)
                {
                    highlight += itemsPerRow;
                }
            }
        }

        /// <summary>
        /// When the parent is in AnyKeyDismissRead, it stays in that mode after this screen closes;
        /// otherwise the base class chooses the mode.
        /// </summary>
        public override PlayerMode GetModeToReturnTo()
        {
            if (_parent.playerMode == PlayerMode.AnyKeyDismissRead)
            {
                return _parent.playerMode;
            }
            else
            {
                return base.GetModeToReturnTo();
            }
        }

        public override bool InitForUse()
        {
            InitKeys();
            return base.InitForUse();
        }

        /// <summary>
        /// Must be called before Update or Draw, because both dereference npcInteract and
        /// sellinglist.
        /// </summary>
        internal void Setup(ScriptSim_NPC simInteract)
        {
            npcInteract = simInteract;

            shop = GameStatePlayGame.saveData.GetShopForHomeID(simInteract.AssociatedHome);
            if (shop != null)
            {
                // A player-owned shop counts as no shop: the NPC's list is not rebuilt, and
                // purchases do not consume stock.
                if (shop.IsPlayerOwned())
                {
                    shop = null;
                    
                }
                else
                {
                    // Rebuilds the NPC's selling list from the shop's loot table and its extra
                    // stock, before the list is read below.
                    simInteract.SetupSellingList(shop.LootTableID);
                    simInteract.SetupExtraSellingList(shop);
                }
                
            }

            sellinglist = npcInteract.GetSellingList();
        }

        internal override void ResolutionChange()
        {
        }

        /// <summary>
        /// Exit and purchase are checked only while buttonDownOnUI is set, and ConfirmPurchase
        /// clears it after a successful buy. A click buys only if the previous Draw found the mouse
        /// over a cell, and that hover has already moved the highlight there.
        /// </summary>
        internal override void Update()
        {
            CommonUpdate();
            if (buttonDownOnUI)
            {
                if (IsExitKeyPressed() || (mouseOverCancel && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                {
                    Finished = true;
                }
            }
            if (buttonDownOnUI)
            {
                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverItem != -1))
                {
                    ConfirmPurchase();
                }
            }
        }

        /// <summary>
        /// A seed purchase gives four stored copies and any other item gives one simple pickup, but
        /// the cost is deducted once either way. For example, a seed costing 10 yields four seeds
        /// for 10 brass.
        /// </summary>
        void ConfirmPurchase()
        {
            if (IsValidSelection())
            {
                if (_parent.BrassCount >= sellinglist[highlight].GetCost())
                {
                    if (sellinglist[highlight].typeOfPickup != PickupType.SEED)
                    {
                        GameStatePlayGame.player.HandleSimplePickupableObject(new SimplePickupableObject(sellinglist[highlight].UniqueID));
                    }
                    else
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(sellinglist[highlight].UniqueID), false);
                        }
                    }

                    _parent.ChangeBrass(-sellinglist[highlight].GetCost());

                    if (shop != null)
                    {
                        shop.UseOneStockItem(sellinglist[highlight].UniqueID, sellinglist[highlight].StarRating);
                    }

                    // Buying a branded cure while owning an apothecary teaches its recipe; the
                    // Contains check stops duplicate entries and repeated banners.
                    if (Component_Inventory.MatchesFilter(sellinglist[highlight], FilterForItems.APOTH_RESULTS) && 
                        GameStatePlayGame.saveData.OwnsShopOfType(ShopType.Apothecary))
                    {
                        if (GameStatePlayGame.ApothRecipeManager.GetCureQuality(sellinglist[highlight].UniqueID) == ApothResult.BrandedCure)
                        {
                            if (!GameStatePlayGame.saveData.PlayerData.KnownRecipes.Contains(sellinglist[highlight].UniqueID))
                            {
                                GameStatePlayGame.saveData.PlayerData.KnownRecipes.Add(sellinglist[highlight].UniqueID);
                                BaseGame.AddBanner("Discovered new apothecary recipe! " + LootManager.FullItemLookup[sellinglist[highlight].UniqueID].Name);
                            }
                        }

                    }

                    // Count is the stack size shown as "xN". At zero the entry is removed, and the
                    // highlight is pulled back if it now points past the end: removing index 4 of
                    // 5 items leaves the highlight at 3.
                    sellinglist[highlight].Count--;

                    if (sellinglist[highlight].Count == 0)
                    {
                        sellinglist.RemoveAt(highlight);

                        if (highlight > sellinglist.Count - 1)
                        {
                            highlight = sellinglist.Count - 1;
                        }
                    }

                    buttonDownOnUI = false;
                }
                else
                {
                    // The player can't afford the item, so a short error banner is shown and
                    // nothing changes.
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError,
                        "You can't afford this currently",
                        "", 2);
                }
            }
        }

        /// <summary>
        /// Draw also feeds input: it resets mouseOverItem and itemsPerRow every frame and
        /// recomputes them while laying out the grid.
        /// </summary>
        internal override void Draw(BaseGame game)
        {

            int mainSprite = 7522;

            Point s = UI_Helpers.DrawSprite(game, mainSprite, UIPositionManager.Buying_MainProp.OnScreenPosition);

            // The portrait rectangle takes its size from the frame sprite that DrawSprite has just
            // drawn.
            Rectangle portraitPos = new Rectangle(UIPositionManager.Buying_Portrait.OnScreenPosition, UI_Helpers.DrawSprite(game, 7523, UIPositionManager.Buying_Portrait.OnScreenPosition));


            // Centres the NPC's animation on the portrait, using the NPC's own location size.
            npcInteract.AnimComp.EditorDraw(game, new Rectangle(portraitPos.Center - (npcInteract.moveComp.Location.Size/new Point(2)), npcInteract.moveComp.Location.Size), npcInteract.UniqueID);

            mouseOverItem = -1;
            itemsPerRow = -1;

            Point itempos = UIPositionManager.Buying_ItemStart.OnScreenPosition;

            for (int i = 0; i < sellinglist.Count; i++)
            {
                if (i == highlight && IsPlayerFocusOnScreen())
                {
                    game.DrawColoredRectangle(new Rectangle(itempos + new Point(0), new Point(72)), Color.Beige);
                }


                // Mouse hover counts only when the controller was not the last input used; it
                // marks the mouse-over cell and also moves the highlight to it.
                if (UI_Helpers.DrawSpriteIsMouseOver(game, 7524, itempos) && !BaseGame.LastUsedController)
                {
                    mouseOverItem = i;
                    highlight = i;
                }

                sellinglist[i].DrawInventorySprite(game, itempos + new Point(14));

                // Advances one cell. When the next cell would reach the right edge of the main
                // sprite, the row wraps, and the first wrap fixes itemsPerRow at i + 1.
                itempos.X += UIPositionManager.Buying_ItemStart.OnScreenRect.Width;

                if (itempos.X + UIPositionManager.Buying_ItemStart.OnScreenRect.Width >= UIPositionManager.Buying_MainProp.OnScreenPosition.X + s.X)
                {
                    if (itemsPerRow == -1)
                    {
                        itemsPerRow = i + 1;
                    }

                    itempos.X = UIPositionManager.Buying_ItemStart.OnScreenPosition.X;

                    itempos.Y += UIPositionManager.Buying_ItemStart.OnScreenRect.Height;
                }

                // Only stacks other than a single item get a label. Its position steps back half a
                // cell from the itempos that has already been advanced.
                if (sellinglist[i].Count != 1)
                {
                    game.DrawStyledString("x" + sellinglist[i].Count, new Vector2(itempos.X - (UIPositionManager.Buying_ItemStart.OnScreenRect.Width / 2), itempos.Y + (UIPositionManager.Buying_ItemStart.OnScreenRect.Height - 8)), TextStyleEnum.TITLE, TextAlignment.CENTER);
                }
            }

            if (IsValidSelection() && IsPlayerFocusOnScreen())
            {

                UI_TileBox ui_box = new UI_TileBox(UIPositionManager.Buying_InfoBox.OnScreenRect, GameStatePlayGame.ChatTileBoxSource);
                ui_box.Draw(game);

                game.DrawStyledString(sellinglist[highlight].Name.ToUpper(), UIPositionManager.Buying_InfoName.OnScreenPosition.ToVector2(), TextStyleEnum.TITLE_BIGGER_SHADOW, TextAlignment.CENTER);
                UI_Helpers.DrawStarRating(game, sellinglist[highlight].StarRating, UIPositionManager.Buying_InfoRating.OnScreenPosition);

                UI_Helpers.DrawBrassAmount(game, sellinglist[highlight].GetCost(), UIPositionManager.Buying_InfoPrice.OnScreenPosition.ToVector2() );

                game.DrawStyledString(sellinglist[highlight].Description, UIPositionManager.Buying_InfoDesc.OnScreenPosition.ToVector2(), TextStyleEnum.TITLE_BIGGER_SHADOW, TextAlignment.LEFT, null, UIPositionManager.Buying_InfoDesc.OnScreenRect.Width);

                // The buy hint is drawn only when the player can afford the selected item.
                if (_parent.BrassCount >= sellinglist[highlight].GetCost())
                {
                    mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Buying_Buy, MappingLookup.UI_ACCEPT);
                }
            }

            UI_Helpers.DrawBrassCounter(game, Point.Zero, GameStatePlayGame.player.BrassCount);


            // When focus is on an overlaying read or choice mode, the screen is dimmed and the
            // cancel hint is left out.
            if (IsPlayerFocusOnScreen())
            {
                mouseOverCancel = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Buying_Cancel, MappingLookup.UI_CANCEL);
            }
            else
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.5f);
            }

            if (BaseGame.IsDebugEnabled)
            {
                if (GameStatePlayGame.DrawItemDebug)
                {
                    if (IsValidSelection())
                    {
                        ItemTraitManager.DrawDebugTraitInfo(game, sellinglist[highlight].UniqueID, out int heightOfText);
                    }
                }
            }
        }

        /// <summary>
        /// False while the parent is in AnyKeyDismissRead or StoreOrReadChoice. This hides the
        /// highlight and details box and dims the shop.
        /// </summary>
        private bool IsPlayerFocusOnScreen()
        {
            return !_parent.IsPlayerMode(PlayerMode.AnyKeyDismissRead) && !_parent.IsPlayerMode(PlayerMode.StoreOrReadChoice);
        }

        /// <summary>
        /// True only for an index inside the list, so an empty list or an index of -1 gives false.
        /// </summary>
        private bool IsValidSelection()
        {
            return highlight > -1 && sellinglist.Count > highlight;
        }
    }
}
