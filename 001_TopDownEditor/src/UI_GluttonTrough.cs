/*
 * Runs a screen where the player moves food items from an item grid into a trough stock kept in
 * the save data, up to seven entries, and takes them back. Setup fills the grid with food. Update
 * turns clicks, keys and controller buttons into add, remove-one, clear-all or close actions. Draw
 * paints the grid, the stocked items and the control hints. Draw records which hint the mouse is
 * over, and the next Update reads those flags, so a click acts on the hover state from the
 * previous frame.
 */
using System;
using System.Linq;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    public class UI_GluttonTrough : UI_ScreenBase
    {
        /// <summary>
        /// Hover flags written by Draw from the control hints and read by the following Update.
        /// </summary>
        bool mouseOverRemoveOne;
        bool mouseOverExit;
        bool mouseOverClearAll;

        /// <summary>
        /// Item grid the player picks from; its contents come from Setup and its geometry from
        /// ResolutionChange.
        /// </summary>
        UI_ItemBox box = new UI_ItemBox();

        public UI_GluttonTrough(PlayerEntity parent) : base(parent)
        {

        }

        private UIElementRectangleSetting gridSize
        {
            get
            {
                return UIPositionManager.Glutton_ItemGridSize;
            }
        }
        private UIElementRectangleSetting gridBorder
        {
            get
            {
                return UIPositionManager.Glutton_ItemGridBorder;
            }
        }

        internal override void Update()
        {
            CommonUpdate();

            if (IsExitKeyPressed() || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && buttonDownOnUI && mouseOverExit))
            {
                Finished = true;
            }

            box.Update();
            if (CanAddItem() && buttonDownOnUI)
            {
                // Adding needs three things: a valid selection, fewer than seven stocked entries,
                // and buttonDownOnUI. It then also needs either a primary click inside the grid
                // rectangle or the accept mapping.
                if ((UIPositionManager.Gifting_ItemGridSize.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition)  && GameStatePlayGame.IsPrimaryMouseButtonClicked()) || 
                    GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT))
                {
                    // The stock records the item's UID and star rating, then one unit is removed
                    // from the grid, so the unit moves rather than being duplicated.
                    GameStatePlayGame.saveData.PlayerData.GluttonTroughStock.Add(new Stock { UID = box.GetSelectedItem(), StarRating = box.GetCurrentStarRating() });
                    box.RemoveOneOfSelectedItem();
                }
            }

            // Any secondary click triggers this, wherever the mouse is; the hover check applies
            // only to the primary click.
            if ((mouseOverRemoveOne && GameStatePlayGame.IsPrimaryMouseButtonClicked() && buttonDownOnUI) || BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.X) || GameStatePlayGame.IsSecondaryMouseButtonClicked())
            {
                RemoveOneItem();
            }

            if ((mouseOverClearAll && GameStatePlayGame.IsPrimaryMouseButtonClicked() && buttonDownOnUI) || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_DISCARD_NOT_USED))
            {
                ClearAll();
            }
        }

        /// <summary>
        /// Returns the last stocked entry to the player through StoreObject and drops it from the
        /// list, so the newest addition comes back first. Setup then rebuilds the grid so the
        /// returned food shows again. With an empty stock nothing happens.
        /// </summary>
        private void RemoveOneItem()
        {
            if (GameStatePlayGame.saveData.PlayerData.GluttonTroughStock.Count > 0)
            {
                GameStatePlayGame.player.StoreObject(GameStatePlayGame.saveData.PlayerData.GluttonTroughStock[GameStatePlayGame.saveData.PlayerData.GluttonTroughStock.Count - 1].GetItem(), false);
                GameStatePlayGame.saveData.PlayerData.GluttonTroughStock.RemoveAt(GameStatePlayGame.saveData.PlayerData.GluttonTroughStock.Count - 1);
                Setup();
            }
        }

        private void ClearAll()
        {
            // Repeats the remove-one steps until the list is empty, newest first; with three
            // entries the grid is rebuilt three times.
            while (GameStatePlayGame.saveData.PlayerData.GluttonTroughStock.Count > 0)
            {
                GameStatePlayGame.player.StoreObject(GameStatePlayGame.saveData.PlayerData.GluttonTroughStock[GameStatePlayGame.saveData.PlayerData.GluttonTroughStock.Count - 1].GetItem(), false);
                GameStatePlayGame.saveData.PlayerData.GluttonTroughStock.RemoveAt(GameStatePlayGame.saveData.PlayerData.GluttonTroughStock.Count - 1);
                Setup();
            }
        }

        private bool CanAddItem()
        {
            // Seven is the trough's capacity: at seven entries both the add action and its hint
            // are disabled.
            return box.IsValidSelection && GameStatePlayGame.saveData.PlayerData.GluttonTroughStock.Count < 7;
        }

        internal override void Draw(BaseGame game)
        {
            UI_Helpers.DrawSpriteAndGetDrawnSize(game, 7584, new Point(300,250) + new Point(0,0));
            
            box.Draw(game);
            var onripos = UIPositionManager.Glutton_Tray.OnScreenRect;
            new UI_TileBox(onripos, GameStatePlayGame.HiYellowTileBoxSource).Draw(game);

            // Seven 80-pixel slots span 560 pixels, so starting 280 left of centre centres the
            // row; at a width of 1920 the slots start at 680, 760 and so on up to 1160.
            int startindex = (BaseGame.GameWindowWidth / 2) - 40 - 240;
            for (int i = 0; i < GameStatePlayGame.saveData.PlayerData.GluttonTroughStock.Count; i++)
            {
                UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[GameStatePlayGame.saveData.PlayerData.GluttonTroughStock[i].UID].spriteIdx, new Point(startindex,40));

                startindex += 80;
            }

            if (CanAddItem())
            {
                UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), "Add", new Point(1000, BaseGame.GameWindowHeight - 300));
            }
            // Labels switch between controller buttons and keyboard or bound keys depending on the
            // last used input.
            mouseOverRemoveOne = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "X" : "RMB", "Remove 1", new Point(1000, BaseGame.GameWindowHeight - 250));
            mouseOverClearAll = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "Y" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_DISCARD_NOT_USED].mappedkey.ToString(), "Clear All", new Point(1000, BaseGame.GameWindowHeight - 200));
            mouseOverExit = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "Esc", "Close", new Point(1000, BaseGame.GameWindowHeight - 150));
        }

        internal override void ResolutionChange()
        {
            // Sizes the grid to the screen rectangles and fixes item spacing at 80 pixels each
            // way.
            box.AdjustItemBoxSize(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect);
            box.INVENTORY_ITEM_WIDTH_SPACE = 80;
            box.INVENTORY_ITEM_HEIGHT_SPACE = 80;
        }

        internal void Setup()
        {
            // Refills the grid with food items only; RemoveOneItem and ClearAll call this so
            // returned items reappear.
            box.InitItemBox(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect, FilterForItems.FOOD);

        }
    }
}
