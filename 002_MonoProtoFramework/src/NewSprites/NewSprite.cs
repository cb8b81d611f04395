using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.NewSprites
{
    /// <summary>
    /// A drawable sprite: a frame of a sheet (or of an animation playing on it) with a position,
    /// origin, scale, rotation, colour and the effects the game layers on (palette swap, solid
    /// colour, outline, dissolve, slicing into cells). Update moves it and advances its animation
    /// by one frame; Draw draws it on the renderer's current sprite batch.
    /// </summary>
    public class NewSprite
    {
        /// <summary>
        /// Where the origin sits in the frame; read by number, top row to bottom row.
        /// </summary>
        public enum Origins
        {
            TopLeft, TopCenter, TopRight,
            MiddleLeft, MiddleCenter, MiddleRight,
            BottomLeft, BottomCenter, BottomRight,
        }

        /// <summary>
        /// The colour the edge of a dissolving sprite burns in.
        /// </summary>
        public enum DissolveColorSets
        {
            Normal, Red, DarkBushGreen,
        }

        public string SpriteGroup { get; private set; }
        public SpriteFrame SpriteFrame;
        public SpriteAnimation Animation { get; private set; }

        public Vector2 drawPosition;
        public Vector2 Origin;
        public Vector2 Scale = Vector2.One;
        public float Rotation;
        public Color Color = Color.White;
        public SpriteEffects SpriteEffect = SpriteEffects.None;
        public PaletteSwapInstance PaletteSwap;
        /// <summary>Draws every opaque pixel in Color, as a silhouette.</summary>
        public bool SolidColor;
        /// <summary>0 shows the sprite, 1 has dissolved it away.</summary>
        public float Dissolve;
        public DissolveColorSets DissolveColorSet = DissolveColorSets.Normal;
        /// <summary>Draws at whole multiples of 2 pixels, so the doubled pixels stay on one grid.</summary>
        public bool SnapTo2xGrid;
        /// <summary>Draw order among objects with the same layer and height.</summary>
        public int Address;

        public Point Slices = new Point(1, 1);
        public int CurrentSliceX;
        public int CurrentSliceY;
        private bool slicesBordered;

        /// <summary>The cell drawn, as CurrentSliceX and CurrentSliceY.</summary>
        public Point CurrentSlice
        {
            get { return new Point(CurrentSliceX, CurrentSliceY); }
            set { CurrentSliceX = value.X; CurrentSliceY = value.Y; }
        }

        private Origins? originPreset;
        private Rectangle? partialSource;
        private Rectangle? destination;
        private Color? outlineColor;
        private int outlineThickness;
        private bool outlineDiagonals;

        public NewSprite(float? heightOverride = null)
        {
            Scale = new Vector2(heightOverride ?? 1);
        }

        /// <summary>
        /// A sprite showing a frame of a sheet; heightOverride is its draw scale (2 doubles the
        /// pixels, as the game draws them).
        /// </summary>
        public NewSprite(string group, string name, float? heightOverride = null) : this(heightOverride)
        {
            SetSprite(group, name);
        }

        public NewSprite(int spriteIdx, SpriteTypes type, float? heightOverride = null) : this(heightOverride)
        {
            SetSprite(spriteIdx, type);
        }

        public NewSprite(SpriteFrame frame, float? heightOverride = null) : this(heightOverride)
        {
            SpriteFrame = frame;
            SpriteGroup = frame?.Group;
        }

        public static Vector2 GetOrigin(Origins origin, Point size)
        {
            int i = (int)origin;
            return new Vector2(size.X * (i % 3) / 2f, size.Y * (i / 3) / 2f);
        }

        /// <summary>The size of one cell when sliced (the whole frame otherwise).</summary>
        public Point SliceSize
        {
            get
            {
                Point size = SpriteFrame != null ? SpriteFrame.SourceSize : Point.Zero;
                if (slicesBordered)
                    return new Point((size.X - (Slices.X + 1)) / Slices.X, (size.Y - (Slices.Y + 1)) / Slices.Y);
                return new Point(size.X / Math.Max(1, Slices.X), size.Y / Math.Max(1, Slices.Y));
            }
        }

        /// <summary>The world rectangle the sprite covers when drawn.</summary>
        public Rectangle DrawRect
        {
            get
            {
                if (destination.HasValue)
                    return destination.Value;
                Point size = partialSource.HasValue ? partialSource.Value.Size : SliceSize;
                Vector2 topLeft = drawPosition - Origin * Scale;
                return new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)(size.X * Scale.X), (int)(size.Y * Scale.Y));
            }
        }

        public NewSprite SetSprite(string group, string name, bool unsetAnimation = true)
        {
            SpriteGroup = group;
            SpriteFrame = SpriteSheets.GetSpriteFrame(group, name);
            if (unsetAnimation)
                Animation = null;
            UpdateOrigin();
            return this;
        }

        public NewSprite SetSprite(int spriteIdx, SpriteTypes type)
        {
            SpriteGroup = null;
            SpriteFrame = SpriteSheets.GetSpriteFrame(spriteIdx, type);
            Animation = null;
            if (originPreset == null && SpriteFrame != null)
                Origin = SpriteFrame.DefaultOrigin;
            UpdateOrigin();
            return this;
        }

        /// <summary>
        /// Shows the frame of the same name on another sheet (such as a season's version).
        /// </summary>
        public NewSprite SetSpriteGroup(string group)
        {
            if (Animation != null)
                SetAnimation(group, Animation.Name, Animation.Loop, Animation.OverrideFrameLength, false);
            else if (SpriteFrame != null)
                SetSprite(group, SpriteFrame.Name);
            SpriteGroup = group;
            return this;
        }

        /// <summary>
        /// Plays an animation of the sprite's own sheet.
        /// </summary>
        public NewSprite SetAnimation(string name, bool loop = true, int? frameLength = null, bool forceRestart = false)
        {
            return SetAnimation(SpriteGroup, name, loop, frameLength, forceRestart);
        }

        /// <summary>
        /// Plays the animation name (frames name_0, name_1, ...) of a sheet. The same animation
        /// already playing carries on unless forceRestart. specifiedOffset is the frame length in
        /// updates (the default when null).
        /// </summary>
        public NewSprite SetAnimation(string group, string name, bool loop = true, bool forceRestart = false, int? specifiedOffset = null)
        {
            return SetAnimation(group, name, loop, specifiedOffset, forceRestart);
        }

        public NewSprite SetAnimation(string group, string name, bool loop, int? frameLength, bool forceRestart = false)
        {
            if (!forceRestart && Animation != null && Animation.Name == name && Animation.Group == group)
            {
                Animation.Loop = loop;
                if (frameLength.HasValue)
                    Animation.DefaultFrameLength = frameLength.Value;
                return this;
            }
            SpriteGroup = group;
            Animation = new SpriteAnimation(group, name, loop, frameLength);
            Animation.SetFrame(0, this);
            UpdateOrigin();
            return this;
        }

        public void SetAnimationFrame(int frame)
        {
            if (Animation != null)
                Animation.SetFrame(frame, this);
        }

        /// <summary>
        /// Stops the animation, keeping the frame it showed.
        /// </summary>
        public void UnsetAnimation()
        {
            Animation = null;
        }

        /// <summary>
        /// True when there is no animation or a non-looping one has finished.
        /// </summary>
        public bool AnimationEnded()
        {
            return Animation == null || Animation.Finished;
        }

        public bool AnimationEnded(string name)
        {
            return Animation != null && Animation.Name == name && Animation.Finished;
        }

        public bool AnimationHitFrame(int frame)
        {
            return Animation != null && Animation.HitFrame(frame);
        }

        public NewSprite SetOrigin(Origins origin)
        {
            originPreset = origin;
            UpdateOrigin();
            return this;
        }

        public NewSprite SetOrigin(Vector2 origin)
        {
            originPreset = null;
            Origin = origin;
            return this;
        }

        public NewSprite SetOrigin(float x, float y)
        {
            return SetOrigin(new Vector2(x, y));
        }

        private void UpdateOrigin()
        {
            if (originPreset.HasValue && SpriteFrame != null)
                Origin = GetOrigin(originPreset.Value, partialSource.HasValue ? partialSource.Value.Size : SliceSize);
        }

        public NewSprite SetPosition(Vector2 position)
        {
            drawPosition = position;
            destination = null;
            return this;
        }

        public NewSprite SetScale(Vector2 scale)
        {
            Scale = scale;
            return this;
        }

        /// <summary>
        /// Draws only this rectangle of the frame.
        /// </summary>
        public NewSprite SetPartialSource(Rectangle source)
        {
            partialSource = source;
            UpdateOrigin();
            return this;
        }

        /// <summary>
        /// Treats the frame as a grid of cells and draws the cell CurrentSliceX, CurrentSliceY.
        /// </summary>
        public NewSprite Slice(int x, int y)
        {
            Slices = new Point(Math.Max(1, x), Math.Max(1, y));
            slicesBordered = false;
            UpdateOrigin();
            return this;
        }

        /// <summary>
        /// Slice for a grid whose cells are parted by 1 pixel lines (around the edge too).
        /// </summary>
        public NewSprite SliceBordered(int x, int y)
        {
            Slice(x, y);
            slicesBordered = true;
            UpdateOrigin();
            return this;
        }

        /// <summary>
        /// Shows a cell of the grid picked at random.
        /// </summary>
        public void SetRandomSlice()
        {
            CurrentSliceX = BaseGame.randgenerator.Next(Slices.X);
            CurrentSliceY = BaseGame.randgenerator.Next(Slices.Y);
        }

        public NewSprite SetOutline(Color color, int thickness, bool diagonals)
        {
            outlineColor = color;
            outlineThickness = thickness;
            outlineDiagonals = diagonals;
            return this;
        }

        public void ClearOutline()
        {
            outlineColor = null;
        }

        /// <summary>
        /// Advances the animation by one update and, when given, moves the sprite (or stretches
        /// it over a rectangle).
        /// </summary>
        public void Update(Vector2? position = null)
        {
            if (position.HasValue)
                SetPosition(position.Value);
            if (Animation != null)
                Animation.Update(this);
            UpdateOrigin();
        }

        public void Update(Vector2? position, Rectangle? drawRect)
        {
            Update(position);
            if (drawRect.HasValue)
                destination = drawRect;
        }

        public void Update(Point position)
        {
            Update(position.ToVector2());
        }

        public void Update(Rectangle drawRect)
        {
            Update((Vector2?)null);
            destination = drawRect;
        }

        private Rectangle GetRegion()
        {
            if (partialSource.HasValue)
                return partialSource.Value;
            Point size = SliceSize;
            if (Slices == new Point(1, 1))
                return new Rectangle(Point.Zero, SpriteFrame.SourceSize);
            int border = slicesBordered ? 1 : 0;
            return new Rectangle(border + CurrentSliceX * (size.X + border), border + CurrentSliceY * (size.Y + border), size.X, size.Y);
        }

        private Texture2D GetTexture()
        {
            Texture2D texture = SpriteFrame.Texture;
            PaletteSwapInstance swap = PaletteSwap ?? Renderer.ActivePaletteSwap;
            if (swap != null && swap.Active)
                texture = swap.Apply(texture);
            return texture;
        }

        public void Draw()
        {
            Draw(null, null, null, null, null, true);
        }

        /// <summary>
        /// Draws the sprite; each given value replaces the sprite's own for this draw.
        /// </summary>
        public void Draw(Vector2? position = null, Color? color = null, float? rotation = null, Vector2? origin = null, Vector2? scale = null, bool pixelAlign = true)
        {
            Draw(position, color, rotation, origin, scale, SpriteEffect, null, pixelAlign);
        }

        /// <summary>
        /// Draws the sprite with the given values in place of its own; source is the part of the
        /// frame to draw (the cell or partial source when null).
        /// </summary>
        public void Draw(Vector2? position, Color? color, float? rotation, Vector2? origin, Vector2? scale, SpriteEffects effects, Rectangle? source = null, bool pixelAlign = true)
        {
            DrawSprite(position, color, rotation, origin, scale, effects, source, position.HasValue ? null : destination, pixelAlign);
        }

        private void DrawSprite(Vector2? position, Color? color, float? rotation, Vector2? origin, Vector2? scale, SpriteEffects effects, Rectangle? source, Rectangle? dest, bool pixelAlign)
        {
            if (SpriteFrame == null)
                return;
            Rectangle region = source ?? GetRegion();
            if (region.Width <= 0 || region.Height <= 0)
                return;
            Vector2 drawScale = scale ?? Scale;
            Vector2 drawOrigin = origin ?? Origin;
            Vector2 pos = position ?? drawPosition;
            if (dest.HasValue)
            {
                drawScale = new Vector2(dest.Value.Width / (float)region.Width, dest.Value.Height / (float)region.Height);
                pos = dest.Value.Location.ToVector2() + drawOrigin * drawScale;
            }
            if (SnapTo2xGrid)
                pos = new Vector2((float)Math.Round(pos.X / 2) * 2, (float)Math.Round(pos.Y / 2) * 2);
            else if (pixelAlign)
                pos = new Vector2((float)Math.Round(pos.X), (float)Math.Round(pos.Y));
            Color drawColor = (color ?? Color) * MathHelper.Clamp(1 - Dissolve, 0, 1);
            if (Dissolve > 0 && DissolveColorSet != DissolveColorSets.Normal)
                drawColor = Color.Lerp(drawColor, (DissolveColorSet == DissolveColorSets.Red ? Color.Red : Color.DarkOliveGreen) * (drawColor.A / 255f), Dissolve);
            float drawRotation = rotation ?? Rotation;
            SpriteBatch batch = Renderer.StaticSpriteBatch;

            Color? outline = outlineColor ?? Renderer.ActiveOutline;
            int thickness = outlineColor.HasValue ? outlineThickness : 1;
            if (outline.HasValue && thickness > 0)
            {
                Texture2D solid = TextureEffects.GetSolid(SpriteFrame.Texture);
                for (int x = -1; x <= 1; x++)
                    for (int y = -1; y <= 1; y++)
                        if ((x != 0 || y != 0) && (outlineDiagonals || x == 0 || y == 0))
                            SpriteFrame.DrawRegion(batch, solid, region, pos + new Vector2(x, y) * thickness, drawScale, outline.Value, drawRotation, drawOrigin, effects, false);
            }
            Texture2D texture = SolidColor || Renderer.ActiveSolidColor ? TextureEffects.GetSolid(SpriteFrame.Texture) : GetTexture();
            SpriteFrame.DrawRegion(batch, texture, region, pos, drawScale, drawColor, drawRotation, drawOrigin, effects, false);
        }

        /// <summary>
        /// Draws the sprite stretched over a rectangle (at its position when null).
        /// </summary>
        public void Draw(Vector2? position, Rectangle? drawRect)
        {
            if (drawRect.HasValue)
                DrawSprite(null, null, null, Vector2.Zero, null, SpriteEffect, null, drawRect, true);
            else
                Draw(position);
        }

        public void Draw(Point position)
        {
            Draw(position.ToVector2());
        }

        /// <summary>
        /// Draws the sprite stretched over the whole screen.
        /// </summary>
        public void DrawFullScreen()
        {
            DrawSprite(null, null, null, Vector2.Zero, null, SpriteEffect, null, Renderer.RenderRectangle, true);
        }
    }
}
