using System;
using System.Reflection;
using MonoProtoFramework.Debug;

namespace MonoProtoFramework
{
	/// <summary>
	/// Limits an int field to Min..Max in the data and balance editors, which edit it with a slider.
	/// Written as [Counter(min, max)] or [CounterAttribute(min, max)].
	/// </summary>
	public class CounterAttribute : Attribute
	{
		public int Min;
		public int Max;

		public CounterAttribute(int min, int max)
		{
			Min = min;
			Max = max;
		}

		/// <summary>
		/// A slider variable holding the field's current value on target, stepping by 1 within Min..Max.
		/// </summary>
		public IntVariable GetIntVariable(FieldInfo field, object target)
		{
			return new IntVariable((int)field.GetValue(target), Min, Max, 1, field.Name + ": {0}");
		}
	}

	/// <summary>
	/// Limits a float field to Min..Max in the data and balance editors.
	/// </summary>
	public class FloatCounterAttribute : Attribute
	{
		public float Min;
		public float Max;

		public FloatCounterAttribute(float min, float max)
		{
			Min = min;
			Max = max;
		}

		/// <summary>
		/// A slider variable holding the field's current value on target, stepping by 0.01 and shown to
		/// two decimals, within Min..Max.
		/// </summary>
		public FloatVariable GetFloatVariable(FieldInfo field, object target)
		{
			return new FloatVariable((float)field.GetValue(target), Min, Max, 0.01f, 2, field.Name + ": {0}");
		}
	}

	/// <summary>
	/// Limits a double field to Min..Max in the balance editors.
	/// </summary>
	public class DoubleCounterAttribute : Attribute
	{
		public double Min;
		public double Max;

		public DoubleCounterAttribute(double min, double max)
		{
			Min = min;
			Max = max;
		}
	}

	/// <summary>
	/// Tooltip text the data and balance editors show on a field's column or slider.
	/// </summary>
	public class TooltipAttribute : Attribute
	{
		public string Text;

		public TooltipAttribute(string text)
		{
			Text = text;
		}
	}

	/// <summary>
	/// Entries of this list field may be removed in the data editors.
	/// </summary>
	public class CanRemoveFromListAttribute : Attribute
	{
	}

	/// <summary>
	/// No entries may be added to this list field in the data editors.
	/// </summary>
	public class DataEditNoListAddAttribute : Attribute
	{
	}

	/// <summary>
	/// The class is edited through reflection of its fields.
	/// </summary>
	public class ReflectAttribute : Attribute
	{
	}

	/// <summary>
	/// This field is the entry's name in the data editors.
	/// </summary>
	public class NameAttribute : Attribute
	{
	}

	/// <summary>
	/// The field's value is linked to text tags: each format gets the value at {0}, as
	/// "SymptomName{0}" with "Cough" gives the tag "SymptomNameCough".
	/// </summary>
	public class LinkedTagAttribute : Attribute
	{
		public string[] TagFormats;

		public LinkedTagAttribute(params string[] tagFormats)
		{
			TagFormats = tagFormats;
		}
	}
}
