/*
 * Holds fixed weather offsets for rain, snow, wind, fog, overcast and sun, for one region or one
 * hub, depending on which constructor runs. The region constructor sets Hub to None and the hub
 * constructor sets Region to NONE, and Type records which one applies. Any modifier a case doesn't
 * set stays 0, so Vale, Deepstone, unlisted regions and the None hub add nothing.
 */
using Microsoft.Xna.Framework;
using System;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Weather
{
    #region WEATHER MODIFIERS

    class WeatherModifiers
    {
        /// <summary>
        /// Named steps for modifier sizes; several cases also use literal 0.5 and 0.75 values.
        /// </summary>
        const float LOW = 0.25f;
        const float MEDIUM = 0.50f;
        const float HIGH = 0.75f;
        const float EXTREME = 1.0f;

        public enum ModifierTypes
        {
            Region, Hub
        }

        public enum Hubs
        {
            Rivermoor, Shingles, Stonecrown, TheCircle, None
        }


        /// <summary>
        /// Tells whether Region or Hub identifies the source; the other holds its none value.
        /// </summary>
        public ModifierTypes Type { get; private set; }
        public RegionRep Region { get; private set; }
        public Hubs Hub { get; private set; }

        //Modifiers
        public float RainModifier { get; private set; }
        public float SnowModifier { get; private set; }
        public float WindModifier { get; private set; }
        public float FogModifier { get; private set; }
        public float OvercastModifier { get; private set; }
        public float SunModifier { get; private set; }

        /// <summary>
        /// Leaves every modifier at 0, with Type and Hub at their enums' first members, Region and
        /// Rivermoor.
        /// </summary>
        public WeatherModifiers()
        {

        }

        public WeatherModifiers(RegionRep region)
        {
            Region = region;
            Hub = Hubs.None;
            Type = ModifierTypes.Region;

            // Signs vary per field: Woemarsh gets fog +0.75 and wind −0.75, while Pinehaven gets
            // only negatives.
            switch(region)
            {
                case RegionRep.SUMMERDOWN:
                    SunModifier = LOW;
                    OvercastModifier = -LOW;
                    WindModifier = LOW;
                    FogModifier = -LOW;
                    break;

                case RegionRep.MELLOWFIELDS:
                    SunModifier = LOW;
                    OvercastModifier = -LOW;
                    RainModifier = -LOW;
                    SnowModifier = -LOW;
                    break;

                case RegionRep.WOEMARSH:
                    SunModifier = LOW;
                    RainModifier = 0.5f;
                    SnowModifier = -0.75f;
                    WindModifier = -0.75f;
                    FogModifier = HIGH;
                    break;

                case RegionRep.PINEHAVEN:
                    OvercastModifier = -0.75f;
                    RainModifier = -0.5f;
                    SnowModifier = -0.5f;
                    break;

                case RegionRep.VALE:
                case RegionRep.DEEPSTONE:
                    break;

                default:
                    break;
            }
        }

        public WeatherModifiers(Hubs hub)
        {
            Hub = hub;
            Region = RegionRep.NONE;
            Type = ModifierTypes.Hub;

            // Hubs use the EXTREME step, which no region case sets: Rivermoor gets it for wind and
            // fog, and Shingles for rain.
            switch(hub)
            {
                case Hubs.Rivermoor:
                    WindModifier = EXTREME;
                    FogModifier = EXTREME;
                    break;

                case Hubs.Shingles:
                    SunModifier = -LOW;
                    OvercastModifier = LOW;
                    RainModifier = EXTREME;
                    SnowModifier = -0.75f;
                    break;

                case Hubs.Stonecrown:
                    SunModifier = -HIGH;
                    OvercastModifier = HIGH;
                    RainModifier = -0.75f;
                    SnowModifier = LOW;
                    break;

                case Hubs.TheCircle:
                    OvercastModifier = -0.75f;
                    RainModifier = -0.75f;
                    SnowModifier = -0.75f;
                    WindModifier = -LOW;
                    FogModifier = HIGH;
                    break;
            }
        }
    }

    #endregion
}
