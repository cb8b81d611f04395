using System.Collections.Generic;

namespace TopDownEditor
{
    public partial class TriggerConditionWeather : TriggerConditionBase
    {
    }
}
