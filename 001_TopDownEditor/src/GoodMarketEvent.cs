/*
 * Runs a goods market at the location given to the constructor, on days 3, 7 and 10 between hours
 * 6 and 18 exclusive. While the player is on that map, Init and Update collect the level's stall
 * objects. Update then publishes them through the static StallList, adds shoppers one per tick and
 * creates one seller per stall once. Cleanup sends market shoppers and sellers off the level and
 * empties any occupied stall, and GetLocation reports the first stall for the map marker.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class GoodMarketEvent : WorldEvent
    {
        static int ENGAGED_PEOPLE = 10;

        bool createdSellers = false;
        /// <summary>
        /// Shared with other code; Update points it at this instance's own list, so stalls added to
        /// that list later are visible through it too.
        /// </summary>
        public static List<InteractableObject> StallList = new List<InteractableObject>();
        List<InteractableObject> LocalStallList = new List<InteractableObject>();

        public GoodMarketEvent(LevelLookup location)
        {
            this.LocationID = location;
        }

        internal override void Init()
        {
            base.Init();

            // Clearing first matters because UpdateStallList only appends; without it, a second
            // Init would list each stall twice.
            LocalStallList.Clear();
            createdSellers = false;

            UpdateStallList();
        }

        internal override WorldEventType GetEventType()
        {
            return WorldEventType.GOODSMARKET;
        }

        public override bool ShouldDrawOnMap()
        {
            return true;
        }

        internal override Point GetLocation()
        {
            // Before any stall has been found, for example while the player has not visited the
            // location, the marker position falls back to Point.Zero.
            if (LocalStallList.Count > 0)
            {
                return LocalStallList[0].Location.Location;
            }
            else
            {
                return Point.Zero;
            }
        }

        internal override int GetMapSprite()
        {
            return 23098;
        }

        internal override void Cleanup()
        {
            base.Cleanup();

            //Remove or leave people
            for (int i = 0; i < SimManager.TemporarySims.Count; i++)
            {
                // Only temporary sims running one of the two market behaviours are ordered out;
                // other temporary sims are left alone.
                if (SimManager.TemporarySims[i].CurrentScriptedBehaviour == ScriptedBehaviours.GoodMarketShopper
                    || SimManager.TemporarySims[i].CurrentScriptedBehaviour == ScriptedBehaviours.GoodMarketSeller)
                {
                    SimManager.TemporarySims[i].SetScriptedBehaviour(new SimOrder_TemporarySimLeaveLevel());
                }
            }

            //despawn or leave anything left at stalls if it leaves
            for (int i = 0; i < this.LocalStallList.Count; i++)
            {
                if (this.LocalStallList[i].Occupied)
                {
                    this.LocalStallList[i].LeftItem();
                    this.LocalStallList[i].stall.ClearItem();
                }
            }
        }

        private void UpdateStallList()
        {
            if (GameStatePlayGame.IsCurrentMap((int)this.LocationID))
            {
                foreach (ScriptableGameObject sgo in GameStatePlayGame.currentMap.GameObjects)
                {
                    InteractableObject io = sgo as InteractableObject;
                    // Only objects that are InteractableObject with type Stall are collected;
                    // everything else on the map is skipped.
                    if (io != null && io.type == InteractType.Stall)
                    {
                        this.LocalStallList.Add(io);
                    }
                }
            }
        }

        internal override void Update()
        {
            if (!ShouldActivate())
            {
                HasEnded = true;
            }

            if (!GameStatePlayGame.IsCurrentMap((int)this.LocationID))
            {
                return;
            }


            //Fill out list of stalls
            TopDownEditor.GoodMarketEvent.StallList = this.LocalStallList;
            // The list stays empty until the player is on the market map, so it is rebuilt here;
            // if the map has no stalls, the red banner repeats every tick.
            if (LocalStallList.Count == 0)
            {
                UpdateStallList();

                if (LocalStallList.Count == 0)
                {
                    BaseGame.AddBanner("No Stalls found in location", Color.Red);
                }
            }



            // Shoppers are added one per tick, so a level holding 4 people reaches the limit of 10
            // after six ticks.
            if (SimManager.GetPeopleInLevel(GameStatePlayGame.GetCurrentMapID()) < ENGAGED_PEOPLE)
            {
                SimManager.AddTemporarySim(SimManager.CreateScriptedNPC(GameStatePlayGame.FindLevelExit(), ScriptedBehaviours.GoodMarketShopper, SimManager.RandomGender()));
            }

            // Sellers are created once per activation; if no stall exists yet, the flag stays
            // false and creation is retried on a later tick.
            if (!createdSellers && LocalStallList.Count > 0)
            {
                for (int i = 0; i < LocalStallList.Count; i++)
                {
                    SimManager.AddTemporarySim(
                        SimManager.CreateSimForGoodMarketStall(GameStatePlayGame.FindLevelExit(), LocalStallList[i], SimManager.RandomGender())
                    );
                }

                createdSellers = true;
            }

        }
        internal override bool ShouldActivate()
        {
            if ((GameStatePlayGame.CURRENT_DAY == 3
                || GameStatePlayGame.CURRENT_DAY == 7
                || GameStatePlayGame.CURRENT_DAY == 10)
                && GameStatePlayGame.TimeOfDay > 6 && GameStatePlayGame.TimeOfDay < 18)
            {
                return true;
            }
            return false;
        }
    }

}
