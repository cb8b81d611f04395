/*
 * Editor mode for placing named rectangular regions on the current level and saving them. Regions
 * live in per-level lists in the shared LevelRegionManager.LevelRegions dictionary. Every method
 * edits the list returned by GetCurrentLevelRegions, so adding, sorting or removing there changes
 * the stored data. Update handles saving, region buttons, the add controls and Ctrl-drag resizing
 * of the selected region. Draw paints regions in the world, and DrawOverlay paints the panel,
 * where each LevelRegion lazily builds its own buttons.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    internal class Editor_Regions : EditorMode
    {
        public GUIControlTextBox AddRegionTextBox;
        public GUIControlButton AddRegionButton;

        public int CurrentLevelID;

        public List<GUIControlBase> Controls = new List<GUIControlBase>();

        /// <summary>
        /// The drag start becomes the selected region's top-left corner; IsMouseDragging stays true
        /// until Ctrl is released or a left click ends it.
        /// </summary>
        public Point MouseDraggingPosition;
        public bool IsMouseDragging;

        public static readonly Point RegionControlsStartPosition = new Point(10, 200);

        public Editor_Regions()
        {
            CurrentLevelID = GameStateGameModeEditor.GetCurrentMapID();

            ReloadLevel();

            IsMainViewVisible = true;
            DrawInWorld = true;

            AddRegionTextBox = new GUIControlTextBox(new Rectangle(10, 75, 250, 30), "");
            Controls.Add(AddRegionTextBox);

            AddRegionButton = new GUIControlButton(new Rectangle(10, 125, 80, 20), "Add Region");
            AddRegionButton.Clicked += AddRegionButton_Clicked;
            Controls.Add(AddRegionButton);
        }

        /// <summary>
        /// Adds a 50 by 50 region at the origin named from AddRegionTextBox.Name and makes it the
        /// only selected region; a blank name, or one already used on this level, returns without
        /// change.
        /// </summary>
        public void AddRegionButton_Clicked(object sender)
        {
            List<LevelRegion> regions = GetCurrentLevelRegions();

            if (string.IsNullOrWhiteSpace(AddRegionTextBox.Name))
            {
                return;
            }

            if(regions.Where(r => r.Name == AddRegionTextBox.Name).Any())
            {
                return;
            }

            LevelRegion newRegion = new LevelRegion
            {
                LevelID = CurrentLevelID,
                Name = AddRegionTextBox.Name,
                Bounds = new Rectangle(0, 0, 50, 50)
            };

            regions.Add(newRegion);
            // Name order fixes the order of the overlay rows, so the new region's row lands
            // alphabetically rather than at the end.
            regions.Sort((x, y) => x.Name.CompareTo(y.Name));

            SelectRegion(newRegion);
        }

        public LevelRegion GetSelectedRegion()
        {
            var allRegions = GetCurrentLevelRegions();
            foreach (var region in allRegions)
            {
                if(region.IsSelected)
                {
                    return region;
                }
            }
            return null;
        }

        public void SelectRegion(LevelRegion region)
        {
            var allRegions = GetCurrentLevelRegions();
            foreach (var _region in allRegions)
            {
                _region.IsSelected = false;
            }
            region.IsSelected = true;
        }

        /// <summary>
        /// The first request for a level creates and registers an empty list, so callers always get
        /// the stored instance and their changes are what the dictionary holds.
        /// </summary>
        public List<LevelRegion> GetCurrentLevelRegions()
        {
            if (!LevelRegionManager.LevelRegions.TryGetValue(CurrentLevelID, out var regions))
            {
                regions = new List<LevelRegion>();
                LevelRegionManager.LevelRegions.Add(CurrentLevelID, regions);
            }

            return regions;
        }

        public void ReloadLevel()
        {
        }

        public override void Update()
        {
            // A map change ends the frame after switching levels, so no input or drag reaches the
            // new level's regions until the next frame.
            if (CurrentLevelID != GameStateGameModeEditor.GetCurrentMapID())
            {
                CurrentLevelID = GameStateGameModeEditor.GetCurrentMapID();
                ReloadLevel();
                return;
            }

            MonoProtoFramework.BaseGame.CheckCameraAndZoomInput(Rectangle.Empty);

            var regions = GetCurrentLevelRegions();
            var selectedRegion = GetSelectedRegion();

            ExitModeCheck();
            CheckInput(regions);

            // Counting down keeps the indices of regions still to visit valid if a Delete click
            // removes a region from the list during its update.
            for (int i = regions.Count - 1; i >= 0; i--)
            {
                var region = regions[i];
                region.UpdateControls();
            }

            foreach (var c in Controls)
            {
                if(c.Active)
                {
                    c.Update();
                }
            }

            Point mousePosition = MonoProtoFramework.BaseGame.MouseRelativePosition.Location;

            if(!IsMouseDragging)
            {
                if(MonoProtoFramework.BaseGame.IsCtrlDown() && MonoProtoFramework.BaseGame.mouseInput.MouseLeftButtonJustPressed)
                {
                    IsMouseDragging = true;
                    MouseDraggingPosition = mousePosition;
                }
            }
            else
            {
                if(!MonoProtoFramework.BaseGame.IsCtrlDown() || MonoProtoFramework.BaseGame.mouseInput.mouseLeftClicked)
                {
                    IsMouseDragging = false;
                }
            }

            // Dragging needs a selection, which also keeps the code below from touching a null
            // region.
            if(selectedRegion == null)
            {
                IsMouseDragging = false;
            }

            if(IsMouseDragging)
            {
                // Bounds run from the drag start to the mouse, clamped to at least 1 by 1: start
                // (100, 100) and mouse (80, 150) give size (-20, 50), so the region becomes 1 wide
                // and 50 high; dragging left or up collapses that side instead of flipping it.
                if(mousePosition != MouseDraggingPosition)
                {
                    selectedRegion.Bounds.Location = MouseDraggingPosition;
                    selectedRegion.Bounds.Size = new Point(mousePosition.X - MouseDraggingPosition.X, mousePosition.Y - MouseDraggingPosition.Y);
                    if (selectedRegion.Bounds.Width < 1) selectedRegion.Bounds.Width = 1;
                    if(selectedRegion.Bounds.Height < 1) selectedRegion.Bounds.Height = 1;
                }
            }
        }

        internal override void Draw(MonoProtoFramework.BaseGame game)
        {
            var regions = GetCurrentLevelRegions();

            foreach (var region in regions)
            {
                // The name is centred by subtracting half its measured size from the region
                // centre: a 50 by 50 region at the origin with a 40 by 12 name draws the text at
                // (5, 19).
                var nameSize = GlobalFonts.GUIFont.MeasureString(region.Name);
                game.DrawColoredRectangleWithOutline(region.Bounds, Color.White, new Color(0, 60, 0, 150), 3);
                game.DrawString(region.Name, region.Bounds.Center.ToVector2() - new Vector2(nameSize.X/2, nameSize.Y/2), Color.White);
            }
        }

        internal override void DrawOverlay(MonoProtoFramework.BaseGame game)
        {
            var regions = GetCurrentLevelRegions();

            game.DrawStyledString("Regions Editor", new Vector2(10, 20), TextStyleEnum.Small);

            foreach (var c in Controls)
            {
                if(c.Active)
                {
                    c.Draw(game, TextStyleEnum.Default);
                }
            }

            // Passed by reference so each region draws its row and moves the position down 25
            // pixels, giving rows at y 200, 225, 250 and so on.
            var controlPos = RegionControlsStartPosition;
            foreach (var region in regions)
            {
                region.DrawControls(this, game, ref controlPos);
            }
        }

        private void CheckInput(List<LevelRegion> currentLevelRegions)
        {
            if(MonoProtoFramework.BaseGame.IsCtrlDown() && MonoProtoFramework.BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.S, false))
            {
                LevelRegionManager.Save();
                MonoProtoFramework.BaseGame.AddBanner("Level regions saved.");
            }
        }
    }

    /// <summary>
    /// A named rectangle on one level. LevelID, ID, Bounds and Name are what JSON keeps; selection,
    /// GUI controls and polygon caches are JsonIgnore and rebuilt on demand.
    /// </summary>
    public class LevelRegion
    {
        [JsonIgnore]
        private Polygon _polygon;
        [JsonIgnore]
        private DrawablePolygon _drawablePolygon;

        public int LevelID;
        public string ID = System.Guid.NewGuid().ToString();
        public Rectangle Bounds;
        public string Name;

        [JsonIgnore]
        public bool IsSelected;
        [JsonIgnore]
        public GUIControlLabel NameLabel;
        [JsonIgnore]
        public GUIControlButton SelectButton;
        [JsonIgnore]
        public GUIControlButton DeleteButton;

        /// <summary>
        /// Built from Bounds on first read and reset to the current Bounds on every later read, so
        /// hit tests follow Bounds edits made by dragging.
        /// </summary>
        [JsonIgnore]
        public Polygon Polygon
        {
            get
            {
                if (_polygon == null)
                {
                    _polygon = Polygon.CreateForOval(Bounds);
                }
                else
                {
                    _polygon.SetOval(Bounds);
                }
                return _polygon;
            }
        }

        [JsonIgnore]
        public DrawablePolygon DrawablePolygon
        {
            get
            {
                if (_drawablePolygon == null)
                {
                    _drawablePolygon = new DrawablePolygon(Polygon);
                }
                return _drawablePolygon;
            }
        }

        public LevelRegion()
        {
        }

        /// <summary>
        /// Tests the centre of the sim's movement location against Polygon, which CreateForOval
        /// builds from Bounds, not against the Bounds rectangle; a null sim is never inside.
        /// </summary>
        public bool ContainsSim(ScriptSimBase sim)
        {
            if (sim == null)
            {
                return false;
            }

            return Polygon.PointInside(sim.moveComp.Location.Center);
        }

        public bool ContainsPlayer()
        {
            return Polygon.PointInside(GameStatePlayGame.player.MovementComp.Location.Center);
        }

        public bool ContainsPoint(Point point)
        {
            return Polygon.PointInside(point);
        }

        /// <summary>
        /// The controls come from DrawControls, so before a region's first overlay draw these calls
        /// do nothing; Select is skipped while selected, as DrawControls also hides it.
        /// </summary>
        public void UpdateControls()
        {
            NameLabel?.Update();
            DeleteButton?.Update();

            if(!IsSelected)
            {
                SelectButton?.Update();
            }

            Polygon.SetOval(Bounds);
        }

        /// <summary>
        /// The first call builds the label and buttons, whose handlers capture this region and the
        /// editor. Each control sits 10 pixels right of the previous one's right edge: at x 10 an
        /// 80-wide Select ends at 90, Delete spans 100 to 180 and the label starts at 190.
        /// </summary>
        internal void DrawControls(Editor_Regions editor, BaseGame game, ref Point nextControlPosition)
        {
            if(NameLabel == null)
            {
                NameLabel = new GUIControlLabel(new Rectangle(0, 0, 100, 100), Name, TextStyleEnum.Small);
            }

            if(SelectButton == null)
            {
                SelectButton = new GUIControlButton(new Rectangle(0, 0, 80, 20), "Select");
                SelectButton.Clicked += (sender) =>
                {
                    editor.SelectRegion(this);
                };
            }

            if(DeleteButton == null)
            {
                DeleteButton = new GUIControlButton(new Rectangle(0, 0, 80, 20), "Delete");
                DeleteButton.Clicked += (sender) =>
                {
                    var allRegions = editor.GetCurrentLevelRegions();
                    allRegions.Remove(this);
                };
            }

            SelectButton.UpdateLocation(nextControlPosition.X, nextControlPosition.Y);
            DeleteButton.UpdateLocation(SelectButton.Location.Right + 10, nextControlPosition.Y);
            NameLabel.UpdateLocation(DeleteButton.Location.Right + 10, nextControlPosition.Y);

            NameLabel.Draw(game, TextStyleEnum.Default);
            if(!IsSelected)
            {
                SelectButton.Draw(game, TextStyleEnum.Default);
            }
            DeleteButton.Draw(game, TextStyleEnum.Default);

            nextControlPosition.Y += 25;

            Polygon.Draw(game, true, false);
        }
    }

}
