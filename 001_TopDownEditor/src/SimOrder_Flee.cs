/*
 * Moves a sim away from the player while IsPlayerVisible(DistanceFromPlayer) holds.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_Flee:SimOrder
    {
        public float DistanceFromPlayer = 200f;

        public override string ToString()
        {
            return "Flee";
        }

        public override void Update()
        {
            if(sim.IsPlayerVisible(DistanceFromPlayer) == true)
            {
                // move directly away from the player
                Vector2 v = sim.moveComp.Position - GameStatePlayGame.player.MovementComp.Position;

                // The target mirrors the player through the sim: a sim at (100,100) and player at
                // (80,100) give v (20,0) and a target of (120,100).
                sim.Move((int)(sim.moveComp.Position.X + v.X), (int)(sim.moveComp.Position.Y + v.Y));
            }
        }
    }
}
