using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// Filters candidates in place by age.
    /// </summary>
    public partial class TriggerConditionTaskGiverAgeRange : TriggerConditionBase
    {
    }
}
