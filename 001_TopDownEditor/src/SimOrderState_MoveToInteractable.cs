using System;
using Microsoft.Xna.Framework;
using BaseGame = MonoProtoFramework.BaseGame;

namespace TopDownEditor
{
/// <summary>
/// Order state that walks the sim to a nav-valid tile at or around an interactable, optionally one
/// inside an interior and not bordering the outside.
/// </summary>
public class SimOrderState_MoveToInteractable : SimOrderState_MoveToDestination
{
    public InteractableObject Target;

    public SimOrderState_MoveToInteractable(ScriptSimBase sim, SimOrder order, InteractableObject target, bool checkInterior = false)
        : base(sim, order, "MoveToInteractable")
    {
        Target = target;

        // From InteractionComponent.Desire - AcquireTarget
        Point loc = target.GetNavPoint();
        // (-1,-1) marks "no tile found yet"; every loop below tests against it.
        Point validtile = new Point(-1);

        // Ring radius around the start tile; maxsize is the matching square width, so 1 and 3 give
        // a 3x3 scan.
        int cursize = 1;
        int maxsize = 3;
        
        Point start = TopDownMap.ToTilePoint(loc);

        // Scan nearby tiles until we find one in a valid nav position
        if (TopDownMap.IsValidNavPosition(start.Y, start.X, 0, false))
        {
            validtile = start;    
        }

        // Each pass grows the square by one tile on every side: 3x3, 5x5, 7x7 and so on. Tiles
        // already checked are scanned again.
        while (validtile == new Point(-1))
        {
            // Make the list of points that surround the target sprite, but are still in the top down tile
            Point checktilemin = start - new Point(cursize);
            // Both loop conditions also stop as soon as a tile is found, so the first match in
            // row-major order wins.
            for (int i = 0; i < maxsize && validtile == new Point(-1); i++)
            {
                for (int j = 0; j < maxsize && validtile == new Point(-1); j++)
                {
                    Point checkTile = checktilemin + new Point(j, i);

                    bool CanWeMoveHere = TopDownMap.IsValidNavPosition(checkTile.Y, checkTile.X, 0, false);
                    if (CanWeMoveHere)
                    {
                        // We want to walk to somewhere we're inside, away from the outside edge
                        if (checkInterior)
                        {
                            bool IsInside = GameStatePlayGame.IsInInteriorMask(new Rectangle(
                                    TopDownMap.ToWorldPoint(checkTile, true), new Point(1)),
                                Editor_InteriorMasks.MaskTypes.Interior,
                                Editor_InteriorMasks.MaskFilter.All, false);
                            // With checkInterior set, a nav-valid tile outside the interior mask
                            // is skipped.
                            if (!IsInside)
                            {
                                // It's outside -- keep looking
                                continue;
                            }

                            // Look around this tile
                            bool isclose = false;
                            // A tile next to any nav-valid neighbour outside the interior counts
                            // as too close to the edge and is rejected.
                            foreach (Point addpoint in GameStatePlayGame.SurroundingCoords)
                            {
                                // The point adjacent to the tile
                                Point checkp = checkTile + addpoint;
                                // Inside map?
                                bool apointvalid = TopDownMap.IsValidNavPosition(checkp.Y, checkp.X, 0, false);
                                if (apointvalid)
                                {
                                    // Is the neighbour outside?
                                    if (!GameStatePlayGame.IsInInteriorMask(new Rectangle(
                                            TopDownMap.ToWorldPoint(checkp, true), new Point(1)),
                                        Editor_InteriorMasks.MaskTypes.Interior,
                                        Editor_InteriorMasks.MaskFilter.All, false))
                                    {
                                        isclose = true;
                                        break;
                                    }
                                }

                            }

                            // Too close to the outside, keep looking
                            if (isclose)
                            {
                                continue;
                            }
                        }

                        validtile = checkTile;
                    }
                }
            }

            // Scan a larger and larger area
            cursize += 1;
            // Increase the number of increments up/left as well
            maxsize += 2;
            // Gives up once the square would reach 100 tiles wide, that is after 48 passes from a
            // width of 3 to 99.
            if (maxsize >= 100)
            {
                if (BaseGame.IsDebugEnabled)
                {
                    BaseGame.AddBanner(string.Format("{0} Unable to reach interactable [Type: {1}] [Home: {2}] [Tile: {3}]",
                        Sim.Name, target.type, target.HomeID, TopDownMap.ToTilePoint(target.Location.Center)), Color.Red);
                }
                
                // Bail out now: Halt the order to reach this state
                Cancel();
                // After Cancel the loop exits with validtile still (-1,-1), so Destination below
                // is set from that marker point.
                break;
            }
        }
        // Found a valid tile that we should be able to walk to -- make it the destination
        Destination = TopDownMap.ToWorldPoint(validtile, true);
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
