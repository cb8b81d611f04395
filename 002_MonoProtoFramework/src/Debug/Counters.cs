/*
 * Six typed counters each pair a value with a composite format string, and GetStringToDraw fills
 * that string's {0} placeholder with the current value through string.Format to give a line of
 * debug text. Value can be read and replaced at any time. Text is fixed once the constructor has
 * run. The typed counters do not derive from CounterBase, so their GetStringToDraw methods are
 * plain methods, not overrides. CounterBase's virtual GetStringToDraw returns a fixed message of
 * its own.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Debug
{
    internal class CounterBase
    {
        /// <summary>
        /// Backs Text; nothing in CounterBase assigns it, so it stays null.
        /// </summary>
        private string text;
        public string Text { get { return text; } }
        public virtual string GetStringToDraw()
        {
            return "This should have been overriden...";
        }
    }


    /// <summary>
    /// Each typed counter below repeats this shape for its own value type: a mutable value, a
    /// format string and a formatter.
    /// </summary>
    internal class IntCounter
    {
        private int countervalue;
        /// <summary>
        /// Used as the format string, so it should contain {0} where the value goes.
        /// </summary>
        private string text;
        public int Value { get { return countervalue; } set { countervalue = value; } }
        public string Text { get { return text; } }

        /// <summary>
        /// text is kept as given, with no check for null or for placeholders.
        /// </summary>
        public IntCounter(int val, string text)
        {
            countervalue = val;
            this.text = text;
        }

        /// <summary>
        /// For example, text "Score: {0}" with value 7 gives "Score: 7". A text with no placeholder
        /// comes back unchanged, and a placeholder index of 1 or higher throws FormatException
        /// because only one argument is passed.
        /// </summary>
        public string GetStringToDraw()
        {
            return string.Format(text, countervalue);
        }
    }

    internal class DoubleCounter
    {
        private double countervalue;
        private string text;
        public double Value { get { return countervalue; } set { countervalue = value; } }
        public string Text { get { return text; } }


        public DoubleCounter(double val, string text)
        {
            countervalue = val;
            this.text = text;
        }

        public string GetStringToDraw()
        {
            // A format item such as "{0:F2}" rounds the double, so 3.14159 shows as "3.14".
            return string.Format(text, countervalue);
        }
    }

    internal class DecimalCounter
    {
        private decimal countervalue;
        private string text;
        public decimal Value { get { return countervalue; } set { countervalue = value; } }
        public string Text { get { return text; } }


        public DecimalCounter(decimal val, string text)
        {
            countervalue = val;
            this.text = text;
        }

        public string GetStringToDraw()
        {
            return string.Format(text, countervalue);
        }
    }


    internal class FloatCounter
    {
        private float countervalue;
        private string text;
        public float Value { get { return countervalue; } set { countervalue = value; } }
        public string Text { get { return text; } }


        public FloatCounter(float val, string text)
        {
            countervalue = val;
            this.text = text;
        }

        public string GetStringToDraw()
        {
            return string.Format(text, countervalue);
        }
    }

    internal class Vector2Counter
    {
        private Vector2 countervalue;
        private string text;
        public Vector2 Value { get { return countervalue; } set { countervalue = value; } }
        public string Text { get { return text; } }


        public Vector2Counter(Vector2 val, string text)
        {
            countervalue = val;
            this.text = text;
        }

        public string GetStringToDraw()
        {
            // The vector is formatted through its own ToString unless the format item gives it a
            // specifier.
            return string.Format(text, countervalue);
        }
    }

    internal class Vector3Counter
    {
        private Vector3 countervalue;
        private string text;
        public Vector3 Value { get { return countervalue; } set { countervalue = value; } }
        public string Text { get { return text; } }


        public Vector3Counter(Vector3 val, string text)
        {
            countervalue = val;
            this.text = text;
        }

        public string GetStringToDraw()
        {
            return string.Format(text, countervalue);
        }
    }
}
