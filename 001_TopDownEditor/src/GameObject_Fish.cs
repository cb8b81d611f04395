/*
 * A fish that swims between water tiles and reacts to nearby attraction events. Attractions close
 * to the fish raise its fear and farther ones raise its interest: interest pulls its destination
 * onto the source, while fear or too much interest sends it to another nearby water tile. The
 * MovementComponent holds the real position, and each move step copies it back into Location and
 * re-centres the Collision box. A hooked or landed fish stops updating, and FadeAndRemove starts a
 * countdown that ends with the fish being removed from the current map.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class GameObject_Fish : ScriptableGameObject
    {
        public bool FishHooked = false;
        /// <summary>
        /// An owl is after this fish.
        /// </summary>
        public bool OwlTarget = false;
        public bool FishOutOfWater = false;
        private static int FramesToFade = 10;
        /// <summary>
        /// Number of stationary move steps to wait before picking a new destination; it starts at
        /// 0, so the first step without movement picks one at once.
        /// </summary>
        private int holdCount = 0;
        private MovementComponent moveComp = null;
        public Point Destination;
        public Point Start;
        /// <summary>
        /// A source nearer than SCARED_RADIUS adds fear; a source from SCARED_RADIUS up to
        /// INTERESTED_RADIUS adds interest; anything farther does nothing.
        /// </summary>
        private static int SCARED_RADIUS = 50;
        private static int INTERESTED_RADIUS = 200;
        private static int MIN_INTERESTED_LEVEL_TO_MOVE = 50;
        private static int MIN_INTERESTED_LEVEL_TO_IGNORE = 25;
        private static int MAX_INTERESTED_LEVEL = 100;
        private Rectangle Collision;
        private int AnimFrame = 0;
        private int MAX_ANIM_FRAMES = 4;
        /// <summary>
        /// Movement, decay and animation only run on every fifth Update call.
        /// </summary>
        private int FRAMES_TILL_MOVE = 5;
        private int fishMoveFrame = 0;
        private int InterestedLevel = 0;
        private int ScaredLevel = 0;

        public GameObject_Fish(Rectangle loc, Color Col, int FishType)
        {
            FishID = FishType;

            Updateable = true;
            Location = loc;
            moveComp = new MovementComponent(loc.X, loc.Y, loc.Width, loc.Height, loc.Width, loc.Height, null);
            moveComp.IgnoreThrowCollision = true;
            moveComp.IgnoreGroundCollision = true;
            // The destination starts at the fish's own position, so it stays put until the
            // stationary branch in Update picks a real target.
            this.Destination.X = moveComp.Location.X;
            this.Destination.Y = moveComp.Location.Y;

            // A 16x16 hit box centred on the sprite; for a 32x32 fish at (100,100) the centre is
            // (116,116) and the box is (108,108,16,16).
            Collision.Width = 16;
            Collision.Height = 16;
            Collision.X = Location.Center.X - Collision.Width / 2;
            Collision.Y = Location.Center.Y - Collision.Height / 2;

            Start = moveComp.Location.Location;
            FishColor = Col;

        }

        internal override bool CollidesWith(Rectangle projectilePosition)
        {
            return Collision.Intersects(projectilePosition);
        }

        internal override bool ShouldSave()
        {
            return false;
        }

        /// <summary>
        /// Base sprite indices for the four facings, 8 apart; Draw adds AnimFrame (0 to 3) to the
        /// chosen base.
        /// </summary>
        int fishspriteRight = 30100;
        int fishspriteDown = 30108;
        int fishspriteLeft = 30116;
        int fishspriteUp = 30124;
        public int FishID = 34;
        Color FishColor = Color.Black;
        /// <summary>
        /// -1 means not fading; otherwise it counts the frames left before removal.
        /// </summary>
        int FadeFrames = -1; //used for where we want to slow fade

        public override void Draw(BaseGame game)
        {
            int SpriteToDraw = fishspriteDown;
            // Left covers 135 up to 225 degrees and right covers 315 or more, or below 45; because
            // the right test uses "or", any angle under 45 counts as right.
            float facingAngle = VectorMath.GetAngleForVectorInDegrees(moveComp.FacingDirection);

            // check for facing left
            if (facingAngle >= 180 - 45 && facingAngle < 180 + 45)
            {
                SpriteToDraw = fishspriteLeft;
            }
            // check for facing right
            else if (facingAngle >= 360 - 45 || facingAngle < 0 + 45)
            {
                SpriteToDraw = fishspriteRight;
            }
            // check for facing up
            else if (facingAngle >= 180 + 45 && facingAngle < 360 - 45)
            {
                SpriteToDraw = fishspriteUp;
            }
            // check for facing down
            else if (facingAngle >= 0 + 45 && facingAngle < 180 - 45)
            {
                SpriteToDraw = fishspriteDown;
            }

            SpriteToDraw += AnimFrame;

            // A landed fish is drawn with its loot item's sprite in full colour, a hooked one is
            // tinted grey, and a free one is drawn in its own colour at half strength.
            if (FishOutOfWater)
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(LootManager.FullItemList[FishID].spriteIdx), Location.Location.ToVector2(), Color.White);
            }
            else if (FishHooked)
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(SpriteToDraw), Location.Location.ToVector2(), Color.LightSlateGray);
            }
            else
            {
                if (FadeFrames == -1)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(SpriteToDraw), Location.Location.ToVector2(), FishColor * 0.5f);
                }
                else
                {
                    // Strength is FadeFrames times 0.05, so 10 frames give 0.5 (the same as the
                    // normal draw) and it drops to 0.05 at 1.
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(SpriteToDraw), Location.Location.ToVector2(), FishColor * ((float)FadeFrames * 0.05f));
                }
            }

            if (GameStatePlayGame.DrawCollision)
            {
                game.DrawRectOutline(Color.Red, Collision, 1);
            }

            if (GameStatePlayGame.DrawFishDebug)
            {
                game.DrawCircle(Location.Center.ToVector2(), (float)SCARED_RADIUS, Color.Purple * 0.1f, 2, 24);
                game.DrawCircle(Location.Center.ToVector2(), (float)INTERESTED_RADIUS, Color.Green * 0.1f, 2, 24);
                game.DrawString(InterestedLevel + " : " + ScaredLevel, Location.Center.ToVector2(), Microsoft.Xna.Framework.Color.White);
                game.DrawLine(Color.White, Location.Center.ToVector2(), Destination.ToVector2());
            }
        }

        internal void FadeAndRemove()
        {
            FadeFrames = FramesToFade;

        }

        public override void Update()
        {

            // Hooked or landed fish are frozen, and all fish pause while AI is disabled or a sim
            // is selected.
            if (FishHooked || FishOutOfWater) { return; }
            if (GameStatePlayGame.DisableAI || GameStatePlayGame.selectedSim != null) { return; }
            // When the countdown reaches 0, the fish is removed and returns before any movement;
            // calling FadeAndRemove again restarts it at 10.
            if (FadeFrames != -1)
            {
                FadeFrames--;
                if (FadeFrames == 0)
                {
                    GameStatePlayGame.currentMap.RemoveDynamicGameObject(this);
                    return;
                }
            }

            fishMoveFrame++;
            // The counter is compared with == and reset here, so it cycles through 1 to 5.
            if (fishMoveFrame == FRAMES_TILL_MOVE)
            {
                fishMoveFrame = 0;
                moveComp.Update();
                moveComp.ProcessMoveTowardsDestination(Destination);

                if (InterestedLevel > 0)
                {
                    // Next(n) returns 0 to n-1, so with an interest of 30 the chance of losing a
                    // point is 10 in 30; levels 1 and 2 give n/3 = 0 and never decay here.
                    if (BaseGame.randgenerator.Next(InterestedLevel) < InterestedLevel / 3)
                    {
                        InterestedLevel--;
                    }

                    // Below 25, the fish wanders off with a 1-in-n chance; at level 1, Next(1) is
                    // always 0, so it always leaves.
                    if (InterestedLevel < MIN_INTERESTED_LEVEL_TO_IGNORE && BaseGame.randgenerator.Next(InterestedLevel) == 0)
                    {
                        Destination = GameStatePlayGame.currentMap.GetNearbyWaterTileLocationToGoTo(Location.Location);
                    }
                }

                // Copy the moved position back, since drawing and the collision box use Location,
                // not the movement component.
                Location.X = moveComp.Location.X;
                Location.Y = moveComp.Location.Y;

                Collision.X = Location.Center.X - Collision.Width / 2;
                Collision.Y = Location.Center.Y - Collision.Height / 2;

                if (moveComp.MovedThisFrame == false)
                {
                    // Once the hold has run out, choose a new tile, clear interest and fear, and
                    // wait 5 to 14 stationary steps before choosing again.
                    if (holdCount == 0)
                    {
                        Destination = GameStatePlayGame.currentMap.GetNearbyWaterTileLocationToGoTo(Location.Location);
                        InterestedLevel = 0;
                        ScaredLevel = 0;
                        holdCount = 5 + BaseGame.randgenerator.Next(10);
                    }
                    else
                    {
                        holdCount--;
                    }
                }
                else // moved
                {
                    // The animation frame only advances while the fish is moving, wrapping from 3
                    // back to 0.
                    AnimFrame++;
                    if (AnimFrame >= MAX_ANIM_FRAMES)
                    {
                        AnimFrame = 0;
                    }
                }
            }

        }

        internal override bool HasSecondThing()
        {
            return false;
        }

        /// <summary>
        /// Builds the loot pickup for this fish's item ID, placed at the fish's top-left corner.
        /// </summary>
        internal PickupableObject ConvertToPickup()
        {
            //get a new one based on this
            PickupableObject pickup = LootManager.GetNewPickupableBasedOnID(FishID);
            pickup.Location.X = Location.X;
            pickup.Location.Y = Location.Y;
            return pickup;
        }

        internal override string GetObjectInfo()
        {
            return "Fish";
        }

        internal void HandleFishAttract(Vector2 center, int interest, int scariness)
        {
            // Distance is measured from the source to the fish's centre, not to its corner.
            var dist = Vector2.Distance(center, Location.Center.ToVector2());
            if (dist < SCARED_RADIUS)
            {
                ScaredLevel += scariness;
            }
            else if (dist < INTERESTED_RADIUS)
            {
                // Closer sources add more; at distance 100 the bonus is (200-100)/200*30 = 15 on
                // top of interest.
                InterestedLevel += interest + (int)((INTERESTED_RADIUS - dist) / INTERESTED_RADIUS * 30);
            }

            // Fear of 50 or more wins over interest and sends the fish to a new tile on every
            // call.
            if (ScaredLevel >= 50)
            {
                Destination = GameStatePlayGame.currentMap.GetNearbyWaterTileLocationToGoTo(Location.Location);
            }
            else if (InterestedLevel >= MIN_INTERESTED_LEVEL_TO_MOVE && BaseGame.randgenerator.Next(3) == 1)
            {
                // scared them off

                if (InterestedLevel > MAX_INTERESTED_LEVEL)
                {
                    // Too much interest (over 100) also drives the fish away and adds 40 fear.
                    Destination = GameStatePlayGame.currentMap.GetNearbyWaterTileLocationToGoTo(Location.Location);
                    ScaredLevel += 40;
                }
                else
                {
                        // Destination is a top-left corner, so half the fish's size is subtracted
                        // to put its centre on the source.
                        Destination = center.ToPoint() - new Point(Location.Width / 2, Location.Height / 2);
                    
                }
            }

        }
    }
}
