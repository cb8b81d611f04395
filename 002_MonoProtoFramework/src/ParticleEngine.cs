/*
 * Holds the game's particles in two layers, regular and overlay, each with its own emitters and
 * standalone particles, and drives them once per frame. Update advances every emitter and particle
 * and removes those that report they are finished. Draw and DrawOverlay render the two layers
 * separately, so the caller can draw them at different points in its frame. Emitters own their
 * particles, so removing an emitter drops its particles with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace MonoProtoFramework
{
    public class ParticleEngine
    {
        /// <summary>
        /// Standalone particles not tied to any emitter. Draw renders them after the regular
        /// emitters.
        /// </summary>
        List<Particle> particles;
        List<ParticleEmitter> emitters;
        List<Particle> overlayparticles;
        List<ParticleEmitter> overlayemitters;

        bool EditParticlesMode = false;
        ParticleEmitter particlestoedit;
        public List<ParticleEmitter> Emitters{get{return emitters;}}

        public ParticleEngine()
        {
            particles = new List<Particle>();
            emitters = new List<ParticleEmitter>();
            overlayparticles = new List<Particle>();
            overlayemitters = new List<ParticleEmitter>();
        }

        /// <summary>
        /// Sets the flag that makes Update call UpdateEditMode every frame, and stores a fresh
        /// default emitter.
        /// </summary>
        public void SetParticleEditMode()
        {
            EditParticlesMode = true;
            particlestoedit = new ParticleEmitter();

        }

        /// <summary>
        /// Adds 10,000 standalone particles at random points in a 700-unit square starting at
        /// (200,200). Each gets a random velocity between about -700 and 700 on each axis.
        /// </summary>
        public void AddParticles()
        {
            for (int i = 0; i < 10000; i++)
                particles.Add(new Particle(new Vector2(200 + BaseGame.randgenerator.Next(700), 200 + BaseGame.randgenerator.Next(700)),
                    new Vector2(BaseGame.randgenerator.Next(-700, 700), BaseGame.randgenerator.Next(-700, 700)), Color.White, 0.0166667f, -1, false));
        }

        public void AddParticle(Particle particle)
        {
            particles.Add(particle);
        }
        public void AddOverlayParticle(Particle particle)
        {
            overlayparticles.Add(particle);
        }
        /// <summary>
        /// Builds an endless emitter (lifespan -1) at a random position, aimed at angle 180 with
        /// variation 180 and a decay of 2.0. The constructor's emitterRate default of 0 makes it
        /// emit one particle every frame.
        /// </summary>
        public void AddEmitter()
        {
            ParticleEmitter emitter = new ParticleEmitter(new Vector2(200 + BaseGame.randgenerator.Next(700), 200 + BaseGame.randgenerator.Next(700)),
                    new Vector2(200 + BaseGame.randgenerator.Next(700), 200 + BaseGame.randgenerator.Next(700)), 2.0f, -1, 180, 180,
                    -1, Color.White);
            emitters.Add(emitter);
        }
        public void AddOverlayEmitter()
        {
            ParticleEmitter emitter = new ParticleEmitter(new Vector2(200 + BaseGame.randgenerator.Next(700), 200 + BaseGame.randgenerator.Next(700)),
                    new Vector2(200 + BaseGame.randgenerator.Next(700), 200 + BaseGame.randgenerator.Next(700)), 2.0f, -1, 180, 180,
                    -1, Color.White);
            overlayemitters.Add(emitter);
        }
        public void AddOverlayEmitter(ParticleEmitter emitter)
        {
            overlayemitters.Add(emitter);
        }
        public void RemoveEmitter(ParticleEmitter emitter)
        {
            if (emitters.Contains(emitter))
            {
                emitters.Remove(emitter);
            }
        }
        public void RemoveOverlayEmitter(ParticleEmitter emitter)
        {
            if (overlayemitters.Contains(emitter))
            {
                overlayemitters.Remove(emitter);
            }
        }

        public void AddEmitter(ParticleEmitter emitter)
        {
            emitters.Add(emitter);
        }

        /// <summary>
        /// Empties only the regular emitter list, taking their particles with it. Standalone
        /// particles, overlay emitters and overlay particles remain.
        /// </summary>
        public void ClearAllParticles()
        {
            emitters.Clear();
        }

        #region Particle Count

        /// <summary>
        /// Sums the standalone particles and the particles owned by regular and overlay emitters.
        /// Standalone overlay particles are not included.
        /// </summary>
        public int ParticleCount()
        {
            int count = particles.Count; // count all the stand alone particles.
            
            //count all the particles from the emitters
            for (int i = 0; i < emitters.Count; i++)
                count += emitters[i].ParticleCount;

            //count all the particles from the overlay emitters
            for (int i = 0; i < overlayemitters.Count; i++)
                count += overlayemitters[i].ParticleCount;

            return count;
        }
        #endregion

        /// <summary>
        /// Each list is walked backwards so RemoveAt does not skip the next item. An emitter or
        /// particle whose Update returns true is removed.
        /// </summary>
        public void Update(GameTime gametime)
        {
            // update all the emitters
            if (emitters.Count != 0)
            {
                for (int i = emitters.Count - 1; i >= 0; i--)
                {
                    if (emitters[i].Update(gametime) == true)
                        emitters.RemoveAt(i);
                }
            }
            // update all the overlay emitters
            if (overlayemitters.Count != 0)
            {
                for (int i = overlayemitters.Count - 1; i >= 0; i--)
                {
                    if (overlayemitters[i].Update(gametime) == true)
                        overlayemitters.RemoveAt(i);
                }
            }

            // update all the particles
            if (particles.Count != 0)
            {
                for (int i = particles.Count - 1; i >= 0; i--)
                {
                    if (particles[i].Update(gametime) == true)
                        particles.RemoveAt(i);
                }
            }

            // update all the overlay particles
            if (overlayparticles.Count != 0)
            {
                for (int i = overlayparticles.Count - 1; i >= 0; i--)
                {
                    if (overlayparticles[i].Update(gametime) == true)
                        overlayparticles.RemoveAt(i);
                }
            }

            if (EditParticlesMode)
                UpdateEditMode();

        }

        void UpdateEditMode()
        {

        }

        /// <summary>
        /// With useState, the sprite batch is switched to additive blending for this layer, and
        /// SetSpriteBatchState(null, false) is called afterwards. Without it, whatever state the
        /// caller set applies.
        /// </summary>
        public void Draw(BaseGame game, bool useState)
        {
            if(useState)
                game.SetSpriteBatchState(BlendState.Additive, true);
            for (int i = 0; i < emitters.Count; i++)
            {
                emitters[i].Draw(game);
            }
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Draw(game);
            }
            if(useState)
                game.SetSpriteBatchState(null, false);
        }

        /// <summary>
        /// Draws the overlay layer without touching the sprite batch state, so blending and drawing
        /// order relative to Draw are left to the caller.
        /// </summary>
        public void DrawOverlay(BaseGame game)
        {
            for (int i = 0; i < overlayemitters.Count; i++)
            {
                overlayemitters[i].Draw(game);
            }
            for (int i = 0; i < overlayparticles.Count; i++)
            {
                overlayparticles[i].Draw(game);
            }
        }
    }
}
