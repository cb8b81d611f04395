/*
 * Makes a sim run from the player and vanish. While the player is within DistanceFromPlayer, the
 * sim is placed directly each update a few units further along a fixed flee direction, swaying
 * sideways. Once it is off screen outside a level transition, it is removed as a temporary sim.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    public class SimOrder_FleeAndDisappear : SimOrder
    {
        public float DistanceFromPlayer = 2000;
        /// <summary>
        /// Flee direction, taken from the player's facing direction the first time the player is
        /// seen, then kept.
        /// </summary>
        private Vector2 moveAway;

        public override string ToString()
        {
            return "Flee";
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Update()
        {

            if (sim.IsPlayerVisible(DistanceFromPlayer,false))
            {
                if (moveAway == Vector2.Zero)
                {
                    moveAway = GameStatePlayGame.player.MovementComp.FacingDirection;
                    moveAway.Normalize();
                }

                Vector2 left = new Vector2(moveAway.Y, -moveAway.X);
                left.Normalize();

                // Sideways sway of up to 5 units, following the sine of total game time: 0 at 0 s,
                // 5 at about 1.57 s.
                float wobble = 5 * (float)Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds);

                // Each update moves the sim 7 units along moveAway plus the sway on the
                // perpendicular. Position and destination are set together, with no pathing.
                Vector2 toPoint = sim.moveComp.Location.Location.ToVector2() + wobble * left + (moveAway * 7);
                
                sim.SetCurrentLocationAndDestination(toPoint.ToPoint());
            }

            // No removal happens while a level transition is under way.
            if (!sim.IsOnScreen() && !GameStatePlayGame.levelTransitioning)
            {
                SimManager.RemoveTemporarySim(sim);
            }
        }

        internal override void DrawDebug(BaseGame game)
        {
            base.DrawDebug(game);

            game.DrawLine(Color.White, sim.moveComp.Position, sim.moveComp.Position + moveAway);
        }
    }
}
