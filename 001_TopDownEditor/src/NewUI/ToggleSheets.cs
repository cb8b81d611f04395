/*
 * Keeps a list of nine-slice panels, each with an optional string tag, and shows one at a time.
 * AddSheet builds a hidden panel with an empty content element inside it and selects the first
 * panel added. Toggle steps through the panels in order. SetSheet, by index or by tag, shows the
 * chosen panel, hides the others and returns the chosen panel's first child. DontBounce makes
 * panels appear directly instead of with a zoom animation.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;

namespace TopDownEditor.NewUI
{
	class ToggleSheets : UIElementBase
	{
		Types type;
		List<UINineSlice> sheets;
		Dictionary<UINineSlice, string> sheetTags;
		int sheet;

		public enum Types { Side, Floating, Horizontal = Side, Vertical = Floating }

		public ToggleSheets(UIElementBase parent, Rectangle offset, Types type) : base(parent, new Rectangle(offset.X - 2, offset.Y, offset.Width, offset.Height), false)
		{
			this.type = type;
			// -1 means no sheet is selected yet, so the first Toggle lands on index 0.
			this.sheet = -1;
			sheets = new List<UINineSlice>();
			sheetTags = new Dictionary<UINineSlice, string>();
		}

		public bool DontBounce { get; set; }

		public void Bounce()
		{
			if (DontBounce)
				return;
			sheets[sheet].AnimateIn(AnimationTypes.Zoom, 2, 0.5f);
		}

		public void Toggle()
		{
			// Wraps after the last sheet; with three sheets, index 2 goes back to 0.
			sheet++;
			if (sheet >= sheets.Count)
				sheet = 0;

			SetSheet(sheet);
		}

		public UIElementBase SetSheet(string tag)
		{
			// With duplicate tags, the earliest-added sheet wins; null is returned when no tag
			// matches.
			for (int i = 0; i < sheets.Count; i ++)
				if (sheetTags[sheets[i]] == tag)
					return SetSheet(i);
			return null;
		}

		public UIElementBase GetSheet(int sheet)
		{
			return sheets[sheet].children[0];
		}

		public UIElementBase SetSheet(int sheet)
		{
			this.sheet = sheet;
			for (int i = 0; i < sheets.Count; i ++)
			{
				if (i == sheet)
				{
					if (DontBounce)
						sheets[i].Visible = true;
					else
						sheets[i].AnimateIn(AnimationTypes.Zoom, 2, 0.25f);
				}
				else
				{
					sheets[i].Visible = false;
				}
			}
			return GetSheet(sheet);
		}

		public UIElementBase AddSheet(int extraWidth = 0, string tag = null)
		{
			UINineSlice tabSheet = new UINineSlice(this, type == Types.Side ? UINineSlice.Types.ThinWindowLeftMargin : UINineSlice.Types.ThinWindowTopMargin,
				new Rectangle(0, 0, Offset.Size.X + extraWidth, Offset.Size.Y), UINineSliceBase.Modes.Static, false, ScrollBar.Styles.Inventory)
			{
				Padding = 8
			};
			tabSheet.Visible = false;
			this.sheets.Add(tabSheet);
			this.sheetTags.Add(tabSheet, tag);

			// The content is 23 pixels narrower than the control (plus extraWidth) and 16 pixels
			// shorter.
			UIEmpty content = new UIEmpty(tabSheet, new Rectangle(2, 0, Offset.Width - 23 + extraWidth, Offset.Height - 16));
			// Only the first sheet is selected automatically (-1 becomes 0); later sheets stay
			// hidden until chosen.
			if (sheets.Count == 1)
				Toggle();
			return content;
		}
	}
}
