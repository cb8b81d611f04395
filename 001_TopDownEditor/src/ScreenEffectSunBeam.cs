/*
 * Screen effect that draws an overcast sunbeam, moving it by hand with the effect's Time at a
 * fixed screen point each frame.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor.Weather;

namespace TopDownEditor
{
  class ScreenEffectSunBeam : ScreenEffect
  {
    private static readonly Vector2 DefaultLocation = new Vector2(720, 640);

    private Sunbeam sunbeam;

    public Vector2 Location = DefaultLocation;

    public ScreenEffectSunBeam()
    {
      sunbeam = new Sunbeam(Sunbeam.Beams.Overcast, null, true);
    }

    internal override void Draw(BaseGame game)
    {
      Location = new Vector2(720, 600);
      sunbeam.UpdateManually(Time, Location);
      sunbeam.Draw(game);
    }
  }
}
