using System;
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor
{
    public partial class TriggerConditionYear : TriggerConditionBase
    {
    }
}
