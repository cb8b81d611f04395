/*
 * Keeps one UIOverhead element for each sim that should show one, held as children of a single
 * container. Each Update first detaches any overhead that was not stamped with LastFrameActive on
 * the current or previous frame. It then re-attaches and stamps the overheads of active permanent
 * sims on the current map, of every temporary sim and of the player. When the current UI root
 * hides the main overlay, no overhead is stamped, so all of them are dropped on the next frame.
 * TraitSprites is a static lookup from item traits to sprite name strings.
 */
using System.Collections.Generic;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Elements;

namespace TopDownEditor.NewUI.Overlays
{
    internal class NPCOverheadManager : UIElementBase
    {
        /// <summary>
        /// The constructor stores itself in the static instance field, so a later construction
        /// replaces the stored reference.
        /// </summary>
        public NPCOverheadManager(UIElementBase parent) : base(parent, false)
        {
            instance = this;
            IgnoreMouseover = true;
        }

        /// <summary>
        /// Removal runs before stamping, so overheads stamped in this call survive; one that was
        /// not re-stamped is dropped one frame later.
        /// </summary>
        protected override void Update()
        {
            // Read once so every permanent sim is compared against the same map ID.
            int currentMapID = GameStatePlayGame.GetCurrentMapID();
            IgnoreMouseover = true;
            // Iterates backward because SetParent(null) may remove the child from this list while
            // the loop runs.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                var elementBase = children[i] as UIOverhead;
                // Example: on frame 100 an overhead last stamped on frame 99 stays and one stamped
                // on frame 98 is detached; children that are not UIOverhead are never removed
                // here.
                if (elementBase != null && elementBase.LastFrameActive < BaseGame.UpdateFrames - 1)
                {
                    children[i].SetParent(null, false);
                }
            }
            // This block runs when no root is current or pending, or when the current root leaves
            // the main overlay shown.
            if (!Manager.HasCurrentRootOrRootToAdd || !Manager.CurrentRoot.HideMainOverlay)
            {
                foreach (var permanentSim in SimManager.PermanentSims)
                {
                    // Permanent sims that are inactive or on another map are not stamped, so the
                    // pass above detaches them.
                    if (permanentSim.Active && permanentSim.CurrentLevel == currentMapID)
                    {
                        // Reparents only when needed, so an overhead that is already a child is
                        // not attached again.
                        if (permanentSim.UIOverhead.Parent != this)
                        {
                            permanentSim.UIOverhead.SetParent(this, false);
                        }
                        permanentSim.UIOverhead.LastFrameActive = BaseGame.UpdateFrames;
                    }
                }
                foreach (var temporarySim in SimManager.TemporarySims)
                {
                    // Temporary sims have no active or map check, so every one in the list gets an
                    // overhead.
                    if (temporarySim.UIOverhead?.Parent == null)
                    {
                        temporarySim.UIOverhead.SetParent(this, false);
                    }
                    // The stamp is written every frame, even when no reparenting happened, to keep
                    // the removal pass from detaching the overhead.
                    temporarySim.UIOverhead.LastFrameActive = BaseGame.UpdateFrames;
                }
                // The player's overhead is reparented every frame without first checking its
                // parent, unlike the sims above.
                GameStatePlayGame.player.UIOverhead.SetParent(this, false);
                GameStatePlayGame.player.UIOverhead.LastFrameActive = BaseGame.UpdateFrames;
            }
        }

        private static NPCOverheadManager instance;

        /// <summary>
        /// Maps each item trait to a lowercase sprite name; most names match the trait, but
        /// Negativity maps to "negative" and Positivity to "positive". Looking up a trait that has
        /// no entry with the indexer throws.
        /// </summary>
        public static Dictionary<ItemTrait, string> TraitSprites = new Dictionary<ItemTrait, string>
        {
            {
                ItemTrait.Accuracy,
                "accuracy"
            },
            {
                ItemTrait.AntiSickness,
                "antisickness"
            },
            {
                ItemTrait.Barter,
                "barter"
            },
            {
                ItemTrait.Blessed,
                "blessed"
            },
            {
                ItemTrait.Bravery,
                "bravery"
            },
            {
                ItemTrait.Charm,
                "charm"
            },
            {
                ItemTrait.Clumsiness,
                "clumsiness"
            },
            {
                ItemTrait.Constitution,
                "constitution"
            },
            {
                ItemTrait.Cowardly,
                "cowardly"
            },
            {
                ItemTrait.Cursed,
                "cursed"
            },
            {
                ItemTrait.Digestive,
                "digestive"
            },
            {
                ItemTrait.Drunk,
                "drunk"
            },
            {
                ItemTrait.Emetic,
                "emetic"
            },
            {
                ItemTrait.Flameproof,
                "flameproof"
            },
            {
                ItemTrait.Flatulence,
                "flatulence"
            },
            {
                ItemTrait.Friendly,
                "friendly"
            },
            {
                ItemTrait.Gossip,
                "gossip"
            },
            {
                ItemTrait.Growth,
                "growth"
            },
            {
                ItemTrait.Healing,
                "healing"
            },
            {
                ItemTrait.Illusion,
                "illusion"
            },
            {
                ItemTrait.Infertility,
                "infertility"
            },
            {
                ItemTrait.Insomnia,
                "insomnia"
            },
            {
                ItemTrait.Intelligence,
                "intelligence"
            },
            {
                ItemTrait.Laziness,
                "laziness"
            },
            {
                ItemTrait.Meek,
                "meek"
            },
            {
                ItemTrait.Narcolepsy,
                "narcolepsy"
            },
            {
                ItemTrait.Negativity,
                "negative"
            },
            {
                ItemTrait.Paranoid,
                "paranoid"
            },
            {
                ItemTrait.Poisonous,
                "poisonous"
            },
            {
                ItemTrait.Positivity,
                "positive"
            },
            {
                ItemTrait.Repel,
                "repel"
            },
            {
                ItemTrait.Scent,
                "scent"
            },
            {
                ItemTrait.Sedative,
                "sedative"
            },
            {
                ItemTrait.Shrinking,
                "shrinking"
            },
            {
                ItemTrait.Shy,
                "shy"
            },
            {
                ItemTrait.Sober,
                "sober"
            },
            {
                ItemTrait.Speed,
                "speed"
            },
            {
                ItemTrait.Squeamish,
                "squeamish"
            },
            {
                ItemTrait.Stamina,
                "stamina"
            },
            {
                ItemTrait.Stench,
                "stench"
            },
            {
                ItemTrait.Strength,
                "strength"
            },
            {
                ItemTrait.Stupidity,
                "stupidity"
            },
            {
                ItemTrait.Toughness,
                "toughness"
            },
            {
                ItemTrait.Truth,
                "truth"
            },
            {
                ItemTrait.Virility,
                "virility"
            },
            {
                ItemTrait.Waterproof,
                "waterproof"
            },
            {
                ItemTrait.Weakness,
                "weakness"
            },
            {
                ItemTrait.Weakwilled,
                "weakwilled"
            },
            {
                ItemTrait.SideEffect,
                "sideeffect"
            },
            {
                ItemTrait.Gassy,
                "gassy"
            },
            {
                ItemTrait.SeeInDark,
                "seeindark"
            },
            {
                ItemTrait.AnimalLover,
                "animallover"
            },
            {
                ItemTrait.AnimalHater,
                "animalhater"
            }
        };
    }
}
