/*
 * Keeps a list of names for each key, loaded from per-language text files, and hands them out
 * either by index or at random. LoadNames must run for a key before lookups can return real names;
 * until then they return the sentinel strings or zero. The two random pickers collect the indices
 * of names that the player's save data does not already use and that are not in an exclusion set,
 * then choose one of those. If every name is taken, they fall back to any name, so repeats are
 * then possible.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class AnimalNameManager
    {
        /// <summary>
        /// Maps a key to its names in file order. The list is shared and static, and LoadNames
        /// replaces a key's whole list rather than adding to it.
        /// </summary>
        internal static Dictionary<string, List<string>> Names = new Dictionary<string, List<string>>();

        internal static string GetAnimalName(string namekey,int index)
        {
            if (Names.ContainsKey(namekey))
            {
                // Bad indices fall back to the first name. For example, with three names and index
                // 5, the first name is returned. An unknown key or an empty list gives
                // "UNEXPECTED".
                if (Names[namekey].Count > index&&index>=0)
                {
                    return Names[namekey][index];
                }
                else if (Names[namekey].Count > 0)
                {
                    return Names[namekey][0];
                }
            }
         


            return "UNEXPECTED";
        }

        internal static string GetRandomNameExcludingExisting(string namekey,HashSet<string> existing)
        {
            if (!Names.ContainsKey(namekey))
            {
                return "No names found";
            }


            // Adds the player's animal names into the caller's set, so the caller's set still
            // holds them after the call returns.
            for (int i = 0; i < GameStatePlayGame.saveData.PlayerData.Animals.Count; i++)
            {
                existing.Add(GameStatePlayGame.saveData.PlayerData.Animals[i].Name);
            }

            List<int> options = new List<int>();
            
            List<string> npcnames= Names[namekey];
            for (int i = 0; i < npcnames.Count; i++)
            {
                if(!GameStatePlayGame.saveData.PlayerData.HasAnimalName(npcnames[i]) && !existing.Contains(npcnames[i]))
                {
                    options.Add(i);
                }
            }

            if (options.Count > 0)
            {
                return npcnames[options[BaseGame.randgenerator.Next(options.Count)]];
            }

            // Reached only when every name is already used; any name may then be picked again,
            // repeats included.
            if (npcnames.Count > 0)
            {
                return npcnames[BaseGame.randgenerator.Next(npcnames.Count)];
            }

            return "No names found";
        }

        /// <summary>
        /// Returns an index into the key's list, not a name. Zero is returned both for an unknown
        /// key or an empty list and as an ordinary valid index.
        /// </summary>
        internal static int GetRandomNameIDExcludingPlayerExisting(string namekey)
        {
            if (!Names.ContainsKey(namekey))
            {
                return 0;
            }

            HashSet<string> exclusions = new HashSet<string>();

            for (int i = 0; i < GameStatePlayGame.saveData.PlayerData.Animals.Count; i++)
            {
                exclusions.Add(GameStatePlayGame.saveData.PlayerData.Animals[i].Name);
            }

            List<int> options = new List<int>();

            List<string> npcnames = Names[namekey];
            for (int i = 0; i < npcnames.Count; i++)
            {
                if (!GameStatePlayGame.saveData.PlayerData.HasAnimalName(npcnames[i]) && !exclusions.Contains(npcnames[i]))
                {
                    options.Add(i);
                }
            }

            if (options.Count > 0)
            {
                return options[BaseGame.randgenerator.Next(options.Count)];
            }
            else if (npcnames.Count > 0)
            {
                return BaseGame.randgenerator.Next(npcnames.Count);
            }

            return 0;
        }

        internal static void LoadNames(string namekey)
        {
            List<string> loaded = new List<string>();
            // The file is read from TextPath, then the default language folder, then
            // "Names_<key>.txt".
            string filePath = System.IO.Path.Combine(MonoProtoFramework.BaseGame.TextPath, ConfigSetup.DefaultLanguage, "Names_" + namekey + ".txt");
            // If the file is missing, an empty list is still stored, so later lookups for this key
            // take their fallback paths.
            if (System.IO.File.Exists(filePath))
            {
                using (System.IO.StreamReader file = new System.IO.StreamReader(filePath))
                {
                    string l;
                    while ((l = file.ReadLine()) != null)
                    {
                        loaded.Add(l);
                    }
                }
            }

            // Reloading a key replaces its list, so calling this twice does not duplicate names.
            if (!Names.ContainsKey(namekey))
            {
                Names.Add(namekey, loaded);
            }
            else
            {
                Names[namekey] = loaded;
            }
        }
    }
}
