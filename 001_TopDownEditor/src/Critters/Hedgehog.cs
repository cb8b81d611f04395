/*
 * Runs a hedgehog that idles and wanders inside a 100-unit square around its spawn point. When a
 * person comes within 180 units, it runs to a hide-away object, shakes it, and removes itself.
 * Update is a three-state machine. Idle picks a heading on a 1-in-240 roll, and Roam moves a
 * quarter unit per frame until it leaves the square or a 1-in-120 roll ends it. Hide is never
 * left. Walk and idle animations pick side, up or down from the current heading.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;

namespace TopDownEditor.Critters
{
    class Hedgehog : Critter
    {
        enum States
        {
            Idle,
            Roam,
            Hide
        }

        /// <summary>
        /// Half-width of the roaming square. A spawn at (200, 300) gives the square from (150, 250)
        /// to (250, 350).
        /// </summary>
        const int LIMIT = 50;

        const string SPRITEGROUP = "Critters/Hedgehog";

        States state;

        Vector2 roamDirection;

        Vector2 originalPosition;

        Rectangle bounds;

        ScriptableGameObject hideAway;

        public Hedgehog(Vector2 pos, ScriptableGameObject hideAway, int spawnPointId)
            : base(pos, spawnPointId)
        {
            originalPosition = pos;
            this.hideAway = hideAway;
            bounds = new Rectangle((int)pos.X - LIMIT, (int)pos.Y - LIMIT, LIMIT * 2, LIMIT * 2);
            Sprite = new NewSprite(2f);
            Sprite.SetAnimation(SPRITEGROUP, "hedgehog_idle_side");
            Sprite.SetOrigin(NewSprite.Origins.BottomCenter);

            SpriteShadow = new NewSprite(SPRITEGROUP, "shadow", 2f);
            SpriteShadow.SetOrigin(NewSprite.Origins.MiddleCenter);
        }


        protected override bool ActiveAtHour(int hour, int season)
        {
            return ActiveAtHourStatic(hour, season);
        }

        /// <summary>
        /// Always false in season 3. Otherwise true for hours 0 to 4 and 19 onward. For example,
        /// hour 4 gives true and hours 5 to 18 give false.
        /// </summary>
        public static bool ActiveAtHourStatic(int hour, int season)
        {
            if (season == 3)
            {
                return false;
            }
            if (hour < 19)
            {
                if (hour <= 4)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        protected override void Update()
        {
            // Checked only until hiding starts, after which the hedgehog commits to reaching its
            // hide-away.
            if (state != States.Hide)
            {
                Vector2? person = PersonNearby(Position, 180f);
                if (person.HasValue)
                {
                    state = States.Hide;
                }
            }

            switch (state)
            {
                case States.Idle:
                    // A horizontal heading gives the side animation and a negative Y gives up.
                    // Anything else, including the zero heading at spawn, gives down.
                    string anim = roamDirection.X != 0 ? "hedgehog_idle_side" : roamDirection.Y < 0 ? "hedgehog_idle_up" : "hedgehog_idle_down";
                    Sprite.SetAnimation(SPRITEGROUP, anim, true);
                    if (BaseGame.randgenerator.Next(240) == 0)
                    {
                        // At or past an edge, the hedgehog turns back inward, with left, right,
                        // top and bottom tested in that order. Only strictly inside the square
                        // does it pick at random.
                        if (Position.X <= bounds.Left)
                        {
                            roamDirection = new Vector2(1, 0);
                        }
                        else if (Position.X >= bounds.Right)
                        {
                            roamDirection = new Vector2(-1, 0);
                        }
                        else if (Position.Y <= bounds.Top)
                        {
                            roamDirection = new Vector2(0, 1);
                        }
                        else if (Position.Y >= bounds.Bottom)
                        {
                            roamDirection = new Vector2(0, -1);
                        }
                        else
                        {
                            switch (BaseGame.randgenerator.Next(4))
                            {
                                case 0:
                                    roamDirection = new Vector2(1, 0);
                                    break;
                                case 1:
                                    roamDirection = new Vector2(-1, 0);
                                    break;
                                case 2:
                                    roamDirection = new Vector2(0, 1);
                                    break;
                                case 3:
                                    roamDirection = new Vector2(0, -1);
                                    break;
                            }
                        }
                        state = States.Roam;
                    }
                    Sprite.SpriteEffect = roamDirection.X > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                    break;

                case States.Roam:
                    anim = roamDirection.X != 0 ? "hedgehog_walk_side" : roamDirection.Y < 0 ? "hedgehog_walk_up" : "hedgehog_walk_down";
                    Sprite.SetAnimation(SPRITEGROUP, anim, true);

                    Position += roamDirection * 0.25f;

                    // Leaving the square sends the hedgehog back to Idle at the edge, so the next
                    // pick points inward.
                    if (!bounds.Contains(Position) || BaseGame.randgenerator.Next(120) == 0)
                    {
                        state = States.Idle;
                    }
                    Sprite.SpriteEffect = roamDirection.X < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

                    break;

                case States.Hide:
                    Vector2 oldPos = Position;
                    // Steps 4 units straight toward the centre of the hide-away's Location. The
                    // actual step is stored as the heading so the animation and mirror follow the
                    // larger axis of movement.
                    Position += VectorMath.Move(VectorMath.AngleBetween(Position, hideAway.Location.Center.ToVector2()), 4f);
                    roamDirection = Position - oldPos;
                    anim = Math.Abs(roamDirection.X) > Math.Abs(roamDirection.Y) ? "hedgehog_walk_side" : roamDirection.Y < 0 ? "hedgehog_walk_up" : "hedgehog_walk_down";
                    Sprite.SetAnimation(SPRITEGROUP, anim, true);
                    Sprite.SpriteEffect = roamDirection.X < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                    // Because each step is 4 units, the hedgehog always ends up within 16 units of
                    // the target. It then shakes the hide-away and removes itself. hideAway must
                    // be non-null once Hide is reached.
                    if (Vector2.Distance(Position, hideAway.Location.Center.ToVector2()) < 16)
                    {
                        hideAway.critterHidePlaceComp.Shake(4f);
                        Remove = true;
                    }
                    break;
            }
        }
    }
}
