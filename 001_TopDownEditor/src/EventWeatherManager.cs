/*
 * Decides whether thick fog starts, switches the shared weather between thick and normal fog, and
 * zeroes stats while thick fog is active. ModifyStat converts a StatType through a lookup table
 * and then applies the fog rule. Only Intelligence is affected, and only while
 * GameStatePlayGame.Weather reports FogType.Thick.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public static class EventWeatherManager
    {
        public static EventWeatherThickFog ThickFog = new EventWeatherThickFog();

        /// <summary>
        /// Lookup from StatType to the weather stat enum. A StatType missing from this table makes
        /// the indexer in ModifyStat throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<StatType, EventWeatherStatType> StatToEventWeatherStat = new Dictionary<StatType, EventWeatherStatType>()
        {
            { StatType.INTELLIGENCE, EventWeatherStatType.Intelligence },
            { StatType.STAMINA, EventWeatherStatType.Stamina },
            { StatType.BARTER, EventWeatherStatType.Barter },
            { StatType.CHARM, EventWeatherStatType.Charm },
            { StatType.ACCURACY, EventWeatherStatType.Accuracy },
            { StatType.STRENGTH, EventWeatherStatType.Strength },
            { StatType.CONSTITUTION, EventWeatherStatType.Constitution },
            { StatType.TOUGHNESS, EventWeatherStatType.Toughness },
            { StatType.SPEED, EventWeatherStatType.Speed },
            { StatType.VIRILITY, EventWeatherStatType.Virility },
        };

        public static int ModifyStat(int totalPermPlusTemp, StatType stat)
        {
            return ModifyStat(totalPermPlusTemp, StatToEventWeatherStat[stat]);
        }

        public static int ModifyStat(int totalPermPlusTemp, EventWeatherStatType stat)
        {
            // Every other stat, and Intelligence without thick fog, is returned unchanged.
            if (stat == EventWeatherStatType.Intelligence && ThickFog.IsActive())
            {
                return 0;
            }
            return totalPermPlusTemp;
        }
    }

    public class EventWeatherThickFog
    {
        public const int THICK_FOG_CHANCE = 5; // percent

        public bool CheckStart()
        {
            // Next(0, 100) yields 0 to 99, and "<= 4" accepts the five values 0 to 4, which gives
            // a 5 percent chance.
            return MonoProtoFramework.BaseGame.randgenerator.Next(0, 100) <= THICK_FOG_CHANCE - 1;
        }

        public void Start()
        {
            // Start only thickens fog that already exists. With no fog it leaves the weather
            // unchanged.
            if (GameStatePlayGame.Weather.CurrentFogType == Weather.FogType.None)
            {
                return;
            }

            GameStatePlayGame.Weather.ChangeFogType(Weather.FogType.Thick);
        }

        public void Stop()
        {
            if (GameStatePlayGame.Weather.CurrentFogType == Weather.FogType.None)
            {
                return;
            }

            // Stopping returns the fog to Normal, not to None, so the fog stays visible.
            GameStatePlayGame.Weather.ChangeFogType(Weather.FogType.Normal);
        }

        public bool IsActive()
        {
            return GameStatePlayGame.Weather.CurrentFogType == Weather.FogType.Thick;
        }
    }
}
