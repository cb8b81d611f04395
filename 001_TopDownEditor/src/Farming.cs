namespace TopDownEditor
{


    public enum ToolType
    {
        Digger,             // Base digger type 
        Miner,               // for now, just stones 
        Waterer,
		PlantGather,          // for cutting sell-able items in two
    }


    public enum ToolLevellingType
    {
        /// <summary>
        /// None is value 0, so a tool with no levelling type set reads as None.
        /// </summary>
        None,               // A tool that doesn't level up, such as the broken seeds 
        Sickle,             // Mature plants, fruit, and flowers 
        Slingshot,          // Soil, stones, pots, and precious spots 
        FishingRod,         // Fish 
        Spade,              // Growing plants 
        Pickaxe,            // Ore, rocks, pots 
        Sword,              // Monsters 
        Bow,                 // Ranged attacks 
        CaveSpelunking, LandSpelunking
    }
}
