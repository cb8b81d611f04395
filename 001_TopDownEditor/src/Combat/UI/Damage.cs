/*
 * Shows a bouncing popup for damage, healing or a block as a row of glyph sprites. Set picks the
 * glyphs, runs one Update, then launches the popup upward. Each later Update applies gravity, a
 * damped bounce and a scale animation. Draw centres the glyphs, giving each a black shadow, and
 * hides everything once the vertical scale reaches zero.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.UI
{
	internal class Damage
	{
		private static readonly Color CritColor = new Color(255, 0, 0);
		private static readonly Color NormalColor = new Color(255, 255, 0);
		private static readonly Color HealColor = new Color(128, 255, 128);
		private static readonly Color BlockedColor = new Color(230, 230, 250);

		private const string SHIELD = "S";

		private bool blocked;
		private bool crit;
		private bool heal;
		private int digits;
		private int frames;
		private Vector2 scale;
		private NewSprite critSprite;
		private NewSprite[] sprites;
		private Vector2 basePosition;
		private Vector2 position;
		private Vector2 velocity;

		public Damage()
		{
			// Five glyph slots fit a leading "+" and four digits.
			sprites = new NewSprite[5];
			for(int i = 0; i < sprites.Length; i++)
			{
				sprites[i] = new NewSprite(2);
			}
			critSprite = new NewSprite("Combat/UI", "crit_text", 2).SetOrigin(NewSprite.Origins.MiddleCenter);
		}

		public void Set(bool blocked, int amount, Vector2 position, bool crit, bool heal)
		{
			this.frames = 0;
			this.scale = new Vector2(4);
			// The clamp caps positive amounts at four digits, so a heal's "+" still fits the five
			// slots.
			amount = System.Math.Min(amount, 9999);
			this.basePosition = position;
			this.position = basePosition;
			this.blocked = blocked;
			this.heal = heal;
			this.crit = crit;
			// A block that deals no damage shows only the shield icon, as a single glyph.
			if(blocked && amount <= 0)
			{
				this.digits = 1;
				sprites[0].SetSprite("Combat/UI", "damage_shield");
				sprites[0].SetOrigin(NewSprite.Origins.MiddleCenter);
			}
			else
			{
				string str = StringCache.Get(amount);
				digits = str.Length;
				int offset = 0;
				if(heal)
				{
					sprites[0].SetSprite("Combat/UI", "+");
					sprites[0].SetOrigin(NewSprite.Origins.MiddleCenter);
					offset = 1;
				}
				for(int i = 0; i < digits; i++)
				{
					sprites[i + offset].SetSprite("Combat/UI", StringCache.Get(str[i]));
					sprites[i + offset].SetOrigin(NewSprite.Origins.MiddleCenter);
				}
				// digits now counts every glyph. A heal of 25 gives "+", "2", "5", so digits is 3.
				digits += offset;
			}

			// This runs one step before the launch velocity is set, so frames starts at 1 and
			// scale at 3.9. The popup rises with the -5 assigned afterward.
			Update();

			this.velocity = new Vector2(0, -5);
		}

		public void Update()
		{
			// Gravity adds 0.5 per step. From -5 the popup rises for ten steps, 22.5 pixels in
			// all, and returns to the base line at speed 4.5.
			this.velocity.Y += 0.5f;

			this.position += velocity;
			if(position.Y >= basePosition.Y)
			{
				this.position.Y = basePosition.Y;
				// On landing, the speed is reversed and halved, so 4.5 becomes -2.25. Below 0.1
				// the popup stops.
				if(this.velocity.Y >= .1f)
				{
					this.velocity.Y *= -0.5f;
				}
				else
				{
					this.velocity.Y = 0;
				}
			}

			// Scale shrinks from 4 to 2 over 20 steps and holds until step 90. After that the
			// height drops 0.5 per step, reaching 0 in four steps.
			if(frames < 90)
			{
				this.scale = new Vector2(System.Math.Max(2, scale.X - 0.1f));
			}
			else
			{
				this.scale = new Vector2(2, System.Math.Max(0, scale.Y - 0.5f));
			}
			this.frames++;
		}

		public void Draw()
		{
			if(this.scale.Y <= 0)
			{
				return;
			}
			Color color = heal ? HealColor : (blocked ? BlockedColor : NormalColor);
			// Crits flash red on three of every six frames during the first 24 frames; blocked
			// hits never flash.
			if(!blocked && crit && frames < 24 && frames % 6 < 3)
			{
				color = CritColor;
			}

			if(crit)
			{
				critSprite.Update(position + new Vector2(0, -20));
				critSprite.SetScale(this.scale);
				critSprite.Color = Color.Black;
				critSprite.Draw();
				// The coloured copy is drawn 2 pixels up and left of the black one, so the black
				// copy shows as a shadow.
				critSprite.SetPosition(critSprite.drawPosition + new Vector2(-2));
				critSprite.Color = color;
				critSprite.Draw();
			}

			int offsetX = 0;
			// The start is minus half the total scaled width. The next loop steps half a glyph to
			// its centre, places it, then steps the other half plus a 2 pixel gap. Two glyphs 5
			// pixels wide at scale 2 are centred at -5 and 7.
			for(int i = 0; i < digits; i++)
			{
				offsetX -= (int)(sprites[i].SpriteFrame.Frame.Width * scale.X) / 2;
			}
			for(int i = 0; i < digits; i++)
			{
				offsetX += (int)(sprites[i].SpriteFrame.Frame.Width * scale.X) / 2;
				sprites[i].Update(position + new Vector2(offsetX, 0));
				offsetX += (int)(sprites[i].SpriteFrame.Frame.Width * scale.X) / 2;
				offsetX += 2;
			}

			for(int i = 0; i < digits; i++)
			{
				sprites[i].SetScale(this.scale);
				sprites[i].Color = Color.Black;
				sprites[i].Draw();
				sprites[i].SetPosition(sprites[i].drawPosition + new Vector2(-2));
				sprites[i].Color = color;
				sprites[i].Draw();
			}
		}
	}
}
