/*
 * Ability effect that deactivates the item on the targeted node, and does nothing when the node
 * holds no item.
 */
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
    class AbilityEffectDestroyItem : CombatAbilityEffect
    {
        public override void Apply(ref CombatAbilityResults results, CombatMoveData move, Character source, CharacterNode targetNode, int difficultyLevel)
        {
            if (targetNode.Item == null)
                return;

            targetNode.Item?.Deactivate();
        }
    }
}
