/*
 * Orders for a sim's daily routines: sleeping, working, going home, pooping and eating. Several
 * follow one pattern. They find a target point through GameStatePlayGame and walk to it, then set
 * a status flag on the sim when they arrive. After counting down a fixed number of frames there,
 * they undo their flags and remove themselves from the brain's orders. Their Cleanup methods clear
 * the flags they set, and occupiable points are taken with OccupyItem and given back with
 * LeftItem.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_NarcoSleep : SimOrder
    {
        /// <summary>
        /// Takes its value from the static LATEST_WAKEUP, which is initialised before any instance
        /// exists, so each order starts at 1000.
        /// </summary>
        int sleepCount = LATEST_WAKEUP;

        static int LATEST_WAKEUP = 1000;

        public override string ToString()
        {
            return "Narco Sleep";
        }

        public override void Update()
        {
            if(!sim.Sleeping)
            {
                sim.Sleeping = true;
            }

            sleepCount -= 1;
            // The sim wakes when the count reaches zero or when a random draw below sleepCount
            // comes up 0. Waking gets likelier as the count falls, and sleep lasts at most 1000
            // updates.
            if (sleepCount == 0 || BaseGame.randgenerator.Next(sleepCount) == 0)
            {
                sim.Sleeping = false;
                sim.BrainOrders.Remove<SimOrder_NarcoSleep>();

                // The yawn plays only for NPC sims that are on screen.
                if(sim is ScriptSim_NPC && sim.IsOnScreen() == true)
                {
                    SoundManager.PlaySound("Yawn", -1f);
                } 
            }
            
        }

        public override void Cleanup()
        {
            sim.Sleeping = false;

            // Restoring the count means a later run of this order starts its sleep from 1000
            // again.
            sleepCount = LATEST_WAKEUP;
        }
    }

    public class SimOrder_NPCSleep : SimOrder
    {
        InteractableObject sleepPoint = null;

        /// <summary>
        /// Counted down only while the sim overlaps the point and did not move, so it takes 501
        /// such frames to go below zero.
        /// </summary>
        private int sleepCount = 500;

        public override string ToString()
        {
            return "NPC Sleep";
        }

        public override void Update()
        {
            if(sleepPoint == null)
            {
                // This frame only searches for a point; walking starts on the next frame.
                sleepPoint = GameStatePlayGame.FindSleepPoint();
            }
            else
            {
                // when I reached it
                if(sleepPoint.Location.Intersects(sim.moveComp.Location) == true && sim.moveComp.MovedThisFrame == false)
                {
                    if(!sim.Sleeping)
                    {
                        sim.Sleeping = true;

                        // Sleeping is set together with occupying, which is the state Cleanup
                        // checks before calling LeftItem.
                        sleepPoint.OccupyItem(sim);
                    }

                    sleepCount -= 1;

                    if(sleepCount < 0)
                    {
                        sleepPoint.LeftItem(sim);
                        // Nulling the point before Cleanup keeps Cleanup from calling LeftItem a
                        // second time.
                        sleepPoint = null;
                        Cleanup();

                        sim.BrainOrders.Remove<SimOrder_NPCSleep>();
                    }
                }
                else
                {
                    sim.Move(sleepPoint.Location.Center);
                }
            }
        }

        public override void Cleanup()
        {
            // LeftItem is called only when the sim actually slept there; a point that was found
            // but not reached is kept.
            if (sleepPoint != null && sim.Sleeping)
            {
                sleepPoint.LeftItem(sim);
                sleepPoint = null;
            }

            sim.Sleeping = false;

            sleepCount = 500;
        }

        /// <summary>
        /// Starts the sleep over: the sleep point is left and looked for again, and the sim wakes.
        /// </summary>
        internal void ResetSleepForCutscene()
        {
            if (sleepPoint != null && sim.Sleeping)
            {
                sleepPoint.LeftItem(sim);
            }
            // Nulled before Cleanup, so Cleanup's own LeftItem branch is skipped.
            sleepPoint = null;
            Cleanup();
        }
    }

    /// <summary>
    /// Keeps the sim asleep for as long as the order runs. It never removes itself, and Cleanup
    /// wakes the sim.
    /// </summary>
    public class SimOrder_Sleep : SimOrder
    {
        public override void Update()
        {
            if (!sim.Sleeping)
            {
                sim.Sleeping = true;
            }
            
        }

        public override string ToString()
        {
            return "Sleep";
        }

        public override void Cleanup()
        {
            sim.Sleeping = false;
        }
    }

    public class SimOrder_ReturnHome : SimOrder
    {
        public override void Update()
        {
            // With no Home the order does nothing, and it has no end condition of its own.
            if(sim.Home != null)
            {
                sim.Move(sim.Home.Position);
            }
        }

        public override string ToString()
        {
            return "Return home";
        }
    }

    public class SimOrder_Work : SimOrder
    {
        ScriptObject_LevelMarker workPoint = null;

        /// <summary>
        /// Still frames needed at the work point; 1500 goes below zero after 1501 such frames.
        /// </summary>
        private int workCount = 1500;

        public override string ToString()
        {
            return "Work";
        }

        public override void Update()
        {
            if(workPoint == null)
            {
                workPoint = GameStatePlayGame.FindWorkPoint(sim.moveComp.Location);
            }
            else
            {
                if(workPoint.Location.Intersects(sim.moveComp.Location))
                {
                    if(!sim.Working)
                    {
                        sim.Working = true;
                    }

                    if(sim.moveComp.MovedThisFrame == false)
                    {
                        // The code treats MAX as no override here, so an animation already set
                        // elsewhere is left alone.
                        if(sim.PermanentOverrideAnimState == AnimationState.MAX)
                        {
                            sim.PermanentOverrideAnimState = AnimationState.MILK_COW;
                        }
                        
                        workCount -= 1;

                        // Finishing resets the animation, work point, flag and count before the
                        // order removes itself.
                        if(workCount < 0)
                        {
                            sim.PermanentOverrideAnimState = AnimationState.MAX;
                            workPoint = null;
                            sim.Working = false;
                            workCount = 1500;

                            sim.BrainOrders.Remove<SimOrder_Work>();
                        }
                    }
                }
                else
                {
                    sim.Move(workPoint.Location.Center);
                }
            }
        }

        public override void Cleanup()
        {
            // Cleanup clears only the animation and the working flag; workPoint and workCount keep
            // their values.
            sim.PermanentOverrideAnimState = AnimationState.MAX;
            sim.Working = false;
        }
    }

    public class SimOrder_Poop : SimOrder
    {
        public override string ToString()
        {
            return "Poop";
        }

        public override void Update()
        {
            // Each Update drops two 6x6 poops at the sim's bottom edge, each shifted right by
            // randgenerator.Next(10).
            GameStatePlayGame.currentMap.AddPoop(new Rectangle(sim.moveComp.Location.X + BaseGame.randgenerator.Next(10), sim.moveComp.Location.Bottom, 6, 6), 0, 0);
            GameStatePlayGame.currentMap.AddPoop(new Rectangle(sim.moveComp.Location.X + BaseGame.randgenerator.Next(10), sim.moveComp.Location.Bottom, 6, 6), 0, 0);
        }
    }

    public class SimOrder_NPCPoop : SimOrder
    {
        InteractableObject poopPoint = null;

        /// <summary>
        /// Takes its value from the static POOP_COUNT, which is initialised first, giving 300
        /// updates of pooping.
        /// </summary>
        int PoopCount = POOP_COUNT;
        static int POOP_COUNT = 300;

        /// <summary>
        /// Each flag makes its effect happen at most once per order instance, and Cleanup resets
        /// neither.
        /// </summary>
        bool saidHurryUpText = false;
        bool MadeTootSound = false;

        public override string ToString()
        {
            return "Poop";
        }

        public override void Update()
        {
            if(poopPoint == null)
            {
                poopPoint = GameStatePlayGame.FindPoopPoint(sim.moveComp.Location);
            }
            else
            {
                // when I reached it
                if (poopPoint.Location.Intersects(sim.moveComp.Location) == true)
                {
                    // The sim takes the point only if it is free. While the sim is inside,
                    // DrawOverride and CanInteract are changed, and the destination is cleared so
                    // the sim stays put.
                    if(!sim.Pooping && !poopPoint.Occupied)
                    {
                        sim.Pooping = true;
                        sim.DrawOverride = true;
                        sim.CanInteract = false;
                        sim.ClearDestination();

                        poopPoint.OccupyItem(sim);

                    }
                    else if (!sim.Pooping && poopPoint.Occupied && !saidHurryUpText)
                    {
                        // A sim that finds the point occupied and is not pooping says this once.
                        sim.talkComponent.AddDialogue("Hurry up in there!", 2.0f);
                        saidHurryUpText = true;
                    }

                    if (sim.Pooping)
                    {
                        if(MadeTootSound == false)
                        {
                            // The sound plays only when Next(20) comes up below 5 and the sim is
                            // on screen. The roll happens once either way.
                            if(BaseGame.randgenerator.Next(20) < 5 && sim.IsOnScreen() == true)
                            {
                                SoundManager.PlaySound("ToiletSound", -1f);
                            }
                            MadeTootSound = true;
                        }
                        
                        PoopCount -= 1;

                        if(PoopCount <= 0)
                        {
                            sim.Pooping = false;
                            sim.DrawOverride = false;
                            sim.CanInteract = true;
                            poopPoint.LeftItem(sim);

                            sim.BrainOrders.Remove<SimOrder_NPCPoop>();
                        }
                    }
                }
                else
                {
                    // The approach target is 80 below the point's centre.
                    sim.Move(poopPoint.Location.Center + new Point(0, 80));
                }
            }
        }

        public override void Cleanup()
        {
            PoopCount = POOP_COUNT;
            sim.Pooping = false;
            sim.DrawOverride = false;
            sim.CanInteract = true;
            // Gives the point back if one was found, whether or not the sim ever occupied it.
            if (poopPoint != null)
            {
                poopPoint.LeftItem(sim);
            }
        }
    }

    public class SimOrder_FindFood : SimOrder
    {
        ScriptObject_LevelMarker eatPoint = null;

        public override string ToString()
        {
            return "Find food";
        }

        public override void Update()
        {
            if (eatPoint == null)
            {
                eatPoint = GameStatePlayGame.FindEatPoint(sim.moveComp.Location);
            }
            else
            {
                // On arrival only the Eating flag is set. The order has no end condition of its
                // own, and Cleanup clears Eating.
                if (eatPoint.Location.Intersects(sim.moveComp.Location))
                {
                    if (!sim.Eating)
                    {
                        sim.Eating = true;
                    }
                }
                else
                {
                    sim.Move(eatPoint.Location.Center);
                }
            }
        }

        public override void Cleanup()
        {
            sim.Eating = false;
        }
    }

    public class SimOrder_EatFood : SimOrder
    {
        /// <summary>
        /// Set by SimOrder_ChaseFood through GetOrAdd before this order is pushed.
        /// </summary>
        public PickupableObject nearestFood;

        /// <summary>
        /// Starts at 60 through the static FOOD_EAT_COUNT, so the meal ends on the 60th update that
        /// finds the food still on the map.
        /// </summary>
        private int eatFoodCount = FOOD_EAT_COUNT;
        static int FOOD_EAT_COUNT = 60;

        public override string ToString()
        {
            return "Eat food";
        }

        public override void Cleanup()
        {
            eatFoodCount = FOOD_EAT_COUNT;
            if(nearestFood != null)
            {
                // Food still referenced here was not finished, so the claim ChaseFood placed on it
                // is released.
                nearestFood.CanSomeoneEat = true;
            }
        }

        public override void Update()
        {
            if(nearestFood == null)
            {
                Trace.WriteLine("No food to eat");
                // With no food, both this order and the chase are removed. This is also the path
                // taken on the update after a meal that left the sim full.
                sim.BrainOrders.Remove<SimOrder_EatFood>();
                sim.BrainOrders.Remove<SimOrder_ChaseFood>();
            }
            else
            {
                if (GameStatePlayGame.currentMap.DynamicGameObjects.Contains(nearestFood))
                {
                    sim.moveComp.TurnToFaceObject(nearestFood.Location.Center.ToVector2());

                    eatFoodCount -= 1;

                    // and eat it
                    if (eatFoodCount == 0)
                    {
                        Trace.WriteLine("Eaten food");
                        sim.ReactToEating(nearestFood);
                        GameStatePlayGame.currentMap.RemoveDynamicGameObject(nearestFood);
                        GameStatePlayGame.player.CheckIfHookedFoodShouldBeRemoved(nearestFood);
                        nearestFood = null;

                        // if we're full, stop eating
                        if (sim.FullnessLevel > 5)
                        {
                            Trace.WriteLine("Full on food");
                            sim.SummaryInfo = "Full now!";
                        }
                        else
                        {
                            // else, go get some more
                            Trace.WriteLine("Need more food");
                            // A FullnessLevel of 5 or less sends the sim back to chasing, because
                            // the test is strictly above 5.
                            sim.BrainOrders.PushToTop<SimOrder_ChaseFood>();
                        }
                    }
                }
                else
                {
                    Trace.WriteLine("Food gone return to chase food");

                    // food we're supposed to potentially be eating no longer exists
                    nearestFood = null;
                    // Food taken off the map during the meal sends the sim back to chasing.
                    sim.BrainOrders.PushToTop<SimOrder_ChaseFood>();
                }
            }
        }
    }
}
