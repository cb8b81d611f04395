/*
 * Emitter variant that gives each new particle the four shared points p0 to p3, along with the
 * emitter's location and a direction whose X is randomly jittered.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MonoProtoFramework
{
    public class SplineParticleEmitter : ParticleEmitter
    {
        public Vector2 p0 = new Vector2(10, 10);
        public Vector2 p1 = new Vector2(100, 50);
        public Vector2 p2 = new Vector2(253, 5);
        public Vector2 p3 = new Vector2(500, 200);

        /// <summary>
        /// Starts from the blank base emitter, so Frequency and Lifespan must be set before use.
        /// With both at zero nothing is emitted and the first Update reports the emitter finished.
        /// </summary>
        public SplineParticleEmitter()
            : base()
        {
         
        }


        protected override void ParticleCreationUpdate()
        {
            for (int i = 0; i < frequency; i++)
            {
                // create a new particle and initialise it
                particles.Add(new Particle(location, new Vector2(direction.X + BaseGame.randgenerator.Next(-5, 5), direction.Y), p0, p1, p2, p3, true));
            }
        }
    }
}
