using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// Text in a TextStyleEnum style. With a width the text wraps to it (or is cut with an
    /// ellipsis); without one the label takes the size of its text. A typewriter style reveals
    /// the text letter by letter, a page of maxLines lines at a time. Text is not drawn at once
    /// but queued and drawn above the root's art (RenderQueuedText); inline tags in square
    /// brackets ([color.x]...[/color]) colour a part of the text.
    /// </summary>
    public class UILabel : UIElementBase
    {
        public enum TextHAlignments
        {
            Left, Center, Right,
            Centre = Center, CENTER = Center, Middle = Center, LEFT = Left, Start = Left, None = Left, RIGHT = Right,
        }

        public enum TextVAlignments
        {
            Top, Middle, Bottom,
            TOP = Top, Upper = Top, Normal = Top, None = Top, Left = Top,
            Center = Middle, Centre = Middle, CENTER_ONE_LINE = Middle,
        }

        /// <summary>
        /// Normal and Instant show all the text at once; Typewriter reveals it letter by letter at
        /// the player's dialogue speed (SpeedSetting).
        /// </summary>
        public enum WriteStyles
        {
            Normal, Typewriter, Instant,
            None = Normal, Default = Normal, STANDARD = Normal, Self = Normal, Regular = Normal,
            Instantly = Instant, Immediate = Instant, ShowAllNoPrint = Instant, Old = Instant, Horizontal = Instant,
            DontRecalculate = Instant, Basic = Instant, Left = Instant, Standard = Instant, PrintFull = Instant,
            NoTypeWrite = Instant, ManualNewline = Instant, Line = Instant, FromTop = Instant, FlatSmallUIComicFont = Instant,
            CenterBlack = Instant, AutoFit = Instant,
            WriteOut = Typewriter, Write = Typewriter, Writes = Typewriter, WriteFullWord = Typewriter, LetterByLetter = Typewriter,
            Progressive = Typewriter, Readout = Typewriter, Speed = Typewriter, Auto = Typewriter,
        }

        /// <summary>Queues text is drawn from; each is drawn by RenderQueuedText.</summary>
        public enum TextLayer { Normal, Background, UI, Main = Normal }

        struct QueuedText
        {
            public SpriteFont Font;
            public string Text;
            public Vector2 Position;
            public Color Color;
            public Color? Outline, Shadow;
            public float Scale;
            public bool Bold;
        }

        static readonly Dictionary<TextLayer, List<QueuedText>> queues = new Dictionary<TextLayer, List<QueuedText>>();

        /// <summary>Dialogue speed the player chose (a SpeedSettings value).</summary>
        public static int SpeedSetting = SpeedSettings.Normal;

        /// <summary>The dialogue speed choices.</summary>
        public static class SpeedSettings
        {
            public const int Normal = 0, Fast = 1, SkipFlametomic = 2;
        }

        /// <summary>Pace multiplier for the dialogue speed (1 normal, 1.5 fast, 2 instant).</summary>
        public static float SpeedSettingValue { get { return SpeedSetting == SpeedSettings.Normal ? 1f : SpeedSetting == SpeedSettings.Fast ? 1.5f : 2f; } }

        /// <summary>Letters revealed per frame by the typewriter at the chosen speed.</summary>
        static float TypewriterSpeed { get { return SpeedSetting == SpeedSettings.Normal ? 1f : SpeedSetting == SpeedSettings.Fast ? 3f : 1000f; } }

        /// <summary>Strength (0 to 100) of the dark box players may have behind dialogue text.</summary>
        public static int TextBackgroundStrength;
        public static float TextBackgroundStrengthNormalized { get { return MathHelper.Clamp(TextBackgroundStrength / 100f, 0f, 1f); } }
        /// <summary>How much (0 to 100) the text's edges are softened.</summary>
        public static int TextAntiAliasingPercent;

        string rawText = "";
        readonly List<Line> lines = new List<Line>();
        int maxLines;
        bool? wrap;
        bool autoWidth, autoHeight;
        int widthLimit;
        bool layoutDirty = true;
        int lineHeight;
        float revealed;
        int pageStart;
        bool typewriting;

        public TextHAlignments TextHAlignment;
        public TextVAlignments TextVAlignment;
        public WriteStyles writeStyle;
        TextStyleEnum textStyle;
        public bool Bold;
        public bool DrawShadow;
        public TextLayer Layer = TextLayer.Normal;

        /// <summary>Colour used instead of the style's fill.</summary>
        public Color? OverrideInnerColor;
        /// <summary>Colour of a box drawn behind the text (transparent for none).</summary>
        public Color SolidBackground = Color.Transparent;
        /// <summary>A text that does not fit its width is cut with "...".</summary>
        public bool TruncateWithEllipsis;
        /// <summary>Empty lines between paragraphs keep a full line's height (off: half).</summary>
        public bool SpaceParagraphs = true;
        /// <summary>Draw at once instead of queueing.</summary>
        public bool DoNotQueue;
        /// <summary>Pressing the accept action shows the rest of the page at once.</summary>
        public bool CanPressToCompleteTypewrite = true;
        /// <summary>Shows the whole text at once whatever the style (debugging aid).</summary>
        public bool InstantlyCompleteTypewriterDebugMode;
        /// <summary>Sound played as letters appear, and its pitch.</summary>
        public string TypeWriteSound;
        public float Pitch;
        /// <summary>When set, the label is drawn at this game-world position (through the manager's WorldToCanvas).</summary>
        public Vector2? WorldPosition;
        public bool DrawAtWorldPosition;
        /// <summary>Raised with the text of a [link=...] tag that is clicked.</summary>
        public Action<string> LinkClicked;
        /// <summary>The accept action was pressed this frame while the typewriter was running.</summary>
        public bool ActionedButtonPress { get; private set; }
        Color? specialDrawColor;

        class Line
        {
            public List<KeyValuePair<string, Color?>> Parts = new List<KeyValuePair<string, Color?>>();
            public string Plain = "";
            public int Width;
            public bool Empty;
            /// <summary>The last line of its paragraph.</summary>
            public bool ParagraphEnd;
        }

        public UILabel(UIElementBase parent, string text, Point offset, TextHAlignments align = TextHAlignments.Left, TextVAlignments vAlign = TextVAlignments.Top, int maxLines = int.MaxValue, WriteStyles writeStyle = WriteStyles.Normal, TextStyleEnum style = TextStyleEnum.Default, bool bold = false, bool? wrap = null, bool sizeToSprites = false, bool drawShadow = false)
            : this(parent, text, new Rectangle(offset, Point.Zero), align, vAlign, maxLines, writeStyle, style, bold, wrap, sizeToSprites, drawShadow)
        {
        }

        public UILabel(UIElementBase parent, string text, Rectangle offset, TextHAlignments align = TextHAlignments.Left, TextVAlignments vAlign = TextVAlignments.Top, int maxLines = int.MaxValue, WriteStyles writeStyle = WriteStyles.Normal, TextStyleEnum style = TextStyleEnum.Default, bool bold = false, bool? wrap = null, bool sizeToSprites = false, bool drawShadow = false)
            : base(parent, offset, false)
        {
            TextHAlignment = align;
            TextVAlignment = vAlign;
            this.maxLines = maxLines <= 0 ? int.MaxValue : maxLines;
            this.writeStyle = writeStyle;
            textStyle = style;
            Bold = bold;
            this.wrap = wrap;
            DrawShadow = drawShadow;
            autoWidth = offset.Width <= 0;
            autoHeight = offset.Height <= 0;
            IgnoreMouseover = true;
            SetText(text);
        }

        public UILabel(UIElementBase parent, string text) : this(parent, text, Point.Zero) { }

        public UILabel(UIElementBase parent) : this(parent, "", Point.Zero) { }

        #region Text

        /// <summary>The text as given, tags included.</summary>
        public string RawText { get { return rawText; } }

        /// <summary>
        /// Sets the text. typewrite true reveals it letter by letter, false shows it at once,
        /// null follows the label's write style. Setting the same text again changes nothing.
        /// </summary>
        public UILabel SetText(string text, bool? typewrite = null)
        {
            text = text ?? "";
            if (text == rawText && !layoutDirty) return this;
            rawText = text;
            layoutDirty = true;
            pageStart = 0;
            typewriting = typewrite ?? writeStyle == WriteStyles.Typewriter;
            revealed = typewriting ? 0 : int.MaxValue;
            Layout();
            return this;
        }

        public TextStyleEnum TextStyleEnum
        {
            get { return textStyle; }
            set { if (textStyle != value) { textStyle = value; layoutDirty = true; Layout(); } }
        }

        TextStyleInfo Style { get { return TextStyles.Get(textStyle); } }
        SpriteFont SpriteFont { get { return Style.Font; } }

        /// <summary>The label's text style (the same as TextStyleEnum).</summary>
        public TextStyleEnum Font { get { return TextStyleEnum; } set { TextStyleEnum = value; } }

        /// <summary>The label takes the width of its text (no wrapping).</summary>
        public bool AutoSetWidth
        {
            get { return autoWidth; }
            set { autoWidth = value; layoutDirty = true; Layout(); }
        }

        /// <summary>UI pixels from one line to the next (default: the font's line spacing).</summary>
        public int LineHeight
        {
            get
            {
                if (lineHeight > 0) return lineHeight;
                SpriteFont font = SpriteFont;
                return font == null ? 8 : (int)Math.Ceiling(font.LineSpacing / (float)Scale.Y);
            }
            set { lineHeight = value; layoutDirty = true; Layout(); }
        }

        /// <summary>Wraps at this many UI pixels even when the label sizes itself to its text.</summary>
        public void SetWidthLimit(int width)
        {
            widthLimit = width;
            layoutDirty = true;
            Layout();
        }

        int WrapWidth
        {
            get
            {
                if (widthLimit > 0) return widthLimit;
                if (autoWidth || wrap == false || TruncateWithEllipsis) return 0;
                return Offset.Width;
            }
        }

        int laidOutWidth = -1;

        /// <summary>Splits the text into lines (tags read, wrapped to the width) and sizes the label.</summary>
        void Layout()
        {
            if (!layoutDirty && laidOutWidth == Offset.Width) return;
            SpriteFont font = SpriteFont;
            if (font == null) return;
            layoutDirty = false;
            laidOutWidth = Offset.Width;
            lines.Clear();

            int wrapWidth = WrapWidth;
            foreach (string paragraph in rawText.Replace("\r", "").Split('\n'))
            {
                List<KeyValuePair<string, Color?>> words = ParseTags(paragraph);
                Line line = new Line();
                if (words.Count == 0) { line.Empty = true; line.ParagraphEnd = true; lines.Add(line); continue; }
                foreach (KeyValuePair<string, Color?> word in words)
                {
                    string candidate = line.Plain + word.Key;
                    int width = Measure(font, candidate);
                    if (wrapWidth > 0 && line.Plain.Length > 0 && width > wrapWidth && word.Key.Trim().Length > 0)
                    {
                        FinishLine(font, line);
                        lines.Add(line);
                        line = new Line();
                        string trimmed = word.Key.TrimStart();
                        line.Parts.Add(new KeyValuePair<string, Color?>(trimmed, word.Value));
                        line.Plain = trimmed;
                    }
                    else
                    {
                        line.Parts.Add(word);
                        line.Plain = candidate;
                    }
                }
                FinishLine(font, line);
                line.ParagraphEnd = true;
                lines.Add(line);
            }

            if (TruncateWithEllipsis && Offset.Width > 0)
            {
                foreach (Line line in lines)
                {
                    if (line.Width <= Offset.Width) continue;
                    string plain = line.Plain;
                    while (plain.Length > 0 && Measure(font, plain + "...") > Offset.Width) plain = plain.Substring(0, plain.Length - 1);
                    Color? color = line.Parts.Count > 0 ? line.Parts[0].Value : null;
                    line.Parts.Clear();
                    line.Parts.Add(new KeyValuePair<string, Color?>(plain + "...", color));
                    line.Plain = plain + "...";
                    line.Width = Measure(font, line.Plain);
                }
            }

            if (autoWidth) Offset.Width = RenderedWidth;
            if (autoHeight) Offset.Height = RenderedHeight;
            laidOutWidth = Offset.Width;
        }

        static void FinishLine(SpriteFont font, Line line)
        {
            line.Plain = line.Plain.TrimEnd();
            line.Width = Measure(font, line.Plain);
        }

        /// <summary>Width in UI pixels.</summary>
        static int Measure(SpriteFont font, string text)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            return (int)Math.Ceiling(font.MeasureString(text).X / Scale.X);
        }

        /// <summary>Splits a paragraph into words (each with its trailing space) and reads colour tags.</summary>
        static List<KeyValuePair<string, Color?>> ParseTags(string paragraph)
        {
            List<KeyValuePair<string, Color?>> words = new List<KeyValuePair<string, Color?>>();
            Color? color = null;
            StringBuilder word = new StringBuilder();
            for (int i = 0; i < paragraph.Length; i++)
            {
                char c = paragraph[i];
                if (c == '[')
                {
                    int end = paragraph.IndexOf(']', i);
                    if (end > i)
                    {
                        string tag = paragraph.Substring(i + 1, end - i - 1).ToLowerInvariant();
                        if (tag.StartsWith("color") || tag.StartsWith("/color") || tag.StartsWith("link") || tag.StartsWith("/link"))
                        {
                            if (word.Length > 0) { words.Add(new KeyValuePair<string, Color?>(word.ToString(), color)); word.Clear(); }
                            color = tag.StartsWith("/") ? (Color?)null : TagColor(tag);
                            i = end;
                            continue;
                        }
                    }
                }
                word.Append(c);
                if (c == ' ')
                {
                    words.Add(new KeyValuePair<string, Color?>(word.ToString(), color));
                    word.Clear();
                }
            }
            if (word.Length > 0) words.Add(new KeyValuePair<string, Color?>(word.ToString(), color));
            return words;
        }

        static Color TagColor(string tag)
        {
            string name = tag.Contains(".") ? tag.Substring(tag.IndexOf('.') + 1) : tag.Contains("=") ? tag.Substring(tag.IndexOf('=') + 1) : "special";
            switch (name)
            {
                case "red": case "bad": return new Color(190, 40, 40);
                case "green": case "good": return new Color(58, 128, 52);
                case "blue": case "link": return new Color(52, 90, 168);
                case "white": return Color.White;
                case "black": return Color.Black;
                case "gray": case "grey": return Color.Gray;
                default: return new Color(196, 120, 32);
            }
        }

        /// <summary>Lines of the whole text, each with whether it ends its paragraph.</summary>
        public List<KeyValuePair<string, bool>> MainTextLines
        {
            get
            {
                Layout();
                List<KeyValuePair<string, bool>> list = new List<KeyValuePair<string, bool>>();
                foreach (Line line in lines) list.Add(new KeyValuePair<string, bool>(line.Plain, line.ParagraphEnd));
                return list;
            }
        }

        /// <summary>Number of lines the text takes.</summary>
        public int DisplayLines { get { Layout(); return lines.Count; } }

        /// <summary>Width of the widest line in UI pixels.</summary>
        public int RenderedWidth
        {
            get
            {
                int width = 0;
                foreach (Line line in lines) width = Math.Max(width, line.Width);
                return width + (Bold ? 1 : 0);
            }
        }

        /// <summary>Height of the text (the lines of one page) in UI pixels.</summary>
        public int RenderedHeight
        {
            get
            {
                int count = 0, height = 0;
                for (int i = pageStart; i < lines.Count && count < maxLines; i++, count++)
                    height += lines[i].Empty && !SpaceParagraphs ? LineHeight / 2 : LineHeight;
                return height;
            }
        }

        /// <summary>Position (UI pixels, from the label's corner) just after the given letter of the text.</summary>
        public Point CaretPosition(int index)
        {
            Layout();
            SpriteFont font = SpriteFont;
            int y = 0, consumed = 0;
            foreach (Line line in lines)
            {
                int length = line.Plain.Length;
                if (index <= consumed + length)
                {
                    string before = line.Plain.Substring(0, Math.Max(0, Math.Min(length, index - consumed)));
                    return new Point(LineX(line) + (font == null ? 0 : Measure(font, before)), y);
                }
                consumed += length + 1;
                y += LineHeight;
            }
            return new Point(0, y);
        }

        int LineX(Line line)
        {
            switch (TextHAlignment)
            {
                case TextHAlignments.Center: return (Offset.Width - line.Width) / 2;
                case TextHAlignments.Right: return Offset.Width - line.Width;
                default: return 0;
            }
        }

        /// <summary>Places the label centred at the top of its parent.</summary>
        public UILabel AlignTopCenter()
        {
            Align(Aligns.TopCenter);
            return this;
        }

        #endregion

        #region Typewriter

        int PageEnd { get { return (int)Math.Min((long)pageStart + maxLines, lines.Count); } }

        int PageLength
        {
            get
            {
                int length = 0;
                for (int i = pageStart; i < PageEnd; i++) length += lines[i].Plain.Length;
                return length;
            }
        }

        /// <summary>The typewriter has revealed the whole current page.</summary>
        public bool TypeWriterAtEnd { get { return revealed >= PageLength; } }
        /// <summary>The typewriter has revealed the last page to its end.</summary>
        public bool TypeWrittenAllText { get { return TypeWriterAtEnd && PageEnd >= lines.Count; } }
        public bool FinishedTypewriter { get { return TypeWrittenAllText; } }
        /// <summary>The page is shown and the label waits for the player to go on.</summary>
        public bool WaitForButtonPress { get { return TypeWriterAtEnd && typewriting; } }

        /// <summary>Shows the rest of the page, or when it is shown turns to the next page.</summary>
        public void ProgressTypewriter()
        {
            if (!TypeWriterAtEnd) { revealed = PageLength; return; }
            if (PageEnd < lines.Count)
            {
                pageStart = PageEnd;
                revealed = 0;
                if (autoHeight) Offset.Height = RenderedHeight;
            }
        }

        protected override void Update()
        {
            Layout();
            ActionedButtonPress = false;
            if (!typewriting) return;
            if (InstantlyCompleteTypewriterDebugMode) revealed = PageLength;
            if (!TypeWriterAtEnd)
            {
                int before = (int)revealed;
                revealed += TypewriterSpeed;
                if ((int)revealed != before && TypeWriteSound != null && Manager != null && before % 3 == 0) Manager.PlaySound(TypeWriteSound);
                if (Manager != null && Root != null && Root.IsCurrentRootOrOverlay && Manager.ActionJustDown(Actions.Interact1))
                {
                    ActionedButtonPress = true;
                    if (CanPressToCompleteTypewrite) revealed = PageLength;
                }
            }
        }

        protected override void DisabledUpdate()
        {
            Layout();
        }

        #endregion

        #region Draw

        /// <summary>Draws the text in this colour from now on, whatever the parent passes down.</summary>
        public void SetDrawColor_SpecialUse(Color color) { specialDrawColor = color; }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            ActualDraw(game, color);
        }

        /// <summary>Queues (or draws) the text of the current page at the label's place.</summary>
        public void ActualDraw(BaseGame game, Color color)
        {
            Layout();
            TextStyleInfo style = Style;
            if (style.Font == null) return;
            if (specialDrawColor.HasValue) color = specialDrawColor.Value;

            Rectangle area = Position;
            if (WorldPosition.HasValue && Manager != null)
            {
                Vector2 canvas = Manager.WorldToCanvas(WorldPosition.Value);
                area.Location = canvas.ToPoint();
            }

            float alpha = color.A / 255f;
            if (SolidBackground.A > 0)
                Renderer.StaticSpriteBatch.Draw(BaseGame.blank, new Rectangle(area.Location * Scale, new Point(Math.Max(area.Width, RenderedWidth), Math.Max(area.Height, RenderedHeight)) * Scale), SolidBackground * alpha);

            Color inner = OverrideInnerColor ?? style.Inner;
            inner = new Color(inner.ToVector3() * color.ToVector3()) * alpha;
            Color? outline = style.Outline.HasValue ? style.Outline.Value * alpha : (Color?)null;
            Color? shadow = DrawShadow || style.Shadow.HasValue ? (style.Shadow ?? Color.Black * 0.5f) * alpha : (Color?)null;
            float scale = DrawScale.Y;

            int y = 0;
            switch (TextVAlignment)
            {
                case TextVAlignments.Middle: y = (area.Height - RenderedHeight) / 2; break;
                case TextVAlignments.Bottom: y = area.Height - RenderedHeight; break;
            }
            int remaining = typewriting ? (int)Math.Min(revealed, int.MaxValue) : int.MaxValue;
            for (int i = pageStart; i < PageEnd; i++)
            {
                Line line = lines[i];
                int x = LineX(line);
                if (autoWidth && TextHAlignment != TextHAlignments.Left && area.Width == 0) x = TextHAlignment == TextHAlignments.Center ? -line.Width / 2 : -line.Width;
                Vector2 at = new Vector2(area.X + x, area.Y + y) * Scale.ToVector2();
                foreach (KeyValuePair<string, Color?> part in line.Parts)
                {
                    if (remaining <= 0) break;
                    string text = part.Key;
                    if (text.Length > remaining) text = text.Substring(0, remaining);
                    remaining -= text.Length;
                    Color partColor = part.Value.HasValue ? part.Value.Value * alpha : inner;
                    Queue(new QueuedText { Font = style.Font, Text = text, Position = at, Color = partColor, Outline = outline, Shadow = shadow, Scale = scale, Bold = Bold });
                    at.X += style.Font.MeasureString(text).X * scale;
                }
                y += line.Empty && !SpaceParagraphs ? LineHeight / 2 : LineHeight;
            }
        }

        void Queue(QueuedText text)
        {
            if (DoNotQueue) { DrawText(text); return; }
            List<QueuedText> queue;
            if (!queues.TryGetValue(Layer, out queue)) queues[Layer] = queue = new List<QueuedText>();
            queue.Add(text);
        }

        /// <summary>
        /// Draws the text queued on a layer (every layer with allLayers), tinted by the colour
        /// when one is given, and empties the queue.
        /// </summary>
        public static void RenderQueuedText(BaseGame game, TextLayer layer, bool allLayers = false, Color? tint = null)
        {
            foreach (TextLayer l in new[] { TextLayer.Background, TextLayer.Normal, TextLayer.UI })
            {
                if (!allLayers && l != layer) continue;
                List<QueuedText> queue;
                if (!queues.TryGetValue(l, out queue) || queue.Count == 0) continue;
                QueuedText[] items = queue.ToArray();
                queue.Clear();
                foreach (QueuedText item in items)
                {
                    QueuedText t = item;
                    if (tint.HasValue)
                    {
                        t.Color = new Color(t.Color.ToVector4() * tint.Value.ToVector4());
                        if (t.Outline.HasValue) t.Outline = new Color(t.Outline.Value.ToVector4() * tint.Value.ToVector4());
                    }
                    DrawText(t);
                }
            }
        }

        static void DrawText(QueuedText t)
        {
            SpriteBatch batch = Renderer.StaticSpriteBatch;
            if (batch == null || string.IsNullOrEmpty(t.Text)) return;
            Vector2 position = new Vector2((float)Math.Round(t.Position.X), (float)Math.Round(t.Position.Y));
            if (TextAntiAliasingPercent > 0)
            {
                Color soft = t.Color * (MathHelper.Clamp(TextAntiAliasingPercent, 0, 100) / 200f);
                batch.DrawString(t.Font, t.Text, position + new Vector2(1, 0), soft, 0, Vector2.Zero, t.Scale, SpriteEffects.None, 0);
                batch.DrawString(t.Font, t.Text, position + new Vector2(0, 1), soft, 0, Vector2.Zero, t.Scale, SpriteEffects.None, 0);
            }
            if (t.Shadow.HasValue)
                batch.DrawString(t.Font, t.Text, position + new Vector2(2, 2), t.Shadow.Value, 0, Vector2.Zero, t.Scale, SpriteEffects.None, 0);
            if (t.Outline.HasValue)
            {
                foreach (Vector2 d in new[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1), new Vector2(0, 1), new Vector2(-1, -1), new Vector2(1, 1), new Vector2(-1, 1), new Vector2(1, -1) })
                    batch.DrawString(t.Font, t.Text, position + d * 2, t.Outline.Value, 0, Vector2.Zero, t.Scale, SpriteEffects.None, 0);
            }
            batch.DrawString(t.Font, t.Text, position, t.Color, 0, Vector2.Zero, t.Scale, SpriteEffects.None, 0);
            if (t.Bold) batch.DrawString(t.Font, t.Text, position + new Vector2(1, 0), t.Color, 0, Vector2.Zero, t.Scale, SpriteEffects.None, 0);
        }

        #endregion
    }
}
