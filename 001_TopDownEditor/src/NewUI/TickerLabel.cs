using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
	/// <summary>
	/// Clips a label to its width and, while it or a linked element is selected, scrolls it
	/// leftward, with a second copy following one spacing behind to form a seamless loop.
	/// </summary>
	internal class TickerLabel : UIElementBase
	{
		private const int Spacing = 16;

		private UILabel label1;
		private UILabel label2;

		private float scroll;
		private float scrollVelocity;
		private bool centreIfShortEnough;
		private int? scrollAfterFrames;
		private int frames;

		public List<UIElementBase> ElementsToActivate;

		public UILabel Label { get { return label1; } }

		public Color? OverrideInnerColor
		{
			get { return label1.OverrideInnerColor; }

			set
			{
				label1.OverrideInnerColor = value;
				label2.OverrideInnerColor = value;
			}
		}

		public TickerLabel(UIElementBase parent, Rectangle offset, string text, bool centreIfShortEnough = true, TextStyleEnum style = TextStyleEnum.OutlineLeft, int? scrollAfterFrames = null, bool bold = false) : base(parent, offset)
		{
			this.centreIfShortEnough = centreIfShortEnough;
			ScissorChildren = true;
			label1 = new UILabel(this, text, new Point(0, 0), style: style, bold: bold);
			// The second copy starts at the first one's width plus the spacing, so the two read as
			// one continuous strip.
			label2 = new UILabel(this, text, new Point(label1.RenderedWidth + Spacing, 0), style: style, bold: bold);
			label2.Visible = false;
			this.scrollAfterFrames = scrollAfterFrames;
			ElementsToActivate = new List<UIElementBase>();
		}

		public void SetText(string text, bool resetScroll = true)
		{
			// Frames restart only when the text changes, so the scroll-after-frames delay counts
			// from the new text.
			if (text != label1.RawText)
			{
				label1.SetText(text);
				label2.SetText(text);
				label2.Visible = false;
				frames = 0;
			}

			if (resetScroll)
			{
				label1.Offset.X = label1.OriginalOffset.X;
				label2.Offset.X = label2.OriginalOffset.X;
				scroll = 0;
				scrollVelocity = 0;
				frames = 0;
			}
		}

		protected override void Update()
		{
			frames++;
			// Text that fits is centred and never scrolls, if centring is enabled.
			if (centreIfShortEnough && label1.RenderedWidth <= Offset.Width)
			{
				label1.TextHAlignment = UILabel.TextHAlignments.Center;
				label1.Align(Aligns.Middle);
				label2.Visible = false;
			}
			else
			{
				label1.TextHAlignment = UILabel.TextHAlignments.Left;
				label1.Align(Aligns.Left);
				var shouldScroll = false;
				foreach (var el in ElementsToActivate)
				{
					if (el.IsSelfOrParentSelected)
						shouldScroll = true;
				}

				if (shouldScroll || IsSelfOrParentSelected || (scrollAfterFrames != null && frames > scrollAfterFrames.Value))
				{
					if (label1.RenderedWidth > Offset.Width)
					{
						// Holds still for about the first second after the root opens.
						if (Root.Frames > 60) // 1 second
						{
							// Scrolling speeds up by 0.02 px each frame, up to 0.5 px per frame.
							// The starting value of 0.25 only delays the first movement, because
							// only negative speed is applied.
							scrollVelocity = Math.Max(-0.5f, scrollVelocity - 0.02f);
							scroll += Math.Min(0, scrollVelocity);
							label2.Visible = true;
						}
					}
				}
				else
				{
					scroll = 0;
					scrollVelocity = 0.25f;
					label2.Visible = false;
				}

				// The extra -1 shifts the text one pixel left.
				label1.Offset.X = Math.Min(0, (int)scroll) - 1;
				label2.Offset.X = label1.Offset.X + label1.RenderedWidth + Spacing;

				// When the second copy reaches the left edge, scroll jumps back by one text width
				// plus spacing, and the strip wraps without a visible jump.
				if (label2.Offset.X <= 0)
					scroll += label1.RenderedWidth + Spacing;
			}
		}
	}
}
