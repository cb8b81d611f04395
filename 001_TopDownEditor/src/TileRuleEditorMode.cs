/*
 * A full-screen editor for tile neighbour rules. The current tile is drawn in the middle, with
 * four boxes above, below, left and right of it. Each box shows one entry from that direction's
 * list of allowed neighbour tiles, along with its position in the list. F3 or a left click opens
 * the sprite list picker. spriteSelectPurpose records what the pick is for, and ChosenSprite reads
 * it when the picker returns. A right click removes the entry shown in a box, period and comma
 * step through a list, Delete drops the whole rule, and Ctrl+S saves every rule.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Linq;

namespace TopDownEditor
{
    class TileRuleEditorMode : EditorMode
    {
        /// <summary>
        /// The tile whose rule is being edited, or -1 before any tile is chosen.
        /// </summary>
        int CurrentTile = -1;
        Point size = new Point(96);
        Rectangle upTileRect, downTileRect, leftTileRect, rightTileRect;
        /// <summary>
        /// Each index is the entry shown in a direction's list. They are not reset when CurrentTile
        /// changes, so drawing and editing check them against the list length.
        /// </summary>
        int UpTileIdx = 0, DownTileIdx = 0, LeftTileIdx = 0, RightTileIdx = 0;
        /// <summary>
        /// 0 means the pick is for a new rule's tile, and 1 to 4 mean up, down, left and right;
        /// GetPurpose and ChosenSprite both switch on it.
        /// </summary>
        int spriteSelectPurpose = 0;

        public TileRuleEditorMode()
        {
            // Hides the main map view, so the overlay is the only thing drawn.
            this.AllowFurtherOverlayDrawing = false;
            IsMainViewVisible = false;
            // The boxes are 96 pixels wide with 48-pixel gaps around the centre tile. With the
            // window centre at cy, the up box spans cy-192 to cy-96, the centre tile spans cy-48
            // to cy+48, and the down box starts at cy+96. The left and right boxes sit the same
            // way horizontally.
            upTileRect = new Rectangle(new Point(BaseGame.GameWindowWidth / 2 - size.X / 2, BaseGame.GameWindowHeight / 2 - size.Y * 2), size);
            downTileRect = new Rectangle(new Point(BaseGame.GameWindowWidth / 2 - size.X / 2, BaseGame.GameWindowHeight / 2 + size.Y), size);
            leftTileRect = new Rectangle(new Point(BaseGame.GameWindowWidth / 2 - size.X * 2, BaseGame.GameWindowHeight / 2 - size.Y / 2), size);
            rightTileRect = new Rectangle(new Point(BaseGame.GameWindowWidth / 2 + size.X, BaseGame.GameWindowHeight / 2 - size.Y / 2), size);
            // If any rules already exist, editing starts on the first key in the lookup; otherwise
            // CurrentTile stays -1.
            if (GameStateGameModeEditor.TileRules.tileToRuleLookup.Count > 0)
            {
                CurrentTile = GameStateGameModeEditor.TileRules.tileToRuleLookup.First().Key;
            }
        }

        public override void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                Finished = true;
            }

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.S) && BaseGame.IsCtrlDown(false))
            {
                GameStateGameModeEditor.TileRules.SaveData();
                BaseGame.AddBanner("Saving tileRules");
            }

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.F3))
            {
                // Purpose 0 opens the picker on the current tile's sprite, so that a tile to make
                // a rule for can be chosen.
                ChooseSprite(0, CurrentTile);
            }
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Delete) && CurrentTile != -1)
            {
                if (GameStateGameModeEditor.TileRules.tileToRuleLookup.ContainsKey(CurrentTile))
                {
                    // After the removal, the first remaining key becomes current. If no rules are
                    // left, CurrentTile keeps the deleted ID, and drawing shows no tile because no
                    // rule is found for it.
                    GameStateGameModeEditor.TileRules.tileToRuleLookup.Remove(CurrentTile);
                    if (GameStateGameModeEditor.TileRules.tileToRuleLookup.Count > 0)
                    {
                        CurrentTile = GameStateGameModeEditor.TileRules.tileToRuleLookup.First().Key;
                    }
                }
            }

            // A click inside a direction box opens the picker to add a neighbour for that
            // direction. The boxes do not overlap, so at most one of these tests matches.
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                if (BaseGame.mouseInput.MousePosition.Intersects(upTileRect))
                {
                    ChooseSprite(1, -1);
                }
                if (BaseGame.mouseInput.MousePosition.Intersects(downTileRect))
                {
                    ChooseSprite(2, -1);
                }
                if (BaseGame.mouseInput.MousePosition.Intersects(leftTileRect))
                {
                    ChooseSprite(3, -1);
                }
                if (BaseGame.mouseInput.MousePosition.Intersects(rightTileRect))
                {
                    ChooseSprite(4, -1);
                }
            }

            if (BaseGame.mouseInput.mouseRightClickedOnScreen && GameStateGameModeEditor.TileRules.GetTileRule(CurrentTile) != null)
            {
                TileRule tileRule = GameStateGameModeEditor.TileRules.GetTileRule(CurrentTile);
                // Removes the shown entry, then steps back one place unless already at 0. With
                // three entries at index 2, index 1 is shown next; at index 0, the entry that
                // moves into slot 0 is shown.
                if (BaseGame.mouseInput.MousePosition.Intersects(upTileRect) && tileRule.UpTiles.Count > UpTileIdx && UpTileIdx != -1)
                {
                    tileRule.UpTiles.RemoveAt(UpTileIdx);
                    if (UpTileIdx > 0) UpTileIdx--;
                }
                if (BaseGame.mouseInput.MousePosition.Intersects(downTileRect) && tileRule.DownTiles.Count > DownTileIdx && DownTileIdx != -1)
                {
                    tileRule.DownTiles.RemoveAt(DownTileIdx);
                    if (DownTileIdx > 0) DownTileIdx--;
                }
                if (BaseGame.mouseInput.MousePosition.Intersects(leftTileRect) && tileRule.LeftTiles.Count > LeftTileIdx && LeftTileIdx != -1)
                {
                    tileRule.LeftTiles.RemoveAt(LeftTileIdx);
                    if (LeftTileIdx > 0) LeftTileIdx--;
                }
                if (BaseGame.mouseInput.MousePosition.Intersects(rightTileRect) && tileRule.RightTiles.Count > RightTileIdx && RightTileIdx != -1)
                {
                    tileRule.RightTiles.RemoveAt(RightTileIdx);
                    if (RightTileIdx > 0) RightTileIdx--;
                }
            }

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemPeriod))
            {
                TileRule tileRule = GameStateGameModeEditor.TileRules.GetTileRule(CurrentTile);
                // Period moves to the next entry but stops at the last one. It needs the rule to
                // know each list's length.
                if (BaseGame.mouseInput.MousePosition.Intersects(upTileRect))
                {
                    if (tileRule != null && UpTileIdx < tileRule.UpTiles.Count - 1) UpTileIdx++;
                }
                else if (BaseGame.mouseInput.MousePosition.Intersects(downTileRect))
                {
                    if (tileRule != null && DownTileIdx < tileRule.DownTiles.Count - 1) DownTileIdx++;
                }
                if (BaseGame.mouseInput.MousePosition.Intersects(leftTileRect))
                {
                    if (tileRule != null && LeftTileIdx < tileRule.LeftTiles.Count - 1) LeftTileIdx++;
                }
                if (BaseGame.mouseInput.MousePosition.Intersects(rightTileRect))
                {
                    if (tileRule != null && RightTileIdx < tileRule.RightTiles.Count - 1) RightTileIdx++;
                }
            }
            else if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemComma))
            {
                TileRule tileRule = GameStateGameModeEditor.TileRules.GetTileRule(CurrentTile);
                if (BaseGame.mouseInput.MousePosition.Intersects(upTileRect))
                {
                    if (UpTileIdx > 0) UpTileIdx--;
                }
                if (BaseGame.mouseInput.MousePosition.Intersects(downTileRect))
                {
                    if (DownTileIdx > 0) DownTileIdx--;
                }
                if (BaseGame.mouseInput.MousePosition.Intersects(leftTileRect))
                {
                    if (LeftTileIdx > 0) LeftTileIdx--;
                }
                if (BaseGame.mouseInput.MousePosition.Intersects(rightTileRect))
                {
                    if (RightTileIdx > 0) RightTileIdx--;
                }
            }
        }

        /// <summary>
        /// Sets the purpose before ChosenSprite can read it. The picker opens on generated sprites,
        /// and optionally on a given sprite. ChosenSprite is added to returnFromSpriteEditorAction
        /// each time this runs.
        /// </summary>
        private void ChooseSprite(int purpose, int tileToGoTo)
        {
            BaseGame.ToggleSpriteListEditorMode();
            spriteSelectPurpose = purpose;
            BaseGame.spriteListEditor.SetPurpose(GetPurpose());
            BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED, true);
            if (tileToGoTo != -1)
            {
                BaseGame.spriteListEditor.SetSelectedSpriteIndex(tileToGoTo);
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction += ChosenSprite;
        }

        private string GetPurpose()
        {
            switch (spriteSelectPurpose)
            {
                case 0: return "Choose tile to create rule for";
                case 1: return "Choose tile match for up";
                case 2: return "Choose tile match for down";
                case 3: return "Choose tile match for left";
                case 4: return "Choose tile match for right";
                // Any purpose outside 0 to 4 throws.
                default: throw new Exception("Unexpected");
            }
        }

        /// <summary>
        /// A chosen index of -1 leaves everything as it was.
        /// </summary>
        private void ChosenSprite(int chosenSpriteIdx)
        {
            if (chosenSpriteIdx == -1)
                return;
            TileRule tileRule = GameStateGameModeEditor.TileRules.GetTileRule(CurrentTile);
            switch (spriteSelectPurpose)
            {
                // Asks for a rule to be added for the chosen tile and makes that tile current.
                case 0:
                    GameStateGameModeEditor.TileRules.TryAddingNewTileWithTileRule(chosenSpriteIdx);
                    CurrentTile = chosenSpriteIdx;
                    break;
                case 1:
                    // Each direction list gets the chosen tile once: duplicates are skipped, and
                    // nothing is added when there is no current rule.
                    if (tileRule != null && !tileRule.UpTiles.Contains(chosenSpriteIdx))
                        tileRule.UpTiles.Add(chosenSpriteIdx);
                    break;
                case 2:
                    if (tileRule != null && !tileRule.DownTiles.Contains(chosenSpriteIdx))
                        tileRule.DownTiles.Add(chosenSpriteIdx);
                    break;
                case 3:
                    if (tileRule != null && !tileRule.LeftTiles.Contains(chosenSpriteIdx))
                        tileRule.LeftTiles.Add(chosenSpriteIdx);
                    break;
                case 4:
                    if (tileRule != null && !tileRule.RightTiles.Contains(chosenSpriteIdx))
                        tileRule.RightTiles.Add(chosenSpriteIdx);
                    break;
                default: throw new Exception("Unexpected");
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.DarkSlateGray);
            game.DrawStyledString("Tile Rules Editor", new Vector2(10, 10), TextStyleEnum.HEADER_1);

            TileRule tileRule = GameStateGameModeEditor.TileRules.GetTileRule(CurrentTile);

            // Without a rule for CurrentTile, only the background and the heading are drawn.
            if (tileRule != null)
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(CurrentTile), new Rectangle(new Point(BaseGame.GameWindowWidth / 2 - size.X / 2, BaseGame.GameWindowHeight / 2 - size.Y / 2), size), Color.White);

                DrawDirection(game, tileRule.UpTiles, UpTileIdx, upTileRect);
                DrawDirection(game, tileRule.DownTiles, DownTileIdx, downTileRect);
                DrawDirection(game, tileRule.LeftTiles, LeftTileIdx, leftTileRect);
                DrawDirection(game, tileRule.RightTiles, RightTileIdx, rightTileRect);
            }
        }

        /// <summary>
        /// Draws a label of index plus one over the list count, such as "2 / 3", above the box. The
        /// box then shows the indexed sprite, or a plain white box when the index is out of range
        /// or the list is empty.
        /// </summary>
        private void DrawDirection(BaseGame game, System.Collections.Generic.List<int> tiles, int shownTileIdx, Rectangle spriteLoc)
        {
            game.DrawStyledString((shownTileIdx + 1) + " / " + tiles.Count, new Vector2(spriteLoc.Center.X, spriteLoc.Y - 20), TextStyleEnum.BUTTON, MonoProtoFramework.GUI.TextAlignment.CenterMid);
            if (shownTileIdx != -1 && tiles.Count > shownTileIdx)
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(tiles[shownTileIdx]), spriteLoc, Color.White);
            }
            else
            {
                game.DrawColoredRectangle(spriteLoc, Color.White);
            }
        }
    }
}
