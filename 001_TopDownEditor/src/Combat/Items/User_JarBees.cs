/*
 * Jar lobbed at the opponent location that releases eight bees when it lands. For 1200 frames
 * (DurationSeconds × 60) the bees circle the node, and each frame the character there has its
 * block broken and is feared. Afterwards the bees fly toward (640, −256) while the buzz fades, and
 * the item deactivates once every bee is above Y −128. The buzz replays every 90 update frames at
 * the current volume.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using TopDownEditor;

namespace TopDownEditor.Combat.Items
{
    class User_JarBees : Item
    {
        const int DurationSeconds = 20;

        int beeFrames;
        float volume;

        Bee[] bees;

        public User_JarBees() :
            base(CombatItems.UserBeeJar, 128, 8, false, GroundTypes.Ground, ThrowTypes.Lob, CombatWeaponTypes.None, CollisionZones.Middle)
        {
            ForcedLocation = Locations.Opponent;

            bees = new Bee[8];
            for (int i = 0; i < bees.Length; i++)
            {
                bees[i] = new Bee(i);
            }
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false) { }

        /// <summary>
        /// Only the bee timer is reset here; volume is restored in ReachDestination when the jar
        /// breaks.
        /// </summary>
        protected override void ResetForPool()
        {
            beeFrames = 0;
        }

        protected override void ReachDestination()
        {
            volume = 1;

            SoundManager.PlaySound("Combat_Potion_Smash", 1);
            SoundManager.PlaySound("Combat_Bees", 1, 0, true);

            foreach (Bee bee in bees)
            {
                bee.Spawn(Position);
            }
        }

        protected override void Update()
        {
            // The jar itself is drawn only until it lands.
            DrawPickupableObject = !ReachedDestination;

            if (ReachedDestination)
            {
                if (beeFrames < 60 * DurationSeconds)
                {
                    beeFrames++;

                    for (int i = 0; i < bees.Length; i++)
                    {
                        // Bees are spread 45 degrees apart and the whole ring turns 0.1 radians
                        // per frame. The cosine term uses randomiser, which draws a fresh factor
                        // on every read, so the vertical swing jitters from frame to frame. The
                        // result is scaled to a 96-unit radius.
                        float a = MathHelper.ToRadians(i / (float)bees.Length * 360);
                        a += Frames * 0.1f;
                        Vector2 offSet = new Vector2((float)Math.Sin(a), (float)Math.Cos(a * bees[i].randomiser));
                        offSet *= 96;

                        bees[i].Update(Node.BasePosition + offSet, 1);
                    }

                    Node.GetCharacterAtNode()?.BreakBlock();
                    Node.GetCharacterAtNode()?.Fear(5);
                }
                else
                {
                    // The buzz loses 0.05 volume per frame, reaching silence 20 frames after the
                    // bees start leaving.
                    volume = Math.Max(0, volume - 0.05f);

                    bool allOffScreen = true;

                    foreach (Bee bee in bees)
                    {
                        // Leaving bees steer with a fifth of the normal steering factor.
                        bee.Update(new Vector2(640, -256), 0.2f);

                        if (bee.Position.Y > -128)
                        {
                            allOffScreen = false;
                        }
                    }

                    if (allOffScreen)
                    {
                        Deactivate();
                    }
                }

                if (BaseGame.UpdateFrames % 90 == 0)
                {
                    SoundManager.PlaySound("Combat_Bees", volume, 0, true);
                }
            }
        }

        public override void AdditionalDrawObjects(List<IDraw> iDraws)
        {
            foreach (Bee bee in bees)
            {
                iDraws.Add(bee.Sprite);
            }
        }

        private class Bee
        {
            public SpriteIDraw Sprite { get; private set; }

            Vector2 velocity;
            Vector2 position;
            int randomiserOffset;

            public Vector2 Position
            {
                get {
                    return position;
                }
            }

            /// <summary>
            /// Each read returns 1 + 0.2 × a random integer from 0 to 9, giving a value from 1.0 to
            /// 2.8.
            /// </summary>
            public float randomiser
            {
                get {
                    return 1 + BaseGame.randgenerator.Next(10) * 0.2f;
                }
            }

            public Bee(int i)
            {
                Sprite = new SpriteIDraw();
                Sprite.sprite.SetAnimation("Combat/Items", i % 2 == 0 ? "bee_a" : "bee_b", true);
                randomiserOffset = i * 123 % 19;
            }

            public void Update(Vector2 target, float velocityMultiplier)
            {
                Sprite.layer = DrawLayer.PLAYER;
                Sprite.sprite.SetOrigin(new Vector2(25, 40));

                // Steering goes through the bee's own velocity, with the multiplier scaling the
                // 0.1 factor; the sprite is flipped while the bee moves left.
                position = VectorMath.VelocityMove(position, target, ref velocity, 0.1f * velocityMultiplier);
                Sprite.sprite.Update(position);
                Sprite.sprite.SpriteEffect = velocity.X < 0 ? Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally : Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
            }

            /// <summary>
            /// Spawning zeroes the velocity, so a reused bee starts from rest at the jar.
            /// </summary>
            public void Spawn(Vector2 position)
            {
                velocity = Vector2.Zero;
                this.position = position;
                Sprite.sprite.Update(position);
            }
        }
    }
}
