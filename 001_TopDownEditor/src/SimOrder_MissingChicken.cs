/*
 * Runs a missing-chicken quest as a state machine stepped once per Update. In Startup the sim
 * moves from its home level to that level's hiding level near a fixed point. In HiddenMissing it
 * is parked at Point.Zero until the MISSING_CHICKENS task reaches its home's step, then it is
 * placed back at the hiding point as Missing. Once told to follow it is Following until brought
 * near its start position on its home level, which raises a return event and ends in Returned.
 */
using MonoProtoFramework;
using MonoProtoFramework.Entity;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    class SimOrder_MissingChicken : SimOrder
    {
        /// <summary>
        /// Half-width of the random scatter around each hiding point; Next(-50, 50) gives offsets
        /// from -50 to 49.
        /// </summary>
        static int DistanceSpread = 50;

        private enum ChickenState
        {
            Startup,
            HiddenMissing,
            Missing,
            Following,
            Returned
        }

        /// <summary>
        /// Begins as Startup, the enum's first value, since neither the constructor nor Init sets
        /// it.
        /// </summary>
        ChickenState chickenState;

        /// <summary>
        /// Cached MISSING_CHICKENS task, looked up lazily by HasTaskReachedPointToFind.
        /// </summary>
        GameTask chickentask;

        public SimOrder_MissingChicken()
        {
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        /// <summary>
        /// Startup stays on the home level, both missing states use the hiding level, and Following
        /// uses whatever map is loaded, so the chicken travels with the player; Returned falls to
        /// the default home level.
        /// </summary>
        internal override int GetLevelForOrder()
        {
            switch(chickenState)
            {
                case ChickenState.Startup:
                    return sim.AssociatedLevel;

                case ChickenState.HiddenMissing:
                case ChickenState.Missing:
                    return (int)GetMissingLevel();

                case ChickenState.Following:
                    return GameStatePlayGame.GetCurrentMapID();

                default:
                    return sim.AssociatedLevel;
            }
        }

        /// <summary>
        /// Home to hiding level: Testy_Acres to Cuckoo_Wood, Homesteads to Loverwood, Outlane to
        /// Mellowbrook.
        /// </summary>
        private LevelLookup GetMissingLevel()
        {
            if (sim.IsAssociatedLevel(LevelLookup.Testy_Acres))
                return LevelLookup.Cuckoo_Wood;

            else if (sim.IsAssociatedLevel(LevelLookup.Homesteads))
                return LevelLookup.Loverwood;

            else if (sim.IsAssociatedLevel(LevelLookup.Outlane))
                return LevelLookup.Mellowbrook;
            else
                // If this has appeared on the wrong level then just set to first location so there isn't a crash.
                return LevelLookup.Cuckoo_Wood;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
        }

        public override string ToString()
        {
            return chickenState.ToString();
        }

        public override void Update()
        {
            switch (chickenState)
            {
                // Each home level has its own fixed hiding point; an unknown home level matches no
                // branch, so the state stays Startup and this runs again next update.
                case ChickenState.Startup:
                        if (sim.IsAssociatedLevel(LevelLookup.Testy_Acres))
                        {
                            SimManager.SetSimToLevel(sim, GetMissingLevel());
                            sim.SetCurrentLocationAndDestination(new Point(9088 + BaseGame.randgenerator.Next(-DistanceSpread, DistanceSpread), 5642 + BaseGame.randgenerator.Next(-DistanceSpread, DistanceSpread)));
                            chickenState = ChickenState.HiddenMissing;
                            return;
                        }
                        else if (sim.IsAssociatedLevel(LevelLookup.Homesteads))
                        {
                            SimManager.SetSimToLevel(sim, GetMissingLevel());
                            sim.SetCurrentLocationAndDestination(new Point(8312 + BaseGame.randgenerator.Next(-DistanceSpread, DistanceSpread), 4786 + BaseGame.randgenerator.Next(-DistanceSpread, DistanceSpread)));
                            chickenState = ChickenState.HiddenMissing;
                            return;
                        }
                        else if (sim.IsAssociatedLevel(LevelLookup.Outlane))
                        {
                            SimManager.SetSimToLevel(sim, GetMissingLevel());
                            sim.SetCurrentLocationAndDestination(new Point(8503 + BaseGame.randgenerator.Next(-DistanceSpread, DistanceSpread), 5167 + BaseGame.randgenerator.Next(-DistanceSpread, DistanceSpread)));
                            chickenState = ChickenState.HiddenMissing;
                            return;
                        }

                        break;

                case ChickenState.HiddenMissing:
                    // Until the task reaches this chicken's step, it is held at Point.Zero on
                    // every update.
                    if(HasTaskReachedPointToFind())
                    {
                        if (sim.IsAssociatedLevel(LevelLookup.Testy_Acres))
                        {
                            // Placed again at the same hiding point, now in the Missing state.
                            SimManager.SetSimToLevel(sim, GetMissingLevel());
                            sim.SetCurrentLocationAndDestination(new Point(9088 + BaseGame.randgenerator.Next(-DistanceSpread, DistanceSpread), 5642 + BaseGame.randgenerator.Next(-DistanceSpread, DistanceSpread)));
                            chickenState = ChickenState.Missing;
                            return;
                        }
                        else if (sim.IsAssociatedLevel(LevelLookup.Homesteads))
                        {
                            SimManager.SetSimToLevel(sim, GetMissingLevel());
                            sim.SetCurrentLocationAndDestination(new Point(8312 + BaseGame.randgenerator.Next(-DistanceSpread, DistanceSpread), 4786 + BaseGame.randgenerator.Next(-DistanceSpread, DistanceSpread)));
                            chickenState = ChickenState.Missing;
                            return;
                        }
                        else if (sim.IsAssociatedLevel(LevelLookup.Outlane))
                        {
                            SimManager.SetSimToLevel(sim, GetMissingLevel());
                            sim.SetCurrentLocationAndDestination(new Point(8503 + BaseGame.randgenerator.Next(-DistanceSpread, DistanceSpread), 5167 + BaseGame.randgenerator.Next(-DistanceSpread, DistanceSpread)));
                            chickenState = ChickenState.Missing;
                            return;
                        }
                    }
                    else
                        sim.SetCurrentLocationAndDestination(Point.Zero);
  
                    break;

                case ChickenState.Missing:
                    // Only the personality's follow flag moves the order on from Missing.
                    if(sim.Personality.ToldToFollow)
                        chickenState = ChickenState.Following;

                    break;

                case ChickenState.Following:
                    // If following stops, the order restarts at Startup, which sends the chicken
                    // back to its hiding level.
                    if(!sim.Personality.ToldToFollow)
                    {
                        chickenState = ChickenState.Startup;
                        break;
                    }

                    // A return counts only on the home level and within 300 units of the start
                    // position.
                    if (sim.AssociatedLevel == GameStatePlayGame.GetCurrentMapID() && sim.IsPointCloseEnough(sim.StartPosition.ToVector2(),300))
                    {
                        // The event is added, one sequence update runs with it present, then it is
                        // cleared before a second update, so sequences see it exactly once.
                        GameStatePlayGame.player.eventsController.Add(EventType.CHICKEN_RETURNED, 0);
                        ScriptedSequenceManager.Update();
                        GameStatePlayGame.player.eventsController.ClearEvents();
                        ScriptedSequenceManager.Update();

                        // Stopping the follow and clearing the script release the chicken;
                        // Returned then does nothing.
                        sim.Personality.StopFollowing();
                        sim.ClearScript();

                        chickenState = ChickenState.Returned;
                    }
                    break;

                case ChickenState.Returned:
                    break;

                default: break;
            }
        }

        /// <summary>
        /// True when the task's current step matches this home: 2 for Testy_Acres, 6 for
        /// Homesteads, 10 for Outlane. A task still null is looked up again on the next call and
        /// counts as not reached.
        /// </summary>
        bool HasTaskReachedPointToFind()
        {
            if (chickentask == null)
                chickentask = GameStatePlayGame.player.ptm.GetTask(TaskType.MISSING_CHICKENS);

            if(chickentask != null)
            {
                if (sim.IsAssociatedLevel(LevelLookup.Testy_Acres) && chickentask.CurrentTaskStep == 2)
                    return true;
                else if (sim.IsAssociatedLevel(LevelLookup.Homesteads) && chickentask.CurrentTaskStep == 6)
                    return true;
                else if (sim.IsAssociatedLevel(LevelLookup.Outlane) && chickentask.CurrentTaskStep == 10)
                    return true;
            }

            return false;
        }
    }
}
