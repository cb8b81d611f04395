/*
 * Spawns a falling-star event. A LuckyStar looks for a free, walkable spot near a given position
 * and animates a meteorite dropping onto it. Each Update then moves an impact sequence along
 * (blast, rings, pop, smoke, rock, glyph) by checking which sprite has finished or reached a
 * frame. On the blast's third frame it adds four StarFragment objects to the map. Each fragment
 * drifts along A* routes to random nearby targets and leaves a fading sparkle trail. It can be
 * collected for ore during its time window, then rises away and removes itself once its trail is
 * gone.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using TopDownEditor.NewUI.Blacksmith;

namespace TopDownEditor
{

    public class LuckyStar : ScriptableGameObject
    {
        /// <summary>
        /// World-space centre of Location; every sprite in the sequence is anchored to it.
        /// </summary>
        private Vector2 Position { get { return Location.Center.ToVector2(); } }
        private const string SPRITEGROUP = "LuckyStar";

        //Star vars
        private float land = 0;
        /// <summary>
        /// meteorite is the falling star until impact. The other sprites start without an animation
        /// and are set, replaced or nulled as the sequence advances. A null sprite is skipped by
        /// both Update and Draw.
        /// </summary>
        private NewSprite meteorite = null;
        private NewSprite explode = null;
        private NewSprite rock = null;
        private NewSprite rings = null;
        private NewSprite ringsFront = null;
        private NewSprite pop = null;
        private NewSprite smoke = null;
        private SpriteIDraw glyph = null;

        public LuckyStar() { }

        //Spawns a lucky star in a random location within distance
        public LuckyStar(Vector2 position)
        {
            // Counts failed placements: 201 tries are made (doubler 0 through 200) before the star
            // gives up.
            int doubler = 0;
            while (true)
            {
                // The 64x64 box is rebuilt around position on every try, then shifted by -400..399
                // horizontally and -300..299 vertically, so offsets from earlier tries never add
                // up.
                Location = new Rectangle((int)position.X - 32, (int)position.Y - 32, 64, 64);
                Location.X += -400 + BaseGame.randgenerator.Next(800);
                Location.Y += -300 + BaseGame.randgenerator.Next(600);

                // A spot is accepted only outside interiors and shelters, outside mines, and with
                // all four corners of the box navigable.
                if (!GameStatePlayGame.IsInInteriorMask(Location, Editor_InteriorMasks.MaskTypes.InteriorOrShelter, Editor_InteriorMasks.MaskFilter.All, false)
                    && !GameStatePlayGame.IsPositionInMine(Location.Center.ToVector2())
                    && GameStatePlayGame.currentMap.IsNavigable(new Point(Location.X, Location.Y))
                    && GameStatePlayGame.currentMap.IsNavigable(new Point(Location.X, Location.Bottom))
                    && GameStatePlayGame.currentMap.IsNavigable(new Point(Location.Right, Location.Y))
                    && GameStatePlayGame.currentMap.IsNavigable(new Point(Location.Right, Location.Bottom)))
                    break;
                else
                {
                    if (doubler == 200)
                    {
                        // No spot was found, so every sprite stays null and the first Update
                        // removes the object.
                        despawn = true;
                        break;
                    }
                    doubler++;
                }
            }

            //Normal star sprites
            if (!despawn)
            {
                // Only the meteorite gets an animation here; the others wait for their cue in
                // Update.
                meteorite = new NewSprite(2).SetAnimation(SPRITEGROUP, "star_small", true, false).SetOrigin(new Vector2(16, 56));
                explode = new NewSprite(2);
                rock = new NewSprite(2);
                rings = new NewSprite(2).SetOrigin(new Vector2(26, 28));
                ringsFront = new NewSprite(2).SetOrigin(new Vector2(26, 28));
                pop = new NewSprite(2).SetOrigin(new Vector2(48, 42));
                // The glyph sits on the PLAYER layer and is drawn through the extra draw list, not
                // by Draw, so it depth-sorts with other objects.
                glyph = new SpriteIDraw { layer = DrawLayer.PLAYER };
                glyph.sprite.SetOrigin(new Vector2(46, 0));
                smoke = new NewSprite(2).SetOrigin(new Vector2(50, 32));

                // The sound and the achievement fire only for a star that found a spot.
                SoundManager.PlayTracked("LuckyStar_Fly", Location.Center.ToVector2());
                AchievementManager.CompleteAchievement(AchievementType.SeeingStars);
            }

            //Set bool
            this.Updateable = true;
        }

        public static void Spawn()
        {
            // Centres the placement search on the camera view, so the star lands within about 400
            // by 300 pixels of the screen centre.
            GameStatePlayGame.currentMap.DynamicGameObjects.Add(new LuckyStar(BaseGame.CameraWindowRect.Center.ToVector2()));
        }

        private bool despawn = false;
        public override void Update()
        {
            // Placement failed in the constructor, so remove the object before any sprite is
            // touched; none were created.
            if(despawn)
            {
                GameStatePlayGame.currentMap.RemoveDynamicGameObject(this);
                return;
            }

            int ANIMSPEED = 5;

            //Controll and timing of star sprites
            if (land < 1)
            {
                // land rises by 0.015 per update, so impact comes on the 67th update. Math.Min
                // clamps that last step to exactly 1, which the equality test relies on. land also
                // drives the fall: the meteorite is drawn Lerp(-800, 0, land) above Position, e.g.
                // 400 pixels up at land 0.5.
                land = Math.Min(1, land + 0.015f);

                if (land == 1)
                {
                    // The blast copies the meteorite's origin so it appears where the star was
                    // drawn; only then is the meteorite dropped.
                    explode.SetAnimation(SPRITEGROUP, "star_explode", false, false, ANIMSPEED).SetOrigin(meteorite.Origin);
                    rings.SetAnimation(SPRITEGROUP, "star_rings", false, false, ANIMSPEED);
                    ringsFront.SetAnimation(SPRITEGROUP, "star_rings_front", false, false, ANIMSPEED);
                    meteorite = null;
                    BaseGame.camera.Shake(10);
                    SoundManager.PlayTracked("LuckyStar_Impact", Location.Center.ToVector2());
                }
                else if (land > 0.66f)
                    meteorite.SetAnimation(SPRITEGROUP, "star_big", true, false, ANIMSPEED);
            }
            //Extra rocks
            if(explode?.AnimationHitFrame(3) ?? false)
            {
                // Runs when the blast reaches frame 3. The pop starts and four fragments spawn,
                // with ids 0 to 3 giving each a different diagonal start velocity.
                pop.SetAnimation(SPRITEGROUP, "star_pop", false, false, ANIMSPEED);
                GameStatePlayGame.currentMap.AddDynamicGameObject(new StarFragment(Position, 0));
                GameStatePlayGame.currentMap.AddDynamicGameObject(new StarFragment(Position, 1));
                GameStatePlayGame.currentMap.AddDynamicGameObject(new StarFragment(Position, 2));
                GameStatePlayGame.currentMap.AddDynamicGameObject(new StarFragment(Position, 3));
            }
            //Explode to rock end
            if(explode?.AnimationEnded("star_explode") ?? false)
            {
                // Nulling explode stops it drawing and makes both explode checks false from now
                // on, so fragments are added only once.
                explode = null;
                rock.SetAnimation(SPRITEGROUP, "star_meteorite", false, false, ANIMSPEED).SetOrigin(new Vector2(48, 36));
            }

            //Rings end
            if (rings?.AnimationEnded() ?? false)
            {
                // ringsFront is cleared together with rings, keyed only on the rings animation
                // ending.
                rings = null;
                ringsFront = null;
            }
            //Pop end
            if (pop?.AnimationEnded("star_pop") ?? false)
            {
                // pop is reused. After star_pop it plays star_circles with a new origin, and smoke
                // starts alongside. The named AnimationEnded checks keep the two stages apart.
                pop.SetAnimation(SPRITEGROUP, "star_circles", false, false, ANIMSPEED).SetOrigin(new Vector2(24, 36));
                smoke.SetAnimation(SPRITEGROUP, "star_smoke", false, false, ANIMSPEED);
            }
            //Circles end
            if (pop?.AnimationEnded("star_circles") ?? false)
                pop = null;
            //Glyph start
            if(rock?.AnimationHitFrame(4) ?? false)
                glyph.sprite.SetAnimation(SPRITEGROUP, "star_glyph", false, false, ANIMSPEED);

            //Update all sprites
            meteorite?.Update(Position + new Vector2(0, MathHelper.Lerp(-800, 0, land)));
            explode?.Update(Position);
            rock?.Update(Position);
            rings?.Update(Position);
            ringsFront?.Update(Position);
            pop?.Update(Position);
            // The glyph is placed 74 pixels above the centre.
            glyph?.sprite.Update(Position + new Vector2(0, -74));
            // smoke is never nulled once created, so it is updated on every frame.
            smoke.Update(Position);

            //Pass draw z-sorting
            GameStatePlayGame.AddExtraDrawObject(glyph);
        }

        /// <summary>
        /// Fixed paint order: rings go behind everything, then star, blast, rock, smoke and pop,
        /// with ringsFront last so the ring wraps around the impact.
        /// </summary>
        public override void Draw(BaseGame game)
        {
            //Not an oldsprite needs to be drawn manually, in it's own order
            rings?.Draw();
            meteorite?.Draw();
            explode?.Draw();
            rock?.Draw();

            smoke?.Draw();
            pop?.Draw();
            ringsFront?.Draw();
        }

        /// <summary>
        /// The star does not carry over into another level.
        /// </summary>
        internal override void OnEnterLevel()
        {
            //Destroy this object
            GameStatePlayGame.currentMap.RemoveDynamicGameObject(this);
        }

        internal override string GetObjectInfo()
        {
            return "Lucky Star";
        }

        internal override bool HasSecondThing()
        {
            return false;
        }



        /// <summary>
        /// A collectable ore shard thrown out by the impact. It wanders, sparkles, can be picked up
        /// for a while, then rises off and removes itself.
        /// </summary>
        internal class StarFragment : InteractableObject
        {
            private Vector2 position;
            /// <summary>
            /// 900 updates of collectability; after that the shard starts rising away.
            /// </summary>
            private const int TIME_LIMIT = 15 * 60;
            private List<SpriteIDraw> sparkles;
            private Stack<Point> route;
            private Vector2 velocity;
            private Vector2 currentTarget;
            /// <summary>
            /// Sparkle spread in pixels; it grows by one every 4 global frames, up to 6.
            /// </summary>
            private int escapeOffsetRandomiser = 0;
            private Vector2 target;
            private int timer = 0;
            /// <summary>
            /// escape is a vertical offset added to height, and escapeVelocity accelerates it once
            /// TIME_LIMIT has passed.
            /// </summary>
            private float escape = 0;
            private float escapeVelocity = 0;
            /// <summary>
            /// Once set, the shard stops drawing, interacting and spawning sparkles. It is removed
            /// after its remaining sparkles fade.
            /// </summary>
            private bool invalid = false;
            private static readonly ItemLookup[] ORES = new ItemLookup[]
                { ItemLookup.Abysstone_Ore, ItemLookup.Copper_Ore, ItemLookup.Hyalite_Ore, ItemLookup.Iron_Ore,
                    ItemLookup.Luminium_Ore, ItemLookup.Shadderwryth_Ore, ItemLookup.Tin_Ore, ItemLookup.Zinc_Ore };
            private NewSprite sprite = null;
            private ItemLookup ore;


            public StarFragment() { }
            public StarFragment(Vector2 position, int id)
            {
                this.type = InteractType.LuckyStarFragment;

                // Picks a random ore from the eight, replaced by tin outside sandbox mode.
                this.ore = ORES[BaseGame.randgenerator.Next(ORES.Length)];

                if (!GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
                {
                    this.ore = ItemLookup.Tin_Ore;
                }

                this.position = position;

                this.Updateable = true;
                sparkles = new List<SpriteIDraw>();

                sprite = new NewSprite(2);
                // Palette slot 0 follows the chosen ore. The sparkles later share this same swap
                // instance, so the trail matches the shard.
                sprite.PaletteSwap = new PaletteSwapInstance("Ore");
                sprite.PaletteSwap.Set(0, Blacksmith.PaletteSwapIdForOre((int)ore));
                sprite.SetAnimation(SPRITEGROUP, "star_fragment", true, false, 5);
                sprite.SetOrigin(NewSprite.Origins.MiddleCenter);

                // Picks the first route. If no target is found the shard is invalid from the
                // start.
                NewPathfind();

                // Ids 0 to 3 throw fragments diagonally at 4 pixels per update on each axis; any
                // other id leaves velocity at zero.
                switch (id)
                {
                    case 0:
                        velocity = new Vector2(4, 4);
                        break;
                    case 1:
                        velocity = new Vector2(-4, 4);
                        break;
                    case 2:
                        velocity = new Vector2(4, -4);
                        break;
                    case 3:
                        velocity = new Vector2(-4, -4);
                        break;
                }
            }

            public override void Draw(BaseGame game)
            {
                if (!invalid)
                    sprite.Draw();
            }
            public override void Update()
            {
                //Height
                this.height = (float)Math.Sin(timer / 10.0f) * 4 + escape;
                timer++;

                // A quiet sparkle sound every 10 updates, with a random last argument between 0
                // and 0.198.
                if (timer % 10 == 0)
                    SoundManager.PlayTracked("LuckyStar_Sparkle", sprite.drawPosition, 0.1f, BaseGame.randgenerator.Next(100) / 500f);

                // Before the limit, escape eases 10% per update toward -40 (e.g. 0, -4, -7.6,
                // ...). After it, escapeVelocity drops by 0.01 per update, so escape goes from
                // about -40 to past -2500 in roughly 700 updates (0.005·n² ≈ 2460).
                if (timer > TIME_LIMIT)
                {
                    escapeVelocity -= 0.01f;
                    escape += escapeVelocity;
                }
                else
                    escape += (-40 - escape) * 0.1f;

                //Despawn timer
                if (escape < -2500)
                    invalid = true;

                // Removal waits for the trail to empty, so sparkles finish fading after the shard
                // itself has vanished.
                if (invalid && sparkles.Count == 0)
                {
                    GameStatePlayGame.currentMap.RemoveDynamicGameObject(this);
                    return;
                }


                // Steering toward currentTarget: the desired velocity is the unit direction times
                // 6, and the actual velocity moves 5% of the way there each update, curving
                // smoothly away from the diagonal start.
                Vector2 predictedVelocity = currentTarget - position;
                predictedVelocity.Normalize();
                predictedVelocity *= 6;
                velocity += (predictedVelocity - velocity) * 0.05f;
                position += velocity;

                // With no waypoints left, a new random destination is chosen once within 16 pixels
                // of the last one. Otherwise the next waypoint is taken as soon as the shard is
                // within 128 pixels, so it cuts corners instead of reaching each point.
                if (route == null || route.Count == 0)
                {
                    if (Vector2.Distance(currentTarget, position) < 16)
                        NewPathfind();
                }
                else
                {
                    if (Vector2.Distance(currentTarget, position) < 32 * 4)
                        SetNextTarget();
                }


                // Uses the game-wide frame counter, so the spread timing is shared by all
                // fragments.
                if (BaseGame.UpdateFrames % 4 == 0)
                    escapeOffsetRandomiser = Math.Min(escapeOffsetRandomiser + 1, 6);
                //Sparkle trail
                if (BaseGame.UpdateFrames % 3 == 0 && !invalid)
                {
                    // Adds a sparkle every third frame while valid, at the shard's height and draw
                    // position, offset by -r to r-1 on each axis. With r at 0, Next(0) returns 0
                    // and the sparkle sits exactly on the shard.
                    SpriteIDraw sparkle = new SpriteIDraw("Particles", "sparkle_ore_0", 2) { layer = DrawLayer.PLAYER, height = (int)height };
                    sparkle.sprite.SetAnimation("Particles", "sparkle_ore", false, false, 10 + BaseGame.randgenerator.Next(10));
                    sparkle.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                    sparkle.sprite.Update(sprite.drawPosition + new Vector2(-escapeOffsetRandomiser + BaseGame.randgenerator.Next(escapeOffsetRandomiser * 2), -escapeOffsetRandomiser + BaseGame.randgenerator.Next(escapeOffsetRandomiser * 2)));
                    sparkle.sprite.PaletteSwap = this.sprite.PaletteSwap;
                    sparkles.Add(sparkle);
                }
                // The whole trail list is handed over for depth sorting on every update.
                GameStatePlayGame.AddExtraDrawObject(sparkles);

                // Location is a 3x3 box shifted by height, while the 96x96 trigger area stays at
                // ground position.
                Location = new Rectangle((int)position.X - 1, (int)position.Y - 1 + (int)height, 3, 3);
                actualTriggerArea = new Rectangle((int)position.X - 48, (int)position.Y - 48, 96, 96);


                //Clear out from front and fade
                while (sparkles.Count > 0 && sparkles[0].sprite.Color.A == 0)
                    sparkles.Remove(sparkles[0]);

                // Only leading transparent sparkles are removed. A faded sparkle stays in the list
                // until every sparkle added before it is transparent too.
                foreach (var item in sparkles)
                {
                    // Updating at its own draw position keeps each sparkle where it spawned. After
                    // its animation ends, every channel drops by 8 per update, and the Color
                    // constructor clamps at 0, so alpha reaches 0 within 32 updates.
                    item.sprite.Update(item.sprite.drawPosition);

                    //Fade
                    if (item.sprite.AnimationEnded())
                        item.sprite.Color = new Color(item.sprite.Color.R - 8, item.sprite.Color.G - 8, item.sprite.Color.B - 8, item.sprite.Color.A - 8);
                }

                sprite.Update(position + new Vector2(0, height));

                // The base class's interaction update runs only while the shard is valid.
                if (!invalid)
                    base.Update();

                GetMaxHeight();
            }

            /// <summary>
            /// True for the first 900 updates while the shard is still valid.
            /// </summary>
            public bool CanCollect()
            {
                return timer < TIME_LIMIT && !invalid;
            }

            internal override void OnEnterLevel()
            {
                GameStatePlayGame.currentMap.RemoveDynamicGameObject(this);
            }

            internal void Collect()
            {
                if (invalid)
                    return;

                // Pickups in the first 60 updates are ignored.
                if (timer > 60)
                {
                    int starRating = 5;

                    if (!GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
                        starRating = 3;

                    // Marking the shard invalid ends it: drawing stops and removal follows once
                    // the sparkles fade. Sandbox gives rating 5, otherwise 3, and the count is 5
                    // or 6.
                    invalid = true;
                    PickupableObject acquired = new PickupableObject(this.ore);

                    acquired.StarRating = starRating;

                    acquired.Count = 5 + BaseGame.randgenerator.Next(2);
                    GameStatePlayGame.player.StoreObject(acquired, true, false, acquired.Count);
                }
            }

            private void NewPathfind()
            {
                // Tries up to 100 random targets within -1000..999 pixels on each axis. A target
                // is kept when its 64x64 box is outside interiors and its point is navigable.
                int doubler = 0;
                do
                {
                    target = position + new Vector2(-1000, -1000) + new Vector2(BaseGame.randgenerator.Next(2000), BaseGame.randgenerator.Next(2000));
                    Rectangle detectRect = new Rectangle((int)target.X - 32, (int)target.Y - 32, 64, 64);
                    if (!(GameStatePlayGame.IsInInteriorMask(detectRect, Editor_InteriorMasks.MaskTypes.Interior, Editor_InteriorMasks.MaskFilter.All, false) || !GameStatePlayGame.currentMap.IsNavigable(target.ToPoint())))
                        break;
                    doubler++;
                }
                while (doubler != 100);

                // All 100 tries failed, so the shard gives up and is removed once its sparkles are
                // gone.
                if (doubler == 100)
                {
                    invalid = true;
                    return;
                }

                Point current, destination;
                // Both ends snap to the nearest valid tiles. If either snap fails, or A* returns
                // null, currentTarget stays as it was. Update then retries once the shard is
                // within 16 pixels of that target.
                bool detectFirst = TopDownMap.TryGetNearestValidTile(TopDownMap.ToTilePoint(position.ToPoint()), out current);
                bool detectSecond = TopDownMap.TryGetNearestValidTile(TopDownMap.ToTilePoint(target.ToPoint()), out destination);

                if (detectFirst && detectSecond)
                {
                    route = AStar.CalculateRouteAStar(current, destination, false);
                    if (route != null)
                        SetNextTarget();
                }
            }

            private void SetNextTarget()
            {
                // Waypoints are popped in stack order, and each is offset by a random -32..31 on
                // both axes.
                currentTarget = route.Pop().ToVector2();
                currentTarget += new Vector2(-32, -32);
                currentTarget += new Vector2(BaseGame.randgenerator.Next(64), BaseGame.randgenerator.Next(64));
            }

            internal override string GetObjectInfo()
            {
                return "Lucky Star Fragment";
            }

            internal override bool HasSecondThing()
            {
                return false;
            }
        }
    }
}
