/*
 * Animates screen-wrapping pollen and flower-bloom particles that drift with wind, swirl and
 * parallax. Init builds five static pools once on a 1280x720 layout. Each frame, StaticUpdate
 * moves either the evergreen pools or the bloom pools, using the camera's visible area and the
 * previous frame's area kept in lastCamera. Drawing is split: StaticDraw draws the high and blur
 * layers, while EvergreenIDraws and FlowerBloomIDraws hand the low layers to the caller's IDraw
 * list. A particle shows when its random importance is below the WeatherSim pollen or flower-bloom
 * value, and that is only rechecked when it wraps or FillScreen runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;

namespace TopDownEditor.Weather 
{
  class Pollen : IDraw
  {
    /// <summary>
    /// The numeric value of each color picks sprite rows in UpdateSprites, so the order of the
    /// members matters.
    /// </summary>
    enum PollenColors : int
    {
      Pink, Orange, Blue
    }

    /// <summary>
    /// Shared by every particle and set by Init, which must run before any update, draw or
    /// visibility check.
    /// </summary>
    private static WeatherSim weather;

    ///<summary>Sprite to draw.</summary>
    private NewSprite sprite;

    enum Types : int
    {
      Low, High, BigBlur
    }
    private Types type;

    /// <summary>
    /// Frame counter that advances 0.1 per Update and drives the sprite column animation.
    /// </summary>
    private float animation;
    /// <summary>
    /// Camera area from the previous StaticUpdate; its difference to the current area gives the
    /// parallax shift.
    /// </summary>
    private static Rectangle lastCamera;

    private float swirlCount;
    private float swirlSpeedCount;
    /// <summary>
    /// Threshold compared against the weather's pollen or bloom value, so a lower importance makes
    /// the particle appear at lower weather values.
    /// </summary>
    private float importance;
    /// <summary>
    /// Moves 0.001 per Update toward 1 or 0 and is clamped; drawing is gated by visible, not by
    /// this value.
    /// </summary>
    private float visibility;
    /// <summary>
    /// Random row offset from 0 to 2, set only for Low particles; High and BigBlur keep 0.
    /// </summary>
    private int sliceOffset;
    private bool visible;
    private bool evergreen;
    /// <summary>
    /// One color shared by all evergreen particles, changed only by ShufflePollenColor.
    /// </summary>
    private static PollenColors pollenColor;
    private float swirlSpeed;
    private float radius;
    /// <summary>
    /// Fraction of the camera movement added to position each update; BigBlur uses values above 1.
    /// </summary>
    private float parallaxInfluence;
    private Vector2 position;
    private Vector2 offset;
    private Vector2 swirl;


    public static List<Pollen> LowPollens { get; private set; }
    public static List<Pollen> HighPollens { get; private set; }
    public static List<Pollen> BlurPollens { get; private set; }
    public static List<Pollen> LowFlowerBlooms { get; private set; }
    public static List<Pollen> HighFlowerBlooms { get; private set; }

    /// <summary>
    /// Only in Evergreen weather mode and outside a mine, this adds the visible low pollens so they
    /// are sorted together with other IDraw objects.
    /// </summary>
    public static void EvergreenIDraws(List<IDraw> iDraws)
    {
      if (GameStatePlayGame.currentMap.WeatherMode == WeatherSim.WeatherModes.Evergreen && !GameStatePlayGame.IsInMine)
      {
        foreach (Pollen pollen in LowPollens)
        {
          if (pollen.visible && pollen.type == Types.Low)
            iDraws.Add(pollen);
        }
      }
    }
    /// <summary>
    /// On top of the visible check, low blooms whose draw position lies inside a near-screen
    /// interior mask are left out.
    /// </summary>
    public static void FlowerBloomIDraws(List<IDraw> iDraws)
    {
      if (!GameStatePlayGame.IsInMine)
      {
        foreach (Pollen pollen in LowFlowerBlooms)
        {
          if (pollen.visible && pollen.type == Types.Low && !GameStatePlayGame.IsInInteriorMask(pollen.sprite.drawPosition, Editor_InteriorMasks.MaskTypes.Interior, Editor_InteriorMasks.MaskFilter.NearScreen, false))
            iDraws.Add(pollen);
        }
      }
    }

    public static void Init(WeatherSim weather)
    {
      Pollen.weather = weather;
      LowPollens = new List<Pollen>(128);
      HighPollens = new List<Pollen>(128);
      BlurPollens = new List<Pollen>(128);
      LowFlowerBlooms = new List<Pollen>(128);
      HighFlowerBlooms = new List<Pollen>(128);

      // 20 columns by 12 rows at 64 px spacing gives 240 low pollens and 240 low blooms, each
      // jittered by 0 to 95 px on both axes.
      for (int x = 0; x < 1280; x += 64)
      {
        for (int y = 0; y < 720; y += 64)
        {
          LowPollens.Add(new Pollen(new Vector2(x, y) + new Vector2(BaseGame.randgenerator.Next(96), BaseGame.randgenerator.Next(96)), true, Types.Low));
          LowFlowerBlooms.Add(new Pollen(new Vector2(x, y) + new Vector2(BaseGame.randgenerator.Next(96), BaseGame.randgenerator.Next(96)), false, Types.Low));
        }
      }
      // 7 columns by 4 rows at 192 px spacing gives 28 particles of each high kind.
      for (int x = 0; x < 1280; x += 192)
      {
        for (int y = 0; y < 720; y += 192)
        {
          HighPollens.Add(new Pollen(new Vector2(x, y) + new Vector2(BaseGame.randgenerator.Next(96), BaseGame.randgenerator.Next(96)), true, Types.High));
          HighFlowerBlooms.Add(new Pollen(new Vector2(x, y) + new Vector2(BaseGame.randgenerator.Next(96), BaseGame.randgenerator.Next(96)), false, Types.High));
        }
      }

      // The loops run only for x 0 and 1280 and y 0 and 720, so four blur particles are made at
      // the corners, with importance 0.6, 0.7, 0.8 and 0.9 for times 1 to 4.
      int times = 1;
      for (int x = 0; x <= 1280; x += 1280)
      {
        for (int y = 0; y <= 720; y += 720)
        {
          BlurPollens.Add(new Pollen(new Vector2(x, y) + new Vector2(BaseGame.randgenerator.Next(96), BaseGame.randgenerator.Next(96)), true, Types.BigBlur, 0.5f + times / 10f));
          times++;
        }
      }
    }
    /// <summary>
    /// A new color is picked only while no low or high pollen is visible, so the change is not seen
    /// on those layers; blur and bloom particles are not checked.
    /// </summary>
    public static void ShufflePollenColor()
    {
      foreach (Pollen pollen in LowPollens)
      {
        if (pollen.visible)
          return;
      }
      foreach (Pollen pollen in HighPollens)
      {
        if (pollen.visible)
          return;
      }
      pollenColor = (PollenColors)BaseGame.randgenerator.Next(3);
    }

    /// <summary>
    /// Rechecks visibility for all five pools at once instead of waiting for each particle to wrap.
    /// </summary>
    public static void FillScreen()
    {
      foreach (Pollen pollen in LowPollens)
      {
        pollen.SnapVisibility();
      }
      foreach (Pollen pollen in HighPollens)
      {
        pollen.SnapVisibility();
      }
      foreach (Pollen pollen in BlurPollens)
      {
        pollen.SnapVisibility();
      }
      foreach (Pollen pollen in LowFlowerBlooms)
      {
        pollen.SnapVisibility();
      }
      foreach (Pollen pollen in HighFlowerBlooms)
      {
        pollen.SnapVisibility();
      }
    }

    /// <summary>
    /// Only the pools for the current mode move; lastCamera is set last so every Update in this
    /// call sees the same previous area.
    /// </summary>
    public static void StaticUpdate(bool evergreen)
    {
      Rectangle camera = BaseGame.camera.GetVisibleArea();
      if (evergreen)
      {
        foreach (Pollen pollen in LowPollens)
        {
          pollen.Update(camera);
        }
        foreach (Pollen pollen in HighPollens)
        {
          pollen.Update(camera);
        }
        foreach (Pollen pollen in BlurPollens)
        {
          pollen.Update(camera);
        }
      }
      else
      {
        foreach (Pollen pollen in LowFlowerBlooms)
        {
          pollen.Update(camera);
        }
        foreach (Pollen pollen in HighFlowerBlooms)
        {
          pollen.Update(camera);
        }
      }
      lastCamera = camera;
    }

    /// <summary>
    /// The low layers are not drawn here; they reach the screen through the IDraw lists.
    /// </summary>
    public static void StaticDraw(bool evergreen, bool flowerBloom)
    {
      if (evergreen)
      {
        foreach (Pollen pollen in HighPollens)
        {
          pollen.Draw();
        }
        foreach (Pollen pollen in BlurPollens)
        {
          pollen.Draw();
        }
      }
      if (flowerBloom && !GameStatePlayGame.IsInMine && !GameStatePlayGame.IsInDarknessMask)
      {
        foreach (Pollen pollen in HighFlowerBlooms)
        {
          pollen.Draw();
        }
      }
    }
    
    /// <summary>
    /// BigBlur gets its importance only from importanceForBlurred, since the switch leaves it
    /// unset. offset ranges from -32 to 31 horizontally and from -32 to -63 vertically.
    /// </summary>
    private Pollen(Vector2 position, bool evergreen, Types type, float? importanceForBlurred = null)
    {
      this.evergreen = evergreen;
      this.position = position;
      offset = new Vector2(-32 + BaseGame.randgenerator.Next(64), -32 - BaseGame.randgenerator.Next(32));
      this.type = type;

      switch (type)
      {
        case Types.Low:
          if (evergreen)
          {
            sprite = new NewSprite("Weather/Pollen", "mini", 2);
            sprite.Slice(4, 9);
            sprite.CurrentSliceY = 3 + sliceOffset;
          }
          else
          {
            sprite = new NewSprite("Weather/Pollen", "flower_bloom_mini", 2);
            sprite.Slice(3, 1);
            sprite.CurrentSliceX = BaseGame.randgenerator.Next(3);
          }
          // Low ranges: parallax 0 to 0.099 plus 0, 0.1 or 0.2 from sliceOffset, radius 40 to 63,
          // and importance 0 to 0.891.
          sliceOffset = BaseGame.randgenerator.Next(3);
          parallaxInfluence = BaseGame.randgenerator.Next(100) / 1000f;
          parallaxInfluence += sliceOffset * 0.1f;
          radius = 40 + BaseGame.randgenerator.Next(24);
          importance = BaseGame.randgenerator.Next(100) * 0.009f;
          break;
        case Types.High:
          if (evergreen)
          {
            sprite = new NewSprite("Weather/Pollen", "med", 2);
            sprite.SliceBordered(5, 3);
            sprite.CurrentSliceY = 0;
          }
          else
          {
            sprite = new NewSprite("Weather/Pollen", "flower_bloom", 2);
            sprite.SliceBordered(4, 10);
            sprite.CurrentSliceY = BaseGame.randgenerator.Next(10);
          }
          // High ranges: parallax 0.2 to 0.499, radius 48 to 71, and importance 0.25 to 0.943.
          parallaxInfluence = 0.2f + BaseGame.randgenerator.Next(300) / 1000f;
          radius = 48 + BaseGame.randgenerator.Next(24);
          importance = 0.25f + BaseGame.randgenerator.Next(100) * 0.007f;
          break;
        case Types.BigBlur:
          sprite = new NewSprite("Weather/Pollen", "blur", 4);
          sprite.SliceBordered(5, 3);
          sprite.CurrentSliceY = 0;
          // BigBlur ranges: parallax 1 to 1.399 and radius 64 to 87.
          parallaxInfluence = 1 + BaseGame.randgenerator.Next(400) / 1000f;
          radius = 64 + BaseGame.randgenerator.Next(24);
          break;
      }
      if (importanceForBlurred != null)
        importance = importanceForBlurred.Value;

      // Each particle gets its own random starting phases; swirlSpeed ranges from 0.005 to 0.0099.
      swirlCount = BaseGame.randgenerator.Next(10000) / 1000f;
      swirlSpeedCount = BaseGame.randgenerator.Next(10000) / 1000f;
      swirlSpeed = 0.005f + BaseGame.randgenerator.Next(50) / 10000f;
    }
    public void Update(Rectangle camera)
    {
      animation += 0.1f;
      swirlSpeedCount += 0.01f;
      // swirlCount grows by swirlSpeed plus 0 to 0.01 as the sine of swirlSpeedCount varies, so
      // the swirl speeds up and slows down; the swirl offset comes from VectorMath.Move with that
      // value and radius.
      swirlCount += swirlSpeed + (1 + (float)Math.Sin(swirlSpeedCount)) * 0.005f;
      swirl = VectorMath.Move(swirlCount, radius);

      // Wind moves each layer by a different factor of WindValue per update: 8 for Low, 16 for
      // High and 64 for BigBlur.
      switch (type)
      {
        case Types.Low:
          position.X += weather.WindValue * 8;
          break;
        case Types.High:
          position.X += weather.WindValue * 16;
          break;
        case Types.BigBlur:
          position.X += weather.WindValue * 64;
          break;
      }
      
      // Example: the camera moves 10 px right, so the delta is -10, and a particle with
      // parallaxInfluence 0.15 moves 1.5 px left; vertically only 9/16 of the factor applies.
      position += (lastCamera.Location - camera.Location).ToVector2() * new Vector2(parallaxInfluence, parallaxInfluence / 16 * 9);
      if (importance < weather.PollenValue)
        visibility += 0.001f;
      else
        visibility -= 0.001f;
      visibility = MathHelper.Clamp(visibility, 0, 1);
      // Wrapping runs before UpdateSprites, so it tests the draw position left by the previous
      // sprite update.
      UpdateWrapping(camera);
      UpdateSprites();
    }
    /// <summary>
    /// Evergreen particles are also hidden inside near-screen interior masks, tested at the base
    /// position; blooms use only the flower-bloom value.
    /// </summary>
    private void SnapVisibility()
    {
      if (evergreen)
        visible = (importance < weather.PollenValue) && !GameStatePlayGame.IsInInteriorMask(position, Editor_InteriorMasks.MaskTypes.Interior, Editor_InteriorMasks.MaskFilter.NearScreen, false);
      else
        visible = importance < weather.FlowerBloomValue;
    }
    /// <summary>
    /// A particle past the camera area plus the margin jumps by the area size plus twice the
    /// margin, e.g. 1280 + 32 = 1312 px on a 1280-wide view, and reappears at the opposite edge;
    /// BigBlur uses a 640 margin.
    /// </summary>
    private void UpdateWrapping(Rectangle camera)
    {
      int margin = 16;
      if (type == Types.BigBlur)
        margin = 640;

      while (sprite.drawPosition.X < camera.X - margin)
      {
        position.X += camera.Width + margin * 2;
        // Each jump refreshes visible and the sprite position, and the refreshed drawPosition is
        // what lets the loop end.
        SnapVisibility();
        UpdateSprites();
      }
      while (sprite.drawPosition.X > camera.Right + margin)
      {
        position.X -= camera.Width + margin * 2;
        SnapVisibility();
        UpdateSprites();
      }
      while (sprite.drawPosition.Y < camera.Y - margin)
      {
        position.Y += camera.Height + margin * 2;
        SnapVisibility();
        UpdateSprites();
      }
      while (sprite.drawPosition.Y > camera.Y + camera.Height + margin)
      {
        position.Y -= camera.Height + margin * 2;
        SnapVisibility();
        UpdateSprites();
      }
    }
    private void UpdateSprites()
    {
      // The sprite sits at the base position plus the fixed offset plus the swirl.
      sprite.Update(position + offset + swirl);
      if (evergreen)
      {
        // Low rows are the color times 3 plus sliceOffset, covering rows 0 to 8 of the 9-row
        // sheet; the other types use the color plus sliceOffset.
        if (type == Types.Low)
          sprite.CurrentSliceY = (int)pollenColor * 3 + sliceOffset;
        else
          sprite.CurrentSliceY = (int)pollenColor + sliceOffset;
        
        // Non-pink high and blur pollen ping-pong across columns, e.g. animation 2.3 gives |2.3 -
        // 5| = 2.7, column 2; all others loop through columns 0 to 3.
        if (pollenColor != PollenColors.Pink && (type == Types.High || type == Types.BigBlur))
          sprite.CurrentSliceX = (int)Math.Abs(animation % 10 - 5);
        else
          sprite.CurrentSliceX = (int)(animation % 4);
      }
      else
      {
        // Only high blooms animate, moving one column per 2 animation units; low blooms keep the
        // random column from the constructor.
        if (type == Types.High)
          sprite.CurrentSliceX = (int)(animation / 2) % 4;
      }
    }


    public void Draw()
    {
      if (visible)
        sprite.Draw();
    }
    public void Draw(BaseGame game)
    {
      if (visible)
        Draw();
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
    /// <summary>
    /// Reports the base Y, ignoring offset and swirl.
    /// </summary>
    public int GetMaxHeight()
    {
      return (int)position.Y;
    }
    public bool IsOnScreen()
    {
      return true;
    }
    public PaletteSwapInstance PaletteSwapInstance()
    {
      return null;
    }
  }
}
