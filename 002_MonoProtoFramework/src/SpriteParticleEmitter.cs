using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
	/// <summary>
	/// An emitter whose particles are sprites, each one picked at random from a list of expanded
	/// sprite indices and drawn at twice its size; particles fade out over their life.
	/// </summary>
	public class SpriteParticleEmitter : ParticleEmitter
	{
		private readonly List<int> sprites;

		public SpriteParticleEmitter(Vector2 loc, Vector2 dir, float decayrate, int life, int angle, int angle_variation, int particlelife, List<int> sprites, int speed = 200, bool waittillalldead = true)
			: base(loc, dir, decayrate, life, angle, angle_variation, particlelife, Color.White, speed, waittillalldead, true)
		{
			this.sprites = sprites;
		}

		protected override void ParticleCreationUpdate()
		{
			for (int i = 0; i < frequency; i++)
			{
				int sprite = sprites[BaseGame.randgenerator.Next(sprites.Count)];
				Particle nextp = new Particle(location, VectorMath.GetVectorForAngleInDegreesAndLength(speed, angle + BaseGame.randgenerator.Next(-angle_variation, angle_variation)), emitterColor, decayrate, particle_lifespan, true, sprite);
				nextp.SetSize(BaseGame.allSprites.GetExpandedSprite(sprite).sourcerect.Size * new Point(2));
				particles.Add(nextp);
			}
		}
	}
}
