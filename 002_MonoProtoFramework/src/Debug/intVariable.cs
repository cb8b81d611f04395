/*
 * Keeps an integer debug setting between a min and a max that, unlike the other numeric variables
 * here, can be changed after construction. Steps are a tenth, one or ten times the interval using
 * integer division. Values are clamped but not rounded. Percentage reads and writes map the value
 * onto the span as a fraction.
 */
namespace MonoProtoFramework.Debug
{
    public class IntVariable : VariableBase
    {
        private int countervalue;
        private int minvalue;
        private int maxvalue;
        private int interval;

        public int Value
        {
            get { return countervalue; }
            set { countervalue = value; }
        }
        public int MinValue
        {
            get { return minvalue; }
            set { minvalue = value; }
        }
        public int MaxValue
        {
            get { return maxvalue; }
            set { maxvalue = value; }
        }
        public int Interval
        {
            get { return interval; }
        }

        public IntVariable(int val, int min, int max, int inter = 1, string text = "{0}")
        {
            countervalue = val;
            minvalue = min;
            maxvalue = max;
            interval = inter;
            this.text = text;
        }

        /// <summary>
        /// The value as a volume from 0 to 1, e.g. 80 of 0..100 gives 0.8.
        /// </summary>
        public float GetAsVolume()
        {
            return (float)GetPercent();
        }

        public override double GetPercent()
        {
            // Casting to double first avoids integer division, e.g. 5 in 0..20 gives 0.25 rather
            // than 0. Equal min and max give NaN or infinity.
            return (double)(countervalue - minvalue) / (maxvalue - minvalue);
        }
        public override void SetPercent(double newpercent)
        {
            // The scaled span truncates toward zero, e.g. 0.555 over 0..100 gives 55. The result
            // is not clamped.
            int newvalue = (int)((maxvalue - minvalue) * newpercent) + (int)minvalue;
            Value = newvalue;
        }

        public override void DecSmall(int valueindex = 0)
        {
            // This uses integer division: with the default interval of 1 the small step is 0, so
            // the value does not change, while an interval of 25 gives 2.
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

        public void Decrement(int amount)
        {
            // Clamped only against the minimum, e.g. 3 minus 10 with min 0 becomes 0.
            countervalue -= amount;

            //Clamp our value
            if (countervalue < minvalue)
                countervalue = minvalue;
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

        public void Increment(int amount)
        {
            countervalue += amount;

            //Clamp our value
            if (countervalue > maxvalue)
                countervalue = maxvalue;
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
