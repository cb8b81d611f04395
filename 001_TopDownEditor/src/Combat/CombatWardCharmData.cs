/*
 * Associates a buff type with values listed per star rating.
 */
namespace TopDownEditor.Combat
{
    class CombatWardCharmData
    {
        public CombatBuffType BuffType;
        public float[] BuffValueByStarRating;
    }
}
