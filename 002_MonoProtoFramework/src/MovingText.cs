using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    /// <summary>
    /// A short-lived text on screen (BaseGame.AddTempText): it drifts in its direction, fades out
    /// over its duration when fade is set, and is removed once the duration has passed.
    /// </summary>
    public class MovingText
    {
        private const float SPEED = 30f;           //pixels per second

        private string text;
        private Vector2 position;
        private Vector2 velocity;
        private Vector2 scale = Vector2.One;
        private double duration;
        private double elapsed;
        private bool fade;
        private Color color;
        private SpriteFont font;
        private bool centre;

        public MovingText(string text, Vector2 position, TextDirection direction, double duration, bool fade, Color color, SpriteFont font = null)
        {
            this.text = text;
            this.position = position;
            this.velocity = DirectionVector(direction) * SPEED;
            this.duration = duration;
            this.fade = fade;
            this.color = color;
            this.font = font;
        }

        /// <summary>
        /// A text that stays where it is, drawn at the given scale, centred on its position when
        /// centre is set.
        /// </summary>
        public MovingText(string text, Vector2 position, Vector2 scale, double duration, bool fade, Color color, SpriteFont font, bool centre)
            : this(text, position, TextDirection.NONE, duration, fade, color, font)
        {
            this.scale = scale;
            this.centre = centre;
        }

        private static Vector2 DirectionVector(TextDirection direction)
        {
            switch (direction)
            {
                case TextDirection.DOWN: return new Vector2(0, 1);
                case TextDirection.UP: return new Vector2(0, -1);
                case TextDirection.LEFT: return new Vector2(-1, 0);
                case TextDirection.RIGHT: return new Vector2(1, 0);
                case TextDirection.DOWNLEFT: return Vector2.Normalize(new Vector2(-1, 1));
                case TextDirection.DOWNRIGHT: return Vector2.Normalize(new Vector2(1, 1));
                case TextDirection.UPLEFT: return Vector2.Normalize(new Vector2(-1, -1));
                case TextDirection.UPRIGHT: return Vector2.Normalize(new Vector2(1, -1));
            }
            return Vector2.Zero;
        }

        /// <summary>
        /// Returns false once the text has run its duration, so the caller removes it.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            elapsed += seconds;
            position += velocity * seconds;
            return elapsed < duration;
        }

        public void Draw(BaseGame game)
        {
            float alpha = fade ? MathHelper.Clamp((float)(1 - elapsed / duration), 0, 1) : 1f;
            game.DrawString(text, position, color * alpha, font ?? GlobalFonts.GUIFont, scale, centre);
        }
    }
}
