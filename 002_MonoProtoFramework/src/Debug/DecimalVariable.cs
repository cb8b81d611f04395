/*
 * Keeps a decimal debug setting between a minimum and a maximum. It steps by a tenth, one or ten
 * times its interval and rounds to a fixed number of places after each step or percentage write.
 * Percentage reads and writes map the value onto the min-max span as a fraction from 0 to 1.
 */
using System;

namespace MonoProtoFramework.Debug
{
    public class DecimalVariable : VariableBase
    {
        private decimal countervalue;
        private decimal minvalue;
        private decimal maxvalue;
        private decimal interval;
        private int rounding;

        public decimal Value
        {
            get { return countervalue; }
            set { countervalue = value; }
        }
        public decimal MinValue
        {
            get { return minvalue; }
        }
        public decimal MaxValue
        {
            get { return maxvalue; }
        }
        public decimal Interval
        {
            get { return interval; }
        }

        public DecimalVariable(decimal val, decimal min, decimal max, decimal inter, int rounding, string text)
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
            // Gives the fraction of the span covered, e.g. value 2.5 in 0..10 gives 0.25. When max
            // equals min, the decimal division throws DivideByZeroException.
            return (double)((countervalue - minvalue) / (maxvalue - minvalue));
        }
        public override void SetPercent(double newpercent)
        {
            // Maps the fraction back into the span and then rounds, e.g. 0.333 over 0..10 with
            // rounding 1 gives 3.33, then 3.3. A NaN or out-of-range double cannot convert to
            // decimal and throws OverflowException.
            decimal newvalue = (maxvalue - minvalue) * (decimal)newpercent + (decimal)minvalue;
            RoundToNewValue(newvalue);
        }

        private void RoundToNewValue(decimal newvalue)
        {
            // Math.Round on decimal rounds half to even and needs rounding between 0 and 28;
            // outside that range it throws ArgumentOutOfRangeException.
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

        public void Decrement(decimal amount)
        {
            // Only the lower bound is checked, because subtracting a positive step can only move
            // down, e.g. 2 minus 5 with min 0 becomes 0.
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

        public void Increment(decimal amount)
        {
            // IncLarge with interval 0.5 adds 5, so 8 becomes 13 and is clamped to a max of 10
            // before rounding.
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
