/*
 * Ability effect that ignores the target node, writes EntityType into results.SpawnAllyEntity and
 * uses up one of the source's SummonAmmo.
 */
using MonoProtoFramework;

namespace TopDownEditor.Combat
{
    class AbilityEffectSpawnAlly : CombatAbilityEffect
    {
        public CombatEntityType EntityType;

        public AbilityEffectSpawnAlly(CombatEntityType entityType)
        {
            EntityType = entityType;
        }

        public override void Apply(ref CombatAbilityResults results, CombatMoveData move, Character source, CharacterNode targetNode, int difficultyLevel)
        {
            results.SpawnAllyEntity = EntityType;
            source.SummonAmmo--;
        }
    }
}
