/*
 * Builds one 32-pixel-high row that spans the parent's width and shows a three-slice background
 * with the localized boon heading; rows stack 36 pixels apart by index.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens.GoddessOfferings
{
	class BoonJinx : UIElementBase
	{
		UILabel name;

		public BoonJinx(UIElementBase parent, int index) : base(parent, new Rectangle(0, index * 36, parent.Offset.Width, 32), false)
		{
			ThreeSlice boonBack = new ThreeSlice(this, "UI/ThreeSlice", "goddess_boon", Point.Zero, Offset.Width);

			name = (UILabel)new UILabel(boonBack, TextManager.Get("UI_GoddessOfferings_Boon"), new Point(16, 8), style: TextStyleEnum.cardDark);
		}
	}
}
