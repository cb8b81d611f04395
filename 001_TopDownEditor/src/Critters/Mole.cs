/*
 * Runs a mole that pops out of the ground once, idles while cycling animations, then goes back
 * down and removes itself. A new mole starts invisible in Disappear, the enum's default, with
 * hasPoppedUp false. It surfaces on a frame that is a multiple of 120 while it is on camera.
 * ValidPosition is a static filter on spawn spots, and the hour check is exposed statically so
 * callers can test activity without an instance.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;

namespace TopDownEditor.Critters
{
    class Mole : Critter
    {
        enum States
        {
            Disappear,
            Appear,
            Idle
        }

        const string SPRITEGROUP = "Critters/Mole";


        States state;

        /// <summary>
        /// Marks that the mole has surfaced. After this, Disappear leads to removal instead of
        /// another appearance.
        /// </summary>
        bool hasPoppedUp;

        public Mole(Vector2 pos, int spawnPointId)
            : base(pos, spawnPointId)
        {
            Sprite = new NewSprite(2f);
            Sprite.SetAnimation(SPRITEGROUP, "mole_idle1");
            Sprite.SetOrigin(NewSprite.Origins.BottomCenter);
            Visible = false;
        }

        /// <summary>
        /// Requires season 1 or 4 and a navigable spot. It also needs either a 1-in-20 roll or
        /// standing puddles while it is not raining. There must be no collision or water within 100
        /// units and no interior mask within 800. The roll makes repeated calls for the same spot
        /// disagree.
        /// </summary>
        public static bool ValidPosition(Vector2 pos)
        {
            if (GameStatePlayGame.CURRENT_SEASON == 1 || GameStatePlayGame.CURRENT_SEASON == 4)
            {
                if (CritterManager.OnNav(pos))
                {
                    if (BaseGame.randgenerator.Next(20) == 0 || (GameStatePlayGame.Weather.PuddleValue > 0 && !GameStatePlayGame.Weather.Rainy))
                    {
                        if (!CritterManager.CollisionNearby(pos, 100) && !CritterManager.WaterNearby(pos, 100))
                        {
                            if (!CritterManager.MaskNearby(pos, 800, Editor_InteriorMasks.MaskTypes.Interior))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        protected override bool ActiveAtHour(int hour, int season)
        {
            return ActiveAtHourStatic(hour, season);
        }

        /// <summary>
        /// Returns true for hours 5-9 and 16-19, true on a 1-in-5 roll for hours 10-15, and false
        /// otherwise.
        /// </summary>
        public static bool ActiveAtHourStatic(int hour, int season)
        {
            if ((hour >= 5 && hour < 10) || (hour >= 16 && hour < 20))
            {
                return true;
            }
            else if (hour >= 10 && hour < 16)
            {
                if (BaseGame.randgenerator.Next(5) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        void Disappear()
        {
            // The guard stops the sound and animation from restarting when Disappear is called
            // again in the same or a later frame. For example, a nearby person and the random roll
            // can both trigger in one Idle frame.
            if (state != States.Disappear)
            {
                SoundManager.PlayTracked("Mole_Disappear", Position, 0.5f);
                Sprite.SetAnimation(SPRITEGROUP, "mole_disappear");
                state = States.Disappear;
            }
        }

        protected override void Update()
        {
            switch (state)
            {
                case States.Disappear:
                    if (Sprite.AnimationEnded())
                    {
                        Visible = false;
                    }
                    if (!hasPoppedUp)
                    {
                        // The frame check has no per-mole offset, so every waiting mole can only
                        // surface on the same frames.
                        if (BaseGame.UpdateFrames % 120 == 0 && BaseGame.CameraWindowRect.Contains(Position))
                        {
                            state = States.Appear;
                            SoundManager.PlayTracked("Mole_Appear", Position, 0.5f);
                        }
                    }
                    else if (!Visible)
                    {
                        Remove = true;
                    }
                    break;
                case States.Appear:
                    hasPoppedUp = true;
                    Sprite.SetAnimation(SPRITEGROUP, "mole_appear");
                    if (Sprite.AnimationEnded())
                    {
                        state = States.Idle;
                    }
                    Visible = true;
                    break;
                case States.Idle:
                    // A person within 180 units sends the mole down. Otherwise, each finished idle
                    // animation has a 1-in-7 chance to end the visit, or else plays one of two
                    // idle animations at random.
                    if (PersonNearby(Position, 180f).HasValue)
                    {
                        Disappear();
                    }
                    if (Sprite.AnimationEnded())
                    {
                        if (BaseGame.randgenerator.Next(7) == 0)
                        {
                            Disappear();
                        }
                        else
                        {
                            Sprite.SetAnimation(SPRITEGROUP, BaseGame.randgenerator.Next(2) == 0 ? "mole_idle1" : "mole_idle2");
                        }
                    }
                    break;
            }
        }
    }
}
