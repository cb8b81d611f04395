namespace TopDownEditor
{
    /// <summary>
    /// Sprite list indices of the second goddess gifting screen's art, one block after the first
    /// screen's backplates (7643 to 7678). The six goddess symbols run in order from
    /// Goddess_Symbol1, as the screen adds the goddess index to it.
    /// </summary>
    internal static class UIIndex
    {
        public const int Goddess_Symbol1 = 7680;
        public const int Goddess_Stone = Goddess_Symbol1 + 6;
        public const int Goddess_Bowl = Goddess_Stone + 1;
        public const int Goddess_WheelLeft = Goddess_Bowl + 1;
        public const int Goddess_WheelLeft_Spotlight = Goddess_WheelLeft + 1;
        public const int Goddess_WheelLeft_SpotlightActive = Goddess_WheelLeft + 2;
        public const int Goddess_WheelLeftText = Goddess_WheelLeft + 3;
        public const int Goddess_WheelRight = Goddess_WheelLeft + 4;
        public const int Goddess_WheelRight_Spotlight = Goddess_WheelRight + 1;
        public const int Goddess_WheelRight_SpotlightActive = Goddess_WheelRight + 2;
        public const int Goddess_WheelRightText = Goddess_WheelRight + 3;
    }
}
