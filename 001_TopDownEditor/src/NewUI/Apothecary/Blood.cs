/*
 * A blood-droplet particle that arcs under gravity, changes sprite column with its vertical speed,
 * and destroys itself once it falls just past its starting height. One constructor randomises the
 * launch velocity, position, facing and sprite row. The other takes a given velocity and uses row
 * 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Apothecary
{
	class Blood : UIElementBase
	{
		public Blood(UIElementBase parent, Point offset, string sprite) : base(parent, new Rectangle(offset, new Point(8)))
		{
			// Next(30)*0.1 gives an X speed from -1.5 to 1.4, and Next(50)*0.01 gives a Y speed
			// from -2.5 to -2.99, so the droplet always starts upward.
			Init(new Vector2(-1.5f + BaseGame.randgenerator.Next(30) * 0.1f, -2.5f - BaseGame.randgenerator.Next(50) * 0.01f), true, sprite);
		}

		public Blood(UIElementBase parent, Point offset, Vector2 velocity, string sprite) : base(parent, new Rectangle(offset, new Point(8)))
		{
			Init(velocity, false, sprite);
		}

		private void Init(Vector2 velocity, bool randomisePosition, string spriteName)
		{
			this.velocity = velocity;
			if(randomisePosition)
			{
				Offset.X += -12 + BaseGame.randgenerator.Next(24);
				Offset.Y += BaseGame.randgenerator.Next(12);
			}
			baseY = Offset.Y;
			position = Offset.Location.ToVector2();
			sprite = new UISprite(this, Ingredient.SpriteGroups[Ingredient.Types.Meat], spriteName);
			sprite.Sprite.Slice(3, 4);
			if (randomisePosition)
			{
				if(BaseGame.randgenerator.Next(2) == 0)
				{
					velocity.X *= -1;
				}
				sprite.Sprite.CurrentSliceY = BaseGame.randgenerator.Next(4);
			}
			else
			{
				sprite.Sprite.CurrentSliceY = 1;
			}
			sprite.Sprite.SpriteEffect = (velocity.X < 0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
		}

		private Vector2 velocity;
		private Vector2 position;
		UISprite sprite;
		private float baseY;

		protected override void Update()
		{
			// Gravity of 0.15 per frame means a Y speed of -2.5 rises for about 17 frames before
			// falling.
			velocity.Y += 0.15f;
			position += velocity;
			Offset.Location = position.ToPoint();
			if(velocity.Y > -1 && velocity.Y < 1)
			{
				sprite.Sprite.CurrentSliceX = 1;
			}
			if(velocity.Y >= 1)
			{
				sprite.Sprite.CurrentSliceX = 2;
			}
			// The droplet is destroyed once it is more than 1 pixel below where it started.
			if(Offset.Y > baseY + 1)
			{
				Destroy();
			}
		}
	}
}
