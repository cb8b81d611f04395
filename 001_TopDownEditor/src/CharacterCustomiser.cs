/*
 * An editor screen for recoloring a player character. It shows the character's source textures at
 * double size, lists every pixel color as a swatch, and lets the user overwrite every pixel of one
 * original color with a color chosen in a picker. SetupForCharacter loads the textures and calls
 * CompileColorCount, which counts each color and records the pixel positions where it occurs in
 * each texture. DrawOverlay records which swatch or texture pixel is under the mouse, and the next
 * Update reads those values for clicks. ChangedColor and ReplaceColorsInTexture then rewrite the
 * texture pixels. Color.White is used throughout to mean "nothing selected", so white itself can
 * never be picked or edited.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;
using static TopDownEditor.CharacterCustomiser;

namespace TopDownEditor
{
    class CharacterCustomiser : EditorMode
    {
        private static int spriteToCustomise = 0;
        /// <summary>
        /// Inclusive upper bound for CurrentPreset, giving 20 presets (0 to 19) that wrap around
        /// when cycled with Left and Right.
        /// </summary>
        private static int MAX_PRESET = 19;

        /// <summary>
        /// Vertical offset passed to every texture display. Each wheel step moves it by 100.
        /// </summary>
        private int ScrollOffset = 0;

        private List<CustomiserCharacterTextureDisplay> textureList = new List<CustomiserCharacterTextureDisplay>();

        /// <summary>
        /// The original color currently being edited. White means no color is selected, and
        /// ChangedColor does nothing.
        /// </summary>
        Color changingColor = Color.White;

        /// <summary>
        /// The current character's distinct colors, sorted from fewest to most pixels, and rebuilt
        /// by CompileColorCount.
        /// </summary>
        List<Color> colorCountOrder = new List<Color>();
        
        private int CurrentPreset;
        /// <summary>
        /// Maps each original color that has a replacement to the color now written in its place.
        /// It is cleared whenever a character is set up.
        /// </summary>
        private static Dictionary<Color, Color> baseColorToCurrent = new Dictionary<Color, Color>();
        /// <summary>
        /// For each texture, maps each color found at compile time to the flat row-major pixel
        /// indices (y * width + x) where it occurs. The indices are never updated after a recolor,
        /// so a base color can be recolored again any number of times and still hits the same
        /// pixels.
        /// </summary>
        static Dictionary<Texture2D, Dictionary<Color, HashSet<int>>> baseColorLookupList;
        /// <summary>
        /// Counts calls to ReplaceColorsInTexture. It appears only in exception messages.
        /// </summary>
        private static int ReplaceCount = 0;

        /// <summary>
        /// The swatch under the mouse during the last DrawOverlay, or White if none.
        /// </summary>
        private static Color mouseOverColor;
        /// <summary>
        /// The texture pixel under the mouse, written by DrawColorForLocation. DrawOverlay resets
        /// it every frame.
        /// </summary>
        private static Color sourceMouseOverColor = Color.White;

        public static Texture2D characterColorTexture;
        private int CharacterColorTexture = -1;


        private GUIControlColor colorpicker;

        enum DisplayedCharacter
        {
            B,
            G,
            M,
            W
        }

        DisplayedCharacter character;

        /// <summary>
        /// Pixel counts per color for every character shown so far. Entries for earlier characters
        /// are kept, so DrawOverlay draws swatches for all of them.
        /// </summary>
        Dictionary<DisplayedCharacter, Dictionary<Color, int>> ColorsPerCharacter = new Dictionary<DisplayedCharacter, Dictionary<Color, int>>();

        /// <summary>
        /// SetupForCharacter(B) matches the default value of the character field, which
        /// CompileColorCount reads instead of its argument.
        /// </summary>
        public CharacterCustomiser()
        {
            DrawInWorld = false;

            spriteToCustomise = GameStateGameModeEditor.previewPlayer.GetDefaultSprite();

            CharacterColorTexture = BaseGame.GetBackgroundTextureIndex("CharacterColors", true);
            characterColorTexture = BaseGame.GetBackgroundTexture(CharacterColorTexture);

            SetupForCharacter(DisplayedCharacter.B);

            colorpicker = new GUIControlColor(new Rectangle(1100,5,200,30), "Color", Color.White);
            colorpicker.ChangedColor = ChangedColor;
        }

        /// <summary>
        /// Writes the picker color into every pixel position that originally held changingColor, in
        /// each texture containing it. The positions come from baseColorLookupList, so earlier
        /// replacements of the same base color don't matter.
        /// </summary>
        void ChangedColor()
        {
            if(changingColor != Color.White)
            {
                foreach(var pair in baseColorLookupList)
                {
                    if(pair.Value.ContainsKey(changingColor))
                    {
                        ReplaceColorsInTexture(pair.Key, colorpicker.GetColor(), pair.Value[changingColor]);
                    }
                }

                baseColorToCurrent[changingColor] = colorpicker.GetColor();
            }
        }

        public override void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                Finished = true;
            }

            colorpicker.Update();

            // Left from 0 wraps to 19, and Right from 19 wraps to 0. The preset is only displayed
            // by DrawOverlay.
            if (BaseGame.WasKeyPressed_Old(Keys.Left))
            {
                int tempInt = CurrentPreset;
                CurrentPreset--;
                if (CurrentPreset < 0)
                {
                    CurrentPreset = MAX_PRESET;
                }
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Right))
            {
                int tempInt = CurrentPreset;
                CurrentPreset++;
                if (CurrentPreset > MAX_PRESET)
                {
                    CurrentPreset = 0;
                }
            }

            // N and M step back and forward through the four characters, wrapping between B and W.
            // The field is updated before SetupForCharacter because CompileColorCount reads the
            // field.
            if (BaseGame.WasKeyPressed_Old(Keys.N))
            {
                if(character == DisplayedCharacter.B)
                {
                    character = DisplayedCharacter.W;
                }
                else
                {
                    character--;
                }

                SetupForCharacter(character);
            }
            if (BaseGame.WasKeyPressed_Old(Keys.M))
            {
                if (character == DisplayedCharacter.W)
                {
                    character = DisplayedCharacter.B;
                }
                else
                {
                    character++;
                }
                SetupForCharacter(character);
            }

            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                ScrollOffset += 100;
            }
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                ScrollOffset -= 100;
            }
            

            // While the left button is held, each texture display checks zoom against the current
            // scroll offset.
            if (BaseGame.mouseInput.mouseLeftPressed)
            {
                for (int i = 0; i < textureList.Count; i++)
                {
                    textureList[i].CheckMouseZoom(ScrollOffset);
                }
            }

            // A hovered swatch takes priority. Otherwise a hovered texture pixel is first matched
            // against replacement values, so clicking a recolored pixel selects its original
            // color. For example, if red was replaced by blue, clicking blue sets the picker to
            // blue and changingColor to red. If there is no match, the pixel is accepted only if
            // it is one of the character's compiled colors.
            if(BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                if(mouseOverColor != Color.White)
                {
                    colorpicker.SetColor(mouseOverColor);
                    changingColor = mouseOverColor;
                }
                else if(sourceMouseOverColor != Color.White)
                {
                    bool foundColor = false;
                    foreach(var pair in baseColorToCurrent)
                    {
                        if(pair.Value == sourceMouseOverColor)
                        {
                            colorpicker.SetColor(sourceMouseOverColor);
                            changingColor = pair.Key;
                            foundColor = true;
                            break;
                        }
                    }

                    if(!foundColor)
                    {
                        for(int i = 0; i < colorCountOrder.Count; i++)
                        {
                            if(sourceMouseOverColor == colorCountOrder[i])
                            {
                                colorpicker.SetColor(sourceMouseOverColor);
                                changingColor = sourceMouseOverColor;
                                foundColor = true;
                                break;
                            }
                        }
                    }
                }
            }

            // Both loops enumerate the same unchanged dictionary, so the i-th SkinColor line
            // belongs to the i-th Base line.
            if(BaseGame.WasKeyPressed_Old(Keys.F7))
            {
                foreach(var pair in baseColorToCurrent)
                {
                    Command.Print("Base:"+ UtilityFunctions.GetColorHexValue(pair.Key));
                }
                Command.Print("Skin:1");

                int i = 0;
                foreach (var pair in baseColorToCurrent)
                {
                    Command.Print("SkinColor:" + i + ":" + UtilityFunctions.GetColorHexValue(pair.Value));
                    i++;
                }
            }

            // Right-clicking a swatch writes its original color back into its original positions,
            // undoing the recolor, and then forgets the mapping.
            if(BaseGame.mouseInput.mouseRightClickedOnScreen)
            {
                if(mouseOverColor != Color.White)
                { 
                    foreach(var pair in baseColorLookupList)
                    {
                        if(pair.Value.ContainsKey(mouseOverColor))
                        {
                            ReplaceColorsInTexture(pair.Key, mouseOverColor, pair.Value[mouseOverColor]);
                        }
                    }

                    baseColorToCurrent.Remove(mouseOverColor);
                }
            }

            // Enter reapplies the current picker color to the selected base color.
            if(BaseGame.WasKeyPressed_Old(Keys.Enter))
            {
                ChangedColor();
            }
        }

        /// <summary>
        /// An unknown lookup key throws. Each texture is shown at twice its size, stacked from y =
        /// 40 with a 20 px gap. For example, a 32x64 texture gets the rectangle (40, 40, 64, 128),
        /// and the next one starts at 40 + 128 + 20 = 188.
        /// </summary>
        void SetupForCharacter(DisplayedCharacter character)
        {
            List<Texture2D> textureIdx = new List<Texture2D>();
            switch (character)
            {
                case DisplayedCharacter.B:
                    textureIdx = CharacterManager.CharacterLookup["PlayerNewMale"].GetSourceTexturesForCharacter();
                    break;
                case DisplayedCharacter.G:
                    textureIdx = CharacterManager.CharacterLookup["PlayerNewFemale"].GetSourceTexturesForCharacter();
                    break;
                case DisplayedCharacter.M:
                    textureIdx = CharacterManager.CharacterLookup["PlayerAdultM"].GetSourceTexturesForCharacter();
                    break;
                case DisplayedCharacter.W:
                    textureIdx = CharacterManager.CharacterLookup["PlayerAdultF"].GetSourceTexturesForCharacter();
                    break;
            }

            textureList.Clear();
            int heightOffset = 40;
            for (int i = 0; i < textureIdx.Count; i++)
            {
                textureList.Add(new CustomiserCharacterTextureDisplay(textureIdx[i], new Rectangle(40, heightOffset, textureIdx[i].Width*2, textureIdx[i].Height*2)));

                heightOffset += textureIdx[i].Height*2 + 20;
            }

            changingColor = Color.White;

            CompileColorCount();
        }

        internal override void Draw(BaseGame game)
        {
            base.Draw(game);
        }

        internal override void DrawOverlay(BaseGame game)
        {
            // Cleared before the textures draw, so it stays White unless a pixel is hovered this
            // frame.
            sourceMouseOverColor = Color.White;

            for (int i = 0; i < textureList.Count; i++)
            {
                textureList[i].Draw(game, ScrollOffset);
            }

            game.DrawString(CurrentPreset.ToString(), new Vector2(10, 40), Color.White);
            game.DrawString(colorCountOrder.Count.ToString(), new Vector2(10, 60), Color.White);

            // Swatch cells are 25 px apart, starting at window width minus 180, and wrap when the
            // next cell would pass the window edge. This gives 7 cells per row, at offsets -180
            // through -30.
            int xOffset = BaseGame.GameWindowWidth - 180;
            int width = 25;
            int yOffset = 40;
            mouseOverColor = Color.White;

            Point tempAddition = new Point();
            Dictionary<Color, Point> cachedLocations = new Dictionary<Color, Point>();

            // Each color claims a cell once, and later characters reuse that cached cell. The 10
            // px tempAddition moves each character to its own 9 px corner, in the order (0,0),
            // (10,0), (0,10), (10,10).
            foreach (var pair in ColorsPerCharacter)
            {
                foreach (var colorPair in pair.Value)
                {
                    Rectangle dispRect = new Rectangle(xOffset + tempAddition.X, yOffset + tempAddition.Y, 9, 9);
                    if(cachedLocations.ContainsKey(colorPair.Key))
                    {
                        dispRect.Location = cachedLocations[colorPair.Key] + tempAddition;
                    }
                    else
                    {
                        cachedLocations.Add(colorPair.Key, dispRect.Location);
                        xOffset += width;
                        if (xOffset + width > BaseGame.GameWindowWidth)
                        {
                            xOffset = BaseGame.GameWindowWidth-180;
                            yOffset += width;
                        }
                    }

                    if(changingColor == colorPair.Key)
                    {
                        // A thick white frame marks the color being edited.
                        game.DrawRectOutline(Color.White, new Rectangle(cachedLocations[colorPair.Key] - new Point(2), new Point(24)), 4);
                    }

                    game.DrawColoredRectangle(dispRect, colorPair.Key);
                    // When swatches overlap the mouse, the last one drawn wins. Its pixel count is
                    // shown.
                    if (dispRect.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        game.DrawString(colorPair.Value + "x", new Vector2(BaseGame.GameWindowWidth-400, 440), Color.Black);
                        mouseOverColor = colorPair.Key;
                    }

                    // A thin white outline marks colors that already have a replacement.
                    if(baseColorToCurrent.ContainsKey(colorPair.Key))
                    {
                        game.DrawRectOutline(Color.White,dispRect, 1);
                    }
                }

                tempAddition.X += 10;
                if (tempAddition.X > 10)
                {
                    tempAddition.X = 0;
                    tempAddition.Y += 10;
                }
            }

            // Lists each original color next to its replacement with hex codes. Rows are 60 px
            // apart, and the pair is 60 px wide.
            Point replaceListLocation = new Point(BaseGame.GameWindowWidth - 200, 600);
            foreach (var pair in baseColorToCurrent)
            {
                game.DrawColoredRectangle(new Rectangle(replaceListLocation, new Point(42)), pair.Key);
                game.DrawString(UtilityFunctions.GetColorHexValue(pair.Key), new Vector2(replaceListLocation.X, replaceListLocation.Y + 50), Color.Black, GlobalFonts.GUIFontSmall);
                game.DrawString(">>", new Vector2(replaceListLocation.X + 50, replaceListLocation.Y + 28), Color.Black, GlobalFonts.GUIFontSmall);
                replaceListLocation.X += 60;
                game.DrawColoredRectangle(new Rectangle(replaceListLocation, new Point(42)), pair.Value);
                game.DrawString(UtilityFunctions.GetColorHexValue(pair.Value), new Vector2(replaceListLocation.X, replaceListLocation.Y + 50), Color.Black, GlobalFonts.GUIFontSmall);

                replaceListLocation.X -= 60;
                replaceListLocation.Y += 60;
            }

            colorpicker.Draw(game);
        }

        /// <summary>
        /// The point is in texture pixel coordinates. Only a point inside the texture bounds reads
        /// its single pixel, shows it, and stores it in sourceMouseOverColor.
        /// </summary>
        internal static void DrawColorForLocation(BaseGame game, Texture2D texture, Point point)
        {
            
            Rectangle pointRect = new Rectangle(point, new Point(1));

            if (texture.Bounds.Intersects(pointRect))
            {
                Color[] cols = new Color[1];
                texture.GetData(0, pointRect, cols, 0, 1);

                game.DrawString("Mousepos color is " + cols[0].R + "|" + cols[0].G + "|" + cols[0].B, new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 20), Color.Black);
                game.DrawColoredRectangle(new Rectangle(BaseGame.GameWindowWidth / 2 - 16, BaseGame.GameWindowHeight - 20, 16, 16), cols[0]);

                sourceMouseOverColor = cols[0];
            }
        }

        /// <summary>
        /// Resets this character's counts, all pixel indices and all replacements, then rescans
        /// every displayed texture. The textures themselves are not restored, so colors changed
        /// earlier are counted as they are now.
        /// </summary>
        void CompileColorCount()
        {
            if(!ColorsPerCharacter.ContainsKey(character))
            {
                ColorsPerCharacter.Add(character, new Dictionary<Color, int>());
            }
            ColorsPerCharacter[character].Clear();

            if (baseColorLookupList == null)
            {
                baseColorLookupList = new Dictionary<Texture2D, Dictionary<Color, HashSet<int>>>();
            }
            else
            {
                baseColorLookupList.Clear();
            }
            baseColorToCurrent.Clear();


            for (int i = 0; i < textureList.Count; i++)
            {
                GetColorCountForTexture(textureList[i].texture);
            }

            colorCountOrder = new List<Color>();
            foreach(var kvp in ColorsPerCharacter[character])
            {
                colorCountOrder.Add(kvp.Key);
            }
            // Sorts in ascending order by count. For example, red:5 and blue:2 give [blue, red].
            colorCountOrder.Sort(delegate (Color setA, Color setB)
            {
                return ColorsPerCharacter[character][setA].CompareTo(ColorsPerCharacter[character][setB]);
            });
        }

        /// <summary>
        /// Reads the whole texture and records, for each pixel, a count and its flat index. If
        /// reading fails, the exception is swallowed and the texture adds nothing.
        /// </summary>
        void GetColorCountForTexture(Texture2D textureID)
        {
            Rectangle textRect = textureID.Bounds;
            Color[] cols = new Color[textRect.Width * textRect.Height];
            try
            {
                textureID.GetData(0, textRect, cols, 0, cols.Length);

                for (int i = 0; i < cols.Length; i++)
                {
                    if (!ColorsPerCharacter[character].ContainsKey(cols[i]))
                    {
                        ColorsPerCharacter[character].Add(cols[i], new int());
                    }
                    ++ColorsPerCharacter[character][cols[i]];

                    if(!baseColorLookupList.ContainsKey(textureID))
                    {
                        baseColorLookupList.Add(textureID, new Dictionary<Color, HashSet<int>>());
                    }
                    if(!baseColorLookupList[textureID].ContainsKey(cols[i]))
                    {
                        baseColorLookupList[textureID].Add(cols[i], new HashSet<int>());
                    }
                    baseColorLookupList[textureID][cols[i]].Add(i);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reads the whole texture, sets newColor at every index inside the array, and writes it
        /// back. Indices beyond the pixel count are skipped. Read and write failures are wrapped
        /// separately, so the message says which step failed.
        /// </summary>
        public static void ReplaceColorsInTexture(Texture2D imageIdx, Color newColor, HashSet<int> locations)
        {
            Rectangle textRect = imageIdx.Bounds;
            ReplaceCount++;

            Color[] cols = new Color[textRect.Width * textRect.Height];
            try
            {
                imageIdx.GetData(0, textRect, cols, 0, cols.Length);

                foreach (var pair in locations)
                {
                    if(cols.Length > pair)
                    {
                        cols[pair] = newColor;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Failed in getting color data on image {0} to replace {1}, lookupcount {2} #{3}", imageIdx, textRect, locations.Count, ReplaceCount), e);
            }

            try
            {
                imageIdx.SetData(0, textRect, cols, 0, cols.Length);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Failed in setting color data on image {0} #{1}", imageIdx, ReplaceCount), e);
            }
        }
    }
}
