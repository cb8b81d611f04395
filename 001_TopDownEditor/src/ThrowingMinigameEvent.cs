/*
 * Keeps one minigame owner at a fixed point on its map on every day except 1, 2, 5, 8 and 9,
 * between hours 6 and 20 exclusive.
 */
using TopDownEditor;

using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class ThrowingMinigameEvent : WorldEvent
    {
        bool spawned = false;

        internal override void Update()
        {
            if (!ShouldActivate())
            {
                HasEnded = true;
                // Clearing spawned here, and when the player is off the map, means a new owner is
                // created at (5450, 2530) the next time the player is there during open hours.
                spawned = false;
                return;
            }
            else
            {
                if (!GameStatePlayGame.IsCurrentMap((int)this.LocationID))
                {
                    spawned = false;
                    return;
                }

                if (!spawned)
                {
                    SimManager.AddTemporarySim(SimManager.CreateScriptedNPC(new Point(5450, 2530), ScriptedBehaviours.MinigameOwner, SimManager.RandomGender()));
                    spawned = true;
                }
            }
        }

        internal override bool ShouldActivate()
        {
            return (!(GameStatePlayGame.CURRENT_DAY == 1
            || GameStatePlayGame.CURRENT_DAY == 2
            || GameStatePlayGame.CURRENT_DAY == 5
            || GameStatePlayGame.CURRENT_DAY == 8
            || GameStatePlayGame.CURRENT_DAY == 9)
            && GameStatePlayGame.TimeOfDay > 6 && GameStatePlayGame.TimeOfDay < 20);
        }
    }


}
