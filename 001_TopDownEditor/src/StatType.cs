namespace TopDownEditor
{




    public enum StatType
    {
        //first 8 are skills
        INTELLIGENCE,
        /// <summary>
        /// The skills occupy values 0 to 7; code that treats the first eight as skills relies on
        /// these staying in front.
        /// </summary>
        STRENGTH,
        STAMINA,
        BARTER,
        CHARM,
        ACCURACY,
        CONSTITUTION,
        TOUGHNESS,

        //these 2 are traits
        SPEED,
        VIRILITY,
    }

}
