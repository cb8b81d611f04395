/*
 * Holds the tuning tables and formulas for blacksmithing: per-material settings in
 * MaterialsToBalance, keyed by a material ID, feed the getters and the star-rating functions.
 * Heating and cooling turn a distance from an optimal point into flexibility, durability and a 1–5
 * rating. Flexibility then sets the anvil move speed and a randomised hit size, and final
 * durability and sharpness are graded against fixed thresholds. The stat classes at the top only
 * hold values with editor tooltips and bounds. Most getters index the dictionary directly and so
 * need a known ID, while the heating and cooling functions check the key and fall back to
 * defaults.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    /// <summary>
    /// Holds two values whose tooltips and Counter bounds (0..100 and -10..10) are given in their
    /// attributes.
    /// </summary>
    public class ToughnessAffectedStats
    {
        [Tooltip("Lowered chance of a critical hit in combat"), Counter(0, 100)]
        public int ReducedCriticalChance;

        [Tooltip("Reduction in damage total"), Counter(-10, 10)]
        public int ReducedDamageTaken;
    }

    public class SpeedAffectedStats
    {
        [Tooltip("Additional speed to base"), FloatCounter(-1, 2)]
        public float SpeedAdjust;
    }

    public class VirilityAffectedStats
    {
        /// <summary>
        /// Both adjustments are bounded to -5..5 by their Counter attributes.
        /// </summary>
        [Tooltip("Chance of conception chance adjustment - 32 segments on the wheel"), Counter(-5, 5)]
        public int ConceptionChance;
        [Tooltip("Chance of twins chance adjustment - 32 segments on the wheel"), Counter(-5, 5)]
        public int TwinChance;
    }

    /// <summary>
    /// Tuning for one material. Only MaxDurability and MaxFlexibility are required; the rest
    /// default to the values below and are overridden per entry in MaterialsToBalance.
    /// </summary>
    public class BlacksmithMaterialBalancing
    {
        public BlacksmithMaterialBalancing(int MaxDur, int MaxFlex)
        {
            this.MaxDurability = MaxDur;
            this.MaxFlexibility = MaxFlex;
        }

        public int AnvilSpeed = 6;
        public int MaxDurability;
        public int MaxFlexibility;
        /// <summary>
        /// Both optimum points default to 200 and no entry in MaterialsToBalance overrides them, so
        /// every listed material returns 200 from GetOptimimumHeatPoint and GetOptimimumCoolPoint.
        /// </summary>
        public int CoolPoint = 200;
        public int HeatPoint = 200;
        public int CoolingSpeed = 1;
        public int HeatingSpeed = 1;
        public float GrindingSpeed = 1;
        /// <summary>
        /// Read through GetHeatCoolMovingSpeed. It stays 0 unless an entry sets it, and several
        /// entries set it to 1.
        /// </summary>
        public int MovingHeatAndCoolTarget;
        public float AnvilTargetSpeed;
    }

    public class BlacksmithResultValue
    {
        /// <summary>
        /// Maps a star rating to the matching RatingN field. Any value outside 1–5, including 0,
        /// falls back to Rating3.
        /// </summary>
        internal int GetValueForRating(int starRating)
        {
            switch (starRating)
            {
                case 1:
                    return Rating1;
                case 2:
                    return Rating2;
                case 3:
                    return Rating3;
                case 4:
                    return Rating4;
                case 5:
                    return Rating5;
            }
            return Rating3;
        }

        public int Rating1;
        public int Rating2;
        public int Rating3;
        public int Rating4;
        public int Rating5;
    }

    class BlacksmithBalancing
    {
        /// <summary>
        /// Allowed shortfall from the material's MaxDurability for each star level, checked from
        /// five stars down. A shortfall above 20 gives 0 stars.
        /// </summary>
        int DURA_FIVE_STAR_DIFFERENCE = 1;
        int DURA_FOUR_STAR_DIFFERENCE = 5;
        int DURA_THREE_STAR_DIFFERENCE = 10
            ;
        int DURA_TWO_STAR_DIFFERENCE = 15;
        int DURA_ONE_STAR_DIFFERENCE = 20;

        /// <summary>
        /// Grades durability by MaxDurability - durability, taking the first band that fits.
        /// Example: material 164 has MaxDurability 40, so durability 33 leaves 7, which fails 1 and
        /// 5 but fits 10, giving 3 stars. A durability above the maximum gives a negative shortfall
        /// and 5 stars. An ID missing from MaterialsToBalance makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public int GetDurabilityRating(int material, int durability)
        {
            if (MaterialsToBalance[material].MaxDurability - durability <= DURA_FIVE_STAR_DIFFERENCE)
            {
                return 5;
            }
            else if (MaterialsToBalance[material].MaxDurability - durability <= DURA_FOUR_STAR_DIFFERENCE)
            {
                return 4;
            }
            else if (MaterialsToBalance[material].MaxDurability - durability <= DURA_THREE_STAR_DIFFERENCE)
            {
                return 3;
            }
            else if (MaterialsToBalance[material].MaxDurability - durability <= DURA_TWO_STAR_DIFFERENCE)
            {
                return 2;
            }
            else if (MaterialsToBalance[material].MaxDurability - durability <= DURA_ONE_STAR_DIFFERENCE)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Sharpness is graded by its shortfall from MAX_SHARPNESS using the bands below. There is
        /// no 1-star band because anything more than 80 short still gets 1.
        /// </summary>
        public int MAX_SHARPNESS = 100;
        public int SHARP_FIVE_STAR_DIFFERENCE = 4;
        public int SHARP_FOUR_STAR_DIFFERENCE = 10;
        public int SHARP_THREE_STAR_DIFFERENCE = 40;
        public int SHARP_TWO_STAR_DIFFERENCE = 80;

        /// <summary>
        /// Uses the same first-fit banding as durability but never returns 0. Sharpness 92 is 8
        /// short, misses 4 and fits 10, so it gets 4 stars; sharpness 15 is 85 short and falls
        /// through to 1.
        /// </summary>
        internal int GetSharpnessRating(int sharpness)
        {
            if (MAX_SHARPNESS - sharpness <= SHARP_FIVE_STAR_DIFFERENCE)
            {
                return 5;
            }
            if (MAX_SHARPNESS - sharpness <= SHARP_FOUR_STAR_DIFFERENCE)
            {
                return 4;
            }
            if (MAX_SHARPNESS - sharpness <= SHARP_THREE_STAR_DIFFERENCE)
            {
                return 3;
            }
            if (MAX_SHARPNESS - sharpness <= SHARP_TWO_STAR_DIFFERENCE)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }

        public int PERFECT_HIT = 3;
        public int GOOD_HIT = 2;
        public int OK_HIT = 1;
        public int MISS_HIT = -1;
        public int BAD_MISS_HIT = -2;

        public int PERFECT_MAX_DISTANCE = 4;
        public int GOOD_MAX_DISTANCE = 10;
        public int BAD_MISS_MIN_DISTANCE = 42;

        public int ANVIL_HITS_MINIMUM = 8;
        public int MAX_ANVIL_TARGETS_AT_ONCE = 3;
        /// <summary>
        /// Fraction of MaxDurability that a perfect cooling can yield, used by
        /// GetDurabilityFromCooling.
        /// </summary>
        private double COOLING_MAX_DURABILITY_PERCENT = 0.7d;

        /// <summary>
        /// Per-material tuning keyed by material ID, which every getter below looks up. All entries
        /// share MaxFlexibility 50, and entries that omit AnvilTargetSpeed or
        /// MovingHeatAndCoolTarget leave them at 0.
        /// </summary>
        public Dictionary<int, BlacksmithMaterialBalancing> MaterialsToBalance = new Dictionary<int, BlacksmithMaterialBalancing>()
        {
            { 164, new BlacksmithMaterialBalancing (40, 50){ HeatingSpeed = 10, CoolingSpeed = 10, AnvilSpeed=5, GrindingSpeed=1.3f } },
                        { 410, new BlacksmithMaterialBalancing (65, 50){ HeatingSpeed = 14, CoolingSpeed = 13, AnvilSpeed=9, GrindingSpeed=2.2f } },
             { 161, new BlacksmithMaterialBalancing (45, 50){ HeatingSpeed = 12, CoolingSpeed = 12, AnvilSpeed=7, GrindingSpeed=1.7f, AnvilTargetSpeed =0.3f} },
                                         { 166, new BlacksmithMaterialBalancing (65, 50){ HeatingSpeed = 14, CoolingSpeed = 14, AnvilSpeed=11, GrindingSpeed=2.5f, AnvilTargetSpeed =0.6f,MovingHeatAndCoolTarget = 1} },
                                         { 165, new BlacksmithMaterialBalancing (50, 50){ HeatingSpeed = 15, CoolingSpeed = 13, AnvilSpeed=11, GrindingSpeed=2.6f, AnvilTargetSpeed =0.7f, MovingHeatAndCoolTarget = 1 } },
                                         { 159, new BlacksmithMaterialBalancing (70, 50){ HeatingSpeed = 14, CoolingSpeed = 13, AnvilSpeed=11, GrindingSpeed=2f } },
                                         { 1168, new BlacksmithMaterialBalancing (80, 50){ HeatingSpeed = 15, CoolingSpeed = 13, AnvilSpeed=11, GrindingSpeed=2.6f, AnvilTargetSpeed =0.7f, MovingHeatAndCoolTarget = 1 } },
                                         { 168, new BlacksmithMaterialBalancing (90, 50){ HeatingSpeed = 15, CoolingSpeed = 13, AnvilSpeed=11, GrindingSpeed=2.6f, AnvilTargetSpeed =0.7f, MovingHeatAndCoolTarget = 1 } },
                                         { 162, new BlacksmithMaterialBalancing (55, 50){ HeatingSpeed = 14, CoolingSpeed = 13, AnvilSpeed=12, GrindingSpeed=2.6f, AnvilTargetSpeed =0.7f, MovingHeatAndCoolTarget = 1 } },
                                         { 163, new BlacksmithMaterialBalancing (60, 50){ HeatingSpeed = 10, CoolingSpeed = 10 } },
                                         { 169, new BlacksmithMaterialBalancing (75, 50){ HeatingSpeed = 10, CoolingSpeed = 10 } }     
        };
        
        /// <summary>
        /// Divisor that turns a distance from an optimal heat or cool point into rating steps and
        /// flexibility loss. Because of integer division, each full 4 units costs one step.
        /// </summary>
        int OPTIMAL_FACTOR_REDUCTION = 4;


        /// <summary>
        /// Durability is (int)(MaxDurability * 0.7) minus the distance from optimal, floored at 0.
        /// Example: material 410 has MaxDurability 65, giving (int)45.5 = 45; a distance of 5
        /// leaves 40, and a distance of 50 gives 0. Unknown IDs return 0 instead of throwing.
        /// </summary>
        internal int GetDurabilityFromCooling(int oreID, int differenceFromOptimal)
        {

            if (MaterialsToBalance.ContainsKey(oreID))
            {
                return Math.Max(0,(int)(MaterialsToBalance[oreID].MaxDurability * COOLING_MAX_DURABILITY_PERCENT) - differenceFromOptimal);
            }

            return 0;
        }

        /// <summary>
        /// The rating is 5 minus one per full 4 units of distance, never below 1. Distance 9 gives
        /// 9/4 = 2, so 3; distance 16 or more gives 1. The result stays within 1..5 only for a
        /// non-negative distance. Unknown IDs give 1.
        /// </summary>
        internal int GetRatingForCooling(int oreID, int differenceFromOptimal)
        {
            if (MaterialsToBalance.ContainsKey(oreID))
            {

                return Math.Max(1, 5 - (differenceFromOptimal / OPTIMAL_FACTOR_REDUCTION));
            }

            return 1;
        }

        /// <summary>
        /// Flexibility drops by one per full 4 units of distance from the optimal heat point, with
        /// no lower clamp. MaxFlexibility 50 and distance 12 give 47, and a distance of 204 or more
        /// goes negative. Unknown IDs give 0.
        /// </summary>
        internal int GetFlexibilityFromHeating(int oreID, int differenceFromOptimal)
        {
            if (MaterialsToBalance.ContainsKey(oreID))
            {
                return MaterialsToBalance[oreID].MaxFlexibility - (differenceFromOptimal / OPTIMAL_FACTOR_REDUCTION);
            }

            return 0;
        }

        /// <summary>
        /// Uses the same formula as GetRatingForCooling.
        /// </summary>
        internal int GetRatingForHeating(int oreID, int differenceFromOptimal)
        {
            if (MaterialsToBalance.ContainsKey(oreID))
            {

                return Math.Max(1, 5 - (differenceFromOptimal / OPTIMAL_FACTOR_REDUCTION));
            }

            return 1;
        }

        internal int GetMaxDurability(int oreID)
        {
            return MaterialsToBalance[oreID].MaxDurability;
        }

        /// <summary>
        /// Higher flexibility slows the anvil: speed is 1 plus AnvilSpeed scaled by (100 -
        /// flexibility) percent, truncated. Example: AnvilSpeed 9 with flexibility 47 gives 9 *
        /// 0.53 = 4.77, truncated to 4, so 5. Flexibility 100 gives the minimum of 1, and
        /// flexibility well above 100 can push the result below 1.
        /// </summary>
        internal int GetMoveSpeed(int oreID, int flexibility)
        {
            return 1 + (int)(MaterialsToBalance[oreID].AnvilSpeed * ((100 - flexibility) / 100.0d));
        }

        /// <summary>
        /// Returns a random hit size of 1–3 from the shared BaseGame.randgenerator. Next(100)
        /// yields 0–99, so each roll succeeds with a chance of flexibility percent.
        /// </summary>
        internal int GetHitSizeBasedOnFlexibility(int oreID, int flexibility)
        {
            // Above 80 there is one roll: size 3 with a flexibility-percent chance, otherwise 2.
            if (flexibility > 80)
            {
                if (BaseGame.randgenerator.Next(100) < flexibility)
                {
                    return 3;
                }
                return 2;
            }
            else if (flexibility > 50)
            {
                // From 51 to 80 there are two independent rolls. For flexibility 60, size 3 has a
                // 60% chance, size 2 has 40% × 60% = 24%, and size 1 has the remaining 16%.
                if (BaseGame.randgenerator.Next(100) < flexibility)
                {
                    return 3;
                }
                else if (BaseGame.randgenerator.Next(100) < flexibility)
                {
                    return 2;
                }
                return 1;
            }
            else
            {
                // At 50 or below there is a half-flexibility chance of size 2, otherwise 1.
                // Flexibility 40 gives a 20% chance, and flexibility 1 gives 0% because 1/2
                // truncates to 0.
                if (BaseGame.randgenerator.Next(100) < (flexibility / 2))
                {
                    return 2;
                }
                return 1;
            }
        }

        /// <summary>
        /// This getter and the ones after it index MaterialsToBalance directly and throw for an
        /// unknown ID, unlike the heating and cooling functions above.
        /// </summary>
        internal int GetOptimimumHeatPoint(int oreID)
        {
            return MaterialsToBalance[oreID].HeatPoint;
        }

        internal int GetOptimimumCoolPoint(int oreID)
        {
            return MaterialsToBalance[oreID].CoolPoint;
        }

        internal int GetHeatingSpeed(int oreID)
        {
            return MaterialsToBalance[oreID].HeatingSpeed;
        }

        internal int GetCoolingSpeed(int oreID)
        {
            return MaterialsToBalance[oreID].CoolingSpeed;
        }

        internal float GetGrindingSpeed(int oreID)
        {
            return MaterialsToBalance[oreID].GrindingSpeed;
        }

        internal float GetAnvilTargetSpeed(int oreID)
        {
            return MaterialsToBalance[oreID].AnvilTargetSpeed;
        }

        internal int GetHeatCoolMovingSpeed(int oreID)
        {
            return MaterialsToBalance[oreID].MovingHeatAndCoolTarget;
        }

        /// <summary>
        /// The sale value comes from the item itself; the balancing tables play no part.
        /// </summary>
        internal int GetMoneyForItem(PickupableObject result)
        {
            return result.GetMoneyToSell();
        }
    }
}
