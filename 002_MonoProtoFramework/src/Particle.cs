/*
 * A single particle that moves and fades each frame; its update returns true once the owner should
 * drop it. Update counts down an optional frame lifespan, then applies UpdateLinear, which adds a
 * constant step per call. UpdateQuadratic instead traces a parabola from the start position. When
 * alphaout is set, alpha falls by decayrate each call and multiplies the color at draw time. Draw
 * paints a small square in that color, or a sprite once an index has been set.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    public class Particle
    {
        private Vector2 startlocation;
        public Vector2 location;

        private Vector2 velocity;

        /// <summary>
        /// The drawn area is 4 by 4 pixels unless SetSize changes it; its position follows the
        /// truncated location.
        /// </summary>
        Rectangle drawLocation = new Rectangle(0, 0, 4, 4);
        private Vector2 drawlocation;

        Color color;
        float alpha;
        float decayrate;
        int spriteIdx = -1;
        /// <summary>
        /// The list spriteIdx is read from: the expanded sprites unless SetSprite says otherwise.
        /// </summary>
        NewSprites.SpriteTypes spriteType = NewSprites.SpriteTypes.Expanded;

        float frames;
        float framesinc = 0.5f;
        /// <summary>
        /// Subtracted from the quadratic's vertical term. The velocity constructors set it to the
        /// start X.
        /// </summary>
        int start = 300;

        bool alphaout = false;
        int lifespan = -1;

        public Particle(Vector2 startpos, int lifespan = -1, bool alphaout = false)
        {
            startlocation = startpos;
            location = startpos;
            // Fading over a lifespan empties alpha in that many frames, so lifespan 60 gives 1/60
            // per frame. Otherwise the rate is also 1/60 per frame.
            if (alphaout == true && lifespan != -1)
            {
                decayrate = 1.0f / lifespan;
            }
            else
                decayrate = 0.0166667f;
            this.alphaout = alphaout;
            this.lifespan = lifespan;

            this.alpha = 1.0f;
            frames = -10;
            color = Microsoft.Xna.Framework.Color.White;
        }
        public Particle(Vector2 startpos, Vector2 velocity, Color partcolor, float inDecayrate = 0.0166667f, int lifespan = -1, bool alphaout = false, int spriteidx = -1)
        {
            InitialiseLocation(startpos);
            spriteIdx = spriteidx;
            this.lifespan = lifespan;
            decayrate = inDecayrate;
            if (alphaout == true && lifespan != -1)
            {
                decayrate = 1.0f / lifespan;
            }
            else
                 decayrate = 0.0166667f;
            // Scaled by 1/60, so each update moves one sixtieth of the given vector: (120, 0)
            // moves 2 pixels per call.
            this.velocity = velocity * 0.0166667f;
            this.alphaout = alphaout;

            this.alpha = 1.0f;
            frames = -10;
            start = (int)startpos.X;

            color = partcolor;
        }

        public Particle(Vector2 startpos, Vector2 velocity, Vector2 sp0, Vector2 sp1, Vector2 sp2, Vector2 sp3, bool alphaout = false)
        {
            InitialiseLocation(startpos);
            
            decayrate = 0.0166667f;
            this.velocity = velocity * decayrate;
            this.alphaout = alphaout;

            this.alpha = 1.0f;
            frames = -10;
            start = (int)startpos.X;

            

            color = Microsoft.Xna.Framework.Color.White;
            // Each channel is drawn at random from 0 to 255.
            color.B = (byte)BaseGame.randgenerator.Next(256);
            color.R = (byte)BaseGame.randgenerator.Next(256);
            color.G = (byte)BaseGame.randgenerator.Next(256);
        }

        private void InitialiseLocation(Vector2 startpos)
        {
            startlocation = startpos;
            location = startpos;

            drawlocation.X = (int)location.X;
            drawlocation.Y = (int)location.Y;
        }

        public bool Update(GameTime gametime)
        {
            // -1 means there is no frame limit. Otherwise a lifespan of 3 expires on the third
            // call, which returns true before moving.
            if (lifespan != -1)
            {
                lifespan--;
                if (lifespan == 0)
                    return true;
            }
            return UpdateLinear(gametime);
        }

        public bool UpdateLinear(GameTime gametime)
        {

            if (alphaout)
            {
                alpha -= decayrate;
            }

            // Without alphaout, alpha stays at 1, so only the lifespan can end the particle.
            if (alpha <= 0.0f)
                return true;

            location += velocity;

            drawlocation.X = (int)location.X;
            drawlocation.Y = (int)location.Y;
            drawLocation.X = (int)drawlocation.X;
            drawLocation.Y = (int)drawlocation.Y;

            return false;
        }
        public bool UpdateQuadratic(GameTime gametime)
        {
            if (alphaout)
            {
                alpha -= decayrate;
            }

            if (alpha <= 0.0f)
                return true;

            frames += framesinc;

            // frames starts at -10 and rises by 0.5 each call, so x advances steadily while y
            // follows frames squared minus start. The first call gives an offset of (-9.5, 90.25 -
            // start); y is lowest at frames 0 and grows again after that.
            location = startlocation + new Vector2(frames, (frames * frames) - start);

            drawlocation.X = (int)location.X;
            drawlocation.Y = (int)location.Y;

            drawLocation.X = (int)drawlocation.X;
            drawLocation.Y = (int)drawlocation.Y;

            return false;
        }

        public void Draw(BaseGame game)
        {
            if (spriteIdx == -1)
            {
                // Multiplying the color by alpha scales every channel, so the square fades as
                // alpha falls.
                game.DrawColoredRectangle(drawLocation, color * alpha);
            }
            else
                game.DrawSprite(spriteType == NewSprites.SpriteTypes.Standard ? BaseGame.allSprites.sprites[spriteIdx] : BaseGame.allSprites.GetExpandedSprite(spriteIdx), drawLocation, color * alpha);
        }

        /// <summary>
        /// Draws the particle as a sprite from the given list in place of a square.
        /// </summary>
        public void SetSprite(int index, NewSprites.SpriteTypes type)
        {
            spriteIdx = index;
            spriteType = type;
        }

        public void Draw(BaseGame game, Rectangle sourcerect)
        {
            game.DrawColoredRectangle(drawLocation, color * alpha);
        }

        public void Draw(BaseGame game, Rectangle sourcerect, int TextureIndex)
        {
            game.DrawBackgroundTexture(TextureIndex, drawLocation, sourcerect, color);

        }

        internal void SetSize(Point particleSize)
        {
            drawLocation.Size = particleSize;
        }
    }
}
