/*
 * Places rain puddles that form while the weather's puddle value is at or above their own
 * intensity and dry out afterwards. The constructor decides the size and hooks TestLocation to the
 * base class's OnWrap event, so each time the base raises it the puddle rechecks that its spot is
 * free of interiors, shelters, water and collisions. Update moves lerp from 0 to 1 while forming
 * and on toward 2 while drying, and maps it to sprite rows. Draw hides the puddle outside that
 * range or on an unsuitable spot.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;

namespace TopDownEditor.Weather
{
  internal class Puddle : WeatherObject, IDraw
  {
    private bool big;
    private bool suitableLocation;
    private NewSprite sprite;
    private float intensity;
    private MovementComponent movement;

    private float lerp;
    /// <summary>
    /// Only an intensity of 0.5 or above can give a big puddle, and then with a one-in-three
    /// chance.
    /// </summary>
    public Puddle(Types type, Vector2 position, float intensity, WeatherSim weather) : base(type, position, weather)
    {
      this.intensity = intensity;
      movement = new MovementComponent(0, 0, 32, 16, 32, 16);
      big = intensity >= 0.5f && BaseGame.randgenerator.Next(3) == 0;
      OnWrap += TestLocation;
    }

    /// <summary>
    /// Random even offset from -48 to 46 on each axis.
    /// </summary>
    protected override void ChangeOffset()
    {
      uv = new Vector2(-48 + BaseGame.randgenerator.Next(48) * 2, -48 + BaseGame.randgenerator.Next(48) * 2);
    }

    private void TestLocation()
    {
      Vector2 drawnPosition = position + uv;
      // A 64 x 112 box centred horizontally, reaching from 80 px above to 32 px below the drawn
      // point.
      Rectangle collision = new Rectangle((int)drawnPosition.X - 32, (int)drawnPosition.Y - 80, 64, 112);
      if (GameStatePlayGame.IsInInteriorMask(collision, Editor_InteriorMasks.MaskTypes.InteriorOrShelter, Editor_InteriorMasks.MaskFilter.All, false))
      {
        suitableLocation = false;
        return;
      }
      // Check for WaterTiles
      for (int x = 0; x < 2; x++)
      {
        // Samples four points 16 px diagonally around the drawn point; any point in water rejects
        // the spot.
        for (int y = 0; y < 2; y++)
        {
          if (GameStatePlayGame.currentMap.IsInWater(drawnPosition.ToPoint() + new Point(-16 + (x * 32), -16 + (y * 32))))
          {
            suitableLocation = false;
            return;
          }
        }
      }

      if (GameStatePlayGame.currentMap.IsPositionInBounds(collision) && movement.CountAllCollisionRectanglesInMovementPath(collision) > 0)
      {
        suitableLocation = false;
        return;
      }
      // If the weather already calls for this puddle, it appears fully formed at the new spot
      // instead of growing from zero.
      if (SuitableIntensity())
        lerp = 1;
      suitableLocation = true;
    }
    public override void Update()
    {
      // The sprite is built on the first Update with a random column and a random horizontal flip.
      if (sprite == null)
      {
        sprite = new NewSprite("Weather", big ? "rain_bigpuddle" : "rain_puddle", 2);
        sprite.SliceBordered(2, big ? 12 : 9);
        sprite.Color = Color.White * 0.666f;
        sprite.SetOrigin(NewSprite.Origins.BottomCenter);

        sprite.CurrentSliceX = BaseGame.randgenerator.Next(2);
        sprite.SpriteEffect = BaseGame.randgenerator.Next(2) == 0 ? Microsoft.Xna.Framework.Graphics.SpriteEffects.None : Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
      }
      base.Update();
      // Forming: a lerp above 1 left over from drying restarts at 0, then grows 0.01 per update up
      // to 1, which reaches row 6 for big puddles or 4 for small ones.
      if (suitableLocation && SuitableIntensity())
      {
        sprite.Update(position + uv);
        if (lerp > 1)
          lerp = 0;
        lerp = Math.Min(1, lerp + 0.01f);
        sprite.CurrentSliceY = (int)Math.Floor(lerp * (big ? 6 : 4));
      }
      else
      {
        // Drying: lerp climbs 0.02 per update up to 2, e.g. a big puddle at lerp 1.5 shows row 9;
        // the sprite position is not refreshed in this branch.
        if (!suitableLocation || lerp <= 0)
        {
          lerp = 0;
          return;
        }
        lerp = Math.Min(2, lerp + 0.02f);
        sprite.CurrentSliceY = (int)Math.Floor(lerp * (big ? 6 : 4.5f));

      }
    }
    private bool SuitableIntensity()
    {
      return weather.PuddleValue >= intensity;
    }
    #region Implementation of IDraw
    public void Draw(BaseGame game)
    {
      if (!suitableLocation || GameStatePlayGame.IsInMine)
        return;

      // Outside 0 < lerp < 2 the puddle is either not yet formed or fully dried.
      if (lerp <= 0 || lerp >= 2)
        return;


      sprite.Draw();
    }
    public void DrawPartial(BaseGame game, int mistHeight)
    {
    }
    public int GetAddress()
    {
      return 0;
    }
    public int GetLayer()
    {
      return 1;
    }
    public int GetMaxHeight()
    {
      return (int)(position.Y + uv.Y - 64);
    }
    public bool IsOnScreen()
    {
      return true;
    }
    public PaletteSwapInstance PaletteSwapInstance()
    {
      return null;
    }
    #endregion
  }
}
