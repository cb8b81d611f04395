/*
 * Full-screen editor mode that lists every key of SoundManager.eventsAndSounds in sorted columns,
 * plays a key when it is clicked, and passes the accepted key to a callback. Init builds the list
 * and finds the starting selection, DrawOverlay draws the list and records what the mouse is over,
 * and Update acts on that along with scrolling, Escape and Enter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
	internal class SoundPicker : EditorMode
	{
		public int AcceptedSFXIdx { get; private set; } = -1;
		/// <summary>
		/// Index into the sorted soundList rather than a key; it is -1 when the starting name isn't
		/// found.
		/// </summary>
		private int sfxIdx = -1;

		private int lootoffset;
		private int ITEM_WIDTH = 250;
		private int START_X = 50;
		private int HEIGHT_PER_ITEM = 25;
		private int START_Y = 70;
		private int SPACE_PER_ITEM = 25;
		private int mouseOverIdx = -1;

		private List<string> soundList;
		private Action<string> reactToSFXKeySet;
		private bool mouseOverAccept;

		public SoundPicker(string itemID, Action<string> reactToChosen)
		{
			this.reactToSFXKeySet += reactToChosen;
			Init(itemID);
		}
		/// <summary>
		/// Cleanup runs first so a reused picker starts unfinished; an unknown sfxName leaves
		/// nothing selected.
		/// </summary>
		internal void Init(string sfxName)
		{
			DrawInWorld = false;
			AllowFurtherOverlayDrawing = false;
			Cleanup();

			soundList = new List<string>();
			foreach (var item in SoundManager.eventsAndSounds)
			{
				soundList.Add(item.Key);
			}
			soundList.Sort();
			sfxIdx = soundList.IndexOf(sfxName);
			mouseOverAccept = false;


		}
		internal override void Cleanup()
		{
			base.Cleanup();
			Finished = false;
			AcceptedSFXIdx = -1;
		}

		public override void Update()
		{
			// A positive wheel difference moves forward one page of (height - 70) / 25 rows, and a
			// step past the end of the list is undone.
			if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
			{
				int howManyItemsCanFit = (BaseGame.GameWindowHeight - START_Y) / SPACE_PER_ITEM;
				lootoffset += howManyItemsCanFit;
				if (lootoffset > soundList.Count)
				{
					lootoffset -= howManyItemsCanFit;
				}
			}
			else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
			{
				int howManyItemsCanFit = (BaseGame.GameWindowHeight - START_Y) / SPACE_PER_ITEM;
				lootoffset -= howManyItemsCanFit;
				if (lootoffset < 0)
				{
					lootoffset = 0;
				}
			}
			if (BaseGame.WasKeyPressed_Old(Keys.Escape))
			{
				Finished = true;
			}
			// Enter needs a selection, because soundList[-1] would be out of range.
			if (BaseGame.WasKeyPressed_Old(Keys.Enter) && sfxIdx != -1)
			{
				AcceptedSFXIdx = sfxIdx;
				reactToSFXKeySet?.Invoke(soundList[sfxIdx]);
				Finished = true;
			}
			if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
			{
				if (mouseOverIdx != -1)
				{
					// Clicking an entry selects it and plays it as a preview.
					sfxIdx = mouseOverIdx;
					SoundManager.PlaySound(soundList[sfxIdx], 1, 0);
				}
				if (mouseOverAccept)
				{
					AcceptedSFXIdx = sfxIdx;
					Finished = true;
					reactToSFXKeySet?.Invoke(soundList[sfxIdx]);
				}
			}
		}

		internal override void DrawOverlay(BaseGame game)
		{
			game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black);
			int x = START_X;
			int y = START_Y;
			int idx = 0;
			mouseOverIdx = -1;

			// Unlike the item picker, every column here is ITEM_WIDTH wide, and the selected row
			// is filled gold.
			for (int i = 0; i < soundList.Count; i++)
			{
				if (idx < lootoffset)
				{
					idx++;
					continue;
				}

				var area = new Rectangle(x, y, ITEM_WIDTH, HEIGHT_PER_ITEM);
				game.DrawColoredRectangle(area, i == sfxIdx ? Color.Gold : Color.Black);
				if (area.Intersects(BaseGame.mouseInput.MousePosition))
				{
					game.DrawRectOutline(Color.Gold, area, 3f);
					mouseOverIdx = i;
				}
				game.DrawString(soundList[i], new Vector2(x + 20, y + 4), Color.White);
				y += SPACE_PER_ITEM;
				if (y > BaseGame.GameWindowHeight - SPACE_PER_ITEM)
				{
					x += ITEM_WIDTH;
					y = START_Y;
				}
				idx++;
			}
			// The selected name and the Accept button are drawn only while sfxIdx is a valid
			// index.
			if (sfxIdx != -1 && soundList.Count > sfxIdx)
			{
				game.DrawString("Selected item is " + soundList[sfxIdx], new Vector2(100, 5), Color.White);
				mouseOverAccept = game.DrawStringInBox("Accept", new Vector2(1000, 5), Color.White, Color.Black, 5);
			}
		}
	}
}
