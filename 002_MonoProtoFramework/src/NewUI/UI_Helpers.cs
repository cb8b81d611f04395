/*
 * Immediate-mode drawing helpers that draw straight away through the game and return a
 * UIDrawnArea: the screen rectangle covered, plus whether the mouse was over it at that moment.
 * Sprite calls look a sprite up by index in the game's global sprite list and size it from its
 * source rectangle times a scale. They then go through one private Draw, which skips a missing
 * sprite or an empty rectangle but still reports the area. Text calls measure with the style's
 * font, build a padded box around that measure, fill and outline the box, then centre the text in
 * it. Nothing is kept between calls, so callers lay out later items by chaining the sizes that
 * come back.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    /// <summary>
    /// What an immediate-mode draw covered: its screen rectangle and whether the mouse is over it.
    /// It reads as the drawn size (Point), the rectangle, or the mouse-over flag.
    /// </summary>
    public struct UIDrawnArea
    {
        public Rectangle Area;
        /// <summary>
        /// Set once, when the area is built, from the mouse position at that moment; it is not
        /// updated afterwards.
        /// </summary>
        public bool MouseOver;

        /// <summary>
        /// Without mouse input the flag is false, so the IsMouseOver helpers return false before
        /// input exists.
        /// </summary>
        public UIDrawnArea(Rectangle area)
        {
            Area = area;
            MouseOver = BaseGame.mouseInput != null && area.Contains(BaseGame.mouseInput.MousePosition.Location);
        }

        /// <summary>
        /// X and Y give the drawn width and height rather than a position, the same pair the
        /// implicit Point conversion returns.
        /// </summary>
        public int X { get { return Area.Width; } }
        public int Y { get { return Area.Height; } }
        public int Width { get { return Area.Width; } }
        public int Height { get { return Area.Height; } }
        public Point Location { get { return Area.Location; } }
        public Point Size { get { return Area.Size; } }
        public Point Center { get { return Area.Center; } }
        public bool Contains(Point point) { return Area.Contains(point); }
        public bool Intersects(Rectangle rectangle) { return Area.Intersects(rectangle); }

        /// <summary>
        /// These conversions let a caller take a helper's result as a size, a rectangle or a
        /// mouse-over test without naming a property.
        /// </summary>
        public static implicit operator Point(UIDrawnArea drawn) { return drawn.Area.Size; }
        public static implicit operator Rectangle(UIDrawnArea drawn) { return drawn.Area; }
        public static implicit operator bool(UIDrawnArea drawn) { return drawn.MouseOver; }
    }

    /// <summary>
    /// Immediate-mode drawing for the older screens: sprites of the game's sprite list by index
    /// (drawn at twice their size, as all the art is), small text boxes, headings, control
    /// hints and meters, in screen pixels. Each returns what it covered, and the IsMouseOver
    /// forms whether the mouse is over it.
    /// </summary>
    public static class UI_Helpers
    {
        /// <summary>Sprite of the thin border line drawn above and below boxes.</summary>
        public const int THIN_HORIZONTAL_BORDER = 6601;
        /// <summary>Sprite of the scroll marker of long lists.</summary>
        public const int SCROLLBAR_SPRITE = 6203;
        /// <summary>Sprite of the frame around a selected item.</summary>
        public const int ITEM_SELECT_HIGHLIGHT = 3426;
        /// <summary>First of the star sprites (empty, full).</summary>
        public const int STAR_EMPTY = 4163, STAR_FULL = 4162;

        /// <summary>
        /// All sprite art is drawn at this multiple of its source pixels; for example, a 16×8
        /// source rectangle covers 32×16 screen pixels.
        /// </summary>
        const int ArtScale = 2;
        /// <summary>
        /// Gap in pixels between text and box edges. Mini boxes add it on each side (12 in all),
        /// and tiled boxes add twice that on each side (24 in all).
        /// </summary>
        const int BoxPadding = 6;
        /// <summary>
        /// Multiplying a Color by a float scales every channel, alpha included, so these fills are
        /// 90%, 95% and 50% opaque.
        /// </summary>
        static readonly Color BoxColor = new Color(40, 28, 24) * 0.9f;
        static readonly Color BoxSelectedColor = new Color(120, 84, 40) * 0.95f;
        static readonly Color BoxInactiveColor = new Color(40, 28, 24) * 0.5f;

        #region Sprites

        static Sprite GetSprite(int index)
        {
            // Returns null when no sprite list is loaded; every caller treats null as "draw
            // nothing" and reports a zero size.
            return BaseGame.allSprites == null ? null : BaseGame.allSprites.GetExpandedSprite(index);
        }

        static Point SpriteSize(Sprite sprite, float scale)
        {
            // The size is truncated to whole pixels after scaling, and a null sprite gives
            // Point.Zero, so a missing sprite reports an empty area.
            return sprite == null ? Point.Zero : new Point((int)(sprite.sourcerect.Width * scale), (int)(sprite.sourcerect.Height * scale));
        }

        static UIDrawnArea Draw(BaseGame game, Sprite sprite, Rectangle dest, Color color, float rotation = 0, bool flip = false)
        {
            // Skips the draw for a null sprite or an empty rectangle, but the area is still
            // returned so callers can keep laying out.
            if (sprite != null && dest.Width > 0 && dest.Height > 0)
            {
                // A rotated draw turns about the sprite's middle; flipping is only applied when
                // there is no rotation.
                if (rotation != 0) game.DrawSprite(sprite, dest, color, rotation, sprite.GetMiddleOrigin());
                else if (flip) game.DrawSprite(sprite, dest, color, true);
                else game.DrawSprite(sprite, dest, color);
            }
            return new UIDrawnArea(dest);
        }

        public static UIDrawnArea DrawSprite(BaseGame game, int sprite, Point location, Color? color = null)
        {
            Sprite s = GetSprite(sprite);
            // With no colour given the sprite is drawn untinted in white; the rectangle starts at
            // the location, and its size is the sprite at art scale.
            return Draw(game, s, new Rectangle(location, SpriteSize(s, ArtScale)), color ?? Color.White);
        }

        public static UIDrawnArea DrawSpriteAndGetDrawnSize(BaseGame game, int sprite, Point location) { return DrawSprite(game, sprite, location); }
        public static bool DrawSpriteIsMouseOver(BaseGame game, int sprite, Point location, Color? color = null) { return DrawSprite(game, sprite, location, color).MouseOver; }

        /// <summary>Draws at the given scale, optionally flipped.</summary>
        public static UIDrawnArea DrawExpandedSprite(BaseGame game, int sprite, Point location, Color? color = null, int scale = ArtScale, bool flipHorizontally = false)
        {
            Sprite s = GetSprite(sprite);
            return Draw(game, s, new Rectangle(location, SpriteSize(s, scale)), color ?? Color.White, 0, flipHorizontally);
        }

        public static UIDrawnArea DrawExpandedSpriteAndGetDrawnSize(BaseGame game, int sprite, Point location) { return DrawExpandedSprite(game, sprite, location); }
        public static bool DrawExpandedSpriteIsMouseOver(BaseGame game, int sprite, Point location) { return DrawExpandedSprite(game, sprite, location).MouseOver; }

        public static UIDrawnArea DrawCenteredSprite(BaseGame game, int sprite, Point center, Color? color = null)
        {
            Sprite s = GetSprite(sprite);
            Point size = SpriteSize(s, ArtScale);
            // Halving uses integer division, so an odd size sits one pixel towards the top left;
            // for example, a 33-pixel-wide sprite starts at center.X − 16.
            return Draw(game, s, new Rectangle(center - new Point(size.X / 2, size.Y / 2), size), color ?? Color.White);
        }

        /// <summary>Centred on the point; rotation in radians about the sprite's middle, scale on top of the art's.</summary>
        public static UIDrawnArea DrawCenteredSpriteAndGetDrawnSize(BaseGame game, int sprite, Point center, Color? color = null, float? rotation = null, Vector2? origin = null, Vector2? scale = null, SpriteEffects effects = SpriteEffects.None)
        {
            Sprite s = GetSprite(sprite);
            // The caller's scale applies per axis on top of the art scale; for example, scale
            // (1.5, 1) on a 10×10 sprite gives 30×20.
            Vector2 factor = (scale ?? Vector2.One) * ArtScale;
            Point size = s == null ? Point.Zero : new Point((int)(s.sourcerect.Width * factor.X), (int)(s.sourcerect.Height * factor.Y));
            Rectangle dest = new Rectangle(center - new Point(size.X / 2, size.Y / 2), size);
            // A rotated sprite is placed at the centre itself, since the middle origin puts the
            // sprite's middle there. The area returned is still the unrotated rectangle around the
            // centre.
            if (s != null && (rotation ?? 0) != 0)
            {
                game.DrawSpriteInRadians(s, new Rectangle(center, size), color ?? Color.White, rotation.Value, origin ?? s.GetMiddleOrigin(), (effects & SpriteEffects.FlipHorizontally) != 0);
                return new UIDrawnArea(dest);
            }
            // Without rotation only the horizontal-flip bit of the effects is used; other effect
            // flags have no effect here.
            return Draw(game, s, dest, color ?? Color.White, 0, (effects & SpriteEffects.FlipHorizontally) != 0);
        }

        public static bool DrawCenteredSpriteIsMouseOver(BaseGame game, int sprite, Point center) { return DrawCenteredSprite(game, sprite, center).MouseOver; }

        /// <summary>Drawn half transparent unless the mouse is over it.</summary>
        public static bool DrawCenteredSpriteIsMouseOverNoAlpha(BaseGame game, int sprite, Point center)
        {
            Sprite s = GetSprite(sprite);
            Point size = SpriteSize(s, ArtScale);
            Rectangle dest = new Rectangle(center - new Point(size.X / 2, size.Y / 2), size);
            // The mouse test runs before drawing, because it picks the tint: fully opaque when
            // hovered, half transparent otherwise.
            bool over = new UIDrawnArea(dest).MouseOver;
            Draw(game, s, dest, over ? Color.White : Color.White * 0.5f);
            return over;
        }

        public static UIDrawnArea DrawCenteredExpandedSpriteAndGetDrawnSize(BaseGame game, int sprite, Point center, Color? color = null, float? scale = null)
        {
            Sprite s = GetSprite(sprite);
            // The optional scale multiplies the art scale; for example, 1.5 on a 10-pixel sprite
            // gives 30 pixels.
            Point size = SpriteSize(s, ArtScale * (scale ?? 1f));
            return Draw(game, s, new Rectangle(center - new Point(size.X / 2, size.Y / 2), size), color ?? Color.White);
        }

        public static UIDrawnArea DrawCenteredExpandedSpriteAndGetDrawnSize(BaseGame game, int sprite, Point center, float scale)
        {
            return DrawCenteredExpandedSpriteAndGetDrawnSize(game, sprite, center, null, scale);
        }

        /// <summary>Rotated by degrees about its middle; the drawn size is the unrotated one.</summary>
        public static UIDrawnArea DrawSpriteRotatedAndGetDrawnSize(BaseGame game, int sprite, Point location, float degrees)
        {
            Sprite s = GetSprite(sprite);
            Point size = SpriteSize(s, ArtScale);
            Rectangle dest = new Rectangle(location, size);
            // Because the rotation origin is the sprite's middle, the draw position is moved by
            // half the size so the turned sprite stays over the unrotated rectangle.
            if (s != null) game.DrawSprite(s, new Rectangle(location + new Point(size.X / 2, size.Y / 2), size), Color.White, degrees, s.GetMiddleOrigin());
            return new UIDrawnArea(dest);
        }

        /// <summary>Part of a sprite: the rectangle is in the sprite's pixels, -1 for a full width or height.</summary>
        public static UIDrawnArea DrawPartialSprite(BaseGame game, int sprite, Point location, Rectangle part, Color? color = null)
        {
            Sprite s = GetSprite(sprite);
            if (s == null) return new UIDrawnArea(new Rectangle(location, Point.Zero));
            Rectangle source = s.sourcerect;
            // A negative width means "to the sprite's right edge", and any other width is capped
            // there too; for example, on a 16-wide sprite with X 4, both −1 and 20 give 12.
            int w = part.Width < 0 ? source.Width - part.X : Math.Min(part.Width, source.Width - part.X);
            int h = part.Height < 0 ? source.Height - part.Y : Math.Min(part.Height, source.Height - part.Y);
            // A part that starts at or beyond the sprite's edge leaves nothing to draw and reports
            // a zero-size area at the location.
            if (w <= 0 || h <= 0) return new UIDrawnArea(new Rectangle(location, Point.Zero));
            // Builds a temporary sprite over the cut rectangle of the same source image, so the
            // shared drawing path can draw just that region.
            Sprite piece = new Sprite(new Rectangle(source.X + part.X, source.Y + part.Y, w, h), s.SourceImageIndex) { OverallImageIndex = s.OverallImageIndex };
            // The cut piece is drawn at art scale, so each source pixel of the part covers two
            // screen pixels.
            return Draw(game, piece, new Rectangle(location, new Point(w, h) * new Point(ArtScale)), color ?? Color.White);
        }

        public static UIDrawnArea DrawPartialExpandedSprite(BaseGame game, int sprite, Point location, Rectangle part) { return DrawPartialSprite(game, sprite, location, part); }

        /// <summary>The season's version of a sprite: seasonal sprites follow one another, spring first.</summary>
        public static UIDrawnArea DrawSeasonSprite(BaseGame game, int sprite, Point location, int season)
        {
            // Season 0 and 1 both use the sprite itself; for example, season 3 draws the sprite
            // two indices further on.
            return DrawSprite(game, sprite + Math.Max(0, season - 1), location);
        }

        /// <summary>A sprite stretched across the width (its own height).</summary>
        public static UIDrawnArea DrawStretchedElement(BaseGame game, int sprite, Point location, int width)
        {
            Sprite s = GetSprite(sprite);
            return Draw(game, s, new Rectangle(location, new Point(width, SpriteSize(s, ArtScale).Y)), Color.White);
        }

        /// <summary>A sprite stretched to width × height (height in the art's pixels).</summary>
        public static UIDrawnArea DrawSingleSpriteStretched(BaseGame game, int sprite, Point location, int height, int width)
        {
            // Only the height is multiplied by the art scale; the width is already in screen
            // pixels. Note that the parameters come height first.
            return Draw(game, GetSprite(sprite), new Rectangle(location, new Point(width, height * ArtScale)), Color.White);
        }

        /// <summary>A sprite stretched down to the height.</summary>
        public static UIDrawnArea DrawVerticalBox(BaseGame game, Point location, int sprite, int height)
        {
            Sprite s = GetSprite(sprite);
            return Draw(game, s, new Rectangle(location, new Point(SpriteSize(s, ArtScale).X, height)), Color.White);
        }

        /// <summary>A frame around the item at the centre; half is half the frame's size.</summary>
        public static UIDrawnArea DrawItemSelectHighlight(BaseGame game, Point center, Point half, bool pulse = true, int sprite = ITEM_SELECT_HIGHLIGHT)
        {
            // The extra margin pulses between 0 and 4 pixels, six radians per second. Without game
            // time it sits at 2, because sin(0) is 0.
            int grow = pulse ? (int)Math.Round((Math.Sin(BaseGame.gametime == null ? 0 : BaseGame.gametime.TotalGameTime.TotalSeconds * 6) + 1) * 2) : 0;
            // The frame grows by the pulse on every side; for example, half (20,20) with a pulse
            // of 2 gives a 48×48 frame starting at center − (22,22).
            Rectangle dest = new Rectangle(center - half - new Point(grow), (half + new Point(grow)) * new Point(2));
            Sprite s = GetSprite(sprite);
            if (s != null) game.DrawSprite(s, dest, Color.White);
            else game.DrawRectOutline(Color.Gold, dest, 2);
            return new UIDrawnArea(dest);
        }

        /// <summary>The sprite of an item being made, filling from the bottom as it gets done (percent 0 to 100).</summary>
        public static UIDrawnArea DrawItemBeingMade(BaseGame game, Point center, int sprite, float percentDone)
        {
            Sprite s = GetSprite(sprite);
            Point size = SpriteSize(s, ArtScale);
            // The sprite's bottom middle sits on the given point, so the item grows upward from
            // it.
            Point location = center - new Point(size.X / 2, size.Y);
            // A half-black silhouette of the whole sprite shows the unfinished shape under the
            // filled part.
            Draw(game, s, new Rectangle(location, size), Color.Black * 0.5f);
            // Percent is clamped to 0–100 before it is turned into source rows. For example, a
            // 16-row sprite at 25% fills 4 rows.
            int height = s == null ? 0 : (int)(s.sourcerect.Height * MathHelper.Clamp(percentDone / 100f, 0, 1));
            // The filled rows are the bottom ones. In the 16-row, 25% case, the cut starts at
            // source row 12 and is drawn 24 screen pixels below the top. At 0% the part is empty
            // and nothing is drawn.
            DrawPartialSprite(game, sprite, location + new Point(0, (s == null ? 0 : s.sourcerect.Height - height) * ArtScale), new Rectangle(0, s == null ? 0 : s.sourcerect.Height - height, -1, -1));
            return new UIDrawnArea(new Rectangle(location, size));
        }

        /// <summary>Stars for a rating, full for each point.</summary>
        public static UIDrawnArea DrawStarRating(BaseGame game, int rating, Point location, int maxStars = 5)
        {
            Rectangle area = new Rectangle(location, Point.Zero);
            for (int i = 0; i < maxStars; i++)
            {
                // Stars with an index below the rating are full. A rating at or above maxStars
                // fills them all, and a rating of zero or less leaves them all empty.
                UIDrawnArea star = DrawSprite(game, i < rating ? STAR_FULL : STAR_EMPTY, location + new Point(area.Width, 0));
                // Each star moves the next one by its width plus a 2-pixel gap, which also counts
                // after the last one; for example, five 14-pixel stars give an 80-pixel-wide area.
                area.Width += star.Width + 2;
                area.Height = Math.Max(area.Height, star.Height);
            }
            return new UIDrawnArea(area);
        }

        #endregion

        #region Text and boxes

        static SpriteFont Font(TextStyleEnum style)
        {
            // Styles without their own font use the GUI font, so measuring and drawing share the
            // same font choice.
            return TextStyles.Get(style).Font ?? GlobalFonts.GUIFont;
        }

        static Point Measure(string text, TextStyleEnum style = TextStyleEnum.Default)
        {
            SpriteFont font = Font(style);
            // Null or empty text, or no font at all, measures as zero, so boxes around it shrink
            // to their padding.
            if (font == null || string.IsNullOrEmpty(text)) return Point.Zero;
            Vector2 size = font.MeasureString(text);
            // Rounds up, so a box built from the measure is never narrower than the drawn text.
            return new Point((int)Math.Ceiling(size.X), (int)Math.Ceiling(size.Y));
        }

        static void Text(BaseGame game, string text, Vector2 position, TextStyleEnum style, Color? color = null)
        {
            if (string.IsNullOrEmpty(text)) return;
            TextStyleInfo info = TextStyles.Get(style);
            SpriteFont font = info.Font ?? GlobalFonts.GUIFont;
            if (font == null) return;
            // A colour passed in overrides the style's inner colour; the style's outline colour,
            // if any, is still used.
            Color inner = color ?? info.Inner;
            if (info.Outline.HasValue) game.DrawOutlinedString(text, position, inner, info.Outline.Value, font);
            else game.DrawString(text, position, inner, font);
        }

        static UIDrawnArea Box(BaseGame game, string text, Rectangle box, Color background, TextStyleEnum style, Color? textColor = null)
        {
            // Fills the background, then draws a 1-pixel outline at 60% black over its edge.
            game.DrawColoredRectangle(box, background);
            game.DrawRectOutline(Color.Black * 0.6f, box, 1);
            Point size = Measure(text, style);
            // The text is centred on the box by its measured size, in integer pixels.
            Text(game, text, new Vector2(box.Center.X - size.X / 2, box.Center.Y - size.Y / 2), style, textColor);
            return new UIDrawnArea(box);
        }

        static Rectangle BoxAround(string text, Point location, bool centered, TextStyleEnum style = TextStyleEnum.White)
        {
            // The box is the text size plus padding on both sides; for example, 40×14 text gives
            // 52×26. When centred, the location moves by half of that, here (26,13).
            Point size = Measure(text, style) + new Point(BoxPadding * 2);
            return new Rectangle(centered ? location - new Point(size.X / 2, size.Y / 2) : location, size);
        }

        /// <summary>A small dark box with the text; selected boxes are lit.</summary>
        public static UIDrawnArea DrawMiniBox(BaseGame game, string text, Point location, bool selected = false)
        {
            return Box(game, text, BoxAround(text, location, false), selected ? BoxSelectedColor : BoxColor, TextStyleEnum.White);
        }

        public static bool DrawMiniBoxIsMouseOver(BaseGame game, string text, Point location) { return DrawMiniBox(game, text, location).MouseOver; }

        public static UIDrawnArea DrawCenteredMiniBox(BaseGame game, string text, Point center, bool selected = false, TextStyleEnum style = TextStyleEnum.White)
        {
            return Box(game, text, BoxAround(text, center, true, style), selected ? BoxSelectedColor : BoxColor, style);
        }

        public static bool DrawCenteredMiniBoxIsMouseOver(BaseGame game, string text, Point center) { return DrawCenteredMiniBox(game, text, center).MouseOver; }

        /// <summary>A faded box, for choices that cannot be taken.</summary>
        public static UIDrawnArea DrawInactiveMiniBox(BaseGame game, string text, Point location)
        {
            return Box(game, text, BoxAround(text, location, false), BoxInactiveColor, TextStyleEnum.White, Color.Gray);
        }

        public static bool DrawInactiveMiniBoxIsMouseOver(BaseGame game, string text, Point location) { return DrawInactiveMiniBox(game, text, location).MouseOver; }

        public static UIDrawnArea DrawInactiveCenteredMiniBox(BaseGame game, string text, Point center)
        {
            return Box(game, text, BoxAround(text, center, true), BoxInactiveColor, TextStyleEnum.White, Color.Gray);
        }

        /// <summary>A tiled box of the given look around the text.</summary>
        public static UIDrawnArea DrawBoxWithText(BaseGame game, string text, Point location, UI_BoxSourceData source)
        {
            // A tiled box gets twice the mini-box padding on each side, and the text is measured
            // in the default style.
            Point size = Measure(text) + new Point(BoxPadding * 4);
            Rectangle box = new Rectangle(location, size);
            new UI_TileBox(box, source).Draw(game);
            // The text starts two paddings (12 pixels) inside the box's top-left corner, matching
            // the space added to its size.
            Text(game, text, (location + new Point(BoxPadding * 2)).ToVector2(), TextStyleEnum.Default);
            return new UIDrawnArea(box);
        }

        /// <summary>A sprite as the box, with the text on it at the offset from the box's middle.</summary>
        public static UIDrawnArea DrawBoxCommon(BaseGame game, string text, Point location, int sprite, Point textOffset, TextStyleEnum style = TextStyleEnum.Default)
        {
            UIDrawnArea drawn = DrawSprite(game, sprite, location);
            Point size = Measure(text, style);
            // The text is centred across the sprite plus the offset's X, but placed below the
            // sprite's top edge by the offset's Y, not centred vertically.
            Text(game, text, new Vector2(drawn.Center.X - size.X / 2 + textOffset.X, drawn.Location.Y + textOffset.Y), style);
            return drawn;
        }

        /// <summary>Text in a box of fixed size (the sprite as its backing), cut to fit.</summary>
        public static UIDrawnArea DrawFixedBoxsizeTextElement(BaseGame game, string text, Rectangle box, int sprite, TextStyleEnum style)
        {
            Sprite s = GetSprite(sprite);
            if (s != null) game.DrawSprite(s, box, Color.White);
            else game.DrawColoredRectangle(box, BoxColor);
            SpriteFont font = Font(style);
            string shown = text ?? "";
            while (font != null && shown.Length > 0 && font.MeasureString(shown).X > box.Width - BoxPadding * 2) shown = shown.Substring(0, shown.Length - 1);
            Point size = Measure(shown, style);
            // The trimmed text starts one padding from the left edge and is centred vertically.
            Text(game, shown, new Vector2(box.X + BoxPadding, box.Center.Y - size.Y / 2), style);
            return new UIDrawnArea(box);
        }

        /// <summary>Wrapped text in a tiled box filling the rectangle.</summary>
        public static UIDrawnArea DrawWordsInBox(BaseGame game, string text, Rectangle box, TextStyleEnum style, UI_BoxSourceData source, int padding = BoxPadding * 2)
        {
            new UI_TileBox(box, source).Draw(game);
            SpriteFont font = Font(style);
            // Wraps the text to the box width less padding on both sides, then draws it from the
            // top-left inner corner; the box keeps the size it was given.
            if (font != null) Text(game, BaseGame.WrapText(font, text ?? "", box.Width - padding * 2), new Vector2(box.X + padding, box.Y + padding), style);
            return new UIDrawnArea(box);
        }

        /// <summary>Wrapped text in a tiled box of the width, centred on the point; the box grows to the text.</summary>
        public static UIDrawnArea DrawWordsInAdjustedBoxSize(BaseGame game, string text, Point center, TextStyleEnum style, UI_BoxSourceData source, int width, int extraHeight = 0)
        {
            SpriteFont font = Font(style);
            // Wraps to the width less 24 pixels. Without a font the text stays unwrapped, and it
            // measures as zero.
            string wrapped = font == null ? text : BaseGame.WrapText(font, text ?? "", width - BoxPadding * 4);
            Point size = Measure(wrapped, style);
            // The height is the text plus extra plus 24, and the top is moved so the box centres
            // on the point. For example, width 200, 60-pixel text and centre (400,300) give
            // (300,258,200,84).
            Rectangle box = new Rectangle(center.X - width / 2, center.Y - (size.Y + extraHeight) / 2 - BoxPadding * 2, width, size.Y + extraHeight + BoxPadding * 4);
            new UI_TileBox(box, source).Draw(game);
            Text(game, wrapped, new Vector2(box.X + BoxPadding * 2, box.Y + BoxPadding * 2), style);
            return new UIDrawnArea(box);
        }

        /// <summary>Wrapped text in a tiled box of at least the given size, centred on the point.</summary>
        public static UIDrawnArea DrawWordsInFittedBox(BaseGame game, string text, Point center, TextStyleEnum style, UI_BoxSourceData source, int width, int height)
        {
            SpriteFont font = Font(style);
            string wrapped = font == null ? text : BaseGame.WrapText(font, text ?? "", width - BoxPadding * 4);
            Point size = Measure(wrapped, style);
            // The box is at least the given height and grows to the text plus 24 when that is
            // taller, always centred on the point.
            Rectangle box = new Rectangle(center.X - width / 2, center.Y - Math.Max(height, size.Y + BoxPadding * 4) / 2, width, Math.Max(height, size.Y + BoxPadding * 4));
            new UI_TileBox(box, source).Draw(game);
            // The text is centred vertically within the possibly taller box, starting 12 pixels
            // from the left edge.
            Text(game, wrapped, new Vector2(box.X + BoxPadding * 2, box.Center.Y - size.Y / 2), style);
            return new UIDrawnArea(box);
        }

        /// <summary>A heading: the text on a dark strip (a sprite strip when one is given).</summary>
        public static UIDrawnArea DrawHeading(BaseGame game, string text, Point location, int sprite = -1)
        {
            Rectangle box = BoxAround(text, location, false, TextStyleEnum.Heading);
            // Only a non-negative index is tried as a sprite; the default of −1 draws the plain
            // dark strip instead.
            if (sprite >= 0)
            {
                UIDrawnArea back = DrawSprite(game, sprite, location);
                // When the sprite drew, the text centres on the sprite's area; otherwise it keeps
                // the box measured around the text.
                if (back.Width > 0) box = back.Area;
            }
            else game.DrawColoredRectangle(box, BoxColor);
            Point size = Measure(text, TextStyleEnum.Heading);
            Text(game, text, new Vector2(box.Center.X - size.X / 2, box.Center.Y - size.Y / 2), TextStyleEnum.Heading);
            return new UIDrawnArea(box);
        }

        public static bool DrawHeadingIsMouseOver(BaseGame game, string text, Point location) { return DrawHeading(game, text, location).MouseOver; }

        public static UIDrawnArea DrawHeadingCentered(BaseGame game, string text, Point center, bool selected = false)
        {
            return Box(game, text, BoxAround(text, center, true, TextStyleEnum.Heading), selected ? BoxSelectedColor : BoxColor, TextStyleEnum.Heading);
        }

        /// <summary>A lit heading; true when the mouse is over it.</summary>
        public static UIDrawnArea DrawHighlightedHeading(BaseGame game, string text, Point location)
        {
            return Box(game, text, BoxAround(text, location, false, TextStyleEnum.Heading), BoxSelectedColor, TextStyleEnum.Heading);
        }

        public static UIDrawnArea DrawSelectedHeading(BaseGame game, string text, Point location) { return DrawHighlightedHeading(game, text, location); }

        /// <summary>An amount of brass as text.</summary>
        public static UIDrawnArea DrawBrassAmount(BaseGame game, int amount, Vector2 position)
        {
            // The amount follows the general currency sign, in the brass cost style.
            string text = "\u00A4" + amount;
            Text(game, text, position, TextStyleEnum.costs_brass_font);
            // The area starts at the position truncated to whole pixels and is as large as the
            // measured text.
            return new UIDrawnArea(new Rectangle(position.ToPoint(), Measure(text, TextStyleEnum.costs_brass_font)));
        }

        /// <summary>The player's brass in a box.</summary>
        public static UIDrawnArea DrawBrassCounter(BaseGame game, Point location, int brass)
        {
            // The counter box is placed one padding (6,6) in from the given location.
            return DrawMiniBox(game, "\u00A4" + brass, location + new Point(BoxPadding));
        }

        /// <summary>A bar filled to value of max; a marker at mark (below zero for none).</summary>
        public static UIDrawnArea DrawMeter(BaseGame game, Rectangle bar, float value, float mark, float max)
        {
            game.DrawColoredRectangle(bar, Color.Black * 0.6f);
            // The fill fraction is value over max, clamped to 0–1; a max of zero or less shows an
            // empty bar.
            float t = max <= 0 ? 0 : MathHelper.Clamp(value / max, 0, 1);
            // The fill sits 1 pixel inside the bar and shades from red to green as it fills. For
            // example, a 102-wide bar at 30 of 60 fills 50 pixels with the halfway colour.
            game.DrawColoredRectangle(new Rectangle(bar.X + 1, bar.Y + 1, (int)((bar.Width - 2) * t), bar.Height - 2), Color.Lerp(new Color(190, 40, 40), new Color(90, 197, 79), t));
            if (mark >= 0 && max > 0)
            {
                // The marker's place is clamped to the bar; it is 2 pixels wide and stands 2
                // pixels above and below the bar.
                int x = bar.X + (int)(bar.Width * MathHelper.Clamp(mark / max, 0, 1));
                game.DrawColoredRectangle(new Rectangle(x - 1, bar.Y - 2, 2, bar.Height + 4), Color.White);
            }
            // The outline is drawn last, so it stays visible over the fill's edge.
            game.DrawRectOutline(Color.Black, bar, 1);
            return new UIDrawnArea(bar);
        }

        #endregion

        #region Control hints

        /// <summary>Size of a control hint: the button's box and the text.</summary>
        public static Point GetControlIndicatorSize(string button, string text, bool small = false)
        {
            // Mirrors the layout of the string form of the drawn hint: the key box with padding, a
            // one-padding gap, then the label, as tall as the taller of the two. Sprite hints are
            // sized from the sprite instead.
            Point key = Measure(button) + new Point(BoxPadding * 2);
            Point label = Measure(text);
            return new Point(key.X + BoxPadding + label.X, Math.Max(key.Y, label.Y));
        }

        static UIDrawnArea ControlIndicator(BaseGame game, Sprite buttonSprite, string button, string text, Point location, bool pressed, int yOffset, float scale)
        {
            // The vertical offset moves the whole hint, including the reported area.
            location.Y += yOffset;
            Rectangle keyBox;
            if (buttonSprite != null)
            {
                // A sprite key is scaled by the art scale times the caller's scale and greyed when
                // pressed; scale has no effect on text keys.
                Point size = SpriteSize(buttonSprite, ArtScale * scale);
                keyBox = new Rectangle(location, size);
                game.DrawSprite(buttonSprite, keyBox, pressed ? Color.Gray : Color.White);
            }
            else
            {
                // Without a sprite, the key name gets a mini box, lit when pressed; a null name
                // draws an empty padded box.
                keyBox = BoxAround(button ?? "", location, false);
                Box(game, button ?? "", keyBox, pressed ? BoxSelectedColor : BoxColor, TextStyleEnum.White);
            }
            Point label = Measure(text);
            // The label sits one padding to the right of the key and is centred on the key's
            // height.
            Text(game, text, new Vector2(keyBox.Right + BoxPadding, keyBox.Center.Y - label.Y / 2), TextStyleEnum.White);
            // The reported area covers the key, the gap and the label, from the shifted location.
            return new UIDrawnArea(new Rectangle(location, new Point(keyBox.Width + BoxPadding + label.X, Math.Max(keyBox.Height, label.Y))));
        }

        /// <summary>A control hint: the key or button name in a box, then what it does.</summary>
        public static UIDrawnArea DrawControlIndicator(BaseGame game, string button, string text, Point location, bool pressed = false, int yOffset = 0)
        {
            return ControlIndicator(game, null, button, text, location, pressed, yOffset, 1f);
        }

        /// <summary>A control hint with the button's sprite.</summary>
        public static UIDrawnArea DrawControlIndicator(BaseGame game, Sprite button, string text, Point location, bool pressed = false, int yOffset = 0)
        {
            return ControlIndicator(game, button, null, text, location, pressed, yOffset, 1f);
        }

        public static bool DrawControlIndicatorIsMouseOver(BaseGame game, string button, string text, Point location, int yOffset = 0, float scale = 1f)
        {
            return ControlIndicator(game, null, button, text, location, false, yOffset, scale).MouseOver;
        }

        public static bool DrawControlIndicatorIsMouseOver(BaseGame game, Sprite button, string text, Point location, int yOffset = 0, float scale = 1f)
        {
            return ControlIndicator(game, button, null, text, location, false, yOffset, scale).MouseOver;
        }

        /// <summary>The newer hint layout: what it does, then the key.</summary>
        public static UIDrawnArea DrawNewControlIndicator(BaseGame game, string text, Sprite button, Point location)
        {
            return ControlIndicator(game, button, null, text, location, false, 0, 1f);
        }

        public static UIDrawnArea DrawNewControlIndicator(BaseGame game, string text, Buttons button, Point location)
        {
            // The gamepad button's enum name is shown as the key text.
            return ControlIndicator(game, null, button.ToString(), text, location, false, 0, 1f);
        }

        public static bool DrawNewControlIndicatorIsMouseOver(BaseGame game, string text, Keys key, Point location)
        {
            // The keyboard key's enum name is shown as the key text.
            return ControlIndicator(game, null, key.ToString(), text, location, false, 0, 1f).MouseOver;
        }

        public static UIDrawnArea DrawNewControlIndicator(BaseGame game, string text, int buttonSprite, Point location)
        {
            return DrawNewControlIndicator(game, text, GetSprite(buttonSprite), location);
        }

        public static bool DrawNewControlIndicatorIsMouseOver(BaseGame game, string text, string key, Point location)
        {
            return ControlIndicator(game, null, key, text, location, false, 0, 1f).MouseOver;
        }

        #endregion
    }
}
