/*
 * Moves travelling traders between levels on a fixed calendar. A static table pairs days 1 to 13
 * with levels and loot tables. When the in-game date changes, Update drops the previous day's
 * traders and collects every entry for the new day. On later ticks, each collected TraderLocation
 * creates its trader during trading hours and keeps it on its level. Several levels share some
 * days, so more than one trader can be active at once, and GetLoottableForEvent maps the current
 * map to a loot table.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    /// <summary>
    /// One calendar slot; trader holds the sim created for it and is null until trading hours
    /// begin, and again after the day is cleared.
    /// </summary>
    public class TraderLocation
    {
        public LevelLookup level;
        public LootTableIDLookup lootTable;
        public int Day;
        public ScriptSim_NPC trader;

        internal void Update()
        {
            // Outside hours 6 to 24 exclusive nothing is created or moved, and an existing trader
            // is left where it is.
            if (InTraderHours())
            {
                if (trader == null)
                {
                    // The trader is created at Point.Zero as a permanent sim, and its stock is
                    // reset from this slot's loot table.
                    trader = SimManager.CreateScriptedNPC(Point.Zero, ScriptedBehaviours.ScriptedTrader, Gender.Male, CharacterManager.GetCharacter("Trader"));
                    trader.Name = "Trader";
                    SimManager.AddPermanentSim(trader, false);

                    trader.ResetTrader(lootTable);
                }

                if (trader != null)
                {
                    // Whenever the trader is not on this slot's level, it is moved there, tied to
                    // that level and restocked.
                    if ((int)level != trader.CurrentLevel)
                    {
                        SimManager.SetSimToLevel(trader, level);
                        trader.AssociatedLevel = (int)level;
                        trader.ResetTrader(lootTable);
                        // A trader away from X 0 is put back at (0, 0), facing (0, 1), with any
                        // destination dropped.
                        if (trader.moveComp.Location.X != 0)
                        {
                            trader.moveComp.SetPosition(0, 0);
                            trader.moveComp.FacingDirection = new Vector2(0, 1);
                            trader.ClearDestination();
                        }
                    }
                }


            }
        }

        bool InTraderHours()
        {
            return GameStatePlayGame.TimeOfDay > 6 && GameStatePlayGame.TimeOfDay < 24;
        }
    }

    public class TravellingTraderEvent : WorldEvent
    {
        List<TraderLocation> currentlyActiveTraders = new List<TraderLocation>();
        /// <summary>
        /// Static and shared by every instance. A day can appear for several levels: day 3 has
        /// entries for Mellowbrook, Copperpot and Stonecrown, and day 14 has none.
        /// </summary>
        static List<TraderLocation> locations = new List<TraderLocation>()
        {
            new TraderLocation()
            {
                Day = 1,
                level = LevelLookup.Druidas_Cross,
                lootTable = LootTableIDLookup.TraderLootVale,
            },
            new TraderLocation()
            {
                Day = 8,
                level = LevelLookup.Druidas_Cross,
                lootTable = LootTableIDLookup.TraderLootVale,
            },
            new TraderLocation()
            {
                Day = 2,
                level = LevelLookup.Candlewych_Village,
                lootTable = LootTableIDLookup.TraderLootVale,
            },
            new TraderLocation()
            {
                Day = 9,
                level = LevelLookup.Candlewych_Village,
                lootTable = LootTableIDLookup.TraderLootVale,
            },
            new TraderLocation()
            {
                Day = 3,
                level = LevelLookup.Mellowbrook,
                lootTable = LootTableIDLookup.TraderLootMellowfields,
            },
            new TraderLocation()
            {
                Day = 10,
                level = LevelLookup.Mellowbrook,
                lootTable = LootTableIDLookup.TraderLootMellowfields,
            },
            new TraderLocation()
            {
                Day = 4,
                level = LevelLookup.Outlane,
                lootTable = LootTableIDLookup.TraderLootMellowfields,
            },
            new TraderLocation()
            {
                Day = 11,
                level = LevelLookup.Outlane,
                lootTable = LootTableIDLookup.TraderLootMellowfields,
            },
            new TraderLocation()
            {
                Day = 5,
                level = LevelLookup.Poppyhill,
                lootTable = LootTableIDLookup.TraderLootSummerdown,
            },
            new TraderLocation()
            {
                Day = 12,
                level = LevelLookup.Poppyhill,
                lootTable = LootTableIDLookup.TraderLootSummerdown,
            },
            new TraderLocation()
            {
                Day = 6,
                level = LevelLookup.Homesteads,
                lootTable = LootTableIDLookup.TraderLootSummerdown,
            },
            new TraderLocation()
            {
                Day = 13,
                level = LevelLookup.Homesteads,
                lootTable = LootTableIDLookup.TraderLootSummerdown,
            },
            new TraderLocation()
            {
                Day = 3,
                level = LevelLookup.Copperpot,
                lootTable = LootTableIDLookup.TraderLootWoemarsh
            },
            new TraderLocation()
            {
                Day = 10,
                level = LevelLookup.Copperpot,
                lootTable = LootTableIDLookup.TraderLootWoemarsh
            },
            new TraderLocation()
            {
                Day = 13,
                level = LevelLookup.Greymarket,
                lootTable = LootTableIDLookup.TraderLootWoemarsh
            },
            new TraderLocation()
            {
                Day = 6,
                level = LevelLookup.Greymarket,
                lootTable = LootTableIDLookup.TraderLootWoemarsh
            },new TraderLocation()
            {
                Day = 3,
                level = LevelLookup.Stonecrown,
                lootTable = LootTableIDLookup.TraderLootCombat
            },
            new TraderLocation()
            {
                Day = 6,
                level = LevelLookup.Stonecrown,
                lootTable = LootTableIDLookup.TraderLootCombat
            },
            new TraderLocation()
            {
                Day = 10,
                level = LevelLookup.Stonecrown,
                lootTable = LootTableIDLookup.TraderLootCombat
            },
            new TraderLocation()
            {
                Day = 13,
                level = LevelLookup.Stonecrown,
                lootTable = LootTableIDLookup.TraderLootCombat
            },
            new TraderLocation()
            {
                Day = 2,
                level = LevelLookup.The_Shingles,
                lootTable = LootTableIDLookup.TraderLootCombat
            },
            new TraderLocation()
            {
                Day = 5,
                level = LevelLookup.The_Shingles,
                lootTable = LootTableIDLookup.TraderLootCombat
            },
            new TraderLocation()
            {
                Day = 9,
                level = LevelLookup.The_Shingles,
                lootTable = LootTableIDLookup.TraderLootCombat
            },
            new TraderLocation()
            {
                Day = 12,
                level = LevelLookup.The_Shingles,
                lootTable = LootTableIDLookup.TraderLootCombat
            },
            new TraderLocation()
            {
                Day = 1,
                level = LevelLookup.Rivermoor,
                lootTable = LootTableIDLookup.TraderLootCombat
            },
            new TraderLocation()
            {
                Day = 4,
                level = LevelLookup.Rivermoor,
                lootTable = LootTableIDLookup.TraderLootCombat
            },
            new TraderLocation()
            {
                Day = 8,
                level = LevelLookup.Rivermoor,
                lootTable = LootTableIDLookup.TraderLootCombat
            },
            new TraderLocation()
            {
                Day = 11,
                level = LevelLookup.Rivermoor,
                lootTable = LootTableIDLookup.TraderLootCombat
            }
       };

        /// <summary>
        /// Returns the loot table of the first entry whose level is the current map. Entries for
        /// the same level share one table, so which of them matches first does not change the
        /// result. Off every listed level it falls back to TraderLootVale.
        /// </summary>
        public static LootTableIDLookup GetLoottableForEvent()
        {
            for (int i = 0; i < locations.Count; i++)
            {
                if (GameStatePlayGame.IsCurrentMap((int)locations[i].level))
                {
                    return locations[i].lootTable;
                }
            }
            return LootTableIDLookup.TraderLootVale;
        }

        /// <summary>
        /// Holds the date last processed; starting at Day -1 makes it differ from the game's date
        /// until SetCurrentDate runs.
        /// </summary>
        IngameCalendarDate currentDate = new IngameCalendarDate() { Day = -1 };

        public TravellingTraderEvent()
        {
            // The table is static, so trader references left by an earlier instance are dropped
            // before this instance uses it.
            for (int i = 0;i < locations.Count; i++)
            {
                locations[i].trader = null;
            }
        }

        internal override void Update()
        {
            //Only process day
            if (!currentDate.IsInGameDate())
            {
                // The date is recorded first so this path runs once per day change. This tick then
                // returns, so traders are created or moved from the next tick on.
                currentDate.SetCurrentDate();
                ClearupOldTraders();


                //Setup list of active traders
                for (int i = 0; i < locations.Count; i++)
                {
                    if (locations[i].Day == currentDate.Day)
                    {
                        currentlyActiveTraders.Add(locations[i]);
                    }
                }
                return;
            }

            // Each active slot updates on every tick of the day, which keeps its trader on its
            // level during trading hours.
            for (int i = 0; i < currentlyActiveTraders.Count; i++)
            {
                currentlyActiveTraders[i].Update();
            }
        }

        /// <summary>
        /// Removes each of the previous day's traders from the permanent sims and nulls its slot,
        /// so the slot creates a new trader on its next day. It also removes one temporary sim
        /// running the Boar behaviour, if one is found, at each day change.
        /// </summary>
        private void ClearupOldTraders()
        {
            //Remove everything else
            for (int i = 0; i < currentlyActiveTraders.Count; i++)
            {
                //clear permanent
                SimManager.RemovePermanentSim(currentlyActiveTraders[i].trader);
                currentlyActiveTraders[i].trader = null;


            }
            if (SimManager.FindTemporarySimWithScript(ScriptedBehaviours.Boar) != null)
            {
                SimManager.RemoveTemporarySim(SimManager.FindTemporarySimWithScript(ScriptedBehaviours.Boar));

            }

            currentlyActiveTraders.Clear();
        }

        /// <summary>
        /// Returns true on every date and at every hour.
        /// </summary>
        internal override bool ShouldActivate()
        {
            return true;
        }
    }

}
