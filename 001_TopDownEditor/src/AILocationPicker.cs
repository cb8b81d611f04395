/*
 * Lets the user assign a sim to a level, and optionally to a home in that level, and rename the
 * chosen home. Reset must be called with a sim before Update or Draw, because both use it without
 * a null check. Draw lists the levels sorted by name and handles clicks on levels and homes while
 * it draws. Update handles the keys, scrolls the level list, and runs the name-entry sub-mode,
 * which hides the list while it is active. Either class method can set Finished, through Escape,
 * Enter or the close button.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System.Collections.Generic;

namespace TopDownEditor
{
    internal class AILocationPicker
    {
        public bool Finished;
        private ScriptSimBase sim;
        private GameStateEnterName enterName = new GameStateEnterName(null);
        private bool EditName;

        /// <summary>
        /// Maps level name to level unique ID, and the SortedDictionary keeps the rows in
        /// alphabetical order. It is built only when it is empty, and Add throws if two levels
        /// share a name.
        /// </summary>
        private SortedDictionary<string, int> OrderedMapDictionary = new SortedDictionary<string, int>();
        /// <summary>
        /// Scroll offset in pixels for the level list. Scrolling up clamps it at 0, and scrolling
        /// down has no lower bound.
        /// </summary>
        private int levelOffset;

        internal void Update()
        {
            // While the rename sub-mode is active, only the name entry runs. Once it reports
            // ready, the typed name is written to the home with the sim's AssociatedHome ID.
            if (EditName)
            {
                enterName.Update();
                if (enterName.ReadyToGo)
                {
                    GameStateGameModeEditor.currentOverview.HomeLookup[sim.AssociatedHome].Name = enterName.currentName;
                    EditName = false;
                }
                return;
            }

            // Renaming needs an associated home, since -1 means none, and the entry starts from
            // that home's current name.
            if (BaseGame.WasKeyPressed_Old(Keys.R) && sim.AssociatedHome != -1)
            {
                enterName.EnterMode(GameStateGameModeEditor.currentOverview.HomeLookup[sim.AssociatedHome].Name);
                EditName = true;
            }

            // Actual update starts here
            if (BaseGame.WasKeyPressed_Old(Keys.Escape) || BaseGame.WasKeyPressed_Old(Keys.Enter))
                Finished = true;

            // Scrolling works only over the level column, which runs from x 50 to 350. Each frame
            // with a wheel change moves the list one 32px row, so two downward frames give -64.
            if (BaseGame.mouseInput.MousePosition.X < 350)
            {
                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    levelOffset -= 32;
                else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    levelOffset += 32;
                    if (levelOffset > 0)
                        levelOffset = 0;
                }
            }
        }

        public void Draw(BaseGame game)
        {
            if (EditName)
            {
                enterName.Draw(game);
                return;
            }

            if (OrderedMapDictionary.Count == 0)
                RefreshMapDictionary();

            game.DrawString("Enter Location for " + sim.Name, new Vector2(550, 10), Color.White, GlobalFonts.HeadingsFont);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sim.GetDefaultSprite()), new Vector2(510, 10), Color.White);


            int x = 50;
            int y = 50;
            int buttonSize = 32;


            foreach (KeyValuePair<string, int> keyValue in OrderedMapDictionary)
            {
                Rectangle rect = new Rectangle(x, y+levelOffset, 300, buttonSize);
                // Rows scrolled to y 40 or above are neither drawn nor clickable, which keeps them
                // off the heading. y still advances, so the rows below keep their places.
                if (rect.Y > 40)
                {
                    // The sim's current level is drawn gold, and its homes appear in a second
                    // column.
                    if (keyValue.Value == sim.AssociatedLevel)
                    {
                        game.DrawColoredRectangle(rect, Color.Gold);
                        DrawHomesInLevel(game, GameStateGameModeEditor.currentOverview.MapLookup[keyValue.Value]);
                    }
                    if (rect.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
                        {
                            // A new level clears the home choice, because a home belongs to one
                            // level.
                            sim.AssociatedLevel = keyValue.Value;
                            sim.AssociatedHome = -1; //reset AssociatedHome if new location is chosen
                        }

                        game.DrawRectOutline(Color.Gold, rect);
                    }

                    game.DrawString(keyValue.Key, new Vector2(rect.X, rect.Y + 5), Color.White);
                    game.DrawGUITexture(GUIControlBase.HOME, new Rectangle(rect.X + 255, rect.Y, buttonSize, buttonSize), Color.White);
                    game.DrawStyledString(GameStateGameModeEditor.currentOverview.MapLookup[keyValue.Value].Homes.Count.ToString(), new Vector2(rect.X + 287, rect.Y + 5));
                }
                y += buttonSize;
            }

            if (CameraPlaybackManager.DrawCloseButton(game, new Point(BaseGame.GameWindowWidth - 50, 20)))
                Finished = true;
        }

        /// <summary>
        /// Copies each map's LevelName and UniqueID from the current overview into the sorted
        /// dictionary.
        /// </summary>
        private void RefreshMapDictionary()
        {
            for (int i = 0; i < GameStateGameModeEditor.currentOverview.allMaps.Count; i++)
            {
                OrderedMapDictionary.Add(GameStateGameModeEditor.currentOverview.allMaps[i].LevelName, GameStateGameModeEditor.currentOverview.allMaps[i].UniqueID);
            }
        }

        /// <summary>
        /// Lists the map's homes in 30px rows from (360, 50). A left click assigns the home's UID
        /// and a right click clears it to -1, and a home with a null name shows its UID instead.
        /// The last box adds a new home to the map.
        /// </summary>
        private void DrawHomesInLevel(BaseGame game, OverviewMap map)
        {
            int x = 360;
            int y = 50;
            for (int i = 0; i < map.Homes.Count; i++)
            {
                Rectangle rect = new Rectangle(x, y, 300, 30);
                // The gold highlight compares home objects with the one sim.GetHome returns, not
                // UIDs.
                if (map.Homes[i] == sim.GetHome(GameStateGameModeEditor.currentOverview))
                    game.DrawColoredRectangle(rect, Color.Gold);
                if (rect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
                        sim.AssociatedHome = map.Homes[i].UID;
                    if (BaseGame.mouseInput.MouseRightButtonJustPressed)
                    {
                        sim.AssociatedHome = -1; // deselected
                    }
                    game.DrawRectOutline(Color.Gold, rect);
                }

                if (map.Homes[i].Name != null)
                    game.DrawString(map.Homes[i].Name, new Vector2(x, y + 5), Color.White);
                else
                    game.DrawString(map.Homes[i].UID.ToString(), new Vector2(x, y + 5), Color.White);

                game.DrawString(map.Homes[i].GetSimsForHome(), new Vector2(x + 250, y + 5), Color.White);

                y += 30;
            }
            if (game.DrawStringInBox("Click to add new home", new Vector2(x, y + 5), Color.White, Color.Black, 4, null))
                if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
                    map.AddHome();
        }

        /// <summary>
        /// Only the sim and Finished are reset, so EditName and the scroll offset carry over to the
        /// next sim.
        /// </summary>
        internal void Reset(ScriptSimBase inSim)
        {
            sim = inSim;
            Finished = false;
        }

    }
}
