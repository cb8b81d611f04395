/*
 * Edits the season texture table in SeasonSpriteManager, where each entry is keyed by a background
 * texture index and holds one texture per season. VIEW tiles the five season textures of the entry
 * at enumeration position DisplayIdx across the screen, and TEXTURE_SELECT shows a filtered grid
 * of all background textures to pick from. Update handles keys, scrolling and panning, while
 * DrawOverlay both draws and hit tests: it sets currentTexture, imageWidth and selected_texture,
 * and starts edits that SelectedTexture applies. DrawOverlay also changes the global
 * CURRENT_SEASON while tiling.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor
{
    class SeasonTextureEditor : EditorMode
    {
        /// <summary>
        /// Position of the shown entry in the dictionary's enumeration order, not a key;
        /// DrawOverlay walks the table to find it.
        /// </summary>
        int DisplayIdx = 0;
        /// <summary>
        /// Inside this class the name EditorMode refers to this enum, not the base class.
        /// </summary>
        enum EditorMode
        {
            TEXTURE_SELECT,
            VIEW
        }

        EditorMode editorMode = EditorMode.VIEW;
        private string FilterName = "";
        /// <summary>
        /// True when the next selection adds a new entry rather than replacing one season of the
        /// shown entry.
        /// </summary>
        bool addingnew;
        bool autopan = false;
        /// <summary>
        /// Season slot, 0 to 4, being replaced; editing slot 0 can also move the entry to a new
        /// key, see SelectedTexture.
        /// </summary>
        int editingSeason;

        int textureYOffset;

        int selected_texture;
        /// <summary>
        /// Texture currently in the slot being edited, outlined in gold in the grid.
        /// </summary>
        int existing_selected_texture;

        /// <summary>
        /// Horizontal pan of the tiled view, kept at or below 0 by scrolling and dragging.
        /// </summary>
        int xOffset;
        /// <summary>
        /// imageWidth and currentTexture are refreshed by DrawOverlay, so Update and
        /// SelectedTexture use values from the last drawn frame.
        /// </summary>
        int imageWidth;
        int currentTexture;
        /// <summary>
        /// Finds the enumeration position of texture among the keys; if it isn't a key DisplayIdx
        /// stays 0.
        /// </summary>
        public SeasonTextureEditor(int texture)
        {
            int idx = 0;
            foreach (var item in MonoProtoFramework.SeasonSpriteManager.SeasonToTextureFileIndex)
            {
                if (item.Key == texture)
                {
                    DisplayIdx = idx;
                    return;
                }
                idx++;
            }
        }

        public override void Update()
        {
            // While the grid is open, typed keys go to the filter text.
            BaseGame.IsInputtingText = editorMode == EditorMode.TEXTURE_SELECT;
            if (editorMode == EditorMode.TEXTURE_SELECT)
            {
                if (BaseGame.WasKeyPressed_Old(Keys.Escape))
                {
                    editorMode = EditorMode.VIEW;
                }
                // Enter applies selected_texture, the texture last hovered in DrawOverlay.
                if (BaseGame.WasKeyPressed_Old(Keys.Enter))
                {
                    SelectedTexture();
                }
                FilterName = BaseGame.CheckForTextInput(FilterName, out var _, true, 32, -1);



                // Scrolling up moves the grid down by 100 but never past the top at 0; scrolling
                // down has no limit.
                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    this.textureYOffset += 100;

                    if (this.textureYOffset > 0)
                    {
                        this.textureYOffset = 0;
                    }
                }
                else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    this.textureYOffset -= 100;
                }
            }
            else if (editorMode == EditorMode.VIEW)
            {
                if (BaseGame.WasKeyPressed_Old(Keys.Escape))
                {
                    Finished = true;
                }

                if (BaseGame.WasKeyPressed_Old(Keys.F7))
                {
                    FindUnhookedTexturesToSetup();
                }

                // Auto-pan moves one pixel per update and wraps to 0 after five image widths; for
                // a 400 wide image that happens once xOffset passes -2000.
                if (autopan)
                {
                    xOffset--;
                    if (xOffset < -this.imageWidth *5)
                    {
                        xOffset = 0;
                    }
                }
                if (BaseGame.WasKeyPressed_Old(Keys.Space))
                {
                    autopan = !autopan;
                }



                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    this.xOffset += 100;

                    if (this.xOffset > 0)
                    {
                        this.xOffset = 0;
                    }
                }
                else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    this.xOffset -= 100;
                }

                // Dragging pans by five times the mouse movement and stops auto-pan.
                if (BaseGame.mouseInput.mouseLeftPressed)
                {
                    xOffset += (int)BaseGame.mouseInput.GetPositionChange().X *5;
                    autopan = false;
                    if (xOffset > 0)
                    {
                        xOffset = 0;
                    }
                }
            }

            //Ctrl + S saves the season texture list
            if (BaseGame.IsCtrlDown() && BaseGame.WasKeyPressed_Old(Keys.S))
            {
                MonoProtoFramework.SeasonSpriteManager.SaveSeasonTextureList();
                BaseGame.AddBanner("Saved season texture setup");
            }

            // This and the keys below work in both modes, even while filter text is typed. The
            // brackets step DisplayIdx and wrap at either end; with an empty table '[' leaves it
            // at -1, which matches no entry.
            if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets))
            {
                DisplayIdx--;
                if (DisplayIdx < 0)
                {
                    DisplayIdx = MonoProtoFramework.SeasonSpriteManager.SeasonToTextureFileIndex.Count - 1;
                }
            }
            if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets))
            {

                DisplayIdx++;
                if (DisplayIdx > MonoProtoFramework.SeasonSpriteManager.SeasonToTextureFileIndex.Count - 1)
                {
                    DisplayIdx = 0;
                }
            }

            // Plus opens the grid with addingnew set, so the chosen texture becomes a new entry.
            if (BaseGame.WasKeyPressed_Old(Keys.OemPlus))
            {
                addingnew = true;
                editorMode = EditorMode.TEXTURE_SELECT;
            }
        }

        /// <summary>
        /// Finds the textures that exist in the base game but arent hooked up in a new game
        /// 
        /// And textures that exist but arent called something
        /// </summary>
        private void FindUnhookedTexturesToSetup()
        {
            //First find the 'default' textures, the original game
            Dictionary<int, int> unhooked_default = new Dictionary<int, int>();



            // For each entry, builds a spring name from its Spring texture's file name, so
            // "Oak.png" becomes "Oak Sp", and looks it up; a non-zero index counts as found.
            foreach (var item in SeasonSpriteManager.SeasonToTextureFileIndex)
            {
                int texture = BaseGame.GetBackgroundTextureIndex(((AutoReloadedAsset)BaseGame.GetTexture(item.Value.Spring)).FileName.Replace(".png", " Sp"), true);

                if (texture != 0)
                {
                    unhooked_default.Add(item.Key, texture);
                }
            }

            BaseGame.AddBanner(unhooked_default.Count + " textures found");

            //then of the existing backgrounds find the ' Sp' textures, ie. spring textures

            HashSet<int> SpringFiles = new HashSet<int>();

            for (int i = 0; i < BaseGame.BackgroundTextureCount; i++)
            {
                if (((AutoReloadedAsset)BaseGame.GetTexture(i)).FileName.EndsWith(" Sp.png"))
                {
                    SpringFiles.Add(i);
                }
            }

            BaseGame.AddBanner(SpringFiles.Count + " spring files found");

            //then remove each ones we know about
            foreach (var f in unhooked_default)
            {
                SpringFiles.Remove(f.Value);
            }

            // After these removals, SpringFiles holds only spring files that neither matched a
            // derived name nor are already an entry's Spring texture.
            foreach (var item in MonoProtoFramework.SeasonSpriteManager.SeasonToTextureFileIndex)
            {
                SpringFiles.Remove(item.Value.Spring);
            }


            BaseGame.AddBanner(SpringFiles.Count + " spring files unhooked");

            foreach (var f in SpringFiles)
            {
                Command.Print(((AutoReloadedAsset)BaseGame.GetTexture(f)).FileName + " unhooked");
            }




            foreach (var item in unhooked_default)
            {
                // The derived matches are stored as each entry's Spring texture only after the
                // counts and printout above.
                SeasonSpriteManager.SeasonToTextureFileIndex[item.Key].Spring = item.Value;
            }

            //then find things called 'unknown'

            List<string> unrecognisedFiles = Directory.GetFiles("Summer").ToList();
            // Lists files in the Summer folder, relative to the working directory, and drops each
            // that has a background texture of that name once the "Summer\" prefix from GetFiles
            // is stripped; i steps back after RemoveAt so the next file isn't skipped.
            for (int i = 0; i < unrecognisedFiles.Count; i++)
            {
                if (BaseGame.HasBackgroundTextureCalled(unrecognisedFiles[i].Replace("Summer\\", "")))
                {
                    unrecognisedFiles.RemoveAt(i);
                    i--;
                }
            }

            BaseGame.AddBanner(unrecognisedFiles.Count + " unrecognised files");

            foreach (var f in unrecognisedFiles)
            {
                Command.Print(f + " unknown");
            }
        }

        private void SelectedTexture()
        {
            if (addingnew)
            {
                // If the texture is already a key nothing happens and the grid stays open;
                // otherwise the view jumps to the last enumeration position.
                if (!SeasonSpriteManager.SeasonToTextureFileIndex.ContainsKey(selected_texture))
                {

                    SeasonSpriteManager.AddTextureForSeason(selected_texture);

                    DisplayIdx = SeasonSpriteManager.SeasonToTextureFileIndex.Count-1;

                    editorMode = EditorMode.VIEW;
                }

            }
            else
            {

                // Replacing needs the shown entry to still exist as a key; otherwise the grid
                // stays open.
                if (SeasonSpriteManager.SeasonToTextureFileIndex.ContainsKey(currentTexture))
                {
                    // Editing slot 0 with a texture that isn't yet a key moves the entry to that
                    // key first; for example entry 12 with slot 0 set to 40 becomes an entry keyed
                    // 40 whose slot 0 is 40.
                    if(editingSeason == 0 && currentTexture != selected_texture && !SeasonSpriteManager.SeasonToTextureFileIndex.ContainsKey(selected_texture))
                    {
                        SeasonSpriteManager.SeasonToTextureFileIndex.Add(selected_texture, SeasonSpriteManager.SeasonToTextureFileIndex[currentTexture]);
                        SeasonSpriteManager.SeasonToTextureFileIndex.Remove(currentTexture);

                        currentTexture = selected_texture;
                    }

                    SeasonSpriteManager.SeasonToTextureFileIndex[currentTexture].SetSeasonTextureIdx(editingSeason, selected_texture);
                    editorMode = EditorMode.VIEW;
                }
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Microsoft.Xna.Framework.Color.DarkSlateGray);
            if (editorMode == EditorMode.VIEW)
            {
                //draw all the texture
                int idx = 0;


                // Walks the table to the entry at DisplayIdx and records its key as
                // currentTexture.
                foreach (var item in MonoProtoFramework.SeasonSpriteManager.SeasonToTextureFileIndex)
                {
                    if (idx == DisplayIdx)
                    {
                        this.currentTexture = item.Key;
                        Rectangle rect = new Rectangle(xOffset, 70, 0, 0);
                        // Width is taken for whatever CURRENT_SEASON holds before the loop below
                        // changes it.
                        this.imageWidth = BaseGame.GetBackgroundTexture(item.Value.GetSeasonTextureIdx()).Bounds.Width;
                        //draw the 5
                        while (rect.X < BaseGame.GameWindowWidth)
                        {
                            // Setting the global CURRENT_SEASON to each slot makes
                            // GetSeasonTextureIdx return that season's texture; the global is left
                            // at the last slot drawn. The five textures repeat side by side until
                            // the screen width is filled.
                            for (int i = 0; i < 5; i++)
                            {
                                MonoProtoFramework.SeasonSpriteManager.CURRENT_SEASON = i;
                                rect.Size = BaseGame.GetBackgroundTexture(item.Value.GetSeasonTextureIdx()).Bounds.Size;

                                game.DrawLine(Microsoft.Xna.Framework.Color.White, new Microsoft.Xna.Framework.Vector2(rect.X, 0), new Microsoft.Xna.Framework.Vector2(rect.X, BaseGame.GameWindowHeight), 2);

                                game.renderer.SpriteBatch.Draw(BaseGame.GetBackgroundTexture(item.Value.GetSeasonTextureIdx()), rect, Microsoft.Xna.Framework.Color.White);

                                // Hover is tested per tile, so a right-click or Delete acts on the
                                // season under the mouse in any repeat.
                                if (rect.Intersects(BaseGame.mouseInput.MousePosition))
                                {
                                    //If the user right clicks the texture, choose a new one
                                    if (BaseGame.mouseInput.mouseRightClickedOnScreen)
                                    {
                                        editingSeason = i;
                                        addingnew = false;
                                        // Read while CURRENT_SEASON is i, so this is the clicked
                                        // slot's texture.
                                        this.existing_selected_texture = item.Value.GetSeasonTextureIdx();
                                        editorMode = EditorMode.TEXTURE_SELECT;
                                    }

                                    //if the user hits delete set it to none
                                    if (BaseGame.WasKeyPressed_Old(Keys.Delete))
                                    {
                                        MonoProtoFramework.SeasonSpriteManager.SeasonToTextureFileIndex[item.Key].SetSeasonTextureIdx(i, MonoProtoFramework.SeasonSpriteManager.SeasonToTextureFileIndex[item.Key].None);
                                    }
                                }

                                // Labels are skipped within 300 pixels of the right edge.
                                if (rect.X < BaseGame.GameWindowWidth - 300)
                                {
                                    game.DrawString(GameStatePlayGame.ConvertSeasonToName(i), new Microsoft.Xna.Framework.Vector2(rect.X, 10));
                                    game.DrawString((string)((AutoReloadedAsset)BaseGame.GetTexture(item.Value.GetSeasonTextureIdx())).FileName, new Microsoft.Xna.Framework.Vector2(rect.X, 40));
                                }

                                rect.X += BaseGame.GetBackgroundTexture(item.Value.GetSeasonTextureIdx()).Bounds.Width;

                                //only draw if it can be seen
                                if (rect.X >= BaseGame.GameWindowWidth)
                                {
                                    // Leaving the for loop also ends the while, whose test fails
                                    // for the same X.
                                    break;
                                }

                            }
                        }

                        game.DrawString((string)((AutoReloadedAsset)BaseGame.GetTexture(item.Value.GetSeasonTextureIdx())).FileName, new Microsoft.Xna.Framework.Vector2(10, BaseGame.GameWindowHeight - 40));

                        break;
                    }
                    idx++;
                }

                game.DrawString("Texture file count " + MonoProtoFramework.SeasonSpriteManager.SeasonToTextureFileIndex.Count, new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth - 10, 10), Microsoft.Xna.Framework.Color.White, MonoProtoFramework.GUI.TextAlignment.RIGHT);
                game.DrawString("Current is " + DisplayIdx, new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth - 10, 40), Microsoft.Xna.Framework.Color.White, MonoProtoFramework.GUI.TextAlignment.RIGHT);
                return;
            }



            if (editorMode == EditorMode.TEXTURE_SELECT)
            {
                // Holding Alt hides the grid and instead shows the key texture of the entry at
                // DisplayIdx at full size.
                if (!BaseGame.IsAltDown())
                {
                    Rectangle btn = new Rectangle(0, textureYOffset, 128, 128);

                    for (int i = 0; i < BaseGame.BackgroundTextureCount; i++)
                    {
                        // An empty filter matches every texture; otherwise the file name must
                        // contain the filter, ignoring case.
                        if (FilterName == "" || ((AutoReloadedAsset)BaseGame.GetTexture(i)).FileName.IndexOf(FilterName, System.StringComparison.InvariantCultureIgnoreCase) != -1)
                        {
                            game.renderer.SpriteBatch.Draw(BaseGame.GetBackgroundTexture(i), btn, Microsoft.Xna.Framework.Color.White);
                            if (existing_selected_texture == i)
                            {
                                game.DrawRectOutline(Microsoft.Xna.Framework.Color.Gold, btn);
                            }

                            // Hovering selects a texture and a left click applies it at once, so
                            // selection happens while drawing.
                            if (btn.Intersects(BaseGame.mouseInput.MousePosition))
                            {
                                game.DrawRectOutline(Microsoft.Xna.Framework.Color.White, btn, 3);
                                selected_texture = i;
                                if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                                {
                                    SelectedTexture();
                                }
                            }
                            else
                            {
                                game.DrawRectOutline(Microsoft.Xna.Framework.Color.White, btn);
                            }
                            btn.X += btn.Width;
                            // A row wraps once X passes half the window width, so a tile can start
                            // at the midpoint and end 128 pixels past it, where the preview below
                            // begins.
                            if (btn.X > BaseGame.GameWindowWidth / 2)
                            {
                                btn.X = 0;
                                btn.Y += btn.Height;
                            }

                            if (btn.Y > BaseGame.GameWindowHeight)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    int idx = 0;

                    foreach (var item in MonoProtoFramework.SeasonSpriteManager.SeasonToTextureFileIndex)
                    {
                        if (DisplayIdx == idx)
                        {
                            game.renderer.SpriteBatch.Draw(BaseGame.GetBackgroundTexture(item.Key), new Rectangle(0, 0, BaseGame.GetBackgroundTexture(item.Key).Bounds.Width, BaseGame.GetBackgroundTexture(item.Key).Bounds.Height), Microsoft.Xna.Framework.Color.White);
                        }
                        idx++;
                    }
                }

                // Full-size preview of the hovered or last chosen texture, right of the grid.
                game.renderer.SpriteBatch.Draw(BaseGame.GetBackgroundTexture(selected_texture), new Rectangle(BaseGame.GameWindowWidth / 2 + 128, 0, BaseGame.GetBackgroundTexture(selected_texture).Bounds.Width, BaseGame.GetBackgroundTexture(selected_texture).Bounds.Height), Microsoft.Xna.Framework.Color.White);
                game.DrawString("Texture is " + this.selected_texture, new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth - 10, 10), Microsoft.Xna.Framework.Color.White, MonoProtoFramework.GUI.TextAlignment.RIGHT);
                game.DrawString("Name is " + ((AutoReloadedAsset)BaseGame.GetTexture(this.selected_texture)).FileName, new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth - 10, 40), Microsoft.Xna.Framework.Color.White, MonoProtoFramework.GUI.TextAlignment.RIGHT);
                game.DrawString("Filter names to contain " + FilterName, new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth / 2, 40), Microsoft.Xna.Framework.Color.White, MonoProtoFramework.GUI.TextAlignment.RIGHT);
            }
        }
    }
}
