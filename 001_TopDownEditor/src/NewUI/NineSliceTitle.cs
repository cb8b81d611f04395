/*
 * Draws a title row across the top of a nine-slice panel: a centred label over an underline made
 * of a stretched middle sprite between two edge sprites, with optional mirrored decorations at
 * both ends. The constructor builds these children once. Update then sizes the row from the
 * parent's width and padding and stretches the underline to span the two edge sprites.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
	internal class NineSliceTitle : UIElementBase
	{
		private UILabel labelTitle;
		private UISprite underline;
		private UISprite underlineLeft;
		private UISprite underlineRight;
		private UINineSlice nineSlice;

		public bool TruncateWithEllipsis { set { labelTitle.TruncateWithEllipsis = value; } }

		/// <summary>
		/// Height is fixed at 24. The starting width comes from the panel's original offset and is
		/// replaced on the first Update.
		/// </summary>
		public NineSliceTitle(UINineSlice parent, Point offset, string title, bool withSideDecorations)
			: base(parent, new Rectangle(offset.X, offset.Y, parent.OriginalOffset.Width, 24), false)
		{
			this.IgnoreParentChildOffset = false;
			this.IgnoreSizeAndPosition = true;

			this.nineSlice = parent;
			this.HAlign = HAligns.Left;

			this.underline = new UISprite(this, "UI/NineSlice", "Inventory_Properties_TitleUnderline", new Point(10, 16)) { HAlign = HAligns.Left, };
			// This is only a starting width. Update overwrites it with the gap between the two
			// edge sprites.
			this.underline.SetWidth(parent.Offset.Width - parent.Margin * 2 - 19);

			this.underlineLeft = new UISprite(this, "UI/NineSlice", "Inventory_Properties_TitleUnderlineEdge", new Point(8, 16)) { HAlign = HAligns.Left, };
			this.underlineRight = new UISprite(this, "UI/NineSlice", "Inventory_Properties_TitleUnderlineEdge", new Point(-8, 16)) { HAlign = HAligns.Right, };

			if (withSideDecorations)
			{
				new UISprite(this, "UI/NineSlice", "Inventory_Properties_TitleDecoration", new Point(0, 16)).Align(Aligns.TopLeft);
				new UISprite(this, "UI/NineSlice", "Inventory_Properties_TitleDecoration", new Point(0, 16)) { SpriteEffect = SpriteEffects.FlipHorizontally, HAlign = HAligns.Right }.Align(Aligns.TopRight);
			}

			this.labelTitle = new UILabel(this, title, new Rectangle(0, -2, this.Offset.Width, this.Offset.Height), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.Rustic)
			{
				HAlign = HAligns.Center,
				VAlign = VAligns.Top,
			};
		}
		protected override void Update()
		{
			Rectangle oldOffset = this.Offset;

			// Example: with Padding 8 and a parent width of 200, X becomes 8 / -2 = -4 and the
			// width becomes 200 - 8 = 192.
			this.Offset.X = nineSlice.Padding / -2;
			this.Offset.Width = this.Parent.Offset.Width - nineSlice.Padding;

			// The edge sprites are repositioned only when the row moved or resized, so the
			// right-aligned one follows the new width.
			if (this.Offset != oldOffset)
			{
				this.underlineLeft.UpdatePosition(true);
				this.underlineRight.UpdatePosition(true);
			}

			// This runs after the edge positions are settled, so the middle piece spans from the
			// left edge sprite to the right one.
			this.underline.SetWidth(this.underlineRight.Position.X - this.underlineLeft.Position.X);

			this.UpdatePosition(true);
		}
		public void SetText(string text)
		{
			this.labelTitle.SetText(text, false);
		}
	}
}
