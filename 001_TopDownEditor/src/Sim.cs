namespace TopDownEditor
{


    public enum SimPersonalities
    {
        /// <summary>
        /// Generic is value 0, the default personality.
        /// </summary>
        Generic,
        Pious,
        Jovial,
        Boastful,
        Quirky,
        Complainer,
        Spouse,
        OwnKid,
        OwnKidAdult,
        CheerfulChatterbox, ChickenWit, Kind, Miser, Vulture
    }

    public enum SimActivity
    {
        NONE,
        SLEEP,
        GETUP,
        OPENSHOP,
        WORK,
        GOHOME,
        GARDEN,
        RELAX,
        EAT,
        FARMING,
        TAVERN,
        PLAY,
        WALK,
        STUDY,
        SHOPPING,
        HOUSE,
        GET_HONEY,
        MILKCOW,
        GATE,
        WORSHIP,
        TENDCATS,
        FEEDBABY,
        VISITCOW,
        BARTENDER,
        STAY,
		HENGE_TASK,
		ASH_TASK,
		SIBLING_NORTHGATE,
		FATHER_DRUIDA,
		OFFERING,
		COOK,
		PETS,
		RETURN_FROM_GATHER,
		POTT_INTRO,
		OUTHOUSE,
		MOON_RANGED,
        EXPLORE,
        SOCIALISE,
        BABYAWAKE,
        MEALBREAK,
        FAMILY_COOK,
        ICABOD_GS,
        INSOMNIA,
        ANNUAL_DANCE,
        SCARED,
        FOLLOW,
        FETCH,
        SLEEP_TEMP,

        /// <summary>
        /// MAX equals the number of activities before it and must stay last to be used as a count.
        /// </summary>
        MAX
    }


    /// <summary>
    /// Flags attribute: members are bit values meant to be combined with bitwise OR, and None must
    /// remain zero.
    /// </summary>
    [System.Flags]
    public enum SimFlags
    {
        None = 0,
        /// <summary>
        /// Each new flag needs the next unused bit, such as 1 &lt;&lt; 1 giving 2; reusing a bit
        /// would merge two flags.
        /// </summary>
        Pet = 1 << 0,      // bit 0 (0001)
    }

    public enum SimMovementPathingType
    {
        Pathfinding,
        Steering,
        Direct,
    }

    public enum SimRoleType
    {
        None,
        Baby,
        ChemistCounter,
        ChemistGeneral,
        Innkeeper,
        InnWorker,
        BlacksmithCounter,
        BlacksmithGeneral,
        Trader,
        Homemaker,
        Shopper,
        GoodChild,
        BadChild,
        Farmer,
        Gardener,
        Explorer,
        Layabout,
        HeadOfFamily
    }

    /// <summary>
    /// Plain value types; copying one copies its IDs, and unset IDs default to 0.
    /// </summary>
    public struct SimBornEvent
    {
        public int Parent1ID;
        public int Parent2ID;
        public int SimID;
    }

    public struct SimDiedEvent
    {
        public int SimID;
        public int DeathAge;
    }

    public struct SimMarriageEvent
    {
        public int Sim1ID;
        public int Sim2ID;
    }

    public struct SimMovedIntoHouseEvent
    {
        public int SimID;
        public int HouseID;
    }


    public enum WorkerMood
    {
        /// <summary>
        /// HAPPY is value 0, the default mood.
        /// </summary>
        HAPPY,      // the cup is nicely full of drink and the sim just likes life in general
        NEUTRAL,    // whatever the sim takes in or receives they aint that bothered
        UNHAPPY     // these sims like to make life harder for themselves and love someone to know it
    }

    public enum WealthLevel
    {
        POOR,       //owe a lot - no money left at the end of the day
        GETTINGBY,  //smth like - income = expenditure but still some money left over.
        WEALTHY     //income is higher than expenditure so theres money left over
    }


}
