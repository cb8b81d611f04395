using System;

namespace TopDownEditor
{
    /// <summary>
    /// A detail for needing an item made from the item type given by other details
    /// </summary>
    public class TriggerDetailItemFromIngredients : TriggerDetailBase
    {
        /// <summary>
        /// Throws for every task type, so a trigger using this detail cannot create its task.
        /// </summary>
        internal override void AdjustTask(NoticeboardTask task)
        {
            throw new Exception();
        }

        internal override string GetDisplayInfo()
        {
            return "Player needs to find an item made from the item type specified in other details";
        }
    }
}
