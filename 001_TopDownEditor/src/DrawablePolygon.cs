using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// Outline of a polygon drawn as a ring of sprites that bob up and down, each with an optional
    /// flat shadow on the ground layer.
    /// </summary>
    public class DrawablePolygon
    {
        public bool SolidColor;
        public Polygon polygon;
        private int rotate;
        private int dotSpacing;
        private int height;
        private int bobAmount;
        private string sprite;
        private List<SpriteIDraw> sprites;
        private List<SpriteIDraw> spriteShadows;
        public bool DrawShadows;

        public DrawablePolygon(Polygon polygon, int height = 24, int bobAmount = 1, int dotSpacing = 40, string sprite = "dot")
        {
            this.polygon = polygon;
            this.sprites = new List<SpriteIDraw>(32);
            this.spriteShadows = new List<SpriteIDraw>(32);
            this.dotSpacing = dotSpacing;
            this.height = height;
            this.bobAmount = bobAmount;
            this.sprite = sprite;
            this.DrawShadows = height != 0;
        }

        /// <summary>
        /// Two walks around the closed outline: the first measures the perimeter in 1-unit steps,
        /// the second places a dot every dotGap units in 0.1-unit steps. The sprite lists only
        /// grow, so sprites from a longer earlier outline stay in the lists and are still drawn by
        /// Draw.
        /// </summary>
        public void Update(bool andAddDrawObjects = true)
        {
            // Nodes[0] must exist. Each walk starts here, and the last node wraps back to node 0,
            // so the outline is always closed.
            Vector2 lastPosition = this.polygon.Nodes[0].Position;
            float perimeter = 0.0f;
            for (int nodeIndex = 0; nodeIndex < this.polygon.Nodes.Count; ++nodeIndex)
            {
                Vector2 position = this.polygon.Nodes[nodeIndex == this.polygon.Nodes.Count - 1 ? 0 : nodeIndex + 1].Position;
                while (Vector2.Distance(lastPosition, position) > 1.0)
                {
                    lastPosition += VectorMath.Move(VectorMath.AngleBetween(lastPosition, position), 1f);
                    ++perimeter;
                }
            }
            // If the perimeter is shorter than dotSpacing, dotCount is 0, dotGap becomes infinity
            // and no dot is ever placed.
            int dotCount = (int)((double)perimeter / this.dotSpacing);
            // dotGap is the actual gap, so the dots spread evenly over the perimeter. Example: a
            // perimeter of 410 with dotSpacing 40 gives 10 dots, 41 units apart.
            float dotGap = perimeter / dotCount;
            // dotsAround gives back the dot count (about dotCount), so index / dotsAround runs from
            // 0 to 1 over the ring.
            float dotsAround = perimeter / dotGap;
            float sinceLastDot = 0.0f;
            int index = 0;
            for (int nodeIndex = 0; nodeIndex < this.polygon.Nodes.Count; ++nodeIndex)
            {
                Vector2 position = this.polygon.Nodes[nodeIndex == this.polygon.Nodes.Count - 1 ? 0 : nodeIndex + 1].Position;
                while (Vector2.Distance(lastPosition, position) > 0.100000001490116)
                {
                    lastPosition += VectorMath.Move(VectorMath.AngleBetween(lastPosition, position), 0.1f);
                    sinceLastDot += 0.1f;
                    if (sinceLastDot >= dotGap)
                    {
                        sinceLastDot -= dotGap;
                        float bob;
                        if (this.sprites.Count < index + 1)
                        {
                            SpriteIDraw spriteIdraw = new SpriteIDraw("OvalZone", this.sprite, 2f);
                            spriteIdraw.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                            spriteIdraw.layer = DrawLayer.PLAYER;
                            this.sprites.Add(spriteIdraw);
                        }
                        if (this.spriteShadows.Count < index + 1)
                        {
                            SpriteIDraw spriteIdraw = new SpriteIDraw("OvalZone", this.sprite, 2f);
                            spriteIdraw.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                            spriteIdraw.layer = DrawLayer.GROUND;
                            this.spriteShadows.Add(spriteIdraw);
                        }
                        // The lerp to 4π gives two full sine waves around the ring. rotate / 10
                        // shifts the phase each frame, so the waves travel around the outline.
                        bob = (float)(Math.Sin(MathHelper.Lerp(0.0f, 12.56637f, index / dotsAround) + this.rotate / 10f) * this.bobAmount);
                        this.sprites[index].height = this.height + (int)Math.Round(bob);
                        // The dot is lifted by the height, plus twice the bob amount so it never
                        // dips down to the shadow. The bob offset is subtracted so that a greater
                        // sort height also appears higher on screen.
                        this.sprites[index].sprite.SetPosition(lastPosition + new Vector2(0.0f, (float)-this.height - this.bobAmount * 2 - (int)Math.Round(bob)));
                        this.spriteShadows[index].height = 0;
                        this.spriteShadows[index].sprite.SetPosition(lastPosition);
                        this.spriteShadows[index].sprite.Color = Color.Black * 0.3f;
                        this.sprites[index].sprite.SolidColor = this.SolidColor;
                        if (andAddDrawObjects)
                        {
                            GameStatePlayGame.AddExtraDrawObject(this.sprites[index]);
                            if (this.DrawShadows)
                                GameStatePlayGame.AddExtraDrawObject(this.spriteShadows[index]);
                        }
                        ++index;
                    }
                }
            }
            // Advances the bob phase by 0.1 radian per call.
            ++this.rotate;
        }

        /// <summary>
        /// Shadows are drawn first so the dots appear on top of them.
        /// </summary>
        public void Draw(BaseGame game)
        {
            if (this.DrawShadows)
            {
                foreach (IDraw spriteShadow in this.spriteShadows)
                    spriteShadow.Draw(game);
            }
            foreach (IDraw sprite in this.sprites)
                sprite.Draw(game);
        }
    }
}
