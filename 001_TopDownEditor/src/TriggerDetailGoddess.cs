/*
 * Sets which goddess a goddess-offering task targets.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class TriggerDetailGoddess : TriggerDetailBase
    {
        public Goddess Goddess;

        internal override string GetDisplayInfo()
        {
            return string.Format("Make an offering to {0}", Goddess);
        }

        /// <summary>
        /// Any task type other than a goddess offering throws.
        /// </summary>
        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardGoddessOfferingTask goddessOffering = task as NoticeboardGoddessOfferingTask;
            if (goddessOffering != null)
            {
                goddessOffering.Goddess = Goddess;
            }
            else
            {
                throw new Exception();
            }
        }
    }
}
