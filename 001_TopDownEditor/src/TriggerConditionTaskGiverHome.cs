namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverHome : TriggerConditionBase
    {
    }
}
