/*
 * Manages short-lived visual particles through a static pool. Create reuses the first dead
 * particle or appends a new one, the static Update advances every pooled particle once per call,
 * and DrawObjects gathers the live ones for drawing. Each particle moves by its velocity, damps
 * it, drifts toward negative Y and dies once it leaves the inflated camera rectangle. Ash types
 * also cycle frames, shrink and follow the weather wind. Dead particles stay in the pool, which
 * never shrinks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
    class Particle : IDraw
    {
        /// <summary>
        /// Holds every particle ever created, alive or dead; Create recycles dead entries.
        /// </summary>
        private static List<Particle> pool;
        /// <summary>
        /// One list reused by DrawObjects, whose contents are replaced on every call, so a caller
        /// should not keep it across calls.
        /// </summary>
        private static List<IDraw> iDraws;

        private Types type;
        private NewSprite sprite;
        private Vector2 position;
        private Vector2 velocity;
        private Boolean alive;
        private float damping;
        private float windInfluence;
        private float scaleOffset;
        private int frames;
        private int randomiser;

        private DrawLayer layer;

        static Particle()
        {
            iDraws = new List<IDraw>(16);
            pool = new List<Particle>(256);
        }

        internal static List<IDraw> DrawObjects()
        {
            Particle.iDraws.Clear();
            foreach (Particle thing in Particle.pool)
            {
                if (thing.alive)
                    Particle.iDraws.Add(thing);
            }
            return Particle.iDraws;
        }

        internal static void Update()
        {
            foreach (Particle b in Particle.pool)
            {
                b.UpdateEffect();
            }
        }

        /// <summary>
        /// A linear scan takes the first dead particle. When all are alive, a new one is allocated
        /// and appended, so the pool grows to the peak number alive at once.
        /// </summary>
        internal static Particle Create(Vector2 position, Vector2 velocity, Types type)
        {
            Particle b = null;
            foreach (Particle thing in Particle.pool)
            {
                if (!thing.alive)
                {
                    b = thing;
                    break;
                }
            }
            if (b == null)
            {
                b = new Particle();
                Particle.pool.Add(b);
            }
            // The damping multiplier is always 1 here, so ExplosionFire damping is 0.99.
            b.Init(position, velocity, 1f, type);
            return b;
        }

        public Particle()
        {
            this.sprite = new NewSprite(2f);
        }

        /// <summary>
        /// Every field and sprite setting is reset because the object may be a recycled particle
        /// still carrying the previous type's state.
        /// </summary>
        private void Init(Vector2 position, Vector2 velocity, float dampingMultiplier, Types type)
        {
            this.alive = true;
            this.frames = 0;
            this.randomiser = 0;
            this.position = position;
            this.velocity = velocity;
            
            sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
            sprite.SetPosition(position);
            sprite.Rotation = 0f;
            sprite.SetScale(new Vector2(2f, 2f));
            sprite.Slice(1, 1);
            sprite.CurrentSliceX = 0;
            sprite.CurrentSliceY = 0;
            this.windInfluence = 0f;
            this.scaleOffset = 0f;
            this.layer = DrawLayer.PLAYER;

            this.type = type;
            switch (type)
            {
                case Types.ExplosionFire:
                    this.damping = 0.99f * dampingMultiplier;
                    sprite.SetSprite("Combat/Effects", "fire", false);
                    // Rotation is a random 0 to 359 degrees, drawn at a quarter of the usual
                    // scale.
                    sprite.Rotation = MathHelper.ToRadians(BaseGame.randgenerator.Next(360));
                    sprite.SetScale(new Vector2(0.25f, 0.25f));
                    break;
                case Types.BlueAsh:
                    damping = 1f;
                    // The randomiser (0 to 5) offsets the starting column of the 6 by 3 sheet,
                    // while the row picked below (0 to 2) stays fixed.
                    this.randomiser = BaseGame.randgenerator.Next(6);
                    sprite.SetSprite("Combat/Effects", "ash", false);
                    sprite.Slice(6, 3);
                    // Next(50) gives 0 to 49, so scaleOffset ranges from 0 down to -0.98 and
                    // windInfluence from 0.05 to 0.099.
                    this.scaleOffset = (BaseGame.randgenerator.Next(50) / -50f);
                    sprite.CurrentSliceY = BaseGame.randgenerator.Next(3);
                    this.windInfluence = 0.05f + (BaseGame.randgenerator.Next(50) / 1000f);
                    break;
                case Types.RedAsh:
                    damping = 1f;
                    this.randomiser = BaseGame.randgenerator.Next(6);
                    sprite.SetSprite("Combat/Effects", "redash", false);
                    sprite.Slice(6, 3);
                    this.scaleOffset = (BaseGame.randgenerator.Next(50) / -50f);
                    sprite.CurrentSliceY = BaseGame.randgenerator.Next(3);
                    this.windInfluence = 0.05f + (BaseGame.randgenerator.Next(50) / 1000f);
                    break;
                // HarvesterSouls, PortalBit and any other type draw as a single pixel whose
                // velocity halves each frame.
                default:
                    this.damping = 0.5f;
                    sprite.SetSprite("Pixel", "Pixel", false);
                    sprite.Rotation = 0f;
                    break;
            }
        }

        /// <summary>
        /// Marks the particle dead, so it drops out of DrawObjects and the next Create may reuse
        /// it.
        /// </summary>
        public void Stop()
        {
            alive = false;
        }

        public void UpdateEffect()
        {
            if (alive)
            {
                this.position += this.velocity;
                this.velocity *= this.damping;

                switch (type)
                {
                    case Types.BlueAsh:
                    case Types.RedAsh:
                        // The column advances one step every 10 frames from the random start and
                        // wraps at 6; for example, randomiser 4 at frame 25 gives (int)(2.5 + 4) %
                        // 6 = 0.
                        this.sprite.CurrentSliceX = ((int)((this.frames * 0.1f) + this.randomiser) % 6);
                        
                        // Scale falls by 0.003 per frame from 1 plus the offset, doubled for
                        // drawing. An offset of -0.5 reaches zero at frame 167, and an offset of 0
                        // at frame 334.
                        float f = 1f - (frames * 0.003f) + scaleOffset;
                        sprite.SetScale(new Vector2(f * 2f));

                        if (f <= 0)
                            alive = false;
                        break;
                }

                // Wind weaker than 0.25 in either direction is replaced by +0.25, so calm and
                // light negative wind both push toward positive X.
                float windForce = GameStatePlayGame.Weather.WindValue;
                if (windForce > -0.25f && windForce < 0.25f)
                    windForce = 0.25f;

                // Only ash sets windInfluence. Wind adds force times influence to X velocity each
                // frame, capped at plus or minus abs(force*40*influence); for example, 0.25 and
                // 0.05 add 0.0125 per frame, up to 0.5.
                if (this.windInfluence != 0f)
                    this.velocity.X = MathHelper.Clamp(this.velocity.X + windForce * windInfluence, -Math.Abs(windForce * 40f * windInfluence), Math.Abs(windForce * 40f * windInfluence));

                // Y velocity drops by 0.01 per frame, but never below -1.
                this.velocity.Y = Math.Max(this.velocity.Y - 0.01f, -1f);

                Rectangle cameraRect = BaseGame.CameraWindowRect;
                // The camera rectangle grows by 64 on each side, so particles die only once they
                // are that far outside the view.
                cameraRect.Inflate(64, 64);
                if (!cameraRect.Contains(position))
                    alive = false;

                this.sprite.Update(this.position, null);
                frames++;
            }
        }
        
        /// <summary>
        /// These IDraw members return fixed values, and the layer is always PLAYER as set in Init.
        /// </summary>
        PaletteSwapInstance IDraw.PaletteSwapInstance()
        {
            return null;
        }

        public int GetAddress()
        {
            return 0;
        }

        public int GetMaxHeight()
        {
            return 0;
        }

        public int GetLayer()
        {
            return (int)layer;
        }

        public void Draw(BaseGame game)
        {
            this.sprite.Draw(null, null, null, null, null, false);
        }

        /// <summary>
        /// Reports only the alive flag; the camera bounds test is done in UpdateEffect.
        /// </summary>
        public bool IsOnScreen()
        {
            return alive;
        }

        public void DrawPartial(BaseGame game, int mistHeight)
        {
        }

        public enum Types
        {
            BlueAsh,
            RedAsh,
            ExplosionFire,
            HarvesterSouls,
            PortalBit
        }
    }
}
