/*
 * Grants the player secret-box codes for the home tied to a permanent sim. Run looks the sim up by
 * SimID in SimManager.PermanentSimLookup and calls AcquireCodeForSecretBox on its AssociatedHome
 * three times, then returns Success.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class GiveFamilySecretCode : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.GiveFamilySecretCode) { }
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            [NPC]
            public int SimID;
        }
        #endregion

        public BehaviourData Data;

        public GiveFamilySecretCode(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.GiveFamilySecretCode, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Each of the three calls repeats the lookup and passes the same home; what each call
            // adds to the save data is decided inside AcquireCodeForSecretBox.
            GameStatePlayGame.saveData.AcquireCodeForSecretBox(SimManager.PermanentSimLookup[Data.SimID].AssociatedHome);
            GameStatePlayGame.saveData.AcquireCodeForSecretBox(SimManager.PermanentSimLookup[Data.SimID].AssociatedHome);
            GameStatePlayGame.saveData.AcquireCodeForSecretBox(SimManager.PermanentSimLookup[Data.SimID].AssociatedHome);
            return BehaviourStatus.Success;
        }
    }
}
