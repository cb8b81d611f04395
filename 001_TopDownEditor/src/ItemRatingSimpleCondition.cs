/*
 * An item rating condition chosen from SimpleConditionType and checked against the current game
 * state. That state covers season, time of day, weather, calendar day, relationships, player
 * traits, blacksmith rank, scripted events, skill trees, the jinx state and a crop's fertiliser.
 * CheckConditionIsActive is static so a condition type can be tested without an instance, and
 * IsActive passes it the stored type. The other overrides let the type be set or stepped as an
 * integer and build display text, falling back to the enum name when TextManager has no entry.
 */
using System;
using MonoProtoFramework;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class ItemRatingSimpleCondition : ItemRatingConditionBase
    {
        /// <summary>
        /// Starts as Spring; being a public field without an XML attribute, it is written by
        /// XmlSerializer as an element.
        /// </summary>
        public SimpleConditionType type = SimpleConditionType.Spring;

        /// <summary>
        /// Tells callers which enum the integers given to SetValue and Change refer to.
        /// </summary>
        internal override Type GetEnumToSet()
        {
            return typeof(SimpleConditionType);
        }

        public override bool IsActive(Component_Growable growable = null)
        {
            return CheckConditionIsActive(type, growable);
        }

        /// <summary>
        /// The growable is read only by SheepFertilisedForCrops; every other case ignores it.
        /// </summary>
        public static bool CheckConditionIsActive(SimpleConditionType type, Component_Growable growable = null)
        {
            // Read once up front; the cases below compare it as 1 Spring, 2 Summer, 3 Autumn and 4
            // Winter.
            int season = GameStatePlayGame.GetSeason();

            switch (type)
            {
                case SimpleConditionType.Spring:
                    {
                        return season == 1;
                    }
                case SimpleConditionType.Summer:
                    {
                        return season == 2;
                    }
                case SimpleConditionType.Autumn:
                    {
                        return season == 3;
                    }
                case SimpleConditionType.Winter:
                    {
                        return season == 4;
                    }
                case SimpleConditionType.Evening:
                    {
                        // Each time-of-day case uses the matching GameStatePlayGame test as is.
                        return GameStatePlayGame.IsEvening();
                    }
                case SimpleConditionType.Dawn:
                    {
                        return GameStatePlayGame.IsDawn();
                    }
                case SimpleConditionType.Dusk:
                    {
                        return GameStatePlayGame.IsDusk();
                    }
                case SimpleConditionType.DuringRain:
                    {
                        // The weather cases read single flags from the current weather, apart from
                        // Mild and the composite ones further down.
                        return GameStatePlayGame.Weather.Rainy;
                    }
                case SimpleConditionType.Morning:
                    {
                        return GameStatePlayGame.IsMorning();
                    }
                case SimpleConditionType.Afternoon:
                    {
                        return GameStatePlayGame.IsAfternoon();
                    }
                case SimpleConditionType.MidnightHour:
                    {
                        return GameStatePlayGame.IsMidnightHours();
                    }
                case SimpleConditionType.Week1Spring:
                    {
                        // The week cases split the season at day 7: days 1 to 7 are the first week
                        // and any later day the second, so day 8 of summer satisfies Week2Summer.
                        return season == 1 && GameStatePlayGame.CURRENT_DAY <= 7;
                    }
                case SimpleConditionType.Week2Spring:
                    {
                        return season == 1 && GameStatePlayGame.CURRENT_DAY > 7;
                    }
                case SimpleConditionType.Week1Summer:
                    {
                        return season == 2 && GameStatePlayGame.CURRENT_DAY <= 7;
                    }
                case SimpleConditionType.Week2Summer:
                    {
                        return season == 2 && GameStatePlayGame.CURRENT_DAY > 7;
                    }
                case SimpleConditionType.Week1Autumn:
                    {
                        return season == 3 && GameStatePlayGame.CURRENT_DAY <= 7;
                    }
                case SimpleConditionType.Week2Autumn:
                    {
                        return season == 3 && GameStatePlayGame.CURRENT_DAY > 7;
                    }
                case SimpleConditionType.Week1Winter:
                    {
                        return season == 4 && GameStatePlayGame.CURRENT_DAY <= 7;
                    }
                case SimpleConditionType.Week2Winter:
                    {
                        return season == 4 && GameStatePlayGame.CURRENT_DAY > 7;
                    }
                case SimpleConditionType.Day1:
                    {
                        // Each DayN case matches day N or day N + 7: Day3 is true on days 3 and
                        // 10, and no DayN matches a day past 14.
                        return (GameStatePlayGame.CURRENT_DAY == 1 || GameStatePlayGame.CURRENT_DAY == 8);
                    }
                case SimpleConditionType.Day2:
                    {
                        return GameStatePlayGame.CURRENT_DAY == 2 || GameStatePlayGame.CURRENT_DAY == 9;
                    }
                case SimpleConditionType.Day3:
                    {
                        return GameStatePlayGame.CURRENT_DAY == 3 || GameStatePlayGame.CURRENT_DAY == 10;
                    }
                case SimpleConditionType.Day4:
                    {
                        return GameStatePlayGame.CURRENT_DAY == 4 || GameStatePlayGame.CURRENT_DAY == 11;
                    }
                case SimpleConditionType.Day5:
                    {
                        return GameStatePlayGame.CURRENT_DAY == 5 || GameStatePlayGame.CURRENT_DAY == 12;
                    }
                case SimpleConditionType.Day6:
                    {
                        return GameStatePlayGame.CURRENT_DAY == 6 || GameStatePlayGame.CURRENT_DAY == 13;
                    }
                case SimpleConditionType.Day7:
                    {
                        return GameStatePlayGame.CURRENT_DAY == 7 || GameStatePlayGame.CURRENT_DAY == 14;
                    }
                case SimpleConditionType.EvenDays:
                    {
                        // Parity of the current day: day 12 satisfies EvenDays and day 13 OddDays.
                        return GameStatePlayGame.CURRENT_DAY % 2 == 0;
                    }
                case SimpleConditionType.OddDays:
                    {
                        return GameStatePlayGame.CURRENT_DAY % 2 != 0;
                    }
                case SimpleConditionType.ValeMarketDays:
                    {
                        // Delegates to the world event system's market check.
                        return GameStatePlayGame.worldEventSystem.IsMarketEventActive();
                    }
                case SimpleConditionType.NpcHate:
                    {
                        // True as soon as any permanent sim's opinion is Hatred; with no permanent
                        // sims it is false. NpcLove below does the same for Love.
                        for (int i = 0; i < SimManager.PermanentSims.Count; i++)
                        {
                            if (SimManager.PermanentSims[i].Opinion.CurrentRating == FriendshipRating.Hatred)
                            {
                                return true;
                            }
                        }

                        return false;
                    }
                case SimpleConditionType.NpcLove:
                    {
                        for (int i = 0; i < SimManager.PermanentSims.Count; i++)
                        {
                            if (SimManager.PermanentSims[i].Opinion.CurrentRating == FriendshipRating.Love)
                            {
                                return true;
                            }
                        }

                        return false;
                    }
                case SimpleConditionType.LanternOff:
                    {
                        // Inverted: met while the lantern is off.
                        return !GameStatePlayGame.player.HasLanternOn();
                    }
                case SimpleConditionType.OnTheHour:
                    {
                        // True only while the minutes passed are from 0 up to but not including
                        // 1.4.
                        return GameStatePlayGame.GetMinutesPassed() >= 0 && GameStatePlayGame.GetMinutesPassed() < 1.4;
                    }
                case SimpleConditionType.OnFarm:
                    {
                        // Met only on map ID 0.
                        return GameStatePlayGame.GetCurrentMapID() == 0;
                    }
                case SimpleConditionType.IntelligenceUpT1:
                    {
                        // Every trait case passes true as the second argument; the enum names do
                        // not always match the trait, e.g. AgilityUpT1 checks Speed and ClumsyUpT1
                        // checks Accuracy.
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Intelligence, true);
                    }
                case SimpleConditionType.StrengthUpT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Strength, true);
                    }
                case SimpleConditionType.ToughnessUpT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Toughness, true);
                    }
                case SimpleConditionType.AgilityUpT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Speed, true);
                    }
                case SimpleConditionType.ConstUpT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Constitution, true);
                    }
                case SimpleConditionType.ClumsyUpT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Accuracy, true);
                    }
                case SimpleConditionType.Flatulence:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Flatulence, true);
                    }
                case SimpleConditionType.ScentT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Scent, true);
                    }
                case SimpleConditionType.IllusionT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Illusion, true);
                    }
                case SimpleConditionType.Any:
                    {
                        // Any is always met; Change also clamps below-range values to it.
                        return true;
                    }
                case SimpleConditionType.NotSpring:
                    {
                        // The Not cases are the exact negations of the season tests, so NotSpring
                        // holds in seasons 2, 3 and 4.
                        return season != 1;
                    }
                case SimpleConditionType.NotSummer:
                    {
                        return season != 2;
                    }
                case SimpleConditionType.NotAutumn:
                    {
                        return season != 3;
                    }
                case SimpleConditionType.NotWinter:
                    {
                        return season != 4;
                    }
                case SimpleConditionType.Night:
                    {
                        return GameStatePlayGame.IsNight();
                    }
                case SimpleConditionType.DawnOrDusk:
                    {
                        // Met at either dusk or dawn.
                        return GameStatePlayGame.IsDusk() || GameStatePlayGame.IsDawn();
                    }
                case SimpleConditionType.Daytime:
                    {
                        // Defined as the complement of IsNight, so it holds whenever that test is
                        // false.
                        return !GameStatePlayGame.IsNight();
                    }
                case SimpleConditionType.Foggy:
                    {
                        return GameStatePlayGame.Weather.Foggy;
                    }
                case SimpleConditionType.Windy:
                    {
                        return GameStatePlayGame.Weather.Windy;
                    }
                case SimpleConditionType.Sunny:
                // Hot shares the Sunny check, so both are met together.
                case SimpleConditionType.Hot:
                    {
                        return GameStatePlayGame.Weather.Sunny;
                    }
                case SimpleConditionType.Overcast:
                    {
                        return GameStatePlayGame.Weather.Overcast;
                    }
                case SimpleConditionType.Mild:
                    {
                        // Mild means none of these six flags is set; other flags such as
                        // StormOrBlizzard, Blizzard or Meteors are not considered.
                        return !GameStatePlayGame.Weather.Sunny &&
                            !GameStatePlayGame.Weather.Rainy &&
                            !GameStatePlayGame.Weather.Snowy &&
                            !GameStatePlayGame.Weather.Windy &&
                            !GameStatePlayGame.Weather.Foggy &&
                            !GameStatePlayGame.Weather.Overcast;
                    }
                case SimpleConditionType.DuringStorm:
                    {
                        return GameStatePlayGame.Weather.StormOrBlizzard;
                    }
                case SimpleConditionType.AnyWeatherButRain:
                    {
                        // Met in any weather where the rain flag is off, including snow or storms.
                        return !GameStatePlayGame.Weather.Rainy;
                    }
                case SimpleConditionType.EvergreenMoonbeam:
                    {
                        return GameStatePlayGame.Weather.EvergreenMoonbeam;
                    }
                case SimpleConditionType.EvergreenPollen:
                    {
                        return GameStatePlayGame.Weather.EvergreenPollen;
                    }
                case SimpleConditionType.NogBubbles:
                    {
                        return GameStatePlayGame.Weather.NogBubbles;
                    }
                case SimpleConditionType.Snow:
                    {
                        return GameStatePlayGame.Weather.Snowy;
                    }
                case SimpleConditionType.Blizzard:
                    {
                        return GameStatePlayGame.Weather.Blizzard;
                    }
                case SimpleConditionType.Married:
                    {
                        // A Partner value of -1 means no partner, so any other value counts as
                        // married.
                        return GameStatePlayGame.saveData.PlayerData.Partner != -1;
                    }
                case SimpleConditionType.SheepFertilisedForCrops:
                    {
                        // Without a growable this condition is never met; with one, the growable's
                        // fertiliser must be SHEEPPOOP.
                        if (growable != null)
                        {
                            return growable.FertiliseType == BottleContent.SHEEPPOOP;
                        }

                        return false;
                    }
                case SimpleConditionType.BlacksmithRep1:
                    {
                        // The rank cases are thresholds on the highest blacksmith shop rank: rank
                        // 7 satisfies BlacksmithRep1 through BlacksmithRep7 but not 8 to 10.
                        return GameStatePlayGame.saveData.GetShopRankHighestForType(ShopType.Blacksmith) >= 1;
                    }
                case SimpleConditionType.BlacksmithRep2:
                    {
                        return GameStatePlayGame.saveData.GetShopRankHighestForType(ShopType.Blacksmith) >= 2;
                    }
                case SimpleConditionType.BlacksmithRep3:
                    {
                        return GameStatePlayGame.saveData.GetShopRankHighestForType(ShopType.Blacksmith) >= 3;
                    }
                case SimpleConditionType.BlacksmithRep4:
                    {
                        return GameStatePlayGame.saveData.GetShopRankHighestForType(ShopType.Blacksmith) >= 4;
                    }
                case SimpleConditionType.BlacksmithRep5:
                    {
                        return GameStatePlayGame.saveData.GetShopRankHighestForType(ShopType.Blacksmith) >= 5;
                    }
                case SimpleConditionType.BlacksmithRep6:
                    {
                        return GameStatePlayGame.saveData.GetShopRankHighestForType(ShopType.Blacksmith) >= 6;
                    }
                case SimpleConditionType.BlacksmithRep7:
                    {
                        return GameStatePlayGame.saveData.GetShopRankHighestForType(ShopType.Blacksmith) >= 7;
                    }
                case SimpleConditionType.BlacksmithRep8:
                    {
                        return GameStatePlayGame.saveData.GetShopRankHighestForType(ShopType.Blacksmith) >= 8;
                    }
                case SimpleConditionType.BlacksmithRep9:
                    {
                        return GameStatePlayGame.saveData.GetShopRankHighestForType(ShopType.Blacksmith) >= 9;
                    }
                case SimpleConditionType.BlacksmithRep10:
                    {
                        return GameStatePlayGame.saveData.GetShopRankHighestForType(ShopType.Blacksmith) >= 10;
                    }
                case SimpleConditionType.BraveryT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Bravery, true);
                    }
                case SimpleConditionType.NegativeT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Negativity, true);
                    }
                case SimpleConditionType.CowardlyT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Cowardly, true);
                    }
                case SimpleConditionType.StenchT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Stench, true);
                    }
                case SimpleConditionType.BlessedT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Blessed, true);
                    }
                case SimpleConditionType.CursedT1:
                    {
                        return GameStatePlayGame.player.HasActiveTrait(ItemTrait.Cursed, true);
                    }
                case SimpleConditionType.Eclipse:
                    {
                        // The Eclipse and Bloodmoon cases ask the scripted event manager whether
                        // that event is currently active.
                        return ScriptedEventManager.IsScriptedEventActive(ScriptedEventType.Eclipse);
                    }
                case SimpleConditionType.Bloodmoon:
                    {
                        return ScriptedEventManager.IsScriptedEventActive(ScriptedEventType.BloodMoon);
                    }
                case SimpleConditionType.MasterExplore:
                    {
                        // The mastery cases check whether the player has completed the named skill
                        // tree.
                        return GameStatePlayGame.saveData.PlayerData.HasCompleted(SkillTreeType.EXPLORE);
                    }
                case SimpleConditionType.MasterGarden:
                    {
                        return GameStatePlayGame.saveData.PlayerData.HasCompleted(SkillTreeType.GARDEN);
                    }
                case SimpleConditionType.Jinx:
                    {
                        return GameStatePlayGame.saveData.PlayerData.offeringData.HasJinx();
                    }
                case SimpleConditionType.VoideWeather:
                    {
                        // VoideWeather is tied to the weather's Meteors flag.
                        return GameStatePlayGame.Weather.Meteors;
                    }
                case SimpleConditionType.RecipeRating:
                    {
                        // RecipeRating is never met by this check.
                        return false;
                    }
                default:
                    {
                        // Enum values with no case here are never met.
                        return false;
                    }
            }
        }

        internal override bool IsImplemented()
        {
            return true;
        }

        public override string ToString()
        {
            return type.ToString();
        }

        internal override void Change(int amount)
        {
            // Steps through enum values and clamps instead of wrapping: past the last value it
            // stays on the last, and below 0 it becomes Any. For example, stepping -2 from value 1
            // gives -1, so the type becomes Any. This assumes the values run from 0 to the enum's
            // count minus one.
            int newVal = amount + (int)type;
            int max = UtilityFunctions.GetEnumValues(typeof(SimpleConditionType)).Length;
            if (newVal >= max)
            {
                type = (SimpleConditionType)(max - 1);
            }
            else if (newVal < 0)
            {
                type = SimpleConditionType.Any;
            }
            else
            {
                type = (SimpleConditionType)newVal;
            }
        }

        internal override void SetValue(int newVal)
        {
            // Any integer is cast without a range check; an undefined value falls to the default
            // case and is never met.
            type = (SimpleConditionType)(newVal);
        }

        internal override bool HasTextForCondition()
        {
            // The text key is "Condition" followed by the enum name, the same scheme the follower
            // condition uses.
            return TextManager.DoesTextExist("Condition" + type);
        }

        internal override string GetTextForCondition()
        {
            // The key is checked before lookup so a missing entry yields the bare enum name.
            if (TextManager.DoesTextExist("Condition" + type))
            {
                return TextManager.GiveMeTextFromSingleLineGroup("Condition" + type, null, true);
            }
            else
            {
                return type.ToString();
            }
        }
    }
}
