/*
 * Full-screen picker that lists prefabs whose InteractableObject type matches the given type and
 * reports the chosen prefab key through a callback. The constructor builds the key list once,
 * sorted by the result name of each prefab's growing preset, with key 46 forced to the top.
 * DrawOverlay both draws the list and records left clicks as the selection, and Update closes the
 * picker.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    internal class GrowingPicker : EditorMode
    {
        System.Action<int> pickedGrower;
        int growOffset = 0;
        InteractType growerType;

        /// <summary>
        /// Starts as the caller's existing ID, so confirming without clicking hands that ID back.
        /// </summary>
        int selectedGrower = -1;
        List<int> growers = new List<int>();

        public GrowingPicker(InteractType growerType, int existingID, System.Action<int> pickedNewID)
        {
            this.selectedGrower = existingID;
            this.pickedGrower = pickedNewID;
            this.growerType = growerType;

            foreach (var item in GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing)
            {
                // These three keys are left out of the search; 46 is then added back once, ahead
                // of the sorted entries.
                if (item.Key != 14952 && item.Key != 1021 && item.Key != 46)
                {
                    InteractableObject obj = item.Value.fabbedObject as InteractableObject;
                    if(obj != null)
                    {
                        if(obj.type == growerType)
                        {
                            growers.Add(item.Key);
                        }
                    }
                }
            }

            // Sorts by the ResultName of the preset each entry's GrowingPreset indexes, so the
            // list reads alphabetically by what each prefab grows.
            growers.Sort((setA, setB) => 
            {
                return GrowablePresetManager.presets[(GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[setA].fabbedObject as InteractableObject).GrowingPreset].ResultName.CompareTo(
                    GrowablePresetManager.presets[(GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[setB].fabbedObject as InteractableObject).GrowingPreset].ResultName);
            });

            growers.Insert(0, 46);
        }

        public override void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.Escape, false))
            {
                Finished = true;
            }

            // Escape closes without calling back; Enter or a right click passes the current
            // selection to the callback, if one was given, and closes.
            if (BaseGame.WasKeyPressed_Old(Keys.Enter, false) || BaseGame.mouseInput.mouseRightClickedOnScreen)
            {
                if (pickedGrower != null)
                {
                    pickedGrower(selectedGrower);
                }
                Finished = true;
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black);

            int drawX = 50;
            int drawY = 70;

            int count = 0;

            // Entries fill 200 by 30 cells down from y 70 and wrap to a new column 200 pixels
            // right once the next row would pass the window height less one row: with a 720-high
            // window, rows sit at 70 through 670, 21 per column.
            foreach (var item in growers)
            {
                if(count < growOffset)
                {
                    count++;
                    continue;
                }

                InteractableObject i = GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[item].fabbedObject as InteractableObject;

                Rectangle thisBounds = new Rectangle(drawX, drawY, 200, 30);

                if (thisBounds.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, thisBounds);

                    // Selection happens here in the draw pass, and only while the game window is
                    // active.
                    if(BaseGame.mouseInput.MouseLeftButtonJustPressed && game.IsActive)
                    {
                        selectedGrower = item;
                    }
                }

                if (selectedGrower == item)
                {
                    game.DrawColoredRectangle(thisBounds, Color.Gold);
                }

                if (i.GrowingPreset != -1)
                {
                    game.DrawStyledString(GrowablePresetManager.presets[i.GrowingPreset].ResultName, new Vector2(drawX + 20, drawY + 4), TextStyleEnum.Small);
                }
                else
                {
                    game.DrawStyledString("No Preset", new Vector2(drawX + 20, drawY + 4), TextStyleEnum.Small);
                }

                drawY += thisBounds.Height;
                if (drawY > BaseGame.GameWindowHeight - thisBounds.Height)
                {
                    drawX += thisBounds.Width;
                    drawY = 70;
                }
                count++;
            }
        }
    }
}
