using System;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
/// <summary>
/// Order state that walks the sim to a random free tile next to another sim.
/// </summary>
public class SimOrderState_MoveToSim : SimOrderState_MoveToDestination
{
    public ScriptSimBase Target;
    public static Random RNG = new Random();

    public SimOrderState_MoveToSim(ScriptSimBase sim, SimOrder order, ScriptSimBase target)
        : base(sim, order, "MoveToSim")
    {
        Target = target;

        // From InteractionComponent.Desire - AcquireTarget
        Point loc = TopDownMap.ToTilePoint(target.moveComp.Location.Location);

        // (-1,-1) marks "no neighbour tile found".
        Point foundpoint = new Point(-1);

        // Make the list of points that surround the target sprite, but are still in the top down tile
        foreach (Point offsetter in GameStatePlayGame.SurroundingCoords)
        {
            Point checkTile = loc + offsetter;
            
            bool CanWeMoveHere = TopDownMap.IsValidNavPosition(checkTile.Y, checkTile.X, 0, false);
            if (CanWeMoveHere)
            {
                // Each later valid tile replaces the current pick with a 30% chance, so the chosen
                // side varies between runs.
                if (foundpoint == new Point(-1) || RNG.Next(0, 10) < 3)
                    // First valid point, or random chance to replace valid point with another valid point
                    // This lets it float around the target better
                    foundpoint = checkTile;
            }
        }

        // Bail out
        if (foundpoint == new Point(-1))
        {
            // No free neighbour tile: the order is halted and Destination is left unset.
            Cancel();
            return;
        }

        Destination = TopDownMap.ToWorldPoint(foundpoint, false);
        
        
    }

    public override string ToString()
    {
        if (this.Target == null)
            return "Moving to NULL [" + this.Name + "]";
        else
            return "Moving to " + this.Target.Name + " [" + this.Name + "]";
    }

}
}
