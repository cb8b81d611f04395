namespace MonoProtoFramework.GUI
{
    /// <summary>
    /// Where a styled string sits against the point it is drawn at: the first nine name the
    /// point's place on the text (TopLeft: the point is the text's top-left corner). The other
    /// names are the same places as spelt across the screens.
    /// </summary>
    public enum TextAlignment
    {
        TopLeft, TopCenter, TopRight, MiddleLeft, Center, MiddleRight, BottomLeft, BottomCenter, BottomRight,

        TOP_LEFT = TopLeft, top_left = TopLeft, Top_Left = TopLeft, Left_Top = TopLeft, UpperLeft = TopLeft, UPLEFT = TopLeft,
        LEFT = TopLeft, Left = TopLeft, LEFT_JUST = TopLeft, TOP_LEFT_JUSTIFIED = TopLeft, LEFT_ALIGN = TopLeft,
        BorderLeft = TopLeft, TYPEWRITER = TopLeft, LEFT_BASELINE = TopLeft, LEFT_TO_RIGHT_ALIGNMENT = TopLeft, VERTICAL = TopLeft,
        TOP = TopCenter, Top = TopCenter, TOP_CENTERED = TopCenter, TOP_MID = TopCenter, CENTER_ALIGNED = TopCenter,
        CENTER_ALIGN = TopCenter, H_ALIGN_CENTER = TopCenter, CENTER_X = TopCenter, CenterUnder = TopCenter,
        RIGHT = TopRight, Right = TopRight, TOP_RIGHT = TopRight, RIGHT_TOP = TopRight, UPRIGHT = TopRight, RIGHT_ALIGN = TopRight,
        RightAlignedMulti = TopRight,
        MID_LEFT = MiddleLeft, Left_Center = MiddleLeft, LeftCenter = MiddleLeft, CENTER_LEFT = MiddleLeft,
        WORLD_LEFT_MIDDLE = MiddleLeft, L_CENTERED = MiddleLeft,
        CENTER = Center, MIDDLE = Center, Middle = Center, MID = Center, CENTRE = Center, Centre = Center, CENTRE_CENTRE = Center,
        Center_Center = Center, CENTER_CENTER = Center, MiddleCenter = Center, CenterMid = Center, CENTERED = Center,
        CENTRE_WITH_OUTLINE = Center, CENTRE_MIDDLE = Center,
        BOTTOMLEFT = BottomLeft, LEFT_BOTTOM = BottomLeft,
        BOTTOMCENTER = BottomCenter, BOTTOM_CENTER = BottomCenter,
        BOTTIM_RIGHT = BottomRight,
    }
}

namespace MonoProtoFramework.GUI
{
    public static class TextAlignmentExtensions
    {
        /// <summary>The same place as a TextLocation (whose members run column by column).</summary>
        public static TextLocation ToTextLocation(this TextAlignment alignment)
        {
            int a = (int)alignment;
            return (TextLocation)(a % 3 * 3 + a / 3);
        }
    }
}
