/*
 * Lists the player's tracked tasks as rows of a coloured dot and a text label in the top-left
 * corner. Each Update hides every row, then fills rows in three passes: the active task, then the
 * pinned story task, then every pinned task. A per-frame used list makes sure no task appears
 * twice. FlashTask starts a timed blink of a task's dot, which SetTasks draws and Update expires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Overlays
{
    class PinnedTasks : UIElementBase
    {
        /// <summary>
        /// Reusable rows; each dot sprite and label share one container, and the container's
        /// visibility hides or shows the row.
        /// </summary>
        private List<KeyValuePair<UISprite, UILabel>> tasks;
        /// <summary>
        /// Tasks already placed this frame, cleared at the end of Update.
        /// </summary>
        private List<GameTask> tempUsedTasks;
        /// <summary>
        /// Task to the UpdateFrames value when its flash started.
        /// </summary>
        private Dictionary<GameTask, int> flashTasks;

        public PinnedTasks(UIElementBase parent) : base(parent, new Rectangle(12, 12, 0, 0), false)
        {
            IgnoreMouseover = true;
            tasks = new List<KeyValuePair<UISprite, UILabel>>(8);
            tempUsedTasks = new List<GameTask>(8);
            flashTasks = new Dictionary<GameTask, int>();
        }

        /// <summary>
        /// Calling this again for a task already flashing restarts its timer.
        /// </summary>
        public void FlashTask(GameTask task)
        {
            if (flashTasks.ContainsKey(task))
            {
                flashTasks[task] = BaseGame.UpdateFrames;
            }
            else
            {
                flashTasks.Add(task, BaseGame.UpdateFrames);
            }
        }

        protected override void Update()
        {
            // Rows are hidden first, so any row not filled this frame stays hidden, including when
            // the method returns early.
            foreach (var each in this.tasks)
            {
                each.Key.Parent.Visible = false;
            }

            if (GameStatePlayGame.player == null || !Settings.Tasks)
            {
                return;
            }

            PlayerTaskManager ptm = GameStatePlayGame.player.ptm;
            List<GameTask> tasks = GameStatePlayGame.player.ptm.GameTasks;
            int taskIndex = 0;
            int taskSpace = 0;

            for (int i = 0; i < tasks.Count; i++)
            {
                // Only the first matching active task is placed. It and the story task get a 4 px
                // gap below them, and pinned rows below are packed without a gap.
                if (tasks[i] == ptm.activeTask && !tasks[i].IsCompleted && SetTasks(taskIndex, taskSpace, tasks[i]))
                {
                    taskSpace += this.tasks[taskIndex].Value.RenderedHeight + 4;
                    taskIndex++;
                    break;
                }
            }
            for (int i = 0; i < tasks.Count; i++)
            {
                if (tasks[i] == ptm.storyTask && !tasks[i].IsCompleted && tasks[i].Pinned) //story task
                {
                    if (!SetTasks(taskIndex, taskSpace, tasks[i]))
                    {
                        break;
                    }
                    taskSpace += this.tasks[taskIndex].Value.RenderedHeight + 4;
                    taskIndex++;
                    break;
                }
            }

            // Pinned tasks already placed as active or story are skipped by SetTasks, so they do
            // not take a second row.
            for (int i = 0; i < tasks.Count; i++)
            {
                if (tasks[i].Pinned && SetTasks(taskIndex, taskSpace, tasks[i]))
                {
                    taskSpace += this.tasks[taskIndex].Value.RenderedHeight;
                    taskIndex++;
                }
            }

            tempUsedTasks.Clear();
            GameTask removeTask = null;
            // A flash expires 116 frames after it starts. Only the last expired entry found is
            // removed each frame, and it is removed after the loop because removing during
            // enumeration would throw.
            foreach (var each in flashTasks)
            {
                if (each.Value < BaseGame.UpdateFrames - 115)
                {
                    removeTask = each.Key;
                }
            }
            if (removeTask != null)
            {
                flashTasks.Remove(removeTask);
            }
        }

        /// <summary>
        /// Returns false without touching a row when the task is already shown. Otherwise it fills
        /// row index at vertical offset spacer, then records the task as used.
        /// </summary>
        private bool SetTasks(int index, int spacer, GameTask task)
        {
            if (tempUsedTasks.Contains(task))
            {
                return false;
            }

            var row = GetRow(index);
            row.Key.Parent.Visible = true;
            row.Key.Parent.Offset.Y = spacer;
            string txt = task.CurrentTaskStep != GameTask.Step_Undecided ? task.GetCurrentStepDescription() : task.GetFormattedDisplayText();

            // Noticeboard text takes priority over the step or display text.
            if (task.noticeboardTask != null)
            {
                txt = task.noticeboardTask.GetPinnedTaskText();
            }
            row.Value.SetText(txt);

            string dot = "dot_pin";

            if (GameStatePlayGame.player.ptm.activeTask == task)
            {
                dot = "dot_thatterway";
            }
            else if (GameStatePlayGame.player.ptm.storyTask == task)
            {
                dot = "dot_story";
            }

            foreach (var each in flashTasks)
            {
                // The dot blinks on a 15-frame cycle, shown for 6 frames of it. For a flash
                // started at frame 100, frames 100–105 and 115–120 use the highlight sprite.
                if (each.Key == task && (BaseGame.UpdateFrames - each.Value) % 15 <= 5)
                {
                    dot = "dot_misc_highlight";

                    switch (task.GetTaskCategory())
                    {
                        case GameTask.TaskCategories.Event:
                            dot = "dot_event_highlight";
                            break;
                        case GameTask.TaskCategories.Noticeboard:
                            dot = "dot_noticeboard_highlight";
                            break;
                        case GameTask.TaskCategories.NPC:
                            dot = "dot_npc_highlight";
                            break;
                        case GameTask.TaskCategories.Story:
                            dot = "dot_story_highlight";
                            break;
                    }
                }
            }

            row.Key.SetSprite("UI/Tasks", dot);

            tempUsedTasks.Add(task);

            return true;
        }

        /// <summary>
        /// Rows are created lazily. Callers raise the index by one at a time, so it is never more
        /// than one past the end.
        /// </summary>
        private KeyValuePair<UISprite, UILabel> GetRow(int index)
        {
            if (index >= tasks.Count)
            {
                UIEmpty container = new UIEmpty(this, Point.Zero);
                // The label starts 16 px right of the dot and wraps at a width of 256.
                UILabel label = new UILabel(container, "", new Rectangle(16, 0, 256, 0), MonoProtoFramework.NewUI.UILabel.TextHAlignments.Left, MonoProtoFramework.NewUI.UILabel.TextVAlignments.Top) { SpaceParagraphs = false, LineHeight = 16 };
                UISprite dot = new UISprite(container, "UI/Tasks", "dot_story", new Point(0, 0));

                tasks.Add(new KeyValuePair<UISprite, UILabel>(dot, label));
            }

            return tasks[index];
        }
    }
}
