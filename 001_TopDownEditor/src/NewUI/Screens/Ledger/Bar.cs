/*
 * Draws a horizontal meter 12 pixels high: a border slice, an optional dark backing slice for the
 * Standard background, and a coloured fill slice. The fill's width is recalculated from amount and
 * maxNumber whenever either one changes.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens.Ledger
{
	class Bar : UIElementBase
	{
		public enum Background { Standard, Black }
		public enum Color { Blue, Purple }

		ThreeSlice barSlice, backSlice;
		float amount, maxNumber;

		public Bar(UIElementBase parent, Microsoft.Xna.Framework.Point offset, Color color, float maxNumber, int width, Background background = Background.Standard) : base(parent, new Rectangle(offset.X, offset.Y, width, 12), false)
		{
			this.maxNumber = maxNumber;
			var frontSlice = new ThreeSlice(this, "UI/Ledger", background == Background.Standard ? "bar_border" : "bar_border_black", size: width);
			if (background == Background.Standard)
				backSlice = new ThreeSlice(this, "UI/Ledger", "bar_back", new Point(-3, 2)).Align(Aligns.MiddleLeft) as ThreeSlice;

			var name = "bar_blue";
			if (color == Color.Purple) name = "bar_purple";
			barSlice = new ThreeSlice(this, "UI/Ledger", name, new Point(3, 2));
			Set(0);
		}
		public void HideBar()
		{
			barSlice.Visible = false;
		}

		/// <summary>
		/// Passing newMaxAmount replaces the maximum before the bar is resized.
		/// </summary>
		public void Set(float amount, float? newMaxAmount = null)
		{
			if (newMaxAmount != null)
				maxNumber = newMaxAmount.Value;
			this.amount = amount;

			SetBarSize();
		}

		public void SetMax(float newMax)
		{
			this.maxNumber = newMax;
			SetBarSize();
		}

		private void SetBarSize()
		{
			// The fill width is interpolated from 5 to Width-6. With Width 100, amount 50 and max
			// 100, the fill is Lerp(5, 94, 0.5) = 49.5, truncated to 49. The back slice becomes
			// max(5, 94-49) = 45.
			var fill = (amount / maxNumber);
			barSlice.Offset.Width = (int)MathHelper.Lerp(5, Offset.Width - 6, fill);
			if (backSlice != null)
				backSlice.Offset.Width = System.Math.Max(5, Offset.Width - 6 - barSlice.Offset.Width);
		}
	}
}
