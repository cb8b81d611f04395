/*
 * Runs an editor screen for a prefab's audio component. Setup stores the object, Update turns keys
 * and the scroll wheel into edits on its audioComponent each frame, and DrawOverlay shows the
 * current values. Below them it draws either a clickable list of sound events or a preview of the
 * object with its two distance circles. The PickSound flag, toggled by F2 in Update, chooses
 * between those two views, and Escape first leaves the list and only on a second press sets
 * Finished. Setup must run before Update or DrawOverlay, since both dereference objectToEdit
 * without a null check.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    class EditPrefabAudioPanel : EditorMode
    {
        /// <summary>
        /// Set by Setup; every drawing and input path reads its audioComponent directly.
        /// </summary>
        ScriptableGameObject objectToEdit;
        /// <summary>
        /// When true the overlay shows the sound list instead of the preview, and Escape clears
        /// this flag before it can end the mode.
        /// </summary>
        bool PickSound;

        public EditPrefabAudioPanel()
        {
            // The panel draws its own full view, so it hides the main view and disallows further
            // overlay drawing on top of it.
            IsMainViewVisible = false;
            this.AllowFurtherOverlayDrawing = false;
        }

        internal void Setup(ScriptableGameObject prefabGameObject)
        {
            objectToEdit = prefabGameObject;
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawString("Current sound for component is " + objectToEdit.audioComponent.SoundName + " (F2 to pick)", new Vector2(10, 10), Color.White);
            game.DrawString("Current radius is " + objectToEdit.audioComponent.playerFalloffDistance, new Vector2(10, 40), Color.White);
            game.DrawString("Current max radius is " + objectToEdit.audioComponent.playerMaxSoundDistance, new Vector2(10, 70), Color.White);
            game.DrawString("Volume is " + objectToEdit.audioComponent.VolumePercent, new Vector2(10, 100), Color.White);
            if (PickSound)
            {
                // Entries go down in columns: each one moves 30 px lower, and when the next would
                // pass the window bottom the column shifts 200 px right and restarts at y 80. With
                // a 720 px window, entries sit at y 80 to 680, so 21 per column.
                int cx = 10;
                int cy = 80;
                foreach (KeyValuePair < string, EventSoundDefinition> oneSound in SoundManager.eventsAndSounds)
                {
                    // Red marks a definition with no sounds, gold the name currently assigned,
                    // white the rest; a true result from the box draw together with a left click
                    // assigns that key.
                    if (game.DrawStringInBox(oneSound.Key, new Vector2(cx, cy), oneSound.Value.HasSounds?(objectToEdit.audioComponent.SoundName == oneSound.Key?Color.Gold:Color.White): Color.Red, Color.Black, 5))
                    {
                        if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                        {
                            objectToEdit.audioComponent.SoundName = oneSound.Key;
                        }
                    }
                    cy += 30;
                    if (cy + 30 > MonoProtoFramework.BaseGame.GameWindowHeight)
                    {
                        cx += 200;
                        cy = 80;
                    }
                }
            }
            else
            {
                // Preview: a purple rectangle of the object's size centred in the window, with the
                // falloff and max-distance circles around the same centre; whichever circle the
                // scroll wheel would change (max with Shift, falloff without) is drawn gold.
                game.DrawColoredRectangle(new Rectangle(MonoProtoFramework.BaseGame.GameWindowRect.Center.X - objectToEdit.Location.Width/2, MonoProtoFramework.BaseGame.GameWindowRect.Center.Y - objectToEdit.Location.Height / 2, objectToEdit.Location.Width, objectToEdit.Location.Height), Color.Purple);
                game.DrawCircle(BaseGame.GameWindowRect.Center.ToVector2(), objectToEdit.audioComponent.playerFalloffDistance, BaseGame.IsShiftDown(false)?Color.White:Color.Gold);
                game.DrawCircle(BaseGame.GameWindowRect.Center.ToVector2(), objectToEdit.audioComponent.playerMaxSoundDistance, BaseGame.IsShiftDown(false) ? Color.Gold : Color.White);
            }
            
        }

        public override void Update()
        {
            // Escape steps back one level: out of the sound list if it is open, otherwise out of
            // the mode.
            if(BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                if(PickSound)
                {
                    PickSound = false;
                }
                else
                {
                    Finished = true;
                }
            }

            if(BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.F2))
            {
                PickSound = !PickSound;
            }

            // Any scroll movement in a frame changes the distance by a fixed 5, whatever its size;
            // Shift selects the max distance, otherwise the falloff, and both stay within 0 to
            // 1000, so 998 scrolled up becomes 1000.
            if(BaseGame.mouseInput.GetScrollWheelDifference()>0)
            {
                if(BaseGame.IsShiftDown(false))
                {
                    objectToEdit.audioComponent.playerMaxSoundDistance = Math.Min(1000,objectToEdit.audioComponent.playerMaxSoundDistance+5);
                }
                else
                {
                    objectToEdit.audioComponent.playerFalloffDistance = Math.Min(1000, objectToEdit.audioComponent.playerFalloffDistance + 5);
                }
            }
            else if(BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                if (BaseGame.IsShiftDown(false))
                {
                    objectToEdit.audioComponent.playerMaxSoundDistance = Math.Max(0, objectToEdit.audioComponent.playerMaxSoundDistance - 5);
                }
                else
                {
                    objectToEdit.audioComponent.playerFalloffDistance = Math.Max(0, objectToEdit.audioComponent.playerFalloffDistance - 5);
                }
            }

            if(BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemCloseBrackets))
            {
                // Right bracket raises and left bracket lowers the volume in steps of 0.05, kept
                // within 0.0 to 1.0.
                objectToEdit.audioComponent.VolumePercent = (Math.Min(1.0f, objectToEdit.audioComponent.VolumePercent + 0.05f));
            }
            if(BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemOpenBrackets))
            {
                objectToEdit.audioComponent.VolumePercent = (Math.Max(0.0f, objectToEdit.audioComponent.VolumePercent - 0.05f));
            }

        }
    }
}
