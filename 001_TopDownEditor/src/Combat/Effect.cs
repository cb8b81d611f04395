using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
	// In-game combat particle effects
	class Effect : IDraw
	{
		#region Const

		// Folder path for sprites
		private const string SpriteGroup = "Combat/Effects";

		#endregion

		// Static initialize for pooling default ParticleEffect objects
		static Effect()
		{
			// All three lists are reused every frame; DrawObjects returns this same list, so
			// callers must not keep it across frames.
			iDraws = new List<IDraw>(16);
			// Initialize default ParticleEffect object pool with space for 16
			pool = new List<Effect>(16);
			// Initialize default CombatParticle object pool with space for 32
			particlePool = new List<CombatParticle>(32);
		}

		// Gets objects currently on the particle effect manager
		internal static List<IDraw> DrawObjects()
		{
			// Clear the default Objects
			iDraws.Clear();

			// Add ParticleEffects
			foreach (Effect effect in pool)
			{
				if (effect.alive)
				{
					iDraws.Add(effect);
				}
			}
			// Add Combat Particles
			foreach (CombatParticle p in particlePool)
            {
				// Particles stay in the draw list while still falling or bouncing, not just while
				// Alive.
				if (p.AliveOrDraw)
                {
					iDraws.Add(p);
                }
            }

			return iDraws;
		}

		// Update combat particle effects
		internal static void Update()
		{
			// Every pooled effect is visited; UpdateEffect returns at once for dead ones.
			foreach (Effect e in pool)
			{
				e.UpdateEffect();
			}
			foreach (CombatParticle p in particlePool)
			{
				p.Update();
			}
		}

		// Stop drawing any combat particle effects
		public static void ClearAll()
		{
			// Effects and particles stay in their pools; they are only marked unused for reuse.
			foreach (Effect e in pool)
			{
				e.Stop();
			}
			foreach (CombatParticle cp in particlePool)
            {
				cp.StopAndRemove();
            }
		}

		#region Properties

		// NewSprite of the particle
		public NewSprite Sprite { get; private set; }

		#endregion

		#region Variables

		// Stored list of all combat particle sprites used in battle
		private static List<Effect> pool;
		// Stored list of all CombatParticle effects used in battle
		private static List<CombatParticle> particlePool;

		// List of IDraw objects to draw for current game state
		private static List<IDraw> iDraws;
		// Position of effect
		public Vector2 Position;

		// Is this effect currently being used and drawn?
		bool alive;
		// Should this effect be removed when the animation ends?
		bool killOnAnimationEnd;
		int frames;
		int frameDelay;

		// Draw layer
		DrawLayer layer;

		#endregion

		// Get an unused ParticleEffect and make it alive or create a new one
		private static Effect GetFromPool()
		{
			Effect pe = null;

			// Linear scan; the pool only grows, so the first dead effect is reused and a new one
			// is added only when all are alive.
			foreach (Effect e in pool)
			{
				if (!e.alive)
				{
					pe = e; break;
				}
			}

			if (pe == null)
			{
				pe = new Effect();
				pool.Add(pe);
			}

			return pe;
		}

		// Gets a CombatParticle effect from the pool
		private static CombatParticle GetParticleFromPool()
        {
			CombatParticle cp = null;
			foreach (CombatParticle p in particlePool)
            {
				// A particle is reusable only once both Alive and draw are false.
				if (!p.AliveOrDraw)
                {
					cp = p;
					break;
                }
            }
			if (cp == null)
            {
				cp = new CombatParticle();
				particlePool.Add(cp);
            }
			return cp;
        }

		// Start a Combat ParticleEffect that has been pooled
		internal static Effect StartEffect(string animation, Vector2 position, NewSprite.Origins origin = NewSprite.Origins.BottomCenter,
		SpriteEffects spriteEffect = SpriteEffects.None, int frameDelay = 0, DrawLayer layer = DrawLayer.FLYING, bool killOnAnimationEnd = true,
		bool loop = false, Color? color = null, int? frameLength = null)
		{
			// Get a new ParticleEffect
			Effect pe = GetFromPool();
			// Initialize the ParticleEffect
			pe.Init(animation, position, origin: origin, spriteEffect: spriteEffect, frameDelay: frameDelay, layer: layer, killOnAnimationEnd: killOnAnimationEnd,
					loop: loop, color: color != null ? (Color)color : Color.White, overrideFrameLength: frameLength);
			// Return this ParticleEffect
			return pe;
		}

		// Starts a combat particle effect that will fall to the ground
		internal static CombatParticle Particle(Character owner, Vector2 offset, string spriteGroup, string spriteName, int sliceCountX, int sliceCountY, int sliceX, int sliceY)
        {
			// Get new CombatParticle from the pool
			CombatParticle cp = GetParticleFromPool();
			// The bounce sound argument is not passed here, so particles started this way never
			// play a sound.
			cp.Init(owner, offset, spriteGroup, spriteName, sliceCountX, sliceCountY, sliceX, sliceY);
			// Return this CombatParticle effect
			return cp;

		}

		// Constructor
		public Effect()
		{
			// Set the NewSprite
			Sprite = new NewSprite(2f);
		}

		// Pooled initialization
		private void Init(string animation, Vector2 position, NewSprite.Origins origin, SpriteEffects spriteEffect, int frameDelay, DrawLayer layer, bool killOnAnimationEnd, bool loop, Color color, int? overrideFrameLength)
		{
			// Set this effect to active
			alive = true;
			// Set the position of the NewSprite
			Position = position;
			this.frameDelay = frameDelay;
			this.layer = layer;
			this.killOnAnimationEnd = killOnAnimationEnd;
			// Frames = 0
			frames = 0;
			// Set the animation
			Sprite.SetAnimation(SpriteGroup, animation, loop: loop);
			// Sprite origins
			Sprite.SetOrigin(origin);
			// See if the effect should be flipped
			Sprite.SpriteEffect = spriteEffect;
			// Set sprite position
			Sprite.SetPosition(position);
			// Color
			Sprite.Color = color;
			// A null frameLength clears any override left from an earlier use of this pooled
			// sprite.
			Sprite.Animation.OverrideFrameLength = overrideFrameLength;
		}

		/// <summary>
		/// This overload resets timing and position only, keeping the previous animation and sprite
		/// settings.
		/// </summary>
		private void Init(Vector2 position, int frameDelay)
		{
			// Set this effect to active
			alive = true;
			// Set the position of the NewSprite
			Position = position;
			this.frameDelay = frameDelay;
			// Frames = 0
			frames = 0;
		}

		// Stop this particle effect (return to the pool)
		public void Stop()
		{
			alive = false;
		}

		// Update the NewSprite
		public void UpdateEffect()
		{
			// If this effect isn't alive
			if (!alive) { return; }

			// Stop updating on framedelay
			if (frameDelay > 0)
			{
				// While delayed, the sprite does not advance and IsOnScreen is false, so the
				// effect is listed but not shown.
				frameDelay = frameDelay - 1;
				return;
			}

			// Update the Sprite
			Sprite.Update(Position);

			// Kill this effect when its animation ends
			if (killOnAnimationEnd && Sprite.AnimationEnded())
			{
				// With killOnAnimationEnd false, looping or finished effects stay alive until Stop
				// or Kill.
				alive = false;
			}

			frames = frames + 1;
		}

		public void Kill()
		{
			alive = false;
		}

		// No palette swap
		PaletteSwapInstance IDraw.PaletteSwapInstance()
		{
			return null;
		}

		public int GetAddress()
		{
			return 0;
		}

		// Maximum height for drawing
		public int GetMaxHeight()
		{
			return 0;
		}

		// Layer to draw
		public int GetLayer()
		{
			return (int)layer;
		}

		public void Draw(BaseGame game)
		{
			// Draw the effect
			Sprite.Draw();
		}

		// Determine if this combat particle effect should be drawn anywhere on screen currently
		public bool IsOnScreen()
		{
			// Only draw effects after framedelay
			return frameDelay == 0;
		}

		public void DrawPartial(BaseGame game, int mistHeight) { }

		// A particle which will bounce when it lands on the ground
		public class CombatParticle : IDraw
        {
			// Sprite of this falling combat particle
			NewSprite sprite;
			// Angle of travel
			float angle;
			// Speed of travel
			float velocity;
			float height;
			float verticalVelocity;
			Vector2 position;
			// Draw this combat particle until fully out of view
			bool draw;
			public bool Alive { get; private set; }
			// Determines if sprite should still be updated and drawn
			public bool AliveOrDraw { get { return Alive || draw; } }
			// Bounce and move sound path if not null
			string bounceSound;

			public CombatParticle()
            {
				sprite = new NewSprite(2f);
            }

			public void StopAndRemove()
            {
				Alive = false;
				draw = false;
            }

			public void Init(Character owner, Vector2 offset, string spriteGroup, string spriteName, int sliceCountX, int sliceCountY, int sliceX, int sliceY, string bounceSound = null)
            {
				Alive = true;
				draw = true;
				if (owner != null)
				{
					// Each slice column is offset 8 pixels from -16, so sliceX 0..4 spreads from
					// -16 to +16 around the owner.
					position = owner.Position + new Vector2(-16 + (sliceX * 8), 0) + offset;
				}
				else
                {
					position = new Vector2(-16 + (sliceX * 8), 0) + offset;
                }
				
				this.bounceSound = bounceSound;
				sprite.SetSprite(spriteGroup, spriteName);
				sprite.Rotation = 0f;
				sprite.Slice(sliceCountX, sliceCountY);
				sprite.CurrentSliceX = sliceX;
				sprite.CurrentSliceY = sliceY;
				sprite.SetOrigin(new Vector2(8f, 8f));

				// Generate an angle of travel
				angle = MathHelper.ToRadians(BaseGame.randgenerator.Next(360));
				// Random speed of travel
				velocity = 1f + BaseGame.randgenerator.Next(120) / 50f;
				// Height off the ground depends on falling slice index
				height = (6 - sliceY) * 5;

				// Initial upward speed is 2.0 to 9.9.
				verticalVelocity = 2f + BaseGame.randgenerator.Next(80) / 10f;
            }

			public void Update()
            {
				if (Alive)
                {
					// Gravity of 0.25 per update; e.g. starting at 4, the particle rises for 16
					// updates before falling.
					verticalVelocity -= 0.25f;
					height += verticalVelocity;

					if (height <= 0)
					{
						// Each bounce keeps 70% of vertical speed upward and 75% of horizontal
						// speed; a bounce below 0.5 ends movement.
						verticalVelocity *= -0.7f;
						velocity *= 0.75f;

						if (verticalVelocity < 0.5f)
						{
							verticalVelocity = 0;
							velocity = 0;

							// Alive becomes false but draw stays true, so the resting particle
							// keeps being drawn and holds its pool slot until StopAndRemove.
							Alive = false;
						}
						else if (bounceSound != null && BaseGame.randgenerator.Next(2) == 0)
                        {
							// About half the bounces play the sound, quieter as horizontal speed
							// decays.
							SoundManager.PlaySound(bounceSound, volume: velocity * 0.5f, pitch: BaseGame.randgenerator.Next(50) / 100f);
                        }
					}

					// Vertical travel is halved for the top-down perspective.
					position += VectorMath.Move(angle, velocity) * new Vector2(1f, 0.5f);

					sprite.Update(position + new Vector2(0, -height));
				}
            }

			public void Draw(BaseGame game)
            {
				// First draw shadow
				if (height > 1)
                {
					sprite.SetPosition(position);
					sprite.Color = Color.Black * 0.25f;
					sprite.Draw();
				}

				// Draw sprite offset by current height
				sprite.SetPosition(position + new Vector2(0, -height));
				sprite.Color = Color.White;
				sprite.Draw();
            }

			public void DrawPartial(BaseGame game, int mistHeight) { }

			public int GetAddress()
            {
				return 0;
            }

			public int GetLayer()
            {
				return 1;
            }

			public int GetMaxHeight()
            {
				// Sort depth uses ground Y plus height.
				return (int)(position.Y + height);
            }

			public bool IsOnScreen()
            {
				return true;
            }

			public PaletteSwapInstance PaletteSwapInstance() { return null; }
        }
	}
}
