namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverFarmareas : TriggerConditionBase
    {
    }
}
