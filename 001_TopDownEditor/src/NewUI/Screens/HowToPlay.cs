/*
 * Shows a two-page help book: a static constructor loads help entries once from a per-language
 * text file, and each instance lists their names on the left page and shows the chosen entry on a
 * scrollable paper on the right. Clicking a row or a link inside the shown text both end in
 * Open(HelpBlock), which lays out the title, an optional picture and the text, then resets
 * scrolling. selectedList decides which row Update slides aside, and selectedBlock stops Open from
 * redoing the entry already shown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace TopDownEditor.NewUI.Screens
{
	internal class HowToPlay : UIElementBase
	{
		/// <summary>
		/// Key is both the sprite frame name looked up in the "Help" sheet and the ElementName of
		/// the entry's row, so links and rows find the entry by that string.
		/// </summary>
		class HelpBlock
		{
			public string Name;
			public string Text;
			public string Key;
		}
		static List<HelpBlock> helpBlocks;
		/// <summary>
		/// Uses the file for ConfigSetup.DefaultLanguage and falls back to the English folder; if
		/// neither exists the list stays empty.
		/// </summary>
		static HowToPlay()
		{
			helpBlocks = new List<HelpBlock>();
			string path = Path.Combine(BaseGame.TextPath, ConfigSetup.DefaultLanguage, "HowToPlay.txt");
			if (!File.Exists(path))
				path = Path.Combine(BaseGame.TextPath, ConfigSetup.ENGLISH_LANGUAGE_CODE, "HowToPlay.txt");
			if (File.Exists(path))
			{
				using (StreamReader sr = new StreamReader(path))
				{
					string content;
					HelpBlock block = null;
					while ((content = sr.ReadLine()) != null)
					{
						// Lines without '|' are skipped. A "Name|" line starts a new entry, and
						// "Text|" and "ID|" lines fill the entry started last. Only data[1] is
						// kept, so "Text|a|b" stores "a".
						if (content.Contains('|'))
						{
							string[] data = content.Split(new char[1] { '|' });
							if (data[0] == "Name")
							{
								block = new HelpBlock() { Name = data[1] };
								helpBlocks.Add(block);
							}
							if (data[0] == "Text")
							{
								block.Text = data[1];
							}
							if (data[0] == "ID")
							{
								block.Key = data[1];
							}
						}
					}
				}
			}
		}
		UIElementBase scrollableTasks;
		UIScrollableBox scrollBox;
		UINineSlice nineSlicePaper;
		UILabel title;
		UILabel text;
		UISprite image;

		UIElementBase selectedList;
		HelpBlock selectedBlock;
		List<UIElementBase> choices;


		public static void Open()
		{
			UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true);
			new HowToPlay(root).Align(Aligns.Center);
			UI_ControlHint hint = new UI_ControlHint(root, UIRoot.Corners.BottomRight, "UI_Close", UIManagerBase.Actions.ToggleUI);
			hint.Activated += UIManagerBase.Instance.RequestCloseRoot;
		}
		private HowToPlay(UIElementBase parent) : base(parent, new Rectangle(0, 0, 512, 252), false)
		{
			UINineSlice leftPage = new UINineSlice(this, UINineSlice.Types.DiaryLeft, new Rectangle(0, 0, Offset.Width / 2, Offset.Height));
			UINineSlice rightPage = new UINineSlice(this, UINineSlice.Types.DiaryRight, new Rectangle(0, 0, Offset.Width / 2, Offset.Height), UINineSliceBase.Modes.BlockAll, true).Align(Aligns.Top) as UINineSlice;
			nineSlicePaper = new UINineSlice(rightPage, UINineSlice.Types.Paper_Diary, new Rectangle(0, 8, rightPage.Offset.Width - 7, rightPage.Offset.Height - 15), UINineSliceBase.Modes.BlockAll, false);
			UISprite wonkypaper = new UISprite(nineSlicePaper, "UI/Tasks", "wonkypaper", new Point(nineSlicePaper.Offset.Right - 19, 0));

			scrollableTasks = new UIScrollableBox(leftPage, new Rectangle(0, 0, leftPage.Offset.Width - leftPage.Padding, 220), UINineSlice.Types.Invisible, true, false, 22, true, ScrollBar.Styles.Inventory);
			scrollBox = new UIScrollableBox(nineSlicePaper, new Rectangle(0, 0, nineSlicePaper.Offset.Width - 22, nineSlicePaper.Offset.Height - 28), UINineSlice.Types.Invisible, true, true, 16, false, ScrollBar.Styles.Paper);

			choices = new List<UIElementBase>();
			// Rows are 22 pixels tall and stacked by offY, so the third entry sits at Y 44.
			int offY = 0;
			foreach (HelpBlock block in helpBlocks)
			{
				UIEmpty task = new UIEmpty(scrollableTasks, new Rectangle(0, offY, scrollableTasks.Offset.Width - 16, 22)) { Selectable = true };
				task.ElementName = block.Key;
				choices.Add(task);
				ThreeSlice threeSlice = new ThreeSlice(task, "UI/Tasks", "task", new Point(10, 0), task.Offset.Width - 10);
				UILabel label = new UILabel(threeSlice, "", new Rectangle(18, 2, task.Offset.Width - 28, 16), style: TextStyleEnum.TaskTitle) { TruncateWithEllipsis = true };
				label.SetText(block.Name);
				UIFeature_Pressable pressable = task.AddFeature(new UIFeature_Pressable(task, UIManagerBase.Actions.Select)) as UIFeature_Pressable;
				pressable.StateChanged += delegate
				{
					// While held, the strip drops 1 pixel as press feedback, except on the row
					// already selected.
					threeSlice.Offset.Y = threeSlice.OriginalOffset.Y + (pressable.State == UIFeature_Pressable.States.Held && selectedList != pressable.Element ? 1 : 0);
					if (pressable.State == UIFeature_Pressable.States.Held)
					{
						SoundManager.Play("UI-ButtonDown-Paper");
					}
					if (pressable.PreviousState == UIFeature_Pressable.States.Held && pressable.State != UIFeature_Pressable.States.Held)
					{
						SoundManager.Play("UI-ButtonUp-Paper");
					}
				};
				pressable.Clicked += delegate
				{
					Open(block);
					selectedList = pressable.Element;
				};
				offY += 22;
			}

			title = new UILabel(scrollBox, "Test", new Rectangle(0, 0, nineSlicePaper.Offset.Width - 32, 16), UILabel.TextHAlignments.Center, style: TextStyleEnum.TaskTitle) { LineHeight = 16 };
			text = new UILabel(scrollBox, "Test text", new Rectangle(0, 20, nineSlicePaper.Offset.Width - 32, 0));
			text.LinkClicked += SelectBlock;
			image = new UISprite(scrollBox, "Help", "wottyzit", new Point(0, 20)).Align(Aligns.CenterH) as UISprite;

			title.Visible = false;
			text.Visible = false;
			image.Visible = false;

			// Starts on the first row and shows its entry through SelectBlock, the same path a
			// text link takes.
			Root.SelectElement(choices[0]);
			selectedList = choices[0];
			SelectBlock(selectedList.ElementName);
		}

		protected override void Update()
		{
			// The selected row's strip moves left 2 pixels per update until it is 8 left of its
			// original X, while the others move back 2 per update; from X 10 it goes 8, 6, 4, 2
			// and stays.
			foreach (UIElementBase task in choices)
			{
				if (task == selectedList)
				{
					task.children[0].Offset.X = Math.Max(task.children[0].OriginalOffset.X - 8, task.children[0].Offset.X - 2);
				}
				else
				{
					task.children[0].Offset.X = Math.Min(task.children[0].OriginalOffset.X, task.children[0].Offset.X + 2);
				}
			}
		}
		/// <summary>
		/// Every entry and row whose key matches is opened and selected, so with duplicate keys the
		/// last one wins, and an unknown key changes nothing.
		/// </summary>
		void SelectBlock(string key)
		{
			foreach (HelpBlock block in helpBlocks)
			{
				if (block.Key == key)
				{
					Open(block);
				}
			}
			foreach (UIElementBase choice in choices)
			{
				if (choice.ElementName == key)
				{
					Root.SelectElement(choice);
					selectedList = choice;
				}
			}
		}
		void Open(HelpBlock block)
		{
			// Reopening the shown entry does nothing, so the animation and sound don't replay.
			if (block != selectedBlock)
			{
				selectedBlock = block;
				title.SetText(block.Name);
				text.SetText(block.Text);
				// The image goes 8 pixels under the title and the text 4 under the image; a title
				// at Y 0 rendering 16 high puts the image at Y 24. Without a frame, the text takes
				// that spot.
				if (SpriteSheets.HasSpriteFrame("Help", block.Key))
				{
					image.Offset.Y = title.Offset.Y + title.RenderedHeight + 8;
					image.SetSprite("Help", block.Key);
					image.UpdateAutoSize();
					text.Offset.Y = image.Offset.Y + image.Offset.Height + 4;
					image.Visible = true;
				}
				else
				{
					text.Offset.Y = title.Offset.Y + title.RenderedHeight + 8;
					image.Visible = false;
				}
				nineSlicePaper.AnimateIn(AnimationTypes.Move, 2f);
				SoundManager.Play("UI_Paper_Open");
				title.Visible = true;
				text.Visible = true;
				scrollBox.Content.SetScroll(Vector2.Zero, true);
			}
		}
	}
}
