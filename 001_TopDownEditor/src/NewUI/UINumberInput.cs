/*
 * Provides a numeric input built from one rolling digit column per decimal digit of the maximum.
 * Each UIRoller holds a digit from 0 to 9 and animates a vertical strip of digit tiles toward it,
 * while UINumberInput reads the rollers most significant first to form the value. Mouse clicks,
 * the scroll wheel and directional scrolling change the hovered digit; a roller that wraps calls
 * back into Wrapped to carry into or borrow from the column on its left. Each Update clamps the
 * result to the min/max range, shakes and shows a warning label, then raises OnChange when the
 * value differs from the last one seen.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor.NewUI
{
	class UINumberInput : UIElementBase
	{
		/// <summary>
		/// Width is 17 pixels per digit, matching the divisor used in Update to map the mouse X to
		/// a column.
		/// </summary>
		public UINumberInput(UIElementBase parent, int x, int y, int minValue, int maxValue, bool wrapToNextColumn, bool wrapAround = true, Themes theme = Themes.Light, Color? fontColor = null, Color? fontHighlightColor = null, int defaultvalue = 0)
			: base(parent, new Rectangle(x, y, Digits(maxValue) * 17, 21), true)
		{
			this.wrapToNextColumn = wrapToNextColumn;
			this.minValue = minValue;
			this.maxValue = maxValue;
			ShowCursorForMouse = true;
			// For example, maxValue 250 gives 3 rollers and a value range of 000 to 999 before
			// clamping.
			int digits = Digits(maxValue);
			numbers = new UIRoller[digits];
			hoverDigit = digits - 1;
			for (int i = 1; i <= digits; i++)
			{
				UISprite back = new UISprite(this, "UI/NumberInput", Sprites[theme][0], new Point((i - 1) * 16, 0));
				numbers[i - 1] = new UIRoller(this, i - 1, 9, back, wrapAround, theme, fontColor, fontHighlightColor);
			}
			max = new UILabel(this, "", new Point(0, 16), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Error).Align(Aligns.Center) as UILabel;
			max.Visible = false;
			// lastValue is stored only after this Set, so the starting value does not raise
			// OnChange.
			Set(Math.Max(defaultvalue, minValue));
			BlockScrolling(Directions.Left, ScrollLeft, true);
			BlockScrolling(Directions.Right, ScrollRight, true);
			BlockScrolling(Directions.Up, ScrollUp, true);
			BlockScrolling(Directions.Down, ScrollDown, true);
			lastValue = Value();
		}
		/// <summary>
		/// Index 0 is the frame drawn behind each column and index 1 is the tile used for every
		/// digit on a roller's strip.
		/// </summary>
		static readonly Dictionary<Themes, string[]> Sprites = new Dictionary<Themes, string[]>()
		{
			{ Themes.Light, new string[] { "panel_back", "panel" } },
			{ Themes.GoldBlack, new string[] { "panel_back_gold", "panel_gold" } },
		};
		public enum Themes
		{
			Light, GoldBlack
		}
		/// <summary>
		/// floor(log10(250) + 1) = 3; a maxValue of 0 yields 1 through Math.Max.
		/// </summary>
		static int Digits(int maxValue)
		{
			return (int)Math.Max(1, Math.Floor(Math.Log10(maxValue) + 1));
		}
		UIRoller[] numbers;
		UILabel max;
		int hoverDigit;
		int minValue;
		int maxValue;
		int showMaxWarning;
		int showMinWarning;
		int lastValue;
		bool wrapToNextColumn;
		public int Digit(int digit)
		{
			return numbers[digit].Number;
		}
		/// <summary>
		/// Rollers are stored most significant first, so rollers 2, 0 and 7 give 200 + 0 + 7 = 207.
		/// </summary>
		public int Value()
		{
			int r = 0;
			int i = numbers.Length - 1;
			foreach (UIRoller roll in numbers)
			{
				int index = (int)Math.Pow(10, i);
				r += (roll.Number * index);
				i--;
			}
			return r;
		}
		/// <summary>
		/// Digits are gathered least significant first into the shared static list, then reversed
		/// so they line up with the rollers. With 3 rollers, 42 fills the list as [2, 4, 0], which
		/// reverses to [0, 4, 2]; a negative value leaves all zeros.
		/// </summary>
		public void Set(int value)
		{
			int count;
			for (int i = 0; i < numbers.Length; i++)
			{
				temp_listOfInts.Add(0);
			}
			count = 0;
			if (value == 0)
			{
				for (int i = 0; i < numbers.Length; i++)
				{
					numbers[i].Set(0);
				}
			}
			else
			{
				while (value > 0)
				{
					temp_listOfInts[count] = value % 10;
					value = value / 10;
					count++;
				}
			}
			temp_listOfInts.Reverse();
			for (int i = 0; i < temp_listOfInts.Count; i++)
			{
				numbers[i].Set(temp_listOfInts[i]);
			}
			// Clearing leaves the static list empty for the next call, since every instance shares
			// it.
			temp_listOfInts.Clear();
		}
		public event Action<int> OnChange;
		protected override void Update()
		{
			if (Manager.UsingMouse && MouseOver())
			{
				// Only the left button or an upward wheel increments; the right button or a
				// downward wheel decrements.
				hoverDigit = MathHelper.Clamp(MousePositionInside.X / 17, 0, numbers.Length - 1);
				if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.mouseInput.GetScrollWheelDifference() > 0)
				{
					numbers[hoverDigit].Increase();
				}
				if (BaseGame.mouseInput.MouseRightButtonJustPressed || BaseGame.mouseInput.GetScrollWheelDifference() < 0)
				{
					numbers[hoverDigit].Decrease();
				}
			}
			// Values above the range are replaced by the bound rather than rejected, with the
			// warning kept for 60 updates.
			if (Value() > maxValue)
			{
				Shake(1f, ShakeModes.Damped);
				Set(maxValue);
				showMaxWarning = 60;
			}
			if (Value() < minValue)
			{
				Shake(1f, ShakeModes.Damped);
				Set(minValue);
				showMinWarning = 60;
			}
			showMaxWarning = Math.Max(0, showMaxWarning - 1);
			showMinWarning = Math.Max(0, showMinWarning - 1);
			// If both warnings are active, the max text is set last and wins.
			if (showMinWarning > 0)
			{
				max.SetText(TextManager.Get("UI_Min"));
			}
			if (showMaxWarning > 0)
			{
				max.SetText(TextManager.Get("UI_Max"));
			}
			max.Visible = (showMinWarning > 0) || (showMaxWarning > 0);
			if (lastValue != Value())
			{
				if (OnChange != null)
				{
					OnChange(Value());
				}
				lastValue = Value();
			}
		}
		/// <summary>
		/// Carry or borrow goes to the column on the left without sound; if that roller wraps too,
		/// the call repeats, so adding 1 to the last digit of 199 gives 200. The leftmost column
		/// has nothing to carry into.
		/// </summary>
		void Wrapped(UIRoller roller, bool up)
		{
			if (!wrapToNextColumn)
			{
				return;
			}
			for (int i = 0; i < numbers.Length; i++)
			{
				if (up && numbers[i] == roller && i > 0)
				{
					numbers[i - 1].Increase(false);
					break;
				}
				if (!up && numbers[i] == roller && i > 0)
				{
					numbers[i - 1].Decrease(false);
					break;
				}
			}
		}
		/// <summary>
		/// At the first or last column, horizontal scrolling is handed on to Root instead of being
		/// consumed.
		/// </summary>
		void ScrollLeft()
		{
			if (hoverDigit > 0)
			{
				hoverDigit--;
			}
			else
			{
				Root.Scroll(new Point(-1, 0));
			}
		}
		void ScrollRight()
		{
			if (hoverDigit < numbers.Length - 1)
			{
				hoverDigit++;
			}
			else
			{
				Root.Scroll(new Point(1, 0));
			}
		}
		void ScrollUp()
		{
			numbers[hoverDigit].Increase();
		}
		void ScrollDown()
		{
			numbers[hoverDigit].Decrease();
		}
		static List<int> temp_listOfInts = new List<int>();
		class UIRoller : UIElementBase
		{
			public UIRoller(UINumberInput parent, int digit, int values, UIElementBase backSprite, bool wrapAround, Themes theme, Color? fontColor = null, Color? fontHighlightColor = null) : base(parent, new Rectangle(digit * 16 + 2, 2, 15, 17), false)
			{
				this.digit = digit;
				this.values = values;
				this.backSprite = backSprite;
				this.wrapAround = wrapAround;
				ScissorChildren = true;
				numberInput = parent;
				// Holds the strip; its Y offset in Update slides the tiles under this scissored
				// 15x17 window.
				empty = new UIEmpty(this, new Rectangle(0, 0, digit * 15, 19));
				labels = new UILabel[values + 3];
				backs = new UISprite[values + 3];
				for (int i = 0; i <= values; i++)
				{
					backs[i] = new UISprite(empty, "UI/NumberInput", Sprites[theme][1], new Point(0, i * 19));
					labels[i] = new UILabel(backs[i], StringCache.Get(i), new Point(6, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top);
				}
				// Extra tiles above 0 showing 9 and below 9 showing 0 let a wrap keep scrolling in
				// the same direction before jumping back.
				backs[values + 1] = new UISprite(empty, "UI/NumberInput", Sprites[theme][1], new Point(0, - 19));
				labels[values + 1] = new UILabel(backs[values + 1], StringCache.Get(values), new Point(6, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top);
				backs[values + 2] = new UISprite(empty, "UI/NumberInput", Sprites[theme][1], new Point(0, (values + 1) * 19));
				labels[values + 2] = new UILabel(backs[values + 2], "0", new Point(6, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top);
				this.fontColor = fontColor.HasValue ? fontColor.Value : Color.White;
				this.fontHighlightColor = fontHighlightColor.HasValue ? fontHighlightColor.Value : Color.HotPink;
			}
			UINumberInput numberInput;
			UIEmpty empty;
			UILabel[] labels;
			UISprite[] backs;
			UIElementBase backSprite;
			Color fontColor;
			Color fontHighlightColor;
			float offset;

			int digit;
			int number;
			public int Number
			{
				get { return number % 10; }
			}
			int values;
			bool wrapAround;

			protected override void Update()
			{
				// Eases 25% of the remaining distance per update toward the target digit.
				offset += (number - offset) * 0.25f;
				empty.Offset.Y = (int)Math.Round(offset * -19);
				this.IgnoreSizeAndPosition = true;
				empty.ScissorChildren = false;
				bool highlight = (Manager.UsingMouse && Parent.MouseOver()) || (!Manager.UsingMouse && IsSelfOrParentSelected);
				for (int i = 0; i < labels.Length; i++)
				{
					labels[i].OverrideInnerColor = highlight && numberInput.hoverDigit == digit ? fontHighlightColor : fontColor;
				}
				// Only the hovered column is lifted 1 pixel and recoloured, together with its
				// frame sprite.
				int lift = highlight && numberInput.hoverDigit == digit ? -1 : 0;
				Offset.Y = OriginalOffset.Y + lift;
				backSprite.Offset.Y = backSprite.OriginalOffset.Y + lift;
			}
			public void Set(int value)
			{
				value = MathHelper.Clamp(value, 0, 9);
				this.number = value;
			}
			public void Increase(bool sound = true)
			{
				if (!Visible || Disabled != DisabledValues.Enabled)
				{
					return;
				}
				if (!wrapAround && number >= values)
				{
					return;
				}
				number++;
				if (number > values)
				{
					// Shifting offset by the same amount keeps the animation continuous: going
					// from 9 to 0 moves offset from about 9 to about -1, which shows the extra 9
					// tile above 0 and then eases down to 0.
					number -= values + 1;
					offset -= values + 1;
					numberInput.Wrapped(this, true);
				}
				if (sound)
				{
					SoundManager.Play("UI_Slider_Tick", 1f, 0.25f);
				}
			}
			public void Decrease(bool sound = true)
			{
				if (!Visible || Disabled != DisabledValues.Enabled)
				{
					return;
				}
				if (!wrapAround && number == 0)
				{
					return;
				}
				number--;
				if (number < 0)
				{
					number += values + 1;
					offset += values + 1;
					numberInput.Wrapped(this, false);
				}
				if (sound)
				{
					SoundManager.Play("UI_Slider_Tick", 1f, 0f);
				}
			}
		}
	}
}
