namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverRegion : TriggerConditionBase
    {
    }
}
