/*
 * Runs a deer that idles and wanders inside the bounding rectangle of a zone polygon, and runs off
 * sideways when a person comes near, fading out and removing itself once it is clear of the zone.
 * Update runs a three-state machine each frame. Idle picks a heading on a 1-in-240 roll, and Roam
 * moves half a unit per frame until it leaves the bounds or a 1-in-120 roll ends it. Hide takes
 * over from either state once PersonNearby finds someone within 270 units, and no branch ever
 * leaves it. While hiding, fadeOut rises and sets the alpha of both the sprite and the shadow
 * until Remove is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;

namespace TopDownEditor.Critters
{
    class Deer : Critter
    {
        enum States
        {
            Idle,
            Roam,
            Hide
        }

        const int LIMIT = 50;

        const string SPRITEGROUP = "Critters/Deer";

        States state;

        Vector2 roamDirection;

        Vector2 originalPosition;

        Polygon zone;

        /// <summary>
        /// Opacity lost while fleeing, from 0 (fully shown) to 1 (gone). It grows by 0.05 per frame
        /// once the deer is 64 units past the zone edge, so it vanishes in about 20 frames.
        /// </summary>
        float fadeOut;
        
        /// <summary>
        /// Spawns at the centre of the zone's bounding rectangle. The sprite is anchored at its
        /// bottom centre, where the feet are, and the shadow at its middle.
        /// </summary>
        public Deer(Polygon zone, int spawnPointId)
            : base(zone.Bounds.Center.ToVector2(), spawnPointId)
        {
            this.zone = zone;
            originalPosition = zone.Bounds.Center.ToVector2(); 
            Sprite = new NewSprite(2f);
            Sprite.SetAnimation(SPRITEGROUP, "deer_idle");
            Sprite.SetOrigin(NewSprite.Origins.BottomCenter);
         
            SpriteShadow = new NewSprite(SPRITEGROUP, "shadow", 2f);
            SpriteShadow.SetOrigin(NewSprite.Origins.MiddleCenter);
        }
      

        protected override bool ActiveAtHour(int hour, int season)
        {
            return ActiveAtHourStatic(hour, season);
        }

        /// <summary>
        /// Season is ignored. Hours 5-9 and 17-21 always return true. Hours 10-16 return true on a
        /// coin flip, so two calls for hour 12 can disagree. Hours 22-4 return false.
        /// </summary>
        public static bool ActiveAtHourStatic(int hour, int season)
        {
            if (hour >= 5 && hour <= 9)
            {
                return true;
            }
            if (hour >= 17 && hour <= 21)
            {
                return true;
            }
            if (hour >= 9 && hour <= 17)
            {
                if (BaseGame.randgenerator.Next(2) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void Update()
        {
            // Only checked while not hiding, so once a person has been seen the deer keeps fleeing
            // even if they move away.
            if (state != States.Hide)
            {
                Vector2? person = PersonNearby(Position, 270f);
                if (person.HasValue)
                {
                    state = States.Hide;
                }
            }

            switch (state)
            {
                case States.Idle:
                    Sprite.SetAnimation(SPRITEGROUP, "deer_idle", true);
                    if (BaseGame.randgenerator.Next(240) == 0)
                    {
                        // When the deer is at or past an edge, it heads back inward. Edges are
                        // tested left, right, top, bottom, so at a corner the horizontal turn
                        // wins. Only a deer strictly inside the bounds gets a random direction.
                        if (Position.X <= zone.Bounds.Left)
                        {
                            roamDirection = new Vector2(1, 0);
                        }
                        else if (Position.X >= zone.Bounds.Right)
                        {
                            roamDirection = new Vector2(-1, 0);
                        }
                        else if (Position.Y <= zone.Bounds.Top)
                        {
                            roamDirection = new Vector2(0, 1);
                        }
                        else if (Position.Y >= zone.Bounds.Bottom)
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
                    // The sprite is mirrored only while the heading points right. Vertical and
                    // zero headings leave it unmirrored.
                    Sprite.SpriteEffect = roamDirection.X > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                    break;
                case States.Roam:
                    Sprite.SetAnimation(SPRITEGROUP, "deer_walk", true, false, 8);
                    Position += roamDirection * 0.5f;

                    // Stepping outside the bounds returns the deer to Idle at the edge. For
                    // example, once X passes Right, the next Idle roll picks (-1, 0) and the deer
                    // turns back inside.
                    if (!zone.Bounds.Contains(Position) || BaseGame.randgenerator.Next(120) == 0)
                    {
                        state = States.Idle;
                    }
                    Sprite.SpriteEffect = roamDirection.X > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                    break;
                case States.Hide:
                    // Moves horizontally by three times whatever EscapeDirection returns. Its sign
                    // chooses the side and is read again below for the fade and facing checks.
                    Position.X += EscapeDirection(zone) * 3;
                    if (EscapeDirection(zone) > 0)
                    {
                        
                        // Fading starts only 64 units beyond the zone edge on the side the deer is
                        // escaping toward.
                        if (Position.X > zone.Bounds.Right + 64)
                        {
                            fadeOut += 0.05f;
                        }
                    }
                    if (EscapeDirection(zone) < 0)
                    {
                        if (Position.X < zone.Bounds.Left - 64)
                        {
                            fadeOut += 0.05f;
                        }
                    }
                    Sprite.SetAnimation(SPRITEGROUP, "deer_walk", true, false, 4);
                    Sprite.SpriteEffect = EscapeDirection(zone) > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                    Sprite.Color = Color.White * (1f - fadeOut);
                    // The deer is removed once it is fully transparent.
                    if (fadeOut >= 1)
                    {
                        Remove = true;
                    }
                    break;
            }
            // Applied in every state, so the shadow sits at 40% opacity until fleeing drives
            // fadeOut up.
            SpriteShadow.Color = Color.White * (1f - fadeOut) * 0.4f;
        }
    }
}
