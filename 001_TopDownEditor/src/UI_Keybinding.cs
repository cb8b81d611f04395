/*
 * Runs a key-rebinding screen over a working copy of the game's bindings, which Setup must build
 * before Update or Draw index it. Draw lays out each mapping with primary and secondary cells,
 * records which cell the mouse is over, and flags keys used more than once. Update uses that hover
 * state to start a rebind and then captures the next single key press. Edits stay in the working
 * copy until ApplyChanges writes them into the live bindings and saves; ResetToDefault swaps in
 * defaults that await the same apply.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class UI_Keybinding
    {
        /// <summary>
        /// The mapping under the mouse as found by the last Draw, with mappingPrimary telling which
        /// column; NONE when no cell is hovered.
        /// </summary>
        private MappingLookup mouseHovering;
        /// <summary>
        /// The mapping awaiting a key. While it is not NONE, hover tracking stops and the apply and
        /// reset buttons are neither updated nor drawn.
        /// </summary>
        private MappingLookup mappingToBind;
        private bool mappingPrimary = true;
        /// <summary>
        /// True when edits are pending; Draw clears it whenever it shows a duplicate key, which
        /// hides the Apply button.
        /// </summary>
        private bool changesToApply;
        private Dictionary<MappingLookup, Mapping> TempBindingLookup;
        /// <summary>
        /// Buttons are first placed from the window height; ResolutionChange later moves them to
        /// layout rectangles.
        /// </summary>
        private GUIControlButton applyChanges = new GUIControlButton(552, false, new Rectangle(400, BaseGame.GameWindowHeight - 100, 300, 100), "Apply Changes");
        private GUIControlButton resetToDefault = new GUIControlButton(552, false, new Rectangle(800, BaseGame.GameWindowHeight - 100, 300, 100), "Reset To Default");

        public UI_Keybinding()
        {
            this.applyChanges.LeftClicked = ApplyChanges;
            this.resetToDefault.LeftClicked = ResetToDefault;
        }

        internal void Update()
        {
            // A click selects the cell that was hovered in the previous Draw.
            if (mouseHovering != MappingLookup.NONE && GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                mappingToBind = mouseHovering;
            }

            if (mappingToBind != MappingLookup.NONE)
            {
                Keys[] keys = BaseGame.GetPressedKeys();

                // Accepts only a lone key other than Escape, so chords are ignored and Escape
                // stays free for HandleEscape to cancel. Pressing the key that is already bound
                // ends the rebind without marking changes.
                if (keys.Length == 1 && keys[0] != Keys.Escape)
                {
                    if (mappingPrimary && TempBindingLookup[mappingToBind].mappedkey != keys[0])
                    {
                        TempBindingLookup[mappingToBind].mappedkey = keys[0];
                        changesToApply = true;
                    }
                    else if (!mappingPrimary && TempBindingLookup[mappingToBind].alternativeMappedKey != keys[0])
                    {
                        TempBindingLookup[mappingToBind].alternativeMappedKey = keys[0];
                        changesToApply = true;
                    }

                    mappingToBind = MappingLookup.NONE;
                }

                // Right-click clearing applies only to the secondary column; the primary binding
                // can only be replaced.
                if (mappingToBind != MappingLookup.NONE && BaseGame.mouseInput.mouseRightClickedOnScreen && !mappingPrimary)
                {
                    TempBindingLookup[mappingToBind].alternativeMappedKey = Keys.None;
                    changesToApply = true;
                    mappingToBind = MappingLookup.NONE;

                    return;
                }
            }
            else
            {
                // Apply is clickable only when changes are pending and the last Draw found no
                // duplicates; Reset is available whenever no rebind is pending.
                if (changesToApply)
                {
                    this.applyChanges.Update();
                }

                this.resetToDefault.Update();
            }
        }

        internal void Draw(BaseGame game)
        {
            new UI_TileBox(new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight), GameStatePlayGame.HiYellowTileBoxSource).Draw(game);

            game.DrawStyledString("Keyboard Bindings", new Vector2(60, 15), TextStyleEnum.HugeInfo, TextAlignment.Left_Top);

            // Here x holds the row's vertical position and y holds the column's horizontal offset.
            int x = 60;
            int y = 50;
            game.DrawStyledString("Binding", new Vector2(50, x), TextStyleEnum.MiniInfoBold, TextAlignment.Center_Center);

            game.DrawStyledString("Primary", new Vector2(290, x), TextStyleEnum.MiniInfoBold, TextAlignment.Center_Center);

            game.DrawStyledString("Secondary", new Vector2(490, x), TextStyleEnum.MiniInfoBold, TextAlignment.Center_Center);

            x += 50;

            this.mouseHovering = MappingLookup.NONE;

            // Counts how many slots hold each key, across both primary and secondary bindings of
            // every mapping.
            Dictionary<Keys, int> no_simul_count = new Dictionary<Keys, int>();
            foreach (var current in TempBindingLookup)
            {
                if (!no_simul_count.ContainsKey(current.Value.mappedkey))
                {
                    no_simul_count.Add(current.Value.mappedkey, 0);
                }

                no_simul_count[current.Value.mappedkey]++;

                if (!no_simul_count.ContainsKey(current.Value.alternativeMappedKey))
                {
                    no_simul_count.Add(current.Value.alternativeMappedKey, 0);
                }

                no_simul_count[current.Value.alternativeMappedKey]++;
            }

            foreach (var current in TempBindingLookup)
            {
                game.DrawStyledString(current.Key.ToString(), new Vector2(y - 35, x), TextStyleEnum.MiniInfo, TextAlignment.Left_Center);

                Rectangle r = new Rectangle(y + 140, x - 18, 200, 30);

                game.DrawColoredRectangle(r, r.Intersects(BaseGame.mouseInput.MousePosition) && mappingToBind == MappingLookup.NONE ? Color.BlanchedAlmond : Color.White);

                if (mappingToBind == current.Key && mappingPrimary)
                {
                    game.DrawColoredRectangle(r, Color.Gold);
                }

                game.DrawRectOutline(Color.Black, r, 1);

                // Hover is recorded only when no rebind is pending; the secondary check later in
                // the loop can overwrite mappingPrimary for the same row.
                if (r.Intersects(BaseGame.mouseInput.MousePosition) && mappingToBind == MappingLookup.NONE)
                {
                    this.mouseHovering = current.Key;
                    this.mappingPrimary = true;
                }

                // A key counted more than once is drawn as an error; for example, Space as one
                // mapping's primary and another's secondary counts 2. Keys.None is exempt because
                // many unbound slots share it.
                if (no_simul_count[current.Value.mappedkey] > 1 && current.Value.mappedkey != Keys.None)
                {
                    game.DrawStyledString(current.Value.mappedkey.ToString(), new Vector2(y + 240, x), TextStyleEnum.DialogError, TextAlignment.Center_Center);
                    this.changesToApply = false;
                }
                else
                {
                    game.DrawStyledString(current.Value.mappedkey.ToString(), new Vector2(y + 240, x), TextStyleEnum.MiniInfo, TextAlignment.Center_Center);
                }

                // The secondary cell reuses the same rectangle, moved 200 pixels to the right.
                r.X = y + 340;

                game.DrawColoredRectangle(r, r.Intersects(BaseGame.mouseInput.MousePosition) && mappingToBind == MappingLookup.NONE ? Color.BlanchedAlmond : Color.White);

                if (mappingToBind == current.Key && !mappingPrimary)
                {
                    game.DrawColoredRectangle(r, Color.Gold);
                }

                game.DrawRectOutline(Color.Black, r, 1);

                if (r.Intersects(BaseGame.mouseInput.MousePosition) && mappingToBind == MappingLookup.NONE)
                {
                    this.mouseHovering = current.Key;
                    this.mappingPrimary = false;
                }

                if (no_simul_count[current.Value.alternativeMappedKey] > 1 && current.Value.alternativeMappedKey != Keys.None)
                {
                    game.DrawStyledString(current.Value.alternativeMappedKey.ToString(), new Vector2(y + 440, x), TextStyleEnum.DialogError, TextAlignment.Center_Center);
                    this.changesToApply = false;
                }
                else
                {
                    game.DrawStyledString(current.Value.alternativeMappedKey.ToString(), new Vector2(y + 440, x), TextStyleEnum.MiniInfo, TextAlignment.Center_Center);
                }

                x += 30;

                // Once rows pass 100 pixels above the window bottom, the list continues in a new
                // column 640 pixels to the right, starting again at 110.
                if (x > BaseGame.GameWindowHeight - 100)
                {
                    y += 640;
                    x = 110;
                }
            }

            // While a rebind is pending, prompt text replaces the buttons.
            if (mappingToBind != MappingLookup.NONE)
            {
                game.DrawStyledString("Set new " + (mappingPrimary ? "primary" : "secondary") + " bind for " + mappingToBind, new Vector2(35, BaseGame.GameWindowHeight - 60), TextStyleEnum.HugeInfo, TextAlignment.Left_Center);

                if (!mappingPrimary)
                {
                    game.DrawStyledString("Right click to remove mapping", new Vector2(35, BaseGame.GameWindowHeight - 30), TextStyleEnum.HugeInfo, TextAlignment.Left_Center);
                }
            }
            else
            {
                if (changesToApply)
                {
                    this.applyChanges.Draw(game, TextStyleEnum.HugeInfo, GlobalFonts.HeadingsFont);
                }

                this.resetToDefault.Draw(game, TextStyleEnum.HugeInfo, GlobalFonts.HeadingsFont);
            }
        }

        /// <summary>
        /// Only the two keys are copied into the existing live entries, and then they are saved.
        /// </summary>
        private void ApplyChanges()
        {
            foreach (var current in TempBindingLookup)
            {
                GameStatePlayGame.keybindings.BindingLookup[current.Key].mappedkey = current.Value.mappedkey;
                GameStatePlayGame.keybindings.BindingLookup[current.Key].alternativeMappedKey = current.Value.alternativeMappedKey;
            }

            GameStatePlayGame.keybindings.SaveMappings();
            changesToApply = false;
        }

        private void ResetToDefault()
        {
            // Discards pending edits; nothing reaches the live bindings until ApplyChanges runs.
            TempBindingLookup = Keybindings.GetDefaultBindings();
            changesToApply = true;
        }

        /// <summary>
        /// Returns true when Escape cancelled a pending rebind; otherwise it returns false and the
        /// caller handles Escape.
        /// </summary>
        internal bool HandleEscape()
        {
            if (mappingToBind != MappingLookup.NONE)
            {
                mappingToBind = MappingLookup.NONE;

                return true;
            }

            return false;
        }

        internal void ResolutionChange()
        {
            this.applyChanges.UpdatePosition(UIPositionManager.KeybindingApply.OnScreenRect);
            this.resetToDefault.UpdatePosition(UIPositionManager.KeybindingReset.OnScreenRect);
        }

        /// <summary>
        /// Rebuilds the working copy from the live bindings and discards unapplied edits; Update
        /// and Draw need it before they run.
        /// </summary>
        internal void Setup()
        {
            this.TempBindingLookup = new Dictionary<MappingLookup, Mapping>();
            foreach (var current in GameStatePlayGame.keybindings.BindingLookup)
            {
                this.TempBindingLookup.Add(current.Key, new Mapping(current.Value));
            }
        }
    }
}
