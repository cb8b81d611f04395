/*
 * Holds up to four pluggable rating conditions for one item, identified by UID, and counts how
 * many are set, how many currently hold, and how many numbered rating texts exist for the item.
 * The XmlInclude attributes on the base class let the XML serializer write and read the three
 * listed concrete condition types through the abstract-typed fields.
 */
using System;

namespace TopDownEditor
{
    [System.Xml.Serialization.XmlInclude(typeof(ItemRatingSimpleCondition))]
    [System.Xml.Serialization.XmlInclude(typeof(ItemRatingToolQuality))]
    [System.Xml.Serialization.XmlInclude(typeof(ItemRatingFollower))]
    public abstract class ItemRatingConditionBase
    {
        public abstract bool IsActive(Component_Growable growable = null);

        internal abstract bool IsImplemented();

        internal abstract void Change(int amount);

        internal abstract Type GetEnumToSet();

        internal abstract void SetValue(int newVal);

        internal abstract string GetTextForCondition();

        internal abstract bool HasTextForCondition();
    }

    public class ItemRatingConditions
    {
        public int UID;

        public ItemRatingConditionBase firstCondition;
        public ItemRatingConditionBase secondCondition;
        public ItemRatingConditionBase thirdCondition;
        public ItemRatingConditionBase fourthCondition;

        /// <summary>
        /// Null slots are skipped, so the result ranges from 0 to 4. The growable is passed
        /// straight to each condition's IsActive, which decides what a null growable means.
        /// </summary>
        public int GetActiveConditions(Component_Growable growable = null)
        {
            int v = 0;

            if (firstCondition != null)
            {
                if (firstCondition.IsActive(growable))
                    v++;
            }

            if (secondCondition != null)
            {
                if (secondCondition.IsActive(growable))
                    v++;
            }

            if (thirdCondition != null)
            {
                if (thirdCondition.IsActive(growable))
                    v++;
            }

            if (fourthCondition != null)
            {
                if (fourthCondition.IsActive(growable))
                    v++;
            }

            return v;
        }

        internal int GetConditionCount()
        {
            int v = 0;

            if (firstCondition != null)
            {
                v++;
            }

            if (secondCondition != null)
            {
                v++;
            }

            if (thirdCondition != null)
            {
                v++;
            }

            if (fourthCondition != null)
            {
                v++;
            }

            return v;
        }

        /// <summary>
        /// Probes only the text keys for ratings 1 through 4. For UID 7 it checks "Item7_Rating1"
        /// to "Item7_Rating4", so the result is 0 to 4 whatever number of conditions is set.
        /// </summary>
        internal int GetGossipCount()
        {
            int v = 0;

            for (int i = 1; i < 5; i++)
            {
                string text = string.Format("Item{0}_Rating{1}", UID, i);

                if (TextManager.DoesTextExist(text))
                    v++;
            }

            return v;
        }
    }
}
