/*
 * Ability effect that gives the target a timed stat buff whose stats come from one randomly picked
 * entry of PossibleStatChanges, scaled by difficulty level. Empty nodes and targets excluded by
 * Target are skipped without touching the results. If the target's active buffs make this move
 * type fail, the failure is logged and nothing is applied. Otherwise the buff type is recorded in
 * results and a buff with duration 5 is added.
 */
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;

namespace TopDownEditor.Combat
{
    class AbilityEffectRandomStatBuffPerLevel : CombatAbilityEffect
    {
        /// <summary>
        /// One entry is drawn at random on each application, and its GetStats turns the difficulty
        /// level into the actual stat changes.
        /// </summary>
        public readonly List<CombatStatsPerLevel> PossibleStatChanges;

        public readonly CombatBuffType BuffType;

        public readonly TargetType Target;

        public AbilityEffectRandomStatBuffPerLevel(CombatBuffType buffType, List<CombatStatsPerLevel> possibleStatChanges,
            TargetType target = TargetType.Any)
        {
            BuffType = buffType;
            PossibleStatChanges = possibleStatChanges;
            Target = target;
        }

        public override void Apply(ref CombatAbilityResults results, CombatMoveData move, Character source, CharacterNode targetNode, int difficultyLevel)
        {
            Character target = targetNode.GetCharacterAtNode();
            if (target == null)
            {
                return;
            }
            // The filter is judged from the source's side: a player source skips player targets
            // unless Target is Ally and skips non-player targets when Target is Ally, and a
            // non-player source treats players as enemies and other non-players as allies.
            if (Target != TargetType.Any)
            {
                if (source is Player)
                {
                    if (target is Player && Target != TargetType.Ally)
                    {
                        return;
                    }
                    if (!(target is Player) && Target == TargetType.Ally)
                    {
                        return;
                    }
                }
                else
                {
                    if (target is Player)
                    {
                        if (Target == TargetType.Ally)
                        {
                            return;
                        }
                    }
                    else if (Target == TargetType.Enemy)
                    {
                        return;
                    }
                }
            }

            // The failure check runs only after targeting passes, so filtered or empty targets
            // never produce a failed-ability log entry.
            bool buffFailed = CombatBuffManager.CheckMoveEffectFailed(target, move.MoveType);
            if (buffFailed)
            {
                CombatStatsManager.CurrentCombat.CombatLog.LogAbilityFailed(source, target, move.MoveType);
                return;
            }

            // BuffApplied is written only on this path, so it is left untouched when the target
            // was empty, filtered out or resisted.
            results.BuffApplied = BuffType;
            CombatBuffManager.AddBuffToCharacter(new CombatBuffStats(target, buffType: BuffType, 
                duration: 5, effects: PossibleStatChanges.GetRandomItem().GetStats(difficultyLevel)));
        }

        public enum TargetType
        {
            Any,

            Ally,

            Enemy
        }
    }
}
