namespace TopDownEditor
{
    public partial class SimManager
    {
        /// <summary>
        /// Whether an insect is seen in the day or at night.
        /// </summary>
        public enum InsectList
        {
            Day,
            Night
        }

        /// <summary>
        /// One kind of insect the player can catch: its name, sprite, the region it lives in,
        /// when it appears, and whether it appears at all (Insects.xml).
        /// </summary>
        public class Insect
        {
            public int UID;
            /// <summary>
            /// The text key of its name.
            /// </summary>
            public string NameKey;
            public int Sprite;
            public RegionRep Region;
            public SimpleConditionType appearCondition;
            public bool Active = true;

            internal string GetName()
            {
                return TextManager.Get(NameKey);
            }

            /// <summary>
            /// Insects that appear in the evening, at dusk or around midnight are night insects.
            /// </summary>
            internal InsectList GetListType()
            {
                switch (appearCondition)
                {
                    case SimpleConditionType.Evening:
                    case SimpleConditionType.Dusk:
                    case SimpleConditionType.MidnightHour:
                        return InsectList.Night;
                }
                return InsectList.Day;
            }
        }
    }
}
