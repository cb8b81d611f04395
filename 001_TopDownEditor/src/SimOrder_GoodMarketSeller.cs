/*
 * Drives a market seller NPC that claims its assigned podium, stands on it, fills its stall with
 * one randomly chosen stock entry, then shouts a random sales line at random intervals. Init must
 * run before Update, because it stores the sim as a ScriptSim_NPC and turns off its interaction,
 * and Update reads that stored npc on every call. On Cabaret_Du_Fae and E_ergreen the stall
 * content comes from two fixed static tables. On any other map, GetItemToSell draws from a per-map
 * loot table picked by GetLootTable, preferring items not already sold at stalls in
 * GoodMarketEvent.StallList.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    class SimOrder_GoodMarketSeller : SimOrder
    {
        private ScriptSim_NPC npc;
        /// <summary>
        /// Updates left until the next shout. It starts at 0, so the first Update shouts at once.
        /// </summary>
        private int shoutDelay;

        /// <summary>
        /// Stock offered on Cabaret_Du_Fae. SetStallContent picks one of these 17 entries with
        /// equal chance and passes its UID, Count, GetSingleCost() and StarRating to the plinth.
        /// The list is static, so every seller instance shares it.
        /// </summary>
        static List<Stock> CabaretDuFaeMarket = new List<Stock>()
        {
            new Stock(){ UID = 19, Count = 3, StarRating = 1 },
            new Stock(){ UID = 307, Count = 3, StarRating = 1 },
            new Stock(){ UID = 509, Count = 3, StarRating = 1 },
            new Stock(){ UID = 170, Count = 3, StarRating = 1 },
            new Stock(){ UID = 17, Count = 3, StarRating = 1 },
            new Stock(){ UID = 407, Count = 3, StarRating = 1 },
            new Stock(){ UID = 451, Count = 5, StarRating = 4 },
            new Stock(){ UID = 462, Count = 5, StarRating = 4 },
            new Stock(){ UID = 456, Count = 5, StarRating = 4 },
            new Stock(){ UID = 753, Count = 5, StarRating = 4 },
            new Stock(){ UID = 420, Count = 5, StarRating = 4 },
            new Stock(){ UID = 759, Count = 1, StarRating = 4 },
            new Stock(){ UID = 1023, Count = 5, StarRating = 4 },
            new Stock(){ UID = 914, Count = 5, StarRating = 4 },
            new Stock(){ UID = 470, Count = 5, StarRating = 4 },
            new Stock(){ UID = 149, Count = 5, StarRating = 4 },
            new Stock(){ UID = 166, Count = 5, StarRating = 4 },
        };

        /// <summary>
        /// Stock offered when the current map is E_ergreen, picked the same way from these 11
        /// entries.
        /// </summary>
        static List<Stock> StockwoodMarket = new List<Stock>()
        {
            new Stock(){ UID = 150, Count = 3, StarRating = 4 },
            new Stock(){ UID = 151, Count = 3, StarRating = 4 },
            new Stock(){ UID = 165, Count = 5, StarRating = 5 },
            new Stock(){ UID = 746, Count = 3, StarRating = 3 },
            new Stock(){ UID = 749, Count = 5, StarRating = 4 },
            new Stock(){ UID = 758, Count = 5, StarRating = 3 },
            new Stock(){ UID = 916, Count = 5, StarRating = 3 },
            new Stock(){ UID = 1025, Count = 5, StarRating = 3 },
            new Stock(){ UID = 752, Count = 5, StarRating = 5 },
            new Stock(){ UID = 825, Count = 5, StarRating = 4 },
            new Stock(){ UID = 826, Count = 5, StarRating = 4 },
        };


        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            npc = sim as ScriptSim_NPC;
            npc.CanInteract = false;
        }

        /// <summary>
        /// The setup block runs only on updates where the assigned podium reports itself
        /// unoccupied; the sim claims it, snaps onto it and, when it has a Stall, stocks it.
        /// </summary>
        public override void Update()
        {
            //If we have a podium assigned, we'll use it
            if(npc.usingthis != null && npc.usingthis.Occupied == false)
            {
                //Starts free and we'll set that just in case
                npc.usingthis.OccupyItem(npc);

                // Centres the sim horizontally on the podium by subtracting half its width, using
                // integer division. Example: a podium centre of (100, 200) and a 32x48 sim give a
                // start of (84, 176) on these two maps, where the sim is also centred vertically.
                // Elsewhere the start is (84, 200), with the sim's top edge on the podium centre.
                if (GameStatePlayGame.IsCurrentMap(LevelLookup.Cabaret_Du_Fae) || GameStatePlayGame.IsCurrentMap(LevelLookup.E_ergreen))
                {
                    sim.SetAndUseStartLocation(npc.usingthis.Location.Center.X - (npc.moveComp.Location.Width / 2), npc.usingthis.Location.Center.Y - (npc.moveComp.Location.Height / 2));
                }
                else
                {
                    sim.SetAndUseStartLocation(npc.usingthis.Location.Center.X - (npc.moveComp.Location.Width / 2), npc.usingthis.Location.Center.Y);
                }
                
                //Just reset this so you know if the enemy has moved at all
                sim.moveComp.FacingDirection = new Vector2(0, 1);

                //Stall should be null in this case
                //Only having these stalls allows us to easily interact with the customer scripting
                if(npc.usingthis.Stall != null)
                {
                    SetStallContent();
                }
            }

            // Counts down once per Update. At zero or below, a random MarketSeller line is queued
            // and the delay resets to 200–799 updates, since Random.Next excludes its upper bound.
            shoutDelay--;
            if (shoutDelay <= 0)
            {
                sim.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup("MarketSeller",sim), 2);
                shoutDelay = BaseGame.randgenerator.Next(200, 800);
            }
        }

        private void SetStallContent()
        {
            if (GameStatePlayGame.IsCurrentMap(LevelLookup.Cabaret_Du_Fae))
            {
                int iPosition = BaseGame.randgenerator.Next(CabaretDuFaeMarket.Count);
                npc.usingthis.stall.SetShopPlinth(CabaretDuFaeMarket[iPosition].UID, CabaretDuFaeMarket[iPosition].Count, CabaretDuFaeMarket[iPosition].GetSingleCost(), CabaretDuFaeMarket[iPosition].StarRating);
            }
            else if (GameStatePlayGame.IsCurrentMap(LevelLookup.E_ergreen))
            {
                int iPosition = BaseGame.randgenerator.Next(StockwoodMarket.Count);
                npc.usingthis.stall.SetShopPlinth(StockwoodMarket[iPosition].UID, StockwoodMarket[iPosition].Count, StockwoodMarket[iPosition].GetSingleCost(), StockwoodMarket[iPosition].StarRating);
            }
            else
            {
                int item = GetItemToSell();
                // Item ID 1 gets a larger stack of 5–9; any other item gets 2–3, again because the
                // upper bound is excluded.
                int count = (item == 1) ? BaseGame.randgenerator.Next(5, 10) : BaseGame.randgenerator.Next(2, 4);

                // The fixed 3 and 1 fill the places where the table branches pass GetSingleCost()
                // and StarRating.
                npc.usingthis.Stall.SetShopPlinth(item, count, 3, 1);
            }
        }

        private int GetItemToSell()
        {
            // Starts from every item in the current map's loot table.
            List<int> pickList = LootManager.LootTables[GetLootTable()].GetAllItems();

            // Drops items that stalls in GoodMarketEvent.StallList already sell. List.Remove takes
            // out only the first match, so an item listed twice in the table survives one removal.
            for (int i = 0; i < GoodMarketEvent.StallList.Count; i++)
            {
                pickList.Remove(GoodMarketEvent.StallList[i].stall.ItemToSell);
            }

            // When every item is already on sale elsewhere, the fallback below picks any position
            // in the full table, so the result can duplicate another stall.
            if (pickList.Count > 0)
            {
                return pickList[BaseGame.randgenerator.Next(pickList.Count)];
            }

            // GetLootTable is evaluated again for each of these lookups.
            return LootManager.LootTables[GetLootTable()].GetLootAtPosition(BaseGame.randgenerator.Next(LootManager.LootTables[GetLootTable()].Count));
        }

        /// <summary>
        /// The checks run in order and the first matching map wins. Any map not listed, E_ergreen
        /// included, falls through to 48.
        /// </summary>
        private int GetLootTable()
        {
            if (GameStatePlayGame.IsCurrentMap(LevelLookup.Festival_Green))
            {
                return 14;
            }
            else if (GameStatePlayGame.IsCurrentMap(LevelLookup.FestField))
            {
                return 35;
            }
            else if (GameStatePlayGame.IsCurrentMap(LevelLookup.Cabaret_Du_Fae))
            {
                return 110;
            }
            else return 48;
        }

    }
}
