/*
 * Simulates a fired arrow that moves in fixed 2-unit ground steps toward a target point, with
 * speed setting the number of steps per frame. When the ground point reaches the target, the
 * closest opponent is checked for collision. A hit applies bow damage and an elemental follow-up,
 * and sometimes a reflection relaunches the arrow at another node. A miss extends the path to
 * three times the launch distance and drops the drawn arrow along a sine curve until it lands.
 * Moon arrows take a separate arced path in UpdateMoon, landed arrows count frames and then
 * deactivate, and Launch is the only way to start a flight.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using TopDownEditor;

namespace TopDownEditor.Combat.Items
{
    class Arrow : Item
    {
        Vector2 startPosition;
        Vector2 middlePosition;
        Vector2 endPosition;
        /// <summary>
        /// Point the ground position is steered toward; it starts as the target and is moved out to
        /// three times the launch distance after a miss.
        /// </summary>
        Vector2 endPositionHeightOffset;
        /// <summary>
        /// The arrow's point on the floor; Position, the drawn point, is derived from it plus a
        /// vertical drop once the arrow has passed its target.
        /// </summary>
        Vector2 groundPosition;

        /// <summary>
        /// Launch distance, used both for speed and for the drop curve after a miss.
        /// </summary>
        float totalDistance;
        /// <summary>
        /// Largest vertical drop after passing the target; set to 64 on each launch.
        /// </summary>
        float heightMultiplier;

        bool launched;
        public bool Landed { get; private set; }

        /// <summary>
        /// True once the arrow has missed and is flying past its target; it switches on the drop
        /// and the speed floor.
        /// </summary>
        bool passTarget;
        bool hit;
        float remainingStamina;

        public enum ArrowType
        {
            Normal,
            Fire,
            Ice,
            Lightning,
            Moon
        }

        ArrowType type;
        /// <summary>
        /// Locations already struck during one launch chain; only an initial launch clears it, so
        /// reflected relaunches cannot strike the same location twice.
        /// </summary>
        List<CharacterNode.Locations> locationsHit;
        /// <summary>
        /// Frames since landing; reaching 30, or 15 for Moon arrows, deactivates the arrow.
        /// </summary>
        int landedCounter;

        SoundManager.TrackedSound soundEffect;
        SoundManager.TrackedSound soundEffectElemental;

        public Arrow() :
            base(CombatItems.Arrow, 0, 20, true, GroundTypes.None, ThrowTypes.Manual, CombatWeaponTypes.Arrow, CollisionZones.Middle)
        {
            Sprite.SetSprite(SpriteGroup, "arrow", false);
            Sprite.SetOrigin(MonoProtoFramework.NewSprites.NewSprite.Origins.MiddleCenter);

            locationsHit = new List<CharacterNode.Locations>();
            BlocksNode = false;
        }

        /// <summary>
        /// Clears the flight flags, the landing counter and the tracked sound references for reuse
        /// from the pool; locationsHit is left for the next initial Launch to clear.
        /// </summary>
        protected override void ResetForPool()
        {
            launched = false;
            Landed = false;
            hit = false;
            passTarget = false;

            landedCounter = 0;

            soundEffect = null;
            soundEffectElemental = null;
        }

        /// <summary>
        /// Arrows have no throw path: calling the base throw always raises an exception, so callers
        /// must use Launch.
        /// </summary>
        protected override void Throw()
        {
            throw new Exception("This object is Launch()ed, not BaseThrow()n.");
        }
        /// <summary>
        /// Starts or restarts a flight from `from` toward `target` and resets the pass state. It
        /// runs one Update immediately, so the arrow moves on the launch frame, and then starts the
        /// sounds at that updated position. Reflect calls it again with initialLaunch false to
        /// continue a chain.
        /// </summary>
        public void Launch(CombatMoveData move, Vector2 from, Vector2 target, float remainingStamina, bool initialLaunch, ArrowType type, float speedMultiplier = 1)
        {
            Sprite.SetSprite(SpriteGroup, type == ArrowType.Moon ? "arrow_moon" : "arrow", false);
            BlocksNode = false;

            Move = move;
            this.type = type;

            launched = true;
            heightMultiplier = 64;

            Sprite.SetOrigin(new Vector2(54, 40));

            startPosition = from;
            groundPosition = startPosition;
            endPosition = target;
            endPositionHeightOffset = endPosition;

            middlePosition = (startPosition + endPosition) / 2;

            totalDistance = Vector2.Distance(startPosition, endPosition);

            // Speed is the number of 2-unit steps per frame. Example: a 400-unit shot gives 8 + 4
            // = 12, times 4 is 48; stamina 0.5 is clamped up to 0.66, giving 31.68; a Fire arrow
            // then divides by 4 to 7.92, so the step loop runs 8 times and covers 16 units per
            // frame.
            speed = 8 + totalDistance / 100;
            speed *= 4;
            // Stamina can only slow the shot to two-thirds, so the stamina of 0 passed by Reflect
            // still flies at 0.66 of full speed.
            speed *= MathHelper.Clamp(remainingStamina, 0.66f, 1);

            if (type == ArrowType.Fire || type == ArrowType.Ice)
            {
                speed /= 4;
            }

            speed *= speedMultiplier;

            this.remainingStamina = remainingStamina;

            passTarget = false;

            Update();

            soundEffect = SoundManager.PlayTracked("Combat_Bow_Fire", Position);

            if (type == ArrowType.Fire)
            {
                soundEffectElemental = SoundManager.PlayTracked("Combat_FireArrow_Launch", Position);
            }
            else if (type == ArrowType.Lightning)
            {
                soundEffectElemental = SoundManager.PlayTracked("Combat_LightningArrow_Launch", Position);
            }
            else if (type == ArrowType.Ice)
            {
                soundEffectElemental = SoundManager.PlayTracked("Combat_IceArrow_Launch", Position);
            }

            if (initialLaunch)
            {
                locationsHit.Clear();
            }
        }

        /// <summary>
        /// Per-frame driver. Moon arrows take their own path and skip the trail. Landed arrows
        /// count down and silence their sounds once. Flying arrows step along the ground line,
        /// resolve the target, then place and rotate the sprite.
        /// </summary>
        protected override void Update()
        {
            if (type == ArrowType.Moon)
            {
                UpdateMoon();
                return;
            }
            else if (Landed)
            {
                landedCounter++;
                if (landedCounter >= 30)
                {
                    Deactivate();
                }

                if (soundEffect != null)
                {
                    soundEffect.Instance.Stop();
                    soundEffect = null;
                    // The elemental sound is stopped only inside this block, so it is silenced
                    // together with the main sound on the first landed frame.
                    soundEffectElemental?.Instance.Stop();
                    soundEffectElemental = null;
                }
            }
            else if (launched)
            {
                // The pass state is captured before stepping so the drop applied at the end of the
                // frame matches the heightOffset computed here; on the frame the arrow misses,
                // both stay at zero.
                bool pass = passTarget;
                float heightOffset;

                if (passTarget)
                {
                    // Past the target the ground point runs from the target to 2 × totalDistance
                    // beyond it, so the fraction falls from 1 to 0 and the sine term falls from 64
                    // to 0. The drop (64 − term) therefore grows from 0 to 64; halfway out the
                    // fraction is 0.5, the term is about 45.3 and the drop is about 18.7.
                    float distance = totalDistance * 2;
                    heightOffset = (distance - Vector2.Distance(groundPosition, endPosition)) / distance;
                    heightOffset = (float)Math.Sin(heightOffset * MathHelper.PiOver2) * heightMultiplier;
                }
                else
                {
                    heightOffset = 0;
                }

                // Each iteration moves 2 units, so a fractional speed rounds up to a whole number
                // of steps.
                for (int i = 0; i < speed; i++)
                {
                    groundPosition += VectorMath.Move(VectorMath.AngleBetween(groundPosition, endPositionHeightOffset), 2);

                    switch (type)
                    {
                        case ArrowType.Fire:
                            // Each elemental type has a one-in-three chance per step of leaving a
                            // particle at the drawn height; lightning particles also get a random
                            // frame length from 1 to 4.
                            if (BaseGame.randgenerator.Next(3) == 0)
                            {
                                Effect.StartEffect("arrow_fire", groundPosition + new Vector2(0, passTarget ? heightMultiplier - heightOffset : 0), MonoProtoFramework.NewSprites.NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true);
                            }
                            break;
                        case ArrowType.Ice:
                            if (BaseGame.randgenerator.Next(3) == 0)
                            {
                                Effect.StartEffect("arrow_ice", groundPosition + new Vector2(0, passTarget ? heightMultiplier - heightOffset : 0), MonoProtoFramework.NewSprites.NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true);
                            }
                            break;
                        case ArrowType.Lightning:
                            if (BaseGame.randgenerator.Next(3) == 0)
                            {
                                Effect.StartEffect("arrow_lightning", groundPosition + new Vector2(0, passTarget ? heightMultiplier - heightOffset : 0), MonoProtoFramework.NewSprites.NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true, frameLength: 1 + BaseGame.randgenerator.Next(4));
                            }
                            break;
                    }

                    // Arriving within 1 unit of the steered point means a final landing if the
                    // arrow is already past the target; otherwise it triggers the hit check at the
                    // target.
                    if (Vector2.Distance(groundPosition, endPositionHeightOffset) < 1)
                    {
                        if (passTarget)
                        {
                            // Landing after a miss plays the miss sound with its volume scaled by
                            // launch distance; for example, a 100-unit shot gives 0.5 unless hit
                            // is set.
                            SoundManager.PlaySound("Combat_Bow_Miss", hit ? 1 : totalDistance / 200);
                            Landed = true;
                            break;
                        }
                        else
                        {
                            Character closestOpponent = Combat.Instance.GetClosestOpponent(groundPosition);
                            // If the closest opponent's location was already struck in this chain,
                            // stepping stops for this frame without a second hit.
                            if (closestOpponent != null && locationsHit.Contains(closestOpponent.Node.Location))
                            {
                                break;
                            }

                            // hit is reset first, so a failed collision and an empty field both
                            // count as a miss.
                            hit = false;

                            if (closestOpponent?.Collision(groundPosition) == true)
                            {
                                Node = closestOpponent.Node;

                                // The arrow's Node becomes the struck opponent's node, which then
                                // drives the elemental items, the chain damage and Reflect. Only a
                                // Hit result counts; any other result is treated as a miss.
                                hit = closestOpponent.Hit(Move, CombatStatsManager.GetPlayerBowDamage(Node, true), CombatWeaponTypes.Arrow, null, this, HitKnockbacks.Normal, 0, 1, false, true) == CombatHitTypes.Hit;
                            }

                            if (hit)
                            {
                                SoundManager.Play("Combat_Bow_Hit", 1);
                                locationsHit.Add(Node.Location);

                                switch (type)
                                {
                                    case ArrowType.Fire:
                                        Item fire = Item.Get(Combat.Instance.Player, null, Node, CombatItems.FireArrowFlame);
                                        fire.SetNode(Node);
                                        fire.LandOnNode();
                                        break;
                                    case ArrowType.Ice:
                                        Item ice = Item.Get(Combat.Instance.Player, null, Node, CombatItems.IceArrowIce);
                                        ice.SetNode(Node);
                                        ice.LandOnNode();
                                        break;
                                    case ArrowType.Lightning:
                                        // Chaining needs at least one other opponent; each living
                                        // opponent besides the struck target gets a bolt and its
                                        // own reduced hit.
                                        if (Combat.Instance.opponents.Count > 1)
                                        {
                                            SoundManager.Play("Combat_LightningArrow_Hit", 1);

                                            foreach (Character other in Combat.Instance.opponents)
                                            {
                                                if (other != closestOpponent && !other.Dead)
                                                {
                                                    ChainLightning(closestOpponent, other);
                                                }
                                            }
                                        }
                                        break;
                                }

                                // Reflection is possible for every type but Lightning, only in
                                // combat rooms and with the skill, at a one-in-four chance;
                                // otherwise a hit ends the flight.
                                if (type != ArrowType.Lightning && Combat.Instance.CurrentRoom.IsCombatRoom &&
                                    GameStatePlayGame.player.HasSkill(SkillID.ReflectingArrow) &&
                                    BaseGame.randgenerator.Next(4) == 0)
                                {
                                    Reflect();
                                }
                                else
                                {
                                    Landed = true;
                                }
                            }
                            else
                            {
                                // On a miss the steered point moves along the launch line to three
                                // times the launch distance from the start, so the arrow flies on
                                // for 2 × totalDistance past the target before landing.
                                endPositionHeightOffset = startPosition + VectorMath.Move(VectorMath.AngleBetween(startPosition, endPositionHeightOffset), Vector2.Distance(startPosition, endPosition) * 3);
                                endPositionHeightOffset += new Vector2(0, 0);
                                passTarget = true;
                            }

                            break;
                        }
                    }
                }

                if (passTarget)
                {
                    // Past the target, speed decays by 0.1 per frame but is held at 16 or more,
                    // which also lifts slower Fire and Ice arrows to 16.
                    speed = Math.Max(16, speed - 0.1f);
                }

                Vector2 oldPosition = Position;
                // The drawn position adds the drop below the ground point; rotation follows the
                // actual on-screen motion, so the sprite tilts downward as the drop grows.
                Position = groundPosition + new Vector2(0, pass ? heightMultiplier - heightOffset : 0);
                Sprite.Rotation = VectorMath.AngleBetween(oldPosition, Position);

                if (soundEffect != null)
                {
                    soundEffect.Position = Position;
                }
                if (soundEffectElemental != null)
                {
                    soundEffectElemental.Position = Position;
                }
            }

            AddTrail(!Landed, landedCounter);
        }

        /// <summary>
        /// Draws a bolt from one character's mid-height to the other's, placing an effect every 16
        /// units with a random flip and a jittered offset. It then hits the target with bow damage
        /// that has stun and block break removed, followed by a 4-frame hit stop.
        /// </summary>
        private void ChainLightning(Character from, Character to)
        {
            Vector2 start = from.Position + new Vector2(0, -from.Height / 2);
            Vector2 end = to.Position + new Vector2(0, -to.Height / 2);

            Vector2 offset = Vector2.Zero;

            while (Vector2.Distance(start, end) > 16)
            {
                start += VectorMath.Move(VectorMath.AngleBetween(start, end), 16);

                SpriteEffects effect = SpriteEffects.None;
                switch (BaseGame.randgenerator.Next(4))
                {
                    case 0:
                        effect = SpriteEffects.FlipHorizontally;
                        break;
                    case 1:
                        effect = SpriteEffects.FlipVertically;
                        break;
                    case 2:
                        effect = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                        break;
                }

                // The offset is a random walk of up to 3 units per segment, clamped to a radius of
                // 20, so the bolt wanders but stays near the straight line.
                offset += VectorMath.Move(MathHelper.ToRadians(BaseGame.randgenerator.Next(360)), BaseGame.randgenerator.Next(4));

                if (offset.Length() > 20)
                {
                    offset.Normalize();
                    offset *= 20;
                }

                Effect.StartEffect("arrow_lightning", start + offset, MonoProtoFramework.NewSprites.NewSprite.Origins.MiddleCenter, effect, 0, DrawLayer.FLYING, true, frameLength: 1 + BaseGame.randgenerator.Next(3));
            }

            CombatAbilityResults playerResults = CombatStatsManager.GetPlayerBowDamage(Node);
            playerResults.StunDuration = 0;
            playerResults.BreakBlock = false;
            // The chained hit result overwrites hit.
            hit = to.Hit(Move, playerResults, CombatWeaponTypes.Arrow, null, null, HitKnockbacks.Normal, 0, 1, false, true) == CombatHitTypes.Hit;

            BaseGame.HitStop(4);
        }

        /// <summary>
        /// Moves the ground point up to 20 units per frame toward the target, so the last step
        /// lands exactly on it; percent below is the remaining fraction of the path, from 1 at
        /// launch to 0 at the target.
        /// </summary>
        private void UpdateMoon()
        {
            groundPosition += VectorMath.Move(VectorMath.AngleBetween(groundPosition, endPosition), Math.Min(20, Vector2.Distance(groundPosition, endPosition)));

            if (Landed)
            {
                landedCounter++;

                if (landedCounter >= 15)
                {
                    Deactivate();
                }
            }
            else
            {

                if (Vector2.Distance(groundPosition, endPosition) < 1)
                {
                    Landed = true;
                    groundPosition = endPosition;
                    Position = endPosition;
                }
                else
                {
                    float totalDistance = Vector2.Distance(startPosition, endPosition);
                    float percent = Vector2.Distance(groundPosition, endPosition) / totalDistance;

                    // The sine arc peaks 80 units up at the halfway point. The added lerp is a
                    // starting lift that depends on the node location and fades to zero at the
                    // target; for example, halfway to an OpponentRight node gives −80 − 37 = −117.
                    height = (float)Math.Sin(percent * MathHelper.Pi) * -80;

                    if (Node.Location == CharacterNode.Locations.OpponentRight)
                    {
                        height += MathHelper.Lerp(0, -74, percent);
                    }
                    else if (Node.Location == CharacterNode.Locations.OpponentTop || Node.Location == CharacterNode.Locations.OpponentBottom)
                    {
                        height += MathHelper.Lerp(0, -70, percent);
                    }
                    else
                    {
                        height += MathHelper.Lerp(0, -60, percent);
                    }

                    Vector2 oldPosition = Position;
                    Position = groundPosition;
                    // Rotation swings from −1.25 × π/4 at launch to π/4 on arrival.
                    Sprite.Rotation = MathHelper.Lerp(MathHelper.PiOver4, -MathHelper.PiOver4 * 1.25f, percent);

                    if (Vector2.Distance(groundPosition, endPosition) < 32)
                    {
                        // Within 32 units, the character at the arrow's node takes a flat
                        // 10-damage hit, and any result but Miss lands the arrow. With no
                        // character there, the null result also compares unequal to Miss, so the
                        // arrow lands too.
                        if (Node.GetCharacterAtNode()?.Hit(Move, new CombatAbilityResults { Damage = 10 }, CombatWeaponTypes.Arrow, null, this, HitKnockbacks.Normal, 0, 1, false, true) != CombatHitTypes.Miss)
                        {
                            Landed = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the next opponent node from the one just hit: top or bottom leads to right, left
        /// leads to top or bottom at random, right ends the flight, and any other location falls
        /// back to OpponentLeft. The arrow relaunches from its current drawn position at the
        /// mid-height of the character there, with stamina 0 and the hit list kept, or lands if
        /// that node is empty.
        /// </summary>
        private void Reflect()
        {
            CharacterNode.Locations nextLocation = CharacterNode.Locations.OpponentLeft;

            switch (Node.Location)
            {
                case CharacterNode.Locations.OpponentTop:
                case CharacterNode.Locations.OpponentBottom:
                    nextLocation = CharacterNode.Locations.OpponentRight;
                    break;
                case CharacterNode.Locations.OpponentLeft:
                    nextLocation = BaseGame.randgenerator.Next(2) == 0 ? CharacterNode.Locations.OpponentTop : CharacterNode.Locations.OpponentBottom;
                    break;
                case CharacterNode.Locations.OpponentRight:
                    Landed = true;
                    break;
            }

            if (!Landed)
            {
                CharacterNode nextNode = Combat.Instance.GetNode(nextLocation);

                if (nextNode.GetCharacterAtNode() != null)
                {
                    Vector2 newEndPosition = nextNode.BasePosition;
                    newEndPosition.Y -= nextNode.GetCharacterAtNode().Height / 2;
                    Launch(Move, Position, newEndPosition, 0, false, type);
                }
                else
                {
                    Landed = true;
                }
            }
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false) { }

        protected override void ReachDestination() { }
    }
}
