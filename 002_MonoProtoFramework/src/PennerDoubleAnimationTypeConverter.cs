/*
 * Maps the names of the `Equations` values to and from strings, for code that goes through the
 * `TypeConverter` machinery. Reading looks for a value whose name equals the given text. Writing
 * turns an `Equations` value back into its name.
 */
using Microsoft.Xna.Framework;
using System;
using System.ComponentModel;
using static MonoProtoFramework.PennerDoubleAnimation;

namespace MonoProtoFramework
{
    public class PennerDoubleAnimationTypeConverter : TypeConverter
    {
        /// <summary>
        /// Only string input is accepted, so the converter can be used only to read values from
        /// text.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Reports only the `Enum` type as a target, although `ConvertTo` below always returns
            // a string.
            return destinationType == typeof(Enum);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // The text must match a value name exactly, including case; for example "Linear"
            // matches only a value named exactly that.
            foreach (Equations v in Enum.GetValues(typeof(Equations)))
                if (Enum.GetName(typeof(Equations), v) == value.ToString())
                    return v;
            // Text that names no value gives null rather than throwing.
            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value != null)
                return ((Equations)value).ToString();
            return null;
        }

    }
}
