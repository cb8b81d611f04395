/*
 * Shop selling screen: the player picks items from an inventory grid filtered for selling and
 * builds one pending sale, made of an item ID, a star rating and a quantity. Confirming the sale
 * pays brass out of the shop's remaining funds for the day. Update reads input against the item
 * box, starting, growing or replacing the pending sale after checking funds and stock, and
 * recomputes moneyToMake each time. Each unit is priced at the item's cost minus one, with a
 * minimum of 1, and the price is tripled for the shop's wanted item. Draw renders the panels and a
 * slide-in countdown, and records hover state for the Confirm and Exit indicators, which the next
 * Update reads.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using TopDownEditor;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class UI_SellingBox : UI_ScreenBase
    {
        /// <summary>
        /// Item ID of the pending sale, or -1 when there is none; together with ToSellRating and
        /// ToSellQuantity it identifies exactly what is removed on confirm.
        /// </summary>
        private int ToSell = -1;
        private Shop associatedShop;
        private int ToSellQuantity = 0;
        private int ToSellRating = 1;

        /// <summary>
        /// Total price of the pending sale; CalculateMoneyToMake updates it after every change to
        /// the sale.
        /// </summary>
        private int moneyToMake = 0;
        private UI_ItemBox box = new UI_ItemBox();
        /// <summary>
        /// Frames left in the main box's slide-in: Draw lowers the box by 40 pixels per remaining
        /// frame and skips the item grid until the count reaches 0.
        /// </summary>
        private int boxPopupCount = 10;

        private bool mouseOverSell = false;
        private bool mouseOverExit = false;

        public UI_SellingBox(PlayerEntity parent) : base(parent) 
        {
            UsesButtonSlots = false;
        }

        public void Init(Shop inShop)
        {
            associatedShop = inShop;
            // The grid lists only TO_SELL items and shows each item's single-unit price through
            // GetPriceToShow.
            box.InitItemBox(UIPositionManager.SellingBox_ItemGridSize.OnScreenRect, UIPositionManager.SellingBox_ItemGridBorder.OnScreenRect, FilterForItems.TO_SELL);
            box.showPrice = true;
            box.GetPriceToShow = GetPriceToShow;

            // Restarts the slide-in each time the screen is opened through Init.
            boxPopupCount = 10;
        }

        internal override void Update()
        {
            CommonUpdate();

            box.Update();

            if(box.GetSelectedItem() != -1)
            {
                // Select Item to Sell Keybind.
                if (BaseGame.IsButtonJustDown(Microsoft.Xna.Framework.Input.Buttons.A) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && UIPositionManager.SellingBox_ItemGridSize.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition)))
                {
                    // Clicking a different item, or the same item at another rating, starts a new
                    // sale of 1; clicking the current item adds one more unit if funds and stock
                    // allow. For example, selecting one item twice gives a quantity of 2.
                    if (ToSell != box.GetSelectedItem() || ToSellRating != box.GetCurrentStarRating())
                    {
                        if (CanSellItem())
                        {
                            ToSell = box.GetSelectedItem();
                            ToSellQuantity = 1;
                            ToSellRating = box.GetCurrentStarRating();
                            SoundManager.PlaySound("UITick");
                        }
                    }
                    else
                    {
                        if (CanSellOneMore())
                        {
                            ToSellQuantity++;
                            SoundManager.PlaySound("UITick");
                        }
                    }

                    CalculateMoneyToMake();
                }

                // Select quantity to sell keybind.
                if (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.X) || (GameStatePlayGame.IsSecondaryMouseButtonClicked() && UIPositionManager.SellingBox_ItemGridSize.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition)))
                {
                    if (CanSellItem())
                    {
                        // Sets the sale to as many units as the player owns, capped by the shop's
                        // funds; this is skipped when it would match the current sale, so the
                        // sound does not replay.
                        if (ToSell != box.GetSelectedItem() || ToSellQuantity != GetSelectedQuantityBasedOnShopLimit())
                        {
                            ToSell = box.GetSelectedItem();
                            ToSellQuantity = GetSelectedQuantityBasedOnShopLimit();
                            ToSellRating = box.GetCurrentStarRating();

                            CalculateMoneyToMake();
                            SoundManager.PlaySound("switch");
                        }
                    }
                }
            }


            // Selling Box stuff
            // Sell Confirm Option.
            if (ToSell != -1)
            {
                // The sale is confirmed by the GAME_ALT_USE mapping or by clicking Confirm;
                // mouseOverSell is only true when the mouse indicator was drawn for a pending
                // sale.
                if ((mouseOverSell && GameStatePlayGame.IsPrimaryMouseButtonClicked()) || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_ALT_USE))
                {
                    SellItemToShopkeep();
                }



                // Exit button handling.
                if (IsExitKeyPressed() || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                {
                    // With a sale pending, exit only cancels the sale; a second exit closes the
                    // screen.
                    ToSell = -1;
                }
            }
            else
            {
                // Exit Button handling.
                if (IsExitKeyPressed() || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                {
                    Finished = true;
                }
            }
        }

        private bool CanSellItem()
        {
            // Rejects the item when even one unit costs more than the shop has left today, or when
            // the player owns none of it at the selected rating.
            if(CalculateMoneyForItemAndQuantity(box.GetSelectedItem(),1) > associatedShop.RemainingFundsForDay)
            {
                // can't afford to pay me
                return false;
            }
            if (GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(box.GetSelectedItem(), box.GetCurrentStarRating()) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used by the item grid to show one unit's price, so the shown price includes the
        /// wanted-item bonus.
        /// </summary>
        protected int GetPriceToShow(int item)
        {
            return CalculateMoneyForItemAndQuantity(item, 1);
        }

        private void CalculateMoneyToMake()
        {
            moneyToMake = CalculateMoneyForItemAndQuantity(ToSell, ToSellQuantity);
        }

        private int CalculateMoneyForItemAndQuantity(int toSell, int toSellQuantity)
        {
            if(!LootManager.FullItemLookup.ContainsKey(toSell))
            {
                return 0;
            }

            // Example: a cost of 7 gives a base of 6, so 4 units pay 24, or 72 when it is the
            // wanted item; a cost of 1 or less still pays 1 per unit. Unknown IDs, including -1,
            // are priced at 0.
            int baseMoney = Math.Max(1, LootManager.FullItemLookup[toSell].GetCost() - 1);
            if(associatedShop.CurrentWantedItem == toSell)
            {
                return baseMoney * toSellQuantity * 3;
            }

            return baseMoney * toSellQuantity;
        }

        private bool CanSellOneMore()
        {
            // Adding a unit must keep the total within the shop's funds, and the player must own
            // more units than the current quantity at the sale's rating.
            if (moneyToMake + CalculateMoneyForItemAndQuantity(ToSell, 1) > associatedShop.RemainingFundsForDay)
            {
                return false;
            }
            else if (GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(box.GetSelectedItem(), ToSellRating) <= ToSellQuantity)
            {
                return false;
            }
            return true;
        }

        private void SellItemToShopkeep()
        {
            // Pays out only when the shop can still cover the whole total; otherwise the pending
            // sale is dropped.
            if (associatedShop.RemainingFundsForDay >= moneyToMake)
            {
                GameStatePlayGame.player.ChangeBrass(moneyToMake);
                associatedShop.RemainingFundsForDay -= moneyToMake;
                for (int i = 0; i < ToSellQuantity; i++)
                {
                    GameStatePlayGame.player.Inventory.RemoveOneItemOfID(ToSell, ToSellRating);
                }

                // Caps the quantity at what the player still holds, so the same sale can be
                // repeated: selling 3 of 5 leaves 2, so the quantity becomes 2, while selling 2 of
                // 2 leaves 0 and clears the sale.
                ToSellQuantity = Math.Min(ToSellQuantity, GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(ToSell, ToSellRating));
                if(ToSellQuantity == 0)
                {
                    // Safety for last selection.
                    ToSell = -1;
                }
                CalculateMoneyToMake();

                // Rebuilds the grid so that it reflects the reduced inventory.
                box.InitItemBox(UIPositionManager.SellingBox_ItemGridSize.OnScreenRect, UIPositionManager.SellingBox_ItemGridBorder.OnScreenRect, FilterForItems.TO_SELL);
            }
            else
            {
                ToSell = -1;
            }
        }

        private int GetSelectedQuantityBasedOnShopLimit()
        {
            // Returns all units owned at the current rating when the shop can pay for them, and
            // otherwise the most whole units the funds cover: with funds of 50 and a unit price of
            // 12, that is 4.
            int q = GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(box.GetSelectedItem(), box.GetCurrentStarRating());
            if(CalculateMoneyForItemAndQuantity(box.GetSelectedItem(),q) <= associatedShop.RemainingFundsForDay)
            {
                return q;
            }

            return associatedShop.RemainingFundsForDay / CalculateMoneyForItemAndQuantity(box.GetSelectedItem(), 1);
        }

        internal override void ResolutionChange()
        {
            // After the grid is resized, item spacing and the rating position are reapplied.
            box.AdjustItemBoxSize(UIPositionManager.SellingBox_ItemGridSize.OnScreenRect, UIPositionManager.SellingBox_ItemGridBorder.OnScreenRect);

            box.INVENTORY_ITEM_WIDTH_SPACE = 80;
            box.INVENTORY_ITEM_HEIGHT_SPACE = 80;
            box.RatingPositionOverride = UIPositionManager.SellingBox_RatingPosition.OnScreenPosition;
        }

        internal override void Draw(MonoProtoFramework.BaseGame game)
        {
            // The fixed panels are drawn first: the shop's funds, the wanted item with its sprite,
            // and the sell box.
            UI_Helpers.DrawSpriteAndGetDrawnSize(game, 6567, UIPositionManager.SellingBox_ShopkeeperFundBox.OnScreenPosition);
            game.DrawString("Shop Funds", new Vector2(75, 100), Color.White);
            UI_Helpers.DrawBrassAmount(game, associatedShop.RemainingFundsForDay, UIPositionManager.SellingBox_ShopkeeperLeft.OnScreenPosition.ToVector2());

            UI_Helpers.DrawSpriteAndGetDrawnSize(game, 6316, UIPositionManager.SellingBox_WantedBox.OnScreenRect.Location);
            UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[associatedShop.CurrentWantedItem].spriteIdx, UIPositionManager.SellingBox_WantedSprite.OnScreenPosition);

            UI_Helpers.DrawSpriteAndGetDrawnSize(game, 6318, UIPositionManager.SellingBox_SellBox.OnScreenRect.Location);

            // Reset every frame so that a hover from an earlier frame cannot confirm once the sale
            // is gone or a controller is in use.
            mouseOverSell = false;
            if(ToSell != -1)
            {
                UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[ToSell].spriteIdx, UIPositionManager.SellingBox_SellSprite.OnScreenPosition);
                game.DrawStyledString("x " + ToSellQuantity, UIPositionManager.SellingBox_SellQuantity.OnScreenPosition.ToVector2(), TextStyleEnum.WHITE, MonoProtoFramework.GUI.TextAlignment.RIGHT);
                UI_Helpers.DrawBrassAmount(game, GetPriceToShow(ToSell), UIPositionManager.SellingBox_IndividualPrice.OnScreenPosition.ToVector2());

                UI_Helpers.DrawBrassAmount(game, moneyToMake, UIPositionManager.SellingBox_SellingPrice.OnScreenPosition.ToVector2());

                game.DrawStyledString(LootManager.FullItemLookup[ToSell].Name, UIPositionManager.SellingBox_HighlightedName.OnScreenPosition.ToVector2(), TextStyleEnum.WHITE, MonoProtoFramework.GUI.TextAlignment.BOTTOM_CENTER);
                UI_Helpers.DrawStarRating(game, ToSellRating, UIPositionManager.SellingBox_ItemRating.OnScreenPosition);

                // With a controller a static Y hint is drawn; with mouse and keyboard a clickable
                // indicator is drawn and its hover state is saved.
                if (BaseGame.LastUsedController)
                {
                    UI_Helpers.DrawSpriteAndGetDrawnSize(game, UI_SpecificHelp.OLD_Y_CONTROLHINT, UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition);
                    game.DrawString("Confirm", new Vector2(UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition.X + 60, UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition.Y + 16), Color.Black);
                }
                else
                {
                    mouseOverSell = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "Y" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_ALT_USE].mappedkey.ToString(), "Confirm", UIPositionManager.SellingBox_SellingConfirm.OnScreenPosition);
                }
            }

            UI_Helpers.DrawBrassCounter(game, Point.Zero, GameStatePlayGame.player.BrassCount);
            UI_Helpers.DrawBrassAmount(game, CalculateMoneyForItemAndQuantity(associatedShop.CurrentWantedItem, 1), UIPositionManager.SellingBox_WantedPayingPrice.OnScreenPosition.ToVector2());

            // The main box is drawn lower by 40 pixels per remaining popup frame, and part of the
            // same sprite is drawn at a fixed offset of 400.
            UI_Helpers.DrawSpriteAndGetDrawnSize(game, 6315, UIPositionManager.SellingBox_MainBox.OnScreenPosition + new Point(0, boxPopupCount * 40));
            UI_Helpers.DrawPartialSprite(game, 6315, UIPositionManager.SellingBox_MainBox.OnScreenPosition + new Point(0, 400), new Rectangle(0, 200, -1, 200));

            // Returns before the grid and hints while the countdown runs, one frame per Draw:
            // starting from 10, the grid first appears on the 11th Draw.
            if (boxPopupCount > 0)
            {
                boxPopupCount--;
                return;
            }

            box.Draw(game);

            int accumulatedVerticalOffset = 0;
            // Hints appear only when the grid has items and either a controller is in use or the
            // mouse is over the grid border; the first mouse hint's width is passed on to place
            // the second.
            if (box.currentCategoryList.Count > 0)
            {
                if (BaseGame.LastUsedController || UIPositionManager.SellingBox_ItemGridBorder.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    if (BaseGame.LastUsedController)
                    {
                        UI_Helpers.DrawSpriteAndGetDrawnSize(game, UI_SpecificHelp.OLD_A_CONTROLHINT, UIPositionManager.SellingBox_Add1ControlTip.OnScreenPosition);
                        game.DrawString("Add one", new Vector2(UIPositionManager.SellingBox_Add1ControlTip.OnScreenPosition.X + 60, UIPositionManager.SellingBox_Add1ControlTip.OnScreenPosition.Y + 16), Color.Black);
                    }
                    else
                    {
                        accumulatedVerticalOffset = UI_Helpers.DrawControlIndicator(game, BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetMouseSprite(MouseAction.LEFT)), "Add 1 to box", UIPositionManager.SellingBox_Add1ControlTip.OnScreenPosition).Width;
                    }

                    if (BaseGame.LastUsedController)
                    {
                        UI_Helpers.DrawSpriteAndGetDrawnSize(game, UI_SpecificHelp.OLD_X_CONTROLHINT, UIPositionManager.SellingBox_AddAllControlTip.OnScreenPosition);
                        game.DrawString("Add all", new Vector2(UIPositionManager.SellingBox_AddAllControlTip.OnScreenPosition.X + 60, UIPositionManager.SellingBox_AddAllControlTip.OnScreenPosition.Y + 16), Color.Black);
                    }
                    else
                    {
                        UI_Helpers.DrawControlIndicator(game, BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetMouseSprite(MouseAction.RIGHT)), "Add all", UIPositionManager.SellingBox_AddAllControlTip.OnScreenPosition, false, accumulatedVerticalOffset);
                    }

                    // The warning is shown whenever CanSellItem rejects the currently selected
                    // item.
                    if (!CanSellItem())
                    {
                        UI_Helpers.DrawCenteredMiniBox(game, "Too expensive for shop to buy!", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 50), false);
                    }
                }
            }

            if (BaseGame.LastUsedController)
            {
                UI_Helpers.DrawSpriteAndGetDrawnSize(game, UI_SpecificHelp.OLD_B_CONTROLHINT, UIPositionManager.SellingBox_ExitControlTip.OnScreenPosition);
                // The label follows what exit will do: cancel a pending sale, or otherwise close
                // the screen.
                game.DrawString(ToSell != -1 ? "Cancel sale" : "Exit", new Vector2(UIPositionManager.SellingBox_ExitControlTip.OnScreenPosition.X + 60, UIPositionManager.SellingBox_ExitControlTip.OnScreenPosition.Y + 16), Color.Black);
            }
            else
            {
                mouseOverExit = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "Esc", ToSell != -1 ? "Cancel sale" : "Exit", UIPositionManager.SellingBox_ExitControlTip.OnScreenPosition);
            }
        }
    }
}
