/*
 * Builds a new temporary sim from the behaviour data, places it in the world and stores it in a
 * tree variable. Run first picks a spawn point from SpawnSimType. It then creates the sim from
 * CreateSimType and can give it its own behaviour tree, seeded with state variables, plus a
 * repeating chat line. Finally it registers the sim with SimManager as temporary and writes it
 * into the tree state under VariableName. Failure comes only from a region spawn that finds no
 * region or no valid tile; otherwise Run succeeds in the same call.
 */
using System;
using System.Linq;
using TopDownEditor.Editor;
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class CreateTempSim : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.CreateTempSim) { }
            /// <summary>
            /// EditorTooltip:The method used to generate the new sim.
            /// </summary>
            [EditorTooltip("The method used to generate the new sim.")]
            public CreateSimType CreateSimType;
            /// <summary>
            /// EditorTooltip:The method used to find the spawn position.
            /// </summary>
            [EditorTooltip("The method used to find the spawn position.")]
            public SpawnSimType SpawnSimType;
            /// <summary>
            /// EditorTooltip:The type of sim to be created.
            /// </summary>
            [EditorTooltip("The type of sim to be created.")]
            public string SimType;
            /// <summary>
            /// EditorTooltip:The name of the sim to be created.
            /// </summary>
            [EditorTooltip("The name of the sim to be created.")]
            public string SimName;
            /// <summary>
            /// EditorTooltip:Set the sim to use this behaviour tree.
            /// </summary>
            [EditorTooltip("Set the sim to use this behaviour tree.")]
            public string BehaviourTree;
            /// <summary>
            /// EditorTooltip:Store the newly created temp sim.
            /// </summary>
            [EditorTooltip("Store the newly created temp sim.")]
            public string VariableName;
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public string RegionName;
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public string RegionVariableName;
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public bool RegionSharedVariable;
            /// <summary>
            /// EditorTooltip:If this is not 0,0 it will spawn them at this tile position.
            /// </summary>
            [EditorTooltip("If this is not 0,0 it will spawn them at this tile position.")]
            public Point TargetTile;
            /// <summary>
            /// EditorTooltip:Set initial behaviour tree state variables.
            /// </summary>
            [EditorTooltip("Set initial behaviour tree state variables.")]
            public string StateVariables;
            /// <summary>
            /// EditorTooltip:Set a dialogue line to repeat.
            /// </summary>
            [EditorTooltip("Set a dialogue line to repeat.")]
            public string RepeatingLine;
        }
        #endregion

        public BehaviourData Data;

        public CreateTempSim(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.CreateTempSim, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Stays at world (0,0) when SpawnSimType is neither Player nor Region, so such sims
            // are created at the origin.
            Point spawnPoint = Point.Zero;
            if(Data.SpawnSimType == SpawnSimType.Player)
            {
                // GetNearbySpawnOffscreen is called even when TargetTile is set. A non-zero
                // TargetTile then replaces its result, converted from tile to world coordinates,
                // so tile (0,0) itself can never be chosen this way.
                spawnPoint = GameStatePlayGame.GetNearbySpawnOffscreen();
                if(Data.TargetTile != Point.Zero)
                    spawnPoint = TopDownMap.ToWorldPoint(Data.TargetTile, true);
            }
            else if(Data.SpawnSimType == SpawnSimType.Region)
            {
                // A null region ends with Failure before any sim is created, so nothing is left
                // half-built.
                LevelRegion levelRegion = TreeUtility.GetLevelRegionByNameThenByVariable(Tree, Data.RegionName, Data.RegionVariableName, Data.RegionSharedVariable);
                if(levelRegion == null)
                    return BehaviourStatus.Failure;

                Point validTile;
                // The region's bounds centre becomes a tile, is moved to the nearest valid tile
                // and becomes a world point again, so a centre on an invalid tile still spawns if
                // a valid tile can be found.
                if(TopDownMap.TryGetNearestValidTile(TopDownMap.ToTilePoint(levelRegion.Bounds.Center), out validTile))
                    spawnPoint = TopDownMap.ToWorldPoint(validTile, true);
                else
                    return BehaviourStatus.Failure;
            }

            ScriptSimBase sim = null;

            // For example, with TypeString, SimType "Villager", SimName "Bob" and spawn point
            // (320,480) produce "Villager Name:Bob|320,480|None". With RandomNPC, CommonCreate
            // receives the point directly and a gender from Next(0, 2), which yields 0 or 1 with
            // equal chance.
            if (Data.CreateSimType == CreateSimType.TypeString)
                sim = SimManager.CreateSim(string.Format("{0} Name:{1}|{2},{3}|None", Data.SimType, Data.SimName, spawnPoint.X, spawnPoint.Y));
            else if (Data.CreateSimType == CreateSimType.RandomNPC)
                sim = SimManager.CommonCreate(null, spawnPoint, ScriptedBehaviours.None, 
                    (Gender)(BaseGame.randgenerator.Next(0, 2) == 0 ? 0 : 1)); 

            if(sim.Name == "Voidian")
            {
                sim.Name = "NPC";
                sim.CharacterTextModifier = "HomeVoide";
            }

            // With no BehaviourTree name, the sim keeps the personality it was created with, and
            // StateVariables is ignored.
            if(!string.IsNullOrEmpty(Data.BehaviourTree))
            {
                sim.Personality = new TestBehaviourTreePersonality(Data.BehaviourTree);
                sim.Personality.Init(sim);

                if (!string.IsNullOrEmpty(Data.StateVariables))
                {
                    var personality = sim.Personality as TestBehaviourTreePersonality;
                    // StateVariables is a comma-separated list of key=value pairs, e.g.
                    // "mood=calm,target=[Enemy]". Empty entries from doubled commas are dropped.
                    // Entries that don't split into exactly two parts on '=' are skipped without
                    // notice.
                    var variables = Data.StateVariables.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach(var value in variables)
                    {
                        var parts = value.Split(new char[] { '=' });
                        if(parts.Length == 2)
                        {
                            var stateValueKey = parts[0];
                            var stateValueValue = parts[1];

                            // For example, "[Enemy]" copies this tree's Variables["Enemy"] through
                            // ToString, so the new sim receives text, not the original object.
                            if(stateValueValue.StartsWith("[") && stateValueValue.EndsWith("]"))
                            {
                                // Copy value from another tree state
                                stateValueValue = Tree.State.Variables[stateValueValue.Replace("[", "").Replace("]", "")].ToString();
                            }

                            // Keys and values are stored as written, with no trimming, so "mood =
                            // calm" stores key "mood " with value " calm".
                            personality.Tree.State.Variables.Add(stateValueKey, stateValueValue);
                        }
                    }
                }
            }

            if(!string.IsNullOrEmpty(Data.RepeatingLine))
            {
                sim.saveData.simChatData.SetRepeatingLine(Data.RepeatingLine, SimSaveData.TextType.WholeGroup, -1, TextContextType.General);
            }

            // Registration comes only after the sim is fully configured. The indexer below
            // overwrites any value already held under VariableName, so reusing a name replaces the
            // earlier reference.
            SimManager.AddTemporarySim(sim);
            Tree.State.Variables[Data.VariableName] = sim;

            return BehaviourStatus.Success;
        }
    }
}
