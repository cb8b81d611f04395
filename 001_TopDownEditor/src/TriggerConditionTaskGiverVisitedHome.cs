namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverVisitedHome : TriggerConditionBase
    {
    }
}
