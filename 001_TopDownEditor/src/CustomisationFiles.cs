/*
 * Loads and saves per-character colour customisation presets from text files in BaseGame.DataPath,
 * and turns a chosen skin preset into a colour replacement table. Each CharacterCustomisationSet
 * holds a list of base colours and, per skin number, a map from base-colour index to replacement
 * colour. CustomisationPresetManager loads four fixed files, finds a set by character name and
 * returns an old-to-new colour dictionary for a skin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor
{
    public class CharacterCustomisationSet
    {
        public string filename;
        public string characterName;
        public List<Color> baseColors = new List<Color>();

        /// <summary>
        /// Outer key is the skin number; the inner map goes from an index into baseColors to that
        /// colour's replacement.
        /// </summary>
        public Dictionary<int, Dictionary<int, Color>> skinPresets = new Dictionary<int, Dictionary<int, Color>>();

        public CharacterCustomisationSet()
        {

        }

        public CharacterCustomisationSet(string filename)
        {
            this.filename = filename;
            var customInputFile = Path.Combine(BaseGame.DataPath, filename + ".txt");
            if (File.Exists(customInputFile))
            {
                using (StreamReader file = new StreamReader(customInputFile))
                {
                    // Format is [skin][color][source(base), val(preset)] = hexdec

                    //Char: Banshee
                    //Base: hexdec
                    //Skin: 1
                    //SkinColor: 0:hexdec
                    //SkinColor: 1:hexdec
                    //Skin: 2
                    //SkinColor: 0:hexdec
                    //SkinColor: 1:hexdec

                    int currSkin = 0;
                    string line;
                    // SkinColor lines attach to the most recent Skin line. Before any Skin line
                    // they target skin 0, and with no skin 0 entry the indexer throws
                    // KeyNotFoundException.
                    while ((line = file.ReadLine()) != null)
                    {
                        if (line.StartsWith("Char:"))
                        {
                            // Replace removes every "Char:" in the line and keeps the rest
                            // untrimmed; GetOldToNewLookup compares this text exactly with
                            // CharacterInfo.Name.
                            characterName = line.Replace("Char:", "");
                        }
                        else if (line.StartsWith("Base:"))
                        {
                            baseColors.Add(UtilityFunctions.ParseColorFromHex(line.Replace("Base:", "")));
                        }
                        else if (line.StartsWith("Skin:"))
                        {
                            currSkin = UtilityFunctions.ParseInt(line.Replace("Skin:", ""));
                            // A repeated Skin number makes Dictionary.Add throw ArgumentException.
                            skinPresets.Add(currSkin, new Dictionary<int, Color>());
                        }
                        else if (line.StartsWith("SkinColor:"))
                        {
                            string[] vals = line.Replace("SkinColor:", "").Split(':');
                            // Example: "SkinColor:1:<hex>" maps base colour index 1 to the parsed
                            // colour for the current skin.
                            skinPresets[currSkin].Add(UtilityFunctions.ParseInt(vals[0]), UtilityFunctions.ParseColorFromHex(vals[1]));
                        }
                    }
                }
            }
        }


        public void SaveToFile()
        {
            // Writes the same line format the constructor reads, overwriting the file.
            var customInputFile = Path.Combine(BaseGame.DataPath, filename + ".txt");
            using (StreamWriter file = new StreamWriter(customInputFile))
            {
                file.WriteLine("Char:" + characterName);
                for (int i = 0; i < baseColors.Count; i++)
                {
                    file.WriteLine("Base:" + UtilityFunctions.GetColorHexValue(baseColors[i]));
                }

                foreach (var skin in skinPresets)
                {
                    file.WriteLine("Skin:" + skin.Key);
                    foreach (var col in skin.Value)
                    {
                        file.WriteLine("SkinColor:" + col.Key + ":" + UtilityFunctions.GetColorHexValue(col.Value));
                    }
                }
            }
        }

        internal Dictionary<Color, Color> GetSkinPreset(int skinpreset)
        {
            Dictionary<Color, Color> oldtonew = new Dictionary<Color, Color>();
            // Example: a preset {1: c} yields only baseColors[1] mapped to c. An unknown preset
            // maps every base colour to itself. Repeated base colours make Add throw.
            if (skinPresets.ContainsKey(skinpreset))
            {
                foreach (var repl in skinPresets[skinpreset])
                {
                    oldtonew.Add(baseColors[repl.Key], repl.Value);
                }
            }
            else
            {
                for (int i = 0; i < baseColors.Count; i++)
                {
                    oldtonew.Add(baseColors[i], baseColors[i]);
                }
            }

            return oldtonew;
        }

        /// <summary>
        /// Example: skinOrder [3, 1] turns old skin 3 into key 0 and old skin 1 into key 1. Ids
        /// missing from the old map still use up their position, leaving gaps, and skins not listed
        /// are dropped.
        /// </summary>
        internal void ReorderSkins(List<int> skinOrder)
        {
            var old = skinPresets;
            skinPresets = new Dictionary<int, Dictionary<int, Color>>();

            for (int i = 0; i < skinOrder.Count; i++)
            {
                if (old.ContainsKey(skinOrder[i]))
                {
                    skinPresets.Add(i, old[skinOrder[i]]);
                }
            }
        }
    }

    public class CustomisationPresetManager
    {
        public List<CharacterCustomisationSet> characters = new List<CharacterCustomisationSet>();


        public void LoadPresets()
        {
            characters.Clear();
            characters.Add(new CharacterCustomisationSet("CustomisationPresetsB"));
            characters.Add(new CharacterCustomisationSet("CustomisationPresetsG"));
            characters.Add(new CharacterCustomisationSet("CustomisationPresetsM"));
            characters.Add(new CharacterCustomisationSet("CustomisationPresetsF"));

            // Each character's skin count is compared with the first one's; a mismatch shows a
            // banner only when debug is enabled.
            for (int i = 1; i < characters.Count; i++)
            {
                if (characters[i].skinPresets.Count != characters[0].skinPresets.Count && BaseGame.IsDebugEnabled)
                {
                    BaseGame.AddBanner("Skin preset count differs between characters", Color.Red);
                }
            }
        }

        internal Dictionary<Color, Color> GetOldToNewLookup(CharacterInfo character, int skinpreset)
        {
            for (int i = 0; i < characters.Count; i++)
            {
                // The first set whose name matches wins; with no match the caller gets an empty
                // dictionary.
                if (characters[i].characterName == character.Name)
                {
                    return characters[i].GetSkinPreset(skinpreset);
                }
            }
            return new Dictionary<Color, Color>();
        }

        internal int GetSkinPresetCount()
        {
            // Relies on LoadPresets having filled the list, since an empty list throws on index 0.
            return characters[0].skinPresets.Count;
        }
    }


}
