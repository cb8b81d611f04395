/*
 * Keeps the spawn presets in a static list that objects refer to by index. The presets are read
 * and written as one pipe-separated line each in SpawnPresets.txt in the data folder. LoadPresets
 * replaces the list from that file, or with four built-in presets when the file is absent.
 * SavePresets writes the list back in the same order, and CreateBasedOnPreset builds an object's
 * spawn component from the preset at its stored index.
 */
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SpawnPreset
    {
        public bool Pond = false;
        public int SpawnCount;
        public string Name;
        public int MainSpawn;
        public int RainSpawn;
        public int OtherSpawn;
        /// <summary>
        /// The kind of place the preset spawns at.
        /// </summary>
        public SpawnCircumstance spawnCircumstance = SpawnCircumstance.Any;

        public SpawnPreset()
        {

        }

        /// <summary>
        /// Reads a line in the form ToString writes:
        /// Name|Pond|SpawnCount|MainSpawn|RainSpawn|OtherSpawn|Circumstance. Without the last field
        /// a pond preset is for a pond and any other for anywhere.
        /// </summary>
        public SpawnPreset(string line)
        {
            // A line with fewer than six fields makes the indexing throw, and a malformed number
            // or flag makes Parse throw. The circumstance is read as the enum's integer value.
            string[] split = line.Split('|');
            Name = split[0];
            Pond = bool.Parse(split[1]);
            SpawnCount = int.Parse(split[2]);
            MainSpawn = int.Parse(split[3]);
            RainSpawn = int.Parse(split[4]);
            OtherSpawn = int.Parse(split[5]);
            spawnCircumstance = split.Length > 6 ? (SpawnCircumstance)int.Parse(split[6]) : (Pond ? SpawnCircumstance.Pond : SpawnCircumstance.Any);
        }

        public override string ToString()
        {
            // Pond is written as True or False, which bool.Parse reads back, and the circumstance
            // as its integer, so a written line always has all seven fields.
            return string.Join("|", Name, Pond, SpawnCount, MainSpawn, RainSpawn, OtherSpawn, (int)spawnCircumstance);
        }
    }

    public class SpawnPresetManager
    {
        public static List<SpawnPreset> Presets = new List<SpawnPreset>();

        public static void LoadPresets()
        {
            Presets.Clear();
            var filepath = System.IO.Path.Combine(BaseGame.DataPath, "SpawnPresets.txt");
            if (System.IO.File.Exists(filepath))
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(filepath))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Blank lines are skipped and so do not take an index.
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            Presets.Add(new SpawnPreset(line));
                        }
                    }
                }
            }
            else
            {
                // The defaults stay in memory only; nothing is written until SavePresets runs.
                // Fields not set here, such as the Bees spawn ids, stay at 0.
                Presets.Add(new SpawnPreset()
                {
                    Pond = false,
                    SpawnCount = 5,
                    Name = "Bees",
                    spawnCircumstance = SpawnCircumstance.BeeHive,
                }); 
                Presets.Add(new SpawnPreset()
                {
                    Pond = true,
                    SpawnCount = 5,
                    RainSpawn = 35,
                    MainSpawn = 34,
                    OtherSpawn = 91,
                    Name = "LargePond",
                    spawnCircumstance = SpawnCircumstance.Pond,
                }); 
                Presets.Add(new SpawnPreset()
                {
                    Pond = true,
                    SpawnCount = 3,
                    RainSpawn = -1,
                    MainSpawn = 89,
                    OtherSpawn = 91,
                    Name = "MediumPond",
                    spawnCircumstance = SpawnCircumstance.Pond,
                }); 
                Presets.Add(new SpawnPreset()
                {
                    Pond = true,
                    SpawnCount = 1,
                    RainSpawn = -1,
                    MainSpawn = 85,
                    OtherSpawn = 91,
                    Name = "SmallPond",
                    spawnCircumstance = SpawnCircumstance.Pond,
                });
            }
        }

        /// <summary>
        /// Writes the presets, one a line, in the order their indices refer to.
        /// </summary>
        public static void SavePresets()
        {
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.Path.Combine(BaseGame.DataPath, "SpawnPresets.txt")))
            {
                foreach (SpawnPreset preset in Presets)
                {
                    sw.WriteLine(preset.ToString());
                }
            }
        }

        internal static Component_Spawn CreateBasedOnPreset(InteractableObject interactableObject)
        {
            // An object's stored index must lie within the list, or the indexer throws. Reordering
            // or removing presets changes what saved indices point to.
            var old = Presets[interactableObject.SpawnPreset];
            return new Component_Spawn(interactableObject, old);
        }
    }
}
