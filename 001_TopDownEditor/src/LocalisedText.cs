/*
 * Language entries, key/line pairs and localised lines whose key can carry a bracketed tag. A Text
 * is built from its string and an optional key, and the constructor reads the key once. A "[Kids]"
 * tag marks the line as kids-only. A personality tag sets the Personality, and any other bracketed
 * key raises a red banner. TagModifier turns the stored flags back into a tag string.
 */
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class LanguageOption
    {
        public string Name;
        public string Makers;
        public string Comment;
        public string LanguageCode;
    }

    public class TextLookup
    {
        public string Key, LineSaid;
    }

    /// <summary>
    /// A localised line that can be used wherever a string is expected, plus the restrictions read
    /// from its key.
    /// </summary>
    public class Text
    {
        public string String;

        /// <summary>
        /// A null Text throws NullReferenceException here, since the field is read directly.
        /// </summary>
        public static implicit operator string(Text text)
        {
            return text.String;
        }

        public int Length { get => String.Length; }
        public bool KidsOnly { get; private set; }
        public SimPersonalities Personality { get; private set; }

        private static readonly string KidsTag = "[Kids]";
        /// <summary>
        /// Lookup from a key tag to the personality it selects; FindTag tests each entry with
        /// Contains.
        /// </summary>
        private static readonly Dictionary<string, SimPersonalities> PersonalityTags = new Dictionary<string, SimPersonalities>()
        {
            { "[P]", SimPersonalities.Pious },
            { "[Q]", SimPersonalities.Quirky },
            { "[J]", SimPersonalities.Jovial },
            { "[C]", SimPersonalities.Complainer },
            { "[B]", SimPersonalities.Boastful },
            { "[Spouse]", SimPersonalities.Spouse },
            { "[OwnKid]", SimPersonalities.OwnKid },
            { "[OwnKidAdult]", SimPersonalities.OwnKidAdult },
        };

        public Text(string text, string key = null)
        {
            String = text;
            KidsOnly = false;
            Personality = SimPersonalities.Generic;
            FindTag(key);
        }

        /// <summary>
        /// Only runs when the key has a '['. The Kids tag wins over personality tags, and the first
        /// personality entry whose tag appears in the key is used.
        /// </summary>
        private void FindTag(string key)
        {
            if (key != null && key.Contains('['))
            {
                if (key.Contains(Text.KidsTag))
                {
                    KidsOnly = true;
                }
                else
                {
                    foreach (var item in PersonalityTags)
                    {
                        if (key.Contains(item.Key))
                        {
                            Personality = item.Value;
                            return;
                        }
                    }
                    // No tag matched: the Personality keeps Generic and only the banner reports
                    // the key.
                    BaseGame.AddBanner($"Invalid text key tag: {key}", Microsoft.Xna.Framework.Color.Red);
                }
            }
        }

        /// <summary>
        /// Rebuilds the tag for this line, for example Jovial gives "[J]". KidsOnly always gives
        /// "[Kids]", and personalities with no case here give an empty string.
        /// </summary>
        internal string TagModifier()
        {
            if (KidsOnly)
                return "[Kids]";
            switch (Personality)
            {
                case SimPersonalities.Pious:
                    return "[P]";
                case SimPersonalities.Jovial:
                    return "[J]";
                case SimPersonalities.Boastful:
                    return "[B]";
                case SimPersonalities.Quirky:
                    return "[Q]";
                case SimPersonalities.Complainer:
                    return "[C]";
                case SimPersonalities.Generic:
                default:
                    return "";
            }
        }
    }
}
