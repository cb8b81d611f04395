/*
 * Keeps a two-component debug setting whose X and Y are stepped separately, chosen by valueindex 0
 * or 1, each clamped to its own min and max. Setting ValuesToSet to 2 lets the menu editor step
 * into both components. Steps are a tenth, one or ten times the interval on the chosen axis. The
 * whole vector can also be set from one fraction shared by both axes.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Debug
{
    /// <summary>
    /// Shows the current value in the debugger's variable windows.
    /// </summary>
    [DebuggerDisplay("{Value}")]
    public class Vector2Variable : VariableBase
    {
        private Vector2 countervalue;
        private Vector2 minvalue;
        private Vector2 maxvalue;
        private Vector2 interval;
        private int rounding;

        public Vector2 Value
        {
            get { return countervalue; }
            set { countervalue = value; }
        }
        public Vector2 MinValue
        {
            get { return minvalue; }
        }
        public Vector2 MaxValue
        {
            get { return maxvalue; }
        }
        public Vector2 Interval
        {
            get { return interval; }
        }

        public Vector2Variable(Vector2 val, Vector2 min, Vector2 max, Vector2 inter, int rounding, string text)
        {
            ValuesToSet = 2;

            countervalue = val;
            minvalue = min;
            maxvalue = max;
            interval = inter;
            this.rounding = rounding;
            this.text = text;
        }

        public override double GetPercent()
        {
            // Returns a fixed 1 whatever the current value.
            return 1;
        }
        public override void SetPercent(double newpercent)
        {
            // Applies the same fraction to each axis, e.g. 0.5 over (0,0)..(10,20) gives (5,10).
            // The result is assigned without clamping or rounding.
            Vector2 newvalue = (maxvalue - minvalue) * new Vector2((float)newpercent, (float)newpercent) + minvalue;
            Value = newvalue;
        }

        public override void DecSmall(int valueindex = 0)
        {
            // Only the chosen axis uses its part of the step, e.g. interval (1,2) makes the small
            // Y step 0.2.
            Decrement(interval / 10, valueindex);
        }

        public override void DecNormal(int valueindex = 0)
        {
            Decrement(interval, valueindex);
        }

        public override void DecLarge(int valueindex = 0)
        {
            Decrement(interval * 10, valueindex);
        }

        public void Decrement(Vector2 amount, int valueindex)
        {
            // Each axis is clamped only against its own bound, so X and Y stay independent. Any
            // index other than 0 or 1 throws.
            if (valueindex == 0)
            {
                // Writes go through the field, because Value returns a copy of the struct and its
                // X could not be assigned.
                countervalue.X -= amount.X;
                if (countervalue.X < minvalue.X)
                    countervalue.X = minvalue.X;
            }
            else if (valueindex == 1)
            {
                countervalue.Y -= amount.Y;
                //Clamp our value
                if (countervalue.Y < minvalue.Y)
                    countervalue.Y = minvalue.Y;
            }
            else
            {
                throw new Exception("Only expecting 0 or 1 value index....");
            }
        }

        public override void IncSmall(int valueindex = 0)
        {
            Increment(interval / 10, valueindex);
        }

        public override void IncNormal(int valueindex = 0)
        {
            Increment(interval, valueindex);
        }

        public override void IncLarge(int valueindex = 0)
        {
            Increment(interval * 10, valueindex);
        }

        public void Increment(Vector2 amount, int valueindex)
        {
            if (valueindex == 0)
            {
                countervalue.X += amount.X;
                if (countervalue.X > maxvalue.X)
                    countervalue.X = maxvalue.X;
            }
            else if (valueindex == 1)
            {
                countervalue.Y += amount.Y;
                //Clamp our value
                if (countervalue.Y > maxvalue.Y)
                    countervalue.Y = maxvalue.Y;
            }
            else
            {
                throw new Exception("Only expecting 0 or 1 value index....");
            }
        }

        public override void SetToMax(int valueindex = 0)
        {
            // Ignores valueindex and replaces both components at once.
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
