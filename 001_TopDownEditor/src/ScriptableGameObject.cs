/*
 * Abstract base for the objects placed in levels, serialized through XmlSerializer along with the
 * subclasses its XmlInclude attributes list. A placed instance is typically made by Copy from a
 * prefab and then Init, which anchors the collision component to Location and draws an InternalID
 * from the same static counter as GetNewID. Three timed motions (bounce or drop, push and throw)
 * each mark themselves active with a start time other than -1. BounceUpdate advances whichever are
 * active from the current game time and must be called every frame for the object to move. When a
 * motion runs its full duration, InWater is rechecked from the grid tile under the top-left
 * corner.
 */
using Microsoft.Xna.Framework;
using System;
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// XmlSerializer can only write or read a subclass through this base type when that subclass is
    /// listed here.
    /// </summary>
    [XmlInclude(typeof(ScriptObject_LevelExit))]
    [XmlInclude(typeof(ScriptObject_LevelMarker))]
    [XmlInclude(typeof(PickupableObject))]
    [XmlInclude(typeof(InteractableObject))]
    [XmlInclude(typeof(ScriptObject_Interior))]
    [XmlInclude(typeof(DestructibleObject))]
    [XmlInclude(typeof(SimplePickupableObject))]
    [XmlInclude(typeof(PlaceableObject))]
    [XmlInclude(typeof(CollisionObject))]
    [XmlInclude(typeof(ComboSpriteGameObject))]
    [XmlInclude(typeof(PlaceableAnimatedObject))]
    public abstract class ScriptableGameObject : IDraw
    {
        /// <summary>
        /// Copied from the prefab by Copy; separate from the InternalID that Init allocates.
        /// </summary>
        public int UniqueID;
        public string Name;
        public bool Drawable;
        public bool Updateable;
        public bool IsFlower;
        public ItemTraitType trait = ItemTraitType.NONE;
        public int TraitProbability = 100;
        public bool CanSink = true;
        public DrawLayer drawLayer = DrawLayer.PLAYER;
        /// <summary>
        /// Backing field for Hittable; as a private field it is not written by XmlSerializer, so it
        /// takes its value from code each time.
        /// </summary>
        private bool hittable;
        [XmlIgnore]
        public bool InWater;
        [XmlIgnore]
        public bool HorizontalFlip;

        public Rectangle Location;

        [XmlIgnore]
        public Component_Flower flowerComp;
        [XmlIgnore]
        public Component_InteractPoint interactComp;
        /// <summary>
        /// Unlike the flower and interact components, this one is serialized; SetupComponents and
        /// UpdateLocation re-anchor it to Location's top-left corner.
        /// </summary>
        public Component_Collision collisionComp;

        /// <summary>
        /// A start time of -1 marks a motion as idle. Push and throw last moveDuration, 0.6 s; a
        /// bounce rises for upDuration, 0.2 s, then falls for bounceDuration, 0.6 s, for 0.8 s in
        /// all.
        /// </summary>
        protected double startMoveTime = -1;
        protected double startThrowTime = -1;
        protected double moveDuration = .6;
        protected int moveStrength = 5;
        protected Vector2 moveDirection;
        protected double startBounceTime = -1;
        protected double upDuration = .2;
        protected double bounceDuration = .6;
        private int BounceHeight = 60;
        /// <summary>
        /// Shared by GetNewID and Init, so every call to either consumes a distinct value from one
        /// sequence for the process.
        /// </summary>
        static private int AllocatedIDs;
        int InternalID;
        /// <summary>
        /// Anchor position captured when a motion starts; each frame's eased offset is added to it
        /// rather than to the current Location.
        /// </summary>
        int startY;
        int startX;
        /// <summary>
        /// Total horizontal drift in pixels over a bounce or drop.
        /// </summary>
        int xChange=1;
        /// <summary>
        /// Chooses the drop path in BounceUpdate (a straight fall with linear drift) over the
        /// rise-then-fall bounce.
        /// </summary>
        bool drop;
        string endMoveSound;
        /// <summary>
        /// A throw checks for water once the bounce ease passes 90% of BounceHeight, that is within
        /// the last 6 pixels of a 60-pixel hop.
        /// </summary>
        private float bounceDeviationPercent = .9f;
        protected bool GridAligned;
        /// <summary>
        /// Makes the FirstBounce sound play once per bounce; it is cleared when the bounce ends.
        /// </summary>
        private bool firstbounce;

        [XmlIgnore]
        public bool ObeyCollision = true;

        [XmlIgnore]
        public bool Hittable
        {
            get { return hittable; }
            protected set { hittable = value; }
        }

        protected bool HasSunk
        {
            // True only when the object is in water and allowed to sink.
            get { return InWater && CanSink; }
        }

        public bool AtRest
        {
            // True only while none of the three motions is running.
            get { return startBounceTime == -1 && startMoveTime == -1 && startThrowTime == -1; }
        }

        [XmlIgnore]
        public bool IsGridAligned
        {
            get { return GridAligned; }
        }

        public enum SpriteFlip : byte { NONE = 0, HORIZONTAL = 1 }

        /// <summary>
        /// HorizontalFlip as a byte, 1 when flipped.
        /// </summary>
        [XmlIgnore]
        public byte Flip
        {
            get { return (byte)(HorizontalFlip ? SpriteFlip.HORIZONTAL : SpriteFlip.NONE); }
            // Any nonzero value written counts as flipped.
            set { HorizontalFlip = value != (byte)SpriteFlip.NONE; }
        }

        /// <summary>
        /// Per placement value set from the prefab's custom data; -1 when unset.
        /// </summary>
        [XmlIgnore]
        public int CustomData = -1;

        /// <summary>
        /// The home the object belongs to, -1 for none.
        /// </summary>
        public int HomeID = -1;

        [XmlIgnore]
        public Component_Light light;
        public Component_Audio audioComponent;
        public Component_Shadow shadowComponent;
        public Component_RainDrip dripComp;
        public Component_WaterZone water;
        public Component_CritterHidePlace critterHidePlaceComp;
        public Component_ShopSpecialisation shopComp;

        /// <summary>
        /// True while the object is flying after a throw.
        /// </summary>
        [XmlIgnore]
        public bool Thrown
        {
            get { return startThrowTime != -1; }
        }

        /// <summary>
        /// A new ID from the process-wide counter.
        /// </summary>
        public static int GetNewID()
        {
            // Returns the current counter value and then advances it, so the first call in a
            // process returns 0.
            return AllocatedIDs++;
        }

        /// <summary>
        /// The sprite the object draws with, -1 when it has no single sprite.
        /// </summary>
        public virtual int GetSprite()
        {
            return -1;
        }

        /// <summary>
        /// Whether GetSprite indexes the expanded sprite list rather than the plain one.
        /// </summary>
        public virtual bool IsSpriteExpanded()
        {
            return false;
        }

        /// <summary>
        /// Drawn in the editor's prefab panels, by default as in game.
        /// </summary>
        public virtual void DrawEditor(MonoProtoFramework.BaseGame game)
        {
            Draw(game);
        }

        /// <summary>
        /// Sends a thrown object back the way it came.
        /// </summary>
        internal void ReverseThrowDirection()
        {
            // Negates both axes but leaves the throw's start point and time as they are;
            // RestartThrowFromHere resets those.
            moveDirection = -moveDirection;
        }

        /// <summary>
        /// Starts a thrown object's flight again from where it is, as if freshly thrown.
        /// </summary>
        internal void RestartThrowFromHere()
        {
            // Keeps direction, strength and BounceHeight, and restarts the 0.6 s timing and the
            // anchor from the current position.
            startThrowTime = MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds;
            startX = Location.X;
            startY = Location.Y;
        }

        public virtual void HandleNewDay(int levelID)
        {
            ReactToDayChange();
        }

        public virtual void HandleNewHour(int levelID)
        {
            ReactToTimeChange();
        }

        /// <summary>
        /// Every object starts with the placeholder Name "Name" until Copy or deserialization sets
        /// it.
        /// </summary>
        public ScriptableGameObject()
        {
            Name = "Name";
        }

        /// <summary>
        /// Copies a prefab's settings into this instance. Components with copy constructors get
        /// fresh copies, so edits to the instance leave the prefab's copies alone, while shopComp
        /// is shared by reference. Fields not copied here, such as CanSink, HomeID and
        /// HorizontalFlip, keep their current values.
        /// </summary>
        internal void Copy(ScriptableGameObject existing)
        {
            Name = existing.Name;
            Drawable = existing.Drawable;
            Updateable = existing.Updateable;
            GridAligned = existing.GridAligned;
            Location = new Rectangle(existing.Location.Location, existing.Location.Size);
            trait = existing.trait;
            UniqueID = existing.UniqueID;
            TraitProbability = existing.TraitProbability;
            IsFlower = existing.IsFlower;
            drawLayer = existing.drawLayer;
            if (existing.collisionComp != null)
            {
                collisionComp = new Component_Collision(existing.collisionComp);
            }
            CustomData = existing.CustomData;
            audioComponent = existing.audioComponent != null ? new Component_Audio(existing.audioComponent) : null;
            shadowComponent = existing.shadowComponent != null ? new Component_Shadow(existing.shadowComponent) : null;
            dripComp = existing.dripComp != null ? new Component_RainDrip(existing.dripComp) : null;
            water = existing.water != null ? new Component_WaterZone(existing.water) : null;
            // The hide-place copy is given this object, not the prefab, as its owner.
            critterHidePlaceComp = existing.critterHidePlaceComp != null ? new Component_CritterHidePlace(existing.critterHidePlaceComp, this) : null;
            shopComp = existing.shopComp;
        }

        /// <summary>
        /// Call after Location is set, since SetupComponents anchors the collision component to it;
        /// the InternalID taken here is what GetAddress returns.
        /// </summary>
        public virtual void Init()
        {
            SetupComponents();
            InternalID = AllocatedIDs;
            AllocatedIDs++;
        }

        /// <summary>
        /// Initialises the object with a placement's custom data (-1 for none).
        /// </summary>
        public void Init(int customData)
        {
            // CustomData is set before Init runs, so an override of Init can already read it.
            CustomData = customData;
            Init();
        }

        public virtual bool EquivalentTo(object obj)
        {
            var existing = obj as ScriptableGameObject;
            // Compares only these six settings; Name, Location and components do not count, and
            // CollisionObject narrows this to a type test.
            return existing != null && Drawable == existing.Drawable && Updateable == existing.Updateable && trait == existing.trait && TraitProbability == existing.TraitProbability&&CanSink==existing.CanSink;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Each call creates a new flower component for flowers and re-anchors any collision
        /// component to the current top-left corner.
        /// </summary>
        public void SetupComponents()
        {
            if (IsFlower)
            {
                flowerComp = new Component_Flower();
            }
            if (collisionComp != null)
            {
                collisionComp.Init(Location.Location);
            }
        }

        internal virtual void PlaceSecondThingRelativeToLocation()
        {
        }

        internal virtual void AdjustLocation(int x, int y)
        {
            // Shifts by a delta without re-anchoring collision or rechecking water, unlike
            // UpdateLocation.
            Location.X += x;
            Location.Y += y;
        }

        internal virtual void UpdateLocation(Point p)
        {
            // Moves the top-left corner and keeps the size, then rechecks water and re-anchors the
            // collision component to the new corner.
            Location.X = p.X;
            Location.Y = p.Y;

            CheckIfLocationNowInWater();
            if (collisionComp != null)
            {
                collisionComp.Init(Location.Location);
            }
        }

        internal virtual void UpdateSize(int width, int height)
        {
            // Sizes below 1 are clamped to 1, so (0, -5) gives a 1 by 1 rectangle.
            Location.Width = width > 0 ? width : 1;
            Location.Height = height > 0 ? height : 1;
        }

        /// <summary>
        /// Starts a 0.8 s rise-and-fall using the current BounceHeight (60 unless Drop or Throw
        /// changed it). Unlike Drop, it does not move the object until the next BounceUpdate.
        /// </summary>
        public void BounceAround(float strength = 1f)
        {
            //FALL/BOUNCE/RANDOM_LOCATION(s)
            startBounceTime = MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds;
            startY = Location.Y;
            startX = Location.X;
            drop = false;
            // Horizontal drift is from -100 to 99 pixels over the whole bounce, times strength.
            xChange = (int)(MonoProtoFramework.BaseGame.randgenerator.Next(-100, 100) * strength);
        }

        internal void ClearMomentum()
        {
            // Stops all motions where the object stands, with no end sound and no water check.
            startBounceTime = -1;
            startMoveTime = -1;
            startThrowTime = -1;
        }

        /// <summary>
        /// On the first update the object sits BounceHeight above where it was and then bounces
        /// down to its original Y over 0.8 s, sliding inXChange pixels at a steady rate. With a
        /// height of 40 it starts 40 pixels up and lands back on its starting row.
        /// </summary>
        public void Drop(int inXChange, int bounceheight)
        {
            //FALL/BOUNCE/RANDOM_LOCATION(s)
            startBounceTime = MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds;
            startY = Location.Y;
            startX = Location.X;
            BounceHeight = bounceheight;
            drop = true;
            xChange = inXChange;
            BounceUpdate();
        }

        /// <summary>
        /// The tick sound plays only when the object overlaps the screen. The object travels
        /// strength × 5 pixels along facingDirection over 0.6 s with a quartic ease-out, so
        /// strength 3 facing (1, 0) moves it 15 pixels right.
        /// </summary>
        internal void PushAround(Vector2 facingDirection, int strength, string EndSound)
        {
            if(IsOnScreen())
            {
                MonoProtoFramework.SoundManager.PlaySound("UITick", -1);
            }
            startMoveTime = MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds;
            moveDirection = facingDirection;
            moveStrength = strength * 5;
            startY = Location.Y;
            startX = Location.X;
            endMoveSound = EndSound;
            BounceUpdate();
        }


        /// <summary>
        /// Unlike a push, the sound always plays. InWater is cleared so the flight starts dry, and
        /// BounceHeight is reset to 60 for the hop.
        /// </summary>
        internal void Throw(Vector2 facingDirection, int strength)
        {
            //FALL/BOUNCE/RANDOM_LOCATION(s)
            MonoProtoFramework.SoundManager.PlaySound("UITick", -1);
            startThrowTime = MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds;
            moveDirection = facingDirection;
            InWater = false;

            moveStrength = strength * 5;
            startY = Location.Y;
            startX = Location.X;
            BounceHeight = 60;
            BounceUpdate();
        }

        /// <summary>
        /// The three blocks below are independent, so more than one motion can advance in the same
        /// frame.
        /// </summary>
        protected void BounceUpdate()
        {
            if (startBounceTime != -1)
            {
                // After 0.8 s the bounce ends with its sound and a water check, leaving the object
                // at whatever position the last frame set.
                if (startBounceTime + bounceDuration + upDuration < MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds)
                {
                    MonoProtoFramework.SoundManager.PlaySound("EndBounce", -1);
                    startBounceTime = -1;
                    firstbounce = false;
                    //Reached final destination
                    CheckIfLocationNowInWater();
                }
                else
                {
                    if (drop)
                    {
                        // A drop moves X linearly and eases Y from BounceHeight above the start
                        // down to the start, bouncing, across the full 0.8 s.
                        Location.X = startX + (int)MonoProtoFramework.PennerDoubleAnimation.Linear(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds - startBounceTime, 0, xChange, bounceDuration + upDuration);
                        Location.Y = startY - BounceHeight + (int)MonoProtoFramework.PennerDoubleAnimation.BounceEaseOut(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds - startBounceTime, 0, BounceHeight, bounceDuration + upDuration);
                    }
                    else
                    {
                        //Calculate current position
                        Location.X = startX + (int)MonoProtoFramework.PennerDoubleAnimation.CubicEaseOut(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds - startBounceTime, 0, xChange, bounceDuration + upDuration);
                        // For a 60-pixel bounce, Y rises with a cubic ease-out to 60 above the
                        // start at 0.2 s, then falls with a bounce ease to the start by 0.8 s.
                        if (startBounceTime + upDuration < MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds)
                        {
                            Location.Y = startY - BounceHeight + (int)MonoProtoFramework.PennerDoubleAnimation.BounceEaseOut(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds - (startBounceTime + upDuration), 0, BounceHeight, bounceDuration);
                        }
                        else
                        {
                            // The sound is triggered on the first frame of the rising phase.
                            if (!firstbounce)
                            {
                                firstbounce = true;
                                MonoProtoFramework.SoundManager.PlaySound("FirstBounce", -1);
                            }
                            Location.Y = startY + (int)MonoProtoFramework.PennerDoubleAnimation.CubicEaseOut(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds - startBounceTime, 0, -BounceHeight, upDuration);
                        }
                    }
                }
            }
            if (startMoveTime != -1)
            {
                // After 0.6 s the push ends, playing its end sound if one was given and rechecking
                // water.
                if (startMoveTime + moveDuration < MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds)
                {
                    startMoveTime = -1;
                    if (endMoveSound != null)
                    {
                        MonoProtoFramework.SoundManager.PlaySound(endMoveSound, -1);
                    }
                    CheckIfLocationNowInWater();
                }
                else
                {
                    Vector2 idealMovement = new Vector2();
                    // Each axis with a zero direction holds its current coordinate; the others
                    // head for start plus the eased distance for the elapsed time.
                    if (moveDirection.X != 0)
                    {
                        idealMovement.X = startX + (float)MonoProtoFramework.PennerDoubleAnimation.QuartEaseOut(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds - startMoveTime, 0, moveStrength * moveDirection.X, moveDuration);
                    }
                    else
                    {
                        idealMovement.X = Location.X;
                    }
                    if (moveDirection.Y != 0)
                    {
                        idealMovement.Y = startY + (float)MonoProtoFramework.PennerDoubleAnimation.QuartEaseOut(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds - startMoveTime, 0, moveStrength * moveDirection.Y, moveDuration);
                    }
                    else
                    {
                        idealMovement.Y = Location.Y;
                    }
                    if (ObeyCollision)
                    {
                        // The map returns the position the move may actually reach and can change
                        // moveDirection through the ref argument; this reads
                        // GameStatePlayGame.currentMap.
                        Location.Location = GameStatePlayGame.currentMap.CheckMovementForCollision(Location, idealMovement - Location.Location.ToVector2(), ref moveDirection);
                    }
                    else
                    {
                        Location.Location = idealMovement.ToPoint();
                    }
                    // If collision zeroed the direction, the push stops at once, without the end
                    // sound or a water check.
                    if (moveDirection == Vector2.Zero)
                    {
                        startMoveTime = -1;
                    }
                }
            }
            if (startThrowTime != -1)
            {
                // After 0.6 s the throw ends with a water check and a splash when it lands in
                // water.
                if (startThrowTime + moveDuration < MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds)
                {
                    startThrowTime = -1;
                    //Reached final destination
                    CheckIfLocationNowInWater();
                    if (InWater)
                    {
                        InWaterReaction();
                    }
                }
                else
                {
                    //Calculate current position
                    Vector2 idealMovement = new Vector2();
                    if (moveDirection.X != 0)
                    {
                        idealMovement.X = startX + (float)MonoProtoFramework.PennerDoubleAnimation.QuartEaseOut(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds - startThrowTime, 0, moveStrength * moveDirection.X, moveDuration);
                    }
                    else
                    {
                        idealMovement.X = Location.X;
                    }
                    if (moveDirection.Y != 0)
                    {
                        idealMovement.Y = startY + (float)MonoProtoFramework.PennerDoubleAnimation.QuartEaseOut(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds - startThrowTime, 0, moveStrength * moveDirection.Y, moveDuration);
                    }
                    else
                    {
                        // A throw with no vertical direction uses startY as its baseline, not the
                        // current Y as a push does.
                        idealMovement.Y = startY;
                    }

                    // Saved because the collision check below may zero moveDirection.Y.
                    float saveDirectionY = moveDirection.Y ;
                    if (saveDirectionY != 0)
                    {
                        //We start by going up if our moveDirection.Y is -1
                        var quartEaseOut = (float)MonoProtoFramework.PennerDoubleAnimation.BounceEaseOut(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds - startThrowTime, 0, BounceHeight, moveDuration);
                        // The hop offset runs from -BounceHeight at the start to 0 on landing,
                        // added to the vertical travel.
                        idealMovement.Y = idealMovement.Y - BounceHeight + quartEaseOut;
                        // Near landing a vertical throw can end early when it comes down on water,
                        // splashing and stopping the flight.
                        if (quartEaseOut > bounceDeviationPercent * BounceHeight)
                        {
                            CheckIfLocationNowInWater();
                            if (InWater)
                            {
                                InWaterReaction();
                                startThrowTime = -1;
                            }
                        }
                    }
                  
                    // The whole intended delta, including the hop for vertical throws, goes
                    // through the map's collision check.
                    Location.Location = GameStatePlayGame.currentMap.CheckMovementForCollision(Location, idealMovement - Location.Location.ToVector2(), ref moveDirection);
                    // When no vertical direction remains, either because the throw was horizontal
                    // or because collision has just zeroed it, the hop is applied to the Y the map
                    // returned.
                    if (moveDirection.Y == 0)
                    {
                        // Only on the frame collision zeroes the vertical direction, startY is
                        // moved by the vertical distance covered so far, so later frames keep that
                        // row as their baseline.
                        if (saveDirectionY != 0)
                        {
                            //We start by going up if our moveDirection.Y is -1
                            startY += (int)MonoProtoFramework.PennerDoubleAnimation.QuartEaseOut(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds - startThrowTime, 0, moveStrength * saveDirectionY, moveDuration);
                        }
                        var quartEaseOut = (float)MonoProtoFramework.PennerDoubleAnimation.BounceEaseOut(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds - startThrowTime, 0, BounceHeight, moveDuration);
                        Location.Y = Location.Y - BounceHeight + (int)quartEaseOut;
                        if (quartEaseOut > bounceDeviationPercent*BounceHeight)
                        {
                            CheckIfLocationNowInWater();
                            if (InWater)
                            {
                                InWaterReaction();
                                startThrowTime = -1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emits a burst of water-coloured particles from the object's centre and plays the splash
        /// sound.
        /// </summary>
        private void InWaterReaction()
        {
            GameStatePlayGame.pengine.AddEmitter(new MonoProtoFramework.ParticleEmitter(Location.Center.ToVector2(), new Vector2(0, -1), .5f, 10, -90, 80, 10, GameStatePlayGame.WATER_COLOR, 200,true,false, 0));
            MonoProtoFramework.SoundManager.PlaySound("WaterSplash", -1);
        }

        public void CheckIfLocationNowInWater()
        {
            // Leaves InWater unchanged when there is no map or the top-left corner lies off the
            // grid. The grid is indexed by row, column and layer; with 16-pixel tiles, a Location
            // of (40, 70) reads row 4, column 2.
            if (GameStatePlayGame.currentMap == null || Location.X < 0 || Location.Y < 0
                || Location.Y / GameStatePlayGame.currentMap.actualTileSize >= GameStatePlayGame.currentMap.grid.GetLength(0)
                || Location.X / GameStatePlayGame.currentMap.actualTileSize >= GameStatePlayGame.currentMap.grid.GetLength(1))
            {
                return;
            }
            // Any water tile in layers 0 to 2 under the top-left corner makes the object count as
            // in water.
            InWater = GameStatePlayGame.currentMap.IsWaterTile(GameStatePlayGame.currentMap.grid[Location.Y / GameStatePlayGame.currentMap.actualTileSize, Location.X / GameStatePlayGame.currentMap.actualTileSize, 0])
                || GameStatePlayGame.currentMap.IsWaterTile(GameStatePlayGame.currentMap.grid[Location.Y / GameStatePlayGame.currentMap.actualTileSize, Location.X / GameStatePlayGame.currentMap.actualTileSize, 1])
                || GameStatePlayGame.currentMap.IsWaterTile(GameStatePlayGame.currentMap.grid[Location.Y / GameStatePlayGame.currentMap.actualTileSize, Location.X / GameStatePlayGame.currentMap.actualTileSize, 2]);
        }

        internal virtual void ReactToTimeChange()
        {
        }

        internal virtual void DebugInstantGrow()
        {
        }

        internal virtual void DrawSummaryInfo(MonoProtoFramework.BaseGame game)
        {
        }

        internal virtual void DrawDebug(MonoProtoFramework.BaseGame game)
        {
        }

        internal virtual void DrawCollision(MonoProtoFramework.BaseGame game)
        {
            if (collisionComp != null)
            {
                game.DrawColoredRectangle(collisionComp.collision, Color.Red * .5f);
            }
        }

        internal virtual void WaterObject()
        {
        }

        internal virtual void GatherObject()
        {
        }

        internal virtual void MoveSecondThing(int x, int y)
        {
        }

        internal virtual void UpdateSecondThingSize(int width, int height)
        {
        }

        public virtual int GetMaxHeight()
        {
            // Uses the collision box's bottom when there is one, otherwise the bottom of Location.
            if (collisionComp != null)
            {
                return collisionComp.collision.Bottom;
            }
            return Location.Bottom;
        }

        public int GetAddress()
        {
            // The ID taken in Init; 0 for an object that has not been initialised.
            return InternalID;
        }

        public int GetLayer()
        {
            return (int)drawLayer;
        }

        public virtual bool IntersectsSecondThing(Rectangle mouseRelativePosition)
        {
            return false;
        }

        internal virtual void DrawUI(MonoProtoFramework.BaseGame game)
        {
        }

        internal virtual bool CanPutInBottle(bool Enclosed)
        {
            return false;
        }

        public virtual void ReactToHit(Vector2 attackDirection,bool causeDamage)
        {
        }

        public virtual bool IsOnScreen()
        {
            // Compares Location with the pixel window; PushAround uses it to decide whether to
            // play its tick sound.
            return Location.Intersects(MonoProtoFramework.BaseGame.PixelWindowRect);
        }

        internal bool CollisionContains(Point location)
        {
            // Objects without a collision component never contain a point, unlike CollidesWith,
            // which falls back to Location.
            return collisionComp != null && collisionComp.collision.Contains(location);
        }

        internal virtual bool CollidesWith(Rectangle projectilePosition)
        {
            // Tests the collision box when present, otherwise the whole Location.
            if (collisionComp != null)
            {
                return collisionComp.collision.Intersects(projectilePosition);
            }
            return Location.Intersects(projectilePosition);
        }

        internal virtual void ReactToDayChange()
        {
        }

        internal virtual void OnEnterLevel()
        {
        }

        /// <summary>
        /// Whether a placed instance can be given its own size in the editor; most cannot.
        /// </summary>
        internal virtual bool IsInstanceResizable()
        {
            return false;
        }

        /// <summary>
        /// Draws the object with its lower MistHeight pixels in mist; by default it is drawn whole.
        /// </summary>
        public virtual void DrawPartial(MonoProtoFramework.BaseGame game, int MistHeight)
        {
            Draw(game);
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Every concrete subclass supplies these; CollisionObject, for example, returns
        /// "Collision" and false.
        /// </summary>
        public abstract void Draw(MonoProtoFramework.BaseGame game);
        internal abstract string GetObjectInfo();
        internal abstract bool HasSecondThing();

        /// <summary>
        /// Whether the object is remembered with its level when the player leaves; most are not.
        /// </summary>
        internal virtual bool ShouldSave()
        {
            // By default a placed object is not kept with its level; subclasses may override this.
            return false;
        }
    }
}
