/*
 * The base for data-configured conditions that decide whether a trigger applies. Each subclass
 * describes itself for display and answers IsConditionMet from game state, a region number and a
 * list of candidate character IDs. Subclasses that filter candidates remove IDs from that list in
 * place and return whether any remain. ComparisonCheck gives the numeric subclasses one shared
 * comparison.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// XmlSerializer reads and writes, through a base reference, only the subtypes listed here, so
    /// a new subclass needs its own XmlInclude.
    /// </summary>
    [XmlInclude(typeof(TriggerConditionSeason))]
    [XmlInclude(typeof(TriggerConditionDay))]
    [XmlInclude(typeof(TriggerConditionYear))]
    [XmlInclude(typeof(TriggerConditionDayFrequency))]
    [XmlInclude(typeof(TriggerConditionCalendarTasks))]
    [XmlInclude(typeof(TriggerConditionNoticeboardTasks))]
    [XmlInclude(typeof(TriggerConditionItemID))]
    [XmlInclude(typeof(TriggerConditionItemType))]
    [XmlInclude(typeof(TriggerConditionItemTypeUnfound))]
    [XmlInclude(typeof(TriggerConditionRelationship))]
    [XmlInclude(typeof(TriggerConditionWeather))]
    [XmlInclude(typeof(TriggerConditionRecentCompletedTasks))]
    [XmlInclude(typeof(TriggerConditionTaskGiverAgeRange))]
    [XmlInclude(typeof(TriggerConditionTaskGiver))]
    [XmlInclude(typeof(TriggerConditionTaskGiverRegion))]
    [XmlInclude(typeof(TriggerConditionTaskGiverShop))]
    [XmlInclude(typeof(TriggerConditionTaskGiverVisitedHome))]
    [XmlInclude(typeof(TriggerConditionTaskGiverFarmareas))]
    [XmlInclude(typeof(TriggerConditionTaskGiverHome))]
    [XmlInclude(typeof(TriggerConditionShopOwnership))]
    [XmlInclude(typeof(TriggerConditionItemTypeFound))]
    public abstract class TriggerConditionBase
    {
        internal abstract string GetDisplayInfo();
        internal abstract bool IsConditionMet(int region, List<int> charactersToFilter);
        /// <summary>
        /// currentValue is the left operand: Greater_Than with comparisonValue 3 and currentValue 5
        /// tests 5 &gt; 3 and returns true. Any other enum value returns false.
        /// </summary>
        internal static bool ComparisonCheck(ValueComparison comparison, int comparisonValue, int currentValue)
        {
            switch(comparison)
            {
                case ValueComparison.Equal_To:
                    return currentValue == comparisonValue;
                case ValueComparison.Greater_Than:
                    return currentValue > comparisonValue;
                case ValueComparison.Greater_Or_Equal_To:
                    return currentValue >= comparisonValue;
                case ValueComparison.Less_Than:
                    return currentValue < comparisonValue;
                case ValueComparison.Less_Or_Equal_To:
                    return currentValue <= comparisonValue;
                case ValueComparison.Not_Equal_To:
                    return currentValue != comparisonValue;
            }
            return false;
        }
    }
}
