/*
 * Emitter whose particles appear on a circle around its location and travel toward the centre. It
 * keeps the base class's lifespan, timing and cleanup in Update and replaces only how particles
 * are placed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MonoProtoFramework
{
    public class ParticleEmitterInward : ParticleEmitter
    {
        protected float radius;

        /// <summary>
        /// The default 13 by 13 source rect sends drawing down the source-rect path.
        /// InitialiseLocation is not called, so LastFrameLocation starts at zero.
        /// </summary>
        public ParticleEmitterInward(Vector2 loc, float decayrate, int life, int freq, int angle, int angle_variation, float radius)
            : base()
        {

            location = loc;
            this.decayrate = decayrate;
            emitter_lifespan = life;
            this.angle = angle;
            this.angle_variation = angle_variation;
            this.radius = radius;
            this.frequency = freq;

            sourcerect = new Rectangle(128, 128, 13, 13);
        }

        public ParticleEmitterInward(Vector2 loc, float decayrate, int life, int freq, int angle, int angle_variation, float radius, Rectangle source)
            : base()
        {

            location = loc;
            this.decayrate = decayrate;
            emitter_lifespan = life;
            this.angle = angle;
            this.angle_variation = angle_variation;
            this.radius = radius;
            this.frequency = freq;
            this.sourcerect = source;
        }

        protected override void  ParticleCreationUpdate()
        {
            for (int i = 0; i < frequency; i++)
            {
                // create a new particle and initialise it

                Vector2 pos = VectorMath.GetPositionOnCircle(location, angle + BaseGame.randgenerator.Next(-angle_variation, angle_variation), radius);
                // Velocity is twice the offset from the spawn point back to location, so particles
                // that spawn farther out move faster; a spawn point 50 units out gives a velocity
                // of length 100.
                Vector2 direction = (location - pos) * 2f;
                particles.Add(new Particle(pos, direction, emitterColor, 0.0166667f, -1, true));
            }
        }
    }
}
