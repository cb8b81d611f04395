/*
 * Ability effects run through the list overload of Apply, which calls the single-node overload
 * once per target node in list order. Every call writes into the same results value, so later
 * targets can overwrite what earlier ones set.
 */
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    abstract class CombatAbilityEffect
    {
        public CombatAbilityEffect()
        {

        }

        public void Apply(ref CombatAbilityResults results, CombatMoveData move, Character source, List<CharacterNode> targetNodes, int difficultyLevel)
        {
            foreach (CharacterNode node in targetNodes)
            {
                Apply(ref results, move, source, node, difficultyLevel);
            }
        }

        /// <summary>
        /// Subclasses override this overload; the base version does nothing and leaves results
        /// untouched.
        /// </summary>
        public virtual void Apply(ref CombatAbilityResults results, CombatMoveData move, Character source, CharacterNode targetNode, int difficultyLevel)
        {

        }
    }
}
