/*
 * Gives inclusive minimum and maximum bounds for rolling a sim's ten base stats, grouped per role.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// GetRandomValue adds 1 to Max because Random.Next excludes its upper bound, so a (5, 15)
    /// range yields 5 through 15. The parameterless constructor leaves the range at 0 to 20.
    /// </summary>
    public class BaseStatRange
    {
        public int Min;
        public int Max = 20;

        public BaseStatRange()
        {

        }
        public BaseStatRange(int min, int max)
        {
            Min = min;
            Max = max;
        }

        public int GetRandomValue(System.Random rng)
        {
            return rng.Next(Min, Max + 1);
        }
    }

    /// <summary>
    /// Each of the ten stats rolls from 5 to 15 unless it is overridden.
    /// </summary>
    public class RoleBaseStatRanges
    {
        public BaseStatRange BASE_INTELLIGENCE = new BaseStatRange(5, 15);
        public BaseStatRange BASE_STRENGTH = new BaseStatRange(5, 15);
        public BaseStatRange BASE_STAMINA = new BaseStatRange(5, 15);
        public BaseStatRange BASE_BARTER = new BaseStatRange(5, 15);
        public BaseStatRange BASE_CHARM = new BaseStatRange(5, 15);
        public BaseStatRange BASE_ACCURACY = new BaseStatRange(5, 15);
        public BaseStatRange BASE_CONSTITUTION = new BaseStatRange(5, 15);
        public BaseStatRange BASE_TOUGHNESS = new BaseStatRange(5, 15);
        public BaseStatRange BASE_SPEED = new BaseStatRange(5, 15);
        public BaseStatRange BASE_VIRILITY = new BaseStatRange(5, 15);
    }


    }
