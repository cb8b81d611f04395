/*
 * Keeps a float debug setting within a min-max range, stepped by a tenth, one or ten times its
 * interval. After each step or percentage write the value is rounded through decimal to a fixed
 * number of places. The display format string defaults to showing just the value.
 */
using System;

namespace MonoProtoFramework.Debug
{
    public class FloatVariable : VariableBase
    {
        private float countervalue;
        private float minvalue;
        private float maxvalue;
        private float interval;
        private int rounding;

        public float Value
        {
            get { return countervalue; }
            set { countervalue = value; }
        }
        public float MinValue
        {
            get { return minvalue; }
        }
        public float MaxValue
        {
            get { return maxvalue; }
        }
        public float Interval
        {
            get { return interval; }
        }

        public FloatVariable(float val, float min, float max, float inter, int rounding, string text = "{0}")
        {
            countervalue = val;
            minvalue = min;
            maxvalue = max;
            interval = inter;
            this.rounding = rounding;
            this.text = text;

        }

        public override double GetPercent()
        {
            // The float division gives NaN or infinity rather than throwing when max equals min.
            // The float result widens to double on return.
            return (countervalue - minvalue) / (maxvalue - minvalue);
        }
        public override void SetPercent(double newpercent)
        {
            // The multiply runs in double because newpercent is double. The float cast narrows the
            // result before it is widened again for rounding.
            float newvalue = (float)((maxvalue - minvalue) * newpercent + minvalue);
            RoundToNewValue(newvalue);
        }

        private void RoundToNewValue(double newvalue)
        {
            // Rounding through decimal works on the exact decimal form, e.g. 0.1f widens to
            // 0.100000001490116 and rounds to 0.10 at two places before the cast back to float. A
            // NaN or infinite input cannot convert to decimal and throws OverflowException.
            Value = (float)Math.Round((decimal)newvalue, rounding);
        }

        public override void DecSmall(int valueindex = 0)
        {
            Decrement(interval / 10);
        }

        public override void DecNormal(int valueindex = 0)
        {
            Decrement(interval);
        }

        public override void DecLarge(int valueindex = 0)
        {
            Decrement(interval * 10);
        }

        public void Decrement(float amount)
        {
            countervalue -= amount;

            //Clamp our value
            if (countervalue < minvalue)
                countervalue = minvalue;

            RoundToNewValue(countervalue);
        }

        public override void IncSmall(int valueindex = 0)
        {
            // With interval 0.5 the small step adds 0.05, e.g. 1.2 becomes 1.25 and is then
            // rounded to the configured places.
            Increment(interval / 10);
        }

        public override void IncNormal(int valueindex = 0)
        {
            Increment(interval);
        }

        public override void IncLarge(int valueindex = 0)
        {
            Increment(interval * 10);
        }

        public void Increment(float amount)
        {
            countervalue += amount;

            //Clamp our value
            if (countervalue > maxvalue)
                countervalue = maxvalue;

            RoundToNewValue(countervalue);
        }

        public override void SetToMax(int valueindex = 0)
        {
            countervalue = maxvalue;
        }
        public override void SetToMin(int valueindex = 0)
        {
            countervalue = minvalue;
        }

        public override string GetStringToDraw()
        {
            return string.Format(text, countervalue);
        }
    }
}
