/*
 * Builds a named summary of a GameSaveData. The constructor copies the map name, save version,
 * in-game day, season and year, plus the player's gender and hair and skin colours, into plain
 * public fields.
 */
using System;

namespace TopDownEditor
{
    public class SaveInfo
    {
        public string SaveName;
        public string LevelName;
        public int SaveVersion;
        public int Day;
        public int Season;
        public int Year;
        public Gender gender;
        public int hairColour; 
        public int skinColour;
        public DateTime saveDate; 

        public SaveInfo(GameSaveData save, string name)
        {
            SaveName = name;
            LevelName = save.MapName;
            Day = save.CurrentDay;
            Season = save.CurrentSeason;
            Year = save.CurrentYear;
            SaveVersion = save.SaveVersion;
            gender = save.PlayerData.playerGender;
            hairColour = save.PlayerData.currentHairColor;
            skinColour = save.PlayerData.skinColor;
        }
    }
}
