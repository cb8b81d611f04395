/*
 * Keeps a double debug setting within a min-max range, stepped by a tenth, one or ten times its
 * interval. It is rounded to a fixed number of places after each step or percentage write. The
 * percentage methods treat the value as a fraction of the span from 0 to 1.
 */
using System;

namespace MonoProtoFramework.Debug
{
    public class DoubleVariable : VariableBase
    {
        private double countervalue;
        private double minvalue;
        private double maxvalue;
        private double interval;
        private int rounding;

        public double Value
        {
            get { return countervalue; }
            set { countervalue = value; }
        }
        public double MinValue
        {
            get { return minvalue; }
        }
        public double MaxValue
        {
            get { return maxvalue; }
        }
        public double Interval
        {
            get { return interval; }
        }

        public DoubleVariable(double val, double min, double max, double inter, int rounding, string text)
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
            // e.g. value 3 in 0..12 gives 0.25. When max equals min, this double division gives
            // NaN or infinity rather than throwing.
            return (countervalue - minvalue) / (maxvalue - minvalue);
        }
        public override void SetPercent(double newpercent)
        {
            // e.g. 0.5 over 2..6 gives 4. The result is rounded but not clamped, so a fraction
            // above 1 lands above max.
            double newvalue = (maxvalue - minvalue) * newpercent + minvalue;
            RoundToNewValue(newvalue);
        }

        private void RoundToNewValue(double newvalue)
        {
            // Rounding after every step keeps binary error out of the value, e.g. 0.1 + 0.2 gives
            // 0.30000000000000004, which rounding 1 turns into 0.3. Math.Round on double accepts 0
            // to 15 digits and rounds half to even.
            Value = Math.Round(newvalue, rounding);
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

        public void Decrement(double amount)
        {
            // The clamp happens before rounding, e.g. 0.3 minus 1.0 with min 0 becomes 0.
            countervalue -= amount;

            //Clamp our value
            if (countervalue < minvalue)
                countervalue = minvalue;

            RoundToNewValue(countervalue);
        }

        public override void IncSmall(int valueindex = 0)
        {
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

        public void Increment(double amount)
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
