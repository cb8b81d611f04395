/*
 * Holds a true/false debug setting behind the same stepping contract as the numeric variables, so
 * the menu edits it with the same keys. Every step, direction and min/max call flips it. It
 * reports 100 or 0 when read as a percentage.
 */
namespace MonoProtoFramework.Debug
{
    public class BoolVariable : VariableBase
    {
        private bool countervalue;
        public bool Value
        {
            get { return countervalue; }
            set { countervalue = value; }
        }

        public BoolVariable(bool defaultvalue, string text)
        {
            countervalue = defaultvalue;
            this.text = text;
        }

        /// <summary>
        /// Step size and direction are ignored. Every increment, decrement, SetToMax and SetToMin
        /// call toggles the value, so two calls in a row restore it.
        /// </summary>
        public override void DecSmall(int valueindex = 0)
        {
            countervalue = !countervalue;
        }
        public override void DecNormal(int valueindex = 0)
        {
            countervalue = !countervalue;
        }
        public override void DecLarge(int valueindex = 0)
        {
            countervalue = !countervalue;
        }

        public override void IncSmall(int valueindex = 0)
        {
            countervalue = !countervalue;
        }
        public override void IncNormal(int valueindex = 0)
        {
            countervalue = !countervalue;
        }
        public override void IncLarge(int valueindex = 0)
        {
            countervalue = !countervalue;
        }

        public override void SetToMax(int valueindex = 0)
        {
            countervalue = !countervalue;
        }
        public override void SetToMin(int valueindex = 0)
        {
            countervalue = !countervalue;
        }

        public override string GetStringToDraw()
        {
            return string.Format(text, countervalue);
        }

        /// <summary>
        /// Returns 100 for true and 0 for false. SetPercent below leaves the value unchanged
        /// whatever fraction it is given.
        /// </summary>
        public override double GetPercent()
        {
            return countervalue == true ? 100 : 0;
        }
        public override void SetPercent(double newpercent)
        { 
        }
    }
}
