/*
 * A spreadsheet-style editor mode that shows RowValue rows in columns picked by ColumnType, and
 * lets the user sort, scroll, adjust and pick values with mouse and keyboard. DrawOverlay works
 * out the hover state each frame: the hovered row, the column under the cursor, the hovered
 * heading and whether the mouse is on the filter icon. Update then acts on that state on the next
 * frame, so the two methods depend on each other's order. Subclasses must fill columns and
 * fullDataList, call SetupColumnFiltering and RefreshFilteredList, and implement SaveData. Update
 * can hand control to a column checklist or to an embedded editor mode until that one exits.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor {
	abstract class Editor_TableBase : EditorMode {
		/// <summary>
		/// Static and public; DrawOverlay clears it at the start of each frame and shows it at the
		/// end when it is non-empty.
		/// </summary>
		public static string TextPopup = "";
		/// <summary>
		/// The rows in display order. Heading clicks sort this list only, so fullDataList keeps its
		/// order and positions found with IndexOf there stay stable.
		/// </summary>
		protected List<RowValue> filteredList = new List<RowValue>();
		/// <summary>
		/// Index of the first scrollable column. Column 0 is always drawn, and columns 1 to
		/// ColumnOffset-1 are hidden. Update keeps it between 1 and columns.Count-1.
		/// </summary>
		protected int ColumnOffset = 1;
		protected int itemOffset = 0;
		/// <summary>
		/// Index into filteredList of the row under the mouse, or -1. DrawOverlay sets it, and
		/// Update reads it on the following frame.
		/// </summary>
		protected int itemIDAtMouse = -1;
		protected List<Column> columns;
		protected List<RowValue> fullDataList;
		protected int currentColumn = 0;

		/// <summary>
		/// Cell where an Alt-held enum selection began; -1 when none is active.
		/// </summary>
		protected int altBegunColumn = -1;
		protected int altBegunRow = -1;
		/// <summary>
		/// Index into the unsorted enum value list of the option under the mouse in the Alt
		/// overlay, or -1.
		/// </summary>
		protected int altValue = -1;
		Type currentEnumType = typeof(ItemTrait);

		/// <summary>
		/// Editor that a cell's LeftClickValue returned. While tableMode is EditorMode it takes
		/// over Update and DrawOverlay until it reports Finished.
		/// </summary>
		EditorMode embeddedEditorMode;
		protected TableMode tableMode = TableMode.Edit;

		protected enum TableMode { Edit, ColumnFilter, DataFilter, EditorMode }

		GUIControlChecklist columnFilter;

		/// <summary>
		/// Position in fullDataList that gets the gold marker; -1 marks nothing.
		/// </summary>
		int selected = -1;
		/// <summary>
		/// When set, the table works as a picker: Enter reports the hovered row's fullDataList
		/// index through this callback.
		/// </summary>
		Action<int> setNewConnected;


		int mouseoverColumnHeading = -1;

		/// <summary>
		/// The checklist offers every ColumnType. ChangedChecklist and SetupColumnFiltering treat
		/// option position i as the ColumnType with value i.
		/// </summary>
		public Editor_TableBase() {
			IsMainViewVisible = false;

			columnFilter = new GUIControlChecklist(new Rectangle(10, 100, 300, BaseGame.GameWindowHeight - 20), "Columns", UtilityFunctions.GetEnumValues(typeof(ColumnType)));
			columnFilter.ChangedCheckOnList = ChangedChecklist;
		}

		/// <summary>
		/// Turns on picker behaviour. The callback receives the chosen row's index in fullDataList,
		/// not in the sorted filteredList.
		/// </summary>
		protected void SetupSelected(int selected, Action<int> setNewConnected) {
			this.selected = selected;
			this.setNewConnected = setNewConnected;
		}

		/// <summary>
		/// Rebuilds columns from the ticked checklist options, in ColumnType order. Each column is
		/// built from its type alone, so names, widths and tooltips given in a subclass setup are
		/// not carried over.
		/// </summary>
		private void ChangedChecklist() {
			columns.Clear();
			for (int i = 0; i < columnFilter.FullOptionCount; i++) {
				if (columnFilter.IsIDChecked(i)) {
					columns.Add(new Column { type = (ColumnType)i });
				}
			}
		}

		/// <summary>
		/// Ticks the checklist entries that match the current columns. It needs columns to be
		/// assigned first, which is why subclasses call it after building their column list.
		/// </summary>
		protected void SetupColumnFiltering() {
			columnFilter.UntickAll();
			for (int i = 0; i < columns.Count; i++) {
				columnFilter.SetIDChecked((int)columns[i].type, true);
			}
		}

		/// <summary>
		/// Copies every entry of fullDataList into filteredList in its original order, which also
		/// drops any earlier sort.
		/// </summary>
		protected void RefreshFilteredList() {
			filteredList.Clear();
			for (int i = 0; i < fullDataList.Count; i++) {
				filteredList.Add(fullDataList[i]);
			}
		}

		protected abstract void SaveData();

		protected virtual void AddEntry() {

		}

		/// <summary>
		/// Runs once per frame. The checklist and embedded-editor modes take all input and return
		/// early. Otherwise it handles picking, adding, compiling, scrolling, Alt enum selection,
		/// column scrolling, sorting and value edits, and Ctrl+S to save.
		/// </summary>
		public override void Update() {
			if (tableMode == TableMode.ColumnFilter) {
				columnFilter.Update();
				// Escape or Enter closes the column checklist. Columns are already up to date
				// because ChangedChecklist runs on each tick change.
				if (BaseGame.WasKeyPressed_Old(Keys.Escape) || BaseGame.WasKeyPressed_Old(Keys.Enter)) {
					tableMode = TableMode.Edit;
				}
				return;
			}

			if (tableMode == TableMode.EditorMode) {
				embeddedEditorMode.Update();
				// Cleanup runs once, when the embedded editor finishes, before control returns to
				// the table.
				if (embeddedEditorMode.Finished) {
					embeddedEditorMode.Cleanup();
					tableMode = TableMode.Edit;
				}
				return;
			}

			ExitModeCheck();

			if (setNewConnected != null) {
				if (BaseGame.WasKeyPressed_Old(Keys.Enter) && itemIDAtMouse != -1) {
					// Data is saved before the callback runs and the mode is marked Finished.
					SaveData();
					setNewConnected(fullDataList.IndexOf(filteredList[itemIDAtMouse]));
					Finished = true;
				}
			}

			if (BaseGame.WasKeyPressed_Old(Keys.OemPlus)) {
				AddEntry();
			}

			if (BaseGame.WasKeyPressed(Keys.F7)) {
				CustomCompile();
			}

			// Wheel scrolling is only active when there are more rows than fit. For example, a
			// 720-pixel window fits (720-150)/40 = 14 rows. With Shift held, the wheel adjusts
			// values further down instead.
			if (filteredList.Count > (BaseGame.GameWindowHeight - 150) / 40) {
				if (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && !BaseGame.IsShiftDown()) {
					// Scrolls down by 5 and clamps to Count-6. With 20 rows and itemOffset 12, the
					// offset goes to 17 and is then clamped to 14.
					if (itemOffset < filteredList.Count - 6) itemOffset += 5;
					if (itemOffset > filteredList.Count - 6) itemOffset = filteredList.Count - 6;
				}
				if (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && !BaseGame.IsShiftDown()) {
					if (itemOffset > 5) itemOffset -= 5;
					else itemOffset = 0;
				}
			}

			// Pressing Alt over a cell whose row reports an enum type for that column starts an
			// enum selection. It records the enum type, the column and the row.
			if (BaseGame.IsKeyJustDown_Old(Keys.LeftAlt) || BaseGame.IsKeyJustDown_Old(Keys.RightAlt)) {
				if (itemIDAtMouse != -1) {
					Type enumType = filteredList[itemIDAtMouse].GetEnumToSet(columns[currentColumn].type);
					if (enumType != null) {
						currentEnumType = enumType;
						altBegunColumn = currentColumn;
						if (itemIDAtMouse != -1) {
							altBegunRow = itemIDAtMouse;
						}
					}
				}
			} else if (!BaseGame.IsAltDown() && altBegunColumn != -1) {
				altBegunColumn = -1;
				altBegunRow = -1;
			}

			// While Alt is held, a left click writes the hovered enum option into the recorded
			// cell. The early return then blocks every other edit and navigation input.
			if (BaseGame.IsAltDown()) {
				if (BaseGame.mouseInput.mouseLeftClickedOnScreen && altValue != -1 && altBegunRow != -1) {
					filteredList[altBegunRow].SetValue(columns[altBegunColumn].type, altValue);
				}
				return;
			}

			if (BaseGame.WasKeyPressed_Old(Keys.Left)) {
				ColumnOffset--;
				if (ColumnOffset < 1) ColumnOffset = 1;
			}
			if (BaseGame.WasKeyPressed_Old(Keys.Right)) {
				ColumnOffset++;
				if (ColumnOffset > columns.Count - 1) ColumnOffset = columns.Count - 1;
			}
			if (BaseGame.WasKeyPressed_Old(Keys.Home)) {
				itemOffset = 0;
			}
			if (BaseGame.WasKeyPressed_Old(Keys.End)) {
				itemOffset = filteredList.Count - 1;
			}
			// Clicking a heading sorts the visible rows by that column using RowValue.CompareTo.
			// Otherwise, clicking the filter icon opens the column checklist.
			if (mouseoverColumnHeading != -1 && BaseGame.mouseInput.mouseLeftClickedOnScreen) {
				filteredList.Sort((setA, setB) => {
					return setA.CompareTo(setB, columns[mouseoverColumnHeading].type);
				});
			} else if (mouseOverFilter && BaseGame.mouseInput.mouseLeftClickedOnScreen) {
				tableMode = TableMode.ColumnFilter;
			}

			// Value edits use the row under the mouse and the column under the mouse, both taken
			// from the last DrawOverlay.
			if (itemIDAtMouse != -1) {
				if (currentColumn >= 0 && currentColumn < columns.Count) {
					// Up or Shift+wheel-up adds 1, or 10 with Shift. With Ctrl, the change applies
					// to the hovered row and every row after it in filteredList.
					if (BaseGame.WasKeyPressed(Keys.Up) || ((BaseGame.mouseInput.GetScrollWheelDifference() > 0 && BaseGame.IsShiftDown()))) {
						int change = 1;
						if (BaseGame.IsShiftDown()) change = 10;

						if (BaseGame.IsCtrlDown()) {
							for (int i = itemIDAtMouse; i < filteredList.Count; i++) {
								filteredList[i].AdjustValue(columns[currentColumn].type, change);
							}
						} else {
							filteredList[itemIDAtMouse].AdjustValue(columns[currentColumn].type, change);
						}

					}
					if (BaseGame.WasKeyPressed(Keys.Down) || ((BaseGame.mouseInput.GetScrollWheelDifference() < 0 && BaseGame.IsShiftDown()))) {
						int change = -1;
						if (BaseGame.IsShiftDown()) change = -10;

						if (BaseGame.IsCtrlDown()) {
							for (int i = itemIDAtMouse; i < filteredList.Count; i++) {
								filteredList[i].AdjustValue(columns[currentColumn].type, change);
							}
						} else {
							filteredList[itemIDAtMouse].AdjustValue(columns[currentColumn].type, change);
						}
					}

					// A left click may return an editor for the cell. A non-null result switches
					// the table into EditorMode.
					if (BaseGame.mouseInput.mouseLeftClickedOnScreen) {
						embeddedEditorMode = filteredList[itemIDAtMouse].LeftClickValue(columns[currentColumn].type);
						if (embeddedEditorMode != null) {
							tableMode = TableMode.EditorMode;
						}
					}
					if (BaseGame.mouseInput.mouseRightClickedOnScreen) {
						filteredList[itemIDAtMouse].RightClickValue(columns[currentColumn].type);
					}
				}
			}

			if (BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown()) {
				SaveData();
			}
		}

		/// <summary>
		/// Hook for F7; does nothing unless a subclass overrides it.
		/// </summary>
		protected virtual void CustomCompile() {

		}

		/// <summary>
		/// Draws the table and records the hover state that Update uses. currentColumn falls back
		/// to 0 unless a heading span contains the mouse X.
		/// </summary>
		internal override void DrawOverlay(BaseGame game) {
			game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.BlanchedAlmond);
			// While an embedded editor is active, only the background and that editor are drawn.
			if (tableMode == TableMode.EditorMode) {
				embeddedEditorMode.DrawOverlay(game);
				return;
			}

			TextPopup = "";

			Rectangle filterTickRect = new Rectangle(BaseGame.GameWindowWidth - 30, 10, 20, 20);
			game.DrawGUITexture(GUIControlBase.FILTER, filterTickRect, Color.White);
			mouseOverFilter = filterTickRect.Intersects(BaseGame.mouseInput.MousePosition);

			itemIDAtMouse = -1;

			int startY = 20;
			int startX = 10;
			currentColumn = 0;
			mouseoverColumnHeading = -1;
			// Headings start at x=10, each column taking its width plus an 8-pixel gap. With a
			// 250-wide first column, column 0 spans 10–260 and the next one starts at 268. Hidden
			// columns take no space.
			for (int i = 0; i < columns.Count; i++) {
				if (i <= 0 || i >= ColumnOffset) {
					if (DrawHeadingIsMouseOver(game, columns[i].Name, startX, startX + columns[i].Width, startY, i)) {
						mouseoverColumnHeading = i;
					}
					startX += columns[i].Width + 8;
				}
			}

			// Row band: it starts at y=100, is 40 pixels tall and moves down one band per drawn
			// row.
			Rectangle betweenLine = new Rectangle(50, 100, BaseGame.GameWindowWidth - 110, 40);

			for (int item = itemOffset; item < filteredList.Count; item++) {
				game.DrawColoredRectangle(betweenLine, betweenLine.Intersects(BaseGame.mouseInput.MousePosition) ? Color.SlateGray : Color.Black);

				// Gold marker for the row whose fullDataList position equals selected.
				if (selected == fullDataList.IndexOf(filteredList[item])) {
					game.DrawColoredRectangle(new Rectangle(10, betweenLine.Y, 30, betweenLine.Height), Color.Gold);
				}

				UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, betweenLine.Location - new Point(0, 4), betweenLine.Width);
				UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(betweenLine.X, betweenLine.Bottom - 4), betweenLine.Width);
				filteredList[item].DrawName(game, new Vector2(50, betweenLine.Y + 16));

				startX = 10;
				// Cell positions follow the same layout as the headings, so a cell sits under its
				// heading.
				for (int col = 0; col < columns.Count; col++) {
					if (ColumnOffset == 0 || col <= 0 || col >= ColumnOffset) {
						filteredList[item].DrawCentered(game, new Vector2(startX + columns[col].Width / 2, betweenLine.Y + 30), columns[col].type);
						filteredList[item].Draw(game, new Vector2(startX, betweenLine.Y + 16), columns[col].type);
						startX += columns[col].Width + 8;
					}
				}

				// The hovered row is matched by mouse Y alone, strictly inside the band.
				if (BaseGame.mouseInput.MousePosition.Y > betweenLine.Y && BaseGame.mouseInput.MousePosition.Y < betweenLine.Bottom) {
					itemIDAtMouse = item;
				}

				betweenLine.Y += betweenLine.Height;
				// Drawing stops at the first row whose bottom passes the window height, so rows
				// past that point cannot be hovered.
				if (betweenLine.Bottom > BaseGame.GameWindowHeight) break;
			}

			// Shows the tooltip of the hovered column, or of column 0 when no heading span is
			// under the mouse.
			if (columns.Count > currentColumn && currentColumn >= 0 && columns[currentColumn].Tooltip != "") {
				game.DrawStyledString(columns[currentColumn].Tooltip, new Vector2(10, 70), TextStyleEnum.PaintHorrorAcceptBad, TextAlignment.LEFT);
			}

			// Alt overlay: darkens the screen and lists the enum's names sorted alphabetically,
			// with the cell's current value drawn as the active box.
			if (altBegunColumn != -1) {
				game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * .7f);
				game.DrawStyledString("Setting " + columns[altBegunColumn].type + " value for " + filteredList[altBegunRow].Name, new Vector2(10, 40), TextStyleEnum.PaintHorrorAcceptBad, TextAlignment.LEFT);

				int startYbox = 80;
				Point current = new Point(10, startYbox);
				altValue = -1;
				var enumValues2 = UtilityFunctions.GetEnumValueList(currentEnumType);
				var enumValues = new List<string>(enumValues2);
				enumValues.Sort();
				for (int traitIdx = 0; traitIdx < enumValues.Count; traitIdx++) {
					// Looks up display text under the key "Trait" plus the enum name. An empty
					// result falls back to the raw name.
					string enumName = TextManager.GiveMeTextFromSingleLineGroup("Trait" + enumValues[traitIdx], null, false, "");
					// The cell's current value is compared with the position in the sorted list.
					if (filteredList[altBegunRow].GetEnumValue(columns[altBegunColumn].type) == traitIdx) {
						if (UI_Helpers.DrawMiniBox(game, enumName != "" ? enumName : enumValues[traitIdx].ToString(), current, true).Intersects(BaseGame.mouseInput.MousePosition)) {
							// altValue holds the position in the unsorted list from
							// GetEnumValueList, not in the sorted display order. SetValue receives
							// that position.
							altValue = enumValues2.IndexOf(enumValues[traitIdx]);
						}
					} else {
						if (UI_Helpers.DrawInactiveMiniBoxIsMouseOver(game, enumName != "" ? enumName : enumValues[traitIdx].ToString(), current)) {
							altValue = enumValues2.IndexOf(enumValues[traitIdx]);
						}
					}
					// Boxes stack 50 pixels apart. When the next one would pass the window bottom,
					// a new column starts 200 pixels to the right, back at y=80.
					current.Y += 50;
					if (current.Y + 50 > BaseGame.GameWindowHeight) {
						current.X += 200;
						current.Y = startYbox;
					}
				}

			}

			if (tableMode == TableMode.ColumnFilter) {
				columnFilter.Draw(game);
			}

			if (TextPopup != "") {
				UI_Helpers.DrawBoxWithText(game, TextPopup, new Point(0, 5), GameStatePlayGame.PaperTileBoxSource);
			}

		}

		bool mouseOverFilter;

		/// <summary>
		/// Draws one heading. A mouse X strictly inside the span sets currentColumn as a side
		/// effect and uses the highlight style. It returns true only when the mouse Y is also
		/// within 50 pixels below starty, and in that case it skips the separator lines.
		/// </summary>
		private bool DrawHeadingIsMouseOver(BaseGame game, string text, int startx, int endx, int starty, int colIdx) {
			if (BaseGame.mouseInput.MousePosition.X > startx && BaseGame.mouseInput.MousePosition.X < endx) {
				currentColumn = colIdx;
				game.DrawStyledString(text, new Vector2((endx - startx) / 2 + startx, starty + 30), TextStyleEnum.MAGSCROLL_WHITE, TextAlignment.CENTER, null, endx - startx - 15);
				if (BaseGame.mouseInput.MousePosition.Y > starty && BaseGame.mouseInput.MousePosition.Y < starty + 50) {
					return true;
				}
			} else {
				game.DrawStyledString(text, new Vector2((endx - startx) / 2 + startx, starty + 30), TextStyleEnum.PaintHorrorAcceptBad, TextAlignment.CENTER, null, endx - startx - 15);
			}

			game.DrawLine(Color.Black, new Vector2(startx, 0), new Vector2(startx, 50), 2);
			game.DrawLine(Color.Black, new Vector2(endx, 0), new Vector2(endx, 50), 2);

			return false;
		}
	}

	/// <summary>
	/// Table over LootManager.EAItems showing item cost and counts. Its SaveData only shows a
	/// banner.
	/// </summary>
	class Editor_TestTable : Editor_TableBase {
		public Editor_TestTable() {
			columns = new List<Column>();

			columns.Add(new Column { type = ColumnType.RowName, Width = 250 });
			columns.Add(new Column { type = ColumnType.Cost });
			columns.Add(new Column { type = ColumnType.NPC_Like_Count });
			columns.Add(new Column { type = ColumnType.NPC_Dislike_Count });
			columns.Add(new Column { type = ColumnType.Recipe_Count });
			columns.Add(new Column { type = ColumnType.Level_Count });
			columns.Add(new Column { type = ColumnType.Loottable_Count });

			SetupColumnFiltering();

			fullDataList = new List<RowValue>();
			foreach (PickupableObject item in LootManager.EAItems) {
				fullDataList.Add(new ItemValue(item) { Name = item.Name });
			}
			RefreshFilteredList();
		}

		protected override void SaveData() {
			BaseGame.AddBanner("This is just a test table view with no saving");
		}
	}

	/// <summary>
	/// Shop spawn table. The bracket keys cycle between the Apothecary, Blacksmith and GoodsStore
	/// level lists, and SaveData saves shopBalance.
	/// </summary>
	class Editor_ShopSpawn : Editor_TableBase {
		ShopType toedit = ShopType.Apothecary;
		public Editor_ShopSpawn() {
			SetupDataSet();
		}

		private void SetupDataSet() {

			SetupForShopType(toedit);
			RefreshFilteredList();
		}

		/// <summary>
		/// Rebuilds both columns and rows for one shop type. Each row wraps a shopBalance level
		/// list and an index in it, and its label counts from 1. The shared Stat columns come
		/// first, then a set of spawn columns for that shop type.
		/// </summary>
		private void SetupForShopType(ShopType shoptype) {
			fullDataList = new List<RowValue>();

			columns = new List<Column>();

			columns.Add(new Column { type = ColumnType.RowName, Width = 250 });
			columns.Add(new Column("XP") { type = ColumnType.Stat1, Width = 100 });
			columns.Add(new Column("Upgrade 1") { type = ColumnType.Stat19, Width = 170 });
			columns.Add(new Column("Upgrade 2") { type = ColumnType.Stat20, Width = 170 });
			columns.Add(new Column("Hour Spread") { type = ColumnType.Stat2, Width = 120 });

			int width = 150;

			if (shoptype == ShopType.Apothecary) {
				columns.Add(new Column("Patient spawn chance") { type = ColumnType.Stat3, Width = width });
				columns.Add(new Column("Patient dicerolls per spawn") { type = ColumnType.Stat4, Width = width });
				columns.Add(new Column("Patient spawnrate") { type = ColumnType.Stat5, Width = width });
				columns.Add(new Column("Tradein spawn chance") { type = ColumnType.Stat7, Width = width });
				columns.Add(new Column("Tradein dicerolls per spawn") { type = ColumnType.Stat8, Width = width });
				columns.Add(new Column("Tradein spawnrate") { type = ColumnType.Stat9, Width = width });

				for (int idx = 0; idx < GameStatePlayGame.shopBalance.worldRepApothLevels.Count; idx++) {
					fullDataList.Add(new ShopSpawnerValue(GameStatePlayGame.shopBalance.worldRepApothLevels, idx, "Apoth Level " + (idx + 1)));
				}
			} else if (shoptype == ShopType.Blacksmith) {
				columns.Add(new Column("Customer spawn chance") { type = ColumnType.Stat3, Width = width });
				columns.Add(new Column("Customer dicerolls per spawn") { type = ColumnType.Stat4, Width = width });
				columns.Add(new Column("Customer spawnrate") { type = ColumnType.Stat5, Width = width });
				columns.Add(new Column("Browser spawn chance") { type = ColumnType.Stat7, Width = width });
				columns.Add(new Column("Browser dicerolls per spawn") { type = ColumnType.Stat8, Width = width });
				columns.Add(new Column("Browser spawnrate") { type = ColumnType.Stat9, Width = width });
				columns.Add(new Column("Tradein spawn chance") { type = ColumnType.Stat11, Width = width });
				columns.Add(new Column("Tradein dicerolls per spawn") { type = ColumnType.Stat12, Width = width });
				columns.Add(new Column("Tradein spawnrate") { type = ColumnType.Stat13, Width = width });

				for (int idx = 0; idx < GameStatePlayGame.shopBalance.worldRepBlacksmithLevels.Count; idx++) {
					fullDataList.Add(new ShopSpawnerValue(GameStatePlayGame.shopBalance.worldRepBlacksmithLevels, idx, "Blacksmith Level " + (idx + 1)));
				}
			} else if (shoptype == ShopType.GoodsStore) {
				columns.Add(new Column("Customer spawn chance") { type = ColumnType.Stat3, Width = width });
				columns.Add(new Column("Customer dicerolls per spawn") { type = ColumnType.Stat4, Width = width });
				columns.Add(new Column("Customer spawnrate") { type = ColumnType.Stat5, Width = width });
				columns.Add(new Column("Window spawn chance") { type = ColumnType.Stat7, Width = width });
				columns.Add(new Column("Window dicerolls per spawn") { type = ColumnType.Stat8, Width = width });
				columns.Add(new Column("Window spawnrate") { type = ColumnType.Stat9, Width = width });
				columns.Add(new Column("Tradein spawn chance") { type = ColumnType.Stat11, Width = width });
				columns.Add(new Column("Tradein dicerolls per spawn") { type = ColumnType.Stat12, Width = width });
				columns.Add(new Column("Tradein spawnrate") { type = ColumnType.Stat13, Width = width });
				columns.Add(new Column("Animalbuy spawn chance") { type = ColumnType.Stat15, Width = width });
				columns.Add(new Column("Animalbuy dicerolls per spawn") { type = ColumnType.Stat16, Width = width });
				columns.Add(new Column("Animalbuy spawnrate") { type = ColumnType.Stat17, Width = width });

				for (int idx = 0; idx < GameStatePlayGame.shopBalance.worldRepGoodStoreLevels.Count; idx++) {
					fullDataList.Add(new ShopSpawnerValue(GameStatePlayGame.shopBalance.worldRepGoodStoreLevels, idx, "Goodstore Level " + (idx + 1)));
				}
			}
			SetupColumnFiltering();

			RefreshFilteredList();
		}

		public override void Update() {
			// The base input runs first, so a bracket press in the same frame rebuilds the table
			// after any edits.
			base.Update();
			// '[' cycles Apothecary → Blacksmith → GoodsStore → Apothecary; ']' cycles the other
			// way.
			if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets)) {
				if (toedit == ShopType.Blacksmith) {
					toedit = ShopType.GoodsStore;
				} else if (toedit == ShopType.Apothecary) {
					toedit = ShopType.Blacksmith;
				} else {
					toedit = ShopType.Apothecary;
				}
				SetupForShopType(toedit);
			}
			if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets)) {
				if (toedit == ShopType.Blacksmith) {
					toedit = ShopType.Apothecary;
				} else if (toedit == ShopType.Apothecary) {
					toedit = ShopType.GoodsStore;
				} else {
					toedit = ShopType.Blacksmith;
				}
				SetupForShopType(toedit);
			}
		}

		protected override void SaveData() {
			GameStatePlayGame.shopBalance.Save();
		}
	}

	/// <summary>
	/// Table over the apothecary level list with fixed Stat columns. SaveData does nothing here.
	/// </summary>
	class Editor_GenericTable : Editor_TableBase {

		public Editor_GenericTable() {
			SetupDataSet();
		}

		private void SetupDataSet() {
			columns = new List<Column>();
			columns.Add(new Column { type = ColumnType.RowName, Width = 250 });
			columns.Add(new Column("XP") { type = ColumnType.Stat1 });
			columns.Add(new Column("Hour Spread") { type = ColumnType.Stat2 });
			columns.Add(new Column("Patient") { type = ColumnType.Stat3 });
			columns.Add(new Column("Patient") { type = ColumnType.Stat4 });
			columns.Add(new Column("Patient") { type = ColumnType.Stat5 });
			columns.Add(new Column("Tradein") { type = ColumnType.Stat7 });
			columns.Add(new Column("Tradein") { type = ColumnType.Stat8 });
			columns.Add(new Column("Tradein") { type = ColumnType.Stat9 });

			SetupColumnFiltering();

			fullDataList = new List<RowValue>();
			for (int idx = 0; idx < GameStatePlayGame.shopBalance.worldRepApothLevels.Count; idx++) {
				fullDataList.Add(new ShopSpawnerValue(GameStatePlayGame.shopBalance.worldRepApothLevels, idx, "Apoth Level " + (idx + 1)));
			}

			RefreshFilteredList();
		}

		/// <summary>
		/// Builds a slider for each public field of targetType that has a FloatCounter or Counter
		/// attribute, with FloatCounter checked first. A field's Tooltip attribute is attached to
		/// its slider. The sliders are wrapped in a StatValue labelled with index+1.
		/// </summary>
		private RowValue CreateStatValue(object target, Type targetType, int index) {
			List<GUIControlSlider> sliders = new List<GUIControlSlider>();

			if (targetType != null) {
				int idx = 0;
				foreach (System.Reflection.FieldInfo field in targetType.GetFields()) {
					GUIControlSlider slider = null;
					FloatCounterAttribute floatAttrib = UtilityFunctions.TryGetAttribute<FloatCounterAttribute>(field, true);
					if (floatAttrib != null) {
						MonoProtoFramework.Debug.FloatVariable var = floatAttrib.GetFloatVariable(field, target);
						var.Text = "{0}";
						slider = BaseGame.CreateSliderForDebug(field, target, var);
					} else {
						CounterAttribute intAttrib = UtilityFunctions.TryGetAttribute<CounterAttribute>(field, true);
						if (intAttrib != null) {
							MonoProtoFramework.Debug.IntVariable var = intAttrib.GetIntVariable(field, target);
							var.Text = "{0}";
							slider = BaseGame.CreateSliderForDebug(field, target, var);
						}
					}

					if (slider != null) {
						TooltipAttribute tooltip = UtilityFunctions.TryGetAttribute<TooltipAttribute>(field, true);
						if (tooltip != null) {
							slider.SetTooltip(tooltip.Text, Vector2.Zero);
						}
						sliders.Add(slider);
						idx++;
						// The count covers only fields that got a slider, so the 21st such field
						// throws.
						if (idx > 20) {
							throw new Exception("Currently only 20 stats are handled");
						}
					}
				}
			}

			return new StatValue(sliders, " " + (index + 1));
		}

		/// <summary>
		/// Adds one column per public field, named after the field, with types counting up from
		/// ColumnType.Stat1 by adding to the enum. Every field counts here, with or without a
		/// counter attribute, and the 21st field throws.
		/// </summary>
		private void SetupColumnsForStat(Type inType) {
			if (inType != null) {
				int idx = 0;
				foreach (System.Reflection.FieldInfo field in inType.GetFields()) {
					columns.Add(new Column(field.Name) { type = ColumnType.Stat1 + idx });
					idx++;

					TooltipAttribute tooltip = UtilityFunctions.TryGetAttribute<TooltipAttribute>(field, true);
					if (tooltip != null) {
						columns[columns.Count - 1].Tooltip = tooltip.Text;
					}

					if (idx > 20) {
						throw new Exception("Currently only 20 stats are handled");
					}
				}
			}

		}

		protected override void SaveData() {
		}
	}


}
