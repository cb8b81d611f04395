using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SlotMappingNonCombatRanged : SlotMappingRanged
    {
        public SlotMappingNonCombatRanged(string name, int insprite) : base(name, insprite)
        {
        }

        /// <summary>
        /// Set by a first hit, after which further hits give the slingshot experience.
        /// </summary>
        internal bool XPGainingAction;

        internal void GainToolXP()
        {
            (GetLinkedItem() ?? LinkedItemReference)?.GainToolXP(1);
        }

        protected override void Init()
        {
            // Runs first so the assignments below override whatever the ranged base class sets.
            base.Init();
            type = AbilityType.Tool;
            projectilePosition.Width = 6;
            projectilePosition.Height = 6;
            CauseDamage = false;
        }
    }
}
