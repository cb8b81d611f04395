/*
 * Decides when shoppers appear in one shop. At each new hour every ShopperSpawner entry is reset,
 * and a countdown spaces spawn attempts so that the hour's combined quota is spread over a chosen
 * share of that hour. The owning shop calls LinkShop to install per-behaviour spawn gates, then
 * calls Update each tick. Update compares the time of day with the stored Hour to spot a new hour;
 * otherwise it counts down and, at zero, spawns the first ready entry found from a random start.
 * DrawDebug shows the countdown and each entry's state, with buttons to restart the hour, reset,
 * edit or force a spawn.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    [Reflect]
    public class ShopSpawner
    {
        /// <summary>
        /// Ticks left before the next spawn attempt; refilled from GetSpawnRate after every attempt
        /// and at every new hour.
        /// </summary>
        int CountTillNextSpawn = 0;
        [DataEditNoListAdd]
        public List<ShopperSpawner> potentialSpawnsWithinShop = new List<ShopperSpawner>();

        [Tooltip("Affects how spread out spawns are within the hour up to 100% of the hour.  The closer to the full hour the more chance of shoppers not appearing in time for the shop shutting")]
        [Counter(10, 100)]
        public int SpreadWithinHour = 70;
        /// <summary>
        /// Upper cap on the gap between attempts, applied in GetSpawnRate whatever the spread and
        /// quota.
        /// </summary>
        private readonly int MaximumSpread = 200;

        /// <summary>
        /// Starts at -1 as a no-hour-yet value, so the first Update runs HandleNewHour; DrawDebug
        /// sets it back to -1 to force a restart.
        /// </summary>
        int Hour = -1;

        public ShopSpawner() { }

        /// <summary>
        /// Resets every entry against the shop and installs CanSpawn gates whose lambdas capture
        /// linkedShop, so each gate reads the shop's live state at every check. Reset never touches
        /// CanSpawn, so gates set here survive the hourly resets.
        /// </summary>
        public void LinkShop(Shop linkedShop)
        {
            //Any unusual behaviours that need special Handling pre-reset should be configured here
            for (int i = 0; i < potentialSpawnsWithinShop.Count; i++)
            {
                potentialSpawnsWithinShop[i].Reset(linkedShop);

                switch (potentialSpawnsWithinShop[i].shopperBehaviour)
                {
                    // No gate is set here for browsers, so only quota and chance rolls limit them.
                    case ScriptedBehaviours.BlacksmithCustomerBrowser:
                        break;
                    case ScriptedBehaviours.BlacksmithCustomer:
                        // Customers stop arriving while the shop holds 10 or more orders; at 9 one
                        // more may still spawn.
                        potentialSpawnsWithinShop[i].CanSpawn = () => { return linkedShop.CustomerOrders.Count < 10; };
                        potentialSpawnsWithinShop[i].CantSpawnReason = "Has too many orders";
                        break;
                    case ScriptedBehaviours.ShopTradeIn:
                        // For shop types other than these two, no gate is set here for trade-in
                        // entries.
                        if (linkedShop.typeOfShop == ShopType.Blacksmith)
                        {
                            // Trade-in shoppers need both an unattended counter and the perk.
                            potentialSpawnsWithinShop[i].CanSpawn = () => { return !linkedShop.HasActiveWorkerAtCounter() && linkedShop.HasPerk(ShopPerk.BS_ManicMiner); };
                            potentialSpawnsWithinShop[i].CantSpawnReason = "Doesn't have manic miner 1 perk";
                        }
                        else if (linkedShop.typeOfShop == ShopType.Apothecary)
                        {
                            potentialSpawnsWithinShop[i].CanSpawn = () => { return !linkedShop.HasActiveWorkerAtCounter() && linkedShop.HasPerk(ShopPerk.AP_SaltySellers); };
                            potentialSpawnsWithinShop[i].CantSpawnReason = "Doesn't have salty sellers 1 perk";
                        }
                        break;
                    case ScriptedBehaviours.GoodStoreAnimalBuyer:
                        potentialSpawnsWithinShop[i].CanSpawn = () => { return linkedShop.HasPetPodiumToBrowse(); };
                        potentialSpawnsWithinShop[i].CantSpawnReason = "Doesn't have animal to buy";
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Fills copyto when one is given, merging into it, or a fresh spawner otherwise. The
        /// countdown, Hour and the entries' gates are not copied.
        /// </summary>
        internal ShopSpawner CreateCopy(ShopSpawner copyto = null)
        {
            ShopSpawner spawner = copyto != null ? copyto : new ShopSpawner();

            spawner.SpreadWithinHour = this.SpreadWithinHour;

            for (int i = 0; i < potentialSpawnsWithinShop.Count; i++)
            {
                // Entries are matched by behaviour: an existing one in the target takes the
                // source's tunables, otherwise a copy is appended. Target entries whose behaviour
                // is missing from the source stay in place.
                if (spawner.HasSpawn(potentialSpawnsWithinShop[i].shopperBehaviour))
                    spawner.CopySpawnInfo(potentialSpawnsWithinShop[i]);
                else
                    spawner.potentialSpawnsWithinShop.Add(potentialSpawnsWithinShop[i].CreateCopy());
            }
            return spawner;
        }

        /// <summary>
        /// Updates every entry with the same behaviour if the list holds more than one.
        /// </summary>
        void CopySpawnInfo(ShopperSpawner shopperSpawner)
        {
            for (int i = 0; i < potentialSpawnsWithinShop.Count; i++)
            {
                if (potentialSpawnsWithinShop[i].shopperBehaviour == shopperSpawner.shopperBehaviour)
                    potentialSpawnsWithinShop[i].CopyInfo(shopperSpawner);
            }
        }

        bool HasSpawn(ScriptedBehaviours shopperBehaviour)
        {
            for (int i = 0; i < potentialSpawnsWithinShop.Count; i++)
            {
                if (potentialSpawnsWithinShop[i].shopperBehaviour == shopperBehaviour)
                    return true;
            }
            return false;
        }

        public void Update(Shop linkedShop)
        {
            // A new hour starts a fresh cycle in place of a spawn attempt on that tick.
            if (GameStatePlayGame.TimeOfDay != Hour)
            {
                HandleNewHour(linkedShop);
            }
            else
            {
                CountTillNextSpawn--;
                if (CountTillNextSpawn <= 0)
                {
                    //Pick a random starting point in the list, then choose in order and wrap around until we find one ready to spawn

                    int startIndex = BaseGame.randgenerator.Next(potentialSpawnsWithinShop.Count);

                    // Wrapping example: with 4 entries and startIndex 2, ids are checked as 2, 3,
                    // 0, 1. An entry that passes its gate and quota but fails its roll still
                    // spends a chance. With an empty list Next(0) gives 0 and the loop never runs.
                    for (int i = 0; i < potentialSpawnsWithinShop.Count; i++)
                    {
                        int id = startIndex + i;
                        if (id >= potentialSpawnsWithinShop.Count)
                            id -= potentialSpawnsWithinShop.Count;

                        if (potentialSpawnsWithinShop[id].ReadyToSpawn())
                        {
                            // ReadyToSpawn does not count a success itself, so the quota is
                            // charged here.
                            potentialSpawnsWithinShop[id].SpawnedThisHour++;
                            ShopUpdate.AddNewShopper(linkedShop, potentialSpawnsWithinShop[id].shopperBehaviour);
                            break;
                        }
                    }
                    // Refilled whether or not anyone spawned, so a pass with no spawn still waits
                    // a full interval.
                    CountTillNextSpawn = GetSpawnRate();
                }
            }
        }

        /// <summary>
        /// Resets every entry's hourly counters and restarts the countdown from the current quota
        /// total.
        /// </summary>
        public void HandleNewHour(Shop linkedShop)
        {
            Hour = GameStatePlayGame.TimeOfDay;
            for (int i = 0; i < potentialSpawnsWithinShop.Count; i++)
            {
                potentialSpawnsWithinShop[i].Reset(linkedShop);
            }
            // Computed after the resets, so GetSpawnRatePerHour reads the freshly linked shop's
            // specialisation.
            CountTillNextSpawn = GetSpawnRate();
        }

        public void DrawDebug(BaseGame game, ref int ypos, Shop linkedShop)
        {

            // Top half of the bar is the remaining countdown as a share of a full interval over
            // 200 pixels; bottom half is minutes passed out of 60.
            game.DrawColoredRectangle(new Rectangle(10, ypos, 200, 20), Color.White);
            game.DrawColoredRectangle(new Rectangle(10, ypos, (int)(((float)CountTillNextSpawn / GetSpawnRate()) * 200), 10), Color.Black);
            game.DrawColoredRectangle(new Rectangle(10, ypos + 10, (int)((GameStatePlayGame.GetMinutesPassed() / 60f) * 200), 10), Color.Black);


            // The pre-increment moves ypos down, and the buttons below are drawn on this new row.
            game.DrawStyledString(string.Format("Spawnrate {0}", GetSpawnRate()), new Vector2(10, ypos += 20), TextStyleEnum.DEFAULT, TextAlignment.TOP_LEFT_JUSTIFIED, null);

            if (game.DrawStringInBox("Restart Hour", new Vector2(350, ypos), Color.White, Color.Black))
            {
                if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
                {
                    // Forces HandleNewHour on the next Update. Every temporary sim with a
                    // visitingShop is removed, not only those visiting this shop.
                    Hour = -1;
                    for (int i = 0; i < SimManager.TemporarySims.Count; i++)
                    {
                        if (SimManager.TemporarySims[i].visitingShop != null)
                        {
                            SimManager.RemoveTemporarySim(SimManager.TemporarySims[i]);
                            // Steps back so the sim that moves into slot i after a removal is
                            // still checked.
                            i -= 1;
                        }
                    }
                    GameStatePlayGame.DebugAdjustGameToTime(GameStatePlayGame.TimeOfDay);
                }
            }
            if (game.DrawStringInBox("Reset", new Vector2(500, ypos), Color.White, Color.Black))
            {
                if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
                {
                    linkedShop.InitSpawner();
                }
            }

            if (game.DrawStringInBox("Edit", new Vector2(250, ypos), Color.White, Color.Black))
            {
                if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
                {
                    GameStateGameModeEditor.SetupTempEditValues(this);
                }
            }
            for (int i = 0; i < potentialSpawnsWithinShop.Count; i++)
            {
                // Each entry's DrawDebug advances ypos through its own lines. The Spawn button
                // then bypasses gate, quota and roll, and does not count against SpawnedThisHour.
                potentialSpawnsWithinShop[i].DrawDebug(game, ref ypos);

                if (game.DrawStringInBox("Spawn", new Vector2(250, ypos), Color.White, Color.Black))
                {
                    if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
                    {
                        ShopUpdate.AddNewShopper(linkedShop, potentialSpawnsWithinShop[i].shopperBehaviour);
                    }
                }

                ypos += 15;
            }

            ypos += 20;
        }

        /// <summary>
        /// Spacing between attempts is the spread share of the hour divided by the total hourly
        /// quota, capped at MaximumSpread. Example: GetSecondsInHour 60 and SpreadWithinHour 70
        /// give 60/100*70*60 = 2520; with 12 spawns per hour that is 210, capped to 200; with 20
        /// spawns it is 126.
        /// </summary>
        int GetSpawnRate()
        {
            double secondsInHour = (((double)GameStatePlayGame.GetSecondsInHour() / 100) * SpreadWithinHour) * 60; //Maximum amount of time we'll take to spawn everyone
            return Math.Min(MaximumSpread, (int)(secondsInHour / GetTotalPotentialSpawns()));
        }
        /// <summary>
        /// Sums GetSpawnRatePerHour, so entries doubled by specialisation shorten the interval.
        /// </summary>
        int GetTotalPotentialSpawns()
        {
            int total = 0;
            for (int i = 0; i < potentialSpawnsWithinShop.Count; i++)
            {
                total += potentialSpawnsWithinShop[i].GetSpawnRatePerHour();
            }
            return total;
        }
    }
}
