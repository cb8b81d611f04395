namespace MonoProtoFramework.NewUI
{
    /// <summary>Special texts labels show: placeholders and the glyphs that stand for icons.</summary>
    public static class LabelHelper
    {
        public const string UNKNOWN = "???";
        public const string BRASS = "\u00A4";
        public const string PADLOCK = "#";
        public const string CHECKMARK = "\u2713";
        public static string[] LowerCaseLetters = new string[26];

        static LabelHelper() { Init(); }

        /// <summary>Fills the tables (the manager calls it at start).</summary>
        public static void Init()
        {
            for (int i = 0; i < LowerCaseLetters.Length; i++) LowerCaseLetters[i] = ((char)('a' + i)).ToString();
        }
    }
}
