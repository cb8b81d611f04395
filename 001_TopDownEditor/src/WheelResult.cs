namespace TopDownEditor
{


    public enum WheelResult
    {
        /// <summary>
        /// Values run from worst to best and then on to the two parenthood outcomes, so ordering by
        /// number ranks results only up to Amazing.
        /// </summary>
        Misfire,  //the cake breaks and the sim spills stew around
        Not_Happening,  //nothing happens
        Bad,            //bad dialogue and poorer quality item result
        Average,        // average item - no change in friendship
        Good,           // improved item and fr score
        Amazing,        // amazing result and high quality item
        Conception,     // you are now parents
        Twins,          // twin babies
    }

}
