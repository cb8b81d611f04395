/*
 * Holds an editor-placed light (color, intensity, rectangle, flicker amount and shape) and turns
 * it into a LightSource each frame through GameStatePlayGame.AddNewLightSource. A light can be
 * made new at the mouse, copied from another light, or parsed from a '|'-separated line in the
 * same field order SaveString writes. The string constructor picks the interior or exterior light
 * group from the interior mask at the rectangle's center, and Draw passes that group on. Flicker
 * state lasts between Draw calls, so the shrink drifts instead of jumping.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
namespace TopDownEditor
{
  public class PlaceableLight
  {
    public Color lightColor;
    public float intensity;
    /// <summary>
    /// Fraction of the rectangle that flicker may shrink away; 0 turns flicker off in Draw.
    /// </summary>
    public float maxFlicker = 0;
    /// <summary>
    /// Current shrink amount, kept in 0..1 and changed only in Draw.
    /// </summary>
    float flicker;
    /// <summary>
    /// Per-frame change of flicker, kept in -0.1..0.1.
    /// </summary>
    float flickerSpeed;
    public Rectangle lightSize;
    private LightSource.LightGroup lightGroup;
    private bool firstUpdate;
    public LightSource.Shapes Shape { get; set; }

    public PlaceableLight()
    {
      lightColor = Color.Yellow;
      intensity = 1;
      maxFlicker = 0;
      lightSize = new Rectangle(BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y, 128, 128);
    }

    public PlaceableLight(PlaceableLight existing)
    {
      lightColor = existing.lightColor;
      intensity = existing.intensity;
      maxFlicker = existing.maxFlicker;
      lightSize = existing.lightSize;
      Shape = existing.Shape;
      // The light group is copied because this constructor does not look it up again.
      lightGroup = existing.lightGroup;
    }

    public PlaceableLight(string line)
    {
      string[] sections = line.Split('|');
      if (sections.Length < 3 || sections.Length > 5)
      {
        BaseGame.AddBanner("Light parameters not correct");
      }
      lightColor = UtilityFunctions.ParseColor(sections[0]);
      intensity = UtilityFunctions.ParseFloat(sections[1]);
      lightSize = UtilityFunctions.ParseRectangle(sections[2]);
      // Fields four and five are optional: with three fields the light gets no flicker and a
      // Circle shape.
      if (sections.Length >= 4)
        maxFlicker = UtilityFunctions.ParseFloat(sections[3]);
      else
        maxFlicker = 0;
      if (sections.Length >= 5)
        Shape = (LightSource.Shapes)UtilityFunctions.ParseInt(sections[4]);
      else
        Shape = LightSource.Shapes.Circle;

      if (!firstUpdate)
      {
        lightGroup = GameStatePlayGame.IsInInteriorMask(lightSize.Center.ToVector2(), Editor_InteriorMasks.MaskTypes.Interior, Editor_InteriorMasks.MaskFilter.All) ? LightSource.LightGroup.Interior : LightSource.LightGroup.Exterior;
        firstUpdate = true;
      }
    }

    internal string SaveString()
    {
      // Writes color|intensity|x,y,w,h|flicker|shape, with two-decimal numbers and the shape as
      // its integer value.
      return lightColor.ConvertColorToNiceString() + "|" + intensity.ToString("N2") + "|" + lightSize.X + "," + lightSize.Y + "," + lightSize.Width + "," + lightSize.Height + "|" + maxFlicker.ToString("N2") + "|" + (int)Shape;
    }

    internal void Draw(BaseGame game)
    {
      // Rectangle is a struct, so shrinking this local copy leaves the stored size unchanged from
      // frame to frame.
      Rectangle lightSize = this.lightSize;
      if (maxFlicker > 0)
      {
        float flickerPower = 0.1f;
        float randomized = BaseGame.randgenerator.Next(2000) / 1000f;
        flickerSpeed += (-1 + randomized) * flickerPower;
        flickerSpeed = MathHelper.Clamp(flickerSpeed, -0.1f, 0.1f);
        flicker += flickerSpeed;
        flicker = MathHelper.Clamp(flicker, 0, 1);
        // Example: flicker 0.5, maxFlicker 0.2 and a 128x128 rectangle give 0.5*0.2*128/2 = 6.4,
        // cut to 6, so each side moves in by 6 and the light becomes 116x116.
        Vector2 inflateBy = flicker * maxFlicker * lightSize.Size.ToVector2() / 2;
        lightSize.Inflate((int)-inflateBy.X, (int)-inflateBy.Y);
      }
      GameStatePlayGame.AddNewLightSource(new LightSource(lightSize, lightColor * intensity, Shape, lightGroup));
    }


  }
}
