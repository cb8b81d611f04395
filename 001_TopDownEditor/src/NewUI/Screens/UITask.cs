/*
 * Draws one row of a task list as a sliding paper strip with a category dot, a pin button and a
 * thatterway button, and shows its task's details in a shared nine-slice panel when chosen. The
 * constructor builds the sprite tree and wires the presses. Update and DisabledUpdate both begin
 * by syncing rows marked AlwaysActiveTask or Story to the player's active or story task. The
 * wasActive and wasPinned flags hold last frame's state, so a shake fires once per change. The
 * static Tasks.SelectedTask records which row owns the detail panel: Open builds that panel lazily
 * and attaches it, and UnselectSelectedTask detaches the previous row's panel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Linq;
using System.Text;

namespace TopDownEditor.NewUI.Screens
{
    internal class UITask : UIElementBase
    {
        /// <summary>
        /// Chooses which player task, if any, the row follows by itself each frame instead of
        /// keeping the task it was built with.
        /// </summary>
        public enum Special
        {
            None,
            AlwaysActiveTask,
            Story,
        }

        public GameTask Task { get; private set; }

        /// <summary>
        /// Detail panel content built lazily by CreateTask. It is parented to taskBase only while
        /// this row is Tasks.SelectedTask, and SetTask destroys it so it is rebuilt for the new
        /// task.
        /// </summary>
        private UIElementBase fullTask;
        /// <summary>
        /// Container supplied by the caller that receives fullTask, so every row given the same one
        /// shows its details in the same place.
        /// </summary>
        private UINineSlice taskBase;
        private ThreeSlice threeSlice;
        private UILabel label;
        private UISprite dot;
        private UISprite pin;
        private UISprite thatterway;
        /// <summary>
        /// Parent of the strip, dot, pin and thatterway sprites; Update lowers it by one pixel
        /// while the row is pressed so they all sink together.
        /// </summary>
        private UIEmpty secondaryBase;
        private readonly Special special;

        /// <summary>
        /// Set by the first mouse click on this row and cleared in Update once another row becomes
        /// Tasks.SelectedTask. In mouse mode it drives the slide-out, and it makes the next click
        /// toggle the pin instead of opening the row.
        /// </summary>
        private bool clickedToMouseSelect;
        private bool wasActive;
        private bool wasPinned;
        private int dotSliceOffset;
        /// <summary>
        /// Slide progress clamped to 0..1 and moved 0.1 per frame by UpdateOffsetLerp, so a full
        /// slide takes ten frames.
        /// </summary>
        private float lerp;
        private UIFeature_Pressable pressablePin;
        private UIFeature_Pressable pressableActive;

        /// <summary>
        /// The row is 206 by 20 pixels. The strip starts 8 pixels in and is 188 wide (206 - 18),
        /// leaving room on the left for the 16-pixel dot.
        /// </summary>
        public UITask(UIElementBase parent, Point offset, GameTask task, UINineSlice taskBase, Special special = Special.None)
            : base(parent, new Rectangle(offset, new Point(206, 20)))
        {
            this.taskBase = taskBase;
            this.special = special;

            secondaryBase = new UIEmpty(this);

            threeSlice = new ThreeSlice(secondaryBase, "UI/Tasks", "task", new Point(8, 0), Offset.Width - 18);
            // Pressing anywhere on the row goes to TogglePinned, which in mouse mode first opens
            // the row and only pins on a later click.
            pressablePin = AddFeature(new UIFeature_Pressable(this, mouseClick: UIFeature_Pressable.MouseClicks.Left, clicked: TogglePinned)) as UIFeature_Pressable;

            dot = new UISprite(secondaryBase, "UI/Tasks", "dot_misc", new(0, 2));
            dot.Offset.Size = new(16, 16);

            // The pin holder sits 10 pixels and the thatterway holder 25 pixels to the left of the
            // row's own origin.
            UIEmpty pinHolder = new UIEmpty(secondaryBase, new(-10, 2, 12, 16));
            UIFeature_Pressable pinPress = pinHolder.AddFeature(new UIFeature_Pressable(pinHolder, clicked: () =>
            {
                if (GameStatePlayGame.player.ptm.activeTask != Task)
                    Task?.TogglePinned();
            })) as UIFeature_Pressable;
            pinPress.StateChanged += () =>
            {
                pinHolder.Offset.Y = pinHolder.OriginalOffset.Y + (pinPress.State == UIFeature_Pressable.States.Pressed && GameStatePlayGame.player.ptm.activeTask != Task ? 1 : 0);
            };
            pin = new UISprite(pinHolder, "UI/Tasks", "dot_pin", new(-3, 0));

            UIEmpty thatterwayHolder = new UIEmpty(secondaryBase, new(-25, 2, 16, 16));
            UIFeature_Pressable thatPress = thatterwayHolder.AddFeature(new UIFeature_Pressable(thatterwayHolder, clicked: () =>
            {
                // Toggles this row's task as the player's active task, clearing it if it already
                // is.
                if (GameStatePlayGame.player.ptm.activeTask == Task)
                    GameStatePlayGame.player.ptm.SetActiveTask(null);
                else
                    GameStatePlayGame.player.ptm.SetActiveTask(Task);
            })) as UIFeature_Pressable;
            thatPress.StateChanged += () =>
            {
                thatterwayHolder.Offset.Y = thatterwayHolder.OriginalOffset.Y + (thatPress.State == UIFeature_Pressable.States.Pressed ? 1 : 0);
            };
            thatterway = new UISprite(thatterwayHolder, "UI/Tasks", "dot_thatterway");

            SetTask(task);

            // With keyboard or gamepad, moving selection onto the row opens its details at once;
            // with the mouse, opening waits for a click.
            Selected += OnSelected;
        }

        private void OnSelected()
        {
            if (!Manager.UsingMouse)
                Open();
        }

        /// <summary>
        /// Puts the row back at its unshifted X with zero progress and forces a position update so
        /// the jump shows immediately; the next UpdateOffsetLerp call applies the 32-pixel shift
        /// formula again.
        /// </summary>
        public void ResetLerp()
        {
            lerp = 0;
            Offset.X = originalOffset.X;
            UpdatePosition(true);
        }

        /// <summary>
        /// A null task gives empty text and the misc dot. The label is created once and reused, 12
        /// pixels narrower than the strip and truncated with an ellipsis. Any category not listed
        /// in the switch keeps the misc dot.
        /// </summary>
        private void SetTask(GameTask task)
        {
            Task = task;

            fullTask?.Destroy();
            fullTask = null;

            if (label == null)
                label = new UILabel(threeSlice, "", new Rectangle(10, 2, threeSlice.Offset.Width - 12, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.PixelDark)
                {
                    TruncateWithEllipsis = true,
                };

            label.SetText(task == null ? "" : task.GetFormattedDisplayText());

            string sliceName = "dot_misc";
            if (task != null)
                switch (task.GetTaskCategory())
                {
                    case GameTask.TaskCategories.Event:
                        sliceName = "dot_event";
                        break;

                    case GameTask.TaskCategories.Noticeboard:
                        sliceName = "dot_noticeboard";
                        break;

                    case GameTask.TaskCategories.NPC:
                        sliceName = "dot_npc";
                        break;

                    case GameTask.TaskCategories.Story:
                        sliceName = "dot_story";
                        break;
                }

            // This sets the dot's base slice; Update adds to CurrentSliceY on top of it for the
            // pinned, active and shown looks.
            dot.SetSprite("UI/Tasks", sliceName);
        }

        /// <summary>
        /// Adopts the player's active task when one is set, differs from the held task and is not
        /// completed. Root.Frames &gt; 1 skips the shake on the first frame, so a row filled at
        /// startup does not wobble. If the active task is cleared or the held task is completed,
        /// the row shakes and empties, and DisableIfNull then hides it.
        /// </summary>
        private void UpdateAlwaysActiveTask()
        {
            if (GameStatePlayGame.player.ptm.activeTask != null && Task != GameStatePlayGame.player.ptm.activeTask && GameStatePlayGame.player.ptm.activeTask?.IsCompleted == false)
            {
                SetTask(GameStatePlayGame.player.ptm.activeTask);
                if (Root.Frames > 1)
                    Shake(1, Task == null ? ShakeModes.Random : ShakeModes.Up);
            }
            else if ((Task != null && GameStatePlayGame.player.ptm.activeTask == null) || (Task?.IsCompleted ?? false))
            {
                Shake(1);
                SetTask(null);
            }
        }

        /// <summary>
        /// Same rules as UpdateAlwaysActiveTask, driven by the player's storyTask instead.
        /// </summary>
        private void UpdateAlwaysStoryTask()
        {
            if (GameStatePlayGame.player.ptm.storyTask != null && Task != GameStatePlayGame.player.ptm.storyTask && GameStatePlayGame.player.ptm.storyTask?.IsCompleted == false)
            {
                SetTask(GameStatePlayGame.player.ptm.storyTask);
                if (Root.Frames > 1)
                    Shake(1, Task == null ? ShakeModes.Random : ShakeModes.Up);
            }
            else if ((Task != null && GameStatePlayGame.player.ptm.storyTask == null) || (Task?.IsCompleted ?? false))
            {
                Shake(1);
                SetTask(null);
            }
        }

        private void DisableIfNull()
        {
            // An empty row is set to NoRender, and a row that gets a task is set back to Normal.
            Disabled = Task == null ? DisabledValues.NoRender : DisabledValues.Normal;
        }

        protected override void DisabledUpdate()
        {
            // Special rows keep syncing here too, so an empty row that picks up a task is set back
            // to Normal by DisableIfNull at the end.
            if (special == Special.AlwaysActiveTask)
                UpdateAlwaysActiveTask();
            else if (special == Special.Story)
                UpdateAlwaysStoryTask();

            // A selected row clears the shared hints, because Update is the path that shows them.
            if (Root.SelectedElement == this)
            {
                Tasks.hintActive.Visible = false;
                Tasks.hintPin.Visible = false;
                Tasks.hintRemove.Visible = false;
            }

            UpdateOffsetLerp(false);
            thatterway.SetColor(Color.White);
            pin.SetColor(Color.White);

            dot.Visible = thatterway.Visible = pin.Visible = false;

            DisableIfNull();
        }

        private void UpdateOffsetLerp(bool active)
        {
            // Moves lerp 0.1 toward 1 when active and toward 0 otherwise, then clamps it.
            lerp = MathHelper.Clamp(lerp += active ? 0.1f : -0.1f, 0, 1);

            // The eased value is subtracted from a fixed 32-pixel shift, so the row moves left as
            // it grows. The cast to int snaps the position to whole pixels. Back easing is used in
            // both directions, with the Out form while sliding out and the In form while
            // returning.
            if (active)
                Offset.X = OriginalOffset.X + 32 - (int)PennerDoubleAnimation.BackEaseOut(lerp, 0, 8);
            else
                Offset.X = OriginalOffset.X + 32 - (int)PennerDoubleAnimation.BackEaseIn(lerp, 0, 8);
        }

        protected override void Update()
        {
            // Undoes DisabledUpdate's hiding on each enabled frame.
            dot.Visible = thatterway.Visible = pin.Visible = true;

            if (special == Special.AlwaysActiveTask)
                UpdateAlwaysActiveTask();
            else if (special == Special.Story)
                UpdateAlwaysStoryTask();

            // Root.Frames > 5 avoids shaking for a task that is already active when the screen
            // first updates. Losing active status always shakes.
            if (!wasActive && GameStatePlayGame.player.ptm.activeTask == Task)
            {
                if (Root.Frames > 5)
                    thatterway.Shake(0.5f, ShakeModes.Up);
                wasActive = true;
            }
            else if (wasActive && GameStatePlayGame.player.ptm.activeTask != Task)
            {
                thatterway.Shake(0.5f, ShakeModes.Random);
                wasActive = false;
            }

            // Same change detection for Pinned. The shake on pinning is again held back for the
            // first few frames.
            if (wasPinned)
            {
                if (Task?.Pinned == false)
                {
                    pin.Shake(0.5f, ShakeModes.Random);
                    wasPinned = false;
                }
            }
            else
            {
                if (Task?.Pinned == true)
                {
                    if (Root.Frames > 5)
                        pin.Shake(0.5f, ShakeModes.Up);
                    wasPinned = true;
                }
            }

            // Grey marks the off state. Thatterway is white only for the active task. The pin is
            // white when the task is pinned or active, or when the row is empty.
            thatterway.SetColor(wasActive ? Color.White : Color.Gray);
            pin.SetColor(Task == null || Task.Pinned || GameStatePlayGame.player.ptm.activeTask == Task ? Color.White : Color.Gray);
            pin.SetSprite("UI/Tasks", GameStatePlayGame.player.ptm.activeTask == Task ? "dot_pin_gold" : "dot_pin");

            DisableIfNull();

            // Another row being selected drops this row's mouse slide-out.
            if (clickedToMouseSelect && Tasks.SelectedTask != this)
                clickedToMouseSelect = false;

            // In mouse mode the slide follows the click flag; otherwise it follows focus.
            bool mouseShow = Manager.UsingMouse ? clickedToMouseSelect : Root.SelectedElement == this;

            UpdateOffsetLerp(mouseShow);
            if (mouseShow || pressablePin.State == UIFeature_Pressable.States.Pressed)
                threeSlice.SetSprite("task_selected");
            else
                threeSlice.SetSprite("task");

            if (pressablePin.State == UIFeature_Pressable.States.Pressed)
            {
                // The press sound plays only on the first pressed frame, while the base is still
                // at rest.
                if (secondaryBase.Offset.Y == secondaryBase.OriginalOffset.Y)
                    SoundManager.PlaySound("UI-ButtonDown-Paper");
                secondaryBase.Offset.Y = secondaryBase.OriginalOffset.Y + 1;
            }
            else
            {
                secondaryBase.Offset.Y = secondaryBase.OriginalOffset.Y;
            }

            if (Task != null)
            {
                // Adds 1 to the dot's sheet row for a pinned or active task, and 2 more while the
                // row is slid out.
                dot.Sprite.CurrentSliceY += (Task?.Pinned == true || Task == GameStatePlayGame.player.ptm.activeTask ? 1 : 0);
                dot.Sprite.CurrentSliceY += mouseShow ? 2 : 0;
            }

            // Only the row that owns the panel drives the shared hint labels.
            if (Tasks.SelectedTask == this)
            {
                if (Task == null)
                {
                    Tasks.hintActive.Visible = false;
                    Tasks.hintPin.Visible = false;
                    Tasks.hintRemove.Visible = false;
                    return;
                }

                Tasks.hintActive.Visible = true;
                Tasks.hintActive?.SetText(TextManager.Get(GameStatePlayGame.player.ptm.activeTask == Task ? "UI_Calendar_Tasks_UnsetActive" : "UI_Calendar_Tasks_SetActive"));
                Tasks.hintPin.Visible = true;
                Tasks.hintPin?.SetText(TextManager.Get(Task?.Pinned == true ? "UI_Calendar_Tasks_Unpin" : "UI_Calendar_Tasks_Pin"));
                // The pin hint is hidden for the active task, matching the blocked pin toggle. The
                // remove hint shows only when CanDelete is true.
                Tasks.hintPin.Disabled = Task == GameStatePlayGame.player.ptm.activeTask ? DisabledValues.NoRender : DisabledValues.Normal;
                Tasks.hintRemove.Visible = true;
                if (Tasks.hintRemove != null)
                    Tasks.hintRemove.Disabled = Task?.CanDelete() == true ? DisabledValues.Normal : DisabledValues.NoRender;
            }
        }

        /// <summary>
        /// A null task just closes any open panel. The panel is built once and attached only when
        /// it is detached, so reopening the same row only replays the sound.
        /// </summary>
        public void Open()
        {
            if (Task == null)
            {
                UnselectSelectedTask();
                return;
            }

            if (fullTask == null)
                CreateTask();

            if (fullTask.Parent == null)
            {
                UnselectSelectedTask();

                taskBase.AnimateIn(AnimationTypes.BounceSideVertical, 2);
                fullTask.SetParent(taskBase);

                Tasks.SelectedTask = this;
            }

            SoundManager.PlaySound("UI_Paper_Open");
        }

        /// <summary>
        /// Detaches rather than destroys, so reopening that row reuses its built panel.
        /// </summary>
        private static void UnselectSelectedTask()
        {
            if (Tasks.SelectedTask != null)
            {
                Tasks.SelectedTask.fullTask?.SetParent(null);
                Tasks.SelectedTask = null;
            }
        }

        public void SetClickedToMouseSelect()
        {
            clickedToMouseSelect = true;
        }

        /// <summary>
        /// In mouse mode the first click selects and opens the row; later clicks toggle the pin.
        /// This path expects Task to be set.
        /// </summary>
        public void TogglePinned()
        {
            if (Manager.UsingMouse && !clickedToMouseSelect)
            {
                clickedToMouseSelect = true;
                SoundManager.PlaySound("UI-ButtonUp-Paper");
                Open();
            }
            else
            {
                if (GameStatePlayGame.player.ptm.activeTask != Task)
                {
                    // Counts incomplete pinned tasks across all of the player's tasks. With six
                    // already pinned, pinning a seventh shows a banner and stops, while unpinning
                    // is still allowed.
                    int pinnedTasks = 0;
                    foreach (GameTask task in GameStatePlayGame.player.ptm.GameTasks)
                        if (!task.IsCompleted && task.Pinned)
                            pinnedTasks++;

                    if (!Task.Pinned && pinnedTasks >= 6)
                    {
                        PopupBanner.OpenGeneric("Too many pinned tasks", "");
                        return;
                    }

                    Task.Pinned = !Task.Pinned;
                    if (Task.Pinned)
                        pin.Shake(0.5f, ShakeModes.Up);
                    else
                        pin.Shake(0.5f, ShakeModes.Random);
                }
            }
        }

        /// <summary>
        /// Assigns activeTask directly, whereas the thatterway button goes through SetActiveTask.
        /// </summary>
        public void ToggleActive()
        {
            if (GameStatePlayGame.player.ptm.activeTask == Task)
                GameStatePlayGame.player.ptm.activeTask = null;
            else
                GameStatePlayGame.player.ptm.activeTask = Task;
        }

        /// <summary>
        /// Does nothing if the task cannot be deleted. Otherwise it detaches the panel, which Open
        /// must already have built, and removes the task from both the player's list and the Tasks
        /// list.
        /// </summary>
        public void Remove()
        {
            if (!Task.CanDelete())
                return;

            fullTask.SetParent(null);
            GameStatePlayGame.player.ptm.RemoveTask(Task);
            Tasks.RemoveTask(Task);
        }

        /// <summary>
        /// Lays out the panel top to bottom: title, optional reward line, 8-pixel gap, then a
        /// scroll box filling the rest of taskBase's padded height. rewardOffset tracks the bottom
        /// edge reached so far.
        /// </summary>
        private void CreateTask()
        {
            fullTask = new UIEmpty(null, new(0, 0, taskBase.WidthSubPadding, taskBase.Offset.Height));

            UIElementBase title = new UILabel(fullTask, Task.GetFormattedDisplayText(), new Rectangle(0, 0, fullTask.Offset.Width, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.YellowSquareOutlineThin)
            {
                LineHeight = 16,
            }.Align(Aligns.Top);
            int rewardOffset = title.Offset.Bottom;

            UILabel reward = new UILabel(fullTask, "", new Rectangle(0, title.Offset.Bottom, fullTask.Offset.Width, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.YellowSquareOutlineThin, false)
            {
                LineHeight = 16,
            }.Align(Aligns.Top) as UILabel;

            // Noticeboard rewards are joined with ", ", and the localized reward word is prefixed
            // only when the text is not empty. For example, rewards A and B give the reward word,
            // then "A, B".
            if (Task.noticeboardTask != null)
            {
                StringBuilder sb = new();
                for (int i = 0; i < Task.noticeboardTask?.rewards.Count; i++)
                {
                    sb.Append(Task.noticeboardTask.rewards[i].GetRewardInfo());
                    if (i < Task.noticeboardTask?.rewards.Count - 1)
                        sb.Append(", ");
                }

                if (sb.Length > 0)
                    sb.Insert(0, TextManager.Get("UI_Reward_Reward") + " ");

                reward.SetText(sb.ToString());
                rewardOffset = reward.Offset.Bottom;
            }
            else if (Task.Reward > 0)
            {
                if (Task.dateTask != null)
                    reward.SetText(Task.dateTask.GetRewardText());
                else if (Task.Reward == 0 && Task.noticeboardTask != null)
                    reward.SetText(Task.noticeboardTask.GetRewardText());
                else if (Task.marriageTask == null)
                    reward.SetText(TextManager.Get("UI_Reward_Reward") + " " + LabelHelper.BRASS + StringCache.Get(Task.Reward));
                rewardOffset = reward.Offset.Bottom;
            }

            rewardOffset += 8;

            UIScrollableBox scrollBox = new UIScrollableBox(fullTask, new(0, rewardOffset, taskBase.WidthSubPadding, taskBase.HeightSubPadding - rewardOffset), UINineSlice.Types.Paper_InnerBorder, scrollBar: ScrollBar.Styles.Paper);

            int stepDescriptionOffset = 0;
            // Lists steps 1 to CurrentTaskStep with earlier steps ticked and the current one
            // unticked; at step 3 that is ☑1, ☑2, ☐3. Each label is placed its rendered height
            // plus 8 pixels below the previous one.
            if (Task.CurrentTaskStep > 0)
            {
                for (int i = 1; i <= Task.CurrentTaskStep; i++)
                {
                    UILabel thisTaskStep = new UILabel(scrollBox, (i == Task.CurrentTaskStep ? "☐ " : "☑ ") + Task.GetStepDescription(i), new Rectangle(0, stepDescriptionOffset, scrollBox.InnerWidth, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.YellowSquareOutlineThin, false)
                    {
                        LineHeight = 16,
                    }.Align(Aligns.Top) as UILabel;

                    stepDescriptionOffset += thisTaskStep.RenderedHeight + 8;
                }
            }

            // The general description follows below the last step, or at the top of the box when
            // there are no steps.
            UILabel description = new UILabel(scrollBox, Task.GetDescription(), new Rectangle(0, stepDescriptionOffset, scrollBox.InnerWidth, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.YellowSquareOutlineThin, false)
            {
                LineHeight = 16,
            }.Align(Aligns.Top) as UILabel;
        }
    }
}
