/*
 * A resizable note panel is built from top, bottom and repeated middle sprites, with one text
 * label per line, and glides toward a target position. The constructor sizes the panel to its text
 * and lays out the pieces. Move sets a target relative to the starting position, and Update
 * stretches the fill sprites to the current width and eases the position toward that target each
 * frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Inventory
{
	class NoteCard : UIElementBase
	{
		List<UILabel> texts;
		List<UISprite> middleSprites;

		Vector2 offset;
		Vector2 targetOffset;
		Vector2 originalOffset;
		Vector2 velocity;

		/// <summary>
		/// Height is 17 pixels per line plus 10, so four lines give 78.
		/// </summary>
		public NoteCard(UIElementBase parent, Point position, int minWidth, List<String> lines) : base(parent, new Rectangle(position.X, position.Y, minWidth, lines.Count * 17 + 10), false)
		{
			// At least two rows, because the top and bottom pieces are always placed even for a
			// single line.
			int totalLines = Math.Max(lines.Count, 2);
			texts = new List<UILabel>(totalLines);
			HAlign = HAligns.Center;

			// Width grows to the widest line plus 32, which gives the 16-pixel label inset on both
			// sides; minWidth is the floor.
			foreach (string line in lines)
				Offset.Width = Math.Max(Offset.Width, (int)GlobalFonts.CleanPixelFontNative.MeasureString(line).X + 32);
			SetSizeAndOriginalSize(Offset.Size);

			middleSprites = new List<UISprite>(totalLines);

			middleSprites.Add(new UISprite(this, "UI/Inventory", "notes_top", Point.Zero) { HAlign = HAligns.Center });
			middleSprites.Add(new UISprite(this, "UI/Inventory", "notes_bottom", Point.Zero) { HAlign = HAligns.Center, VAlign = VAligns.Bottom });

			int middleHeight = 22;
			// Extra middle rows start below the top piece at y 22 and step by 17, matching the
			// line pitch; four lines add rows at 22 and 39.
			for (int i = 2; i < totalLines; i++)
			{
				middleSprites.Add(new UISprite(this, "UI/Inventory", "notes_middle", new Point(0, middleHeight)) { HAlign = HAligns.Center });
				new UISprite(this, "UI/Inventory", "notes_middle_edge", new Point(0, middleHeight)) { HAlign = HAligns.Left };
				new UISprite(this, "UI/Inventory", "notes_middle_edge", new Point(0, middleHeight)) { HAlign = HAligns.Right, SpriteEffect = SpriteEffects.FlipHorizontally };
				middleHeight += 17;
			}

			new UISprite(this, "UI/Inventory", "notes_top_edge", Point.Zero) { HAlign = HAligns.Left };
			new UISprite(this, "UI/Inventory", "notes_bottom_edge", Point.Zero) { HAlign = HAligns.Left, VAlign = VAligns.Bottom };

			new UISprite(this, "UI/Inventory", "notes_top_edge", Point.Zero) { HAlign = HAligns.Right, SpriteEffect = SpriteEffects.FlipHorizontally };
			new UISprite(this, "UI/Inventory", "notes_bottom_edge", Point.Zero) { HAlign = HAligns.Right, VAlign = VAligns.Bottom, SpriteEffect = SpriteEffects.FlipHorizontally };

			for (int i = 0; i < lines.Count; i++)
				texts.Add(new UILabel(this, lines[i], new Point(16, 5 + i * 17)) { DoNotQueue = true, HAlign = HAligns.Left });

			// The construction position is kept as the origin that Move offsets from.
			originalOffset = Offset.Location.ToVector2();
			offset = originalOffset;
			targetOffset = originalOffset;
		}

		protected override void Update()
		{
			foreach (UISprite middle in middleSprites)
				middle.SetWidth(Offset.Width - 8);

			// velocity is carried between frames by reference, so the panel eases toward the
			// target rather than jumping.
			offset = VectorMath.VelocityMove(offset, targetOffset, ref velocity, 0.25f);

			Offset.Location = offset.ToPoint();
		}

		public void Move(Vector2 offsetFromOriginal)
		{
			// Not cumulative: each call replaces the target, measured from the original position.
			targetOffset = originalOffset + offsetFromOriginal;
		}
	}
}
