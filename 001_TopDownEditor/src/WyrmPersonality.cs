/*
 * Sends a wyrm on repeated straight runs: each run starts at a random one of ten fixed spots,
 * whose index sets the direction and walk animation, and ends once a fixed coordinate is passed,
 * when a new spot is drawn. Each update it steps, shakes the camera by how close the player is,
 * turns a Lambton pie it touches into Abysstone ore and, if it touches the player, reloads the
 * current level at a fixed point.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    class WyrmPersonality : SimPersonality
    {
        /// <summary>
        /// Indices 0 to 3 run down, 4 to 6 right and 7 to 9 left.
        /// </summary>
        List<Point> startingSpot = new List<Point>() {
        new Point(3384,2066),
        new Point(4916,2066),
        new Point(6452,2066),
        new Point(7992,2066),
        new Point(3370,2026),
        new Point(3386,3186),
        new Point(3368,4356),
        new Point(8148,2026),
        new Point(8146,3186),
        new Point(8146,4356)};
        int startingPosition;
        /// <summary>
        /// Shared by all instances: each new one takes the next index past the last taken, giving
        /// 0, 1, 2 in creation order, until Setup draws a random spot.
        /// </summary>
        static int takenPosition = -1;
        public WyrmPersonality()
        {
            while (startingPosition <= takenPosition)
            {
                startingPosition++;
            }
            takenPosition = startingPosition;
        }

        internal override void Setup()
        {
            // Normal movement is turned off; UpdateMove moves the wyrm by writing its location.
            sim.EnableMove = false;
            SetupNextRun();
        }

        internal override void Update()
        {
            UpdateMove();
            ScriptableGameObject foundThrownable = GameStatePlayGame.CheckForObjectInArea(sim.moveComp.ActualCollision);
            if (foundThrownable != null)
            {
                
                if (foundThrownable is PickupableObject pickup1)
                {
                    PickupableObject target = pickup1;
                    if (target.IsItemID(ItemLookup.Lambton_Pie))
                    {
                        // The ore gets the pie's star rating and appears at the wyrm's bottom
                        // centre; the pie is removed even if no ore could be made.
                        PickupableObject pickup = LootManager.GetNewPickupableBasedOnID(ItemLookup.Abysstone_Ore,target.StarRating);
                        if (pickup != null)
                        {
                            pickup.Location.X = sim.moveComp.Location.Center.X;
                            pickup.Location.Y = sim.moveComp.Location.Bottom;
                            pickup.BounceAround(1);
                            GameStatePlayGame.currentMap.AddDynamicGameObject(pickup);
                        }
                        GameStatePlayGame.currentMap.RemoveDynamicGameObject(foundThrownable);
                    }
                }
            }
            
            if (GameStatePlayGame.player.MovementComp.ActualCollision.Intersects(sim.moveComp.ActualCollision))
            {
                GameStatePlayGame.PrepareToLoadMap(GameStatePlayGame.Overview.MapLookup[GameStatePlayGame.GetCurrentMapID()].LevelName, "", new Point(5793, 5079), true, false, MonoProtoFramework.Renderer.Transitions.WIPE_LEFT_TO_RIGHT);
            }
            if(HasFinishedRun())
            {
                SetupNextRun();
            }
        }

        private void UpdateMove()
        {
            // The step is 8 pixels on screen with a light shake, and 28 off screen with a shake of
            // 6, 4 or 2 inside range 800, 1600 or 3200 and none beyond; e.g. off screen at range
            // 1000 it moves 28 and shakes at 4.
            int radius = 8;
            if (!sim.IsOnScreen())
            {
                radius += 20;
                if (sim.IsPlayerApproxRange(800))
                {
                    BaseGame.camera.Shake(6);
                }
                else if (sim.IsPlayerApproxRange(1600))
                {
                    BaseGame.camera.Shake(4);
                }
                else if (sim.IsPlayerApproxRange(3200))
                {
                    BaseGame.camera.Shake(2);
                }
                
            }
            else
            {
                BaseGame.camera.Shake(2);
            }
            if(startingPosition < 4)
            {
                sim.moveComp.Location.Y += radius;
            }
            else if(startingPosition < 7)
            {
                sim.moveComp.Location.X += radius;
            }
            else
            {
                sim.moveComp.Location.X -= radius;
            }
            sim.moveComp.ClearDestination();
            sim.moveComp.Update();
        }

        void SetupNextRun()
        {
            // Any spot may be drawn, including the one just finished.
            startingPosition = BaseGame.randgenerator.Next(startingSpot.Count);
            sim.moveComp.Location.Location = startingSpot[startingPosition];
            if (startingPosition < 4)
            {
                sim.AnimComp.SetPermanentOverrideState(AnimationState.DOWN_WALK, true);
            }
            else if (startingPosition < 7)
            {
                sim.AnimComp.SetPermanentOverrideState(AnimationState.RIGHT_WALK, true);
            }
            else
            {

                sim.AnimComp.SetPermanentOverrideState(AnimationState.LEFT_WALK, true);
            }
        }

        private bool HasFinishedRun()
        {
            // E.g. a right run from X 3370 at 8 pixels a step passes 8197 after 604 updates.
            if (startingPosition < 4)
            {
                return sim.moveComp.Location.Y > 5287;
            }
            else if (startingPosition < 7)
            {
                return sim.moveComp.Location.X > 8197;
            }
            else
            {
                return sim.moveComp.Location.X < 3320;
            }
        }
    }
}
