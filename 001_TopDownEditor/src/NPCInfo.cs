/*
 * Describes one NPC preset: liked, hated and trait IDs, base stats, family IDs, work type,
 * starting friendship and birthdate. It writes all of this as a single line of pipe-separated
 * tokens, each a short prefix followed by its value, in the form NPCInfoManager reads back when
 * loading presets. The static option arrays give display names whose positions match the stored
 * WorkType and friendship values.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TopDownEditor
{
    public class NPCInfo
    {
        /// <summary>
        /// Entries are written in list order as one token each, so their order survives a save and
        /// load.
        /// </summary>
        public List<int> Likes = new List<int>();
        public List<int> Hates = new List<int>();
        public List<int> Traits = new List<int>();
        public int DeathAge = 85;
        public int WorkType = 0;

        public bool ExcludeLifeSim = false;

        public int SpouseID = -1;
        public int Parent1ID = -1;
        public int Parent2ID = -1;
        public int NPCID = -1;

        public int BASE_INTELLIGENCE = 10;
        public int BASE_STRENGTH = 10;
        public int BASE_STAMINA = 10;
        public int BASE_BARTER = 10;
        public int BASE_CHARM = 10;
        public int BASE_ACCURACY = 10;
        public int BASE_CONSTITUTION = 10; // used for resisting injury
        public int BASE_TOUGHNESS = 10;
        public int BASE_SPEED = 10;
        public int BASE_VIRILITY = 10;

        public int SimPersonalities1 = 0;

        public IngameCalendarDate Birthdate = new IngameCalendarDate();

        public FriendshipRating InitialFriendshipRating = FriendshipRating.Neutral;

        /// <summary>
        /// Gives text such as "LIK5|LIK-1|HAT3|...|D2,15|". Empty lists add no tokens, and the
        /// trailing "|" leaves an empty last piece when the line is split.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach ( var like in this.Likes )
            {
                sb.Append("LIK" + like + "|");
            }
            foreach (var hate in this.Hates)
            {
                sb.Append("HAT" + hate + "|");
            }
            foreach (var trai in this.Traits)
            {
                sb.Append("TRA" + trai + "|");
            }
            sb.Append("WOR" + WorkType + "|");
            sb.Append("FRI" + (int)InitialFriendshipRating + "|");
            sb.Append("AGD" + DeathAge + "|");
            // Writes "ELStrue" when set and just "ELS" otherwise, since the loader only looks for
            // "true".
            sb.Append("ELS" + (ExcludeLifeSim ? "true" : "") + "|");
            sb.Append("SPO" + SpouseID + "|");
            sb.Append("PA1" + Parent1ID + "|");
            sb.Append("PA2" + Parent2ID + "|");
            sb.Append("SP1" + SimPersonalities1 + "|");
            sb.Append("INT" + BASE_INTELLIGENCE + "|");
            sb.Append("STR" + BASE_STRENGTH + "|");
            sb.Append("STA" + BASE_STAMINA + "|");
            sb.Append("BAR" + BASE_BARTER + "|");
            sb.Append("CHA" + BASE_CHARM + "|");
            sb.Append("ACC" + BASE_ACCURACY + "|");
            sb.Append("CON" + BASE_CONSTITUTION + "|");
            sb.Append("TOU" + BASE_TOUGHNESS + "|");
            sb.Append("SPE" + BASE_SPEED + "|");
            sb.Append("VIR" + BASE_VIRILITY + "|");
            // The birthdate uses "season,day" after a one-letter prefix, which is the form the
            // IngameCalendarDate string constructor parses.
            sb.Append("D" + Birthdate.Season + "," + Birthdate.Day + "|");
            return sb.ToString();
        }

        /// <summary>
        /// Position in this array is the WorkType value: 0 is General, 1 WorkCounter and 2 MilkCow.
        /// </summary>
        internal static string[] GetWorkOptions()
        {
            return new string[] { "General", "WorkCounter", "MilkCow" };
        }

        internal static string[] GetFriendOptions()
        {
            // Names ratings 0 to 6 by casting each index, so an index here equals the integer
            // stored under FRI.
            string[] options = new string[7];
            for ( int i = 0; i < options.Length; i++ )
            {
                options[i] = ((FriendshipRating)i).ToString();
            }
            return options;
        }
    }
}
