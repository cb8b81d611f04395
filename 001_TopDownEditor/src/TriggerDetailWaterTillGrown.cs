/*
 * Marks a farm-watering task to run until the area is fully grown by setting WaterTillGrown; there
 * is no field to configure, and other task types throw a bare Exception.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerDetailWaterTillGrown : TriggerDetailBase
    {
        internal override void AdjustTask(NoticeboardTask task)
        {
            if (task is NoticeboardFarmWateringTask)
            {
                NoticeboardFarmWateringTask t = task as NoticeboardFarmWateringTask;
                t.WaterTillGrown = true;
            }
            else
            {
                throw new Exception();
            }
        }
        internal override string GetDisplayInfo()
        {
            return "Water farmarea till fully grown";
        }
    }
}
