/*
 * Keeps a heat value for each item ID, loaded from and saved to a comma-separated text file in the
 * data folder. It also provides an editor mode for setting those values by hand. HeatLevelManager
 * owns the shared static dictionary, and any lookup of an unmapped ID creates a random entry that
 * the next save writes out. HeatLevelEditorMode seeds entries for recipe food ingredients and
 * draws each mapped item with a heat sprite. While drawing, it records which item the mouse is
 * over, and number-pad keys overwrite that item's value in the following Update.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using MonoProtoFramework;

using Newtonsoft.Json;

namespace TopDownEditor
{
    public class HeatLevelManager
    {
        public static Dictionary<int, int> heatLevelMappings = new Dictionary<int, int>();

        private static string filename = "HeatLevels.txt";

        /// <summary>
        /// Rebuilds the dictionary from scratch, so a missing file leaves it empty. Each line must
        /// split into exactly two comma tokens, key then value, or it is skipped. A repeated key
        /// makes Dictionary.Add throw.
        /// </summary>
        public static void LoadHeatLevelMappings()
        {
            heatLevelMappings.Clear();
            string fullfilename = Path.Combine(BaseGame.DataPath, filename);

            if (File.Exists(fullfilename))
            {
                using (StreamReader sr = new StreamReader(fullfilename))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        string[] tokens = line.Split(',');
                        if (tokens.Length == 2)
                        {
                            heatLevelMappings.Add(tokens[0].ParseInt(), tokens[1].ParseInt());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites the file with one key,value line per entry, the same format
        /// LoadHeatLevelMappings reads back.
        /// </summary>
        public static void SaveHeatLevelMappings()
        {
            string fullfilename = Path.Combine(BaseGame.DataPath, filename);

            using (StreamWriter sw = new StreamWriter(fullfilename))
            {
                foreach (KeyValuePair<int, int> pair in heatLevelMappings)
                {
                    sw.WriteLine(pair.Key + "," + pair.Value);
                }
            }
        }

        /// <summary>
        /// An unknown ID gets a random value from 0 to 10, since Next's upper bound is exclusive.
        /// That value is stored before it is returned, so later calls and saves see the same value.
        /// </summary>
        internal static int GetHeatPoint(int uniqueID)
        {
            if (!heatLevelMappings.ContainsKey(uniqueID))
            {
                heatLevelMappings.Add(uniqueID, BaseGame.randgenerator.Next(0, 11));
            }

            return heatLevelMappings[uniqueID];
        }
    }

    internal class HeatLevelEditorMode : EditorMode
    {
        private Color MainTextColor = Color.PapayaWhip;

        private int mouseOverID = -1;

        public HeatLevelEditorMode()
        {
            this.SetupEditor();
        }

        /// <summary>
        /// Gives every food ingredient used in any recipe a random value from 0 to 10 unless it
        /// already has one, so loaded values are kept.
        /// </summary>
        public void SetupEditor()
        {
            foreach (CraftableRecipe recipe in RecipeManager.recipes)
            {
                foreach (int itemID in recipe.itemsToCombo)
                {
                    if (!HeatLevelManager.heatLevelMappings.ContainsKey(itemID) && LootManager.FullItemLookup[itemID].IsFood())
                    {
                        HeatLevelManager.heatLevelMappings.Add(itemID, BaseGame.randgenerator.Next(0, 11));
                    }
                }
            }
        }

        public override void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                Finished = true;
            }
            if (BaseGame.IsCtrlDown() && BaseGame.WasKeyPressed_Old(Keys.S))
            {
                HeatLevelManager.SaveHeatLevelMappings();
                BaseGame.AddBanner("Saved heat level mappings");
            }

            // mouseOverID comes from the last DrawOverlay, which resets and recomputes it on every
            // draw. The keys store inverted values: NumPad0 stores 10, NumPad9 stores 1 and Add
            // stores 0. Because the label shows 10 minus the value, NumPad3 stores 7 and the label
            // reads 3.
            if (this.mouseOverID != -1)
            {
                if (BaseGame.WasKeyPressed_Old(Keys.NumPad0))
                {
                    HeatLevelManager.heatLevelMappings[this.mouseOverID] = 10;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.NumPad1))
                {
                    HeatLevelManager.heatLevelMappings[this.mouseOverID] = 9;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.NumPad2))
                {
                    HeatLevelManager.heatLevelMappings[this.mouseOverID] = 8;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.NumPad3))
                {
                    HeatLevelManager.heatLevelMappings[this.mouseOverID] = 7;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.NumPad4))
                {
                    HeatLevelManager.heatLevelMappings[this.mouseOverID] = 6;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.NumPad5))
                {
                    HeatLevelManager.heatLevelMappings[this.mouseOverID] = 5;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.NumPad6))
                {
                    HeatLevelManager.heatLevelMappings[this.mouseOverID] = 4;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.NumPad7))
                {
                    HeatLevelManager.heatLevelMappings[this.mouseOverID] = 3;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.NumPad8))
                {
                    HeatLevelManager.heatLevelMappings[this.mouseOverID] = 2;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.NumPad9))
                {
                    HeatLevelManager.heatLevelMappings[this.mouseOverID] = 1;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.Add))
                {
                    HeatLevelManager.heatLevelMappings[this.mouseOverID] = 0;
                }
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.DarkSlateGray);

            game.DrawStyledString(
                "Heat Level Editor",
                new Vector2(10, 10),
                TextStyleEnum.TITLE,
                MonoProtoFramework.GUI.TextAlignment.LEFT,
                null);

            int top = 50;
            Vector2 DrawPos = new Vector2(30, top);
            // Cleared before the loop, so the hover ends as soon as the mouse leaves every heat
            // sprite.
            this.mouseOverID = -1;
            foreach (KeyValuePair<int, int> kvp in HeatLevelManager.heatLevelMappings)
            {
                game.DrawString(LootManager.FullItemLookup[kvp.Key].Name, DrawPos, Color.White);

                Rectangle heatrect = DrawHeatSprite(game, DrawPos, kvp.Key);

                // Hit-tests the heat sprite rather than the name, and keeps the item's UniqueID
                // for Update and the hover text.
                if (heatrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    this.mouseOverID = LootManager.FullItemLookup[kvp.Key].UniqueID;
                }

                DrawPos.Y += 45;

                // Rows are 45 pixels apart. Once a row would fall within 45 pixels of the bottom,
                // drawing wraps back to the top in a new column 250 pixels to the right.
                if (DrawPos.Y > BaseGame.GameWindowHeight - 45)
                {
                    DrawPos.Y = top;
                    DrawPos.X += 250;
                }
            }

            if (this.mouseOverID != -1)
            {
                game.DrawStyledString(
                    "Heat level for " + LootManager.FullItemLookup[this.mouseOverID].Name + " is " + (10 - HeatLevelManager.GetHeatPoint(this.mouseOverID)),
                    BaseGame.GameWindowRect.Center.ToVector2(),
                    TextStyleEnum.ERROR,
                    MonoProtoFramework.GUI.TextAlignment.CENTER,
                    null);

                int offsety = 100;
                // For each recipe that uses the hovered item, the title sits 25 pixels below the
                // previous block. Its ingredient heat sprites sit a further 55 pixels below,
                // spaced 64 pixels apart.
                foreach (CraftableRecipe recipe in this.GetRecipesForSelectedIngredient(this.mouseOverID))
                {
                    game.DrawStyledString(
                        "Used in Recipe " + recipe.GetResultName(),
                        new Vector2(BaseGame.GameWindowWidth - 400, offsety += 25),
                        TextStyleEnum.ERROR,
                        MonoProtoFramework.GUI.TextAlignment.CENTER,
                        null);

                    Vector2 DrawPos2 = new Vector2(BaseGame.GameWindowWidth - 400, offsety += 55);

                    foreach (int itemId in recipe.itemsToCombo)
                    {
                        DrawHeatSprite(game, DrawPos2, itemId);
                        DrawPos2.X += 64;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the sprite by adding the item's heat value to a fixed sprite index, so values 0 to
        /// 10 select eleven consecutive sprites. The rectangle is centred 200 pixels right of pos
        /// and on pos.Y, and it is returned for hover testing.
        /// </summary>
        private static Rectangle DrawHeatSprite(BaseGame game, Vector2 pos, int itemLookup)
        {
            Point size = BaseGame.allSprites.sprites[3345 + HeatLevelManager.GetHeatPoint(LootManager.FullItemLookup[itemLookup].UniqueID)].sourceSize;

            Rectangle heatrect = new Rectangle((int)(pos.X + 200 - (size.X / 2)), (int)(pos.Y - (size.Y / 2)), size.X, size.Y);

            game.DrawSprite(BaseGame.allSprites.sprites[3345 + HeatLevelManager.GetHeatPoint(LootManager.FullItemLookup[itemLookup].UniqueID)], heatrect, Color.White);

            return heatrect;
        }

        /// <summary>
        /// Lazily yields, in list order, each recipe whose ContainsItemID is true for the given ID.
        /// </summary>
        private IEnumerable<CraftableRecipe> GetRecipesForSelectedIngredient(int lootID)
        {
            for (int i = 0; i < RecipeManager.recipes.Count; i++)
            {
                if (RecipeManager.recipes[i].ContainsItemID(lootID))
                {
                    yield return RecipeManager.recipes[i];
                }
            }
        }
    }
}
