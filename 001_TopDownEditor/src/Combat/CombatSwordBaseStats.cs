/*
 * Sword damage table indexed by level minus one, plus optional per-enemy-type bonus fractions.
 */
using System.Collections.Generic;

namespace TopDownEditor.Combat
{
    class CombatSwordBaseStats
    {
        public List<int> DamagePerLevel;
        public Dictionary<CombatEntityType, float> BonusVsEnemy;
    }
}
