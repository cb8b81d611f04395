/*
 * Ability effect that records a stun duration in the results, chosen from a per-level list.
 */
using System.Collections.Generic;

namespace TopDownEditor.Combat
{
    class AbilityEffectStun : CombatAbilityEffect
    {
        public readonly List<float> Duration;

        public AbilityEffectStun(List<float> duration)
        {
            Duration = duration;
        }
        public override void Apply(ref CombatAbilityResults results, CombatMoveData move, Character source, CharacterNode targetNode, int difficultyLevel)
        {
            // difficultyLevel counts from 1: level 2 reads Duration[1], and a level outside
            // 1..Count throws.
            results.StunDuration = Duration[difficultyLevel - 1];
        }
    }
}
