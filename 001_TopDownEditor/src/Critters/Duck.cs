/*
 * Simulates water birds. Adults (male, female, swan) steer a wandering heading that is bent away
 * from shore, and ducklings trail a parent by reading the parent's recorded positions. CreateSome
 * spawns one adult and sometimes a brood linked to it. Update sets the draw layer, runs either the
 * duckling or the adult logic, and then derives a four-way facing from velocity that later
 * animation choices read. The parent's positionHistory list, kept at 120 samples, is the only link
 * between a parent and its ducklings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;

namespace TopDownEditor.Critters
{
    class Duck : Critter
    {
        enum States
        {
            Roam,
            Dip,
            Undip
        }

        public enum Types
        {
            Male,
            Female,
            Duckling,
            Swan
        }

        const string SPRITEGROUP_MALE = "Critters/MaleDuck";
        const string SPRITEGROUP_FEMALE = "Critters/FemaleDuck";
        const string SPRITEGROUP_DUCKLING = "Critters/Duckling";
        const string SPRITEGROUP_SWAN = "Critters/Swan";

        /// <summary>
        /// Sprite group chosen by type in the constructor, used for every animation lookup.
        /// </summary>
        string SpriteGroup;

        public Types Type { get { return type; } }
        Types type;

        States state;

        /// <summary>
        /// Facing computed at the end of Update, after the adult or duckling logic, so those picks
        /// use the previous frame's facing.
        /// </summary>
        StickDirection direction;

        /// <summary>
        /// A random non-negative offset added to UpdateFrames so that every-N-frame checks don't
        /// fire on the same frame for all ducks.
        /// </summary>
        int seed;
        /// <summary>
        /// Place in the brood line, n/count, so from 0 up to below 1. It chooses how far back in
        /// the parent's history the duckling aims.
        /// </summary>
        float ducklingValue;
        float angle;
        float speed;

        /// <summary>
        /// curve is the heading change per frame and eases toward targetCurve, with curveVelocity
        /// carrying the easing momentum.
        /// </summary>
        float curve, targetCurve, curveVelocity;

        Vector2 velocity;

        Vector2 target;

        /// <summary>
        /// Random offset of -16 to 15 per axis added to the follow point, so ducklings don't stack
        /// on one spot.
        /// </summary>
        Vector2 duckingOffset;

        /// <summary>
        /// Oldest sample first. Adults append one every 10 frames while roaming, so 120 samples
        /// span about 1200 frames.
        /// </summary>
        List<Vector2> positionHistory;
        Duck parent;

        /// <summary>
        /// An adult is female or male on a coin flip, and then becomes a swan on a 1-in-10 roll.
        /// Only a female in season 1, on a further coin flip, gets 4 + Next(3), that is 4 to 6,
        /// ducklings. With 5 ducklings, their ducklingValue is 0, 0.2, 0.4, 0.6 and 0.8. All of
        /// them share the centre and the spawn point id.
        /// </summary>
        public static void CreateSome(List<Critter> critters, Vector2 centre, int spawnPointId)
        {
            Types type = BaseGame.randgenerator.Next(2) == 0 ? Types.Female : Types.Male;
            if (BaseGame.randgenerator.Next(10) == 0)
            {
                type = Types.Swan;
            }

            Duck parent = new Duck(centre, spawnPointId, type, null, 0f);
            critters.Add(parent);
            if (type == Types.Female)
            {
                if (GameStatePlayGame.CURRENT_SEASON == 1)
                {
                    if (BaseGame.randgenerator.Next(2) == 0)
                    {
                        int count = 4 + BaseGame.randgenerator.Next(3);
                        for (int n = 0; n < count; n++)
                        {
                            critters.Add(new Duck(centre, spawnPointId, Types.Duckling, parent, (float)n / count));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ducklings must be given a non-null parent, because UpdateDuckling reads it every frame.
        /// The history is prefilled with 120 copies of the spawn point so ducklings can index it
        /// from the first frame.
        /// </summary>
        public Duck(Vector2 position, int spawnPointId, Types type, Duck parent, float ducklingValue)
            : base(position, spawnPointId)
        {
            this.type = type;
            this.parent = parent;
            this.ducklingValue = ducklingValue;

            Sprite = new NewSprite
                (2f);
            if (type == Types.Swan)
            {
                Sprite.SetOrigin(24, 38);
            }
            else
            {
                Sprite.SetOrigin(13, 18);
            }
            seed = BaseGame.randgenerator.Next(int.MaxValue);
            
            target = position;
            Position = position;

            positionHistory = new List<Vector2>(120);
            for (int n = 0; n < 120; n++)
            {
                positionHistory.Add(position);
            }

            switch (type)
            {
                case Types.Male:
                    SpriteGroup = SPRITEGROUP_MALE;
                    break;
                case Types.Female:
                    SpriteGroup = SPRITEGROUP_FEMALE;
                    break;
                case Types.Duckling:
                    SpriteGroup = SPRITEGROUP_DUCKLING;
                    break;
                case Types.Swan:
                    SpriteGroup = SPRITEGROUP_SWAN;
                    break;
            }
        }

        protected override bool ActiveAtHour(int hour, int season)
        {
            return ActiveAtHourStatic(hour, season);
        }

        /// <summary>
        /// Season is ignored. Returns true for hours 5 to 20 inclusive.
        /// </summary>
        public static bool ActiveAtHourStatic(int hour, int season)
        {
            if (hour >= 5)
            {
                if (hour <= 20)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void Update()
        {
            layer = DrawLayer.SPECIAL_IN_WATER;

            if (type == Types.Duckling)
            {
                UpdateDuckling();
            }
            else
            {
                UpdateAdult();
                // For adults, velocity is a unit vector along the heading and only feeds the
                // facing logic below. The actual movement uses speed inside UpdateAdult. Ducklings
                // get velocity from VelocityMove instead.
                velocity = VectorMath.Move(angle, 1f);
            }

            // Facing follows the larger velocity axis. For example, (-0.3, 0.5) fails the first
            // two tests and gives DOWN. Exact diagonals and zero velocity match no branch, so the
            // previous facing is kept.
            if (velocity.X < -Math.Abs(velocity.Y))
            {
                direction = StickDirection.LEFT;
            }
            else if (velocity.X > Math.Abs(velocity.Y))
            {
                direction = StickDirection.RIGHT;
            }
            else if (velocity.Y > Math.Abs(velocity.X))
            {
                direction = StickDirection.DOWN;
            }
            else if (velocity.Y < -Math.Abs(velocity.X))
            {
                direction = StickDirection.UP;
            }
        }

        void UpdateAdult()
        {
            switch (state)
            {
                case States.Roam:
                    {
                        // Speed ramps by 0.01 per frame until it reaches at least 0.25, starting
                        // again from 0 after a dip.
                        if (speed < 0.25)
                        {
                            speed += 0.01f;
                        }

                        if (BaseGame.randgenerator.Next(15) == 0)
                        {
                            // On a 1-in-15 roll per frame, the target turn rate is re-rolled to
                            // between -0.05 and 0.049 radians per frame.
                            targetCurve = -0.05f + (float)BaseGame.randgenerator.Next(100) / 1000f;
                        }

                        curve = VectorMath.VelocityMove(curve, targetCurve, ref curveVelocity, 0.1f, float.MaxValue, 1f);
                        angle += curve;
                    }

                    // Shore avoidance. Offsets grow from 0 in 0.3 radian steps, trying side -1 and
                    // then +1. The first offset whose probe points are all in water and not
                    // navigable is added to the heading. If no offset qualifies, the heading is
                    // unchanged. Each probe sits at max(48, speed * distance). With speed near
                    // 0.25 and distance at most 100, that product stays below 48, so every probe
                    // lands 48 units ahead, at 0.05 radians either side of the tested heading.
                    bool safeZoneFound = false;

                    for (float offset = 0; offset < MathHelper.TwoPi && !safeZoneFound; offset += 0.3f)
                    {
                        for (int side = -1; side <= 1 && !safeZoneFound; side += 2)
                        {
                            bool safeZone = true;
                            for (int distance = 20; distance <= 100 && !safeZoneFound; distance += 20)
                            {

                                Vector2 positionNav = Position + VectorMath.Move(angle - 0.05f + offset * side, Math.Max(48, speed * distance));
                                Vector2 positionNavB = Position + VectorMath.Move(angle + 0.05f + offset * side, Math.Max(48, speed * distance));

                                if (!GameStatePlayGame.currentMap.IsInWater(positionNav.ToPoint()) || GameStatePlayGame.currentMap.IsNavigable(positionNav.ToPoint()) ||
                                    !GameStatePlayGame.currentMap.IsInWater(positionNavB.ToPoint()) || GameStatePlayGame.currentMap.IsNavigable(positionNavB.ToPoint()))
                                {
                                    safeZone = false;
                                    break;
                                }
                            }
                            if (safeZone)
                            {
                                angle += offset * side;
                                safeZoneFound = true;
                                break;
                            }
                        }
                    }
                    // The mirror is cleared first so that only a left facing flips the side
                    // animation.
                    Sprite.SpriteEffect = SpriteEffects.None;
                    switch (direction)
                    {
                        case StickDirection.UP:
                            Sprite.SetAnimation(SpriteGroup, "duck_idle_up", true);
                            break;
                        case StickDirection.DOWN:
                            Sprite.SetAnimation(SpriteGroup, "duck_idle_down", true);
                            break;
                        case StickDirection.LEFT:
                            Sprite.SetAnimation(SpriteGroup, "duck_idle_side", true);
                            Sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
                            break;
                        case StickDirection.RIGHT:
                            Sprite.SetAnimation(SpriteGroup, "duck_idle_side", true);
                            break;
                    }

                    // Only males and females dip. Every 60 frames (offset by seed) they dip on a
                    // 1-in-5 roll.
                    if (type != Types.Duckling && type != Types.Swan)
                    {
                        if ((seed + BaseGame.UpdateFrames) % 60 == 0)
                        {
                            if (BaseGame.randgenerator.Next(5) == 0)
                            {
                                Dip();
                            }
                        }
                    }

                    // History grows only while roaming, so it freezes during dips and the
                    // ducklings' follow points stop moving with it.
                    if ((seed + BaseGame.UpdateFrames) % 10 == 0)
                    {
                        positionHistory.Add(Position);
                        if (positionHistory.Count > 120)
                        {
                            positionHistory.RemoveAt(0);
                        }
                    }
                    break;
                case States.Dip:
                    // A positive speed becomes -0.01 for one frame and then 0. For example, 0.25
                    // becomes -0.01 and then 0, which gives a slight backward nudge before
                    // stopping.
                    if (speed > 0f)
                    {
                        speed = -0.01f;
                    }
                    else
                    {
                        speed = 0f;
                    }
                    // Once the dip-down animation has finished, each frame has a 1-in-120 chance
                    // to come back up.
                    if (Sprite.AnimationEnded())
                    {
                        if (BaseGame.randgenerator.Next(120) == 0)
                        {
                            Undip();
                        }
                    }
                    break;
                case States.Undip:
                    if (speed > 0f)
                    {
                        speed = -0.01f;
                    }
                    else
                    {
                        speed = 0f;
                    }
                    if (Sprite.AnimationEnded())
                    {
                        // Roam resumes only after the rise animation finishes.
                        state = States.Roam;
                    }
                    break;
            }

            // Applied in every state, including the small backward step while dipping.
            Position += VectorMath.Move(angle, speed);
        }

        void UpdateDuckling()
        {
            // Every 10 frames (offset by seed), a 1-in-10 roll moves the random follow offset.
            if ((seed + BaseGame.UpdateFrames) % 10 == 0)
            {
                if (BaseGame.randgenerator.Next(10) == 0)
                {
                    duckingOffset = new Vector2(-16 + BaseGame.randgenerator.Next(32), -16 + BaseGame.randgenerator.Next(32));
                }
            }
            // The follow index is Lerp(30, Count - 1, ducklingValue), truncated. With 120 samples,
            // a value of 0 gives index 30, an older point further behind, and 0.8 gives 30 + 0.8 *
            // 89 = 101, closer to the parent's latest position. VelocityMove eases the duckling
            // toward that point through the velocity field.
            Position = VectorMath.VelocityMove(Position,
                parent.positionHistory[(int)MathHelper.Lerp(30, parent.positionHistory.Count - 1, ducklingValue)] + duckingOffset, ref velocity, 0.05f, 0.5f);
            
            Sprite.SpriteEffect = SpriteEffects.None;
            switch (direction)
            {
                case StickDirection.UP:
                    Sprite.SetAnimation(SpriteGroup, "duck_up", true);
                    break;
                case StickDirection.DOWN:
                    Sprite.SetAnimation(SpriteGroup, "duck_down", true);
                    break;
                case StickDirection.LEFT:
                    Sprite.SetAnimation(SpriteGroup, "duck_side", true);
                    Sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
                    break;
                case StickDirection.RIGHT:
                    Sprite.SetAnimation(SpriteGroup, "duck_side", true);
                    break;
            }
        }

        /// <summary>
        /// Starts the first half of the dip as a one-shot animation. Left and right share the side
        /// animation, and SpriteEffect is left as the last roam frame set it, so a left-facing duck
        /// stays mirrored.
        /// </summary>
        void Dip()
        {
            state = States.Dip;
            switch (direction)
            {
                case StickDirection.UP:
                    Sprite.SetAnimation(SpriteGroup, "duck_dip_up_a");
                    break;
                case StickDirection.DOWN:
                    Sprite.SetAnimation(SpriteGroup, "duck_dip_down_a");
                    break;
                case StickDirection.LEFT:
                    Sprite.SetAnimation(SpriteGroup, "duck_dip_side_a");
                    break;
                case StickDirection.RIGHT:
                    Sprite.SetAnimation(SpriteGroup, "duck_dip_side_a");
                    break;
            }
        }

        /// <summary>
        /// Plays the second, rising half of the dip. UpdateAdult returns to Roam when it ends.
        /// </summary>
        void Undip()
        {
            state = States.Undip;
            switch (direction)
            {
                case StickDirection.UP:
                    Sprite.SetAnimation(SpriteGroup, "duck_dip_up_b");
                    break;
                case StickDirection.DOWN:
                    Sprite.SetAnimation(SpriteGroup, "duck_dip_down_b");
                    break;
                case StickDirection.LEFT:
                    Sprite.SetAnimation(SpriteGroup, "duck_dip_side_b");
                    break;
                case StickDirection.RIGHT:
                    Sprite.SetAnimation(SpriteGroup, "duck_dip_side_b");
                    break;
            }
        }

        /// <summary>
        /// Tries the eight 45-degree directions, starting from a random one, at distances 128, 96,
        /// 64 and 32. It accepts the first direction whose checkpoints every 32 units short of that
        /// distance are all water, and sets target there. At distance 32 there are no checkpoints,
        /// so the first direction tried is always accepted. The local angle shadows the heading
        /// field.
        /// </summary>
        void GoSomewhere()
        {
            int start = BaseGame.randgenerator.Next(8);
            for (int dist = 128; dist > 0; dist -= 32)
            {
                for (int n = 0; n < 8; n++)
                {
                    float angle = MathHelper.ToRadians((n + start) * 45);
                    bool safe = true;
                    for (int subdist = 32; subdist < dist; subdist += 32)
                    {
                        if (!GameStatePlayGame.currentMap.IsInWater((Position + VectorMath.Move(angle, subdist)).ToPoint()))
                        {
                            safe = false;
                            break;
                        }
                    }
                    if (safe)
                    {
                        target = Position + VectorMath.Move(angle, dist);
                        return;
                    }
                }
            }
        }
    }
}
