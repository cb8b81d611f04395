/*
 * Debug screen that generates a random noticeboard task for the current region, shows its
 * noticeboard text, and lets the user change the task giver before adding it to the player's
 * tasks. The giver can be set from the top-right dropdown of permanent NPCs or stepped with the
 * scroll wheel, and both paths keep the dropdown and task.TaskGiverID in step.
 */
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class DebugNoticeboardTaskGenerator : UI_ScreenBase
    {
        /// <summary>
        /// Task being previewed; set to null after Enter adds it, which makes the next Update
        /// generate a new one.
        /// </summary>
        NoticeboardTask task;
        GUIControlDropdown dropdown;

        public DebugNoticeboardTaskGenerator(PlayerEntity parent) : base(parent)
        {
            dropdown = new GUIControlDropdown(new Microsoft.Xna.Framework.Rectangle(BaseGame.GameWindowWidth - 200, 10, 200, 30), "NPC", SimManager.GetPermanentNPCs(), 0);
            dropdown.ChangedIndex = ChangedNPC;
        }

        /// <summary>
        /// Ignores the index argument and maps the dropdown's current option text back to a
        /// character ID.
        /// </summary>
        private void ChangedNPC(int npcID)
        {
            if (task != null)
            {
                task.TaskGiverID = SimManager.GetCharacterID(dropdown.CurrentOption);
            }
        }

        internal override void Update()
        {
            dropdown.Update();
            // The skip sets are empty, so no objectives or permanent sims are excluded from the
            // draw.
            if (task == null || BaseGame.WasKeyPressed(Keys.G))
            {
                int players = BaseGame.randgenerator.Next(2, 5);
                HashSet<int> skipobjectives = new HashSet<int>();


                HashSet<int> skipperms = new HashSet<int>();
                task = NoticeboardTaskManager.GetTask(GameStatePlayGame.GetCurrentRegion(), skipobjectives, skipperms);
                dropdown.SetCurrentOption(SimManager.PermanentSimLookup[task.TaskGiverID].Name);
            }
            if (BaseGame.WasKeyPressed(Keys.Enter) && task != null)
            {
                // The preview is wrapped in a GameTask and added to the player's task manager.
                GameStatePlayGame.player.ptm.AddTask(new GameTask(task));
                BaseGame.AddBanner("Added Noticeboard Task");
                task = null;
            }
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                // Scrolling down lowers the giver ID, clamped at 0.
                task.TaskGiverID--;
                if (task.TaskGiverID < 0)
                {
                    task.TaskGiverID = 0;
                }
                dropdown.SetCurrentOption(SimManager.PermanentSimLookup[task.TaskGiverID].Name);
            }
            else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                // Scrolling up steps the giver ID forward while it is below the last permanent
                // sim ID, so with 5 sims it can reach 4.
                if (task.TaskGiverID < SimManager.PermanentSims.Count - 1)
                {
                    task.TaskGiverID++;
                }
                dropdown.SetCurrentOption(SimManager.PermanentSimLookup[task.TaskGiverID].Name);
            }

            // The exit key marks the screen finished.
            if (IsExitKeyPressed())
            {
                Finished = true;
            }
        }

        internal override void ResolutionChange()
        {
            
        }

        internal override void Draw(BaseGame game)
        {
            // Paper box inset 100 pixels on each side; the task text wraps to its width minus 20.
            UI_TileBox roomSize = new UI_TileBox(new Microsoft.Xna.Framework.Rectangle(100, 100, BaseGame.GameWindowWidth - 200, BaseGame.GameWindowHeight - 200), GameStatePlayGame.PaperTileBoxSource);
            roomSize.Draw(game);

            if (task != null)
            {
                game.DrawStyledString(task.GetNoticeboardText(), new Microsoft.Xna.Framework.Vector2(roomSize.Location.X + 30, roomSize.Location.Y + 20), TextStyleEnum.NOTICEBOARD, TextAlignment.CENTER, null, roomSize.Location.Width - 20);
            }

            // Drawn last so the dropdown lies over the box.
            dropdown.Draw(game, TextStyleEnum.SMALL, null);
        }

    }
}
