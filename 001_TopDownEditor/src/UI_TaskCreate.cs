/*
 * A step-by-step screen where the player builds a custom task: choose a task kind, set up to two
 * options, then confirm. Update reads accept and cancel bindings and mouse clicks to move through
 * CreatingTaskState, while Draw renders the current step and records the mouse-over flags for the
 * arrows and the Next and Back hints that the following Update reads, so Draw has to run between
 * Updates for mouse input to respond. Option1ID and Option2ID hold the chosen values: arrows step
 * Option1ID through valid map or NPC IDs, the item grid supplies it for item kinds, and arrows
 * adjust Option2ID within fixed bounds. On confirm a GameTask is built, a CUSTOM_TASK_CREATED
 * event is recorded, and the task is added as an override on the player's task manager; Finished
 * and createdTask tell the owner the screen is done.
 */
namespace TopDownEditor
{
    using MonoProtoFramework;
    using MonoProtoFramework.GUI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class UI_TaskCreate : UI_ScreenBase
    {
        /// <summary>
        /// The parent player is passed to the base class; HasTasksToCreate later reads the player's
        /// task manager and animals through _parent.
        /// </summary>
        public UI_TaskCreate(PlayerEntity parent) : base(parent)
        {
        }
        /// <summary>
        /// Returns to the first step and clears Finished, createdTask and the Next/Back hover
        /// flags. currentCreationType, Option1ID, Option2ID and the arrow hover flags are left as
        /// they were, so reopening the screen shows the kind chosen last time.
        /// </summary>
        internal void Init()
        {
            currentCreateTaskState = CreatingTaskState.SELECT_TYPE;
            Finished = false;
            createdTask = false;
            mouseOverBackout = false;
            mouseOverNext = false;
        }

        /// <summary>
        /// Refits the item grid to the current on-screen rectangles so the grid shown during option
        /// 1 for item kinds matches the new resolution.
        /// </summary>
        internal override void ResolutionChange()
        {
            box.AdjustItemBoxSize(UIPositionManager.TaskBox_ItemGridSize.OnScreenRect, UIPositionManager.TaskBox_ItemGridBorder.OnScreenRect);
        }

        /// <summary>
        /// Steps of the wizard in order; Draw compares states with &gt;=, so the declaration order
        /// decides which option lines are drawn at each step.
        /// </summary>
        enum CreatingTaskState
        {
            SELECT_TYPE,
            SELECT_OPTION1,
            SELECT_OPTION2,
            FINAL_CONFIRM
        }

        /// <summary>
        /// MAX is not a real kind: MoveDown uses it to detect the end of the list and wrap back to
        /// MONUMENT. The first five kinds take options; the offering and feeding kinds go straight
        /// from type to confirmation.
        /// </summary>
        enum TaskCreationType
        {
            MONUMENT,
            MAPSTONE,
            FIND_ITEM,
            NPC_RELATIONSHIP,
            PLANT_HARVEST,

            GODDESS_OFFERING,
            BROUNIE_OFFERING,

            FEED_CATS,
            FEED_DOGS,
            FEED_PIGS,

            MAX
        }

        /// <summary>
        /// The wizard starts at type selection with MONUMENT shown; Init resets the step but not
        /// the kind.
        /// </summary>
        private CreatingTaskState currentCreateTaskState = CreatingTaskState.SELECT_TYPE;
        private TaskCreationType currentCreationType = TaskCreationType.MONUMENT;
        /// <summary>
        /// Written in Draw from the Next control hint and read in Update on the following frame to
        /// treat a click as accept.
        /// </summary>
        private bool mouseOverNext;
        /// <summary>
        /// Written in Draw from the Back control hint; Update treats a click while it is set as
        /// cancel, and the item grid check ignores clicks while it is set.
        /// </summary>
        private bool mouseOverBackout;
        /// <summary>
        /// Per-frame input handling in a fixed order: arrow clicks, the item grid in option 1, then
        /// accept, then cancel. The accept branches are an else-if chain keyed on the current
        /// state, so one press advances at most one step; the early return after a grid pick exists
        /// for the same reason.
        /// </summary>
        internal override void Update()
        {
            // In the option steps the arrows change the value being set: MoveLeft and MoveRight
            // walk Option1ID through valid IDs in option 1, and change the quantity or status in
            // option 2. The hover flags come from the last Draw.
            if (currentCreateTaskState == CreatingTaskState.SELECT_OPTION1 || currentCreateTaskState == CreatingTaskState.SELECT_OPTION2)
            {
                if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
                {
                    if (mouseOnLeftHairArrow)
                    {
                        MoveLeft();
                    }
                    if (mouseOnRightHairArrow)
                    {
                        MoveRight();
                    }
                }
            }
            // In the type step the left arrow calls MoveDown (next kind) and the right arrow calls
            // MoveUp (previous kind); both reset the option values.
            if (currentCreateTaskState == CreatingTaskState.SELECT_TYPE)
            {
                if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
                {
                    if (mouseOnLeftHairArrow)
                    {
                        MoveDown();
                    }
                    if (mouseOnRightHairArrow)
                    {
                        MoveUp();
                    }
                }
            }

            // Item kinds pick option 1 from the grid rather than with arrows; the grid updates
            // only in this step.
            if (currentCreateTaskState == CreatingTaskState.SELECT_OPTION1)
            {
                if (currentCreationType == TaskCreationType.FIND_ITEM || currentCreationType == TaskCreationType.PLANT_HARVEST)
                {
                    box.Update();

                    // A selected index of -1 is treated as nothing selected. The pick is confirmed
                    // by the accept binding or by a click inside the grid rectangle while the
                    // pointer is not over Back.
                    if (box.GetSelectedItem() != -1)
                    {
                        if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && (!mouseOverBackout && UIPositionManager.TaskBox_ItemGridSize.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition))))
                        {
                            // The grid's selected value becomes the item for the task, and the
                            // quantity starts at 1. The return ends the frame so the same accept
                            // press does not reach the SELECT_OPTION2 branch below and jump
                            // straight to confirmation.
                            Option1ID = box.GetSelectedItem();
                            currentCreateTaskState = CreatingTaskState.SELECT_OPTION2;
                            Option2ID = 1;
                            return;
                        }
                    }
                }
            }

            // Accept comes from the UI_ACCEPT binding or a click while the Next hint is hovered.
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || (mouseOverNext && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                // Leaving the type step is blocked while HasTasksToCreate is false. Kinds that
                // take options go to SELECT_OPTION1; offering and feeding kinds go directly to
                // FINAL_CONFIRM.
                if (currentCreateTaskState == CreatingTaskState.SELECT_TYPE && HasTasksToCreate())
                {
                    switch (currentCreationType)
                    {
                        case TaskCreationType.MONUMENT:
                            currentCreateTaskState = CreatingTaskState.SELECT_OPTION1;
                            break;
                        case TaskCreationType.MAPSTONE:
                            currentCreateTaskState = CreatingTaskState.SELECT_OPTION1;
                            break;
                        case TaskCreationType.FIND_ITEM:
                            // The find-item grid is filled with the distinct result items of the
                            // growable presets, sized to the task box rectangles; showHaveCount
                            // turns on the grid's have-count display.
                            box.InitItemBox(GenerateListOfKnownValidItemsToFind(),
                                            UIPositionManager.TaskBox_ItemGridSize.OnScreenRect,
                                            UIPositionManager.TaskBox_ItemGridBorder.OnScreenRect);
                            box.showHaveCount = true;
                            currentCreateTaskState = CreatingTaskState.SELECT_OPTION1;
                            break;
                        case TaskCreationType.NPC_RELATIONSHIP:
                            currentCreateTaskState = CreatingTaskState.SELECT_OPTION1;
                            break;
                        case TaskCreationType.PLANT_HARVEST:
                            // The harvest grid is filled from the fixed three-item list instead.
                            box.InitItemBox(GenerateListOfHarvestables(),
                                            UIPositionManager.TaskBox_ItemGridSize.OnScreenRect,
                                            UIPositionManager.TaskBox_ItemGridBorder.OnScreenRect);
                            box.showHaveCount = true;
                            currentCreateTaskState = CreatingTaskState.SELECT_OPTION1;
                            break;
                        case TaskCreationType.GODDESS_OFFERING:
                            currentCreateTaskState = CreatingTaskState.FINAL_CONFIRM;
                            break;
                        case TaskCreationType.BROUNIE_OFFERING:
                            currentCreateTaskState = CreatingTaskState.FINAL_CONFIRM;
                            break;
                        case TaskCreationType.FEED_CATS:
                            currentCreateTaskState = CreatingTaskState.FINAL_CONFIRM;
                            break;
                        case TaskCreationType.FEED_DOGS:
                            currentCreateTaskState = CreatingTaskState.FINAL_CONFIRM;
                            break;
                        case TaskCreationType.FEED_PIGS:
                            currentCreateTaskState = CreatingTaskState.FINAL_CONFIRM;
                            break;
                    }
                    // Runs after the state has changed. For monument, mapstone and NPC kinds now
                    // in SELECT_OPTION1, it searches forward from Option1ID + 1 for the first
                    // valid ID. Example: Option1ID was reset to 0, map 1 is not valid and map 2
                    // is, so Option1ID becomes 2. For item kinds in option 1 and for
                    // FINAL_CONFIRM, MoveRight has no matching case and changes nothing.
                    MoveRight();
                }
                else if (currentCreateTaskState == CreatingTaskState.SELECT_OPTION1)
                {
                    switch (currentCreationType)
                    {
                        case TaskCreationType.MONUMENT:
                            currentCreateTaskState = CreatingTaskState.FINAL_CONFIRM;
                            break;
                        case TaskCreationType.MAPSTONE:
                            currentCreateTaskState = CreatingTaskState.FINAL_CONFIRM;
                            break;
                        case TaskCreationType.FIND_ITEM:
                            break;
                        case TaskCreationType.NPC_RELATIONSHIP:
                            currentCreateTaskState = CreatingTaskState.SELECT_OPTION2;
                            break;
                        case TaskCreationType.PLANT_HARVEST:
                            break;
                        case TaskCreationType.GODDESS_OFFERING:
                        case TaskCreationType.BROUNIE_OFFERING:
                        case TaskCreationType.FEED_CATS:
                        case TaskCreationType.FEED_DOGS:
                        case TaskCreationType.FEED_PIGS:
                            break;
                    }
                }
                else if (currentCreateTaskState == CreatingTaskState.SELECT_OPTION2)
                {
                    switch (currentCreationType)
                    {
                        case TaskCreationType.MONUMENT:
                            currentCreateTaskState = CreatingTaskState.FINAL_CONFIRM;
                            break;
                        case TaskCreationType.MAPSTONE:
                            currentCreateTaskState = CreatingTaskState.FINAL_CONFIRM;
                            break;
                        case TaskCreationType.FIND_ITEM:
                            currentCreateTaskState = CreatingTaskState.FINAL_CONFIRM;
                            break;
                        case TaskCreationType.NPC_RELATIONSHIP:
                            currentCreateTaskState = CreatingTaskState.FINAL_CONFIRM;
                            break;
                        case TaskCreationType.PLANT_HARVEST:
                            currentCreateTaskState = CreatingTaskState.FINAL_CONFIRM;
                            break;
                        case TaskCreationType.GODDESS_OFFERING:
                        case TaskCreationType.BROUNIE_OFFERING:
                        case TaskCreationType.FEED_CATS:
                        case TaskCreationType.FEED_DOGS:
                        case TaskCreationType.FEED_PIGS:
                            break;
                    }
                }
                else if (currentCreateTaskState == CreatingTaskState.FINAL_CONFIRM)
                {
                    GameTask newtask = null;

                    switch (currentCreationType)
                    {
                        case TaskCreationType.MONUMENT:
                            newtask = new GameTask(TaskType.MONUMENT, Option1ID, 1, -1);
                            break;
                        case TaskCreationType.MAPSTONE:
                            newtask = new GameTask(TaskType.MAPSTONE, Option1ID, 1, -1);
                            break;
                        case TaskCreationType.FIND_ITEM:
                            newtask = new GameTask(TaskType.COLLECT_ITEM, Option1ID, System.Math.Max(1, Option2ID), -1);
                            break;
                        case TaskCreationType.NPC_RELATIONSHIP:
                            newtask = new GameTask(TaskType.RELATIONSHIP, Option1ID, Option2ID, -1);
                            break;
                        case TaskCreationType.PLANT_HARVEST:
                            newtask = new GameTask(TaskType.PLANT_N_HARVEST, Option1ID, System.Math.Max(1, Option2ID), -1);
                            break;
                        case TaskCreationType.BROUNIE_OFFERING:
                            newtask = new GameTask(TaskType.OFFERING, 1);
                            newtask.Reward = 0;
                            break;
                        case TaskCreationType.GODDESS_OFFERING:
                            newtask = new GameTask(TaskType.GODDESS_OFFERING, 1);
                            newtask.Reward = 0;
                            break;
                        case TaskCreationType.FEED_CATS:
                            newtask = new GameTask(TaskType.FEED_CAT, 1);
                            newtask.Reward = 0;
                            break;
                        case TaskCreationType.FEED_DOGS:
                            newtask = new GameTask(TaskType.FEED_DOG, 1);
                            newtask.Reward = 0;
                            break;
                        case TaskCreationType.FEED_PIGS:
                            newtask = new GameTask(TaskType.FEED_PIGS, 1);
                            newtask.Reward = 0;
                            break;
                    }

                    // Only the offering and feeding kinds are marked as repeating.
                    newtask.Repeat = IsRepeatableTask();

                    if (newtask != null)
                    {
                        // The creation event is recorded with the current map ID, and the task
                        // manager updates from the events controller, both before the new task is
                        // added as an override.
                        GameStatePlayGame.player.eventsController.Add(EventType.CUSTOM_TASK_CREATED, GameStatePlayGame.GetCurrentMapID());
                        GameStatePlayGame.player.ptm.Update(GameStatePlayGame.player.eventsController);

                        //create the task override
                        newtask.Reward = 0;
                        // Reward is set to 0 here for every kind, so the Reward values set in the
                        // switch above do not change the result.
                        newtask.Special = true;
                        GameStatePlayGame.player.ptm.AddTaskOverride(newtask);
                    }

                    // Finished tells the owner to close the screen, and createdTask tells it a
                    // task was made; Init must run before the screen is reused.
                    createdTask = true;
                    Finished = true;
                }
            }

            // Cancel comes from the exit key or a click on Back and moves one step back. From the
            // type step it closes the screen with createdTask still false.
            if (IsExitKeyPressed() || (mouseOverBackout && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                if (currentCreateTaskState == CreatingTaskState.SELECT_TYPE)
                {
                    Finished = true;
                }
                else if (currentCreateTaskState == CreatingTaskState.SELECT_OPTION1)
                {
                    currentCreateTaskState = CreatingTaskState.SELECT_TYPE;
                }
                else if (currentCreateTaskState == CreatingTaskState.SELECT_OPTION2)
                {
                    currentCreateTaskState = CreatingTaskState.SELECT_OPTION1;
                }
                else if (currentCreateTaskState == CreatingTaskState.FINAL_CONFIRM)
                {
                    // The step before confirmation depends on the kind: monument and mapstone
                    // return to option 1, offering and feeding kinds return to type selection, and
                    // the rest return to option 2.
                    if (HasOneOption())
                    {
                        currentCreateTaskState = CreatingTaskState.SELECT_OPTION1;
                    }
                    else if (HasNoOptions())
                    {
                        currentCreateTaskState = CreatingTaskState.SELECT_TYPE;
                    }
                    else
                    {
                        currentCreateTaskState = CreatingTaskState.SELECT_OPTION2;
                    }
                }
            }
        }

        /// <summary>
        /// The kinds that skip both option steps. This is the same set as IsRepeatableTask and
        /// matches the kinds that jump straight to FINAL_CONFIRM in Update.
        /// </summary>
        private bool HasNoOptions()
        {
            return this.currentCreationType == TaskCreationType.GODDESS_OFFERING || this.currentCreationType == TaskCreationType.BROUNIE_OFFERING || this.currentCreationType == TaskCreationType.FEED_CATS || this.currentCreationType == TaskCreationType.FEED_DOGS || this.currentCreationType == TaskCreationType.FEED_PIGS;
        }

        /// <summary>
        /// A fixed set of three master item entries, looked up by UID, offered as harvest targets.
        /// </summary>
        List<PickupableObject> GenerateListOfHarvestables()
        {
            return new List<PickupableObject>
                {
                    LootManager.GetMasterItemEntryFromUID(4),
                    LootManager.GetMasterItemEntryFromUID(5),
                    LootManager.GetMasterItemEntryFromUID(14)
                };
        }
        /// <summary>
        /// Gathers the distinct ResultLootID values of all growable presets, skips 302, and turns
        /// each into its master item entry. The HashSet removes duplicates, so presets that share a
        /// result give a single grid entry. The list follows HashSet enumeration order, which is
        /// not guaranteed to match preset order.
        /// </summary>
        List<PickupableObject> GenerateListOfKnownValidItemsToFind()
        {
            var unique = new HashSet<int>();
            foreach (var preset in GrowablePresetManager.presets)
            {
                if (preset.ResultLootID != 302)
                {
                    unique.Add(preset.ResultLootID);
                }
            }
            var list = new List<PickupableObject>();
            foreach (var id in unique)
            {
                list.Add(LootManager.GetMasterItemEntryFromUID(id));

            }
            return list;
        }

        /// <summary>
        /// Monument and mapstone take only option 1. Cancel from confirmation and Draw both use
        /// this to skip option 2.
        /// </summary>
        private bool HasOneOption()
        {
            return currentCreationType == TaskCreationType.MONUMENT || currentCreationType == TaskCreationType.MAPSTONE;
        }

        /// <summary>
        /// In the type step this selects the previous kind. In option 1 it searches downward from
        /// Option1ID - 1 for a valid ID and keeps the old value if it passes 0. Example: Option1ID
        /// 5, maps 4 and 3 not valid, map 2 valid, so Option1ID becomes 2. In option 2 it lowers
        /// the quantity or status.
        /// </summary>
        internal void MoveLeft()
        {
            switch (currentCreateTaskState)
            {
                case CreatingTaskState.SELECT_TYPE:
                    MoveUp();
                    break;

                case CreatingTaskState.SELECT_OPTION1:
                    {
                        var newID = Option1ID;
                        switch (currentCreationType)
                        {
                            case TaskCreationType.MONUMENT:
                                newID -= 1;
                                // If the search reaches 0 without a valid map, newID falls below
                                // 0, the loop breaks, and the assignment below is skipped.
                                while (!IsValidMapForMonuments(newID))
                                {
                                    newID -= 1;
                                    if (newID < 0)
                                    {
                                        break;
                                    }
                                }
                                if (newID >= 0)
                                {
                                    Option1ID = newID;
                                }
                                break;
                            case TaskCreationType.MAPSTONE:
                                newID -= 1;
                                while (!IsValidMapToMap(newID))
                                {
                                    newID -= 1;
                                    if (newID < 0)
                                    {
                                        break;
                                    }
                                }
                                if (newID >= 0)
                                {
                                    Option1ID = newID;
                                }
                                break;
                            // For NPCs the result is also checked against the permanent sim lookup
                            // before it is stored.
                            case TaskCreationType.NPC_RELATIONSHIP:
                                newID -= 1;
                                while (!IsValidForNPCRelationshipTask(newID))
                                {
                                    newID -= 1;
                                    if (newID < 0)
                                    {
                                        break;
                                    }
                                }
                                if (newID >= 0)
                                {
                                    if (SimManager.PermanentSimLookup.ContainsKey(newID))
                                    {
                                        Option1ID = newID;
                                    }
                                }
                                break;
                        }
                    }
                    break;
                // Lower bounds: item quantities stop at 1 and relationship status stops at 0.
                // Example: FIND_ITEM with Option2ID 1 stays at 1.
                case CreatingTaskState.SELECT_OPTION2:
                    switch (currentCreationType)
                    {
                        case TaskCreationType.FIND_ITEM:
                            Option2ID = System.Math.Max(1, Option2ID - 1);
                            break;
                        case TaskCreationType.NPC_RELATIONSHIP:
                            Option2ID = System.Math.Max(0, Option2ID - 1);
                            break;
                        case TaskCreationType.PLANT_HARVEST:
                            Option2ID = System.Math.Max(1, Option2ID - 1);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// A map can be a mapstone target when it is in the map lookup, is not hidden, is shown on
        /// the world map, and the player does not already have its map. The &amp;&amp; chain only
        /// indexes MapLookup after ContainsKey has passed.
        /// </summary>
        private static bool IsValidMapToMap(int next)
        {
            return GameStatePlayGame.Overview.MapLookup.ContainsKey(next) && 
                            !GameStatePlayGame.Overview.MapLookup[next].HiddenMap &&
                            GameStatePlayGame.Overview.MapLookup[next].ShowOnWorldMap &&
                            !GameStatePlayGame.saveData.PlayerData.HasMap(next);
        }

        /// <summary>
        /// An NPC is eligible when it is in the permanent sim lookup, is not in the special secret
        /// character set, is a ScriptSim_NPC, and the player knows its name.
        /// </summary>
        private bool IsValidForNPCRelationshipTask(int permSimID)
        {
            if (!SimManager.PermanentSimLookup.ContainsKey(permSimID) ||
                 UI_NPCOverview.SpecialSecretCharacter.Contains(permSimID) ||
                 !(SimManager.PermanentSimLookup[permSimID] is ScriptSim_NPC))
            {
                return false;
            }

            var npc = SimManager.PermanentSimLookup[permSimID] as ScriptSim_NPC;

            if (npc != null)
            {
                if (!GameStatePlayGame.player.KnowsInfo(InfoType.NAME, npc.UniqueID))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// newID is computed before the switch but used only in option 1. The search moves upward
        /// from Option1ID + 1. For maps only IDs below 300 are accepted. For NPCs the search stops
        /// once it passes the lookup's Count - 1. In option 2 it raises the quantity or status.
        /// </summary>
        internal void MoveRight()
        {
            int newID = Option1ID + 1;
            switch (currentCreateTaskState)
            {
                case CreatingTaskState.SELECT_TYPE:
                    MoveDown();
                    break;

                case CreatingTaskState.SELECT_OPTION1:
                    {
                        switch (currentCreationType)
                        {
                            case TaskCreationType.MONUMENT:
                                // Example: Option1ID 10, maps 11 to 14 not valid, map 15 valid, so
                                // Option1ID becomes 15. If nothing valid is found, newID goes past
                                // 300, the loop breaks, and Option1ID keeps its value.
                                while (!IsValidMapForMonuments(newID))
                                {
                                    newID += 1;
                                    if (newID > 300)
                                    {
                                        break;
                                    }
                                }
                                if (newID < 300)
                                {
                                    Option1ID = newID;
                                }
                                break;
                            case TaskCreationType.MAPSTONE:
                                while (!IsValidMapToMap(newID))
                                {
                                    newID += 1;
                                    if (newID > 300)
                                    {
                                        break;
                                    }
                                }
                                if (newID < 300)
                                {
                                    Option1ID = newID;
                                }
                                break;
                            case TaskCreationType.NPC_RELATIONSHIP:
                                // Example: a lookup with 20 entries and Option1ID 18. If 19 is not
                                // valid, newID becomes 20, which is past Count - 1, so the loop
                                // stops and the value stays 18.
                                while (!IsValidForNPCRelationshipTask(newID))
                                {
                                    newID += 1;
                                    if (newID > (SimManager.PermanentSimLookup.Count - 1))
                                    {
                                        break;
                                    }
                                }
                                if (newID < SimManager.PermanentSimLookup.Count)
                                {
                                    if (SimManager.PermanentSimLookup.ContainsKey(newID))
                                    {
                                        Option1ID = newID;
                                    }
                                }
                                break;
                        }
                    }
                    break;
                // Upper bounds: item quantities stop at 99 and relationship status at 6; Draw
                // casts that status to FriendshipRating for display.
                case CreatingTaskState.SELECT_OPTION2:
                    switch (currentCreationType)
                    {
                        case TaskCreationType.FIND_ITEM:
                            Option2ID = System.Math.Min(99, Option2ID + 1);
                            break;
                        case TaskCreationType.NPC_RELATIONSHIP:
                            Option2ID = System.Math.Min(6, Option2ID + 1);
                            break;
                        case TaskCreationType.PLANT_HARVEST:
                            Option2ID = System.Math.Min(99, Option2ID + 1);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// A map is a monument target when it is in the map lookup, is not hidden, and still has
        /// monuments left to find.
        /// </summary>
        private static bool IsValidMapForMonuments(int next)
        {
            return GameStatePlayGame.Overview.MapLookup.ContainsKey(next) && 
                            !GameStatePlayGame.Overview.MapLookup[next].HiddenMap &&
                            !GameStatePlayGame.HasFoundAllMonumentsForMap(next);
        }

        /// <summary>
        /// In the type step this moves to the previous kind, wrapping from MONUMENT to FEED_PIGS,
        /// the last real kind before MAX. Otherwise it behaves like MoveLeft.
        /// </summary>
        internal void MoveUp()
        {
            if (currentCreateTaskState == CreatingTaskState.SELECT_TYPE)
            {
                if (currentCreationType == TaskCreationType.MONUMENT)
                {
                    currentCreationType = TaskCreationType.FEED_PIGS;
                }
                else
                {
                    currentCreationType = currentCreationType - 1;
                }

                // Both options are reset so values picked for one kind, such as a map ID, do not
                // carry over to another kind.
                this.Option1ID = 0;
                this.Option2ID = 0;
            }
            else
            {
                MoveLeft();
            }
        }

        /// <summary>
        /// In the type step this moves to the next kind. Example: FEED_PIGS + 1 gives MAX, which
        /// wraps to MONUMENT. Otherwise it behaves like MoveRight.
        /// </summary>
        internal void MoveDown()
        {
            if (currentCreateTaskState == CreatingTaskState.SELECT_TYPE)
            {
                currentCreationType = currentCreationType + 1;
                if (currentCreationType == TaskCreationType.MAX)
                {
                    currentCreationType = TaskCreationType.MONUMENT;
                }
                this.Option1ID = 0;
                this.Option2ID = 0;
            }
            else
            {
                MoveRight();
            }
        }
        /// <summary>
        /// The item grid used in option 1 for item kinds; it is filled when leaving the type step.
        /// Inside Draw a local of the same name hides this field, but DrawOption1 uses the field.
        /// </summary>
        UI_ItemBox box = new UI_ItemBox();
        /// <summary>
        /// Set only after a confirmed creation; the owner reads it once Finished is true.
        /// </summary>
        public bool createdTask;
        /// <summary>
        /// The first option's value: a map ID for monument and mapstone, a permanent sim ID for NPC
        /// relationship, or the grid's selected value for item kinds.
        /// </summary>
        private int Option1ID = 0;
        /// <summary>
        /// The quantity for item kinds, or the FriendshipRating value for NPC relationship.
        /// </summary>
        private int Option2ID = 0;
        /// <summary>
        /// Set by whichever draw call last drew arrows, then read by Update on the next frame. They
        /// keep their old values in frames where no arrows are drawn.
        /// </summary>
        bool mouseOnLeftHairArrow = false;
        bool mouseOnRightHairArrow = false;

        /// <summary>
        /// Lays out the screen top to bottom, moving centerTextPos down about 40 pixels per line.
        /// Each option helper returns the advanced position so the lines that follow stack under
        /// it.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            // A local background box drawn fresh each frame; it hides the item grid field of the
            // same name within this method.
            UI_TileBox box = new UI_TileBox(UIPositionManager.UI_Calendar_TaskBox.OnScreenRect, GameStatePlayGame.CompleteDarkTileBoxSource);
            box.Draw(game);

            Vector2 centerTextPos = new Vector2(BaseGame.GameWindowWidth / 2, UIPositionManager.UI_Calendar_TaskBox.OnScreenRect.Y + 50);
            game.DrawStyledString("Creating Task Mode!", centerTextPos, TextStyleEnum.LABEL, TextAlignment.CENTER);
            centerTextPos += new Vector2(0, 40);

            if (currentCreateTaskState == CreatingTaskState.SELECT_TYPE)
            {
                game.DrawStyledString("Set Task Type To Create", centerTextPos, TextStyleEnum.LABEL, TextAlignment.CENTER);
                centerTextPos += new Vector2(0, 40);

                // Arrows for choosing the kind sit on the kind-name line, offset -270 and +264
                // pixels horizontally from the hair-setting anchor.
                Point hairPos = new Point(UIPositionManager.IntroScreen_HairSetting.OnScreenPosition.X - 270, (int)centerTextPos.Y);
                Point hairPos2 = new Point(UIPositionManager.IntroScreen_HairSetting.OnScreenPosition.X + 264, (int)centerTextPos.Y);

                mouseOnLeftHairArrow = UI_Helpers.DrawCenteredSpriteIsMouseOver(game, 3234, hairPos);
                mouseOnRightHairArrow = UI_Helpers.DrawCenteredSpriteIsMouseOver(game, 3235, hairPos2);
            }

            game.DrawStyledString(GetTaskToCreateName(), centerTextPos, TextStyleEnum.LABEL, TextAlignment.CENTER);
            centerTextPos += new Vector2(0, 40);

            // The warning is drawn in every step whenever the current kind cannot be created;
            // Update also blocks leaving the type step while this holds.
            if (!HasTasksToCreate())
            {
                game.DrawStyledString("Cannot create task of this type", centerTextPos, TextStyleEnum.BIG_RED_LABEL, TextAlignment.CENTER);
                centerTextPos += new Vector2(0, 40);
            }

            // The >= tests rely on the enum order. Option 1 is shown from option 1 onward, and
            // option 2 from option 2 onward unless the kind has a single option. For the no-option
            // kinds at confirmation both helpers run but draw empty values, because their switches
            // give no text for those kinds.
            if (currentCreateTaskState >= CreatingTaskState.SELECT_OPTION1)
            {
                centerTextPos = DrawOption1(game, centerTextPos);
            }

            if (currentCreateTaskState >= CreatingTaskState.SELECT_OPTION2 && !HasOneOption())
            {
                centerTextPos = DrawOption2(game, centerTextPos);
            }

            if (currentCreateTaskState == CreatingTaskState.FINAL_CONFIRM && IsRepeatableTask())
            {
                game.DrawStyledString("(Task will repeat)", centerTextPos, TextStyleEnum.LABEL, TextAlignment.CENTER);
            }

            // Next is hidden only in the type step when nothing can be created; its label becomes
            // Confirm at the final step.
            if (currentCreateTaskState != CreatingTaskState.SELECT_TYPE || HasTasksToCreate())
            {
                UIPositionManager.TaskCreate_Next.Text = (currentCreateTaskState == CreatingTaskState.FINAL_CONFIRM) ? "Confirm" : "Next";
                mouseOverNext = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.TaskCreate_Next, MappingLookup.UI_ACCEPT);
            }

            mouseOverBackout = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.TaskCreate_Back, MappingLookup.UI_CANCEL);
        }

        /// <summary>
        /// Offering and feeding tasks repeat; the same set drives the repeat flag on creation and
        /// the "(Task will repeat)" line.
        /// </summary>
        private bool IsRepeatableTask()
        {
            return (this.currentCreationType == TaskCreationType.BROUNIE_OFFERING || this.currentCreationType == TaskCreationType.GODDESS_OFFERING || this.currentCreationType == TaskCreationType.FEED_CATS || this.currentCreationType == TaskCreationType.FEED_DOGS || this.currentCreationType == TaskCreationType.FEED_PIGS);
        }

        /// <summary>
        /// Decides whether the chosen kind can be created. Monument and mapstone scan map IDs 0 to
        /// 999 for any valid map. Offerings need no existing task of that type. Feeding kinds also
        /// require the player to own that animal. Find item, NPC relationship and plant harvest
        /// always pass.
        /// </summary>
        private bool HasTasksToCreate()
        {
            switch (currentCreationType)
            {
                case TaskCreationType.MONUMENT:
                    for (int i = 0; i < 1000; i++)
                    {
                        if (IsValidMapForMonuments(i))
                        {
                            return true;
                        }
                    }
                    return false;
                case TaskCreationType.MAPSTONE:
                    for (int i = 0; i < 1000; i++)
                    {
                        if (IsValidMapToMap(i))
                        {
                            return true;
                        }
                    }
                    return false;

                case TaskCreationType.BROUNIE_OFFERING:
                    return !_parent.ptm.HasTask(TaskType.OFFERING, -1);
                case TaskCreationType.GODDESS_OFFERING:
                    return !_parent.ptm.HasTask(TaskType.GODDESS_OFFERING, -1);

                case TaskCreationType.FEED_CATS:
                    return (!_parent.ptm.HasTask(TaskType.FEED_CAT, -1) && _parent.HasAnimal(AnimalType.Cat));
                case TaskCreationType.FEED_DOGS:
                    return (!_parent.ptm.HasTask(TaskType.FEED_DOG, -1) && _parent.HasAnimal(AnimalType.Dog));
                case TaskCreationType.FEED_PIGS:
                    return (!_parent.ptm.HasTask(TaskType.FEED_PIGS, -1) && _parent.HasAnimal(AnimalType.Pig));
            }
            return true;
        }

        /// <summary>
        /// The "Set Option 2" prompt appears only during option 2, but its line is skipped in every
        /// step so later lines keep their position. For NPC relationship, an extra "To Status" line
        /// comes first, and the value casts Option2ID to FriendshipRating; ToString gives the
        /// member name, or the number if it is not defined.
        /// </summary>
        private Vector2 DrawOption2(BaseGame game, Vector2 centerTextPos)
        {
            if (currentCreateTaskState == CreatingTaskState.SELECT_OPTION2)
            {
                game.DrawStyledString("Set Option 2 For Task", centerTextPos, TextStyleEnum.LABEL, TextAlignment.CENTER);
            }
            centerTextPos += new Vector2(0, 40);

            var optionVal = "";

            switch (currentCreationType)
            {
                case TaskCreationType.FIND_ITEM:
                    optionVal = "Quantity " + Option2ID;
                    break;
                case TaskCreationType.NPC_RELATIONSHIP:
                    game.DrawStyledString("To Status", centerTextPos, TextStyleEnum.LABEL, TextAlignment.CENTER);
                    centerTextPos += new Vector2(0, 40);
                    optionVal = (FriendshipRating)Option2ID + "";
                    break;
                case TaskCreationType.PLANT_HARVEST:
                    optionVal = "Quantity " + Option2ID;
                    break;
                default:
                    break;
            }
            // Arrows are drawn only while option 2 is being set, at -100 and +94 pixels from the
            // anchor on the value line.
            if (currentCreateTaskState == CreatingTaskState.SELECT_OPTION2)
            {
                mouseOnLeftHairArrow = UI_Helpers.DrawCenteredSpriteIsMouseOver(game, 3234, new Point(UIPositionManager.IntroScreen_HairSetting.OnScreenPosition.X - 100, (int)centerTextPos.Y));
                mouseOnRightHairArrow = UI_Helpers.DrawCenteredSpriteIsMouseOver(game, 3235, new Point(UIPositionManager.IntroScreen_HairSetting.OnScreenPosition.X + 94, (int)centerTextPos.Y));
            }
            game.DrawStyledString(optionVal, centerTextPos, TextStyleEnum.LABEL, TextAlignment.CENTER);
            centerTextPos += new Vector2(0, 40);
            return centerTextPos;
        }

        /// <summary>
        /// Draws the first option's value and, during option 1, its arrows or the item grid. Arrow
        /// positions start 50 pixels above the value line and are moved per kind.
        /// </summary>
        private Vector2 DrawOption1(BaseGame game, Vector2 centerTextPos)
        {
            if (currentCreateTaskState == CreatingTaskState.SELECT_OPTION1)
            {
                game.DrawStyledString("Set Option 1 For Task", centerTextPos, TextStyleEnum.LABEL, TextAlignment.CENTER);
            }
            centerTextPos += new Vector2(0, 40);

            Point option1HairPos = new Point(UIPositionManager.IntroScreen_HairSetting.OnScreenPosition.X - 70, (int)centerTextPos.Y - 50);
            Point option1HairPos2 = new Point(UIPositionManager.IntroScreen_HairSetting.OnScreenPosition.X + 64, (int)centerTextPos.Y - 50);

            var optionVal = "";

            switch (currentCreationType)
            {
                case TaskCreationType.MONUMENT:
                    if (GameStatePlayGame.Overview.MapLookup.ContainsKey(Option1ID))
                    {
                        optionVal = "Find all in " + GameStatePlayGame.Overview.MapLookup[Option1ID].LevelName;
                    }
                    // Moves the arrows onto the value line and 250 pixels further out. Example:
                    // they end at anchor X - 320 and X + 314.
                    option1HairPos.Y += 50;
                    option1HairPos2.Y += 50;
                    option1HairPos.X -= 250;
                    option1HairPos2.X += 250;
                    break;
                case TaskCreationType.MAPSTONE:
                    if (GameStatePlayGame.Overview.MapLookup.ContainsKey(Option1ID))
                    {
                        optionVal = "Uncover map in " + GameStatePlayGame.Overview.MapLookup[Option1ID].LevelName;
                    }
                    option1HairPos.Y += 50;
                    option1HairPos2.Y += 50;
                    option1HairPos.X -= 250;
                    option1HairPos2.X += 250;
                    break;
                case TaskCreationType.FIND_ITEM:
                    // The item picture and name appear only after option 1 has been chosen; during
                    // option 1 the grid is shown instead.
                    if (currentCreateTaskState != CreatingTaskState.SELECT_OPTION1 && LootManager.FullItemLookup.ContainsKey(Option1ID))
                    {
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[Option1ID].spriteIdx, new Point(BaseGame.GameWindowWidth / 2, (int)centerTextPos.Y - 40));
                        LootManager.FullItemLookup[Option1ID].Draw(game, new Rectangle());
                        optionVal = "Gather Item: " + LootManager.FullItemLookup[Option1ID].Name;
                    }
                    break;
                case TaskCreationType.NPC_RELATIONSHIP:
                    // Dead or unknown NPCs show no text. Otherwise the NPC is drawn centred by its
                    // location size, and both the text and the arrows move down 90 pixels to make
                    // room.
                    if (SimManager.PermanentSimLookup.ContainsKey(Option1ID) && SimManager.PermanentSimLookup[Option1ID].Dead == false)
                    {
                        optionVal = "Get " + SimManager.PermanentSimLookup[Option1ID].Name;
                        SimManager.PermanentSimLookup[Option1ID].AnimComp.EditorDraw(game, new Rectangle(new Point(BaseGame.GameWindowWidth / 2 - SimManager.PermanentSimLookup[Option1ID].moveComp.Location.Size.X / 2, (int)centerTextPos.Y - 35), SimManager.PermanentSimLookup[Option1ID].moveComp.Location.Size), Option1ID, false);
                        centerTextPos += new Vector2(0, 90);
                        option1HairPos.Y += 90;
                        option1HairPos2.Y += 90;
                    }
                    break;
                case TaskCreationType.PLANT_HARVEST:
                    if (currentCreateTaskState != CreatingTaskState.SELECT_OPTION1 && LootManager.FullItemLookup.ContainsKey(Option1ID))
                    {
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[Option1ID].spriteIdx, new Point(BaseGame.GameWindowWidth / 2, (int)centerTextPos.Y - 40));
                        optionVal = "Plant and harvest " + LootManager.FullItemLookup[Option1ID].Name;
                    }
                    break;
                case TaskCreationType.GODDESS_OFFERING:
                    break;
                case TaskCreationType.BROUNIE_OFFERING:
                    break;
                case TaskCreationType.FEED_CATS:
                    break;
                case TaskCreationType.FEED_DOGS:
                    break;
                case TaskCreationType.FEED_PIGS:
                    break;
                default:
                    break;
            }

            // During option 1, item kinds show the grid in place of the arrows, so the arrow flags
            // are not refreshed in that step.
            if (currentCreateTaskState == CreatingTaskState.SELECT_OPTION1)
            {
                if (currentCreationType == TaskCreationType.FIND_ITEM || currentCreationType == TaskCreationType.PLANT_HARVEST)
                {
                    box.Draw(game);
                }
                else
                {
                    mouseOnLeftHairArrow = UI_Helpers.DrawCenteredSpriteIsMouseOver(game, 3234, option1HairPos);

                    mouseOnRightHairArrow = UI_Helpers.DrawCenteredSpriteIsMouseOver(game, 3235, option1HairPos2);
                }
            }
            game.DrawStyledString(optionVal, centerTextPos, TextStyleEnum.LABEL, TextAlignment.CENTER);
            centerTextPos += new Vector2(0, 40);
            return centerTextPos;
        }

        /// <summary>
        /// The label shown for each kind; an empty string is returned for MAX, which MoveDown never
        /// leaves selected.
        /// </summary>
        private string GetTaskToCreateName()
        {
            switch (currentCreationType)
            {
                case TaskCreationType.MONUMENT:
                    return "Uncover Home Monuments";
                case TaskCreationType.MAPSTONE:
                    return "Uncover Level Map";
                case TaskCreationType.FIND_ITEM:
                    return "Find Items";
                case TaskCreationType.NPC_RELATIONSHIP:
                    return "Aim for new NPC relationship level";
                case TaskCreationType.PLANT_HARVEST:
                    return "Plant and harvest crops";

                case TaskCreationType.BROUNIE_OFFERING:
                    return "Give Brounie Offering";
                case TaskCreationType.GODDESS_OFFERING:
                    return "Give Goddess Offering";

                case TaskCreationType.FEED_CATS:
                    return "Feed cats";
                case TaskCreationType.FEED_DOGS:
                    return "Feed dogs";
                case TaskCreationType.FEED_PIGS:
                    return "Feed pigs";
            }
            return "";
        }
    }
}
