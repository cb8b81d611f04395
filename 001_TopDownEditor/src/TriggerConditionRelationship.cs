/*
 * Keeps only candidates whose current friendship rating compares to RelationshipLevel by
 * RelationshipComparison, judged on the enum's numeric values, and holds if any remain.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public class TriggerConditionRelationship : TriggerConditionBase
    {
        public FriendshipRating RelationshipLevel = FriendshipRating.Friendly;

        public ValueComparison RelationshipComparison;

        internal override string GetDisplayInfo()
        {
            return $"Requires task giver to have relationship {RelationshipComparison} {RelationshipLevel}";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            for (int i = 0; i < charactersToFilter.Count; i++)
            {
                if (!ComparisonCheck(RelationshipComparison, (int)RelationshipLevel, (int)SimManager.PermanentSimLookup[charactersToFilter[i]].Opinion.CurrentRating))
                {
                    charactersToFilter.RemoveAt(i);
                    // Steps back so the entry shifted into slot i by RemoveAt is still checked.
                    i--;
                }
            }
            // An empty list gives false.
            return charactersToFilter.Count > 0;
        }
    }
}
