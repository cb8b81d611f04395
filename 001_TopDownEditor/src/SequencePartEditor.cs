/*
 * Edits the steps of a MiniScriptedSequence on screen. Update either runs the open modal
 * sub-editor or handles keys, and Draw both renders every step and applies clicks and scroll-wheel
 * edits in the same pass. Draw threads a ref ypos through DrawStep, DrawConditions and DrawActions
 * so each block lands below the previous one. Clicking a name or item box records the target in
 * conditionToActOn or actionToActOn and opens a picker as specialEditInProgress, whose callback
 * writes the chosen ID back. While that sub-editor is open, CanEditStep blocks list edits.
 * SetEditingStep must run before Draw.
 */
using MonoProtoFramework;
using Newtonsoft.Json;
using System;

namespace TopDownEditor
{
    class SequencePartEditor
    {
        ScriptedStep stepToEdit;
        /// <summary>
        /// Set by DrawStep before each step is drawn, so the Add Condition and Add Action buttons,
        /// which receive only a y position, know which step to append to.
        /// </summary>
        ScriptedStep stepBeingDrawn;
        MiniScriptedSequence relatedSequence;
        /// <summary>
        /// The open modal sub-editor (rename or picker). While it is non-null it gets the Update
        /// calls, is drawn over a dimmed list, and makes CanEditStep false.
        /// </summary>
        EditorMode specialEditInProgress;
        public bool Finished;
        /// <summary>
        /// Chosen with the scroll wheel in the top-right selector boxes; the Add buttons create a
        /// new entry of the selected type.
        /// </summary>
        ScriptedConditionType currentConditionToAdd = ScriptedConditionType.CHARACTER_GIFTED;
        ScriptedActionType currentActionToAdd = ScriptedActionType.ADD_EVENT;
        Microsoft.Xna.Framework.Color variableBoxColor = Microsoft.Xna.Framework.Color.Black;
        Microsoft.Xna.Framework.Color addBoxColor = Microsoft.Xna.Framework.Color.SlateGray;
        /// <summary>
        /// Vertical advance per condition row: the 30-pixel bar plus a 6-pixel gap. DrawConditions
        /// subtracts it to place the X button back on the row just drawn.
        /// </summary>
        const int CONDITION_HEIGHT_PER_LINE = 36;
        /// <summary>
        /// Text is drawn this many pixels below the row top, and value boxes are raised by the same
        /// amount so their text lines up with the plain labels.
        /// </summary>
        const int TEXT_MARGIN = 2;
        /// <summary>
        /// The condition or action whose picker is open; the picker callbacks write into it. The
        /// character pickers set one of the pair and clear the other, so PickedCharacter changes
        /// only the entry that was clicked.
        /// </summary>
        ScriptedConditionBase conditionToActOn;
        ScriptedActionBase actionToActOn;

        public SequencePartEditor()        {
        }

        internal void Update()
        {
            // While a sub-editor is open, this editor's own keys are ignored. Once the sub-editor
            // reports Finished, it is cleaned up and dropped, which lets CanEditStep become true
            // again.
            if (specialEditInProgress != null)
            {
                specialEditInProgress.Update();
                if (specialEditInProgress.Finished)
                {
                    specialEditInProgress.Cleanup();
                    specialEditInProgress = null;
                }
            }
            else
            {
                // F2 opens the rename overlay for the whole sequence. Escape only raises Finished;
                // the owner is expected to poll it.
                if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.F2, false))
                {
                    specialEditInProgress = new SequenceEditNameEditorMode(relatedSequence);
                }
                if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Escape, false))
                {
                    Finished = true;

                }
            }
        }

        internal void Draw(BaseGame game)
        {
            game.DrawString("Edit step for sequence " + relatedSequence.Name, new Microsoft.Xna.Framework.Vector2(500, 10), Microsoft.Xna.Framework.Color.White);
            int ypos = 40;
            // Each step advances ypos by its own height plus a 20-pixel gap. Example: a step with
            // one condition and no actions goes 40 → 76 (row) → 86 → 121 → 131 → 166, then 186 for
            // the next step.
            for (int i = 0; i < relatedSequence.Steps.Count; i++)
            {
                DrawStep(game, relatedSequence.Steps[i], ref ypos);
                ypos += 20;
            }
            // The two type selectors sit at the top of the window, independent of the step list's
            // ypos.
            ypos = 10;
            int startx = BaseGame.GameWindowWidth - 550;
            // The enum is copied to an int so the wheel helper can change it by ref, and is then
            // cast back. The last two arguments are the lowest and highest values the wheel can
            // reach.
            int value = (int)currentActionToAdd;
            DrawTextAndAllowMouseWheelEdit(game, ref startx, ypos, "", currentActionToAdd.ToString(), ref value, 0, 24);
            currentActionToAdd = (ScriptedActionType)value;
            startx = BaseGame.GameWindowWidth - 300;
            value = (int)currentConditionToAdd;
            DrawTextAndAllowMouseWheelEdit(game, ref startx, ypos, "", currentConditionToAdd.ToString(), ref value, 0, 11);
            currentConditionToAdd = (ScriptedConditionType)value;
            // Drawn last, so the 85%-opaque black layer covers the list and the sub-editor draws
            // on top of it.
            if (specialEditInProgress != null)
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Microsoft.Xna.Framework.Color.Black * 0.85f);
                specialEditInProgress.DrawOverlay(game);
            }
                
        }

        /// <summary>
        /// Returns where the y stopped when drawing to see where to draw next
        /// </summary>
        /// <param name="game"></param>
        /// <param name="step"></param>
        /// <param name="ypos"></param>
        private int DrawStep(BaseGame game, ScriptedStep step, ref int ypos)
        {
            // Must happen before DrawAddCondition and DrawAddAction, which append to this field
            // rather than to a parameter.
            stepBeingDrawn = step;
            DrawConditions(game, step, ref ypos);
            ypos += 10;
            DrawAddCondition(game, ypos);
            ypos += 35;
            // Go straight on to actions
            DrawActions(game, step, ref ypos);
            ypos += 10;
            DrawAddAction(game, ypos);
            ypos += 35;
            return ypos;
        }

        /// <summary>
        /// A true result from DrawStringInBox, combined with a left click while no sub-editor is
        /// open, appends one condition of the selected type.
        /// </summary>
        private void DrawAddCondition(BaseGame game, int ypos)
        {
            if (game.DrawStringInBox("Add Condition",
              new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth / 2 - 100, ypos + 5), Microsoft.Xna.Framework.Color.White, addBoxColor, 5, null))
            {
                if (CanEditStep && BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    // Adds to the step currently being drawn, so each Add button targets the step
                    // it sits under.
                    stepBeingDrawn.condition.Conditions.Add(CreateNewCondition());
                }
            }
        }

        /// <summary>
        /// Builds a placeholder of the selected condition type with fixed default arguments for the
        /// user to adjust afterwards. Any type without its own case gets the same IS_DAY
        /// placeholder as the default branch.
        /// </summary>
        private ScriptedConditionBase CreateNewCondition()
        {
            switch (currentConditionToAdd)
            {
                case ScriptedConditionType.SEQUENCE_COMPLETED:
                    return new ScriptedConditionSequenceCompleted(0);
                case ScriptedConditionType.TASK_COMPLETED:
                    return new ScriptedConditionTaskCompleted(0);
                case ScriptedConditionType.PERSON_TALKED:
                    return new ScriptedConditionPersonTalked(0, "TestLine");
                case ScriptedConditionType.HAS_ITEM:
                    return new ScriptedConditionHasItem(0, 1);
                case ScriptedConditionType.IS_DAY:
                    return new ScriptedConditionIsDay(3, 0, 0, false);
                case ScriptedConditionType.CHARACTER_GIFTED:
                    return new ScriptedConditionCharacterGifted(0, 0);
                case ScriptedConditionType.DETECTED_EVENT:
                    return new ScriptedConditionDetectedEvent(EventType.PICKUP, 0);
                default:
                    return new ScriptedConditionIsDay(3, 0, 0, false);
            }
        }

        private void DrawAddAction(BaseGame game, int ypos)
        {
            if (game.DrawStringInBox("Add Action",
              new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth / 2 - 100, ypos + 5), Microsoft.Xna.Framework.Color.White, addBoxColor, 5, null))
            {
                if (CanEditStep && BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    // Like Add Condition, this appends to the step whose button was clicked.
                    stepBeingDrawn.actions.Actions.Add(CreateNewAction());
                }
            }
        }

        /// <summary>
        /// Builds a placeholder action of the selected type with fixed defaults. Any unlisted type
        /// falls back to a CHANGE_MONEY action with 3, like the default branch.
        /// </summary>
        private ScriptedActionBase CreateNewAction()
        {
            switch (currentActionToAdd)
            {
                case ScriptedActionType.SAY_LINE:
                    return new ScriptedActionCharacterSayLine(NPCLookup.Uncle_Bill, "TextID");
                case ScriptedActionType.CLEAR_LINES:
                    return new ScriptedActionClearCharacterLines(NPCLookup.Uncle_Bill);
                case ScriptedActionType.ADD_EVENT:
                    return new ScriptedActionAddCalendarEvent(1, 2, "EventName", 0, CalendarEventType.DRUIDA_DAY);
                case ScriptedActionType.ADD_TASK:
                    return new ScriptedActionAddTask(TaskType.BUY_BUCKET, 1, false);
                case ScriptedActionType.REMOVE_TASK:
                    return new ScriptedActionRemoveTask(0);
                case ScriptedActionType.CHANGE_MONEY:
                    return new ScriptedActionChangeMoney(3);
                case ScriptedActionType.TAKE_ITEM:
                    return new ScriptedActionTakeItem(0, 1);
                case ScriptedActionType.GIVE_ITEM:
                    return new ScriptedActionGiveItem(0, 1);
                case ScriptedActionType.START_SEQUENCE:
                    return new ScriptedActionStartSequence(0);
                case ScriptedActionType.STOP_SEQUENCE:
                    return new ScriptedActionStopSequence(0);
                case ScriptedActionType.ADD_SEQUENCE_TASK:
                    return new ScriptedActionAddSequenceTask("Task", "Desc", 1, false);
                case ScriptedActionType.COMPLETE_SEQUENCE_TASK:
                    return new ScriptedActionCompleteSequenceTask("Sequence Task Name");
                case ScriptedActionType.COMPLETE_TASK:
                    return new ScriptedActionCompleteTask(TaskType.BUY_BUCKET);
                case ScriptedActionType.CHANGE_EXIT_STATE:
                    return new ScriptedActionChangeExitState(true, "");
                default:
                    return new ScriptedActionChangeMoney(3);
            }
        }

        /// <summary>
        /// Every click and wheel edit in the list checks this, so input meant for an open
        /// sub-editor does not also change the steps underneath it.
        /// </summary>
        bool CanEditStep
        {
            get { return specialEditInProgress == null; }
        }

        /// <summary>
        /// A step with a null condition draws nothing here, and its height contribution is zero.
        /// </summary>
        private void DrawConditions(BaseGame game, ScriptedStep step, ref int ypos)
        {
            if (step.condition == null)
                return;
            for(int i=0;i<step.condition.Conditions.Count;i++)
            {
                DrawSpecificCondition(game, step.condition.Conditions[i], ref ypos);

                // The X button is placed at ypos - CONDITION_HEIGHT_PER_LINE + 5, because
                // DrawSpecificCondition has already moved ypos past the row just drawn.
                if (game.DrawStringInBox("X",
                  new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth - 100, ypos - CONDITION_HEIGHT_PER_LINE + 5), Microsoft.Xna.Framework.Color.Red, addBoxColor, 5, null))
                {
                    if (CanEditStep && BaseGame.mouseInput.mouseLeftClickedOnScreen)
                    {
                        step.condition.Conditions.RemoveAt(i);
                        // Decrementing after RemoveAt keeps the loop from skipping the condition
                        // that shifts into slot i. The removed row's height was already added, so
                        // the list repacks on the next frame.
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Draws one purple row 30 pixels tall and chooses a layout from the condition's runtime
        /// type. Types with no layout show only their GetDetails text. ypos always advances by
        /// CONDITION_HEIGHT_PER_LINE.
        /// </summary>
        private void DrawSpecificCondition(BaseGame game, ScriptedConditionBase conditionToDraw, ref int ypos)
        {
            Microsoft.Xna.Framework.Rectangle rect = new Microsoft.Xna.Framework.Rectangle(5, ypos, BaseGame.GameWindowWidth - 10, 30);
            game.DrawColoredRectangle(rect, Microsoft.Xna.Framework.Color.Purple);
            int startY = ypos + TEXT_MARGIN;
            // For each type, we need the right variables
            if (conditionToDraw is ScriptedConditionIsDay)
            {
                ScriptedConditionIsDay condition = conditionToDraw as ScriptedConditionIsDay;
                int startx = 10;

                // The fields are passed by ref, so scrolling over a box changes the condition
                // directly. Day is bounded 1..DAYS_IN_SEASON, while season and year are bounded
                // from 0.
                DrawTextAndAllowMouseWheelEdit(game, ref startx, startY, "When day is ", condition.Day.ToString(), ref condition.Day, 1, GameStatePlayGame.DAYS_IN_SEASON);
                DrawTextAndAllowMouseWheelEdit(game, ref startx, startY, "and season is ", GameStatePlayGame.ConvertSeasonToName(condition.Season), ref condition.Season, 0, GameStatePlayGame.SEASONS_IN_YEAR);
                DrawTextAndAllowMouseWheelEdit(game, ref startx, startY, "When year is ", condition.GetYear(), ref condition.Year, 0, GameStatePlayGame.MAX_YEAR);
            }
            else if (conditionToDraw is ScriptedConditionPersonTalked)
            {
                ScriptedConditionPersonTalked condition = conditionToDraw as ScriptedConditionPersonTalked;
                int startx = 10;
                DrawTextAndPickCharacter(game, conditionToDraw, "Has ", startY, condition.PersonID, ref startx);
                game.DrawString("said " + condition.LineID, new Microsoft.Xna.Framework.Vector2(startx, startY), Microsoft.Xna.Framework.Color.White, GlobalFonts.HeadingsFont);

            }
            else if (conditionToDraw is ScriptedConditionCharacterGifted)
            {
                ScriptedConditionCharacterGifted condition = conditionToDraw as ScriptedConditionCharacterGifted;
                int startx = 10;
                DrawTextAndPickCharacter(game, conditionToDraw, "Has ", startY, condition.PersonID, ref startx);
                DrawTextAndPickItem(game, conditionToDraw, "been gifted ", startY, condition.ItemID, ref startx);
            }
            else if (conditionToDraw is ScriptedConditionHasItem)
            {
                ScriptedConditionHasItem condition = conditionToDraw as ScriptedConditionHasItem;
                int startx = 10;
                game.DrawString("Has ", new Microsoft.Xna.Framework.Vector2(startx, startY), Microsoft.Xna.Framework.Color.White, GlobalFonts.HeadingsFont);
                // The wheel keeps the quantity within 1..50. The trailing space in the box text
                // separates the number from the next label.
                DrawTextAndAllowMouseWheelEdit(game, ref startx, startY, "Has ", condition.ItemQuantity.ToString() + " ", ref condition.ItemQuantity, 1, 50);
                DrawTextAndPickItem(game, conditionToDraw, "of item ", startY, condition.ItemID, ref startx);
            }
            else
            {
                game.DrawString("Condition " + conditionToDraw.GetDetails(), new Microsoft.Xna.Framework.Vector2(10, startY), Microsoft.Xna.Framework.Color.White);
            }

            // The hover outline only shows when list edits are allowed.
            if (rect.Intersects(BaseGame.mouseInput.MousePosition) && CanEditStep)
            {
                game.DrawRectOutline(Microsoft.Xna.Framework.Color.Black, rect, 1);
            }

            ypos += CONDITION_HEIGHT_PER_LINE;
        }

        /// <summary>
        /// Draws a label, then the character name from SimManager.PermanentSimLookup[personID] in a
        /// box. A click opens a CharacterPicker preloaded with the current ID, and PickedCharacter
        /// stores the choice later. startX advances past the label and the name, each plus 10
        /// pixels.
        /// </summary>
        private int DrawTextAndPickCharacter(BaseGame game, ScriptedConditionBase conditionToDraw, string startstr, int startY, int personID, ref int startX)
        {
            game.DrawString(startstr, new Microsoft.Xna.Framework.Vector2(startX, startY), Microsoft.Xna.Framework.Color.White, GlobalFonts.HeadingsFont);
            // Example: at startX 10 with a label 40 pixels wide, the name box starts at 60; a name
            // 70 pixels wide then moves startX to 140.
            startX += BaseGame.GetStringWidth(startstr , GlobalFonts.HeadingsFont) + 10;

            if (game.DrawStringInBox(SimManager.PermanentSimLookup[personID].Name, new Microsoft.Xna.Framework.Vector2(startX, startY - TEXT_MARGIN),
               Microsoft.Xna.Framework.Color.White, variableBoxColor, 5, GlobalFonts.HeadingsFont))
            {
                if (CanEditStep && BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    conditionToActOn = conditionToDraw;
                    actionToActOn = null;
                    specialEditInProgress = new CharacterPicker(personID, PickedCharacter);
                }
            }
            startX += BaseGame.GetStringWidth(SimManager.PermanentSimLookup[personID].Name, GlobalFonts.HeadingsFont) + 10;
            return startX;
        }

        /// <summary>
        /// Same as the condition overload, but it targets an action. Clearing conditionToActOn lets
        /// PickedCharacter's condition checks fall through to the action branch.
        /// </summary>
        private int DrawTextAndPickCharacter(BaseGame game, ScriptedActionBase actionToDraw, string startstr, int startY, int personID, ref int startX)
        {
            game.DrawString(startstr, new Microsoft.Xna.Framework.Vector2(startX, startY), Microsoft.Xna.Framework.Color.White, GlobalFonts.HeadingsFont);
            startX += BaseGame.GetStringWidth(startstr, GlobalFonts.HeadingsFont) + 10;

            if (game.DrawStringInBox(SimManager.PermanentSimLookup[personID].Name, new Microsoft.Xna.Framework.Vector2(startX, startY - TEXT_MARGIN),
               Microsoft.Xna.Framework.Color.White, variableBoxColor, 5, GlobalFonts.HeadingsFont))
            {
                if (CanEditStep && BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    actionToActOn = actionToDraw;
                    conditionToActOn = null;
                    specialEditInProgress = new CharacterPicker(personID, PickedCharacter);
                }
            }
            startX += BaseGame.GetStringWidth(SimManager.PermanentSimLookup[personID].Name, GlobalFonts.HeadingsFont) + 10;
            return startX;
        }

        /// <summary>
        /// Like the character picker, but the name comes from LootManager.FullItemLookup and an
        /// ItemPicker is opened with PickupType.MAX. startX is advanced past the label only.
        /// </summary>
        private int DrawTextAndPickItem(BaseGame game, ScriptedConditionBase conditionToDraw, string startstr, int startY, int ItemID, ref int startX)
        {
            game.DrawString(startstr, new Microsoft.Xna.Framework.Vector2(startX, startY), Microsoft.Xna.Framework.Color.White, GlobalFonts.HeadingsFont);
            startX += BaseGame.GetStringWidth(startstr, GlobalFonts.HeadingsFont) + 10;

            if (game.DrawStringInBox(LootManager.FullItemLookup[ItemID].Name, new Microsoft.Xna.Framework.Vector2(startX, startY - TEXT_MARGIN),
               Microsoft.Xna.Framework.Color.White, variableBoxColor, 5, GlobalFonts.HeadingsFont))
            {
                if (CanEditStep && BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    conditionToActOn = conditionToDraw;
                    // Only conditionToActOn is set, because PickedPickupForCondition reads nothing
                    // else.
                    specialEditInProgress = new ItemPicker(ItemID, PickedPickupForCondition, PickupType.MAX);
                }
            }
            return startX;
        }

        /// <summary>
        /// Callback for ItemPicker. It stores the ID on whichever of the two item-bearing condition
        /// types was clicked; any other type is left unchanged.
        /// </summary>
        private void PickedPickupForCondition(int itemID)
        {
            if (conditionToActOn is ScriptedConditionCharacterGifted)
            {
                ((ScriptedConditionCharacterGifted)conditionToActOn).ItemID = itemID;
            }
            else if (conditionToActOn is ScriptedConditionHasItem)
            {
                ((ScriptedConditionHasItem)conditionToActOn).ItemID = itemID;
            }
        }

        /// <summary>
        /// Callback for CharacterPicker. The condition branches are tested first, which is why the
        /// action path clears conditionToActOn before opening the picker.
        /// </summary>
        private void PickedCharacter(int newCharacterID)
        {
            if (conditionToActOn is ScriptedConditionPersonTalked)
            {
                ((ScriptedConditionPersonTalked)conditionToActOn).PersonID = newCharacterID;
            }
            else if (conditionToActOn is ScriptedConditionCharacterGifted)
            {
                ((ScriptedConditionCharacterGifted)conditionToActOn).PersonID = newCharacterID;
            }
            else if (actionToActOn is ScriptedActionCharacterSayLine)
            {
                ((ScriptedActionCharacterSayLine)actionToActOn).PersonID = newCharacterID;
            }
        }

        /// <summary>
        /// Works as a spinner. While the box reports true and no sub-editor is open, a wheel
        /// movement changes value by exactly 1, whatever the scroll amount, clamped to min..max.
        /// Example: value 50 with max 50 and a scroll up gives Math.Min(51, 50) = 50. The box shows
        /// currentValue as it was before the change, so the new value appears on the next frame.
        /// </summary>
        private void DrawTextAndAllowMouseWheelEdit(BaseGame game, ref int startX, int startY, string startStr, string currentValue, ref int value, int min, int max)
        {
            game.DrawString(startStr, new Microsoft.Xna.Framework.Vector2(startX, startY), Microsoft.Xna.Framework.Color.White, GlobalFonts.HeadingsFont);
            startX += BaseGame.GetStringWidth(startStr, GlobalFonts.HeadingsFont) + 10;

            if (game.DrawStringInBox(currentValue, new Microsoft.Xna.Framework.Vector2(startX, startY - TEXT_MARGIN),
              Microsoft.Xna.Framework.Color.White, variableBoxColor, 5, GlobalFonts.HeadingsFont))
            {
                if (CanEditStep && BaseGame.mouseInput.GetScrollWheelDifference() != 0)
                {
                    if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    { // go up
                        value = Math.Min(value + 1, max);
                    }
                    else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    { // Go down
                        value = Math.Max(value - 1, min);
                    }
                }
            }
            // The value box gets a wider 15-pixel gap than the label's 10 before the next element.
            startX += BaseGame.GetStringWidth(currentValue, GlobalFonts.HeadingsFont) + 15;
        }

        /// <summary>
        /// DrawSpecificAction takes ypos by value, so this loop does the advancing: 30 pixels per
        /// action, plus 30 more for a say-line action, whose row is 60 tall.
        /// </summary>
        private void DrawActions(BaseGame game, ScriptedStep step, ref int ypos)
        {
            if (step.actions == null)
                return;
            for (int i = 0; i < step.actions.Actions.Count; i++)
            {
                DrawSpecificAction(game, step.actions.Actions[i], ypos, i);

                // Placed at the row top + 5, because ypos has not yet advanced for this action,
                // unlike the condition X.
                if (game.DrawStringInBox("X",
                  new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth - 100, ypos + 5), Microsoft.Xna.Framework.Color.Red, addBoxColor, 5, null))
                {
                    if (CanEditStep && BaseGame.mouseInput.mouseLeftClickedOnScreen)
                    {
                        step.actions.Actions.RemoveAt(i);
                        i--;
                    }
                }
                ypos += 30;
                // After a removal, i has been decremented, so the check reads the action before
                // the removed slot, or skips entirely when i is -1. The bounds test also covers a
                // list that has shrunk.
                if (i > -1 && i < step.actions.Actions.Count && step.actions.Actions[i] is ScriptedActionCharacterSayLine)
                    ypos += 30;
            }
        }

        /// <summary>
        /// Say-line rows are 60 tall, with the picker and line text on the first 30 pixels. Other
        /// actions get a 30-pixel row showing their GetDetails text.
        /// </summary>
        private void DrawSpecificAction(BaseGame game, ScriptedActionBase action, int ypos, int i)
        {
            Microsoft.Xna.Framework.Rectangle rect = new Microsoft.Xna.Framework.Rectangle(5, ypos, BaseGame.GameWindowWidth - 10, action is ScriptedActionCharacterSayLine ? 60 : 30);
            game.DrawColoredRectangle(rect, Microsoft.Xna.Framework.Color.DarkOrange);
            if (action is ScriptedActionCharacterSayLine)
            {
                ScriptedActionCharacterSayLine condition = action as ScriptedActionCharacterSayLine;
                int startx = 10;
                DrawTextAndPickCharacter(game, action, "Have ", ypos, condition.PersonID, ref startx);
                game.DrawString("say " + condition.LineID, new Microsoft.Xna.Framework.Vector2(startx, ypos), Microsoft.Xna.Framework.Color.White, GlobalFonts.HeadingsFont);
            }
            else
            {
                game.DrawString("Action " + action.GetDetails(), new Microsoft.Xna.Framework.Vector2(10,ypos ), Microsoft.Xna.Framework.Color.White);
            }
            if (rect.Intersects(BaseGame.mouseInput.MousePosition) && CanEditStep)
            {
                game.DrawRectOutline(Microsoft.Xna.Framework.Color.Black, rect, 1);
            }
        }

        /// <summary>
        /// Must be called before Draw, and before F2 opens the rename mode, because both
        /// dereference relatedSequence.
        /// </summary>
        internal void SetEditingStep(MiniScriptedSequence parentSequence, ScriptedStep scriptedStep)
        {
            relatedSequence = parentSequence;
            stepToEdit = scriptedStep;
        }
    }

    /// <summary>
    /// Rename overlay. It seeds a GameStateEnterName with the current sequence name and keeps
    /// BaseGame.IsInputtingText set from construction until Cleanup.
    /// </summary>
    internal class SequenceEditNameEditorMode : EditorMode
    {
        GameStateEnterName enterName;
        MiniScriptedSequence sequence;

        public SequenceEditNameEditorMode(MiniScriptedSequence seq)
        {
            sequence = seq;
            enterName = new GameStateEnterName(null);
            enterName.Reset(seq.Name);
            BaseGame.IsInputtingText = true;
        }

        internal override void Cleanup()
        {
            base.Cleanup();
            // Return to normal input
            BaseGame.IsInputtingText = false;
        }

        public override void Update()
        {
            enterName.Update();
            // The sequence name changes only once entry is confirmed. Setting Finished makes
            // SequencePartEditor call Cleanup and drop this mode on its next Update.
            if (enterName.ReadyToGo)
            {
                Finished = true;
                sequence.Name = enterName.currentName;
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            enterName.Draw(game);
        }
    }
}
