/*
 * Editor mode, with the main view hidden, that shows ailments in rows by ShopLevelRequired (levels
 * 1 to 9) and lets the user move an ailment to another row. DrawOverlay does the hit-testing as
 * well as the drawing. Each frame it recomputes mouseover and selectedLevel, and Update reads
 * those values to pick up or drop an ailment. Ctrl+S saves the ailment manager.
 */
using System;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
namespace TopDownEditor
{
	class DebugDrawnInfo
	{
		public Type type;
		public object objWithValues;
		public Point location;
	}
	class AilmentShopLevelEditor : EditorMode
	{
		/// <summary>
		/// For all three fields, -1 means none.
		/// </summary>
		private int selectedAilment = -1;
		private int mouseover = -1;
		private int selectedLevel = -1;

		public AilmentShopLevelEditor()
		{
			IsMainViewVisible = false;
		}

		public override void Update()
		{
			ExitModeCheck();
			if (BaseGame.mouseInput.MouseLeftButtonJustPressed && mouseover != -1)
			{
				selectedAilment = mouseover;
			}
			// The level is written only if the ailment still exists and the mouse is over a level
			// row. Either way the selection is cleared, which drops the ailment.
			if (selectedAilment != -1 && BaseGame.mouseInput.mouseLeftClicked)
			{
				if (GameStatePlayGame.ApothAilmentManager.AilmentLookup.ContainsKey(selectedAilment) && selectedLevel != -1)
					GameStatePlayGame.ApothAilmentManager.AilmentLookup[selectedAilment].ShopLevelRequired = selectedLevel;
				selectedAilment = -1;
			}

			if (BaseGame.WasKeyPressed_Old(Keys.S, false) && BaseGame.IsCtrlDown())
			{
				GameStatePlayGame.ApothAilmentManager.Save();
			}
		}

		internal override void DrawOverlay(BaseGame game)
		{
			Rectangle itemRect = new Rectangle(100, 10, 200, 30);
			mouseover = -1;
			selectedLevel = -1;
			// Each level row is at least 90 pixels tall. Tags flow left to right from x=100 with
			// 20-pixel gaps and wrap 40 pixels down once a tag's right edge passes the window
			// width minus 100.
			for (int level = 1; level < 10; level++)
			{
				int startYOfLine = itemRect.Y;
				game.DrawColoredRectangle(new Rectangle(0, itemRect.Y, 80, 90), BaseGame.mouseInput.MousePosition.Y > startYOfLine && BaseGame.mouseInput.MousePosition.Y < startYOfLine + 90 ? Color.Gold : Color.BlanchedAlmond);
				game.DrawColoredRectangle((new Rectangle(0, itemRect.Y, 80, 5)), Color.Black);
				game.DrawStyledString(level.ToString(), new Vector2(40, itemRect.Y + 40), TextStyleEnum.SIZE1_BLACK, MonoProtoFramework.GUI.TextAlignment.CENTER);
				foreach (var ailment in GameStatePlayGame.ApothAilmentManager.AilmentLookup)
				{
					if (ailment.Value.ShopLevelRequired == level)
					{
						int textWidth = (int)GlobalFonts.CleanPixelFont.MeasureString(ailment.Value.Tag).X;
						itemRect.Width = textWidth + 30;
						game.DrawColoredRectangle(itemRect, BaseGame.mouseInput.MousePosition.Intersects(itemRect) ? Color.Gold : Color.White);
						game.DrawStyledString(ailment.Value.Tag, new Vector2(itemRect.X + 15, itemRect.Y + 5), TextStyleEnum.TITLE1, MonoProtoFramework.GUI.TextAlignment.CENTER);
						if (BaseGame.mouseInput.MousePosition.Intersects(itemRect))
						{
							mouseover = ailment.Key;
						}
						itemRect.X = itemRect.X + itemRect.Width + 20;
						if (itemRect.Right > BaseGame.GameWindowWidth - 100)
						{
							itemRect.X = 100;
							itemRect.Y += 40;
						}
					}
				}
				// After the last tag the row moves down one line, then Y is raised to the row's
				// minimum height. Example: a row starting at y=10 with one line of tags reaches
				// 50, which is raised to 100, where the next row starts.
				itemRect.Y += 40;
				itemRect.X = 100;
				if (itemRect.Y < startYOfLine + 90)
					itemRect.Y = startYOfLine + 90;
				// The test uses the row's final height, so a wrapped row taller than 90 pixels
				// counts over its whole height.
				if (BaseGame.mouseInput.MousePosition.Y > startYOfLine && BaseGame.mouseInput.MousePosition.Y < itemRect.Y)
					selectedLevel = level;
			}

			// The picked-up ailment's tag is drawn at the mouse position so it follows the cursor.
			if (selectedAilment != -1)
			{
				int textWidth = (int)GlobalFonts.CleanPixelFont.MeasureString(GameStatePlayGame.ApothAilmentManager.AilmentLookup[selectedAilment].Tag).X;
				game.DrawColoredRectangle(new Rectangle(BaseGame.mouseInput.MousePosition.Location, new Point(textWidth + 30, 30)), Color.Gold);
				game.DrawStyledString(GameStatePlayGame.ApothAilmentManager.AilmentLookup[selectedAilment].Tag, new Vector2(BaseGame.mouseInput.MousePosition.Location.X + 15, BaseGame.mouseInput.MousePosition.Location.Y + 5), TextStyleEnum.TITLE1, MonoProtoFramework.GUI.TextAlignment.CENTER);
			}
		}
	}
}
