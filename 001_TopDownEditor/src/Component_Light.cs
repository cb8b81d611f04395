/*
 * Simulates a flickering light. Every framespeed+1 frames it steps the flame sprite and eases
 * currentRadius toward a random target around lightRadius, and Draw hands that radius to the play
 * state as a square light area. Each frame, lightRadius itself is set by one of three modes:
 * AlwaysOn holds it at startRadius, StayOnDuringNight follows darkness, and otherwise duration
 * counts down while the radius shrinks toward a floor. Relight restores the duration.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace TopDownEditor 
{ 
    public class Component_Light
    {
        internal Color lightColor;
        internal Point lightCentre;
        internal int startRadius;

        /// <summary>
        /// Countdown of burn steps, each lasting TICK frames; used only when the light is neither
        /// always on nor following the night.
        /// </summary>
        public int duration = DURATION;
        static int DURATION = 60;
        public bool StayOnDuringNight = true;
        int lightRadius;
        bool DrawFlame;

        int durationTick = 5;
        int TICK = 5;
        /// <summary>
        /// Floor below which burning down stops shrinking lightRadius.
        /// </summary>
        int MINIMUM_RADIUS = 150;

        int currentFrame;
        /// <summary>
        /// First sprite index of the flame animation; currentFrame is added to it.
        /// </summary>
        int spriteIdx=24936;
        int animationFrames = 15;

        int nextframe = 5;
        int framespeed =5;

        /// <summary>
        /// currentRadius is the radius actually drawn; it drifts toward targetRadius, which is
        /// picked from lightRadius-100 to lightRadius+99.
        /// </summary>
        int targetRadius;
        int currentRadius;
        static int VARIABILITY = 100;



        public Component_Light(Point incentre, int radius)
        {
            lightCentre = incentre;
            startRadius = radius;
            lightRadius = radius;
            lightColor = Color.White;
            duration = DURATION;
            // Random starting frame, so neighbouring lights start at different points in the
            // animation.
            currentFrame = BaseGame.randgenerator.Next(animationFrames);

            // StayOnDuringNight is still at its initial true here, so a new light starts at full
            // radius only when it is dark.
            if (StayOnDuringNight)
            {
                if (GameStatePlayGame.IsDark())
                {
                    lightRadius = startRadius;
                }
                else
                {
                    lightRadius = 0;
                }
            }
        }

        public void Update()
        {
            if (nextframe == 0)
            {
                currentFrame++;
                // currentFrame runs from 0 to animationFrames inclusive, so the flame cycles
                // through animationFrames+1 sprites.
                if (currentFrame > animationFrames) currentFrame = 0;
                nextframe = framespeed;

                // With no target set and the light on, a fresh target is picked and easing starts
                // from lightRadius.
                if (targetRadius == 0 && lightRadius != 0)
                {
                    targetRadius = lightRadius + BaseGame.randgenerator.Next(-VARIABILITY, VARIABILITY);
                    currentRadius = lightRadius;
                }
                if (currentRadius != targetRadius && currentRadius > 0)
                {
                    // Steps by an eighth of the gap plus one, so movement slows near the target
                    // but never stops. Example: radius 200 toward 280 steps 11 to 211, then 9 to
                    // 220.
                    int delta = Math.Abs(currentRadius - targetRadius) / 8 + 1;
                    if (currentRadius < targetRadius)
                    {
                        currentRadius += delta;
                    }
                    else
                    {
                        currentRadius -= delta;
                    }

                }
                else
                {
                    // Once the target is reached, or the radius is 0, a new target is picked; a
                    // zero radius is nudged to 1 so easing can resume while the light is on.
                    targetRadius = lightRadius + BaseGame.randgenerator.Next(-VARIABILITY, VARIABILITY);
                    if (currentRadius == 0 && lightRadius != 0)
                    {
                        currentRadius = 1;
                    }
                }
            }
            else
            {
                nextframe--;
            }

            // An always-on light neither follows the dark nor burns down.
            if (AlwaysOn)
            {
                lightRadius = startRadius;
                return;
            }

            if (StayOnDuringNight)
            {
                if (GameStatePlayGame.IsDark())
                {
                    lightRadius = startRadius;
                }
                else
                {
                    lightRadius = 0;
                    targetRadius = 0;
                }
                return;
            }

            if (duration > 0)
            {
                durationTick--;

                // Every TICK frames one duration step passes, and the radius drops by 5 while
                // above MINIMUM_RADIUS; e.g. 60 steps of 5 frames last 300 frames and take at most
                // 300 off the radius.
                if (durationTick <= 0)
                {
                    duration--;
                    durationTick = TICK;
                    if (lightRadius > MINIMUM_RADIUS)
                    {
                        lightRadius -= 5;
                    }
                }
            }


        }

        public void Draw(BaseGame game)
        {
            if (lightRadius > 0)
            {                    
                // The light area is a square of side currentRadius centred on lightCentre and
                // tinted by intensity; whether it shows depends on lightRadius, not on the drawn
                // radius.
                GameStatePlayGame.AddLightSource(new Rectangle(
                    lightCentre.X - currentRadius / 2,
                    lightCentre.Y - currentRadius / 2, 
                    currentRadius, currentRadius), lightColor * intensity);
            }
            if (lightRadius > 0 || SpriteWhenNoLight)
            {
                if (DrawFlame)
                {
                    // The flame is drawn in a fixed 22x35 box offset up and to the left of the
                    // centre.
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(currentFrame+spriteIdx), new Rectangle(lightCentre.X - 15, lightCentre.Y - 45, 22, 35), Color.White);
                }
            }
            if (GameStatePlayGame.DrawDebug)
            {
                game.DrawString(currentRadius.ToString(), lightCentre.ToVector2(), Color.White);
                if (!StayOnDuringNight)
                {
                    game.DrawString(duration.ToString(), lightCentre.ToVector2() + new Vector2(0, 15), Color.White);
                }
            }
        }

        /// <summary>
        /// Restores the full duration and sets the radius; a light that follows the night or is
        /// always on overwrites the radius on its next update.
        /// </summary>
        internal void Relight(int radius)
        {
            duration = DURATION;
            lightRadius = radius;
        }

        /// <summary>
        /// The sound a light can be given in the editor, such as a fire's crackle.
        /// </summary>
        public enum Sounds { None, Fire, Candle, Max }

        /// <summary>
        /// Lit whatever the time and never burning down.
        /// </summary>
        public bool AlwaysOn;
        /// <summary>
        /// The flame sprite shows while the light is out too.
        /// </summary>
        public bool SpriteWhenNoLight;
        public float intensity = 1f;
        public LightSource.Shapes shape = LightSource.Shapes.Circle;
        public Sounds sound = Sounds.None;

        public bool IsOn
        {
            get { return lightRadius > 0; }
        }

        /// <summary>
        /// How many frames the flame sprite animates through.
        /// </summary>
        public int spriteAnimFrames
        {
            get { return animationFrames; }
            set { animationFrames = value; }
        }

        /// <summary>
        /// The first frame of the flame drawn while lit, -1 for no flame.
        /// </summary>
        public int spriteWhenLightIsOn
        {
            get { return DrawFlame ? spriteIdx : -1; }
            // A value of -1 turns the flame off, though spriteIdx still takes the value.
            set { DrawFlame = value != -1; spriteIdx = value; }
        }
    }
}
