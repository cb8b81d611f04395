/*
 * Order state that walks a sim toward the player and ends once it is close enough, re-aiming at
 * the player's collision centre on each tick where the player has moved.
 */
using System;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
public class SimOrderState_MoveToPlayer : SimOrderState_MoveToDestination
{

        public readonly float Distance;
        public static Random RNG = new Random();

        public SimOrderState_MoveToPlayer(ScriptSimBase sim, SimOrder order, float distance = 25.0f) 
            : base(sim, order, "MoveToPlayer")
        {
            // Destination is player at time of state init
            Destination = GameStatePlayGame.player.MovementComp.ActualCollision.Center;
            
            Distance = distance;
        }

    /// <summary>
    /// Ends when the sim reports arrival or its centre is within Distance of the player's centre,
    /// e.g. 20 units away with the default 25 ends it; otherwise Sim.Destination is refreshed only
    /// when it differs from the player's current centre.
    /// </summary>
    public override void Update(GameTime gameTime)
        {
            // Get close to the player then stop
            if (this.Sim.HasReachedDestination() || 
                Vector2.Distance(this.Sim.moveComp.ActualCollision.Center.ToVector2(), 
            		GameStatePlayGame.player.MovementComp.ActualCollision.Center.ToVector2()) 
                <= Distance)
            {
                // Let's go
                GoToNextState();
            }
            else if (GameStatePlayGame.player.MovementComp.ActualCollision.Center != this.Sim.Destination)
            {
                // Copy player movement
                Sim.Destination = GameStatePlayGame.player.MovementComp.ActualCollision.Center;
            }
            
        }

        public override string ToString()
        {
            return "Moving to Player";
        }

}
}
