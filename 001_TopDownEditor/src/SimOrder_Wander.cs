/*
 * Moves a sim between points picked at random from a given list. It picks a new point whenever the
 * move condition no longer holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_Wander : SimOrder
    {
        List<Point> Wanderpoints;

        Point currentDestination;

        public override string ToString()
        {
            return "Wander";
        }

        public SimOrder_Wander(List<Point> wanderpoints)
            : base()
        {
            Wanderpoints = wanderpoints;

            // The list must hold at least one point, because a point is indexed from it straight
            // away.
            currentDestination = Wanderpoints[BaseGame.randgenerator.Next(Wanderpoints.Count)];
        }

        public override void Update()
        {
            // The sim moves only while both X and Y of its collision box differ from the
            // destination; a match on either axis picks a new point.
            if (sim.moveComp.Collision.X != currentDestination.X && sim.moveComp.Collision.Y != currentDestination.Y)
            {
                sim.Move(currentDestination.X, currentDestination.Y);
            }
            else
            {
                currentDestination = Wanderpoints[BaseGame.randgenerator.Next(Wanderpoints.Count)];
            }
        }


    }
}
