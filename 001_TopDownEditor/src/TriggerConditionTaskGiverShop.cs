namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverShop : TriggerConditionBase
    {
    }
}
