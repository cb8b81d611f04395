/*
 * Copies a loaded GameSaveData into a flat record under the given save name: map, date, save
 * version, player looks, name, brass and family details. The constructor also writes the save's
 * day, season and year into GameStatePlayGame's static CURRENT_DAY, CURRENT_SEASON and
 * CURRENT_YEAR before it works out the player's age. Those globals therefore hold this save's date
 * after each SaveInfo is built.
 */
namespace TopDownEditor.NewUI.Screens.Title {
    using System;
    using System.Collections.Generic;

    public class SaveInfo {

        public string SaveName;
        public string LevelName;
        public int SaveVersion;

        public int Day;
        public int Season;
        public int Year;

        public Gender gender;

        public int hairColour;
        public int siblingHairColour;
        public int skinColour;
        public int clothing1;
        public int clothing2;

        public ActiveAnimation.HeadVariant headType;
        public ActiveAnimation.HeadVariant siblingHeadType;

        public DateTime saveDate;

        public int brass;

        public string CharacterName;
        public int Spouse;
        public int SpouseAge;
        public int PlayerAge;

        public List<PlayerChild> Children;

        public SaveInfo(GameSaveData save, string name) {
            SaveName = name;
            LevelName = save.MapName;

            // convert date into seperate values
            Day = save.CurrentDay;
            Season = save.CurrentSeason;
            Year = save.CurrentYear;

            // Must be set before PlayerAge below, because the age calculation is passed these
            // static values rather than the locals.
            GameStatePlayGame.CURRENT_DAY = Day;
            GameStatePlayGame.CURRENT_SEASON = Season;
            GameStatePlayGame.CURRENT_YEAR = Year;

            Spouse = save.PlayerData.Partner;
            // A negative Partner means no spouse, and SpouseAge then stays 0; otherwise Partner is
            // the key into PermanentSimLookup.
            if (Spouse >= 0) {
                SpouseAge = SimManager.PermanentSimLookup[Spouse].GetCurrentAge();
            }

            PlayerAge = save.PlayerData.Date.GetCurrentAgeInYears(
                GameStatePlayGame.CURRENT_DAY,
                GameStatePlayGame.CURRENT_SEASON,
                GameStatePlayGame.CURRENT_YEAR
            );
            // A new list, so adding or removing entries here does not change
            // save.PlayerData.Children.
            Children = new List<PlayerChild>();
            foreach (var child in save.PlayerData.Children) {
                Children.Add(child);
            }
            
            SaveVersion = save.SaveVersion;

            gender = save.PlayerData.playerGender;
            hairColour = save.PlayerData.currentHairColor;
            siblingHairColour = save.PlayerData.siblingHairColor;
            skinColour = save.PlayerData.skinColor;
            clothing1 = save.PlayerData.clothingColor1;
            clothing2 = save.PlayerData.clothingColor2;
            CharacterName = save.PlayerData.Name;
            brass = save.PlayerData.BrassCount;
            // Plain int-to-enum casts; the stored numbers are not checked against the HeadVariant
            // values.
            headType = (ActiveAnimation.HeadVariant)(save.PlayerData.Head);
            siblingHeadType = (ActiveAnimation.HeadVariant)(save.PlayerData.siblingHead);
        }
    }
}
