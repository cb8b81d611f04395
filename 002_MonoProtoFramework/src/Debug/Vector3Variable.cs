/*
 * Keeps a three-component debug setting whose X, Y and Z are stepped separately by valueindex 0, 1
 * or 2, each clamped to its own bound. ValuesToSet of 3 lets the menu editor step through all
 * three. Steps are a tenth, one or ten times the interval on the chosen axis. The whole vector can
 * also be set from one fraction shared by every axis.
 */
using System;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Debug
{
    public class Vector3Variable : VariableBase
    {
        private Vector3 countervalue;
        private Vector3 minvalue;
        private Vector3 maxvalue;
        private Vector3 interval;
        private int rounding;

        public Vector3 Value
        {
            get { return countervalue; }
            set { countervalue = value; }
        }
        public Vector3 MinValue
        {
            get { return minvalue; }
        }
        public Vector3 MaxValue
        {
            get { return maxvalue; }
        }
        public Vector3 Interval
        {
            get { return interval; }
        }

        public Vector3Variable(Vector3 val, Vector3 min, Vector3 max, Vector3 inter, int rounding, string text)
        {
            // Three editing positions, so MenuVariable advances editingindex up to 2.
            ValuesToSet = 3;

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
            // e.g. 0.25 over (0,0,0)..(4,8,12) gives (1,2,3). The value is assigned without
            // clamping or rounding.
            Vector3 newvalue = (maxvalue - minvalue) * new Vector3((float)newpercent, (float)newpercent, (float)newpercent) + minvalue;
            Value = newvalue;
        }

        public override void DecSmall(int valueindex = 0)
        {
            // The small step is a tenth of the interval per axis, e.g. interval (1,1,5) gives 0.5
            // on Z.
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

        public void Decrement(Vector3 amount, int valueindex)
        {
            if (valueindex == 0)
            {
                // Fields are written directly, because Value returns a copy of the struct whose
                // parts cannot be assigned.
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
            else if (valueindex == 2)
            {
                // Z lowers by its own step and clamps to minvalue.Z, e.g. 0.3 minus 1 with min 0
                // becomes 0.
                countervalue.Z -= amount.Z;
                //Clamp our value
                if (countervalue.Z < minvalue.Z)
                    countervalue.Z = minvalue.Z;
            }
            else
            {
                throw new Exception("Only expecting 0 or 1 or 2 value index....");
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

        public void Increment(Vector3 amount, int valueindex)
        {
            // Only the chosen axis moves and is capped by its own max. Indexes outside 0 to 2
            // throw.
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
            else if (valueindex == 2)
            {
                countervalue.Z += amount.Z;
                //Clamp our value
                if (countervalue.Z > maxvalue.Z)
                    countervalue.Z = maxvalue.Z;
            }
            else
            {
                throw new Exception("Only expecting 0 or 1 value index....");
            }
        }

        public override void SetToMax(int valueindex = 0)
        {
            // Ignores valueindex and sets all three components.
            countervalue = maxvalue;
        }
        public override void SetToMin(int valueindex = 0)
        {
            countervalue = minvalue;
        }

        public override string GetStringToDraw()
        {
            // The format string gets the whole vector, so {0} shows all three parts as Vector3
            // formats them.
            return string.Format(text, countervalue);
        }
    }
}
