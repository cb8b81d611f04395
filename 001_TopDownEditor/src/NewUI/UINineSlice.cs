/*
 * Defines the panel skins: each Types value names a sprite in the UI/NineSlice group and picks one
 * of eight static tables that locate the nine pieces on that sprite, plus the margin, scissor
 * shrink, padding and border mode that suit it. The static constructor fills the tables once.
 * SetType chooses a table and settings, adds type-specific decorations, re-applies any pointer,
 * then refreshes the panel. Scrolling panels get a ScrollBar placed beside them in the same
 * parent, and AddScrollBar and Update keep its style, notch size and alignment in step with the
 * panel.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
	internal class UINineSlice : UINineSliceBase
	{
		#region ENUM

		/// <summary>
		/// Each value's name is also its sprite frame name, because the static constructor maps
		/// every value to its ToString. Renaming a value therefore needs a matching sprite.
		/// </summary>
		public enum Types
		{
			LightGreen_Decorated,
			White,
			PopUp,
			Inventory,
			Inventory_Wooden,
			Inventory_Properties,
			Recipe_Apothecary,
			Banner,

			BlackCounter,
			TextBacking,
			TextInput,
			FailBorder,

			PortraitFrame,
			DiaryLeft,
			DiaryRight,

			Paper_Diary,
			Paper_DiaryFlip,
			Paper_InnerBorder,
			Paper_PopOut,
			Paper_Central,
			Paper_NewItem,
			Paper_Reward,
			Paper_SideScroll,
			Paper_Potts,
			Paper_ToolLevelUp,
			Paper_Recipe,
			Proverb,
			Paper_NewCharacter,
			Paper_LoadSave,
			Paper_Border_Light,

			StoneSlot,
			Ledger_Hire_Panel,
			Ledger_Hire_Paper,

			// Buttons
			Button_Neutral,
			Button_Hover,
			Button_Press,

			Monument,

			// Notice Board
			NoticeBoard,
			NoticeBoard_Paper_A,
			NoticeBoard_Paper_B,
			NoticeBoard_Paper_C,
			NoticeBoard_Paper_D,
			NoticeBoard_Paper_E,
			NoticeBoard_Paper_F,
			NoticeBoard_Paper_G,
			NoticeBoard_Paper_H,
			NoticeBoard_Paper_I,
			Tinker_Description,
			NoticeBoard_Paper_Event,

			// Mailbox
			Mailbox,
			Letter_Small,
			Letter_Big,

			Dialogue_Square,
			Dialogue_Square_Green,
			Dialogue_Square_Blue,
			Dialogue_Square_Orange,

			TextBox,

			Bag_Back,

			Paper_Decorated,

			Message_Generic,
			Message_Seasonal,
			Message_Spring,
			Message_Summer,
			Message_Autumn,
			Message_Winter,

			MiniGame_Bronze,
			MiniGame_Silver,
			MiniGame_Gold,

			Shadow,
			Shadow_Small,

			Invisible,

			Help_Bubble,

			Paper,
			Paper_LargeRecipe,
			Paper_LargeHolidayRecipe,
			Page,
			Row,
			GridEntryBack1,
			GridEntryBack2,
			GridEntryBack3,
			ThinWindowLeftMargin,
			ThinWindowTopMargin,
		}

		#endregion ENUM

		private const string SpriteGroup = "UI/NineSlice";

		/// <summary>
		/// This is remembered so that SetType can attach the matching pointer sprite again after a
		/// type change.
		/// </summary>
		private bool hasPointer;
		private Directions pointerDirection;
		protected override string ImageName
		{
			get { return (string)imageNames[(Types)TypeId]; }
		}
		private ScrollBar.Styles scrollBarStyle;

		/// <summary>
		/// Filled once with every Types value. ImageName looks up the current TypeId here.
		/// </summary>
		private static Dictionary<Types, string> imageNames;
		/// <summary>
		/// Each table holds nine source rectangles indexed by the Parts value. The number in the
		/// name is the corner size in pixels. Edges are 1- or 2-pixel strips, except in the repeat
		/// table, whose edges and centre are 64 pixels long.
		/// </summary>
		private static Rectangle[] source16full_withBorder;
		private static Rectangle[] source16symmetrical;
		private static Rectangle[] source10symmetrical;
		private static Rectangle[] source32symmetrical;
		private static Rectangle[] source48full_withBorder;
		private static Rectangle[] source32_64full_repeat;
		private static Rectangle[] source32full_stretch;
		private static Rectangle[] source64full_stretch;

		static UINineSlice()
		{
			imageNames = new Dictionary<Types, string>();
			foreach (Types type in Enum.GetValues(typeof(Types)))
			{
				imageNames.Add(type, type.ToString());
			}

			source10symmetrical = new Rectangle[9];
			source16symmetrical = new Rectangle[9];
			source32symmetrical = new Rectangle[9];
			source48full_withBorder = new Rectangle[9];
			source16full_withBorder = new Rectangle[9];
			source32_64full_repeat = new Rectangle[9];
			source64full_stretch = new Rectangle[9];
			source32full_stretch = new Rectangle[9];

			// Corners take the full corner size, edges take a thin strip between corners, and the
			// centre is where the strips cross. Example for the 32 stretch table: TopLeft is
			// (0,0,31,31), Top starts at x 31 and is 2 wide, and TopRight starts at 31 + 2 = 33.
			foreach (Parts part in Enum.GetValues(typeof(Parts)))
			{
				int index = (int)part;
				switch (part)
				{
					case Parts.TopLeft:
						source16full_withBorder[index] = new Rectangle(0, 0, 16, 16);
						source16symmetrical[index] = new Rectangle(0, 0, 16, 16);
						source32symmetrical[index] = new Rectangle(0, 0, 32, 32);
						source10symmetrical[index] = new Rectangle(0, 0, 10, 10);
						source48full_withBorder[index] = new Rectangle(0, 0, 48, 48);
						source32_64full_repeat[index] = new Rectangle(0, 0, 32, 32);
						source32full_stretch[index] = new Rectangle(0, 0, 31, 31);
						source64full_stretch[index] = new Rectangle(0, 0, 63, 63);
						break;
					case Parts.Top:
						source16full_withBorder[index] = new Rectangle(16, 0, 1, 16);
						source16symmetrical[index] = new Rectangle(16, 0, 1, 16);
						source32symmetrical[index] = new Rectangle(32, 0, 1, 32);
						source10symmetrical[index] = new Rectangle(10, 0, 1, 10);
						source48full_withBorder[index] = new Rectangle(48, 0, 1, 48);
						// The repeat table uses 32-pixel corners and 64-pixel edges, so TopRight
						// begins at 32 + 64 = 96.
						source32_64full_repeat[index] = new Rectangle(32, 0, 64, 32);
						source32full_stretch[index] = new Rectangle(31, 0, 2, 31);
						source64full_stretch[index] = new Rectangle(63, 0, 2, 63);
						break;
					case Parts.TopRight:
						source16full_withBorder[index] = new Rectangle(17, 0, 16, 16);
						// The symmetrical tables describe only one corner and two edges. The
						// right, bottom and bottom-right pieces reuse the top-left coordinates
						// with the width, the height or both negated.
						source16symmetrical[index] = new Rectangle(0, 0, -16, 16);
						source32symmetrical[index] = new Rectangle(0, 0, -32, 32);
						source10symmetrical[index] = new Rectangle(0, 0, -10, 10);
						source48full_withBorder[index] = new Rectangle(49, 0, 48, 48);
						source32_64full_repeat[index] = new Rectangle(96, 0, 32, 32);
						source32full_stretch[index] = new Rectangle(33, 0, 31, 31);
						source64full_stretch[index] = new Rectangle(65, 0, 63, 63);
						break;
					case Parts.Left:
						source16full_withBorder[index] = new Rectangle(0, 16, 16, 1);
						source16symmetrical[index] = new Rectangle(0, 16, 16, 1);
						source32symmetrical[index] = new Rectangle(0, 32, 32, 1);
						source10symmetrical[index] = new Rectangle(0, 10, 10, 1);
						source48full_withBorder[index] = new Rectangle(0, 48, 48, 1);
						source32_64full_repeat[index] = new Rectangle(0, 32, 32, 64);
						source32full_stretch[index] = new Rectangle(0, 31, 31, 2);
						source64full_stretch[index] = new Rectangle(0, 63, 63, 2);
						break;
					case Parts.Center:
						source16full_withBorder[index] = new Rectangle(16, 16, 1, 1);
						source16symmetrical[index] = new Rectangle(16, 16, 1, 1);
						source32symmetrical[index] = new Rectangle(32, 32, 1, 1);
						source10symmetrical[index] = new Rectangle(10, 10, 1, 1);
						source48full_withBorder[index] = new Rectangle(48, 48, 1, 1);
						source32_64full_repeat[index] = new Rectangle(32, 32, 64, 64);
						source32full_stretch[index] = new Rectangle(31, 31, 2, 2);
						source64full_stretch[index] = new Rectangle(63, 63, 2, 2);
						break;
					case Parts.Right:
						source16full_withBorder[index] = new Rectangle(17, 16, 16, 1);
						source16symmetrical[index] = new Rectangle(0, 16, -16, 1);
						source32symmetrical[index] = new Rectangle(0, 32, -32, 1);
						source10symmetrical[index] = new Rectangle(0, 10, -10, 1);
						source48full_withBorder[index] = new Rectangle(49, 48, 48, 1);
						source32_64full_repeat[index] = new Rectangle(96, 32, 32, 64);
						source32full_stretch[index] = new Rectangle(33, 31, 31, 2);
						source64full_stretch[index] = new Rectangle(65, 63, 63, 2);
						break;
					case Parts.BottomLeft:
						source16full_withBorder[index] = new Rectangle(0, 17, 16, 16);
						source16symmetrical[index] = new Rectangle(0, 0, 16, -16);
						source32symmetrical[index] = new Rectangle(0, 0, 32, -32);
						source10symmetrical[index] = new Rectangle(0, 0, 10, -10);
						source48full_withBorder[index] = new Rectangle(0, 49, 48, 48);
						source32_64full_repeat[index] = new Rectangle(0, 96, 32, 32);
						source32full_stretch[index] = new Rectangle(0, 33, 31, 31);
						source64full_stretch[index] = new Rectangle(0, 65, 63, 63);
						break;
					case Parts.Bottom:
						source16full_withBorder[index] = new Rectangle(16, 17, 1, 16);
						source16symmetrical[index] = new Rectangle(16, 0, 1, -16);
						source32symmetrical[index] = new Rectangle(32, 0, 1, -32);
						source10symmetrical[index] = new Rectangle(10, 0, 1, -10);
						source48full_withBorder[index] = new Rectangle(48, 49, 1, 48);
						source32_64full_repeat[index] = new Rectangle(32, 96, 64, 32);
						source32full_stretch[index] = new Rectangle(31, 33, 2, 31);
						source64full_stretch[index] = new Rectangle(63, 65, 2, 63);
						break;
					case Parts.BottomRight:
						source16full_withBorder[index] = new Rectangle(17, 17, 16, 16);
						source16symmetrical[index] = new Rectangle(0, 0, -16, -16);
						source32symmetrical[index] = new Rectangle(0, 0, -32, -32);
						source10symmetrical[index] = new Rectangle(0, 0, -10, -10);
						source48full_withBorder[index] = new Rectangle(49, 49, 48, 48);
						source32_64full_repeat[index] = new Rectangle(96, 96, 32, 32);
						source32full_stretch[index] = new Rectangle(33, 33, 31, 31);
						source64full_stretch[index] = new Rectangle(65, 65, 63, 63);
						break;
				}
			}

			// Bordered sheets are offset by one pixel
			for (int i = 0; i < source16full_withBorder.Length; i++)
			{
				// Example: the 16 bordered TopRight (17,0,16,16) becomes (18,1,16,16). Sizes are
				// unchanged.
				source16full_withBorder[i].Location += new Point(1);
			}
			for (int i = 0; i < source48full_withBorder.Length; i++)
			{
				source48full_withBorder[i].Location += new Point(1);
			}
		}

		public UINineSlice(UIElementBase parent, Types type, Modes mode = Modes.Simple, bool noPadding = false, ScrollBar.Styles scrollBar = TopDownEditor.NewUI.ScrollBar.Styles.Inventory)
			: base(parent, mode, noPadding)
		{
			// SetType must run before AddScrollBar, because AddScrollBar reads the scroll bar
			// style that SetType stores.
			this.SetType(type, scrollBar);
			// Scrolling panels have their bar from the start, so callers can set it up at once.
			if (mode == Modes.Scrolling) this.AddScrollBar();
		}
		public UINineSlice(UIElementBase parent, Types type, Rectangle rect, Modes mode = Modes.Simple, bool noPadding = false, ScrollBar.Styles scrollBar = TopDownEditor.NewUI.ScrollBar.Styles.Inventory)
			: base(parent, rect, mode, noPadding)
		{
			this.SetType(type, scrollBar);
			// Scrolling panels have their bar from the start, so callers can set it up at once.
			if (mode == Modes.Scrolling) this.AddScrollBar();
		}

		/// <summary>
		/// The pointer request is recorded even when the type has no pointer sprite. The frame is
		/// then chosen by type: Button_Neutral and Button_Hover both use the neutral frame, and all
		/// four dialogue squares share one frame. The panel is returned so calls can be chained.
		/// </summary>
		public UINineSlice SetPointer(Directions direction)
		{
			this.pointerDirection = direction;
			this.hasPointer = true;

			switch ((Types)this.TypeId)
			{
				case Types.Button_Neutral:
				case Types.Button_Hover:
					this.SetPointer(SpriteSheets.GetSpriteFrame(SpriteGroup, "Button_Neutral_Pointer"), direction);
					break;
				case Types.Button_Press:
					this.SetPointer(SpriteSheets.GetSpriteFrame(SpriteGroup, "Button_Press_Pointer"), direction);
					break;
				case Types.Dialogue_Square:
				case Types.Dialogue_Square_Green:
				case Types.Dialogue_Square_Blue:
				case Types.Dialogue_Square_Orange:
					this.SetPointer(SpriteSheets.GetSpriteFrame(SpriteGroup, "Dialogue_Square_Pointer"), direction);
					break;
				default:
					// hasPointer stays true here, so each later SetType calls back in and shows
					// this banner again for a type without a pointer.
					BaseGame.AddBanner(string.Format("{0} does not have a pointer", (Types)this.TypeId));
					break;
			}

			// This refreshes the panel so the new pointer takes effect at once.
			this.Update();

			return this;
		}

		protected override void AddScrollBar()
		{
			// The bar is a child of this panel's parent, not of the panel itself. It is placed at
			// the panel's Y with the panel's height and copies the panel's alignment so it lines
			// up beside it.
			this.ScrollBar = new ScrollBar(this.Parent, new Point(0, this.Offset.Y), this.Offset.Height, this, this.ScrollNotchSize, this.scrollBarStyle)
			{
				HAlign = this.HAlign,
				VAlign = this.VAlign,
				InvertVertical = true,
			};
		}
		/// <summary>
		/// This overload always passes the Inventory scroll bar style.
		/// </summary>
		public override void SetType(int typeEnum)
		{
			this.SetType((Types)typeEnum);
		}
		public void SetType(Types type, ScrollBar.Styles scrollBar = TopDownEditor.NewUI.ScrollBar.Styles.Inventory)
		{
			// Setting the current type again does nothing, even when a different scroll bar style
			// is given.
			if (this.TypeId == (int)type) return;
			this.TypeId = (int)type;
			this.scrollBarStyle = scrollBar;

			//Default stuff
			switch (type)
			{
				// Each branch sets only some settings. Any it leaves out, such as Padding in most
				// branches or ScissorShrink and Margin for Paper_InnerBorder and the text types,
				// keeps the value it had before.
				case Types.Invisible:
					// Invisible clears the source table and zeroes the spacing. BorderLengthMode
					// and ScissorShrink keep whatever the previous type left.
					this.Source = null;
					this.Padding = 0;
					this.Margin = 0;
					break;
				case Types.Inventory_Wooden:
				case Types.Mailbox:
				case Types.Monument:
				case Types.NoticeBoard:
				case Types.Letter_Big:
				case Types.Letter_Small:
					// Hardmode is chosen only for the types that use the 32/64 repeat table.
					this.BorderLengthMode = BorderLengthModes.Hardmode;
					this.Source = source32_64full_repeat;
					this.ScissorShrink = new Point(3);
					this.Margin = 5;
					break;
				case Types.Paper_Potts:
				case Types.Paper_Reward:
				case Types.Paper_SideScroll:
				case Types.Paper_NewItem:
				case Types.Paper_ToolLevelUp:
					this.BorderLengthMode = BorderLengthModes.Simple;
					this.Source = source32full_stretch;
					this.ScissorShrink = new Point(9);
					this.Margin = 8;
					break;
				case Types.Paper_Decorated:
					this.BorderLengthMode = BorderLengthModes.Simple;
					this.Source = source32symmetrical;
					this.ScissorShrink = new Point(1);
					this.Margin = 8;
					break;
				case Types.Message_Generic:
				case Types.Message_Seasonal:
				case Types.Message_Spring:
				case Types.Message_Summer:
				case Types.Message_Autumn:
				case Types.Message_Winter:
					this.BorderLengthMode = BorderLengthModes.Simple;
					this.Source = source32symmetrical;
					this.ScissorShrink = new Point(1);
					this.Margin = 8;
					this.Padding = 0;
					break;
				case Types.Paper_InnerBorder:
					this.Padding = 8;
					this.BorderLengthMode = BorderLengthModes.Simple;
					this.Source = source16symmetrical;
					break;
				case Types.Paper_Diary:
				case Types.Paper_DiaryFlip:
				case Types.Paper_Recipe:
				case Types.Paper:
				case Types.Paper_LargeRecipe:
				case Types.Paper_LargeHolidayRecipe:
				case Types.Proverb:
				case Types.Paper_NewCharacter:
				case Types.Paper_LoadSave:
				case Types.Ledger_Hire_Paper:

				case Types.NoticeBoard_Paper_A:
				case Types.NoticeBoard_Paper_B:
				case Types.NoticeBoard_Paper_C:
				case Types.NoticeBoard_Paper_D:
				case Types.NoticeBoard_Paper_E:
				case Types.NoticeBoard_Paper_F:
				case Types.NoticeBoard_Paper_G:
				case Types.NoticeBoard_Paper_H:
				case Types.NoticeBoard_Paper_I:
				case Types.Tinker_Description:
					this.BorderLengthMode = BorderLengthModes.Simple;
					this.Source = source64full_stretch;
					this.ScissorShrink = new Point(3);
					this.Margin = 5;
					break;
				case Types.DiaryLeft:
				case Types.DiaryRight:
				case Types.Paper_PopOut:
				case Types.Paper_Central:
				case Types.StoneSlot:
				case Types.Shadow_Small:
					this.BorderLengthMode = BorderLengthModes.Simple;
					this.Source = source16full_withBorder;
					this.ScissorShrink = new Point(3);
					this.Margin = 5;
					break;
				case Types.Button_Neutral:
				case Types.Button_Hover:
				case Types.Button_Press:
				case Types.LightGreen_Decorated:
					this.BorderLengthMode = BorderLengthModes.Simple;
					this.Source = source16full_withBorder;
					this.ScissorShrink = new Point(8);
					this.Margin = 5;
					break;
				case Types.MiniGame_Bronze:
				case Types.MiniGame_Silver:
				case Types.MiniGame_Gold:
				case Types.Shadow:
					this.BorderLengthMode = BorderLengthModes.Simple;
					this.Source = source48full_withBorder;
					this.ScissorShrink = new Point(3);
					this.Margin = 5;
					break;
				case Types.BlackCounter:
				case Types.TextBacking:
				case Types.TextInput:
				case Types.Help_Bubble:
					this.BorderLengthMode = BorderLengthModes.Simple;
					this.Source = source10symmetrical;
					break;
				default:
					this.BorderLengthMode = BorderLengthModes.Simple;
					this.Source = source16symmetrical;
					this.ScissorShrink = new Point(3);
					this.Margin = 5;
					break;
			}
			//Exceptions
			switch (type)
			{
				case Types.Dialogue_Square:
					this.Padding = 8;
					break;
				case Types.Button_Neutral:
					this.SetDecoration(SpriteSheets.GetSpriteFrame(SpriteGroup, "Button_Neutral_Decoration"));
					break;
				case Types.Button_Hover:
					this.SetDecoration(SpriteSheets.GetSpriteFrame(SpriteGroup, "Button_Hover_Decoration"));
					break;
				case Types.Button_Press:
					this.SetDecoration(SpriteSheets.GetSpriteFrame(SpriteGroup, "Button_Press_Decoration"));
					break;
				case Types.Message_Seasonal:
				case Types.Message_Spring:
				case Types.Message_Summer:
				case Types.Message_Autumn:
				case Types.Message_Winter:
					// Message_Seasonal takes the current game season, and the fixed-season types
					// overwrite it just below. Message_Generic does not reach this branch, so it
					// gets no corner sprites.
					int season = GameStatePlayGame.CURRENT_SEASON;

					switch (type)
					{
						case Types.Message_Spring: season = 1; break;
						case Types.Message_Summer: season = 2; break;
						case Types.Message_Autumn: season = 3; break;
						case Types.Message_Winter: season = 4; break;
					}
					// Example: Message_Winter sets season 4 and adds the winter corner sprites at
					// (-8,-5) and, aligned top-right, at (8,-5). A season value other than 1 to 4
					// adds no corners. New corner sprites are created each time the type changes
					// to one of these message types.
					switch (season)
					{
						case 1:
							new UISprite(this, SpriteGroup, "Message_Generic_SpringTL", new Point(-8, -5));
							new UISprite(this, SpriteGroup, "Message_Generic_SpringTR", new Point(8, -5)).Align(UIElementBase.Aligns.TopRight);
							break;
						case 2:
							new UISprite(this, SpriteGroup, "Message_Generic_SummerTL", new Point(-8, -5));
							new UISprite(this, SpriteGroup, "Message_Generic_SummerTR", new Point(8, -5)).Align(UIElementBase.Aligns.TopRight);
							break;
						case 3:
							new UISprite(this, SpriteGroup, "Message_Generic_AutumnTL", new Point(-8, -5));
							new UISprite(this, SpriteGroup, "Message_Generic_AutumnTR", new Point(8, -5)).Align(UIElementBase.Aligns.TopRight);
							break;
						case 4:
							new UISprite(this, SpriteGroup, "Message_Generic_WinterTL", new Point(-8, -5));
							new UISprite(this, SpriteGroup, "Message_Generic_WinterTR", new Point(8, -5)).Align(UIElementBase.Aligns.TopRight);
							break;
					}
					break;
			}
			// Add pointer after overriding source, margin, padding, etc
			if (this.hasPointer) this.SetPointer(this.pointerDirection);

			// This is called only after the source, margin, padding, decorations and pointer above
			// are in place, and Update then refreshes the panel.
			this.SetDrawOffsets(true);
			this.Update();
		}

		protected override void Update()
		{
			// The notch size is copied into the bar on every update, so changes made after
			// construction reach it.
			if (this.ScrollBar != null) this.ScrollBar.ScrollAmount = this.ScrollNotchSize;
			// Alignment is mirrored only while the bar still shares this panel's parent, as
			// AddScrollBar set it up. A bar with a different parent keeps its own alignment.
			if (this.ScrollBar != null && this.ScrollBar.Parent == this.Parent) { this.ScrollBar.HAlign = this.HAlign; this.ScrollBar.VAlign = this.VAlign; }
			base.Update();
		}
	}
}
