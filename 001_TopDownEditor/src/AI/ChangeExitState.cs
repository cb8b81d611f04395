/*
 * A behaviour-tree action that opens or closes a named level exit. When Portal is set, it also
 * starts the portal-open sequence on each exit with that name across all maps.
 */
using System;
using TopDownEditor.AI;
using TopDownEditor.Combat;
using TopDownEditor.Editor;

namespace TopDownEditor.AI {
    /// <summary>
    /// MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip(@"MISSING.")]
    public class ChangeExitState : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public bool ShouldNowBeOpen;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public string ExitName;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public bool Portal;

            public BehaviourData() : base(BehaviourType.ChangeExitState) { }
        }

        public BehaviourData Data;
        public ChangeExitState(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.ChangeExitState, data) {
            this.Data = data;
        }
        
        public override BehaviourStatus Run() {
            // The link state is set before the portal sequence starts, whether ShouldNowBeOpen is
            // true or false.
            GameStatePlayGame.Overview.SetLevelLinkState(Data.ExitName, Data.ShouldNowBeOpen);
            if(Data.Portal) {
                for (int i = 0; i < GameStatePlayGame.Overview.allMaps.Count; ++i) {
                    foreach (ScriptObject_LevelExit ex in GameStatePlayGame.Overview.allMaps[i].LevelLinks) {
                        if (ex.Name == Data.ExitName) {
                            ex.StartPortalOpenSequence();
                            // This break leaves only the inner loop. As a result, at most one
                            // matching exit per map starts its sequence, but every map is still
                            // searched.
                            break;
                        }
                    }
                }
            }
            return BehaviourStatus.Success;
        }
    }
}
