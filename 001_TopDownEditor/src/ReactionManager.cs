/*
 * Runs growing reaction pulses. Each pulse starts at range 50 and grows by 5 per Update. On each
 * Update it calls ReactToEvent once on every active sim that passes IsPlayerApproxRange for the
 * current range, and it stops when the range passes 300. The triggering UID is added to Affected
 * at the start, so that sim is skipped by its own pulse. ReactionManager removes a pulse as soon
 * as its Update returns false, and i-- keeps the loop from skipping the next pulse.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TopDownEditor
{
  public class ReactionManager
  {
    List<ReactionPulse> CurrentReactions = new List<ReactionPulse>();

    internal void Update()
    {
      for (int i = 0; i < CurrentReactions.Count; i++)
      {
        if (!CurrentReactions[i].Update())
        {
          CurrentReactions.RemoveAt(i);
          i--;
        }
      }
    }

    internal void TriggerReactionPulse(ReactionTrigger inTrigger, int inUID)
    {
      CurrentReactions.Add(new ReactionPulse(inTrigger, inUID));
    }

    internal void DrawDebugOverlay(BaseGame game)
    {
      for (int i = 0; i < CurrentReactions.Count; i++)
      {
        CurrentReactions[i].DrawDebug(game);
      }
    }
  }

  class ReactionPulse
  {
    public ReactionTrigger trigger;
    public int UID;
    public int Range = 50;
    public HashSet<int> Affected = new HashSet<int>();

    public int MAX_RANGE = 300;

    public ReactionPulse(ReactionTrigger inTrigger, int inUID)
    {
      trigger = inTrigger;
      UID = inUID;
      Affected.Add(UID);
    }

    internal void DrawDebug(BaseGame game)
    {
      // The debug square is centered on the player, not on the source, and the camera position is
      // subtracted to move it into screen space.
      game.DrawColoredRectangle(new Microsoft.Xna.Framework.Rectangle(GameStatePlayGame.player.MovementComp.Location.Center.X - Range - BaseGame.CameraWindowRect.Location.X, GameStatePlayGame.player.MovementComp.Location.Center.Y - Range - BaseGame.CameraWindowRect.Location.Y, Range * 2, Range * 2), Microsoft.Xna.Framework.Color.Blue * 0.4f);
    }

    internal bool Update()
    {
      // Range takes the values 50, 55 ... 300 while scanning and ends at 305, so a pulse scans
      // sims on 51 updates.
      if (Range > MAX_RANGE)
      {
        return false;
      }

      foreach (var item in SimManager.GetAllActiveSims())
      {
        if (!Affected.Contains(item.UniqueID) && item.IsPlayerApproxRange(Range))
        {
          item.ReactToEvent(trigger, UID);
          Affected.Add(item.UniqueID);
        }
      }
      Range += 5;
      return true;
    }
  }
}
