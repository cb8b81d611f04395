using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.NewSprites
{
    /// <summary>
    /// One picture on a sheet. Frame is its rectangle on the texture; SourceSize is the size of the
    /// picture before the packer trimmed its empty border, and Offset where Frame sits inside that
    /// box. Positions, origins and partial rectangles are all given in the box's pixels.
    /// </summary>
    public class SpriteFrame
    {
        public string Name = "";
        public string Group;
        public Rectangle Frame;
        public Point SourceSize;
        public Point Offset;
        /// <summary>The origin the sprite list gives an indexed sprite.</summary>
        public Vector2 DefaultOrigin;
        /// <summary>Drawn without the world transform (set once for every use of the frame).</summary>
        public bool DoNotTransform;
        /// <summary>Left out of the black emission pass that hides light behind sprites.</summary>
        public bool DisableAutoBlackEmission;

        private AutoReloadedTexture2D listTexture;

        /// <summary>Opacity every frame is drawn with, set by a batch restart (a door fading open).</summary>
        public static float ActiveAlpha = 1f;

        /// <summary>Drawn in place of the sheet's texture when set.</summary>
        public Texture2D OverrideTexture { get; set; }

        public Texture2D Texture
        {
            get
            {
                if (OverrideTexture != null)
                    return OverrideTexture;
                if (listTexture != null && listTexture.Texture != null)
                    return listTexture.Texture;
                return SpriteSheets.GetSheetTexture(Group);
            }
        }

        public SpriteFrame() { }

        internal SpriteFrame(string group, string name, Rectangle frame, Point sourceSize, Point offset)
        {
            Group = group;
            Name = name;
            Frame = frame;
            SourceSize = sourceSize;
            Offset = offset;
        }

        /// <summary>
        /// A frame on a loaded texture; a null source takes the whole texture.
        /// </summary>
        internal SpriteFrame(AutoReloadedTexture2D texture, string name, Rectangle? source)
        {
            listTexture = texture;
            Name = name;
            Frame = source ?? (texture != null && texture.Texture != null ? texture.Texture.Bounds : new Rectangle(0, 0, 16, 16));
            SourceSize = Frame.Size;
        }

        /// <summary>
        /// Makes the frame the whole of its texture (the override texture when set).
        /// </summary>
        public void SetFrameFullImage()
        {
            Texture2D texture = Texture;
            Frame = texture != null ? texture.Bounds : Rectangle.Empty;
            SourceSize = Frame.Size;
            Offset = Point.Zero;
        }

        public void DoNotTransform_ThisIsForAllUsesOfThisSpriteFrame()
        {
            DoNotTransform = true;
        }

        public void DisableAutoBlackEmission_ThisIsForAllUsesOfThisSpriteFrame()
        {
            DisableAutoBlackEmission = true;
        }

        /// <summary>
        /// The part of the box to draw: partial (in pixels, or percent of the box when
        /// partialIsPercent; a width or height of 0 keeps the box's) less cutRect's left, top,
        /// right and bottom amounts.
        /// </summary>
        public Rectangle GetRegion(Rectangle? partial = null, bool partialIsPercent = false, Rectangle? cutRect = null)
        {
            Rectangle region = new Rectangle(Point.Zero, SourceSize);
            if (partial.HasValue)
            {
                Rectangle p = partial.Value;
                if (partialIsPercent)
                    p = new Rectangle(p.X * SourceSize.X / 100, p.Y * SourceSize.Y / 100, p.Width * SourceSize.X / 100, p.Height * SourceSize.Y / 100);
                if (p.Width == 0) { p.X = 0; p.Width = SourceSize.X; }
                if (p.Height == 0) { p.Y = 0; p.Height = SourceSize.Y; }
                region = p;
            }
            if (cutRect.HasValue)
            {
                Rectangle c = cutRect.Value;
                region = new Rectangle(region.X + c.X, region.Y + c.Y, region.Width - c.X - c.Width, region.Height - c.Y - c.Height);
            }
            return region;
        }

        /// <summary>
        /// Draws a region of the box so that it fills destination. With allOrNothing a region
        /// that reaches outside the box draws nothing.
        /// </summary>
        internal void DrawRegion(SpriteBatch spriteBatch, Texture2D texture, Rectangle region, Vector2 position, Vector2 scale, Color color, float rotation, Vector2 origin, SpriteEffects effects, bool allOrNothing)
        {
            if (region.Width <= 0 || region.Height <= 0 || texture == null || spriteBatch == null)
                return;
            Rectangle box = new Rectangle(Point.Zero, SourceSize);
            if (allOrNothing && !box.Contains(region))
                return;
            // The trimmed picture inside the box; what lies outside it is empty.
            Rectangle picture = new Rectangle(Offset, Frame.Size);
            Rectangle visible = Rectangle.Intersect(region, picture);
            if (visible.Width <= 0 || visible.Height <= 0)
                return;
            Rectangle source = new Rectangle(Frame.X + visible.X - Offset.X, Frame.Y + visible.Y - Offset.Y, visible.Width, visible.Height);
            float skipX = (effects & SpriteEffects.FlipHorizontally) != 0 ? region.Right - visible.Right : visible.X - region.X;
            float skipY = (effects & SpriteEffects.FlipVertically) != 0 ? region.Bottom - visible.Bottom : visible.Y - region.Y;
            spriteBatch.Draw(texture, position, source, color * ActiveAlpha, rotation, origin - new Vector2(skipX, skipY), scale, effects, 0);
        }

        /// <summary>
        /// Draws at a position: origin is where position falls in the box, scale the size (1 when
        /// null).
        /// </summary>
        public void Draw(Vector2 position, Color color, float rotation = 0, Vector2? origin = null, SpriteEffects effects = SpriteEffects.None, bool allOrNothing = false,
            Rectangle? partial = null, bool partialIsPercent = false, Rectangle? cutRect = null, Vector2? scale = null, bool pixelAlign = false, bool solidColor = false)
        {
            Rectangle region = GetRegion(partial, partialIsPercent, cutRect);
            if (pixelAlign)
                position = new Vector2((float)Math.Round(position.X), (float)Math.Round(position.Y));
            Texture2D texture = solidColor ? TextureEffects.GetSolid(Texture) : Texture;
            DrawRegion(Renderer.StaticSpriteBatch, texture, region, position, scale ?? Vector2.One, color, rotation, (origin ?? Vector2.Zero) - region.Location.ToVector2(), effects, allOrNothing);
        }

        public void Draw(Vector2 position, SpriteBatch spriteBatch, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects = SpriteEffects.None)
        {
            DrawRegion(spriteBatch, Texture, new Rectangle(Point.Zero, SourceSize), position, scale, color, rotation, origin, effects, false);
        }

        /// <summary>
        /// Draws the region of the box (see GetRegion) stretched over destination; origin is in the
        /// region's pixels.
        /// </summary>
        public void Draw(Rectangle destination, Color? color = null, float rotation = 0, Vector2? origin = null, SpriteEffects effects = SpriteEffects.None, bool allOrNothing = false,
            Rectangle? partial = null, bool partialIsPercent = false, Rectangle? cutRect = null, Texture2D texture = null)
        {
            Rectangle region = GetRegion(partial, partialIsPercent, cutRect);
            if (region.Width <= 0 || region.Height <= 0)
                return;
            Vector2 scale = new Vector2(destination.Width / (float)region.Width, destination.Height / (float)region.Height);
            DrawRegion(Renderer.StaticSpriteBatch, texture ?? Texture, region, destination.Location.ToVector2(), scale, color ?? Color.White, rotation, origin ?? Vector2.Zero, effects, allOrNothing);
        }

        /// <summary>
        /// Draws source (a rectangle of the box) over destination; with a scale the destination's
        /// size is ignored and the source is drawn at that scale.
        /// </summary>
        public void DrawPartial(Rectangle destination, Color color, Rectangle source, float rotation = 0, Vector2? origin = null, SpriteEffects effects = SpriteEffects.None,
            bool allOrNothing = false, bool partialIsPercent = false, Rectangle? cutRect = null, Vector2? scale = null)
        {
            Rectangle region = GetRegion(source, partialIsPercent, cutRect);
            if (region.Width <= 0 || region.Height <= 0)
                return;
            Vector2 drawScale = scale ?? new Vector2(destination.Width / (float)region.Width, destination.Height / (float)region.Height);
            DrawRegion(Renderer.StaticSpriteBatch, Texture, region, destination.Location.ToVector2(), drawScale, color, rotation, origin ?? Vector2.Zero, effects, allOrNothing);
        }

        public override string ToString()
        {
            return (Group ?? "") + ":" + Name;
        }

        /// <summary>
        /// A frame queued to be drawn later with its placement.
        /// </summary>
        public class DrawData
        {
            public SpriteFrame Frame;
            public Rectangle Destination;
            public Color Color;
            public float Rotation;
            public Vector2 Origin;
            public SpriteEffects Effects;
            public Rectangle? Partial;
            public bool PartialIsPercent;
            public Rectangle? CutRect;
            public bool AllOrNothing;
            public Texture2D Texture;

            public DrawData(SpriteFrame frame, Rectangle destination, Color color, float rotation = 0, Vector2? origin = null, SpriteEffects effects = SpriteEffects.None,
                Rectangle? partial = null, bool partialIsPercent = false, Rectangle? cutRect = null, bool allOrNothing = false, Texture2D texture = null)
            {
                Frame = frame;
                Destination = destination;
                Color = color;
                Rotation = rotation;
                Origin = origin ?? Vector2.Zero;
                Effects = effects;
                Partial = partial;
                PartialIsPercent = partialIsPercent;
                CutRect = cutRect;
                AllOrNothing = allOrNothing;
                Texture = texture;
            }

            public void Draw()
            {
                Frame.Draw(Destination, Color, Rotation, Origin, Effects, AllOrNothing, Partial, PartialIsPercent, CutRect, Texture);
            }
        }
    }
}
