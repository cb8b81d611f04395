/*
 * A wheel with six goddess portraits around it, which the Left and Right keys turn one sixth of a
 * turn at a time; each step tells the offerings screen to update its bowl. Each frame, the angle
 * eases toward the selected step, then wobbles briefly past it in the direction of travel before
 * settling. Portraits are placed at the full angle, while the wheel texture is drawn rotated only
 * by the gap between the angle and its target, so the texture rocks during moves.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens.GoddessOfferings
{
	internal class Wheel : UIElementBase
	{
		public Wheel(UIElementBase parent, GoddessOfferings goddessOfferings) : base(parent, false)
		{
			this.goddessOfferings = goddessOfferings;
			this.sprite = new NewSprite("UI/GoddessOffering", "wheel", null);
			this.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
			this.goddesses = new UISprite[6];
			this.goddesses[0] = (new UISprite(this, "UI/GoddessOffering", "goddess_a").Align(UIElementBase.Aligns.Centre) as UISprite);
			this.goddesses[1] = (new UISprite(this, "UI/GoddessOffering", "goddess_b").Align(UIElementBase.Aligns.Centre) as UISprite);
			this.goddesses[2] = (new UISprite(this, "UI/GoddessOffering", "goddess_c").Align(UIElementBase.Aligns.Centre) as UISprite);
			this.goddesses[3] = (new UISprite(this, "UI/GoddessOffering", "goddess_d").Align(UIElementBase.Aligns.Centre) as UISprite);
			this.goddesses[4] = (new UISprite(this, "UI/GoddessOffering", "goddess_e").Align(UIElementBase.Aligns.Centre) as UISprite);
			this.goddesses[5] = (new UISprite(this, "UI/GoddessOffering", "goddess_f").Align(UIElementBase.Aligns.Centre) as UISprite);
			new UISprite(this, "UI/GoddessOffering", "wheel_centre", new Point(0, -30)).Align(UIElementBase.Aligns.Centre);
		}

		protected override void Update()
		{
			if (BaseGame.IsKeyJustDown_Old(Keys.Right))
			{
				// The selected value is not wrapped, so target angles keep growing in either
				// direction; the sine and cosine used for placement wrap them.
				this.selected++;
				this.lerpAngle = 0f;
				this.bump = false;
				this.lastDirection = 1;
				this.goddessOfferings.SetBowl();
			}
			if (BaseGame.IsKeyJustDown_Old(Keys.Left))
			{
				this.selected--;
				this.lerpAngle = 0f;
				this.bump = false;
				this.lastDirection = -1;
				this.goddessOfferings.SetBowl();
			}
			// Each step of selected is a sixth of a turn, π/3 radians.
			float targetAngle = this.selected / 6f * 2f * MathHelper.Pi;
			if (!this.bump)
			{
				if (this.angle < targetAngle)
				{
					// The angle moves 15% of the remaining gap per frame, but at least 0.07
					// radians, so the approach always ends. Example: going from 0 toward π/3
					// (about 1.047), the first step is 0.157. Near the end, the 0.07 minimum takes
					// over, and any overshoot snaps to the target.
					this.angle += Math.Max((targetAngle - this.angle) * 0.15f, 0.07f);
					if (this.angle >= targetAngle)
					{
						this.angle = targetAngle;
						this.bump = true;
					}
				}
				else if (this.angle > targetAngle)
				{
					this.angle += Math.Min((targetAngle - this.angle) * 0.15f, -0.07f);
					if (this.angle <= targetAngle)
					{
						this.angle = targetAngle;
						this.bump = true;
					}
				}
			}
			if (this.bump)
			{
				// lerpAngle climbs in steps of 0.08 and reaches 1 after 13 frames. The sine peaks
				// at 0.05 radians halfway and returns to about zero. Because bump stays true, the
				// angle then holds at the target until the next key press resets it.
				this.lerpAngle = Math.Min(this.lerpAngle + 0.08f, 1f);
				this.angle = targetAngle + (float)Math.Sin(this.lerpAngle * 3.14159274) / 20f * this.lastDirection;
			}
			this.renderAngle = this.angle - targetAngle;
			for (int i = 0; i < 6; i++)
			{
				// Portraits sit 112 units from the centre, offset by half a slot, so portrait 0 is
				// 30 degrees past the wheel angle. Positions are rounded to whole pixels.
				Vector2 goddessOffset = VectorMath.Move(this.angle + 1.04719758f * (i + 0.5f), 112f);
				this.goddesses[i].Offset.Location = new Point((int)Math.Round(goddessOffset.X), (int)Math.Round(goddessOffset.Y));
			}
		}

		protected override void DrawUnique(BaseGame game, Color color)
		{
			// Scale.X is used for both axes.
			this.sprite.Draw(base.ScaledPosition.Center.ToVector2(), Color.White, this.renderAngle, this.sprite.Origin, new Vector2(UIElementBase.Scale.X, UIElementBase.Scale.X), SpriteEffects.None, null, true);
		}

		private float angle;

		private float lerpAngle;

		private float renderAngle;

		private int selected;

		private int lastDirection;

		private bool bump;

		private UISprite[] goddesses;

		private NewSprite sprite;

		private GoddessOfferings goddessOfferings;
	}
}
