/*
 * Builds the title-screen save list: the constructor lays out a scrolling paper panel and control
 * hints, and, when the save directory exists, starts a background thread that reads every save
 * file, keeps the readable ones and sorts them newest first. Update waits for that thread's
 * loadedAllSlots flag, builds one SaveSlot per save a single time, then drives the delete hint and
 * slot tinting each frame. Picking a slot waits a few updates, then closes the UI and loads that
 * save into a GameStatePlayGame. Portrait draws a family scene seeded from the save name, and
 * Continue separately loads the most recently written XML save.
 */
using MonoProtoFramework;

using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;

using Microsoft.Xna.Framework;

using System;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Screens.Title
{
	class SaveSlots : UIElementBase
	{
		/// <summary>
		/// Lists the save directory on every read, so each access touches the file system; returns
		/// 0 when the directory is missing.
		/// </summary>
		public static int TotalSlots_DoNotSpam
		{
			get
			{
				return System.IO.Directory.Exists(BaseGame.SavePath) ? GameStateMenu.GetSaveList(false).Length : 0;
			}
		}

		GameStateBase gameState;

		/// <summary>
		/// loadedAllSlots is set by the loader thread, or at once when there is no save directory;
		/// createdSlotElements keeps CreateSlots to one run.
		/// </summary>
		bool loadedAllSlots, createdSlotElements;

		string[] files, filePaths;

		/// <summary>
		/// Filled by LoadSaves and read by CreateSlots only after loadedAllSlots is true.
		/// </summary>
		List<SaveInfo> saves;
		List<SaveSlot> slots;

		UINineSlice savesContainer;

		UI_ControlHint delete;

		public SaveSlots(UIElementBase parent, GameStateBase gameState)
			: base(parent)
		{
			Align(Aligns.Center);
			// The root starts hidden; CreateSlots runs AnimateRootDrop on it once the slots exist.
			Root.Visible = false;

			this.gameState = gameState;

			UI_ControlHint back = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Back", Actions.Back);
			back.Activated += Manager.RequestCloseRoot;

			delete = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Delete", Actions.CustomButton);
			delete.Activated += AskDelete;

			savesContainer = new UINineSlice(this, UINineSlice.Types.Paper_LoadSave, new Rectangle(0, 0, 352, 332))
				.Align(Aligns.Center) as UINineSlice;

			UINineSlice mask = new UINineSlice(savesContainer, UINineSlice.Types.Invisible, new Rectangle(0, 0, 332, 316));
			// savesContainer first names the visible paper frame, then is reassigned to this
			// scrolling panel inside an invisible mask; slots are added to the scrolling panel.
			savesContainer = new UINineSlice(mask, UINineSlice.Types.Invisible, new Rectangle(0, 8, 320, 316), UINineSlice.Modes.Scrolling, false, ScrollBar.Styles.Paper)
				.Align(Aligns.Top) as UINineSlice;
			// One notch is a slot height plus the 7-pixel gap used in CreateSlots, so each notch
			// scrolls exactly one row (72 + 7 = 79).
			savesContainer.ScrollNotchSize = SaveSlot.height + 7;

			if (System.IO.Directory.Exists(BaseGame.SavePath))
			{
				files = GameStateMenu.GetSaveList(false);
				saves = new List<SaveInfo>(files.Length);

				// Loading runs off the UI thread; Update and ReadyToCloseB poll loadedAllSlots
				// instead of waiting for it.
				System.Threading.Thread t = new System.Threading.Thread(LoadSaves);
				t.Start();
			}
			else
			{
				files = new string[0];
				saves = new List<SaveInfo>();
				// With no save directory there is nothing to load, so the screen counts as loaded
				// straight away.
				loadedAllSlots = true;
			}

			slots = new List<SaveSlot>();
		}

		void AskDelete()
		{
			// Acts only when a SaveSlot holds the selection; the preview is a label over a
			// non-clickable copy of that slot at y 24, inside a 328 by 96 element (24 + 72).
			if (Root.SelectedElement is SaveSlot rm)
			{
				// fake the y of the current slot to make the popup content clean
				UIElementBase empty = new UIEmpty(null, new Rectangle(0, 0, 328, 24 + SaveSlot.height));

				new UILabel(empty, TextManager.Get("UI_Title_ConfirmDelete"), new Point(0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Left)
					.Align(Aligns.CenterHorizontal);

				UIElementBase slot = new SaveSlot(empty, rm.SaveInfo, 0, gameState, false).Align(Aligns.CenterHorizontal);
				slot.SetLocationAndOriginalLocation(new Point(0, 24));

				PopUpBoxPrefab box = new PopUpBoxPrefab(Manager.AddNewRoot(false), empty, "UI_Delete", () =>
				{
					try
					{
						// On success the screen is rebuilt through DisplaySaveSlots so the list no
						// longer shows the deleted save; an exception from any of these steps
						// shows the failure message instead.
						System.IO.File.Delete(rm.SaveInfo.SaveName);
						Manager.RequestCloseRoot(2);

						TitleScreens.DisplaySaveSlots(gameState);

						PopUpBoxPrefab.PopUpSimpleText("UI_Title_SuccessDelete");
					}
					catch (Exception)
					{
						PopUpBoxPrefab.PopUpSimpleText("UI_Title_CannotDelete");
						return;
					}
				}, type: UINineSlice.Types.Message_Generic);

				box.AddCancelButton();
			}
		}

		protected override CloseStates ReadyToCloseB()
		{
			// Closing is refused while the loader thread is still reading saves.
			return loadedAllSlots ? CloseStates.Ready : CloseStates.CannotClose;
		}

		void LoadSaves()
		{
			for (int i = 0; i < files.Length; i++)
			{
				// Files for which LoadSave returns null are skipped, so saves can hold fewer
				// entries than files.
				GameSaveData saveData = GameSaveData.LoadSave(files[i]);
				if (saveData != null)
				{
					saves.Add(new SaveInfo(saveData, files[i]) { saveDate = System.IO.File.GetLastWriteTime(files[i]) });
				}
			}

			saves.Sort((SaveInfo setA, SaveInfo setB) =>
			{
				// Comparing B to A gives descending order, so the newest write time comes first.
				return setB.saveDate.CompareTo(setA.saveDate);
			});

			loadedAllSlots = true;
		}

		public static void Continue(GameStateBase gameState)
		{
			// Expects the save directory to exist, since listing a missing directory throws.
			System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(BaseGame.SavePath);
			System.IO.FileInfo latest = null;

			foreach (System.IO.FileInfo file in dirInfo.GetFiles("*.xml"))
			{
				// The strict comparison keeps the first file found when write times tie.
				if (latest == null || latest.LastWriteTime < file.LastWriteTime)
				{
					latest = file;
				}
			}

			// Nothing happens when there are no XML files or the game state is not a
			// GameStatePlayGame.
			if (latest != null && gameState is GameStatePlayGame)
			{
				(gameState as GameStatePlayGame).LoadSave(latest.FullName);
				UIManagerBase.Instance.RequestCloseAllRoots();
			}
		}

		void CreateSlots()
		{
			// Slots stack from y 4 in 79-pixel steps: 4, 83, 162 and so on.
			int y = 4;

			// spawn player's saves
			foreach (SaveInfo save in saves)
			{
				SaveSlot newSlot = new SaveSlot(savesContainer, save, y, gameState, true).Align(Aligns.CenterHorizontal) as SaveSlot;
				slots.Add(newSlot);
				y += SaveSlot.height + 7;
			}

			createdSlotElements = true;

			Root.AnimateRootDrop();
		}

		protected override void Update()
		{
			// Runs on the first update after loading finishes, on the UI thread.
			if (loadedAllSlots && !createdSlotElements)
			{
				CreateSlots();
			}

			if (loadedAllSlots)
			{
				delete.Visible = Root.SelectedElement is SaveSlot;

				foreach (SaveSlot slot in slots)
				{
					// While this root is in front and delete is held, every unselected slot is
					// greyed and the selected one stays white; when another root is in front the
					// tint is cleared to null.
					if (Root.IsCurrentRootOrOverlay)
					{
						if (delete.Pressable.State == UIFeature_Pressable.States.Pressed && !slot.IsSelfOrParentSelected)
						{
							slot.LockCustomColor = Color.Gray;
						}
						else
						{
							slot.LockCustomColor = Color.White;
						}
					}
					else
					{
						slot.LockCustomColor = null;
					}
				}
			}
			else
			{
				delete.Visible = false;
			}

		}

		// profile
		class SaveSlot : UIElementBase
		{
			/// <summary>
			/// Shared by slot layout, the container's scroll notch and the delete preview.
			/// </summary>
			public const int height = 72;

			SaveInfo info;
			public SaveInfo SaveInfo { get { return info; } }

			GameStateBase gameState;

			UIElementBase slice;

			UIFeature_Pressable pressable;
			/// <summary>
			/// Updates left before LoadSlot; 0 means idle. A click sets 4, so the save loads on the
			/// fourth following update (4, 3, 2, 1, 0).
			/// </summary>
			int delayLoad;

			public SaveSlot(UIElementBase parent, SaveInfo info, int y, GameStateBase gameState, bool clickable)
				: base(parent, new Rectangle(4, y, 278, height), clickable)
			{
				CursorInflate = 2;

				this.info = info;
				this.gameState = gameState;

				UINineSlice.Types messageSlice;

				// Seasons 1 to 3 pick spring, summer and autumn frames; any other value uses
				// winter.
				switch (info.Season)
				{
					case 1:
						messageSlice = UINineSlice.Types.Message_Spring;
						break;

					case 2:
						messageSlice = UINineSlice.Types.Message_Summer;
						break;

					case 3:
						messageSlice = UINineSlice.Types.Message_Autumn;
						break;

					default:
						messageSlice = UINineSlice.Types.Message_Winter;
						break;
				}

				slice = new UINineSlice(this, messageSlice, new Rectangle(0, 0, this.Offset.Width, height));

				UIElementBase portrait = new Portrait(slice, new Point(-12, 0), info).Align(Aligns.Left);

				string name = info.SaveName;
				// Strips the folder prefix and extension, so "Saves\\Farm.xml" shows as "Farm".
				name = info.SaveName.Replace("Saves\\", "");
				name = name.Replace(".xml", "");

				UILabel label = new UILabel(slice, "", new Rectangle(-48, 4, 150, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Left, style: TextStyleEnum.FaintSepia_SmallRegular)
				{
					TruncateWithEllipsis = true
				}
				.Align(Aligns.CenterHorizontal) as UILabel;
				label.SetText(name, false);

				UILabel name2 = new UILabel(slice, info.CharacterName ?? "", new Point(12, 18), style: TextStyleEnum.FaintSepia_SmallRegular);
				UILabel location = new UILabel(slice, info.LevelName, new Point(12, 34), style: TextStyleEnum.FaintSepia_SmallRegular);
				UILabel money = new UILabel(slice, StringCache.GetCost(info.brass), new Point(12, 50), style: TextStyleEnum.FaintSepia_SmallRegular);

				// The preview copy in the delete popup passes false, so it gets no pressable and
				// Update skips its hover and press offsets.
				if (clickable)
				{
					pressable = AddFeature(new UIFeature_Pressable(this, Actions.Accept), true) as UIFeature_Pressable;
					pressable.DownClicked += delegate { SoundManager.Play("UI-ButtonDown"); };
					pressable.Clicked += delegate { SoundManager.Play("UI-ButtonUp"); };
					pressable.Clicked += delegate { delayLoad = 4; };
				}

				AddShadow();
			}

			protected override void Update()
			{
				if (delayLoad > 0)
				{
					delayLoad--;
					if (delayLoad == 0)
					{
						LoadSlot();
					}
				}

				// lerp moves 0.2 per update toward 1 while selected and toward 0 otherwise,
				// reaching either end in five updates.
				lerp = MathHelper.Clamp(lerp += (IsSelfSelected ? 0.2f : -0.2f), 0, 1);

				if (pressable != null)
				{
					// Slides the slot from 8 pixels right when unselected to its place when
					// selected, and drops the frame 1 pixel while pressed.
					Offset.X = OriginalOffset.X + (int)MathHelper.SmoothStep(8, 0, lerp);
					slice.Offset.Y = slice.OriginalOffset.Y + (pressable.State == UIFeature_Pressable.States.Pressed ? 1 : 0);
				}
			}

			void LoadSlot()
			{
				// Only a GameStatePlayGame can take the load; other states leave the click without
				// effect.
				if (gameState is GameStatePlayGame)
				{
					Manager.RequestCloseAllRoots();

					(gameState as GameStatePlayGame).Setup(GameStatePlayGame.player.MovementComp.Location, GameStatePlayGame.Overview);
					(gameState as GameStatePlayGame).LoadSave(info.SaveName);
				}
			}

			float lerp;
		}

		class Portrait : UIElementBase
		{
			/// <summary>
			/// The random draw picks one of the three sets and Season minus one picks the sprite,
			/// so Season must be 1 to 4 here or the index throws.
			/// </summary>
			static readonly Dictionary<int, string[]> backdrops = new Dictionary<int, string[]>
			{
				{ 0, new string[4] { "a_1", "a_2", "a_3", "a_4" } },
				{ 1, new string[4] { "b_1", "b_2", "b_3", "b_4" } },
				{ 2, new string[4] { "c_1", "c_2", "c_3", "c_4" } }
			};

			public Portrait(UIElementBase parent, Point offset, SaveInfo info)
				: base(parent, new Rectangle(offset.X, offset.Y, 102, 60), false)
			{
				// Seeding with the save name's hash makes the same save draw the same scene within
				// a run; the order of rand calls below also shapes the scene, so reordering them
				// changes every portrait.
				Random rand = new Random(info.SaveName.GetHashCode());

				UISprite back = new UISprite(this, "UI/Title/Portraits", backdrops[rand.Next(3)][info.Season - 1], new Point(2, 2));
				UISim player = new UISim(this, UISim.Specials.LoadSave_Player, new Point(0, -4), info.Day, info.Season, info.Year, info.gender, info.hairColour, info.skinColour, info.clothing1, info.clothing2, info.headType, UISim.Types.Avatar).Align(Aligns.Center) as UISim;

				bool flipSides = rand.Next(2) == 0;

				// A player younger than AdultChange is shown with an uncle and sibling and moved
				// 11 down; otherwise children are drawn.
				if (info.PlayerAge < ScriptSim_NPC.AdultChange)
				{
					AddUncleAndSibling(player, rand, info);
					player.Offset.Y += 11;
				}
				else
				{
					// children
					List<int> randOrder = new List<int>();

					for (int i = 0; i < info.Children.Count; i++)
					{
						randOrder.Add(i);
					}

					// randOrder is a shuffled permutation of child indices, so no two children
					// share a position.
					randOrder.Shuffle(rand);

					for (int i = 0; i < info.Children.Count; i++)
					{
						if (info.Children[i].ShouldSpawn())
						{
							AddChild(info.Children[i], randOrder[i], flipSides, info.Spouse >= 0);
						}
					}
				}

				// spouse
				UIElementBase spouse = AddSpouse(info.Spouse, info.SpouseAge, player, rand);

				BringChildToTop(player);

				// With children present, player and spouse shift 5 pixels toward the side opposite
				// the children.
				if (info.Children.Count > 0)
				{
					player.Offset.X += flipSides ? -5 : 5;

					if (spouse != null)
					{
						spouse.Offset.X += flipSides ? -5 : 5;
					}
				}

				UINineSlice border = new UINineSlice(this, UINineSlice.Types.PortraitFrame, new Rectangle(0, 0, 102, 60));
				border.Align(Aligns.Left);

				// Created without a parent so its RenderedWidth can size the banner (its width
				// plus 6, at least 54) before it is moved into the banner.
				UILabel yearLabel = new UILabel(null, TextManager.Get("UI_Year") + " " + info.Year, new Point(0, 2), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Left, style: TextStyleEnum.FaintSepia_ExtraSmallBold)
					.Align(Aligns.Center) as UILabel;

				UIElementBase label = new ThreeSlice(
					border, "UI/ThreeSlice", "PortraitTitle", new Point(0, 24), Math.Max(yearLabel.RenderedWidth + 6, 54), null, 0, false)
					.Align(Aligns.BottomRight);

				yearLabel.SetParent(label, false);
			}

			void AddUncleAndSibling(UISim player, Random rand, SaveInfo info)
			{
				bool flipSides = rand.Next(2) == 0;

				// Uncle stands 20 pixels to one side, sibling 16 to the other and 8 lower, and the
				// player is raised above both.
				UIElementBase uncle = new UISim(this, 5, new Point(flipSides ? 20 : -20, player.Offset.Y)).Align(Aligns.Center);

				UIElementBase sibling = new UISim(this, UISim.Specials.LoadSave_Sibling, new Point(flipSides ? -16 : 16, player.Offset.Y + 8), info.Day, info.Season, info.Year, info.gender, info.siblingHairColour, info.skinColour, 0, 0, info.siblingHeadType, UISim.Types.Avatar).Align(Aligns.Center);

				BringChildToTop(player);
			}

			UIElementBase AddSpouse(int spouse, int age, UISim player, Random rand)
			{
				// A negative spouse value means no spouse and returns null, which the constructor
				// checks.
				if (spouse < 0)
				{
					return null;
				}

				bool flipSides = rand.Next(2) == 0;

				// Spouse stands 11 pixels to one side and the player moves 11 the other way, so
				// the pair centres on the frame.
				UIElementBase spouseObj = new UISim(this, spouse, new Point(flipSides ? 11 : -11, player.Offset.Y)).Align(Aligns.Center);

				player.Offset.X += flipSides ? -11 : 11;

				return spouseObj;
			}

			void AddChild(PlayerChild child, int position, bool flipSides, bool hasSpouse)
			{
				ScriptSim_NPC kid = PlayerSavedData.GenerateNPCFromChildData(child, "Nameless");

				Point offset = new Point(32, 0);

				// Positions 0 and 1 sit 40 and 24 pixels to one side, later positions 34 pixels to
				// the other.
				switch (position)
				{
					case 0:
						offset = flipSides ? new Point(40, 0) : new Point(-40, 0);
						break;
					case 1:
						offset = flipSides ? new Point(24, 0) : new Point(-24, 0);
						break;
					default:
						offset = flipSides ? new Point(-34, 0) : new Point(34, 0);
						break;
				}

				// Without a spouse each child moves 8 pixels toward the centre, so -40 becomes -32
				// and 34 becomes 26.
				if (!hasSpouse)
				{
					if (offset.X < 0)
					{
						offset.X += 8;
					}

					if (offset.X > 0)
					{
						offset.X -= 8;
					}
				}

				// Adult children are drawn 8 pixels higher.
				if (kid.IsAdult())
				{
					offset.Y -= 8;
				}

				new UISim(this, kid, offset).Align(Aligns.Center);
			}
		}
	}
}
