/*
 * Builds a box 32 pixels tall and of the given width, drawn as a stretched white nine-slice with
 * the text on a centred label.
 */
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;

namespace TopDownEditor.NewUI
{
	class TextInput : UIElementBase
	{
		UILabel label;
		public TextInput (UIElementBase parent, string text, Point location, int width) : base(parent, new Rectangle(location.X, location.Y, width, 32))
		{
			// The nine-slice takes the element's own size, so it fills the whole box.
			new UINineSlice (this, UINineSlice.Types.White, new Rectangle (Point.Zero, Offset.Size), UINineSlice.Modes.Stretch);

			label = new UILabel (this, text, new Point(0, 1), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Middle, int.MaxValue)
			{
				HAlign = HAligns.Center,
				VAlign = VAligns.Center,
			};
		}

		protected override void Update ()
		{
			
		}
	}
}
