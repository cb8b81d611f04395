/*
 * Spawns, moves and draws a set of particles from one point, and can save its settings to an XML
 * file or load them from one. Each Update call counts down the emitter's lifespan and measures how
 * far the emitter moved since the last call. It emits a batch of particles when the frame counter
 * reaches EmitterRate, then updates the particles and drops those that died or left the window.
 * Update returns true once the emitter has finished, which tells the caller to discard it. Derived
 * emitters override ParticleCreationUpdate to place particles differently while keeping the same
 * timing and cleanup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using System.Xml;
using System.IO;

namespace MonoProtoFramework
{
    public class ParticleEmitter
    {
        /// <summary>
        /// Tint passed to new particles. Only the Color constructor changes it from white, so
        /// loaded emitters and the other constructors stay white.
        /// </summary>
        protected Color emitterColor = Color.White;
        /// <summary>
        /// Size applied to each particle made by the base ParticleCreationUpdate. The overrides in
        /// the inward and spline emitters do not apply it.
        /// </summary>
        public Point particleSize = new Point(4);

        protected Vector2 location;
        /// <summary>
        /// Position at the previous Update. Its difference from location becomes LocationDelta,
        /// which drags particles along when KeepParticlesRelativeToLocation is set.
        /// </summary>
        Vector2 LastFrameLocation;
        Vector2 LocationDelta;

        protected Vector2 direction;

        /// <summary>
        /// When true, a spent emitter stays alive until its last particle dies. When false it
        /// finishes as soon as its lifespan reaches zero.
        /// </summary>
        protected bool waittilldead;

        protected float decayrate;
        /// <summary>
        /// Frames left to emit. -1 means endless, a positive value is decremented once per Update,
        /// and 0 stops emission and lets the emitter finish.
        /// </summary>
        protected int emitter_lifespan;
        protected int particle_lifespan;
        protected int speed;
        protected int angle;
        protected int angle_variation;
        /// <summary>
        /// Number of particles created per emission.
        /// </summary>
        protected int frequency;
        /// <summary>
        /// When set, particles are removed once they leave the window rectangle from (0,0) to
        /// GameWindowWidth by GameWindowHeight.
        /// </summary>
        public bool DoBoundsCheck;
        /// <summary>
        /// When set, every live particle is shifted by the emitter's movement each frame, so the
        /// cloud travels with the emitter instead of being left behind.
        /// </summary>
        public bool KeepParticlesRelativeToLocation;

        /// <summary>
        /// Region used to draw particles. A Height of zero makes Draw fall back to each particle's
        /// default draw.
        /// </summary>
        protected Rectangle sourcerect;

        protected List<Particle> particles = new List<Particle>(); /// holds all particles that this emitter has created, including any that might be dead when this emitter is.
        public Vector2 Location
        {
            get { return location; }
            set { location = value; }
        }
        /// <summary>
        /// Vector2 is a struct, so Location returns a copy and Location.X cannot be assigned. These
        /// properties write one axis of the stored field directly.
        /// </summary>
        public float LocationX
        {
            get { return location.X; }
            set { location.X = value; }
        }
        public float LocationY
        {
            get { return location.Y; }
            set { location.Y = value; }
        }
        public float DecayRate
        {
            get { return decayrate; }
            set { decayrate = value; }
        }
        public int Lifespan
        {
            get { return emitter_lifespan; }
            set { emitter_lifespan = value; }
        }
        public int ParticleLifespan
        {
            get { return particle_lifespan; }
            set { particle_lifespan = value; }
        }
        public int Speed
        {
            get { return speed; }
            set { speed = value; }
        }
        public int Angle
        {
            get { return angle; }
            set { angle = value; }
        }
        public int AngleVariation
        {
            get { return angle_variation; }
            set { angle_variation = value; }
        }
        public int Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }

        public bool AlphaOut { get; set; }


        #region Respawn functions
        /// <summary>
        /// Number of frames skipped between emissions, compared with EmitterFrameCount in Update.
        /// Particles are emitted once every EmitterRate + 1 frames: with 1 the counter goes 0, then
        /// 1, so emission happens every second frame, and with 0 it happens every frame.
        /// </summary>
        internal int EmitterRate = 1;
        int EmitterFrameCount;
        public int ParticleCount { get { return particles.Count; } }
        #endregion
        /// <summary>
        /// Texture index handed to Particle.Draw together with sourcerect. It has no effect while
        /// sourcerect.Height is zero.
        /// </summary>
        public int textureIdx = 14;
        #region Debug
        bool ShowDebugInfo = false;
        /// <summary>
        /// Turning on registers five named counters with the debug manager and makes Update push
        /// fresh values to them each frame. Turning off only stops those updates and leaves the
        /// counters registered.
        /// </summary>
        public void ToggleDebugInfo(bool on)
        {
            if (on)
            {
                ShowDebugInfo = true;
                BaseGame.debugmanager.InitCounter("Particle Count", "Particles:{0}", ParticleCount);
                BaseGame.debugmanager.InitCounter("Decay Rate", "Decay Rate:{0}", decayrate);
                BaseGame.debugmanager.InitCounter("Lifespan", "Lifespan:{0}", emitter_lifespan);
                BaseGame.debugmanager.InitCounter("Frequency", "Frequency:{0}", frequency);
                BaseGame.debugmanager.InitCounter("Speed", "Speed:{0}", speed);
            }
            else
                ShowDebugInfo = false;
        }
        #endregion

        /// <summary>
        /// Written as the Version attribute on save. A file with a lower version still loads, with
        /// only a console warning.
        /// </summary>
        static int CURRENT_EMITTER_VERSION = 1;
        /// <summary>
        /// Folder that both LoadEmitter and SaveEmitter join with the given name plus ".xml".
        /// </summary>
        static string CentralEmitterDirectory = "D:\\Perforce\\Workspace\\DevStation-PC\\Emitters\\";
        #region Constructors

        /// <summary>
        /// Leaves every numeric setting at zero, so a frequency of 0 emits nothing. A lifespan of 0
        /// with waittilldead false makes the first Update report the emitter finished, so callers
        /// such as LoadEmitter and derived classes fill in the fields afterwards.
        /// </summary>
        public ParticleEmitter(bool alphaout = false)
        {
            AlphaOut = alphaout;
        }
        /// <summary>
        /// emitterRate defaults to 0 here, overriding the field's initial 1, so emitters built this
        /// way emit every frame. The source rect has zero size, which sends Draw down the default
        /// particle path.
        /// </summary>
        public ParticleEmitter(Vector2 loc, Vector2 dir, float decayrate, int life, int angle, int angle_variation, int particlelife, Color emitterCol, int speed = 200, bool waittillalldead = true, bool alphaout = false, int emitterRate = 0)
        {
            direction = dir;
            this.speed = speed;
            this.decayrate = decayrate;
            this.emitter_lifespan = life;
            this.particle_lifespan = particlelife;
            this.angle = angle;
            this.angle_variation = angle_variation;
            this.waittilldead = waittillalldead;
            this.frequency = 1;
            AlphaOut = alphaout;
            EmitterRate = emitterRate;
            emitterColor = emitterCol;
            
            sourcerect = new Rectangle(128, 128, 0, 0);
            InitialiseLocation(loc);
        }

        /// <summary>
        /// Unlike the Color overload, this keeps EmitterRate at 1 and the colour white, and draws
        /// with the given source rect.
        /// </summary>
        public ParticleEmitter(Vector2 loc, Vector2 dir, float decayrate, int emitterlife, int angle, int angle_variation, int particlelife, Rectangle source_rect, int speed = 200, bool waittillalldead = true, bool alphaout = false)
        {
            InitialiseLocation(loc);
            direction = dir;
            this.speed = speed;
            this.decayrate = decayrate;
            this.emitter_lifespan = emitterlife;
            this.particle_lifespan = particlelife;
            this.angle = angle;
            this.angle_variation = angle_variation;
            this.waittilldead = waittillalldead;
            this.frequency = 1;
            AlphaOut = alphaout;
            sourcerect = source_rect;
        }

        #endregion

        #region Save / Load Emitter Functions
        /// <summary>
        /// Returns null when the file is absent. Each Emitter element overwrites the same fields,
        /// so with several the last one wins. Location, colour, particle size, EmitterRate and
        /// radius are not stored and keep their defaults. A missing attribute makes the matching
        /// Parse call throw, because GetAttribute returns null.
        /// </summary>
        public static ParticleEmitter LoadEmitter(string name)
        {
            ParticleEmitter emitter = new ParticleEmitter(false);
            string myRootDocumentPath = CentralEmitterDirectory + name + ".xml";
            if (System.IO.File.Exists(myRootDocumentPath) == false)
                return null;

            using (XmlTextReader reader = new XmlTextReader(myRootDocumentPath))
            {
                // With no resolver, external resources referenced by the document, such as a DTD,
                // are not fetched.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name.Equals("Emitter"))
                        {
                            if (int.Parse(reader.GetAttribute("Version")) < CURRENT_EMITTER_VERSION)
                            {
                                System.Console.WriteLine("Emitter found with less than current version of file format: " + myRootDocumentPath);
                            }
                            // Floats use BaseGame.parsingCulture to match SaveEmitter, while ints
                            // are parsed with the default culture.
                            emitter.direction = new Vector2(float.Parse(reader.GetAttribute("DirectionX"), BaseGame.parsingCulture), float.Parse(reader.GetAttribute("DirectionY"), BaseGame.parsingCulture));
                            emitter.decayrate = float.Parse(reader.GetAttribute("DecayRate"), BaseGame.parsingCulture);
                            emitter.waittilldead = bool.Parse(reader.GetAttribute("WaitTillDead"));
                            emitter.AlphaOut = bool.Parse(reader.GetAttribute("AlphaOut"));
                            emitter.DoBoundsCheck = bool.Parse(reader.GetAttribute("DoBoundsCheck"));
                            emitter.KeepParticlesRelativeToLocation = bool.Parse(reader.GetAttribute("KeepRelativeToLocation"));
                            emitter.emitter_lifespan = int.Parse(reader.GetAttribute("Lifespan"));
                            emitter.particle_lifespan = int.Parse(reader.GetAttribute("PLifespan"));
                            emitter.speed = int.Parse(reader.GetAttribute("Speed"));
                            emitter.angle = int.Parse(reader.GetAttribute("Angle"));
                            emitter.angle_variation = int.Parse(reader.GetAttribute("AngleVariation"));
                            emitter.frequency = int.Parse(reader.GetAttribute("Frequency"));
                            emitter.sourcerect = new Rectangle(int.Parse(reader.GetAttribute("SourceX")), int.Parse(reader.GetAttribute("SourceY")),
                                int.Parse(reader.GetAttribute("SourceWidth")), int.Parse(reader.GetAttribute("SourceHeight")));
                        }
                    }
                }
            }
            return emitter;
        }

        /// <summary>
        /// Creates or overwrites name.xml as UTF-16 text holding one Emitter element, with the same
        /// attribute names LoadEmitter reads. Bools are written as True or False, which bool.Parse
        /// accepts on the way back.
        /// </summary>
        public void SaveEmitter(string name)
        {
            using (XmlTextWriter textWriter = new XmlTextWriter(CentralEmitterDirectory + name + ".xml", Encoding.Unicode))
            {
                textWriter.WriteStartDocument();
                textWriter.WriteWhitespace("\r\n");
                textWriter.WriteStartElement("Emitter");

                textWriter.WriteStartAttribute("Version"); textWriter.WriteString(CURRENT_EMITTER_VERSION.ToString()); textWriter.WriteEndAttribute();

                // Floats are written and read back with BaseGame.parsingCulture, so a round trip
                // uses the same decimal separator.
                textWriter.WriteStartAttribute("DirectionX"); textWriter.WriteString(direction.X.ToString(BaseGame.parsingCulture)); textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("DirectionY"); textWriter.WriteString(direction.Y.ToString(BaseGame.parsingCulture)); textWriter.WriteEndAttribute();

                textWriter.WriteStartAttribute("DecayRate"); textWriter.WriteString(decayrate.ToString(BaseGame.parsingCulture)); textWriter.WriteEndAttribute();

                textWriter.WriteStartAttribute("SourceX"); textWriter.WriteString(sourcerect.X.ToString()); textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("SourceY"); textWriter.WriteString(sourcerect.Y.ToString()); textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("SourceWidth"); textWriter.WriteString(sourcerect.Width.ToString()); textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("SourceHeight"); textWriter.WriteString(sourcerect.Height.ToString()); textWriter.WriteEndAttribute();

                textWriter.WriteStartAttribute("WaitTillDead"); textWriter.WriteString(waittilldead.ToString()); textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("AlphaOut"); textWriter.WriteString(AlphaOut.ToString()); textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("DoBoundsCheck"); textWriter.WriteString(DoBoundsCheck.ToString()); textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("KeepRelativeToLocation"); textWriter.WriteString(KeepParticlesRelativeToLocation.ToString()); textWriter.WriteEndAttribute();

                textWriter.WriteStartAttribute("Lifespan"); textWriter.WriteString(emitter_lifespan.ToString()); textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("PLifespan"); textWriter.WriteString(particle_lifespan.ToString()); textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("Speed"); textWriter.WriteString(speed.ToString()); textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("Angle"); textWriter.WriteString(angle.ToString()); textWriter.WriteEndAttribute();
                textWriter.WriteStartAttribute("AngleVariation"); textWriter.WriteString(angle_variation.ToString()); textWriter.WriteEndAttribute();

                textWriter.WriteStartAttribute("Frequency"); textWriter.WriteString(frequency.ToString()); textWriter.WriteEndAttribute();
                textWriter.WriteWhitespace("\r\n");
                textWriter.WriteEndElement();
                textWriter.WriteEndDocument();
            }
        }
        #endregion

        /// <summary>
        /// Setting LastFrameLocation to the same point means the first LocationDelta only reflects
        /// moves made after construction.
        /// </summary>
        private void InitialiseLocation(Vector2 loc)
        {
            this.location = loc;
            LastFrameLocation = loc;
            LocationDelta = Vector2.Zero;
        }

        /// <summary>
        /// -1 means particles spawn exactly at location. Any other value spreads spawn points
        /// within that distance of it in ParticleCreationUpdate.
        /// </summary>
        int Radius = -1;
        public void SetRadius(int inRadius)
        {
            Radius = inRadius;
        }
        /// <summary>
        /// Setting a non-zero Height switches Draw to the source-rect overload.
        /// </summary>
        public void SetSourceRect(int x, int y, int width, int height)
        {
            sourcerect.X = x;
            sourcerect.Y = y;
            sourcerect.Width = width;
            sourcerect.Height = height;
        }

        /// <summary>
        /// Applies the same finish test as Update without changing any state. Endless or
        /// still-counting emitters are alive, and a spent one is dead unless it is still waiting on
        /// live particles.
        /// </summary>
        public bool IsDead()
        {
            if (emitter_lifespan == -1)
                return false;
            if (emitter_lifespan > 0)
                return false;
            if (this.waittilldead == false || particles.Count == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Returns true, doing nothing else, when the lifespan is spent and the emitter is not
        /// waiting on particles; the caller should then drop it. Otherwise it runs one frame of
        /// emission and particle updates and returns false.
        /// </summary>
        public bool Update(GameTime gametime)
        {
            if (emitter_lifespan != -1)
            {
                // The decrement happens before the emission check. A lifespan of 3 therefore reads
                // 2, 1, 0 on the next three calls, at most two of those calls emit, and the fourth
                // call can finish the emitter.
                if (emitter_lifespan > 0)
                {
                    emitter_lifespan--;
                }
                else if (this.waittilldead == false || particles.Count == 0)
                {
                    return true;
                }
            }
            // Computed before particles are updated, so UpdateParticles can shift them by this
            // frame's movement.
            LocationDelta = location - LastFrameLocation;
            LastFrameLocation = location;

            // see if we should create a particle
            if (this.emitter_lifespan != 0 && EmitterRate == EmitterFrameCount)
            {
                // The counter counts up to EmitterRate and is reset on the emitting frame instead
                // of being incremented. A negative EmitterRate is never reached, so nothing is
                // emitted.
                EmitterFrameCount = 0;
                ParticleCreationUpdate();
            }
            else
                EmitterFrameCount++;

            // update existing particles
            UpdateParticles(gametime);

            #region Debug Info
            if (ShowDebugInfo)
            {
                BaseGame.debugmanager.UpdateCounter("Particle Count", ParticleCount);
                BaseGame.debugmanager.UpdateCounter("Decay Rate", decayrate);
                BaseGame.debugmanager.UpdateCounter("Lifespan", emitter_lifespan);
                BaseGame.debugmanager.UpdateCounter("Frequency", frequency);
                BaseGame.debugmanager.UpdateCounter("Speed", speed);
            }
            #endregion
            return false;
        }

        /// <summary>
        /// Base placement creates frequency particles per call. Each starts at location, or at a
        /// random point within Radius of it, and moves at speed along angle plus a random offset
        /// bounded by angle_variation.
        /// </summary>
        protected virtual void ParticleCreationUpdate() // this function allows derived emitters to create particles how they like.
        {

            for (int i = 0; i < frequency; i++)
            {
                // create a new particle and initialise it
                Vector2 pos = new Vector2(location.X, location.Y);
                if (Radius != -1)
                {
                    // Draws a random angle and a random distance from the shared BaseGame
                    // generator.
                    pos = VectorMath.GetPositionOnCircle(location, BaseGame.randgenerator.Next(360), BaseGame.randgenerator.Next(Radius));
                }
                Particle nextp = new Particle(pos, VectorMath.GetVectorForAngleInDegreesAndLength(speed, angle + BaseGame.randgenerator.Next(-angle_variation, angle_variation)), emitterColor, decayrate, particle_lifespan, true);
                nextp.SetSize(particleSize);
                particles.Add(nextp);
            }
        }
        #region Update Particles
        /// <summary>
        /// Walks the list backwards so RemoveAt does not shift particles that have not been visited
        /// yet. The movement shift comes first, then the bounds check, so a particle carried
        /// off-screen by the emitter is removed that same frame before its own Update runs. A
        /// particle whose Update returns true is removed as dead.
        /// </summary>
        void UpdateParticles(GameTime gametime)
        {
            if (particles.Count == 0)
                return;
            // update all the particles
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                if (KeepParticlesRelativeToLocation && LocationDelta.Equals(Vector2.Zero) == false)
                {
                    particles[i].location.X += LocationDelta.X;
                    particles[i].location.Y += LocationDelta.Y;
                }
                if (DoBoundsCheck)
                {
                    if (particles[i].location.X < 0 || particles[i].location.Y < 0 || particles[i].location.X > BaseGame.GameWindowWidth || particles[i].location.Y > BaseGame.GameWindowHeight)
                    {
                        particles.RemoveAt(i);
                        continue;
                    }
                }
                if (particles[i].Update(gametime) == true)
                    particles.RemoveAt(i);
            }
        }
        #endregion

        /// <summary>
        /// Draws in list order, so particles created later are drawn over earlier ones.
        /// </summary>
        public virtual void Draw(BaseGame game)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                if (sourcerect.Height != 0)
                    particles[i].Draw(game, sourcerect, textureIdx);
                else
                    particles[i].Draw(game);
            }
        }
    }

    
}
