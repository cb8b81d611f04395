/*
 * A short-lived reaction icon drawn above a character. IsDead counts the lifetime down by one on
 * each call, so the lifetime is measured in calls to it. Draw uses the remaining lifetime to fade
 * and move the sprite for SAD, FOLLOW and SCARED. The other types show an emoji inside a speech
 * bubble that opens over three frames, and types that map to no case draw nothing.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class OpinionReaction
    {
        private OpinionType type = OpinionType.HAPPY;
        int frameRandomiser = 0;
        /// <summary>
        /// The base lifetime is 100 IsDead calls. With an aftereffect of 2, it becomes 300.
        /// </summary>
        int duration = 100;
        int startframe;
        int speechBubbleFrame = 0;

        public OpinionType Type
        {
            get
            {
                return type;
            }
        }

        public int FrameRandomiser
        {
            get
            {
                return frameRandomiser;
            }

        }

        /// <summary>
        /// Starting one frame back puts the first bubble-frame step a frame sooner. The randomiser
        /// is only stored here and exposed to callers. An aftereffect makes it last that many
        /// more times as long.
        /// </summary>
        public OpinionReaction(OpinionType inType, int aftereffect = 0)
        {
            type = inType;
            duration += duration * aftereffect;

            startframe = GameStatePlayGame.Counter - 1;
            frameRandomiser = BaseGame.randgenerator.Next(int.MaxValue);
        }

        /// <summary>
        /// Calling this also ages the reaction, so it should be called once per tick.
        /// </summary>
        public bool IsDead()
        {
            duration--;
            if (duration <= 0)
                return true;


            return false;
        }

        public void Draw(BaseGame game, Vector2 location)
        {
            int textureemojiId = -1;
            switch (type)
            {
                case OpinionType.HAPPY:
                    textureemojiId = 15638;
                    break;
                case OpinionType.SAD:
                    // The offset is duration-100, so the sprite moves up as the lifetime falls,
                    // and its alpha is duration/100. For example, with 50 left it is drawn 50 px
                    // higher at half opacity.
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25168), location+new Vector2(0,duration-100), Color.White*(duration/100.0f));
                    break;
                case OpinionType.FOLLOW:
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25084), location + new Vector2(0, duration - 100), Color.White * (duration / 100.0f));
                    break;
                case OpinionType.SCARED:
                    // Integer division makes the sprite drift down from 10 px to 20 px as the
                    // lifetime runs out, while it fades.
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25150), location + new Vector2(0, 10 + (100-duration)/10), Color.White * (duration / 100.0f));
                    break;
                case OpinionType.ANGRY:
                    textureemojiId = 15641;
                    break;
                case OpinionType.AMUSED:
                    textureemojiId = 15638;
                    break;
                case OpinionType.DISGUSTED:
                    textureemojiId = 15637;
                    break;
                case OpinionType.ANNOYED:
                    textureemojiId = 15640;
                    break;
                case OpinionType.ADORING:
                    textureemojiId = 15639;
                    break;
                default:
                    break;
            }

            if (textureemojiId != -1)
            {
                // The bubble advances one frame each time the count since startframe is a multiple
                // of 20, and stops at frame 2. A step only happens if Draw runs on that exact
                // count.
                if (speechBubbleFrame < 2)
                {
                    if ((GameStatePlayGame.Counter - startframe) % 20 == 0)
                    {
                        speechBubbleFrame++;
                    }
                }

                // The bubble bobs about 4 px up and down, following a sine of game time at 5
                // radians per second.
                Point drawspot =  new Point( (int)location.X+40, (int)location.Y-64+ (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5) * 4));

                UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 7903 + speechBubbleFrame, drawspot, Color.White);
                if (speechBubbleFrame == 2)
                {
                    // The emoji appears only once the bubble is fully open, and is drawn at twice
                    // its source size.
                    Point size = BaseGame.allSprites.GetExpandedSprite(textureemojiId).sourceSize * new Point(2);
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(textureemojiId), new Rectangle(drawspot - new Point(18, 25), size), Color.White);
                }
            }
        }
    }
}
