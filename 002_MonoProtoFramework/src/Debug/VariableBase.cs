/*
 * Common contract for editable debug values in the menu. It covers a format string for display,
 * small, normal and large steps up and down per component, jumps to the bounds, and reads and
 * writes as a percentage-style value.
 */
using System.Diagnostics;

namespace MonoProtoFramework.Debug
{
    public abstract class VariableBase
    {
        internal string text;
        public string Text
        { get { return text; } set { text = value; } }

        /// <summary>
        /// How many components MenuVariable lets the user step through with valueindex: 1 unless a
        /// subclass raises it.
        /// </summary>
        public int ValuesToSet = 1;

        public virtual string GetStringToDraw()
        {
            return "This should have been overriden...";
        }

        public abstract void DecSmall(int valueindex = 0);
        public abstract void DecNormal(int valueindex = 0);
        public abstract void DecLarge(int valueindex = 0);

        public abstract void IncSmall(int valueindex = 0);
        public abstract void IncNormal(int valueindex = 0);
        public abstract void IncLarge(int valueindex = 0);

        public abstract void SetToMax(int valueindex = 0);
        public abstract void SetToMin(int valueindex = 0);

        public abstract double GetPercent();
        public abstract void SetPercent(double newpercent);

    }
}
