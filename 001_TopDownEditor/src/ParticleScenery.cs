/*
 * Wraps a fake particle as dynamic scenery that updates and draws it each frame. The scenery marks
 * itself dead once the particle finishes, and it always reports layer 0.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ParticleScenery : DynamicScenery
    {
        FakeParticle particle;
        public ParticleScenery(FakeParticle particle)
        {
            this.particle = particle;
        }

        internal override void Update()
        {
            particle.Update();

            if (particle.Finished)
            {
                Dead = true;
            }
        }
        public override int GetLayer()
        {
            return 0;
        }
        internal override void Draw(BaseGame game)
        {
            particle.Draw(game);
        }
    }
}
