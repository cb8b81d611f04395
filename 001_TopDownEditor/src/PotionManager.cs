/*
 * Holds a table of effects per ingredient, keyed by item ID, which is read from and written to a
 * pipe-separated text file in the data folder. To make a potion, combos (sets of item IDs) are
 * matched against the pot repeatedly, largest first. Each match consumes its ingredients from the
 * pot and adds the combo's effects. The table effects of the ingredients left over are then added,
 * and everything is passed to `ApplyEffectsToPotion`.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TopDownEditor
{

    public static class PotionManager
    {

        /// <summary>
        /// Keyed by the number before the first pipe on each file line.
        /// </summary>
        public static Dictionary<int, IngredientEffect> mixerEffects = new Dictionary<int, IngredientEffect>();
        public static List<IngredientCombos> combos = new List<IngredientCombos>();
        private static string MixerEffectsFileName = "PotionEffects.txt";

        public static void LoadMixerEffects()
        {
            mixerEffects.Clear();


            // Each line reads id|effect|min|max|T or F. A duplicate ID makes `Add` throw, and a
            // line without a pipe makes `Substring` throw.
            string file = Path.Combine(BaseGame.DataPath, MixerEffectsFileName);
            if (File.Exists(file))
            {
                using (StreamReader sr = new StreamReader(file))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        string idx = line.Substring(0, line.IndexOf("|"));
                        mixerEffects.Add(int.Parse(idx), new IngredientEffect(line));
                    }
                }
            }
            else
            {
                // With no file, ten blank effects are made, keyed 0 to 9.
                for (int i = 0; i < 10; i++)
                {
                    mixerEffects.Add(i, new IngredientEffect());
                }
            }
        }

        internal static PickupableObject CreatePotion(List<PickupableObject> inPot)
        {
            PickupableObject potionCreated = new PickupableObject();

            // find mix combo for item
            List<IngredientEffect> mixResults = CheckForMix(inPot);

            // add the effects to items
            for (int i = 0; i < inPot.Count; i++)
            {
                if (mixerEffects.ContainsKey(inPot[i].UniqueID))
                {
                    mixResults.Add(mixerEffects[inPot[i].UniqueID]);
                }

            }
            ApplyEffectsToPotion(mixResults, potionCreated);

            return potionCreated;
        }

        private static void ApplyEffectsToPotion(List<IngredientEffect> mixEffects, PickupableObject potion)
        {

        }

        private static List<IngredientEffect> CheckForMix(List<PickupableObject> inPot)
        {
            List<IngredientEffect> mixresults = new List<IngredientEffect>();

            IngredientCombos foundCombo = GetHighestCombo(inPot);

            // Each round consumes one pot item per combo entry, so a combo can match more than
            // once. For example, pot [A,A,B,B] with combo {A,B} matches twice. The loop ends
            // because each match removes at least one item.
            while (foundCombo != null)
            {
                foundCombo.AddToMix(mixresults);
                foundCombo.RemoveCombo(inPot);
                foundCombo = GetHighestCombo(inPot);
            }

            return mixresults;
        }

        private static IngredientCombos GetHighestCombo(List<PickupableObject> inPot)
        {
            IngredientCombos found = null;
            for (int i = 0; i < combos.Count; i++)
            {
                // Empty combos are skipped. A larger combo wins, and on equal size the earlier one
                // stays because the comparison is strict.
                if (combos[i].ItemsForComboCount > 0 && combos[i].Contains(inPot))
                {
                    if (found == null || combos[i].ItemsForComboCount > found.ItemsForComboCount)
                        found = combos[i];
                }
            }
            return found;
        }

        internal static void SaveCurrentList()
        {
            // Overwrites the file in the format `LoadMixerEffects` reads, with the ID first.
            using (StreamWriter streamWriter = new StreamWriter(Path.Combine(BaseGame.DataPath, MixerEffectsFileName)))
            {
                foreach (KeyValuePair<int, IngredientEffect> keyValue in mixerEffects)
                {
                    streamWriter.WriteLine(keyValue.Key.ToString() + "|" + keyValue.Value);
                }
            }
        }

        internal static void AddMixerEffect()
        {
            // Adds a blank effect at the lowest ID below the catalogue size not yet in use, and
            // does nothing when all are in use.
            for (int i = 0; i < LootManager.FullItemList.Count; i++)
            {
                if (!mixerEffects.ContainsKey(i))
                {
                    mixerEffects.Add(i, new IngredientEffect());
                    return;
                }
            }
        }
    }

    public class IngredientCombos
    {
        public List<int> itemsToCombo;
        public List<IngredientEffect> Effects;
        public int Result;
        public int ItemsForComboCount { get { return itemsToCombo.Count; } }
        public string Name = "";

        public IngredientCombos()
        {
            itemsToCombo = new List<int>();
            for (int i = 0; i < BaseGame.randgenerator.Next(2, 4); i++)
            {
                itemsToCombo.Add(LootManager.GetRandomPickupFood());
            }
            // The name is numbered after the recipe count.
            Result = LootManager.GetRandomPickupFood();
            Name = "Recipe " + (RecipeManager.recipes.Count + 1);
        }

        public IngredientCombos(string inLine)
        {
            itemsToCombo = new List<int>();
            string[] split = inLine.Split(',');
            // All fields but the last are ingredient IDs, and the last is the result. For example,
            // "3,7,12" gives ingredients [3,7] and result 12.
            for (int i = 0; i < split.Length - 1; i++)
            {
                itemsToCombo.Add(int.Parse(split[i]));
            }
            Result = int.Parse(split[split.Length - 1]);
            Name = "Recipe " + (RecipeManager.recipes.Count + 1);
        }

        /// <summary>
        /// Writes the format the string constructor reads.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < itemsToCombo.Count; i++)
            {
                sb.Append(itemsToCombo[i] + ",");
            }

            sb.Append(Result);

            return sb.ToString();
        }

        /// <summary>
        /// True when each combo ID matches at least one pot item.
        /// </summary>
        public bool Contains(List<PickupableObject> inList)
        {
            int foundCount = 0;
            for (int i = 0; i < itemsToCombo.Count; i++)
            {
                for (int j = 0; j < inList.Count; j++)
                {
                    if (inList[j].UniqueID == itemsToCombo[i])
                    {
                        foundCount++;
                        break;
                    }
                }
            }

            if (foundCount == itemsToCombo.Count)
                return true;

            return false;
        }

        internal void AddOrRemoveComboItem(int item)
        {
            // Toggles the item: it is removed when present, added when absent.
            if (itemsToCombo.Contains(item))
                itemsToCombo.Remove(item);
            else
                itemsToCombo.Add(item);
        }

        internal void RemoveCombo(List<PickupableObject> inPot)
        {
            // Removes the first matching pot item for each combo entry.
            for (int i = 0; i < itemsToCombo.Count; i++)
            {
                for (int j = 0; j < inPot.Count; j++)
                {
                    if (inPot[j].UniqueID == itemsToCombo[i])
                    {
                        inPot.RemoveAt(j);
                        break;
                    }
                }
            }
        }

        internal void AddToMix(List<IngredientEffect> mixresults)
        {
            mixresults.AddRange(Effects);
        }

        internal bool ContainsLootIdx(int actualidx)
        {
            return itemsToCombo.Contains(actualidx);
        }

        internal string GetResultName()
        {
            return LootManager.FullItemList[Result].Name;
        }

        internal int GetResultSprite()
        {
            return LootManager.FullItemList[Result].spriteIdx;
        }

        internal PickupableObject LookupComboItem(int comboIdx)
        {
            return LootManager.FullItemList[itemsToCombo[comboIdx]];
        }
    }

    public class IngredientEffect
    {
        public ResultEffect effect;
        public int MinEffectiveness;
        public int MaxEffectiveness;
        public bool InfluencedBySkillLevel;

        internal static string[] GetTypes()
        {
            // Names of the first eight `ResultEffect` values, taken by casting 0 to 7.
            string[] types = new string[8];
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = ((ResultEffect)i).ToString();
            }
            return types;
        }

        public IngredientEffect()
        {

        }

        public IngredientEffect(string line)
        {
            // Field 0, the ID, is skipped. `TryParse` ignores case and leaves the default effect
            // when the name doesn't parse, and only an exact "T" sets the flag.
            string[] bits = line.Split('|');
            System.Enum.TryParse(bits[1], true, out effect);
            MinEffectiveness = int.Parse(bits[2]);
            MaxEffectiveness = int.Parse(bits[3]);
            InfluencedBySkillLevel = bits[4] == "T";
        }

        /// <summary>
        /// Leaves out the ID, which `SaveCurrentList` puts in front.
        /// </summary>
        public override string ToString()
        {
            return $"{effect.ToString()}|{MinEffectiveness}|{MaxEffectiveness}|{(InfluencedBySkillLevel?"T":"F")}";
        }
    }
}
