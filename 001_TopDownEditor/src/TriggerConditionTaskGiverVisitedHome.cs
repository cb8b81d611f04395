namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverVisitedHome : TriggerConditionBase
    {
        /// <summary>
        /// Only the display text is here; IsConditionMet lives in another part of the partial
        /// class.
        /// </summary>
        internal override string GetDisplayInfo()
        {
            return "Requires task giver to have visited their home today";
        }
    }
}
