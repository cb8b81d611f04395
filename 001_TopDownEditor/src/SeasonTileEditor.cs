/*
 * Full-screen editor for season tile sets. Each set is a SeasonTile holding a current tile plus
 * spring, summer, autumn and winter variants. SeasonTileManager.seasonTileLinks maps every tile ID
 * of a set to the same SeasonTile, so each pass over it uses a HashSet to handle each set once.
 * Update scrolls, saves and closes, while DrawOverlay draws the sets and also takes clicks. A
 * picked sprite comes back through the static ChosenSprite callback, which is why the selection
 * state is static.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class SeasonTileEditor
    {
        /// <summary>
        /// Set by Escape in Update and cleared again by Cleanup.
        /// </summary>
        public bool Finished;

        /// <summary>
        /// Vertical scroll in pixels, kept between MaxOffset and 0 and moved in steps of 40.
        /// </summary>
        private int DisplayOffset;
        static string Tooltip = "";
        /// <summary>
        /// Shared by the click handling and ChosenSprite: it holds the set a left click edits or a
        /// right click deletes.
        /// </summary>
        static SeasonTile changethis = null;

        /// <summary>
        /// Which slot of changethis ChosenSprite writes; NONE means the current tile.
        /// </summary>
        static SeasonEnum tiletypeToChange = SeasonEnum.NONE;
        private int CurrentUniqueSeasonTileCount;

        /// <summary>
        /// Approximates the scroll limit from the sets beyond ten, using integer division. For a
        /// 1000-pixel window and 30 sets: 1000/200 = 5, 40/5 = 8, and (30 - 10) * -8 = -160.
        /// </summary>
        private int MaxOffset { get { return (CurrentUniqueSeasonTileCount - 10) * -(40 / (BaseGame.GameWindowWidth / 200)); } }

        public void Update()
        {
            if(BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                Finished = true;
            }
            if(BaseGame.IsCtrlDown() && BaseGame.WasKeyPressed_Old(Keys.S))
            {
                SeasonTileManager.SaveSeasonTiles();
                BaseGame.AddBanner("Saving season tiles");
            }

            if(BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                // Scrolling the wheel down moves the content up, but no further than MaxOffset.
                DisplayOffset = Math.Max(MaxOffset, DisplayOffset - 40);
            }
            if(BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                DisplayOffset += 40;
                if(DisplayOffset > 0)
                {
                    DisplayOffset = 0;
                }
            }
        }

        public void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);
            game.DrawString("Season Tile Editor", new Vector2(40, 20), Color.Black);
            HashSet<SeasonTile> done = new HashSet<SeasonTile>();
            int offset = 20;
            int offsety = 40 + DisplayOffset;
            Tooltip = "";
            // Clearing this first means a right click on no cell deletes nothing; a cell under the
            // cursor sets changethis again in the loop below.
            if(BaseGame.mouseInput.mouseRightClickedOnScreen)
            {
                changethis = null;
            }
            foreach (var item in SeasonTileManager.seasonTileLinks)
            {
                // Rows scrolled above y 40 are not drawn, but they still advance the layout below,
                // so later rows stay in place.
                if(offsety >= 40 && !done.Contains(item.Value))
                {
                    Rectangle x = new Rectangle(offset, offsety, 32, 32);
                    // The first cell shows the sprite of the first dictionary key met for this
                    // set. It is outlined red when the current tile equals the spring tile.
                    CheckClickAndGoToSpriteList(item.Value, SeasonEnum.NONE, item.Value.CurrentTile, x, "Current");
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(item.Key), x, Color.White);
                    if(item.Value.CurrentTile == item.Value.SpringTile)
                    {
                        game.DrawRectOutline(Color.Red, x, 2);
                    }

                    x = new Rectangle(offset + 40, offsety, 32, 32);
                    CheckClickAndGoToSpriteList(item.Value, SeasonEnum.SPRING, item.Value.SpringTile, x, "Spring");
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(item.Value.SpringTile), x, Color.White);


                    x = new Rectangle(offset + 80, offsety, 32, 32);
                    CheckClickAndGoToSpriteList(item.Value, SeasonEnum.SUMMER, item.Value.SummerTile, x, "Summer");
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(item.Value.SummerTile), x, Color.White);

                    x = new Rectangle(offset + 120, offsety, 32, 32);
                    CheckClickAndGoToSpriteList(item.Value, SeasonEnum.AUTUMN, item.Value.AutumnTile, x, "Autumn");
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(item.Value.AutumnTile), x, Color.White);

                    x = new Rectangle(offset + 160, offsety, 32, 32);
                    CheckClickAndGoToSpriteList(item.Value, SeasonEnum.WINTER, item.Value.WinterTile, x, "Winter");
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(item.Value.WinterTile), x, Color.White);

                    game.DrawRectOutline(Color.Black, new Rectangle(offset - 5, offsety - 4, 200, 40), 1);
                }
                if(!done.Contains(item.Value))
                {
                    done.Add(item.Value);
                    // Each set is 200 pixels wide; the layout wraps to a new 40-pixel row once
                    // offset + 400 reaches the window width.
                    if(offset + 400 < BaseGame.GameWindowWidth)
                    {
                        offset += 200;
                    }
                    else
                    {
                        offset = 20;
                        offsety += 40;
                    }
                }
            }
            // Deleting after the loop keeps seasonTileLinks unchanged while it is enumerated.
            // Every key of the set is removed, so the whole set disappears.
            if(BaseGame.mouseInput.mouseRightClickedOnScreen && changethis != null)
            {
                SeasonTileManager.seasonTileLinks.Remove(changethis.CurrentTile);
                SeasonTileManager.seasonTileLinks.Remove(changethis.SpringTile);
                SeasonTileManager.seasonTileLinks.Remove(changethis.SummerTile);
                SeasonTileManager.seasonTileLinks.Remove(changethis.AutumnTile);
                SeasonTileManager.seasonTileLinks.Remove(changethis.WinterTile);

            }
            if(Tooltip != "")
            {
                // Tooltip was reset above and is set only by hovering over a cell in this frame.
                game.DrawStringInBox(Tooltip, BaseGame.mouseInput.MousePosition.Center.ToVector2() + new Vector2(0, -30), Color.White, Color.DarkSlateBlue, 4);
            }
        }

        /// <summary>
        /// A left click opens the sprite picker preset to this cell's tile and subscribes
        /// ChosenSprite for the result. A right click only marks the set for deletion, and hovering
        /// sets the tooltip.
        /// </summary>
        private static void CheckClickAndGoToSpriteList(SeasonTile changing, SeasonEnum toChange, int tileid, Rectangle pos, string purpose)
        {
            if(BaseGame.mouseInput.MousePosition.Intersects(pos))
            {
                if(BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    changethis = changing;
                    tiletypeToChange = toChange;
                    BaseGame.ToggleSpriteListEditorMode();
                    BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED);
                    BaseGame.spriteListEditor.SetSelectedSpriteIndex(tileid);
                    BaseGame.spriteListEditor.SetPurpose("Set sprite for " + purpose);
                    // ChosenSprite assigns null to this event afterwards, so handlers added here
                    // never stack up across picks.
                    GameStateGameModeEditor.returnFromSpriteEditorAction += ChosenSprite;
                }
                else if(BaseGame.mouseInput.mouseRightClickedOnScreen)
                {
                    changethis = changing;
                }
                else
                {
                    Tooltip = purpose + ":" + tileid;
                }
            }
        }

        /// <summary>
        /// Writes newTile into the chosen slot, then re-keys the dictionary. The old ID is removed
        /// only if it still points at this set, and newTile is added only if no set owns it, so an
        /// ID already used by another set stays with that set.
        /// </summary>
        private static void ChosenSprite(int newTile)
        {
            if(changethis != null)
            {
                int tileBefore = -1;
                switch (tiletypeToChange)
                {
                    case SeasonEnum.SPRING:
                        tileBefore = changethis.SpringTile;
                        changethis.SpringTile = newTile;
                        break;
                    case SeasonEnum.SUMMER:
                        tileBefore = changethis.SummerTile;
                        changethis.SummerTile = newTile;
                        break;
                    case SeasonEnum.AUTUMN:
                        tileBefore = changethis.AutumnTile;
                        changethis.AutumnTile = newTile;
                        break;
                    case SeasonEnum.WINTER:
                        tileBefore = changethis.WinterTile;
                        changethis.WinterTile = newTile;
                        break;
                    case SeasonEnum.NONE:
                        tileBefore = changethis.CurrentTile;
                        changethis.CurrentTile = newTile;
                        break;
                    default:
                        break;
                }
                if (SeasonTileManager.seasonTileLinks.ContainsKey(tileBefore) && SeasonTileManager.seasonTileLinks[tileBefore] == changethis)
                {
                    SeasonTileManager.seasonTileLinks.Remove(tileBefore);
                }
                if (!SeasonTileManager.seasonTileLinks.ContainsKey(newTile))
                {
                    SeasonTileManager.seasonTileLinks.Add(newTile, changethis);
                }
                
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction = null;
        }

        /// <summary>
        /// Walks the sets in the same way DrawOverlay does, moving population up 40 per wrapped
        /// row, and scrolls to the set containing tileID. If none contains it and tileID is not -1,
        /// it creates a new set from that tile with all variants 0 and scrolls to the end.
        /// </summary>
        internal void Setup(int tileID)
        {
            CalculateCurrentUniqueSeasonTileCount();
            DisplayOffset = 0;
            HashSet<SeasonTile> done = new HashSet<SeasonTile>();
            int population = 40;
            int offset = 20;
            foreach (var item in SeasonTileManager.seasonTileLinks)
            {
                if (!done.Contains(item.Value))
                {
                    done.Add(item.Value);
                    if (offset + 200 < BaseGame.GameWindowWidth)
                    {
                        offset += 200;
                    }
                    else
                    {
                        offset = 20;
                        population -= 40;
                    }
                }
                if (item.Value.ContainsID(tileID))
                {
                    DisplayOffset = Math.Max(MaxOffset, population);
                    
                    return;
                }
            }
            if(tileID != -1)
            {
                SeasonTileManager.AddSeasonTile(tileID, 0, 0, 0, 0);
            }
            DisplayOffset = MaxOffset;
        }

        /// <summary>
        /// Counts distinct SeasonTile objects, since several keys point to each one; MaxOffset
        /// depends on this count.
        /// </summary>
        private void CalculateCurrentUniqueSeasonTileCount()
        {
            CurrentUniqueSeasonTileCount = 0;
            HashSet<SeasonTile> done = new HashSet<SeasonTile>();
            foreach (var item in SeasonTileManager.seasonTileLinks)
            {
                
                if (!done.Contains(item.Value))
                {
                    done.Add(item.Value);
                    CurrentUniqueSeasonTileCount++;
                }
            }
        }

        /// <summary>
        /// Clears Finished so the editor can be opened again.
        /// </summary>
        internal void Cleanup()
        {
            Finished = false;
        }
    }
}
