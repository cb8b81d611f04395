using System;
using System.Linq;
using MonoProtoFramework;
using TopDownEditor.AI;
using TopDownEditor.Combat;
using TopDownEditor.Editor;

namespace TopDownEditor.AI {
    /// <summary>
    /// MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip(@"MISSING.")]
    public class CreatePermanentSim : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// The method used to generate the new sim.
            /// </summary>
            [EditorTooltip(@"The method used to generate the new sim.")]
            public CreateSimType CreateSimType;
            /// <summary>
            /// The type of sim to be created.
            /// </summary>
            [EditorTooltip(@"The type of sim to be created.")]
            public string SimType;
            /// <summary>
            /// The name of the sim to be created.
            /// </summary>
            [EditorTooltip(@"The name of the sim to be created.")]
            public string SimName;
            /// <summary>
            /// Set the sim to use this behaviour tree.
            /// </summary>
            [EditorTooltip(@"Set the sim to use this behaviour tree.")]
            public string BehaviourTree;
            /// <summary>
            /// Store the newly created temp sim.
            /// </summary>
            [EditorTooltip(@"Store the newly created temp sim.")]
            public string VariableName;
            /// <summary>
            /// If this is not 0,0 it will spawn them at this tile position.
            /// </summary>
            [EditorTooltip(@"If this is not 0,0 it will spawn them at this tile position.")]
            public Microsoft.Xna.Framework.Point TargetTile;
            /// <summary>
            /// Set initial behaviour tree state variables.
            /// </summary>
            [EditorTooltip(@"Set initial behaviour tree state variables.")]
            public string StateVariables;
            /// <summary>
            /// Should this sim be added to the lookup by ID list?
            /// </summary>
            [EditorTooltip(@"Should this sim be added to the lookup by ID list?")]
            public bool AddToLookup;

            public BehaviourData() : base(BehaviourType.CreatePermanentSim) { }
        }

        public CreatePermanentSim.BehaviourData Data;
        public CreatePermanentSim(BehaviourTree tree, CreatePermanentSim.BehaviourData data) : base(tree, BehaviourType.CreatePermanentSim, data) {
            Data = data;
        }

        /// <summary>
        /// The spawn point defaults to a nearby offscreen position. A TargetTile of (0,0) means
        /// "not set", so tile 0,0 itself can never be chosen as a target.
        /// </summary>
        public override BehaviourStatus Run() {
            Microsoft.Xna.Framework.Point spawnpos = GameStatePlayGame.GetNearbySpawnOffscreen();
            if(Data.TargetTile != Microsoft.Xna.Framework.Point.Zero) {
                // Converts the tile to world space and adds the tile-centre offset so the sim
                // stands mid-tile rather than at its corner.
                spawnpos = TopDownMap.ToWorldPoint(Data.TargetTile, false) + TopDownMap.TILE_CENTER_OFFSET;
            }
            ScriptSimBase s = null;
            if(Data.CreateSimType == CreateSimType.TypeString) {
                // Builds the spawn string as "<type> Name:<name>|<x>,<y>|None". For example, type
                // Farmer, name Ada at 320,160 gives "Farmer Name:Ada|320,160|None".
                s = SimManager.CreateSim(string.Format("{0} Name:{1}|{2},{3}|None", Data.SimType, Data.SimName, spawnpos.X, spawnpos.Y));
            } else if(Data.CreateSimType == CreateSimType.RandomNPC) {
                // The random NPC gets a male or female gender with even odds. Next(0, 2) returns
                // only 0 or 1.
                s = SimManager.CommonCreate(null, spawnpos, ScriptedBehaviours.None, BaseGame.randgenerator.Next(0, 2) == 0 ? Gender.Male : Gender.Female);
            }
            // Only the two create types above assign s. Any other CreateSimType leaves s null, and
            // this line then throws.
            s.Personality = new TestBehaviourTreePersonality(Data.BehaviourTree);
            s.Personality.Init(s);
            if (!string.IsNullOrEmpty(Data.StateVariables)) {
                // Copy over any initial variables from the string data in the behaviourdata
                TestBehaviourTreePersonality p = s.Personality as TestBehaviourTreePersonality;
                // StateVariables takes the form "name=value,name2=[treeVar]". Empty entries are
                // skipped, and any entry without exactly one '=' is ignored.
                string[] variables = Data.StateVariables.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < variables.Length; ++i) {
                    string[] nameValue = variables[i].Split('=');
                    if (nameValue.Length == 2) {
                        string strname = nameValue[0];
                        string value = nameValue[1];
                        // A value in brackets is looked up as a variable of this tree and copied
                        // as its string form. A missing name throws KeyNotFoundException.
                        if (value.StartsWith("[") && value.EndsWith("]")) {
                            // Found start and end array characters, so this is indicating it wants to read a tree variable
                            value = Tree.State.Variables[value.Replace("[", "").Replace("]", "")].ToString();
                        }
                        // Add throws if the new sim's tree already holds the same name, including
                        // when the name is repeated within StateVariables.
                        p.Tree.State.Variables.Add(strname, value);
                    }
                }
            }
            // Registers the sim before storing it, so the variable never holds a sim that isn't
            // added. The assignment overwrites any earlier value under that name.
            SimManager.AddPermanentSim(s, Data.AddToLookup);
            Tree.State.Variables[Data.VariableName] = s;
            return BehaviourStatus.Success;
        }
    }
}
