/*
 * Animates the water on the current map and drives its looping ambient sounds. It does this with
 * pooled particles for river currents, lake glints, waterfall streaks, waterfall mist and
 * free-standing ripples. NewMap must run first for a map: it builds one particle list per river,
 * lake and waterfall, and later dictionary lookups by polygon rely on those keys. Each frame,
 * EarlyUpdate clears the sprite lists that other code refills. Update then picks a shader colour
 * mode, sorts each water polygon into a distance mode, sets sound volumes and pan, spawns
 * particles every tenth frame, advances them and returns finished ones to the pool. The Draw
 * methods read the distance table that Update built in that frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using TopDownEditor;

namespace TopDownEditor.Weather
{
    public class WaterFlow
    {
        /// <summary>
        /// Rebuilt on every Update call, with one entry per river, lake and waterfall once the real
        /// pass runs. Rivers get only Off or UpdateAndDraw, while lakes and waterfalls can also get
        /// Update. The table is empty during fast-forward and on maps without rivers and lakes.
        /// </summary>
        public Dictionary<Polygon, WaterDistanceModes> WaterSourcesOnScreen { get; private set; }
        private const int LAKE_INFLATE = 768;
        private const int RIVER_INFLATE = 128;
        /// <summary>
        /// Mist particles for waterfalls, kept apart from the per-polygon lists; each still carries
        /// its waterfall as Polygon so its distance mode can be looked up.
        /// </summary>
        private List<FlowParticle> liveFogParticles;
        /// <summary>
        /// Finished particles waiting for reuse; GetParticle takes from the end, and every Begin
        /// method resets the state that the chosen mode reads.
        /// </summary>
        private List<FlowParticle> pool;
        /// <summary>
        /// Scratch list of particles that finished during one pass; they are removed only after
        /// iteration, so indices in the lists being walked do not shift mid-loop.
        /// </summary>
        private List<FlowParticle> transfer;
        /// <summary>
        /// Ripples are tied to no polygon and are advanced on every call whatever the distance
        /// table says; they are skipped only during fast-forward.
        /// </summary>
        private List<FlowParticle> liveRippleParticles;
        /// <summary>
        /// One list per river, lake and waterfall of the current map, keyed by polygon and created
        /// by NewMap.
        /// </summary>
        private Dictionary<Polygon, List<FlowParticle>> liveParticles;
        /// <summary>
        /// Filled by other code through AddAdditionalSparkleSprite and AddUnderwaterSprite, and
        /// cleared each frame by EarlyUpdate.
        /// </summary>
        private List<NewSprite> additionalSparkleSprites;
        private List<NewSprite> underwaterSprites;
        /// <summary>
        /// Offsets from the camera window centre for each sound category, averaged in UpdateSounds
        /// to get stereo pan; nearer points are added several times so they weigh more.
        /// </summary>
        private List<Vector2> lakeNodes;
        private List<Vector2> riverNodes;
        private List<Vector2> waterfallNodes;
        private List<Vector2> bigWaterfallNodes;
        /// <summary>
        /// Smoothed pan values that persist between frames so the pan drifts instead of jumping;
        /// riverPan serves both the stream and river sounds.
        /// </summary>
        private float lakePan;
        private float riverPan;
        private float waterfallPan;
        private float bigWaterfallPan;
        /// <summary>
        /// Counts UpdateRivers passes that get past the early return; spawning in the real pass
        /// happens when it is a multiple of ten. NewMap resets it to 0.
        /// </summary>
        private int frames;
        /// <summary>
        /// Counts fast-forward passes; Update keeps fast-forwarding until it reaches 240, and it is
        /// set straight to 240 on maps without lakes.
        /// </summary>
        private int lakesOnlyFastForward;
        /// <summary>
        /// Counts AddParticle calls; waterfall mist is spawned only on even counts.
        /// </summary>
        private int addParticlesCount;
        /// <summary>
        /// River with the greatest Length(), or null when the map has none; its particles decide
        /// when the fast-forward may stop.
        /// </summary>
        private Polygon longestRiver;
        private bool firstLoopComplete;
        private TopDownMap currentMap;
        /// <summary>
        /// Looping sound instances, created only when their volume first rises above zero and
        /// recreated if disposed.
        /// </summary>
        private SoundEffectInstance soundStream;
        private SoundEffectInstance soundRiver;
        private SoundEffectInstance soundLake;
        private SoundEffectInstance soundFallsBig;
        private SoundEffectInstance soundFallsSmall;
        /// <summary>
        /// Pops the last pooled particle so the list does not shift, or allocates a new one when
        /// the pool is empty; the caller must call a Begin method before use.
        /// </summary>
        private FlowParticle GetParticle()
        {
            FlowParticle result;
            if (pool.Count > 0)
            {
                result = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
            else
            {
                result = new FlowParticle();
            }
            return result;
        }
        /// <summary>
        /// Capacities are only starting sizes; every list grows as needed.
        /// </summary>
        public WaterFlow()
        {
            this.liveParticles = new Dictionary<Polygon, List<FlowParticle>>(16);
            this.pool = new List<FlowParticle>(256);
            this.transfer = new List<FlowParticle>(8);
            this.liveFogParticles = new List<FlowParticle>(128);
            this.liveRippleParticles = new List<FlowParticle>(32);
            this.WaterSourcesOnScreen = new Dictionary<Polygon, WaterDistanceModes>(16);
            this.lakeNodes = new List<Vector2>(8);
            this.riverNodes = new List<Vector2>(8);
            this.waterfallNodes = new List<Vector2>(8);
            this.bigWaterfallNodes = new List<Vector2>(8);
            this.underwaterSprites = new List<NewSprite>(8);
            this.additionalSparkleSprites = new List<NewSprite>(64);
        }
        /// <summary>
        /// Does nothing when the map is unchanged, so live particles survive repeated calls.
        /// Otherwise every live particle goes back to the pool and fresh lists are made for each
        /// polygon. Dictionary.Add throws if one polygon appears twice across Rivers, Lakes and
        /// Waterfalls.
        /// </summary>
        public void NewMap()
        {
            if (GameStatePlayGame.currentMap == this.currentMap)
            {
                return;
            }
            this.currentMap = GameStatePlayGame.currentMap;
            foreach (KeyValuePair<Polygon, List<FlowParticle>> entry in this.liveParticles)
            {
                this.pool.AddRange(entry.Value);
            }
            this.liveParticles.Clear();
            foreach (Polygon river in this.currentMap.Rivers)
            {
                this.liveParticles.Add(river, new List<FlowParticle>(256));
            }
            foreach (Polygon lake in this.currentMap.Lakes)
            {
                this.liveParticles.Add(lake, new List<FlowParticle>(256));
            }
            foreach (Polygon waterfall in this.currentMap.Waterfalls)
            {
                this.liveParticles.Add(waterfall, new List<FlowParticle>(256));
            }
            this.pool.AddRange(this.liveFogParticles);
            this.liveFogParticles.Clear();
            this.pool.AddRange(this.liveRippleParticles);
            this.liveRippleParticles.Clear();
            this.longestRiver = null;
            // A strictly greater length is needed to replace the pick, so on a tie the first river
            // listed is kept.
            foreach (Polygon river in this.currentMap.Rivers)
            {
                if (this.longestRiver == null || this.longestRiver.Length() < river.Length())
                {
                    this.longestRiver = river;
                }
            }
            // Clearing these two flags makes the next Update fast-forward the new map again.
            this.firstLoopComplete = false;
            this.lakesOnlyFastForward = 0;
            this.frames = 0;
            this.WaterSourcesOnScreen.Clear();
        }
        public void AddUnderwaterSprite(NewSprite sprite)
        {
            this.underwaterSprites.Add(sprite);
        }
        /// <summary>
        /// Fast-forwarding spawns one particle at the start of every river and nothing else, since
        /// lakes, waterfalls and mist do not move in fast-forward. The real pass indexes
        /// WaterSourcesOnScreen, so UpdateRivers must already have filled it in the same call.
        /// </summary>
        private void AddParticle(bool fastForwarding)
        {
            foreach (Polygon river in GameStatePlayGame.currentMap.Rivers)
            {
                // For rivers, at least Update means UpdateAndDraw, so off-screen rivers get no new
                // particles.
                if (fastForwarding || this.WaterSourcesOnScreen[river] >= WaterDistanceModes.Update)
                {
                    FlowParticle particle = this.GetParticle();
                    particle.BeginRiver(river);
                    this.liveParticles[river].Add(particle);
                }
            }
            if (!fastForwarding)
            {
                Rectangle cameraWindowRect = BaseGame.CameraWindowRect;
                cameraWindowRect.Inflate(768, 768);
                foreach (Polygon waterfall in GameStatePlayGame.currentMap.Waterfalls)
                {
                    if (cameraWindowRect.Intersects(waterfall.Bounds))
                    {
                        // Spawns at least one streak, and more for wider falls: a width of 200
                        // gives 2.5, so i runs 0, 1, 2 and three streaks are made, while a width
                        // of 40 gives one.
                        for (int i = 0; i < Math.Max(1f, waterfall.Bounds.Width / 80f); i++)
                        {
                            FlowParticle fallParticle = this.GetParticle();
                            fallParticle.BeginWaterfall(waterfall);
                            this.liveParticles[waterfall].Add(fallParticle);
                        }
                        // Both branches of the condition give 2, so mist spawns on every second
                        // call whatever the width.
                        if (this.addParticlesCount % ((waterfall.Bounds.Width < 64) ? 2 : 2) == 0)
                        {
                            // A width of 250 gives 2.5, so three mist particles are made; a width
                            // of 50 gives 0.5, so one is made; a width of 0 gives none.
                            for (int j = 0; j < waterfall.Bounds.Width / 100f; j++)
                            {
                                FlowParticle fogParticle = this.GetParticle();
                                fogParticle.BeginWaterfallFog(waterfall);
                                this.liveFogParticles.Add(fogParticle);
                            }
                        }
                    }
                }
                foreach (Polygon lake in GameStatePlayGame.currentMap.Lakes)
                {
                    if (cameraWindowRect.Intersects(lake.Bounds))
                    {
                        // Integer division by 150 on each side: a 900 by 600 lake gives 6 times 4,
                        // which is 24 particles. A 400 by 300 lake gives 2 times 1, which the
                        // floor raises to 3.
                        int particleCount = lake.Bounds.Width / 150;
                        particleCount *= lake.Bounds.Height / 150;
                        if (particleCount < 3)
                        {
                            particleCount = 3;
                        }
                        for (int k = 0; k < particleCount; k++)
                        {
                            FlowParticle lakeParticle = this.GetParticle();
                            // Lake particles get a 1.2 scale in the WOEMARSH region and 1
                            // everywhere else.
                            float scale = (GameStatePlayGame.IsCurrentRegion(RegionRep.WOEMARSH)) ? 1.2f : 1f;
                            lakeParticle.BeginLake(lake, scale);
                            this.liveParticles[lake].Add(lakeParticle);
                        }
                    }
                }
            }
            this.addParticlesCount++;
        }
        /// <summary>
        /// The ripple does not depend on any water polygon. It is advanced by every UpdateRivers
        /// pass that gets past the early return, except during fast-forward.
        /// </summary>
        public void AddRipple(Vector2 pos, float scale = 1f, float speedScale = 1f)
        {
            FlowParticle particle = this.GetParticle();
            particle.BeginRipple(pos, scale, speedScale);
            this.liveRippleParticles.Add(particle);
        }
        /// <summary>
        /// Must run before other code adds underwater or sparkle sprites for the frame; otherwise
        /// the lists keep the previous frame's sprites.
        /// </summary>
        public void EarlyUpdate()
        {
            this.underwaterSprites.Clear();
            this.additionalSparkleSprites.Clear();
        }
        public void Update()
        {
            // Cleared here so the fast-forward passes below see an empty table; they never read
            // it, because every lookup is guarded by the fastForward flag.
            this.WaterSourcesOnScreen.Clear();
            // Chooses the water shader's colourMode with a fixed priority: the TIRNANOGID map
            // gives 1, then the WOEMARSH region gives 3, then active combat gives 2, and otherwise
            // 0.
            if (GameStatePlayGame.GetCurrentMapID() == GameStatePlayGame.TIRNANOGID)
            {
                Renderer.EffectWater.Parameters["colourMode"].SetValue(1f);
            }
            else
            {
                if (GameStatePlayGame.IsCurrentRegion(RegionRep.WOEMARSH))
                {
                    Renderer.EffectWater.Parameters["colourMode"].SetValue(3f);
                }
                else
                {
                    if (GameStatePlayGame.combat.Active)
                    {
                        Renderer.EffectWater.Parameters["colourMode"].SetValue(2f);
                    }
                    else
                    {
                        Renderer.EffectWater.Parameters["colourMode"].SetValue(0f);
                    }
                }
            }
            // With no rivers and no lakes, the on-screen table stays empty. Every draw method then
            // returns at once, and UpdateSounds is called with all volumes 0 to stop any playing
            // water sound.
            if (GameStatePlayGame.currentMap.Rivers.Count == 0 && GameStatePlayGame.currentMap.Lakes.Count == 0)
            {
                this.UpdateSounds(0f, 0f, 0f, 0f, 0f);
                return;
            }
            // Without rivers no particle can set firstLoopComplete, so the flag is set here to let
            // the loop end.
            if (GameStatePlayGame.currentMap.Rivers.Count == 0)
            {
                this.firstLoopComplete = true;
            }
            // Without lakes the 240-pass minimum is skipped by starting the counter at its limit.
            if (GameStatePlayGame.currentMap.Lakes.Count == 0)
            {
                this.lakesOnlyFastForward = 240;
            }
            // Runs right after NewMap until a slow particle has travelled the whole longest river
            // and at least 240 passes are done. Once both hold, the loop is skipped on later
            // frames until NewMap resets them. During these passes every volume stays 0, so any
            // existing water sound instance is stopped.
            while (!this.firstLoopComplete || this.lakesOnlyFastForward < 240)
            {
                this.UpdateRivers(true);
                this.lakesOnlyFastForward++;
            }
            BaseGame.profilingAssistance.REPORT_TIMING(ReportSection._4____DRAW_MAP, ReportSection._7_3____FAST_FORWARD_WATER_DEPTH_MAP);
            // The real pass: it classifies polygons, sets sounds and advances particles by one
            // frame.
            this.UpdateRivers(false);
            BaseGame.profilingAssistance.REPORT_TIMING(ReportSection._4____DRAW_MAP, ReportSection._7_4____REAL_WATER_DEPTH_MAP);
        }
        /// <summary>
        /// True if any source is to be drawn; DrawFog needs this because mist particles are not
        /// filtered per polygon.
        /// </summary>
        private bool AnyWaterSourcesOnScreen()
        {
            foreach (KeyValuePair<Polygon, WaterDistanceModes> entry in this.WaterSourcesOnScreen)
            {
                if (entry.Value == WaterDistanceModes.UpdateAndDraw)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Relies on the enum order Off &lt; Update &lt; UpdateAndDraw, so this matches both
        /// updating modes.
        /// </summary>
        private bool AnyWaterSourcesToUpdate()
        {
            foreach (KeyValuePair<Polygon, WaterDistanceModes> entry in this.WaterSourcesOnScreen)
            {
                if (entry.Value >= WaterDistanceModes.Update)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// In a real pass (fastForward false) it classifies every polygon, gathers sound volumes
        /// and pan nodes, and then animates. In fast-forward it skips that first half and moves
        /// only river particles, at ten times the speed.
        /// </summary>
        private void UpdateRivers(bool fastForward)
        {
            float streamVolume = 0f;
            float riverVolume = 0f;
            float lakeVolume = 0f;
            float fallsSmallVolume = 0f;
            float fallsBigVolume = 0f;
            // Stays 0 when the method returns early; otherwise it is set to the number of drawn
            // sources at the end.
            Renderer.WaterSourcesDrawn = 0;
            this.lakeNodes.Clear();
            this.riverNodes.Clear();
            this.waterfallNodes.Clear();
            this.bigWaterfallNodes.Clear();
            // Sounds are gathered from polygons within 640 pixels of the camera window on each
            // side.
            Rectangle soundArea = BaseGame.CameraWindowRect;
            soundArea.Inflate(640, 640);
            if (!fastForward)
            {
                foreach (Polygon river in GameStatePlayGame.currentMap.Rivers)
                {
                    // Rivers are drawn when within 128 pixels of the camera window and are
                    // otherwise Off. They never get Update, so off-screen river particles freeze
                    // in place.
                    Rectangle bounds = river.Bounds;
                    bounds.Inflate(128, 128);
                    if (fastForward || BaseGame.CameraWindowRect.Intersects(bounds))
                    {
                        this.WaterSourcesOnScreen.Add(river, WaterDistanceModes.UpdateAndDraw);
                    }
                    else
                    {
                        this.WaterSourcesOnScreen.Add(river, WaterDistanceModes.Off);
                    }
                    // The node scan is skipped once both river sounds have reached full volume;
                    // the inner checks stop each one separately.
                    if (streamVolume < 1f && riverVolume < 1f && soundArea.Intersects(river.Bounds))
                    {
                        foreach (Polygon.Node node in river.Nodes)
                        {
                            if (streamVolume < 1f)
                            {
                                // Stream loudness peaks at node width 300 and is 0 from width 600
                                // up, because SmoothStep clamps its amount. A width of 150 gives
                                // 0.5, 300 gives 1 and 450 gives 0.5.
                                float streamFactor = (node.Width < 300f) ? MathHelper.SmoothStep(0f, 1f, node.Width / 300f) : (MathHelper.SmoothStep(1f, 0f, node.Width / 300f - 1f));
                                // The distance term is capped at 1 within 500 pixels of the camera
                                // midpoint, is 0.5 at 750 and is 0 at 1000. Beyond that it is
                                // negative, and Math.Max keeps the earlier value.
                                streamVolume = Math.Max(streamVolume, Math.Min(1f, (1000f - Vector2.Distance(BaseGame.camera.MidPoint, node.Position)) / 500f) * streamFactor);
                            }
                            if (riverVolume < 1f)
                            {
                                // River loudness is 0 below width 200, 0.5 at 300 and 1 at 400,
                                // and it keeps rising above that. A node of width 600 at distance
                                // 900 gives 0.2 times 2, which is 0.4; UpdateSounds clamps the
                                // final volume.
                                float riverFactor = (node.Width < 200f) ? 0f : ((node.Width - 200f) / 200f);
                                riverVolume = Math.Max(riverVolume, Math.Min(1f, (1000f - Vector2.Distance(BaseGame.camera.MidPoint, node.Position)) / 500f) * riverFactor);
                            }
                        }
                    }
                    if (soundArea.Intersects(river.Bounds))
                    {
                        Vector2 cameraCenter = BaseGame.CameraWindowRect.Center.ToVector2();
                        foreach (Polygon.Node node in river.Nodes)
                        {
                            // Gives 5 copies at distance 0, 3 at 1000 and 1 from 2000 on. The
                            // float bound makes the count round up, so a weight of 4.2 adds five
                            // copies.
                            float weight = Math.Max(1f, 5f - Vector2.Distance(node.Position, cameraCenter) / 500f);
                            Vector2 offset = node.Position - cameraCenter;
                            for (int i = 0; i < weight; i++)
                            {
                                this.riverNodes.Add(offset);
                            }
                        }
                    }
                }
                foreach (Polygon lake in GameStatePlayGame.currentMap.Lakes)
                {
                    Rectangle updateBounds = lake.Bounds;
                    updateBounds.Inflate(768, 768);
                    // A lake is drawn only when the camera window overlaps its bounds with no
                    // margin, is updated within 768 pixels and is Off beyond that.
                    if (fastForward || BaseGame.CameraWindowRect.Intersects(lake.Bounds))
                    {
                        this.WaterSourcesOnScreen.Add(lake, WaterDistanceModes.UpdateAndDraw);
                    }
                    else
                    {
                        if (BaseGame.CameraWindowRect.Intersects(updateBounds))
                        {
                            this.WaterSourcesOnScreen.Add(lake, WaterDistanceModes.Update);
                        }
                        else
                        {
                            this.WaterSourcesOnScreen.Add(lake, WaterDistanceModes.Off);
                        }
                    }
                    if (lakeVolume < 1f && soundArea.Intersects(lake.Bounds))
                    {
                        // Area over 700000, capped at 1: a 500 by 700 lake gives 0.5. The distance
                        // term then falls linearly to 0 at 1000 pixels, so a node 500 away gives
                        // 0.5 times that factor.
                        float sizeFactor = Math.Min(1f, (lake.Bounds.Width * lake.Bounds.Height) / 700000f);
                        foreach (Polygon.Node node in lake.Nodes)
                        {
                            lakeVolume = Math.Max(lakeVolume, Math.Min(1f, (1000f - Vector2.Distance(BaseGame.camera.MidPoint, node.Position)) / 1000f) * sizeFactor);
                        }
                    }
                    if (soundArea.Intersects(lake.Bounds))
                    {
                        // Each lake adds a single pan node at the centre of its bounds.
                        this.lakeNodes.Add(lake.Bounds.Center.ToVector2() - BaseGame.CameraWindowRect.Center.ToVector2());
                    }
                }
                foreach (Polygon waterfall in GameStatePlayGame.currentMap.Waterfalls)
                {
                    Rectangle updateBounds = waterfall.Bounds;
                    updateBounds.Inflate(768, 768);
                    Rectangle drawBounds = waterfall.Bounds;
                    drawBounds.Inflate(128, 128);
                    // Waterfalls are drawn within 128 pixels of the camera window, updated within
                    // 768 and Off beyond that.
                    if (fastForward || BaseGame.CameraWindowRect.Intersects(drawBounds))
                    {
                        this.WaterSourcesOnScreen.Add(waterfall, WaterDistanceModes.UpdateAndDraw);
                    }
                    else
                    {
                        if (BaseGame.CameraWindowRect.Intersects(updateBounds))
                        {
                            this.WaterSourcesOnScreen.Add(waterfall, WaterDistanceModes.Update);
                        }
                        else
                        {
                            this.WaterSourcesOnScreen.Add(waterfall, WaterDistanceModes.Off);
                        }
                    }
                    // Sound distance is measured from the middle of the fall's bottom edge.
                    Vector2 fallBase = new Vector2(waterfall.Bounds.Center.X, waterfall.Bounds.Bottom);
                    bool isSmall = false;
                    bool isBig = false;
                    // Uses the bounds widened by 768, so a fall is heard from farther away than a
                    // lake or river of the same size.
                    if (soundArea.Intersects(updateBounds))
                    {
                        int area = waterfall.Bounds.Width * waterfall.Bounds.Height;
                        // Falls under 6000 square pixels use the small sound: a 50 by 100 fall has
                        // area 5000, so its size factor is 1 and its volume falls linearly to 0 at
                        // 1000 pixels.
                        if (area < 6000)
                        {
                            if (fallsSmallVolume < 1f)
                            {
                                float sizeFactor = Math.Min(1f, area / 5000f);
                                fallsSmallVolume = Math.Max(fallsSmallVolume, MathHelper.Clamp((1000f - Vector2.Distance(BaseGame.camera.MidPoint, fallBase)) / 1000f * sizeFactor, 0f, 1f));
                            }
                            isSmall = true;
                        }
                        else
                        {
                            if (fallsBigVolume < 1f)
                            {
                                // The big-fall size factor is kept between 0.5 and 1, and the
                                // result is squared so loudness drops quickly. An area of 10000
                                // gives 0.5; at distance 750 this gives 0.5 times 0.5, which is
                                // 0.25, then 0.0625.
                                float sizeFactor = MathHelper.Clamp(area / 20000f, 0.5f, 1f);
                                float volume = MathHelper.Clamp((1500f - Vector2.Distance(BaseGame.camera.MidPoint, fallBase)) / 1500f, 0f, 1f) * sizeFactor;
                                volume *= volume;
                                fallsBigVolume = Math.Max(fallsBigVolume, volume);
                            }
                            isBig = true;
                        }
                        // Up to 10 copies, twice the river maximum, so a nearby fall pulls the pan
                        // harder.
                        float weight = Math.Max(1f, 10f - Vector2.Distance(waterfall.Bounds.Center.ToVector2(), BaseGame.CameraWindowRect.Center.ToVector2()) / 500f);
                        Vector2 offset = waterfall.Bounds.Center.ToVector2() - BaseGame.CameraWindowRect.Center.ToVector2();
                        for (int j = 0; j < weight; j++)
                        {
                            if (isSmall)
                            {
                                this.waterfallNodes.Add(offset);
                            }
                            if (isBig)
                            {
                                this.bigWaterfallNodes.Add(offset);
                            }
                        }
                    }
                }
            }
            // Runs before the early return so volumes and pan still update when no particles need
            // work.
            this.UpdateSounds(streamVolume, riverVolume, lakeVolume, fallsSmallVolume, fallsBigVolume);
            // With nothing in update range and no ripples, the particle work is skipped and frames
            // does not advance, so spawn timing pauses.
            if (!fastForward && !this.AnyWaterSourcesToUpdate() && this.liveRippleParticles.Count == 0)
            {
                return;
            }
            // A real pass spawns once every 10 frames. A fast-forward pass spawns each call and
            // scales river speed by the same 10, so each fast-forward pass stands for about ten
            // real frames.
            int particleInterval = 10;
            if (fastForward)
            {
                this.AddParticle(fastForward);
            }
            else
            {
                if (this.frames % particleInterval == 0)
                {
                    this.AddParticle(fastForward);
                }
            }
            // When FlowingWater is off, polygon and mist particles are not advanced in real
            // passes; ripples below still are.
            if (Renderer.FlowingWater || fastForward)
            {
                foreach (KeyValuePair<Polygon, List<FlowParticle>> entry in this.liveParticles)
                {
                    if (fastForward || this.WaterSourcesOnScreen[entry.Key] >= WaterDistanceModes.Update)
                    {
                        for (int k = 0; k < entry.Value.Count; k++)
                        {
                            // willDraw is true only for UpdateAndDraw sources in a real pass; only
                            // lake particles use it, to skip sprite placement.
                            entry.Value[k].Update(k, (fastForward ? particleInterval : 1), fastForward, !fastForward && this.WaterSourcesOnScreen[entry.Key] >= WaterDistanceModes.UpdateAndDraw);
                            if (entry.Value[k].Finished)
                            {
                                this.transfer.Add(entry.Value[k]);
                            }
                        }
                    }
                }
                for (int l = 0; l < this.liveFogParticles.Count; l++)
                {
                    // A mist particle follows the distance mode of its own waterfall.
                    if (fastForward || this.WaterSourcesOnScreen[this.liveFogParticles[l].Polygon] >= WaterDistanceModes.Update)
                    {
                        this.liveFogParticles[l].Update(l, (fastForward ? particleInterval : 1), fastForward, !fastForward && this.WaterSourcesOnScreen[this.liveFogParticles[l].Polygon] == WaterDistanceModes.UpdateAndDraw);
                    }
                    // Checked even when the particle was not advanced this pass.
                    if (this.liveFogParticles[l].Finished)
                    {
                        this.transfer.Add(this.liveFogParticles[l]);
                    }
                }
                // Each finished particle returns to the pool and is removed from both the mist
                // list and its polygon's list. List.Remove does nothing where the particle is
                // absent, and a mist particle's polygon is a waterfall key, so the lookup
                // succeeds.
                foreach (FlowParticle particle in this.transfer)
                {
                    this.pool.Add(particle);
                    this.liveFogParticles.Remove(particle);
                    this.liveParticles[particle.Polygon].Remove(particle);
                    // Only the slowest river particles, whose random multiplier came out near the
                    // 0.75 floor, count here. The fast-forward ends once one of these has reached
                    // the end of the longest river.
                    if (!this.firstLoopComplete && particle.Polygon == this.longestRiver && particle.SpeedMultiplier < 0.82500005f)
                    {
                        this.firstLoopComplete = true;
                    }
                }
            }
            // Cleared outside the FlowingWater block so it never carries particles into the next
            // pass.
            this.transfer.Clear();
            // Walks backwards so that RemoveAt does not skip the element after a removed ripple.
            for (int m = this.liveRippleParticles.Count - 1; m >= 0; m--)
            {
                this.liveRippleParticles[m].Update(m, (fastForward ? particleInterval : 1), fastForward, true);
                if (this.liveRippleParticles[m].Finished)
                {
                    this.pool.Add(this.liveRippleParticles[m]);
                    this.liveRippleParticles.RemoveAt(m);
                }
            }
            // Tells the renderer how many sources are drawn this frame; fast-forward passes report
            // 0 because the table is empty then.
            int drawnCount = 0;
            foreach (KeyValuePair<Polygon, WaterDistanceModes> entry in this.WaterSourcesOnScreen)
            {
                if (entry.Value == WaterDistanceModes.UpdateAndDraw)
                {
                    drawnCount++;
                }
            }
            Renderer.WaterSourcesDrawn = drawnCount;
            this.frames++;
        }
        /// <summary>
        /// Handles five channels in order: stream and river use the river nodes, then lake, small
        /// falls and big falls. A channel at zero volume has its instance stopped. A channel with
        /// volume starts its looping sound if needed and gets a smoothed pan from the mean offset
        /// of its nodes.
        /// </summary>
        private void UpdateSounds(float streamVolume, float riverVolume, float lakeVolume, float fallsSmallVolume, float fallsBigVolume)
        {
            for (int i = 0; i <= 4; i++)
            {
                float volume = 0f;
                List<Vector2> nodes = null;
                switch (i)
                {
                    case 0:
                        volume = streamVolume;
                        nodes = this.riverNodes;
                        break;
                    case 1:
                        volume = riverVolume;
                        nodes = this.riverNodes;
                        break;
                    case 2:
                        volume = lakeVolume;
                        nodes = this.lakeNodes;
                        break;
                    case 3:
                        volume = fallsSmallVolume;
                        nodes = this.waterfallNodes;
                        break;
                    case 4:
                        volume = fallsBigVolume;
                        nodes = this.bigWaterfallNodes;
                        break;
                }
                // Interiors scale volume down to 0.3 here and again to 0.25 when it is applied
                // below. Fully indoors a channel therefore plays at 0.075 of its base level.
                volume *= MathHelper.Lerp(1f, 0.3f, GameStatePlayGame.Weather.InteriorLerp);
                SoundEffectInstance soundEffectInstance = null;
                switch (i)
                {
                    case 0:
                        if (volume > 0f)
                        {
                            if (this.soundStream == null || this.soundStream.IsDisposed)
                            {
                                // Created at volume 0 and set to the real level further down in
                                // the same call.
                                this.soundStream = SoundManager.PlayLoopingSound("AmbientStream", 0f);
                            }
                        }
                        soundEffectInstance = this.soundStream;
                        break;
                    case 1:
                        if (volume > 0f)
                        {
                            if (this.soundRiver == null || this.soundRiver.IsDisposed)
                            {
                                this.soundRiver = SoundManager.PlayLoopingSound("AmbientRiver", 0f);
                            }
                        }
                        soundEffectInstance = this.soundRiver;
                        break;
                    case 2:
                        if (volume > 0f)
                        {
                            if (this.soundLake == null || this.soundLake.IsDisposed)
                            {
                                this.soundLake = SoundManager.PlayLoopingSound("AmbientLake", 0f);
                            }
                        }
                        soundEffectInstance = this.soundLake;
                        break;
                    case 3:
                        if (volume > 0f)
                        {
                            // Both waterfall channels are cut to 15 percent, so a big-fall volume
                            // of 0.8 outdoors plays at 0.12.
                            volume *= 0.15f;
                            if (this.soundFallsSmall == null || this.soundFallsSmall.IsDisposed)
                            {
                                this.soundFallsSmall = SoundManager.PlayLoopingSound("Waterfall", 0f);
                            }
                        }
                        soundEffectInstance = this.soundFallsSmall;
                        break;
                    case 4:
                        if (volume > 0f)
                        {
                            volume *= 0.15f;
                            if (this.soundFallsBig == null || this.soundFallsBig.IsDisposed)
                            {
                                this.soundFallsBig = SoundManager.PlayLoopingSound("WaterfallBig", 0f);
                            }
                        }
                        soundEffectInstance = this.soundFallsBig;
                        break;
                }
                if (soundEffectInstance != null)
                {
                    if (volume <= 0f)
                    {
                        soundEffectInstance.Stop();
                    }
                    else
                    {
                        Vector2 average = Vector2.Zero;
                        foreach (Vector2 offset in nodes)
                        {
                            average += offset;
                        }
                        // Math.Max keeps an empty node list from dividing by zero. Dividing by
                        // 1200 maps an average offset of 600 pixels to the right to a pan of 0.5.
                        average /= Math.Max(1, nodes.Count);
                        average /= 1200f;
                        float pan = 0f;
                        switch (i)
                        {
                            case 0:
                                // Exponential smoothing: rivers close 2.5 percent of the gap per
                                // call and the others 5 percent. Starting from 0 with a target of
                                // 0.5, the river pan becomes 0.0125 after one call. Stream and
                                // river both step riverPan, so it moves twice in a call where both
                                // are audible.
                                this.riverPan += (average.X - this.riverPan) * 0.025f;
                                pan = this.riverPan;
                                break;
                            case 1:
                                this.riverPan += (average.X - this.riverPan) * 0.025f;
                                pan = this.riverPan;
                                break;
                            case 2:
                                this.lakePan += (average.X - this.lakePan) * 0.05f;
                                pan = this.lakePan;
                                break;
                            case 3:
                                this.waterfallPan += (average.X - this.waterfallPan) * 0.05f;
                                pan = this.waterfallPan;
                                break;
                            case 4:
                                this.bigWaterfallPan += (average.X - this.bigWaterfallPan) * 0.05f;
                                pan = this.bigWaterfallPan;
                                break;
                        }
                        // Only a sound that is not already playing is started, so the loop is not
                        // restarted every frame.
                        if (soundEffectInstance.State != SoundState.Playing)
                        {
                            soundEffectInstance.Play();
                        }
                        float interiorScale = MathHelper.Lerp(1f, 0.25f, GameStatePlayGame.Weather.InteriorLerp);
                        soundEffectInstance.Volume = MathHelper.Clamp(volume, 0f, 1f) * interiorScale;
                        soundEffectInstance.Pan = MathHelper.Clamp(pan, -1f, 1f);
                    }
                }
            }
        }
        /// <summary>
        /// Draws polygon particles only for UpdateAndDraw sources, plus every ripple. The table is
        /// empty only when Update has not reached the classification step, so this also covers maps
        /// whose only water is waterfalls.
        /// </summary>
        public void Draw(Rectangle screen)
        {
            if (!Renderer.FlowingWater)
            {
                return;
            }
            if (this.WaterSourcesOnScreen.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<Polygon, List<FlowParticle>> entry in this.liveParticles)
            {
                if (this.WaterSourcesOnScreen[entry.Key] == WaterDistanceModes.UpdateAndDraw)
                {
                    foreach (FlowParticle particle in entry.Value)
                    {
                        particle.Draw(screen, this);
                    }
                }
            }
            foreach (FlowParticle ripple in this.liveRippleParticles)
            {
                ripple.DrawRipple(screen);
            }
        }
        /// <summary>
        /// Mist particles are drawn only while at least one source is on screen, and only those
        /// inside the camera window widened by 128 pixels.
        /// </summary>
        public void DrawFog()
        {
            if (!Renderer.FlowingWater)
            {
                return;
            }
            if (this.WaterSourcesOnScreen.Count == 0)
            {
                return;
            }
            if (!this.AnyWaterSourcesOnScreen())
            {
                return;
            }
            Rectangle fogArea = BaseGame.CameraWindowRect;
            fogArea.Inflate(128, 128);
            foreach (FlowParticle particle in this.liveFogParticles)
            {
                particle.DrawFog(fogArea);
            }
        }
        /// <summary>
        /// Not gated by FlowingWater, so these sprites still draw when flowing water is off,
        /// provided the table is not empty.
        /// </summary>
        public void DrawUnderwaterObjects()
        {
            if (this.WaterSourcesOnScreen.Count == 0)
            {
                return;
            }
            foreach (NewSprite sprite in this.underwaterSprites)
            {
                sprite.Draw(null, null, null, null, null, false);
            }
        }
        public void AddAdditionalSparkleSprite(NewSprite sprite)
        {
            this.additionalSparkleSprites.Add(sprite);
        }
        /// <summary>
        /// Draws sparkles of polygon particles on drawn sources, and then the extra sparkle sprites
        /// added this frame.
        /// </summary>
        public void DrawSparkle(Rectangle screen)
        {
            if (!Renderer.FlowingWater)
            {
                return;
            }
            if (this.WaterSourcesOnScreen.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<Polygon, List<FlowParticle>> entry in this.liveParticles)
            {
                if (this.WaterSourcesOnScreen[entry.Key] == WaterDistanceModes.UpdateAndDraw)
                {
                    foreach (FlowParticle particle in entry.Value)
                    {
                        particle.DrawSparkle(screen, this);
                    }
                }
            }
            foreach (NewSprite sprite in this.additionalSparkleSprites)
            {
                sprite.Draw(null, null, null, null, null, false);
            }
        }
        /// <summary>
        /// The order of the members matters: the code compares these values with &gt;= to treat
        /// UpdateAndDraw as a kind of Update.
        /// </summary>
        public enum WaterDistanceModes
        {
            Off,
            Update,
            UpdateAndDraw
        }
        /// <summary>
        /// One particle object serves all five modes, and the Begin method called last selects the
        /// mode. Its four sprites are built once in the constructor, so reusing a pooled particle
        /// does not reload them.
        /// </summary>
        private class FlowParticle
        {
            public enum Modes
            {
                River,
                Lake,
                Waterfall,
                WaterfallFog,
                Ripple
            }
            private WaterFlow.FlowParticle.Modes mode;
            private NewSprite sprite;
            private NewSprite rippleSprite;
            private NewSprite fogSprite;
            private NewSprite sparkleSprite;
            public const float MinimumSpeedMultiplier = 0.75f;
            private Polygon polygon;
            private Vector2 velocity;
            private Vector2 position;
            private float lerp;
            private float speed;
            /// <summary>
            /// Length of the current river segment; speed divided by this is the fraction of the
            /// segment covered per update.
            /// </summary>
            private float currentNodeDistance;
            /// <summary>
            /// Fixed position across the river between a node's two WidePosition edges, from 0 to
            /// 0.999, so each particle keeps its lane.
            /// </summary>
            private float widthLerp;
            private float speedMultiplier;
            private float frames;
            private float sparkleAnimation;
            private float waterfallLife;
            private float lakeScale;
            private float rippleScale;
            private float rippleSpeedScale;
            private bool canSparkle;
            /// <summary>
            /// Index of the segment's start node; the particle moves from this node towards the one
            /// after it.
            /// </summary>
            private int node;
            public Polygon Polygon
            {
                get
                {
                    return this.polygon;
                }
            }
            public float SpeedMultiplier
            {
                get
                {
                    return this.speedMultiplier;
                }
            }
            public bool Finished { get; private set; }
            public FlowParticle()
            {
                this.sprite = new NewSprite("Water", "wave", null);
                this.sprite.SetOrigin(NewSprite.Origins.BottomCenter);
                this.sprite.SpriteFrame.DisableAutoBlackEmission_ThisIsForAllUsesOfThisSpriteFrame();
                this.rippleSprite = new NewSprite("Water", "ripple", null);
                this.rippleSprite.SetOrigin(NewSprite.Origins.BottomCenter);
                this.rippleSprite.SpriteFrame.DisableAutoBlackEmission_ThisIsForAllUsesOfThisSpriteFrame();
                this.fogSprite = new NewSprite("Weather", "mist", null);
                this.fogSprite.SetOrigin(NewSprite.Origins.BottomCenter);
                this.fogSprite.SpriteFrame.DisableAutoBlackEmission_ThisIsForAllUsesOfThisSpriteFrame();
                this.sparkleSprite = new NewSprite(new float?(2f));
                this.sparkleSprite.SetAnimation("Water", "sparkle_med", false, false, null);
                this.sparkleSprite.SetOrigin(NewSprite.Origins.BottomCenter);
                this.sparkleSprite.SpriteFrame.DisableAutoBlackEmission_ThisIsForAllUsesOfThisSpriteFrame();
            }
            public void BeginWaterfall(Polygon fall)
            {
                this.mode = WaterFlow.FlowParticle.Modes.Waterfall;
                this.polygon = fall;
                this.frames = 0f;
                this.Finished = false;
                this.canSparkle = false;
                this.sparkleAnimation = 0f;
                // Mapping a uniform 0 to 0.99 through SmoothStep puts more streaks near the sides
                // of the fall than in its middle. Each streak starts on the bottom edge.
                this.position = new Vector2(MathHelper.SmoothStep(fall.Bounds.Left, fall.Bounds.Right, BaseGame.randgenerator.Next(100) / 100f), fall.Bounds.Bottom);
                this.velocity = VectorMath.Move(MathHelper.ToRadians(45 + BaseGame.randgenerator.Next(90)), 1f);
                // A streak lives as many updates as the fall is wide in pixels.
                this.waterfallLife = fall.Bounds.Width;
            }
            public void BeginRipple(Vector2 location, float scale, float speedScale)
            {
                this.mode = WaterFlow.FlowParticle.Modes.Ripple;
                this.rippleScale = scale;
                this.rippleSpeedScale = speedScale;
                this.frames = 0f;
                this.Finished = false;
                this.canSparkle = false;
                this.sparkleAnimation = 0f;
                this.position = location;
                this.velocity = Vector2.Zero;
            }
            public void BeginWaterfallFog(Polygon fall)
            {
                this.mode = WaterFlow.FlowParticle.Modes.WaterfallFog;
                this.polygon = fall;
                this.frames = 0f;
                this.Finished = false;
                this.canSparkle = false;
                this.sparkleAnimation = 0f;
                // Starts inset 8 pixels from each side and below the bottom edge by one eighth of
                // the width, at most 64. The angle is between -68 and -112 degrees and the speed
                // between 0.25 and 0.475.
                this.position = new Vector2(MathHelper.SmoothStep(fall.Bounds.Left + 8, fall.Bounds.Right - 8, BaseGame.randgenerator.Next(100) / 100f), fall.Bounds.Bottom + Math.Min(64, fall.Bounds.Width / 8));
                this.velocity = VectorMath.Move(MathHelper.ToRadians(-68 - BaseGame.randgenerator.Next(45)), 0.25f + BaseGame.randgenerator.Next(10) / 40f);
                // Half the height, capped at 64, times 2 to 4: a fall 100 pixels high lives 100,
                // 150 or 200 updates.
                this.waterfallLife = Math.Min(128, fall.Bounds.Height) / 2f * (2 + BaseGame.randgenerator.Next(3));
                // Narrow or short falls get the smaller mist sprite, and one of four random flips
                // varies how the mist looks.
                this.fogSprite.SetSprite("Weather", (fall.Bounds.Width < 64 || fall.Bounds.Height < 128) ? "mist_small" : "mist", false);
                this.fogSprite.SetOrigin(NewSprite.Origins.BottomCenter);
                switch (BaseGame.randgenerator.Next(4))
                {
                    case 0:
                        this.fogSprite.SpriteEffect = SpriteEffects.None;
                        break;
                    case 1:
                        this.fogSprite.SpriteEffect = SpriteEffects.FlipHorizontally;
                        break;
                    case 2:
                        this.fogSprite.SpriteEffect = SpriteEffects.FlipVertically;
                        break;
                    case 3:
                        this.fogSprite.SpriteEffect = (SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically);
                        break;
                }
            }
            public void BeginLake(Polygon lake, float scale)
            {
                this.mode = WaterFlow.FlowParticle.Modes.Lake;
                this.polygon = lake;
                this.lakeScale = scale;
                this.frames = 0f;
                this.Finished = false;
                this.canSparkle = false;
                this.sparkleAnimation = 0f;
                this.velocity = Vector2.Zero;
                // Drift comes from the wind times 1.5. Positive speeds above 0.2 become 0.2,
                // negatives between -0.2 and 0 become -0.2, and anything below -0.2 is kept. So
                // wind 0.1 gives 0.15, wind -0.1 gives -0.2 and wind -0.5 gives -0.75.
                this.speed = GameStatePlayGame.Weather.WindValue * 1.5f;
                if (this.speed < 0f && this.speed > -0.2f)
                {
                    this.speed = -0.2f;
                }
                else
                {
                    if (this.speed >= 0f && this.speed > 0.2f)
                    {
                        this.speed = 0.2f;
                    }
                }
                // Picks random points inside the bounds until PointInside accepts one. If all 501
                // tries fail, the last point tried is kept.
                int maxAttempts = 500;
                int attempt = 0;
                while (attempt <= maxAttempts)
                {
                    this.position = this.polygon.Bounds.Location.ToVector2();
                    this.position.X += BaseGame.randgenerator.Next(this.polygon.Bounds.Width);
                    this.position.Y += BaseGame.randgenerator.Next(this.polygon.Bounds.Height);
                    bool inside = true;
                    for (int i = -1; i <= 1; i++)
                    {
                        for (int j = -1; j <= 1; j++)
                        {
                            if (!this.polygon.PointInside(this.position, false))
                            {
                                inside = false;
                            }
                        }
                    }
                    if (inside)
                    {
                        return;
                    }
                    attempt++;
                }
            }
            public void BeginRiver(Polygon river)
            {
                this.mode = WaterFlow.FlowParticle.Modes.River;
                this.polygon = river;
                this.node = -1;
                this.speed = 0f;
                // A random start for frames gives each particle its own shimmer phase.
                this.frames = BaseGame.randgenerator.Next(1000);
                // Spans 0.75 to 1.745 and scales both speed and sprite size.
                this.speedMultiplier = 0.75f + BaseGame.randgenerator.Next(200) / 200f;
                this.widthLerp = BaseGame.randgenerator.Next(1000) / 1000f;
                this.Finished = false;
                this.velocity = Vector2.Zero;
                // The river needs at least two nodes: with exactly one, NextNode marks the
                // particle finished at once.
                this.position = river.Nodes[0].Position;
                this.NextNode();
            }
            public void End()
            {
                this.polygon = null;
            }
            /// <summary>
            /// Dispatches by mode. In fast-forward only river particles move and the other modes do
            /// nothing. fastForwardMultiplier is used only by rivers and willDraw only by lakes.
            /// </summary>
            public void Update(int index, float fastForwardMultiplier, bool fastForward, bool willDraw)
            {
                switch (this.mode)
                {
                    case WaterFlow.FlowParticle.Modes.River:
                        this.UpdateRiver(index, fastForwardMultiplier);
                        return;
                    case WaterFlow.FlowParticle.Modes.Lake:
                        if (!fastForward)
                        {
                            this.UpdateLake(index, willDraw);
                            return;
                        }
                        break;
                    case WaterFlow.FlowParticle.Modes.Waterfall:
                        if (!fastForward)
                        {
                            this.UpdateWaterfall(index);
                            return;
                        }
                        break;
                    case WaterFlow.FlowParticle.Modes.WaterfallFog:
                        if (!fastForward)
                        {
                            this.UpdateWaterfallFog(index);
                            return;
                        }
                        break;
                    case WaterFlow.FlowParticle.Modes.Ripple:
                        if (!fastForward)
                        {
                            this.UpdateRipple();
                            return;
                        }
                        break;
                    default:
                        return;
                }
            }
            /// <summary>
            /// Like the other updates except ripples, it skips frames whose parity matches the
            /// particle's list index, so half of each list moves per frame. The index is the
            /// particle's current list position, so it can change when earlier particles are
            /// removed.
            /// </summary>
            private void UpdateWaterfallFog(int index)
            {
                if (BaseGame.UpdateFrames % 2 == index % 2)
                {
                    return;
                }
                this.frames += 1f;
                this.position += this.velocity;
                // A small downward pull each update curves the rising mist's path.
                this.velocity.Y += 0.001f;
                // Fades in to 65 percent white over the first tenth of the eased life, then fades
                // out over the rest.
                float fade = MathHelper.SmoothStep(0f, 1f, this.frames / this.waterfallLife);
                if (fade < 0.1f)
                {
                    this.fogSprite.Color = Color.Lerp(Color.Transparent, Color.White * 0.65f, fade * 10f);
                }
                else
                {
                    this.fogSprite.Color = Color.Lerp(Color.White * 0.65f, Color.Transparent, (fade - 0.1f) * 1.1f);
                }
                this.fogSprite.Update(this.position, null);
                this.fogSprite.SetScale(new Vector2(2f));
                // Finishes after life plus one updates; at every other frame, a life of 150 lasts
                // about 302 frames.
                if (this.frames > this.waterfallLife)
                {
                    this.Finished = true;
                }
            }
            private void UpdateWaterfall(int index)
            {
                if (BaseGame.UpdateFrames % 2 == index % 2)
                {
                    return;
                }
                this.frames += 1f;
                this.position += this.velocity;
                // The colour goes linearly from its start value to transparent over the life,
                // which is the fall's width.
                this.sprite.Color = Color.Lerp(new Color(255, 100, 0), Color.Transparent, this.frames / this.waterfallLife);
                this.sprite.Update(this.position, null);
                this.sprite.SetScale(new Vector2(0.33f, 2f));
                this.sprite.Rotation = MathHelper.PiOver2;
                if (this.frames > this.waterfallLife)
                {
                    this.Finished = true;
                }
            }
            /// <summary>
            /// Runs every frame, unlike the other modes. With speedScale 1 a ripple takes 60 frames
            /// to grow from 0 to rippleScale while fading; with speedScale 2 it takes 30.
            /// </summary>
            private void UpdateRipple()
            {
                this.frames += 1f;
                float progress = this.frames / 60f * this.rippleSpeedScale;
                this.rippleSprite.SetScale(new Vector2(progress * this.rippleScale));
                this.rippleSprite.Update(this.position, null);
                this.rippleSprite.Color = new Color(255, 120, 0) * (1f - progress);
                if (progress >= 1f)
                {
                    this.Finished = true;
                }
            }
            private void UpdateLake(int index, bool willDraw)
            {
                if (BaseGame.UpdateFrames % 2 == index % 2)
                {
                    return;
                }
                // Scale and rotation are set once, on the first update after BeginLake.
                if (this.frames == 0f)
                {
                    this.sprite.SetScale(new Vector2(0.33f, 3f) * this.lakeScale);
                    this.sprite.Rotation = MathHelper.PiOver2;
                }
                // Adding 0.005 per update gives a life of about 200 updates, which is about 400
                // frames at every other frame.
                this.frames += 0.005f;
                if (willDraw)
                {
                    // Slides horizontally by up to 128 times speed each way: a speed of 0.2 moves
                    // from -25.6 to 25.6 pixels over the life.
                    this.sprite.Update(this.position + new Vector2(MathHelper.Lerp(-128f, 128f, this.frames) * this.speed, 0f), null);
                    float wave = (float)Math.Cos(this.frames * MathHelper.Pi);
                    // Alpha is 1 minus the absolute cosine: 0 at the start, 1 at the midpoint and
                    // 0 again at the end.
                    this.sprite.Color = new Color(160, 0, 0) * (1f - Math.Abs(wave));
                }
                // The sparkle starts after 40 percent of the life. Its animation is picked once,
                // while sparkleAnimation is still 0, and runs for 50 updates at 0.02 each, so it
                // ends near 65 percent of the life.
                if (this.frames > 0.4f)
                {
                    if (this.sparkleAnimation == 0f)
                    {
                        this.canSparkle = true;
                        switch (BaseGame.randgenerator.Next(3))
                        {
                            case 0:
                                this.sparkleSprite.SetAnimation("Water", "sparkle_small", false, true, null);
                                break;
                            case 1:
                                this.sparkleSprite.SetAnimation("Water", "sparkle_med", false, true, null);
                                break;
                            default:
                                this.sparkleSprite.SetAnimation("Water", "sparkle_large", false, true, null);
                                break;
                        }
                        this.sparkleSprite.Color = Color.White;
                    }
                    if (willDraw)
                    {
                        // Follows the glint sprite's drawPosition, which is refreshed only when
                        // willDraw is true.
                        this.sparkleSprite.SetPosition(this.sprite.drawPosition);
                        this.sparkleSprite.Animation.SetFrameLerp(this.sparkleAnimation, this.sparkleSprite, false);
                    }
                    this.sparkleAnimation += 0.02f;
                    if (this.sparkleAnimation >= 1f)
                    {
                        this.canSparkle = false;
                    }
                }
                if (this.frames >= 1f)
                {
                    this.Finished = true;
                    this.canSparkle = false;
                }
            }
            /// <summary>
            /// Moves along the river one segment at a time. It follows a target point that is
            /// interpolated between the current and next node at this particle's lane across the
            /// river, and fades in on the first segment and out on the last.
            /// </summary>
            private void UpdateRiver(int index, float fastForwardMultiplier)
            {
                if (BaseGame.UpdateFrames % 2 == index % 2)
                {
                    return;
                }
                // Uses the speed computed on the previous update, so the first update after
                // BeginRiver covers no distance. At speed 3 on a 150-pixel segment, lerp gains
                // 0.02, so the segment takes 50 updates.
                this.lerp += this.speed / this.currentNodeDistance;
                if (this.lerp >= 1f)
                {
                    this.NextNode();
                }
                if (this.Finished)
                {
                    return;
                }
                Polygon.Node fromNode = this.polygon.Nodes[this.node];
                Polygon.Node toNode = this.polygon.Nodes[this.node + 1];
                float nodeSpeed = MathHelper.Lerp(fromNode.Speed, toNode.Speed, this.lerp);
                // With multiplier 1, node speed 1 and no rain, speed is 3 pixels per update; rain
                // adds up to its value times 1.5, and fast-forward multiplies the total by 10.
                this.speed = 3f * this.speedMultiplier * nodeSpeed;
                this.speed += GameStatePlayGame.Weather.RainValue * 1.5f;
                this.speed *= fastForwardMultiplier;
                float width = MathHelper.Lerp(fromNode.Width, toNode.Width, this.lerp);
                Vector2 fromPosition = Vector2.Lerp(fromNode.WidePosition(false), fromNode.WidePosition(true), this.widthLerp);
                Vector2 toPosition = Vector2.Lerp(toNode.WidePosition(false), toNode.WidePosition(true), this.widthLerp);
                Vector2 target = Vector2.Lerp(fromPosition, toPosition, this.lerp);
                Vector2 previousPosition = this.position;
                this.position = VectorMath.VelocityMove(this.position, target, ref this.velocity, 0.1f, 1f, float.MaxValue, 0f);
                // In fast-forward the particle jumps straight to its target with zero velocity,
                // because the smoothed move could not keep up with ten times the speed.
                if (fastForwardMultiplier > 1f)
                {
                    this.velocity = Vector2.Zero;
                    this.position = target;
                }
                this.frames += 1f;
                // Sideways movement also advances frames, which speeds up the shimmer phase on
                // bends.
                this.frames += Math.Abs(previousPosition.X - this.position.X);
                // Width over 200, kept between 0.25 and 1: a 100-pixel-wide stretch draws the
                // streak at half size.
                float widthScale = MathHelper.Clamp(width / 200f, 0.25f, 1f);
                this.sprite.SetScale(new Vector2(0.33f, 3f) * this.speedMultiplier * widthScale);
                if (this.sparkleAnimation >= 1f)
                {
                    this.canSparkle = false;
                }
                else
                {
                    // Each sparkle plays over 25 updates at 0.04 each.
                    this.sparkleSprite.SetPosition(this.position);
                    this.sparkleSprite.Animation.SetFrameLerp(this.sparkleAnimation, this.sparkleSprite, false);
                    this.sparkleAnimation += 0.04f;
                }
                float shimmer = (float)Math.Sin(this.frames * 0.005f * this.speedMultiplier);
                // A new sparkle starts only after the last one ended, while the shimmer is
                // positive, and on an update where the truncated frames value is a multiple of 60.
                if (this.sparkleAnimation >= 1f && shimmer > 0f && (int)this.frames % 60 == 0)
                {
                    this.sparkleAnimation = 0f;
                    this.canSparkle = true;
                    switch (BaseGame.randgenerator.Next(3))
                    {
                        case 0:
                            this.sparkleSprite.SetAnimation("Water", "sparkle_small", false, true, null);
                            break;
                        case 1:
                            this.sparkleSprite.SetAnimation("Water", "sparkle_med", false, true, null);
                            break;
                        default:
                            this.sparkleSprite.SetAnimation("Water", "sparkle_large", false, true, null);
                            break;
                    }
                }
                this.sprite.Rotation = MathHelper.PiOver2;
                // The shimmer keeps brightness between 0.5 and 1 of the base colour.
                this.sprite.Color = new Color(160, 0, 0) * (0.75f + shimmer * 0.25f);
                this.sparkleSprite.Color = Color.White;
                this.sprite.Update(this.position, null);
                // The first segment fades in and the last fades out, and sparkles are hidden on
                // both. On a two-node river both apply, so brightness is lerp times one minus
                // lerp, which peaks at 0.25 halfway.
                if (this.node == 0)
                {
                    this.sprite.Color *= this.lerp;
                    this.sparkleSprite.Color = Color.Transparent;
                }
                if (this.node == this.polygon.Nodes.Count - 2)
                {
                    this.sprite.Color *= 1f - this.lerp;
                    this.sparkleSprite.Color = Color.Transparent;
                }
            }
            /// <summary>
            /// Moves to the next segment and carries any overshoot past 1 into it, so a lerp of
            /// 1.03 becomes 0.03. Reaching the last node marks the particle finished before the
            /// segment length is read.
            /// </summary>
            private void NextNode()
            {
                this.node++;
                if (this.node >= this.polygon.Nodes.Count - 1)
                {
                    this.Finished = true;
                    return;
                }
                this.currentNodeDistance = Vector2.Distance(this.polygon.Nodes[this.node].Position, this.polygon.Nodes[this.node + 1].Position);
                this.lerp = Math.Max(0f, this.lerp - 1f);
            }
            /// <summary>
            /// Skips finished particles and any whose truncated position falls outside the given
            /// rectangle.
            /// </summary>
            public void Draw(Rectangle screen, WaterFlow flow)
            {
                if (this.Finished)
                {
                    return;
                }
                if (!screen.Contains(this.position.ToPoint()))
                {
                    return;
                }
                this.sprite.Draw(null, null, null, null, null, false);
            }
            public void DrawFog(Rectangle screen)
            {
                if (this.Finished)
                {
                    return;
                }
                if (!screen.Contains(this.position.ToPoint()))
                {
                    return;
                }
                this.fogSprite.Draw(null, null, null, null, null, false);
            }
            /// <summary>
            /// Draws only while a sparkle is running and the particle is inside the given
            /// rectangle.
            /// </summary>
            public void DrawSparkle(Rectangle screen, WaterFlow flow)
            {
                if (this.Finished)
                {
                    return;
                }
                if (!this.canSparkle)
                {
                    return;
                }
                if (!screen.Contains(this.position.ToPoint()))
                {
                    return;
                }
                this.sparkleSprite.Draw(null, null, null, null, null, false);
            }
            public void DrawRipple(Rectangle screen)
            {
                if (this.Finished)
                {
                    return;
                }
                if (!screen.Contains(this.position.ToPoint()))
                {
                    return;
                }
                this.rippleSprite.Draw(null, null, null, null, null, false);
            }
        }
    }
}
