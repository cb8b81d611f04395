/*
 * Drives the save-selection screen: it lists saved games found on disk, lets the player start a
 * new game, load one, or delete one, and previews each save's character on hover. Init fills
 * SavedInfo from the save folder, newest first. Draw lays out the boxes and records which save or
 * delete button the mouse is over. Update then acts on those hover indices and on scroll input, so
 * it relies on the previous Draw having set them. Load and delete go through a yes/no question
 * whose callbacks read selectedID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using UI_TileBox = MonoProtoFramework.UI_TileBox;

namespace TopDownEditor {
    internal class LoadSaveScreen {
        /// <summary>
        /// Number of save boxes shown at once; SaveOffset scrolls a window of this size over
        /// SavedInfo.
        /// </summary>
        static int OnscreenSaveCount = 3;
        /// <summary>
        /// Empty until LoadSave confirms a choice; it then holds that save's SaveName, and hovering
        /// is disabled while it is non-empty.
        /// </summary>
        public string PickedSave = "";
        /// <summary>
        /// Index in SavedInfo of the first visible box, kept between 0 and SavedInfo.Count -
        /// OnscreenSaveCount.
        /// </summary>
        private int SaveOffset;
        Rectangle startGame;
        List<SaveInfo> SavedInfo = new List<SaveInfo>();
        /// <summary>
        /// hoveredSave and hoveredDelete are recomputed by Draw each frame, with -1 meaning nothing
        /// hovered; selectedID remembers which save a pending question is about.
        /// </summary>
        int lastsave, selectedID = -1, hoveredSave = -1, hoveredDelete;

        Rectangle UpArrow;
        Rectangle DownArrow;

        ActiveAnimation activeAnim;

        /// <summary>
        /// Hair and skin colours last applied to the child and adult preview characters, so
        /// recolouring only happens when the hovered save needs different colours.
        /// </summary>
        int drawnHair = 0, drawnHairAdult = 0, drawnSkin = 0, drawnSkinAdult = 0;

        /// <summary>
        /// Reloads the list only when the save folder exists, which is also the only case where
        /// PickedSave is cleared.
        /// </summary>
        internal void Init() {
            BaseGame.ShowMouseCursor = true;
            if (Directory.Exists(BaseGame.SavePath))
            {
                PickedSave = "";
                var saves = Directory.GetFiles(BaseGame.SavePath, "*.xml");
                SavedInfo.Clear();
                for (int i = 0; i < saves.Length; i++)
                {
                    // Files that LoadSave returns null for are skipped, so unreadable saves are
                    // not listed.
                    var saveInfo = GameSaveData.LoadSave(saves[i]);
                    if (saveInfo != null)
                    {
                        SavedInfo.Add(new SaveInfo(saveInfo, saves[i]));
                        SavedInfo[SavedInfo.Count - 1].saveDate = File.GetLastWriteTime(saves[i]);
                    }
                }
                // Sorts descending by last write time, so the most recently written save is at
                // index 0.
                SavedInfo.Sort((setA, setB) => { return setB.saveDate.CompareTo(setA.saveDate); });
            }
        }

        /// <summary>
        /// Hover indices and the arrow rectangles used here come from the previous Draw call.
        /// </summary>
        internal void Update() {
            if (startGame.Intersects(BaseGame.mouseInput.MousePosition))
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed(Buttons.A))
                {
                    //Start a new game
                    BaseGame.ShowMouseCursor = false;
                    GameStatePlayGame.SetIntroTextScreen(drawnHair);
                    // The new game gets the first free autosave slot name, for example
                    // Slot2_Autosave when Slot1 is already taken.
                    GameSaveData.SetSaveName(GetUnusedSaveName());
                    SoundManager.PlaySound("IntroSelect");
                }
            }

            if (hoveredSave != -1)
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed(Buttons.A))
                {
                    // The question callback loads the save at selectedID, which is set on the next
                    // line to the hovered index.
                    AskYesNoQuestion.AskQuestion("LOAD_QUESTION", LoadSave, null);
                    selectedID = hoveredSave;
                }
            }

            // Draw copies hoveredSave into lastsave before clearing it, so a difference here means
            // the hover moved this frame; the switch sound only plays when it moved onto a save.
            if (hoveredSave != lastsave) {
                lastsave = hoveredSave;
                if(hoveredSave>=0) SoundManager.PlaySound("IntroSwitch");
            }

            if (hoveredDelete != -1)
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed(Buttons.A))
                {
                    AskYesNoQuestion.AskQuestion("DELETE_QUESTION", DeleteSave, null);
                    selectedID = hoveredDelete;
                }
            }

            // Scrolling only applies when there are more saves than boxes. With 5 saves and 3
            // boxes, SaveOffset can range from 0 to 2.
            if (SavedInfo.Count > OnscreenSaveCount)
            {
                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0 || BaseGame.WasButtonPressed(Buttons.DPadDown) || GameStatePlayGame.keybindings.WasMappingPressedExcludingThumbstick(MappingLookup.UI_DOWN))
                    SaveOffset = Math.Min(SavedInfo.Count - OnscreenSaveCount, SaveOffset + 1);
                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0 || BaseGame.WasButtonPressed(Buttons.DPadUp) || GameStatePlayGame.keybindings.WasMappingPressedExcludingThumbstick(MappingLookup.UI_UP))
                    SaveOffset = Math.Max(0, SaveOffset - 1);
            }

            // Arrow clicks are ignored at either end of the list, using the same bounds as
            // CanMoveUp and CanMoveDown.
            if (UpArrow.Intersects(BaseGame.mouseInput.MousePosition) && CanMoveUp())
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed(Buttons.A))
                    SaveOffset = Math.Max(0, SaveOffset - 1);
            }
            if (DownArrow.Intersects(BaseGame.mouseInput.MousePosition) && CanMoveDown())
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed(Buttons.A))
                    SaveOffset = Math.Min(SavedInfo.Count - OnscreenSaveCount, SaveOffset + 1);
            }

            // Keeps the hover preview animating between draws.
            if(activeAnim != null)
                activeAnim.Update();
        }

        /// <summary>
        /// Counts up from 1 and returns the first slot number whose autosave path is not among the
        /// loaded saves.
        /// </summary>
        private string GetUnusedSaveName()
        {
            int i = 1;
            while (HasSaveName("Saves\\Slot" + i + "_Autosave.xml"))
            {
                i++;
            }

            return "Slot" + i + "_Autosave";
        }

        /// <summary>
        /// Linear exact string match against every loaded SaveName.
        /// </summary>
        private bool HasSaveName(string savename)
        {
            for(int i = 0; i < SavedInfo.Count; i ++)
            {
                if (SavedInfo[i].SaveName == savename)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Runs as the confirm callback of the load question; Update or other code then reacts to
        /// PickedSave becoming non-empty.
        /// </summary>
        private void LoadSave()
        {
            PickedSave = SavedInfo[selectedID].SaveName;
            SoundManager.PlaySound("IntroSelect");
        }

        /// <summary>
        /// Deletes both the file and its list entry. If none remain, it falls through to the
        /// new-game intro. Otherwise it pulls SaveOffset back so the window stays full. For
        /// example, with 5 saves at offset 2, deleting index 4 leaves 4 saves, and since 4 &gt; 4 -
        /// 3 the offset drops to 1.
        /// </summary>
        private void DeleteSave()
        {
            File.Delete(SavedInfo[selectedID].SaveName);
            SavedInfo.RemoveAt(selectedID);
            if (SavedInfo.Count == 0) {
                BaseGame.ShowMouseCursor = false;
                GameStatePlayGame.SetIntroTextScreen(drawnHair);
            }
            else {
                if (SaveOffset > 0 && selectedID > SavedInfo.Count - OnscreenSaveCount)
                    SaveOffset--;
            }
        }

        internal void Draw(BaseGame game)
        {
            //Draw Parchment Back
            game.DrawBackgroundTexture(GameStatePlayGame.PARCHMENT_TEXTURE, BaseGame.GameWindowRect, Color.White);

            // Running vertical position; each box added below advances it.
            int boxY = 120;

            // The start box is drawn with season 2; each save box below overrides CURRENT_SEASON
            // with its own season before its tile box is drawn.
            GameStatePlayGame.CURRENT_SEASON = 2;

            //Start New Game Box
            startGame = new Rectangle(BaseGame.GameWindowRect.Center.X - 300, boxY, 600, 96);
            new UI_TileBox(startGame, startGame.Intersects(BaseGame.mouseInput.MousePosition) ? GameStatePlayGame.CompleteLightTileBoxSource : GameStatePlayGame.CompleteDarkTileBoxSource).Draw(game);
            game.DrawStyledString("Start New Game", new Vector2(BaseGame.GameWindowWidth / 2, startGame.Center.Y - 8), TextStyleEnum.MediumTextIndicator, TextAlignment.CENTERED);

            //Load Saved Game Box
            boxY += startGame.Height+48;
            // Saves the previous hover and clears both hover indices, so only boxes under the
            // mouse in this frame mark themselves hovered.
            lastsave = hoveredSave;
            hoveredSave = -1;
            hoveredDelete = -1;
            // Draws at most OnscreenSaveCount boxes. j maps the slot to a SavedInfo index, and the
            // SaveOffset clamp keeps it below Count.
            for (int i = 0; i < OnscreenSaveCount && i < SavedInfo.Count; i++)
            {
                int j = i + SaveOffset;
                Rectangle savedBox = new Rectangle(BaseGame.GameWindowWidth / 2 - 300, boxY, 600, 100);
                GameStatePlayGame.CURRENT_SEASON = SavedInfo[j].Season;
                // While a question is open every box uses the dark style, so no box looks hovered.
                new UI_TileBox(savedBox, AskYesNoQuestion.HasQuestion() ? GameStatePlayGame.CompleteDarkTileBoxSource : savedBox.Intersects(BaseGame.mouseInput.MousePosition) ? GameStatePlayGame.CompleteLightTileBoxSource : GameStatePlayGame.CompleteDarkTileBoxSource)
                    .Draw(game);

                int y = savedBox.Center.Y - 60;

                if (BaseGame.IsDebugEnabled) {
                    game.DrawStyledString(SavedInfo[j].SaveName, new Vector2(savedBox.X + 50, savedBox.Y), TextStyleEnum.DEFAULT_TEXT, TextAlignment.LEFT, GlobalFonts.GUIFontSmall);
                }

                // Invariant culture keeps the month abbreviation and the 24-hour time the same on
                // any system locale.
                game.DrawStyledString(SavedInfo[j].saveDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture), new Vector2(savedBox.Right - 20, savedBox.Y + 25), TextStyleEnum.DEFAULT_TEXT, TextAlignment.RIGHT);
                game.DrawStyledString(SavedInfo[j].saveDate.ToString("H:mm", CultureInfo.InvariantCulture), new Vector2(savedBox.Right - 20, savedBox.Y + 50), TextStyleEnum.DEFAULT_TEXT, TextAlignment.RIGHT);

                if (SavedInfo[j].LevelName != null) {
                    // A level stored as "Briar" is shown as "Willowdown Farm"; other names are
                    // shown as stored.
                    game.DrawStyledString(SavedInfo[j].LevelName != "Briar" ? SavedInfo[j].LevelName : "Willowdown Farm",
                        new Vector2(savedBox.X + 80, y += 25), TextStyleEnum.MediumTextIndicator, TextAlignment.LEFT);
                }
                game.DrawStyledString(StringCache.GetOrdinal(SavedInfo[j].Day) + " Day of " + GameStatePlayGame.ConvertSeasonToName(SavedInfo[j].Season) + ", Year " + SavedInfo[j].Year,
                    new Vector2(savedBox.X + 80, y += 25), TextStyleEnum.MediumTextIndicator, TextAlignment.LEFT);

                // Only flags saves older than LATEST_SAVE_VERSION when the latest version is not
                // marked update-safe.
                if (SavedInfo[j].SaveVersion < GameSaveData.LATEST_SAVE_VERSION && !GameSaveData.IsLatestSaveVersionUpdateSafe)
                {
                    game.DrawStringInBox("Warning Old Save Detected That May Have Issues", new Vector2(savedBox.X + 45, savedBox.Bottom - 25), Color.White,
                        Color.DarkRed);
                }

                //No choices currently pending
                if (!AskYesNoQuestion.HasQuestion() && savedBox.Intersects(BaseGame.mouseInput.MousePosition) && String.IsNullOrEmpty(PickedSave))
                {
                    hoveredSave = j;
                    //Draw Character Preview
                    if (SavedInfo[j].hairColour != drawnHair || SavedInfo[j].hairColour != drawnHairAdult)
                    {
                        Birthdate bday = new Birthdate();
                        // Players younger than AdultChange use the PlayerNewMale/PlayerNewFemale
                        // characters; others use entries 117 and 118. Each pair is recoloured from
                        // the colour last applied to it, and that colour is then recorded.
                        if (bday.GetCurrentAgeInYears(SavedInfo[j].Day, SavedInfo[j].Season, SavedInfo[j].Year) < ScriptSim_NPC.AdultChange)
                        {
                            GameStatePlayGame.SetHairColor(drawnHair, SavedInfo[j].hairColour, CharacterManager.GetCharacter("PlayerNewMale"));
                            GameStatePlayGame.SetHairColor(drawnHair, SavedInfo[j].hairColour, CharacterManager.GetCharacter("PlayerNewFemale"));
                            drawnHair = SavedInfo[j].hairColour;
                        }
                        else
                        {
                            GameStatePlayGame.SetHairColor(drawnHairAdult, SavedInfo[j].hairColour, CharacterManager.Characters[117]);
                            GameStatePlayGame.SetHairColor(drawnHairAdult, SavedInfo[j].hairColour, CharacterManager.Characters[118]);
                            drawnHairAdult = SavedInfo[j].hairColour;
                        }
                    }

                    if (SavedInfo[j].skinColour != drawnSkin || SavedInfo[j].skinColour != drawnSkinAdult)
                    {
                        Birthdate bday = new Birthdate();
                        if (bday.GetCurrentAgeInYears(SavedInfo[j].Day, SavedInfo[j].Season, SavedInfo[j].Year) < ScriptSim_NPC.AdultChange)
                        {
                            // The inner check skips recolouring when only the other age group's
                            // skin differs.
                            if (SavedInfo[j].skinColour != drawnSkin)
                            {
                                GameStatePlayGame.SetSkinColor(drawnSkin, SavedInfo[j].skinColour, CharacterManager.GetCharacter("PlayerNewMale"));
                                GameStatePlayGame.SetSkinColor(drawnSkin, SavedInfo[j].skinColour, CharacterManager.GetCharacter("PlayerNewFemale"));
                                drawnSkin = SavedInfo[j].skinColour; 
                            }
                        }
                        else
                        {
                            if (SavedInfo[j].skinColour != drawnSkinAdult)
                            {
                                GameStatePlayGame.SetSkinColor(drawnSkinAdult, SavedInfo[j].skinColour, CharacterManager.Characters[117]);
                                GameStatePlayGame.SetSkinColor(drawnSkinAdult, SavedInfo[j].skinColour, CharacterManager.Characters[118]);
                                drawnSkinAdult = SavedInfo[j].skinColour;
                            }
                        }
                    }

                    // Picks the character by gender and age, matching the age split used for
                    // recolouring above.
                    var currentChar = GetCurrentCharacter(SavedInfo[j]);

                    // Restarts the run animation only when the hovered save uses a different
                    // character, judged by its DOWN_RUN start frame, so moving between saves with
                    // the same character does not restart it.
                    if (activeAnim == null || activeAnim.StartFrame != currentChar.TryGettingState(AnimationState.DOWN_RUN).StartFrame)
                    {
                        //Start animation again
                        activeAnim = new ActiveAnimation(currentChar.TryGettingState(AnimationState.DOWN_RUN), true);
                    }
                    var save = SavedInfo[j];
                    // Applies the save's gender, age and colours to the shared player so its
                    // PaletteSwap renders this preview correctly.
                    GameStatePlayGame.player.ForceCustomisations(save.gender, Birthdate.GetCurrentAgeInYearsStatic(save.Day, save.Season, save.Year), save.hairColour, save.skinColour);
                    activeAnim.Draw(game, new Rectangle(savedBox.Right - 230, boxY - 20, 128, 128), Color.White, GameStatePlayGame.player.animComponent.PaletteSwap);
                }

                // The delete box is drawn first in its normal state and redrawn highlighted when
                // hovered and no question is open.
                var trashCan = UI_Helpers.DrawMiniBox(game, "Delete", new Point(savedBox.Right + 20, savedBox.Center.Y - 30));
                if (!AskYesNoQuestion.HasQuestion() && trashCan.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    UI_Helpers.DrawMiniBox(game, "Delete", new Point(savedBox.Right + 20, savedBox.Center.Y - 30), true);
                    hoveredDelete = j;
                }

                // Next box goes 5 pixels below this one.
                boxY += savedBox.Height + 5;
            }

            //Draw Arrows
            if (SavedInfo.Count > OnscreenSaveCount)
            {
                int SPRITE_ARROW = 4150;
                // The arrow hit areas are rebuilt each frame at twice the sprite's source size.
                // Update uses these same rectangles, so they stay empty until the list first
                // overflows.
                UpArrow = new Rectangle(UIPositionManager.LoadScreen_UpArrow.OnScreenPosition,
                                        BaseGame.allSprites.sprites[SPRITE_ARROW].sourceSize * new Point(2));
                DownArrow = new Rectangle(UIPositionManager.LoadScreen_DownArrow.OnScreenPosition,
                                        BaseGame.allSprites.sprites[SPRITE_ARROW].sourceSize * new Point(2));
                // Each arrow is drawn only when scrolling in its direction is possible, fully
                // opaque when hovered and at 60% otherwise.
                if (CanMoveUp())
                    game.DrawSprite(BaseGame.allSprites.sprites[SPRITE_ARROW], UpArrow, Color.White * (UpArrow.Intersects(BaseGame.mouseInput.MousePosition) ? 1f : 0.6f), 2);
                if (CanMoveDown())
                    game.DrawSprite(BaseGame.allSprites.sprites[SPRITE_ARROW], DownArrow, Color.White * (DownArrow.Intersects(BaseGame.mouseInput.MousePosition) ? 1f : 0.6f));
            }


            //Let question pop up
            if (AskYesNoQuestion.HasQuestion())
            {
                AskYesNoQuestion.Draw(game);
                // While a question is open, this panel shows the level name and date of the save
                // at selectedID beside the dialog.
                if (SavedInfo[selectedID].LevelName != null) {
                    game.DrawStyledString(SavedInfo[selectedID].LevelName != "Briar" ? SavedInfo[selectedID].LevelName : "Willowdown Farm",
                        new Vector2(BaseGame.GameWindowWidth / 3, BaseGame.GameWindowHeight / 3 + 20), TextStyleEnum.MediumTextIndicator, TextAlignment.LEFT);
                }
                game.DrawStyledString(StringCache.GetOrdinal(SavedInfo[selectedID].Day) + " Day of " + GameStatePlayGame.ConvertSeasonToName(SavedInfo[selectedID].Season) + ", Year " + SavedInfo[selectedID].Year,
                    new Vector2(BaseGame.GameWindowWidth / 3, BaseGame.GameWindowHeight / 3 + 50), TextStyleEnum.MediumTextIndicator, TextAlignment.LEFT);
                // The preview reuses the last hover animation, advances it here, and reapplies
                // that save's customisations before drawing.
                if (activeAnim != null)
                {
                    activeAnim.Update();
                    var save = SavedInfo[selectedID];
                    GameStatePlayGame.player.ForceCustomisations(save.gender, Birthdate.GetCurrentAgeInYearsStatic(save.Day, save.Season, save.Year), hairColour:save.hairColour, skinColour: save.skinColour);
                    activeAnim.Draw(game, new Rectangle(BaseGame.GameWindowWidth / 3 + 280, BaseGame.GameWindowHeight / 3 - 10, 128, 128), Color.White, GameStatePlayGame.player.animComponent.PaletteSwap);
                }
            }
        }

        /// <summary>
        /// Gender 0 selects the male pair; any other value selects the female pair. The adult entry
        /// is used once the age reaches AdultChange.
        /// </summary>
        private CharacterInfo GetCurrentCharacter(SaveInfo saveInfo)
        {
            Birthdate bday = new Birthdate();
            if (saveInfo.gender == 0)
            {
                if (bday.GetCurrentAgeInYears(saveInfo.Day, saveInfo.Season, saveInfo.Year) >= ScriptSim_NPC.AdultChange)
                    return CharacterManager.Characters[117];
                return CharacterManager.GetCharacter("PlayerNewMale");
            }
            else
            {
                if (bday.GetCurrentAgeInYears(saveInfo.Day, saveInfo.Season, saveInfo.Year) >= ScriptSim_NPC.AdultChange)
                    return CharacterManager.Characters[118];
                return CharacterManager.GetCharacter("PlayerNewFemale");
            }
        }

        /// <summary>
        /// True while the last save is not yet visible. With 5 saves and 3 boxes, this holds for
        /// offsets 0 and 1.
        /// </summary>
        private bool CanMoveDown()
        {
            return SaveOffset < SavedInfo.Count - OnscreenSaveCount;
        }

        /// <summary>
        /// True whenever the first save is scrolled out of view.
        /// </summary>
        private bool CanMoveUp()
        {
            return SaveOffset > 0;
        }
    }
}
