/*
 * Gives a give-sim-item-trait task a trait drawn from a fixed static list through the shared
 * random generator; other task types throw a bare Exception.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerDetailRandomTrait : TriggerDetailBase
    {
        /// <summary>
        /// Static and shared by all instances; readonly fixes only the reference, so entries can
        /// still be added or removed at run time, which changes what every instance can draw.
        /// </summary>
        public static readonly List<ItemTrait> PossibleTraits = new List<ItemTrait>() {
            ItemTrait.Laziness,
            ItemTrait.Stupidity,
            ItemTrait.Weakness,
            ItemTrait.Weakwilled,
            ItemTrait.Repel,
            ItemTrait.Clumsiness,
            ItemTrait.Squeamish,
            ItemTrait.Meek,
            ItemTrait.Sedative,
            ItemTrait.Narcolepsy,
            ItemTrait.Insomnia,
            ItemTrait.Flatulence,
            ItemTrait.Cowardly,
            ItemTrait.Stench,
            ItemTrait.Emetic,
            ItemTrait.Cursed,
            ItemTrait.Shy,
            ItemTrait.Negativity,
            ItemTrait.Paranoid,
            ItemTrait.Illusion,
            ItemTrait.Cursed
        };
        
        internal override void AdjustTask(NoticeboardTask task)
        {
            if (task is NoticeboardGiveSimItemTraitTask)
            {
                NoticeboardGiveSimItemTraitTask t = task as NoticeboardGiveSimItemTraitTask;
                // Overwrites any trait already on the task each time it runs.
                t.Trait = PossibleTraits.GetRandomItem(BaseGame.randgenerator);
            }
            else
            {
                throw new Exception();
            }
        }

        internal override string GetDisplayInfo()
        {
            return "Random Trait";
        }
    }
}
