/*
 * Emits a burst of Blood children from a jittered point, one per update while strength stays above
 * 0.9. Strength falls 1% per update, so eleven are made. The squirt then removes itself once it
 * has no children left.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Apothecary
{
  internal class BloodSquirt : UIElementBase
  {
    private string sprite;
    private float strength;
    private Vector2 direction;

    public BloodSquirt(UIElementBase parent, Point offset, string sprite)
      : base(parent, new Rectangle(offset, Point.Zero), false)
    {
      this.sprite = sprite;
      Offset.X += -12 + BaseGame.randgenerator.Next(24);
      Offset.Y += -12 + BaseGame.randgenerator.Next(6);

      strength = 1;
      // Horizontal speed spans -1.5 to 1.4 and vertical speed spans -2.99 to -2.5.
      direction = new Vector2(-1.5f + BaseGame.randgenerator.Next(30) * 0.1f, -2.5f - BaseGame.randgenerator.Next(50) * 0.01f);
    }

    protected override void Update()
    {
      if (strength > 0.9f)
      {
        new Blood(this, Point.Zero, direction * strength, sprite);
      }

      strength *= 0.99f;
      if (strength <= 0.9f && children.Count == 0)
        Destroy();
    }
  }
}
