/*
 * Spawns creatures or, for a pond, fish around its owner object while the game clock is in a spawn
 * window and the current map is the one the spawn was created on. Update adds one per frame up to
 * MAX_SPAWN; outside every window it removes creatures one per frame and all fish at once. Fish
 * also get a second window that spans midnight. Counts and fish IDs come from a SpawnPreset when
 * one is given, and GetFishType picks the fish ID by hour.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor {
    class Component_Spawn {

        private int MAX_SPAWN = 5;
        private int spawncount;
        private InteractableObject parent;
        List<ScriptSim_Creature> spawned = new List<ScriptSim_Creature>();
        List<GameObject_Fish> fish = new List<GameObject_Fish>();
        /// <summary>
        /// Map ID at construction; spawning happens only while that map is current.
        /// </summary>
        private int HomeLevel;
        CreatureType cretype = CreatureType.Bee;
        /// <summary>
        /// The main window covers hours 6 to 20 inclusive; the other window, used only by ponds,
        /// wraps past midnight from 22 to 2.
        /// </summary>
        private int SPAWN_HOUR_START = 6;
        private int SPAWN_HOUR_END = 20;

        private int SPAWN_HOUR_START_OTHER = 22;
        private int SPAWN_HOUR_END_OTHER = 2;

        public bool Pond;
        /// <summary>
        /// Fish type IDs for the main window, the other window and the remaining hours; a negative
        /// ID is skipped when listing viable fish, and a RAIN_SPAWN of -1 falls back to MAIN_SPAWN.
        /// </summary>
        int MAIN_SPAWN = 34;
        int OTHER_SPAWN = 91;
        int RAIN_SPAWN = 35;

        public Component_Spawn(InteractableObject parent)
        {
            this.parent = parent;
            HomeLevel = GameStatePlayGame.GetCurrentMapID();

        }

        /// <summary>
        /// The preset the spawn was made from; a blank one when made without.
        /// </summary>
        public SpawnPreset PresetInfo = new SpawnPreset();

        public Component_Spawn(InteractableObject parent, SpawnPreset preset)
            : this(parent)
        {
            // Preset values replace the defaults; HomeLevel was already set by the chained
            // constructor.
            PresetInfo = preset;
            this.Pond = preset.Pond;
            MAX_SPAWN = preset.SpawnCount;
            MAIN_SPAWN = preset.MainSpawn;
            OTHER_SPAWN = preset.OtherSpawn;
            RAIN_SPAWN = preset.RainSpawn;
        }

        internal void Update()
        {
            // Example: at hour 21 neither window holds, so the despawn branch runs; at hour 23
            // only a pond keeps spawning.
            if (RightTimeOfDay())
            {
                if (spawncount < MAX_SPAWN && InRightLevel())
                {
                    if (!Pond)
                    {
                        // The creature is built from a text spec holding its type, name and the
                        // owner's centre as its position, then registered as a temporary sim.
                        spawned.Add(ScriptSimBase.CreateSim("C " + cretype + "Name:" + cretype + "|" + parent.Location.Center.X + "," + parent.Location.Center.Y + "|" + "None") as ScriptSim_Creature);
                        SimManager.AddTemporarySim(spawned[spawned.Count - 1]);
                    }
                    else
                    {
                        SpawnFish();
                    }
                    spawncount++;
                }
            }
            else if (OtherRightTimeOfDay() && Pond)
            {
                if (spawncount < MAX_SPAWN && InRightLevel())
                {
                    if (Pond)
                    {
                        SpawnFish();
                    }
                    
                    spawncount++;
                }
            }
            else
            {
                // Creatures are removed one per frame, newest first, while every fish fades out at
                // once; each removal lowers spawncount.
                if (spawned.Count > 0)
                {
                    if (!Pond)
                    {
                        SimManager.RemoveTemporarySim(spawned[spawned.Count - 1]);
                        spawned.RemoveAt(spawned.Count - 1);
                    }

                    spawncount--;
                }
                while (fish.Count > 0 && Pond)
                {
                    fish[fish.Count - 1].FadeAndRemove();
                    fish.RemoveAt(fish.Count - 1);
                    spawncount--;
                }
            }   
        }

        private bool InRightLevel()
        {
            return HomeLevel == GameStatePlayGame.GetCurrentMapID();
        }

        private void SpawnFish()
        {
            // Fish start on a water tile near the owner's centre as 32x32 objects.
            Point SpawnPoint = GameStatePlayGame.currentMap.GetNearbyWaterTileLocationToGoTo(parent.Location.Center);
            
            fish.Add(new GameObject_Fish(new Rectangle( SpawnPoint.X , SpawnPoint.Y, 32,32), Color.Black, GetFishType()));

            GameStatePlayGame.currentMap.AddDynamicGameObject(fish[fish.Count - 1]);
        }

        private int GetFishType()
        {
            if (RightTimeOfDay())
            {
                return MAIN_SPAWN;
            }
            if (OtherRightTimeOfDay())
            {
                return OTHER_SPAWN;
            }
            // Outside both windows, the rain fish is used when set; otherwise the main fish is
            // used.
            if (RAIN_SPAWN != -1) { return RAIN_SPAWN;}

            return MAIN_SPAWN;

                
        }

        private bool RightTimeOfDay()
        {
            // Inclusive at both ends: hour 20 still counts, and anything past it does not.
            return (GameStatePlayGame.TimeOfDay >= SPAWN_HOUR_START && !(GameStatePlayGame.TimeOfDay > SPAWN_HOUR_END));
            
        }

        private bool OtherRightTimeOfDay()
        {
            // Uses OR because the window crosses midnight: hours 23 and 1 both qualify, and hour 3
            // does not.
            return (GameStatePlayGame.TimeOfDay >= SPAWN_HOUR_START_OTHER || !(GameStatePlayGame.TimeOfDay > SPAWN_HOUR_END_OTHER));

        }
        /// <summary>
        /// Adds the fish the spawn can give: with currentTimeOnly just the one for this hour,
        /// otherwise every one it has. A spawn that is not a pond adds none.
        /// </summary>
        internal void GetViableFish(List<int> fishIDs, bool currentTimeOnly)
        {
            if (!Pond)
            {
                return;
            }
            // Without currentTimeOnly all three IDs are listed, skipping negative ones, so an ID
            // repeated in the preset appears more than once.
            foreach (int id in currentTimeOnly ? new int[] { GetFishType() } : new int[] { MAIN_SPAWN, OTHER_SPAWN, RAIN_SPAWN })
            {
                if (id >= 0)
                {
                    fishIDs.Add(id);
                }
            }
        }

        /// <summary>
        /// Forgets the spawned creatures and fish and zeroes the count; nothing is removed from the
        /// map or from SimManager here.
        /// </summary>
        internal void Reset()
        {
            spawned.Clear();
            fish.Clear();
            spawncount = 0;        
        }

        public override string ToString()
        {
            if (Pond)
            {
                return fish.Count + " of " + MAX_SPAWN;
            }
            else
            {
                return spawned.Count + " of " + MAX_SPAWN;
            }
        }

        internal static Component_Spawn CreateBasedOnPreset(InteractableObject interactableObject)
        {
            return SpawnPresetManager.CreateBasedOnPreset(interactableObject);
        }
    }
}
