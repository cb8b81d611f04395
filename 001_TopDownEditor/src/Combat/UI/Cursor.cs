/*
 * Draws a bow aiming cursor built from one corner texture mirrored into four corners, plus a
 * charge indicator. Update eases the cursor toward a target or snaps to it, and spreads the
 * corners outward by lerpIn. Update stores the charge that Draw reads, so Update must run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.UI
{
	internal class Cursor
	{
		private NewSprite sprite;
		private NewSprite sprite2;
		private NewSprite sprite3;
		private NewSprite sprite4;

		private NewSprite spriteMiddle;
		private NewSprite spriteCharge;

		private Vector2 position;
		public Vector2 Position { get { return position; } }
		private float charge;

		public Cursor()
		{
			sprite = new NewSprite("Combat/UI", "cursor_bow", 2);
			sprite2 = new NewSprite("Combat/UI", "cursor_bow", 2)
			{
				SpriteEffect = SpriteEffects.FlipHorizontally
			};
			sprite3 = new NewSprite("Combat/UI", "cursor_bow", 2)
			{
				SpriteEffect = SpriteEffects.FlipVertically
			};
			sprite4 = new NewSprite("Combat/UI", "cursor_bow", 2)
			{
				SpriteEffect = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically
			};
			spriteMiddle = new NewSprite("Combat/UI", "cursor_bow_middle", 2).SetOrigin(NewSprite.Origins.MiddleCenter);
			spriteCharge = new NewSprite("Combat/UI", "cursor_bow_charge_0", 2).SetOrigin(NewSprite.Origins.MiddleCenter);
			spriteCharge.SetAnimation("Combat/UI", "cursor_bow_charge");
		}

		public void Update(Vector2 middle, Vector2 target, float lerpIn, bool snap, float charge)
		{
			// Offsets lerpIn so a zero spread still keeps the corners apart. With lerpIn 0 it
			// becomes 1, and the top-left corner lands at position + (-8,-8)*1 + (-8,-8), which is
			// position - (16,16).
			lerpIn++;
			spriteMiddle.Update(middle);
			if(snap)
			{
				position = target;
			}
			else
			{
				// Each call closes a quarter of the remaining gap, so a 100 pixel gap leaves 75,
				// then 56.25.
				position += (target - position) * .25f;
			}
			// The shared (-8,-8) shift applies to all four corners after the spread.
			sprite.Update(position + (new Vector2(-8, -8) * lerpIn) + new Vector2(-8, -8));
			sprite2.Update(position + (new Vector2(8, -8) * lerpIn) + new Vector2(-8, -8));
			sprite3.Update(position + (new Vector2(-8, 8) * lerpIn) + new Vector2(-8, -8));
			sprite4.Update(position + (new Vector2(8, 8) * lerpIn) + new Vector2(-8, -8));

			this.charge = charge;
			// The charge animation frame is picked from charge, then the sprite is placed 2 pixels
			// right of and below the cursor.
			spriteCharge.Animation.SetFrameLerp(charge, spriteCharge, false);
			spriteCharge.Update(position + new Vector2(2, 2));
		}

		public void Flash(bool flash)
		{
			sprite.SolidColor = flash;
			sprite2.SolidColor = flash;
			sprite3.SolidColor = flash;
			sprite4.SolidColor = flash;
		}

		public void Draw()
		{
			sprite.Draw();
			sprite2.Draw();
			sprite3.Draw();
			sprite4.Draw();
			// Once charge reaches 1, the charge sprite blinks: it is shown for three frames out of
			// every six.
			if(charge >= 1 && BaseGame.UpdateFrames % 6 < 3)
			{
				spriteCharge.Draw();
			}
		}
	}
}
