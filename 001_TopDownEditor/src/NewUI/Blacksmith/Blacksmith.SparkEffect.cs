/*
 * Animates one grinding spark as a tiny UI element. The constructor picks one of three sprite
 * animations with a matching start velocity, then sets a direction and a random scale. Each Update
 * moves the spark under gravity until its animation ends and it removes itself. An optional Grind
 * supplies SpeedMultiplier, which scales movement, gravity and frame length together.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;
using System;

namespace TopDownEditor.NewUI.Blacksmith
{
    class Spark : UIElementBase
    {
        /// <summary>
        /// TopGrind and BottomGrind are aliases of Left and Right, so they behave the same way.
        /// </summary>
        public enum Modes { Random, Left, Right, TopGrind = Left, BottomGrind = Right };
        const string SPRITEGROUP = "UI_Blacksmith";

        Vector2 pos;
        Vector2 velocity;
        UISprite sprite;
        Grind grinder;

        /// <summary>
        /// Grinding spark
        /// </summary>
        public Spark(UIElementBase parent, Point offset, Modes mode = Modes.Random, Grind grinder = null) :
            base(parent, new Rectangle(offset.X + 8, offset.Y, 1, 1))
        {
            sprite = new UISprite(this, SPRITEGROUP, "spark_a_00").Align(Aligns.MiddleCenter) as UISprite;
            this.grinder = grinder;


            //choose animation and velocity
            switch (BaseGame.randgenerator.Next(3))
            {
                case 0:
                    sprite.SetAnimation(SPRITEGROUP, "spark_a", false, 2);
                    velocity = new Vector2(-1, -1);
                    break;

                case 1:
                    sprite.SetAnimation(SPRITEGROUP, "spark_b", false, 2);
                    velocity = new Vector2(-1, -.5f);
                    break;

                case 2:
                    sprite.SetAnimation(SPRITEGROUP, "spark_c", false, 2);
                    velocity = new Vector2(-.5f, 1);
                    break;
            }

            sprite.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);


            //make it so they don't all look the same
            Offset.X += BaseGame.randgenerator.Next(12);

            // Left and Right force the sign of the horizontal speed; Random flips it when Next(2)
            // returns 0 and then starts the spark 12 further right.
            switch (mode)
            {
                case Modes.Left:
                    velocity.X = -Math.Abs(velocity.X);
                    break;

                case Modes.Right:
                    velocity.X = Math.Abs(velocity.X);
                    break;

                default:
                    if (BaseGame.randgenerator.Next(2) == 0)
                    {
                        velocity.X *= -1;
                        Offset.X += 12;
                    }
                    break;
            }


            if (velocity.X > 0)
            {
                sprite.SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
            }

            // Each axis is scaled by 0.5 to 2.4, since Next(20) gives 0–19 and that is divided by
            // 10.
            velocity.X *= .5f + (BaseGame.randgenerator.Next(20) / 10f);
            velocity.Y *= .5f + (BaseGame.randgenerator.Next(20) / 10f);

            // Position is kept as a float vector so small velocities add up; Offset only gets the
            // truncated point.
            pos = Offset.Location.ToVector2();
        }



        protected override void Update()
        {
            float mult = grinder == null ? 1 : grinder.SpeedMultiplier;

            // Gravity adds 0.1 times the multiplier to the downward speed on each update.
            pos += velocity * mult;
            velocity.Y += .1f * mult;

            // Frame length shrinks as the grinder speeds up: a multiplier of 2 gives 1, 0.5 gives
            // 4, and no grinder gives 2.
            sprite.Sprite.Animation.DefaultFrameLength = (int)Math.Round(2 / ((grinder == null) ? 1 : grinder.SpeedMultiplier));

            Offset.Location = pos.ToPoint();


            // When the animation finishes, both the sprite and the spark destroy themselves.
            if (sprite.Sprite.AnimationEnded())
            {
                sprite.Destroy();
                Destroy();
            }
        }
    }
}
