/*
 * Runs a full-screen editor for the shared spawn preset list. It lets the user pick, add and
 * rename presets, and set each preset's spawn circumstance and spawn count. A preset is referred
 * to by its index in SpawnPresetManager.Presets. That index is what Enter hands to the caller's
 * callback and what world objects' custom data is matched against. Naming goes through a
 * GameStateEnterName that takes over updating and drawing while editName is set, and DrawOverlay
 * both records the hovered row for Update and applies scroll-wheel edits to the selected preset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Linq;

namespace TopDownEditor
{
    class SpawnEditorMode : EditorMode
    {
        /// <summary>
        /// A value of -1 or one past the end means no preset is selected; IsValidPreset guards the
        /// detail panel and F2.
        /// </summary>
        int SelectedPreset = -1;
        bool editName = false;
        Action<int> onSelectedSpawn;
        GameStateEnterName enterName = new GameStateEnterName(null);
        Color MainTextColor = Color.PapayaWhip; 

        /// <summary>
        /// selected may be -1 for none. The main view is hidden, and no further overlays draw over
        /// this one.
        /// </summary>
        public SpawnEditorMode(int selected, Action<int> selectedAction)
        {
            onSelectedSpawn += selectedAction;
            AllowFurtherOverlayDrawing = false;
            IsMainViewVisible = false;
            SelectedPreset = selected;
        }

        public override void Update()
        {
            // While naming, only the text entry updates; the name is written once it reports
            // ReadyToGo.
            if(editName)
            {
                enterName.Update();
                if(enterName.ReadyToGo)
                {
                    editName = false;
                    SpawnPresetManager.Presets[SelectedPreset].Name = enterName.currentName;
                }
                return;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                Finished = true;
            }
            // Enter reports the chosen index, which may be -1, saves all presets and closes.
            // Escape closes without reporting or saving.
            if (BaseGame.WasKeyPressed_Old(Keys.Enter))
            {
                onSelectedSpawn?.Invoke(SelectedPreset);
                SpawnPresetManager.SavePresets();
                BaseGame.AddBanner("Saving spawn presets");
                Finished = true;
            }
            if(BaseGame.WasKeyPressed_Old(Keys.F2) && IsValidPreset(SelectedPreset))
            {
                editName = true;
                enterName.EnterMode(SpawnPresetManager.Presets[SelectedPreset].Name);
            }
            // Adds a default preset, selects it and goes straight into naming it.
            if (BaseGame.WasKeyPressed_Old(Keys.OemPlus))
            {
                SpawnPresetManager.Presets.Add(new SpawnPreset());
                SelectedPreset = SpawnPresetManager.Presets.Count - 1;
                editName = true;
                enterName.EnterMode(SpawnPresetManager.Presets[SelectedPreset].Name);
            }
            // Up and Down wrap around the list. For example, with 4 presets, Down from 3 goes to 0
            // and Up from 0 goes to 3.
            if (BaseGame.WasKeyPressed_Old(Keys.Down))
            {
                SelectedPreset++;
                if (SelectedPreset >= SpawnPresetManager.Presets.Count) { SelectedPreset = 0; }
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Up))
            {
                SelectedPreset--;
                if (SelectedPreset < 0) { SelectedPreset = SpawnPresetManager.Presets.Count - 1; }
            }
            
            if(BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
            {
                SpawnPresetManager.SavePresets();
                BaseGame.AddBanner("Saving spawn presets");
            }

            // mouseOverPreset comes from the previous DrawOverlay call.
            if (mouseOverPreset != -1 && BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                SelectedPreset = mouseOverPreset;
            }

        }

        int mouseOverPreset = -1;

        /// <summary>
        /// For each level in the editor's checklist, counts the pond interactables whose custom
        /// data equals the preset index. Each level with a nonzero count gets a row, starting at
        /// (1000, 100) and moving 30 pixels down per row.
        /// </summary>
        private void DrawInWorldUses(BaseGame game, int selectedPreset)
        {
            Vector2 pos = new Vector2(1000, 100);
            foreach(var eaitemlevels in GameStateGameModeEditor.currentOverview.eAItemChecklist.EAItemsPerLevel)
            {
                int amount = 0;
                foreach(var ea in eaitemlevels.Value)
                {
                    if(ea.GetCustomData() == selectedPreset)
                    {
                        var gameobj = ea.GetGameObject();
                        if(gameobj is InteractableObject)
                        {
                            if((gameobj as InteractableObject).type == InteractType.Pond)
                            {
                                amount++;
                            }
                        }
                    }
                }
                if (amount > 0)
                {
                    game.DrawStyledString("Spawn in " + eaitemlevels.Key + " x " + amount, pos, style: TextStyleEnum.SkillLvl);
                    pos.Y += 30;
                }
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            // The background is opaque because the main view is hidden. While naming, only the
            // entry box is drawn.
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.DarkSlateGray);
            if(editName)
            {
                enterName.Draw(game);
                return;
            }
            game.DrawStyledString("Spawn Editor", new Vector2(10, 10), style: TextStyleEnum.TITLE);
            mouseOverPreset = -1;
            // Rows are 20 pixels tall starting at y = 30; for example, row 2 spans y 70 to 90, and
            // the hover rectangle covers x 0 to 250.
            for (int i = 0; i < SpawnPresetManager.Presets.Count; i++)
            {
                Rectangle rect = new Rectangle(0, 10 + ((i + 1) * 20), 250, 20);
                game.DrawString(SpawnPresetManager.Presets[i].Name, new Vector2(10, 10 + ((i + 1) * 20)), i == SelectedPreset ? Color.Gold : Color.White);
                if (rect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, rect);
                    mouseOverPreset = i;
                }
            }
            if (IsValidPreset(SelectedPreset))
            {
                Rectangle pos = new Rectangle(260, 30, 600, 30);

                // Scrolling over the first field cycles the circumstance with wraparound. The cast
                // relies on the enum values running from 0 to count-1; for example, with 3 values,
                // scrolling down from 0 gives 2.
                if (pos.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, pos);
                    if(BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        int current = (int)SpawnPresetManager.Presets[SelectedPreset].spawnCircumstance;
                        current--;
                        if(current < 0)
                        {
                            current = UtilityFunctions.GetEnumValueList(typeof(SpawnCircumstance)).Count - 1;
                        }
                        SpawnPresetManager.Presets[SelectedPreset].spawnCircumstance = (SpawnCircumstance)current;
                    } 
                    else if(BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        int current = (int)SpawnPresetManager.Presets[SelectedPreset].spawnCircumstance;
                        current++;
                        if(current >= UtilityFunctions.GetEnumValueList(typeof(SpawnCircumstance)).Count)
                        {
                            current = 0;
                        }
                        SpawnPresetManager.Presets[SelectedPreset].spawnCircumstance = (SpawnCircumstance)current;
                    }
                }

                game.DrawString("Spawn situation: "+ SpawnPresetManager.Presets[SelectedPreset].spawnCircumstance, new Vector2(pos.X + 5, pos.Y), Color.White);
                pos.Y += pos.Height;

                // Scrolling over the second field changes SpawnCount by one step per scroll,
                // clamped to 0..20.
                if (pos.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, pos);
                    if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        SpawnPresetManager.Presets[SelectedPreset].SpawnCount = Math.Max(0, SpawnPresetManager.Presets[SelectedPreset].SpawnCount - 1);
                    }
                    if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        SpawnPresetManager.Presets[SelectedPreset].SpawnCount = Math.Min(20, SpawnPresetManager.Presets[SelectedPreset].SpawnCount + 1);
                    }
                }
                game.DrawString("Spawn Count " + SpawnPresetManager.Presets[SelectedPreset].SpawnCount, new Vector2(pos.X + 5, pos.Y), Color.White);
                pos.Y += pos.Height;

                DrawInWorldUses(game, SelectedPreset);
            }
        }

        /// <summary>
        /// Draws a separator line, then the item's name and sprite, or NOT SET when spawnID is -1.
        /// </summary>
        private void DrawSpawnText(BaseGame game, Rectangle pos, string initstring, int spawnID)
        {
            game.DrawLine(Color.Black, new Vector2(pos.X, pos.Y), new Vector2(pos.X + 600, pos.Y));
            if (spawnID != -1)
            {
                game.DrawString(initstring + LootManager.FullItemLookup[spawnID].Name, new Vector2(pos.X + 5, pos.Y), Color.White);
                UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[spawnID].spriteIdx, new Point(pos.X + 450, pos.Y));
            }
            else
            {
                game.DrawString(initstring +" NOT SET", new Vector2(pos.X + 5, pos.Y), Color.White);
            }
        }

        /// <summary>
        /// True only for an index inside Presets, so always false when the list is empty.
        /// </summary>
        private bool IsValidPreset(int selectedPreset)
        {
            if(selectedPreset < 0 || selectedPreset >= SpawnPresetManager.Presets.Count)
            {
                return false;
            }
            return true;
        }
    }
}
