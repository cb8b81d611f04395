namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverRegion : TriggerConditionBase
    {
        /// <summary>
        /// Only the display text is here; IsConditionMet lives in another part of the partial
        /// class.
        /// </summary>
        internal override string GetDisplayInfo()
        {
            return "Requires task giver to be in the current region";
        }
    }
}
