using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TopDownEditor.AI;

namespace TopDownEditor
{
    /// <summary>
    /// Each day, three tasks will be created
    /// These will be displayed in the task system
    /// the player will receive rewards for completing these tasks
    /// These tasks will be chose from an array, half of which will be non-repeating
    /// once per day
    /// </summary>
    public class GameTask
    {
        /// <summary>
        /// Compared against CurrentCount everywhere; the constructor sets it to 1 and only the pig
        /// task raises it, so the count argument is never read.
        /// </summary>
        private int Count; //how many times we must perform this action before it is complete, set at construction
        /// <summary>
        /// Must stay one past the highest case label in the constructor and in Update, so a random
        /// type drawn below it always matches a case.
        /// </summary>
        public static int TASK_COUNT = 11; //used for generating random tasks, must update when new tasks are added


        public TaskType taskType;  //set at construction

        public bool Special; //special tasks are only one time won't reset
        public bool Weekly; //weekly tasks reset every 7 days
        public bool Pinned; //pinned tasks show when not in taskscreen, default is not pinned, daily, and reward is 1
        /// <summary>
        /// Starts at 0 and only grows; AchievedOne does not stop at Count, so the remaining amount
        /// shown is clamped with Math.Max.
        /// </summary>
        private int CurrentCount; //how many times we have completed the action
        public int Reward = 1;//how many reward points for completing this task
        public bool Failed; //this gets set when time runs out in a weekly or special task (keep for graphics)
        /// <summary>
        /// Frames since completion. 0 means the banner and sound have not fired yet, and it also
        /// drives the fade of the green highlight.
        /// </summary>
        private int flashCount; //this is just for flashing the completed tasks, so player has time to see each one complete before the next one is generated.

        private string DisplayText = "Collect {0} apples";
        public bool IsCompleted { get { return noticeboardTask != null ? noticeboardTask.Completed : CurrentCount >= Count; } }

        /// <summary>
        /// Sim indices already counted for the pig task, so feeding the same pig twice adds only
        /// one.
        /// </summary>
        private HashSet<int> uniqueEventIDs = new HashSet<int>();
        public GameTask(int intype, int count)
        {
            // Every task except feeding pigs needs exactly one event to complete.
            Count = 1;
            taskType = (TaskType)intype;
            switch (intype)
            {
                case 0: //feed pigs
                    DisplayText = "Feed {0} pigs";
                    // The pig count is fixed when the task is built; pigs born or killed later do
                    // not change it.
                    Count = CalculatePigsToFeed();
                    break;
                case 1: //feed cat
                    DisplayText = "Feed cat";
                    break;
                case 2: //feed dog
                    DisplayText = "Feed dog";
                    break;
                case 3: //fill trough
                    DisplayText = "Fill trough";
                    Weekly = true;
                    break;
                case 4: //plant and harvest seeds
                    DisplayText = "Plant and harvest {0} seeds";
                    Reward = 5;
                    Weekly = true;
                    break;
                case 5: //water plants
                    DisplayText = "Water {0} crops that need to grow";
                    break;
                case 6: //collect honey
                    DisplayText = "Collect Honey";
                    Weekly = true;
                    break;
                case 7: //find dog a bone
                    DisplayText = "Find dog a bone";
                    break;
                case 8:  //harvest crops
                    DisplayText = "Harvest {0} crops";
                    break;
                case 9:  //make a recipe
                    DisplayText = "Make a recipe";
                    break;
                case 10: //cure father
                    DisplayText = "Cure Father's illness";
                    Special = true;
                    Reward = 0;
                    break;
            }
        }

        /// <summary>
        /// Counts living pigs and caps the goal at 3. With no pigs the goal is still 3; with 1 or 2
        /// pigs the goal is that number.
        /// </summary>
        private int CalculatePigsToFeed()
        {
            int pigcount = 0;
            for (int i = 0; i < SimManager.PermanentSims.Count; i++)
            {
                ScriptSim_Animal anim = SimManager.PermanentSims[i] as ScriptSim_Animal;
                if (anim != null)
                {
                    if (anim.animalType == AnimalType.Pig)
                    {
                        if (anim.Dead == false)
                        {
                            pigcount++;
                        }
                    }
                }
            }
            // Zero pigs falls through to 3, so the task cannot finish until pigs exist.
            if (pigcount < 3 && pigcount > 0)
            {
                return pigcount;
            }

            return 3;
        }

        internal void AchievedOne()
        {
            CurrentCount++;
        }

        internal void Draw(BaseGame game, int stringX, int stringY, bool selected)
        {
            if (Pinned)
            {
                //draw pin 
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25100), new Vector2(stringX + 30, stringY - 10), Color.White);
            }
            if (Special)
            {
                game.DrawSmallString("Special", new Vector2(stringX, stringY + 5), Color.Black);
            }
            else if (Weekly)
            {
                game.DrawSmallString("Weekly", new Vector2(stringX, stringY + 5), Color.Black);
            }
            else
            {
                game.DrawSmallString("Daily", new Vector2(stringX, stringY + 5), Color.Black);
            }
            if (CurrentCount >= Count)
            {
                //alternate drawing the green with task completed
                if (flashCount < 15)
                {
                    // Alpha climbs 0, 0.2, 0.4 and goes above 1 from flashCount 6, so the first
                    // frames fade in quickly.
                    game.DrawColoredRectangle(new Rectangle(stringX, stringY, 300, 25), Color.Green * (flashCount / 5f));
                }
                else
                {
                    // For flashCount 15 to 30 the factor is over 1 and the highlight stays solid.
                    // After that it falls by 1/80 per frame and reaches 0 at flashCount 110.
                    game.DrawColoredRectangle(new Rectangle(stringX, stringY, 300, 25), Color.Green * ((80 - (flashCount - 30)) / 80f));
                }
            }

            // Shows how many are still needed, for example 1 left when Count is 3 and CurrentCount
            // is 2.
            game.DrawString(string.Format(DisplayText, Math.Max(0, Count - CurrentCount)), new Vector2(stringX + 60, stringY), (selected) ? Color.Gold : Color.Black);

            if (CurrentCount >= Count)
            {
                game.DrawGUITexture(GUIControlBase.CHECK, new Rectangle(stringX, stringY, 25, 25), Color.Green);
                game.DrawLine(Color.White, new Vector2(stringX + 40, stringY + 10), new Vector2(stringX + 240, stringY + 10), 2);
            }
            // The reward number sits at a fixed distance from the right edge of the window, next
            // to its icon.
            game.DrawString(Reward.ToString(), new Vector2(BaseGame.GameWindowWidth - 150, stringY), Color.Black);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25087), new Rectangle(BaseGame.GameWindowWidth - 140, stringY, 16, 16), Color.White);
        }

        internal void DrawPinned(BaseGame game, int stringX, int stringY)
        {
            if (Pinned)
            {
                //draw pin
                game.DrawCircle(new Vector2(stringX, stringY + 10), 6, Color.Gold, 2, 24);
            }
            // Pinned rows are shorter (20 high) and use a dark backing so the text stays readable
            // over the world.
            Rectangle backRect = new Rectangle(stringX - 10, stringY, 300, 20);
            if (CurrentCount >= Count)
            {
                //alternate drawing the green with task completed
                if (flashCount < 15)
                {
                    game.DrawColoredRectangle(backRect, Color.Green * (flashCount / 5f));
                }
                else
                {
                    game.DrawColoredRectangle(backRect, Color.Green * ((80 - (flashCount - 30)) / 80f));
                }
            }
            else
            {
                game.DrawColoredRectangle(backRect, Color.Black * 0.4f);
            }

            game.DrawString(string.Format(DisplayText, Math.Max(0, Count - CurrentCount)), new Vector2(stringX + 15, stringY), Color.Black);

            if (CurrentCount >= Count)
            {
                game.DrawGUITexture(GUIControlBase.CHECK, new Rectangle(stringX, stringY, 25, 25), Color.Green);
                game.DrawLine(Color.White, new Vector2(stringX + 40, stringY + 10), new Vector2(stringX + 240, stringY + 10), 2);
            }
        }

        internal void DebugSetComplete()
        {
            CurrentCount = Count;
        }

        #region Story, sequence, noticeboard, date and marriage tasks
        public enum TaskCategories { Story, Noticeboard, NPC, Event, Misc }

        public NoticeboardTask noticeboardTask;
        public DateTask dateTask;
        public MarriageTask marriageTask;
        /// <summary>
        /// The step the task is on; 0 before the first step.
        /// </summary>
        public int CurrentTaskStep;
        /// <summary>The CurrentTaskStep before the first step.</summary>
        internal const int Step_Undecided = 0;
        /// <summary>
        /// Sequence tasks: the ID of the tree that made them. Other tasks: any ID their owner gives.
        /// </summary>
        public int UniqueID = -1;
        /// <summary>
        /// Text keys of the name, description and current step text, when the task has them.
        /// </summary>
        public string Name;
        public string DescriptionKey;
        public string TaskStepKey;
        /// <summary>
        /// The map the task leads to, -1 when it is not set.
        /// </summary>
        public int LevelID = -1;
        /// <summary>
        /// The item or character the task is about and the NPC involved, for tasks made from those.
        /// </summary>
        public int TargetID = -1;
        public int NPCID = -1;
        public int NPCFavourToAffect = -1;
        public int GenerationsNPCID = -1;
        public bool IsGenerationsStory;
        public bool IsNPCStoryCompleted;
        public bool IsStoryTask;
        public bool Repeat;
        public NPCLookup? TargetNPC;
        public PlayerSequenceTaskThatterwayType PlayerSequenceTaskThatterwayType;

        public GameTask()
        {
            Count = 1;
        }

        public GameTask(TaskType type, int count = 1) : this((int)type, count)
        {
        }

        /// <summary>
        /// A task about an item or character (targetID), done count times, for an NPC.
        /// </summary>
        public GameTask(TaskType type, int targetID, int count, int npcID) : this((int)type, count)
        {
            TargetID = targetID;
                        Count = Math.Max(1, count);
            NPCID = npcID;
        }

        /// <summary>
        /// A sequence task whose name and description keys both come from taskKey.
        /// </summary>
        public GameTask(string taskKey, int sequenceID) : this(taskKey, taskKey + "_DESC", sequenceID)
        {
            TaskStepKey = taskKey;
        }

        public GameTask(string nameKey, string descriptionKey, int sequenceID) : this((int)TaskType.SEQUENCE, 1)
        {
            Name = nameKey;
            DescriptionKey = descriptionKey;
            UniqueID = sequenceID;
        }

        public GameTask(NoticeboardTask task) : this((int)TaskType.NOTICEBOARD, 1)
        {
            noticeboardTask = task;
        }

        internal static GameTask CreateBabyTask(PlayerChild child)
        {
            return new GameTask(TaskType.BABY) { Name = "Task_BABY", DescriptionKey = "Task_BABY_Desc", LevelID = 0 };
        }

        internal bool IsNPCStory
        {
            get { return IsGenerationsStory || (noticeboardTask != null && noticeboardTask.StoryTaskTextNPCID != -1); }
        }

        internal void SetComplete()
        {
            DebugSetComplete();
            if (noticeboardTask != null)
            {
                noticeboardTask.Completed = true;
            }
        }

        internal void SetTaskStepKey(string key)
        {
            TaskStepKey = key;
        }

        internal bool TryGetNoticeboardTask<T>(out T task) where T : NoticeboardTask
        {
            task = noticeboardTask as T;
            return task != null;
        }

        internal TaskCategories GetTaskCategory()
        {
            if (noticeboardTask != null)
            {
                return IsNPCStory ? TaskCategories.NPC : TaskCategories.Noticeboard;
            }
            if (dateTask != null || marriageTask != null || NPCFavourToAffect != -1 || taskType == TaskType.BABY)
            {
                return TaskCategories.NPC;
            }
            if (IsStoryTask || taskType == TaskType.SEQUENCE || taskType == TaskType.STORY)
            {
                return TaskCategories.Story;
            }
            return taskType == TaskType.UNCLE_BIRTHDAY || taskType == TaskType.DRUIDA_FESTIVE ? TaskCategories.Event : TaskCategories.Misc;
        }

        /// <summary>
        /// Story tasks stay until they are done; others can be dropped.
        /// </summary>
        internal bool CanDelete()
        {
            return GetTaskCategory() != TaskCategories.Story;
        }

        private static string GetTextOrEmpty(string key)
        {
            return !string.IsNullOrEmpty(key) && TextManager.DoesTextExist(key) ? TextManager.Get(key) : "";
        }

        internal string GetFormattedDisplayText()
        {
            if (noticeboardTask != null)
            {
                return noticeboardTask.GetTaskDisplayText();
            }
            if (dateTask != null)
            {
                return dateTask.GetDisplayText();
            }
            if (marriageTask != null)
            {
                return marriageTask.GetDisplayText();
            }
            if (!string.IsNullOrEmpty(Name))
            {
                return GetTextOrEmpty(Name);
            }
            // Tasks of the first eleven types have their own text
            string key = "Task_" + taskType;
            return string.Format(TextManager.DoesTextExist(key) ? TextManager.Get(key) : (taskType <= TaskType.CURE_ILLNESS ? DisplayText : taskType.ToString()), Math.Max(0, Count - CurrentCount));
        }

        internal string GetDescription()
        {
            if (noticeboardTask != null)
            {
                return noticeboardTask.GetDisplayDescription();
            }
            if (dateTask != null)
            {
                return dateTask.GetDisplayDescription();
            }
            if (marriageTask != null)
            {
                return marriageTask.GetDisplayDescription();
            }
            return GetTextOrEmpty(!string.IsNullOrEmpty(DescriptionKey) ? DescriptionKey : "Task_" + taskType + "_Desc");
        }

        /// <summary>
        /// The text of a step, from the step key set last or the task's own keys.
        /// </summary>
        internal string GetStepDescription(int step)
        {
            if (marriageTask != null)
            {
                return marriageTask.GetTaskStepDescription(step);
            }
            if (step == CurrentTaskStep && !string.IsNullOrEmpty(TaskStepKey) && TextManager.DoesTextExist(TaskStepKey))
            {
                return TextManager.Get(TaskStepKey);
            }
            return GetTextOrEmpty((!string.IsNullOrEmpty(Name) ? Name : "Task_" + taskType) + "_Step" + step);
        }

        internal string GetCurrentStepDescription()
        {
            return marriageTask != null ? marriageTask.GetCurrentStepDescription() : GetStepDescription(CurrentTaskStep);
        }

        /// <summary>
        /// The map the task leads to, -1 when there is none.
        /// </summary>
        internal int GetMapID()
        {
            if (LevelID != -1)
            {
                return LevelID;
            }
            if (noticeboardTask != null)
            {
                return noticeboardTask.GetMapID();
            }
            if (dateTask != null)
            {
                return dateTask.GetMapID();
            }
            if (marriageTask != null)
            {
                return marriageTask.GetMapID();
            }
            if (TargetNPC.HasValue && SimManager.PermanentSimLookup.ContainsKey((int)TargetNPC.Value))
            {
                return SimManager.PermanentSimLookup[(int)TargetNPC.Value].CurrentLevel;
            }
            return -1;
        }

        internal bool ShouldOnlyLeadToRegion()
        {
            if (noticeboardTask != null)
            {
                return noticeboardTask.ShouldOnlyLeadToRegion();
            }
            if (marriageTask != null)
            {
                return marriageTask.ShouldOnlyLeadToRegion();
            }
            return dateTask == null;
        }

        /// <summary>
        /// The exact spot the task leads to, zero when it only leads to its map.
        /// </summary>
        internal Vector2 GetExactThatterwayTarget()
        {
            if (noticeboardTask != null)
            {
                return noticeboardTask.GetExactThatterwayTarget();
            }
            if (marriageTask != null)
            {
                return marriageTask.GetExactThatterwayTarget();
            }
            if (dateTask != null)
            {
                return dateTask.Location.ToVector2();
            }
            return Vector2.Zero;
        }

        /// <summary>
        /// True when the task leads to an exact spot, so a route to it is needed.
        /// </summary>
        internal bool RequiresSpecificRoute()
        {
            return !ShouldOnlyLeadToRegion() && GetExactThatterwayTarget() != Vector2.Zero;
        }

        /// <summary>
        /// A gift given through the task screen: the noticeboard task takes it, and item tasks count
        /// it when it is their item.
        /// </summary>
        internal void OnGiftRecievedFromUI(ItemLookup item, int starRating)
        {
            if (noticeboardTask != null)
            {
                noticeboardTask.OnGiftRecievedFromUI(item, starRating, 1);
            }
            else if (TargetID == (int)item && (taskType == TaskType.COLLECT_ITEM || taskType == TaskType.DELIVERY || taskType == TaskType.GIFT_ITEMS))
            {
                AchievedOne();
            }
        }
        #endregion

        internal void TogglePinned()
        {
            Pinned = !Pinned;
        }

        internal void Update(EventList eventsInCurrentFrame)
        {
            noticeboardTask?.Update();
            dateTask?.Update();
            marriageTask?.Update(this);

            // Completion handling runs before event matching, so an event that completes the task
            // this frame is announced on the next frame.
            if (CurrentCount >= Count)
            {
                // Fires only once, on the first frame after completion, because flashCount is
                // never reset.
                if (flashCount == 0)
                {
                    if (Pinned == false)
                    {
                        // Only unpinned tasks get the banner; pinned ones are already on screen.
                        ScreenBannerManager.SetupTextToDisplay(BannerType.TaskComplete,"Completed Task!", String.Format(DisplayText, Count), 3);
                    }
                    SoundManager.PlaySound("TaskComplete");
                }
                flashCount++;
                // Unpins about 100 frames after completion, so the finished task drops off the
                // pinned list after its flash.
                if (flashCount > 100)
                {
                    Pinned = false;
                }
            }

            // ContainsEvent returns the sim index of the first matching event, or -1 if there is
            // none.
            int sim;

            switch ((int)taskType)
            {
                case 0: //Feed pig
                    sim = eventsInCurrentFrame.ContainsEvent(EventType.FED);
                    if (sim != -1)
                    {
                        // Only the pig task checks for duplicates; cat and dog count every FED
                        // event.
                        if (uniqueEventIDs.Contains(sim) == false)
                        {
                            if (SimManager.PermanentSims[sim].IsType("Pig"))
                            {
                                uniqueEventIDs.Add(sim);
                                AchievedOne();
                            }
                        }
                    }
                    break;
                case 1: //Feed cat
                    sim = eventsInCurrentFrame.ContainsEvent(EventType.FED);
                    if (sim != -1)
                    {
                        // Only the first FED event in the frame is checked, so if another animal
                        // was fed first in the same frame, this one is missed.
                        if (SimManager.PermanentSims[sim].IsType("Cat"))
                        {
                            AchievedOne();
                        }
                    }
                    break;
                case 2: //Feed dog
                    sim = eventsInCurrentFrame.ContainsEvent(EventType.FED);
                    if (sim != -1)
                    {
                        if (SimManager.PermanentSims[sim].IsType("Dog"))
                        {
                            AchievedOne();
                        }
                    }
                    break;
                case 3: //fill trough
                    if (eventsInCurrentFrame.ContainsEvent(EventType.FILL_TROUGH, 0)) //no need for anymore information on which trough was filled, any is good, so 0, could be 1 as well, i think
                    {
                        AchievedOne();
                    }
                    break;
                case 4: //plant and harvest seeds
                    // Only one match is counted per frame, however many matching events arrived.
                    if(eventsInCurrentFrame.ContainsEvent(EventType.PLANT_N_HARVEST,0)) //0 for wheat, only allow wheat harvests
                    {
                        AchievedOne();
                    }
                    break;
                case 5: //water plants
                    if (eventsInCurrentFrame.ContainsEvent(EventType.WATER, 1)) //1 is water
                    {
                        AchievedOne(); 
                    }
                    break;
                case 6: //collect honey
                    if (eventsInCurrentFrame.ContainsEvent(EventType.COLLECT, 0))
                    {
                        AchievedOne();
                    }
                    break;
                case 7: //find dog a bone
                    if (eventsInCurrentFrame.ContainsEvent(EventType.DOG_GOT_BONE, 0))
                    {
                        AchievedOne();
                    }
                    break;
                case 8: //harvest crops
                    if (eventsInCurrentFrame.ContainsEvent(EventType.HARVEST, 0))
                    {
                        AchievedOne();
                    }
                    break;
                case 9: //make a recipe
                    if (eventsInCurrentFrame.ContainsEvent(EventType.MAKE, 22))
                    {
                        AchievedOne();
                    }
                    break;
                case 10: //Cure father
                    if (eventsInCurrentFrame.ContainsEvent(EventType.CURED, 0))
                    {
                        AchievedOne();
                    }
                    break;
            }
        }
    }
}
