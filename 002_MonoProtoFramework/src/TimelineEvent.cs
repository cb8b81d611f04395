/*
 * Base for timeline events: the timing is an IntVariable shown in the property window for editing,
 * and TriggerEvent is an empty virtual for subclasses to fill.
 */
using MonoProtoFramework.Debug;


namespace MonoProtoFramework
{
    public class TimelineEvent
    {
		public IntVariable timing;


		public TimelineEvent()
		{
		}

		public TimelineEvent(int time, int maxtime)
		{
			timing = new IntVariable(time, 0, maxtime, 1, "Timing {0}");
		}

		public virtual void TriggerEvent(object mission)
		{
		}

		public virtual void ShowEditableProperties(PropertyWindow propertywindow)
		{
			propertywindow.AddVariable(timing);
		}


    }
}
