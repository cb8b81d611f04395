/*
 * Draws a frame of vines and hands that closes in on the screen. Each Vine starts beyond one
 * screen edge and is lerped toward the screen center by the effect's Time, wobbling with the frame
 * count. Draw collects the furthest positions reached by all vines and places border sprites and
 * black rectangles past them, which blacks out everything outside the vines. The constructor adds
 * six hands first and then four rings of vines, 102 entries in all, and the list order is the
 * drawing order. The screen size is fixed at 1280x720.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System.Collections.Generic;

namespace TopDownEditor
{
  class ScreenEffectVineHands : ScreenEffect
  {
    /// <summary>
    /// One moving piece. side sets the edge it comes from, and an altSide other than None replaces
    /// one coordinate so that it comes from a corner.
    /// </summary>
    struct Vine
    {
      public enum Sides { None, Top, Bottom, Left, Right }

      private float rotateOffset;
      private float rotateSpeed;
      private Vector2 radius;
      private bool hand;
      private Sides side;
      private Sides altSide;
      private NewSprite sprite;
      /// <summary>
      /// Sets how far beyond the edge the piece starts and, outside Circle maps, how dark it is.
      /// </summary>
      private float timeOffset;
      private float altTimeOffset;
      /// <summary>
      /// Position along the edge as a fraction of the screen: 0.5 is the middle of the edge.
      /// </summary>
      private float distance;

      private static string[] spriteNames = { "vine_a", "vine_b", "vine_c", "vine_d", "vine_e" };
      private static string[] spriteCornerNames = { "corner_a" };

      /// <summary>
      /// Hands: right-side hands are mirrored, top and bottom hands sway within 30 px, and side
      /// hands within 40x20. With timeOffset 0.7 a top or bottom hand starts 128 + 0.7*1024 ≈ 845
      /// px beyond the edge.
      /// </summary>
      public Vine(string spriteName, float rotateOffset, Sides side, Sides altSide = Sides.None)
      {
        hand = true;
        sprite = new NewSprite(SpriteGroup, spriteName, 2).SetOrigin(NewSprite.Origins.MiddleCenter);
        if (side == Sides.Right || altSide == Sides.Right)
        {
          sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
        }
        this.rotateOffset = rotateOffset;
        distance = 0.5f;
        this.side = side;
        this.altSide = altSide;
        if (side == Sides.Top || side == Sides.Bottom)
        {
          radius = new Vector2(30f, 30f);
        }
        else
        {
          radius = new Vector2(40f, 20f);
        }        
        rotateSpeed = 0.05f;
        timeOffset = 0.7f;
        altTimeOffset = timeOffset;
      }

      /// <summary>
      /// The corner sprite is used whenever altSide is set; only index 0 exists for it. Otherwise
      /// spriteId indexes the five vine names. Offsets on a Left or Right axis are scaled by 1.8.
      /// </summary>
      public Vine(int spriteId, float distance, float timeOffset, int rotateOffset, Sides side, Sides altSide = Sides.None)
      {
        hand = false;
        if (altSide == Sides.None)
        {
          sprite = new NewSprite(SpriteGroup, spriteNames[spriteId], 2).SetOrigin(NewSprite.Origins.MiddleCenter);
        }
        else
        {
          sprite = new NewSprite(SpriteGroup, spriteCornerNames[spriteId], 2).SetOrigin(NewSprite.Origins.BottomRight);
        }
        this.rotateOffset = rotateOffset;
        this.distance = distance;
        this.side = side;
        this.altSide = altSide;
        radius = new Vector2(5f);
        rotateSpeed = 0.1f;
        this.timeOffset = timeOffset;
        altTimeOffset = timeOffset;
        if (side == Sides.Right || side == Sides.Left)
        {
          this.timeOffset *= 1.8f;
        }
        if (altSide == Sides.Right || altSide == Sides.Left)
        {
          altTimeOffset *= 1.8f;
        }
      }

      public Vector2 Draw(float time, Color color)
      {
        Vector2 vectorValue = Vector2.Zero;

        float length;
        // Goes from -32 to 0, with the phase of each vine set by rotateOffset.
        float rotateWobble = -16f + ((float)System.Math.Sin((BaseGame.UpdateFrames * 0.025f) + rotateOffset) * 16f);

        switch (side)
        {
          case Sides.Top:
            // Example: a Top vine with timeOffset 0.5 and distance 0.2 starts at X = 0.8*1280 =
            // 1024 and Y = -(128+512) plus wobble. Top and Right use 1 - distance, so their
            // positions run the opposite way from Bottom and Left.
            length = 128 + timeOffset * 1024;
            vectorValue.X = (1 - distance) * ScreenSize.X;
            vectorValue.Y = -length + rotateWobble;
            sprite.Rotation = MathHelper.Pi;
            break;
          case Sides.Bottom:
            length = 128 + timeOffset * 1024;
            vectorValue.X = distance * ScreenSize.X;
            vectorValue.Y = ScreenSize.Y + length - rotateWobble;
            sprite.Rotation = 0;
            break;
          case Sides.Right:
            length = 328 + timeOffset * 576;
            vectorValue.Y = (1 - distance) * ScreenSize.Y;
            vectorValue.X = ScreenSize.X + length - rotateWobble;
            sprite.Rotation = MathHelper.PiOver2;
            break;
          case Sides.Left:
            length = 328 + timeOffset * 576;
            vectorValue.Y = distance * ScreenSize.Y;
            vectorValue.X = -length + rotateWobble;
            sprite.Rotation = MathHelper.PiOver2 * 3;
            break;
        }

        // altSide overwrites a single coordinate and moves the start to a corner; on Left or Right
        // it uses 800 instead of 576.
        switch (altSide)
        {
          case Sides.Top:
            length = 128 + altTimeOffset * 1024;
            vectorValue.Y = -length + rotateWobble;
            break;
          case Sides.Bottom:
            length = 128 + altTimeOffset * 1024;
            vectorValue.Y = ScreenSize.Y + length - rotateWobble;
            break;
          case Sides.Right:
            length = 128 + altTimeOffset * 800;
            vectorValue.X = ScreenSize.X + length - rotateWobble;
            break;
          case Sides.Left:
            length = 128 + altTimeOffset * 800;
            vectorValue.X = -length + rotateWobble;
            break;
        }

        // Hands start late: top and bottom hands move after Time 0.015 and reach the center at
        // about 0.924, side hands after 0.15 and reach it at about 0.983.
        if (hand)
        {
          if (side == Sides.Top)
          {
            if (altSide == Sides.Left)
            {
              sprite.Rotation = MathHelper.PiOver2;
            }
            else
            {
              sprite.Rotation = -MathHelper.PiOver2;
            }
            time = MathHelper.Clamp((time - 0.015f) * 1.1f, 0, 1);            
          }
          else if (side == Sides.Bottom)
          {
            time = MathHelper.Clamp((time - 0.015f) * 1.1f, 0, 1);            
          }
          else
          {            
            sprite.Rotation = 0;
            time = MathHelper.Clamp((time - 0.15f) * 1.2f, 0, 1);            
          }
          sprite.Rotation += (float)System.Math.Sin((BaseGame.UpdateFrames * 0.025f) + rotateOffset) * 0.15f;
        }
        else
        {
          if (side == Sides.Top && altSide == Sides.Right)
          {
            sprite.Rotation += MathHelper.PiOver2;
          }
          if (side == Sides.Bottom && altSide == Sides.Left)
          {
            sprite.Rotation += MathHelper.PiOver2;
          }
        }

        // Time 0 leaves the piece at its start point, and 1 puts it on the screen center.
        Vector2 center = Vector2.Lerp(vectorValue, ScreenSize.ToVector2() / 2, time);

        // Adds a drift from VectorMath.Move on an angle that grows with the frame count, scaled
        // per piece by radius.
        Vector2 modifier = VectorMath.Move(BaseGame.UpdateFrames * rotateSpeed + rotateOffset, 1) * radius;

        // Maps whose name contains "Circle" draw every piece black; on other maps a larger
        // timeOffset makes the piece darker.
        if (GameStatePlayGame.currentMap.MapName.Contains("Circle"))
        {
          sprite.Color = Color.Black;
        }
        else
        {
          sprite.Color = Color.Lerp(color, Color.Black, timeOffset);
        }

        sprite.Update(center + modifier);
        sprite.Draw();

        // The returned position is what Draw uses to find the edges of the vines.
        return center + modifier;
      }

    }

    public const string SpriteGroup = "ScreenEffectVines";
    private static readonly Point ScreenSize = new Point(1280, 720);
    public static readonly Color DefaultColor = new Color(54, 48, 62);

    private List<Vine> vines;

    private NewSprite border;
    private NewSprite black;

    public ScreenEffectVineHands()
    {
      Color = DefaultColor;
      border = new NewSprite(SpriteGroup, "vine_border", 2) { Color = Color.Black }.SetOrigin(NewSprite.Origins.BottomCenter);
      black = new NewSprite(SpriteGroup, "pixel", 2) { Color = Color.Black };
      vines = new List<Vine>(128);
      vines.Add(new Vine("hand_a", 0, Vine.Sides.Left));
      vines.Add(new Vine("hand_a", 1, Vine.Sides.Right));
      vines.Add(new Vine("hand_b", 0.4f, Vine.Sides.Top, Vine.Sides.Left));
      vines.Add(new Vine("hand_b", 0.9f, Vine.Sides.Top, Vine.Sides.Right));
      vines.Add(new Vine("hand_b", 1.1f, Vine.Sides.Bottom, Vine.Sides.Left));
      vines.Add(new Vine("hand_b", 0.2f, Vine.Sides.Bottom, Vine.Sides.Right));

      for (int i = 3; i >= 0; i--)
      {
        for (int j = 0; j < 5; j++)
        {
          // k goes through the five vine sprites, shifted by ring. t places five vines at 0, 0.2
          // ... 0.8 along each edge. u = 1 - (i/4)^2 gives offsets 0.4375, 0.75, 0.9375 and 1 for
          // i = 3, 2, 1, 0, so the outermost ring is added last and drawn on top. Passing
          // vines.Count gives every vine its own wobble phase.
          int k = (i * 2 + j) % 5;
          float t = j * 0.2f;
          float u = i / 4f;
          u = 1 - u * u;//ease out
          vines.Add(new Vine(k, t, u, vines.Count, Vine.Sides.Bottom));
          vines.Add(new Vine(k, t, u, vines.Count, Vine.Sides.Top));
          vines.Add(new Vine(k, t, u, vines.Count, Vine.Sides.Left));
          vines.Add(new Vine(k, t, u, vines.Count, Vine.Sides.Right));
          if (j == 0)
          {
            // Each ring also gets one corner piece for each of the four corners.
            vines.Add(new Vine(0, 0f, u, vines.Count, Vine.Sides.Top, Vine.Sides.Left));
            vines.Add(new Vine(0, 0f, u, vines.Count, Vine.Sides.Top, Vine.Sides.Right));
            vines.Add(new Vine(0, 0f, u, vines.Count, Vine.Sides.Bottom, Vine.Sides.Left));
            vines.Add(new Vine(0, 0f, u, vines.Count, Vine.Sides.Bottom, Vine.Sides.Right));
          }
        }
      }
    }

    internal override void Draw(BaseGame game)
    {
      // The start values are extreme, so Min and Max take real positions: topVine gathers the
      // smallest X and Y, bottomVine the largest.
      Vector2 topVine = new Vector2(float.MaxValue);
      Vector2 bottomVine = new Vector2(float.MinValue);

      foreach (Vine vine in vines)
      {
        Vector2 vineDraw = vine.Draw(Time, Color);
        topVine = Vector2.Min(topVine, vineDraw + new Vector2(0));
        bottomVine = Vector2.Max(bottomVine, vineDraw + new Vector2(0));
      }

      // Each border sprite is placed at the furthest vine on its side and rotated to face inward.
      border.Update(new Vector2(ScreenSize.X / 2, bottomVine.Y));
      border.Rotation = 0;
      border.Draw();

      border.Update(new Vector2(ScreenSize.X / 2, topVine.Y));
      border.Rotation = MathHelper.Pi;
      border.Draw();

      border.Update(new Vector2(topVine.X, ScreenSize.Y / 2));
      border.Rotation = MathHelper.PiOver2;
      border.Draw();

      border.Update(new Vector2(bottomVine.X, ScreenSize.Y / 2));
      border.Rotation = -MathHelper.PiOver2;
      border.Draw();


      // Each black 1280x720 rectangle covers the area past the furthest vine on one side. For
      // example, with bottomVine.Y at 600 the bottom rectangle covers Y 600 to 1320.
      black.Update(new Rectangle(0, (int)topVine.Y - ScreenSize.Y, ScreenSize.X, ScreenSize.Y));
      black.Draw();

      black.Update(new Rectangle(0, (int)bottomVine.Y, ScreenSize.X, ScreenSize.Y));
      black.Draw();

      black.Update(new Rectangle((int)topVine.X - ScreenSize.X, 0, ScreenSize.X, ScreenSize.Y));
      black.Draw();

      black.Update(new Rectangle((int)bottomVine.X, 0, ScreenSize.X, ScreenSize.Y));
      black.Draw();
    }
  }
}
