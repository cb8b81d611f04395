/*
 * Draws a dropping of a BottleContent type with smoke particles rising from it, and tells each NPC
 * when it first comes near. The sprite depends on the type and on whether it is collectable, and
 * any other type falls back to a sand-colored rectangle. Particles are updated, spawned and drawn
 * inside Draw, so they only move while the object is being drawn. ShouldReact remembers every NPC
 * it returns true for, so it returns true at most once per NPC for each instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor
{
  public class Poop : IDraw
  {
    public Rectangle location;
    public Rectangle triggerarea;
    public BottleContent type;
    public bool collectable;
    private List<FakeParticle> particles = new List<FakeParticle>();
    private List<ScriptSim_NPC> reacted = new List<ScriptSim_NPC>();
    private int count;

    public Poop(Rectangle loc)
    {
      location = loc;
      // The trigger square is PoopTriggerRange wide and centered on the location's top-left
      // corner. Example: range 100 at (500,300) gives (450,250,100,100).
      triggerarea = new Rectangle(loc.X - GameStatePlayGame.balance.PoopTriggerRange / 2, loc.Y - GameStatePlayGame.balance.PoopTriggerRange / 2, GameStatePlayGame.balance.PoopTriggerRange, GameStatePlayGame.balance.PoopTriggerRange);
    }

    public void Draw(BaseGame game)
    {
      switch (type)
      {
        case BottleContent.PIGPOOP:
          UI_Helpers.DrawExpandedSprite(game, collectable ? 21108 : 21110, location.Location);
          break;
        case BottleContent.SHEEPPOOP:
          UI_Helpers.DrawExpandedSprite(game, collectable ? 21107 : 21109, location.Location);
          break;
        default:
          game.DrawColoredRectangle(location, Color.SandyBrown);
          break;
      }

      if (particles != null)
      {
        // Finished particles are removed in place, and i-- keeps the next particle from being
        // skipped.
        for (int i = 0; i < particles.Count; i++)
        {
          particles[i].Update();
          if (particles[i].Finished)
          {
            particles.RemoveAt(i);
            i--;
          }
        }
        // Collectable droppings keep up to three particles and others one; count allows at most
        // one spawn every 19 calls, since it is reset to 18 and must count down to 0.
        if (count <= 0 && particles.Count < (collectable ? 3 : 1))
        {
          int yOffset = -30;
          int xOffset = BaseGame.randgenerator.Next(3, 10);
          int projectionSpeed = 20;

          int particleNumber = 0;
          float upwardsSpeed = 0.1f;
          if (BaseGame.randgenerator.Next(10) == 1)
            particles.Add(new FakeParticle(23181 + particleNumber, 4 - particleNumber, projectionSpeed, new Point(this.location.Location.X - xOffset, this.location.Location.Y + yOffset), new Vector2(0, -upwardsSpeed), true) { alpha = 0.65f });
          else
            particles.Add(new FakeParticle(23181, 4, projectionSpeed, new Point(this.location.Location.X - xOffset, this.location.Location.Y + yOffset), new Vector2(0, -upwardsSpeed), true) { alpha = 0.65f });
          count = 18;
        }
        else
        {
          count--;
        }
      }
      for (int i = 0; i < particles.Count; i++)
      {
        particles[i].Draw(game);
      }

    }


    public void DrawPartial(BaseGame game, int mistHeight)
    {
      Draw(game);
    }

    PaletteSwapInstance IDraw.PaletteSwapInstance()
    {
      return null;
    }

    public int GetAddress()
    {
      return -1;
    }

    public int GetLayer()
    {
      return 1;
    }

    public int GetMaxHeight()
    {
      return location.Bottom;
    }

    public bool IsOnScreen()
    {
      return (location.Intersects(BaseGame.CameraWindowRect));
    }

    /// <summary>
    /// True only while on screen, when the NPC's collision box overlaps the trigger area and the
    /// NPC has not been recorded yet. After that the NPC is kept in reacted for the life of this
    /// object.
    /// </summary>
    internal bool ShouldReact(ScriptSim_NPC npc)
    {
      if (IsOnScreen())
      {
        if (triggerarea.Intersects(npc.moveComp.ActualCollision) && !reacted.Contains(npc))
        {
          reacted.Add(npc);
          return true;
        }
      }
      return false;
    }
  }
}
