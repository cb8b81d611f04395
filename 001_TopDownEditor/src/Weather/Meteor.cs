/*
 * Animates a meteor that crosses the camera view on a slowly bending path. It leaves a trail of
 * short-lived sparkle sprites and moves a tracked sound along with it. The constructor picks the
 * entry edge, draw layer, speed and bend. Each Update advances the head in substeps, spawns trail
 * sprites, turns the velocity, and moves sprites whose animation has ended from the live list into
 * a pool for reuse. Draw only renders the live list, and Update re-registers the meteor as an
 * extra draw object on every call.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using TopDownEditor.Weather;

namespace TopDownEditor.Weather
{
    class Meteor : ScriptableGameObject
    {
        private Vector2 position;

        private Vector2 velocity;

        private Vector2 lastCamera;

        private NewSprite sprite;

        private float curve;

        /// <summary>
        /// Trail sprites still animating; Update appends and removes them, and Draw renders them.
        /// </summary>
        private List<NewSprite> sprites;

        /// <summary>
        /// Finished sprites kept for reuse, so once the pool holds enough, the trail stops
        /// allocating a new sprite per step.
        /// </summary>
        private List<NewSprite> pool;

        private SoundManager.TrackedSound sound;

        public Meteor()
        {
        }

        public Meteor(Vector2 spawnPos)
        {
            sprites = new List<NewSprite>(128);
            pool = new List<NewSprite>(128);

            // One time in three the meteor enters 128 px beyond the right edge at a random height;
            // otherwise it enters 128 px above the top at a random x.
            bool startLeft = (BaseGame.randgenerator.Next(3) == 0);
            if (startLeft)
            {
                position = new Vector2(BaseGame.CameraWindowRect.Right + 128, BaseGame.CameraWindowRect.Top + BaseGame.randgenerator.Next(BaseGame.CameraWindowRect.Height));

            }
            else
            {
                position = new Vector2(BaseGame.CameraWindowRect.Left + BaseGame.randgenerator.Next(BaseGame.CameraWindowRect.Width), BaseGame.CameraWindowRect.Top - 128);
            }
            drawLayer = (BaseGame.randgenerator.Next(3) == 0) ? DrawLayer.BELOWGROUND : DrawLayer.FLYING;
            // Next(60)/10 gives 0 to 5.9, so x is (-12..-6.1)/10 = -1.2..-0.61 and y is
            // (12..17.9)/10 = 1.2..1.79 per substep: leftward and downward at spawn.
            velocity = new Vector2(-12 + BaseGame.randgenerator.Next(60) / 10f, 12 + BaseGame.randgenerator.Next(60) / 10f) / 10f;

            // Turn applied once per Update, in radians, from 0 to 0.0049, with a random sign.
            curve = BaseGame.randgenerator.Next(50) / 10000f;
            if (BaseGame.randgenerator.Next(2) == 0)
            {
                curve *= -1;
            }

            sound = SoundManager.PlayTracked("VoideMeteor", Vector2.Zero, 1f);
            if (drawLayer == DrawLayer.BELOWGROUND) // if it's behind the ground, it's quieter
            {
                sound.Volume = .5f;
            }                 
        }

        public override void Update()
        {
            bool atWater = drawLayer == DrawLayer.BELOWGROUND; //draw layer is before ground == closer to water
            // Ten substeps per Update; below ground only odd i run, so the meteor moves half as
            // far and leaves half as many sprites.
            for (int i = 0; i < 10; i++)
            {
                if (!atWater || i % 2 != 0) //at water, skip half
                {
                    position += velocity;
                    // Trail sprites stop spawning once the head is more than 100 px below the
                    // camera's bottom edge.
                    if (position.Y < BaseGame.CameraWindowRect.Bottom + 100)
                    {
                        NewSprite sprite = null;
                        if (pool.Count > 0)
                        {
                            sprite = pool[pool.Count - 1];
                            pool.Remove(sprite);
                        }
                        else
                        {
                            sprite = new NewSprite("Particles", "sparkle_ore_0", 2);
                        }

                        sprite.SetAnimation("Particles", "sparkle_ore", false, true, (5 + BaseGame.randgenerator.Next(10)));
                        sprite.Color = Color.White * (.5f + (BaseGame.randgenerator.Next(50) / 100f));
                        if (drawLayer == DrawLayer.BELOWGROUND)
                        {
                            sprite.Color *= .75f;
                        }

                        Vector2 moveTo = position;
                        // Scatters each sprite up to 11 px (below ground) or 23 px from the head,
                        // in a random direction.
                        moveTo += VectorMath.Move(MathHelper.ToRadians(BaseGame.randgenerator.Next(360)), BaseGame.randgenerator.Next(atWater ? 12 : 24));
                        sprite.SetPosition(moveTo);

                        sprites.Add(sprite);
                    }
                }
            }

            // Rebuilds velocity at the same length with its angle turned by curve, so the path
            // bends while the speed is kept.
            velocity = VectorMath.Move(VectorMath.AngleBetween(Vector2.Zero, velocity) + curve, velocity.Length());

            // Walks backwards so RemoveAt does not shift entries that are still to be visited.
            for (int i = sprites.Count - 1; i >= 0; i -= 1)
            {
                sprites[i].Update(sprites[i].drawPosition,null);
                if (sprites[i].AnimationEnded())
                {
                    pool.Add(sprites[i]);
                    sprites.RemoveAt(i);
                }
            }

            Location.Location = position.ToPoint() + new Point(0, 128);  // 128 fixes us height in NodeManager

            GameStatePlayGame.AddExtraDrawObject(this);
            sound.Position = position;
        }

        public override void Draw(BaseGame game)
        {
            foreach (NewSprite sprite in sprites)
            {
                sprite.Draw();
            }
        }

        /// <summary>
        /// Reports itself as on screen wherever it is.
        /// </summary>
        public override bool IsOnScreen()
        {
            return true;
        }

        internal override string GetObjectInfo()
        {
            return "Voide Meteor";
        }


        internal override bool HasSecondThing()
        {
            return false;
        }     

    }
}
