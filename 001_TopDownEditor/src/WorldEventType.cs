namespace TopDownEditor
{


    public enum WorldEventType
    {
        DRUIDA,         // Rootway Festival 
        GOODSMARKET,      // Goods market 
        PIGRACING,      // Kynspiggy Grand Prix 
        PIGMARKET,      // Kynspiggy market 
        CHICKENRACING,      // Dancing Chicken Grand Prix 
        CHICKENMARKET,        // Young farmer's market 
        SHEEPMARKET,        // Sheep Auction 
        SHEEPRACING,     // Fun day 
        FAEMARKET,       // Faerie Market 
        FAIRYRING,       // Faerie's Ring 
        /// <summary>
        /// NONE comes last, not first, so it is value 10 and the default value 0 is DRUIDA, not
        /// NONE.
        /// </summary>
        NONE,
    }

}
