/*
 * Shows a sim's speech in a DialogueBox one line at a time, then reveals option buttons and runs
 * end callbacks. Begin and BeginWhenRootsClosed create a UI root and call the constructor. The
 * constructor calls Init to build the box and then SetText or SetText_FullText, which resolve a
 * text key and line count before Appear animates the panel in. Each frame, Update says the first
 * line, fires the end callbacks once on the final line, and shows options. The box calls Next as
 * its end action, which either ends the conversation according to endMode or pauses before
 * DisplayNextLine advances. ResetForSetText wipes options, end mode and callbacks, so the chained
 * setters must be called after any SetText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using TopDownEditor.NewUI.Screens;
using TopDownEditor.NewUI.Overlays;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.NewUI
{
    /// <summary>
    /// A UI element that owns one DialogueBox, an optional ItemOffer banner and a list of option
    /// hints, all parented under it or the box.
    /// </summary>
    class DialogueConversation : UIElementBase
    {
        /// <summary>
        /// Length of the pause between lines, counted in calls to Next that happen while this
        /// element is not animating.
        /// </summary>
        const int WAIT_FOR_NEXT_LINE_TIME = 20;
        /// <summary>
        /// Text key used instead of the requested text when the sim's age is below
        /// ScriptSim_NPC.KidChange. DisplayNextLine also checks it to pick random text with no sim.
        /// </summary>
        const string BABY_TALK = "BabyTalk";


        /// <summary>
        /// Decides what Next does after the final line: CloseRoot requests a root close, Custom
        /// runs OnEnd once and then becomes Wait, and Wait does nothing, leaving the options or the
        /// caller to finish.
        /// </summary>
        public enum EndModes
        {
            CloseRoot,
            Custom,
            Wait
        }

        /// <summary>
        /// WholeGroup is the enum's default value, so SetText's `mode == default` test matches it.
        /// SetText maps Single and WholeGroup to CustomSingle and CustomGroup before lines are
        /// shown.
        /// </summary>
        public enum Modes
        {
            WholeGroup,
            Single,
            CustomGroup,
            CustomSingle,
            FullText
        }

        /// <summary>
        /// AddOption maps each value to a UIManagerBase action. Accept falls through to the default
        /// menu_accept branch.
        /// </summary>
        public enum OptionButtons
        {
            Accept,
            AltAccept,
            Other,
            Cancel
        }

        public DialogueBox DialogueBox { get { return box; } }
        public ScriptSimBase Sim { get { return sim; } }

        public Modes Mode { get; set; }
        /// <summary>
        /// When true, options are visible as soon as they are added, HideOptions leaves them alone,
        /// activating one does not disable the rest, and Update makes them follow the box's shake.
        /// </summary>
        public bool OptionsAlwaysOn { get; set; }

        /// <summary>
        /// Starts as CloseRoot. AddOption and HideOnEnd turn it into Wait so the root stays open
        /// under options or a hide, and SetEndAction turns it into Custom.
        /// </summary>
        private EndModes endMode = EndModes.CloseRoot;
        private DialogueBox box;
        private Chat chat;
        private ScriptSimBase sim;
        private ItemOffer itemOffer;

        /// <summary>
        /// Stays false until DisplayOptions gets past its pending-reward check. HideOptions clears
        /// it, so the next options display checks for rewards again.
        /// </summary>
        private bool hasAttemptedToDisplayOptions = false;
        /// <summary>
        /// Runs once per SetText, either from Update when the box is blocked at its end or from
        /// Next in Custom mode. hasRunOnEnd keeps the two paths from both firing it.
        /// </summary>
        private event Action OnEnd;
        /// <summary>
        /// Runs once when the final line has been fully typed. Unlike OnEnd, handlers accumulate
        /// through SetEndAutoAction.
        /// </summary>
        private event Action OnEndAuto;
        /// <summary>
        /// Runs once from Update after the element becomes invisible and the root stops animating,
        /// and is then cleared.
        /// </summary>
        private event Action OnAfterHide;

        /// <summary>
        /// While set, Update requests the brass display to focus down on every frame.
        /// </summary>
        private bool focusBrassCounter;

        /// <summary>
        /// Set by Appear when the panel is already on screen, so the new text gets a shake instead
        /// of a second pop-in. Update consumes it once.
        /// </summary>
        private bool bounceOnNextUpdate;

        private bool hideOnEnd;

        /// <summary>
        /// Text for FullText mode, shown in full as a single line.
        /// </summary>
        private string fullText;

        private bool hasRunOnEnd = false;

        private bool hasRunOnEndAuto = false;
        /// <summary>
        /// Colour applied by DisplayNextLine, so a visible box keeps its old colour until the new
        /// line appears.
        /// </summary>
        private DialogueBox.Colors nextColor;

        private List<UI_ControlHint> options;
        /// <summary>
        /// Index of the line on screen, -1 before the first. DisplayNextLine increments it before
        /// choosing text.
        /// </summary>
        private int line;
        /// <summary>
        /// Zero means no text was found or none was set. Update then skips lines and goes straight
        /// to options.
        /// </summary>
        private int totalLines;

        /// <summary>
        /// Countdown for the pause between lines. Next reloads it on the first call after a line
        /// and decrements it on later calls.
        /// </summary>
        private int waitForNextLine;
        private bool waitingForNextLine;

        private bool baby;
        /// <summary>
        /// False after each reset, so Update calls DisplayNextLine exactly once to start the
        /// conversation.
        /// </summary>
        private bool firstLineSaid;

        /// <summary>
        /// Set for conversations queued by BeginWhenRootsClosed. Update plays the root's drop
        /// animation the first time the root becomes current.
        /// </summary>
        private bool waitUntilThisIsTheOnlyRoot = false;

        public List<UI_ControlHint> Options { get { return options; } }
        public int CountOptions { get { return options.Count; }}
        /// <summary>
        /// Resolved text key that lines are pulled from. It is null until SetText or a nonempty
        /// forced key sets it.
        /// </summary>
        public string overrideKey { get; private set; }

        public void ResetOverrideKey()
        {
            overrideKey = null;
        }

        public bool WaitForButtonPress { get { return box.WaitForButtonPress; } }

        private bool FinalLine { get { return line >= totalLines - 1; } }

        /// <summary>
        /// Begin is the most common overload, generating a
        /// dialogue converstation that will close regular conversation roots in
        /// the foreground.
        /// </summary>
        public static DialogueConversation Begin(ScriptSimBase simInteract, Modes mode, string forcedText = null, string customName = null, string customSim = null, bool delayIfSecondRoot = true)
        {
            // Blur is turned off so the game world stays visible behind the conversation.
            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, delayIfSecondRoot);
            root.BlurGameWorld = Blurer.Modes.None;
            return new DialogueConversation(root, simInteract, mode, forcedText, customName: customName, customSim: customSim);
        }

        /// <summary>
        /// BeginWhenRootClosed is an alternate overload that instead generates
        /// a dialogue converstation object in the background under the bottom-most
        /// 
        /// Why would you want this?  The basic example is that you are in your bedroom
        /// in your main house, but cutscene events acted on you that teleport you
        /// to another location with conversation.  Now you're in the GameWindow.main location
        /// but you also want to make sure that if you exit it, it opens up the right conversation.
        /// </summary>
        public static DialogueConversation BeginWhenRootsClosed(ScriptSimBase simInteract, Modes mode, string forcedText = null, bool forceAddHistory = false, DialogueBox.Colors color = DialogueBox.Colors.Neutral)
        {
            // The root goes under the existing roots and stays hidden. The constructor is told to
            // wait, so Update drops it in once every root above has closed.
            UIRoot root = UIManagerBase.Instance.InsertNewRootAtBottom(addingRegularRoot: false);
            root.BlurGameWorld = MonoProtoFramework.Blurer.Modes.None;
            root.Visible = false;
            return new DialogueConversation(root, simInteract, mode, forcedText, true, forceAddHistory: forceAddHistory, color: color);
        }

        /// <summary>
        /// Code just routes to this constructor afterwards.
        /// </summary>
        public DialogueConversation(UIElementBase parent, ScriptSimBase simInteract, Modes mode, string forcedText = null, bool waitUntilThisIsTheOnlyRoot = false, Chat chat = null, int lines = 4, bool forceAddHistory = false, DialogueBox.Colors color = DialogueBox.Colors.Neutral, string customName = null, string customSim = null) : base(parent)
        {
            this.chat = chat;

            // If simInteract is null, the lifted comparison is false, so baby is true only when a
            // sim exists. That is why later baby checks can dereference sim.
            baby = (simInteract?.GetCurrentAge()) < ScriptSim_NPC.KidChange;

            Init(simInteract, mode, lines, customName, customSim);

            this.waitUntilThisIsTheOnlyRoot = waitUntilThisIsTheOnlyRoot;

            // Custom modes with no text only animate the empty panel in. No text is set and the
            // AfterClose hook below is skipped, so the caller must call SetText afterwards.
            if (mode == Modes.CustomGroup || mode == Modes.CustomSingle)
            {
                if (forcedText == null)
                {
                    AnimateIn(AnimationTypes.Pop, 1f, 1f, 0f);
                    return;
                }
            }

            // Full text has no key to record, so a history request only raises a banner. When a
            // chat is passed in, no text is set here for the non-FullText modes.
            if (mode == Modes.FullText)
            {
                if (forceAddHistory)
                {
                    BaseGame.AddBanner("Cannot add history for fulltext dialogue");
                }
                SetText_FullText(forcedText, color: color);
            }
            else if (this.chat == null)
            {
                SetText(forcedText, mode, forceAddHistory, color);
            }

            // After the root closes, the player's ptm is updated against the events controller so
            // its state reflects the finished conversation.
            this.Root.AfterClose += () =>
            {
                GameStatePlayGame.player.ptm.Update(GameStatePlayGame.player.eventsController);
            };
        }

        /// <summary>
        /// Builds a fresh box each time it is called. A nonempty customSim string selects the
        /// string-based DialogueBox constructor. Next is registered as the box's end action, and
        /// the element starts invisible so Appear can animate it in.
        /// </summary>
        public void Init(ScriptSimBase simInteract, Modes mode, int lines, string customName = null, string customSim = null)
        {
            this.Mode = mode;
            this.sim = simInteract;
            this.LockColorToWhite = true;

            if (customSim != null && customSim.Length > 0)
            {
                box = new DialogueBox(this, customSim, null, null, lines);
            }
            else
            {
                box = new DialogueBox(this, this.sim, null, lines, 360, true, customName);
            }

            box.AddShadow(false);
            box.SetEndAction(Next);
            options = new List<UI_ControlHint>();
            this.Visible = false;
        }

        /// <summary>
        /// Used for things like books.  Currently pulls from the Key's value itself and makes it full text.
        /// </summary>
        public DialogueConversation SetText_FullText()
        {
            // An empty fullText only raises a red banner; the call still goes through with the
            // stored value.
            if (fullText == null || fullText.Length == 0)
            {
                BaseGame.AddBanner("No full text has been set.", Color.Red);
            }

            return SetText_FullText(fullText);
        }

        public DialogueConversation SetText_FullText(string text, bool appear = true, DialogueBox.Colors color = DialogueBox.Colors.Neutral)
        {
            ResetForSetText(Modes.FullText, color);

            // Awake baby sims that are not animals replace the whole text with baby talk. Sleeping
            // ones keep the given text.
            if (baby && !sim.Sleeping && !(sim is ScriptSim_Animal))
            {
                fullText = TextManager.Get(BABY_TALK);
            }
            else
            {
                fullText = text;
            }

            totalLines = 1;

            // Passing appear false lets the caller set the text now and reveal the panel later.
            if (appear)
            {
                Appear();
            }

            return this;
        }

        public DialogueConversation SetText(string forcedTextKey = null, Modes mode = Modes.WholeGroup, bool forceAddHistory = false, DialogueBox.Colors color = DialogueBox.Colors.Neutral)
        {
            ResetForSetText(mode, color);

            string forcedTextKeyForChatPurposes = null;
            bool logChatHistory = true;

            // Babies that are not animals always say one random baby-talk line, overriding any
            // forced key or mode.
            if (baby && !(sim is ScriptSim_Animal))
            {
                forcedTextKey = BABY_TALK;
                mode = Modes.CustomSingle;
            }

            if (forcedTextKey != null && forcedTextKey.Length > 0)
            {
                overrideKey = forcedTextKey;
                forcedTextKeyForChatPurposes = forcedTextKey;
            }

            // Matches Single and WholeGroup, since default is WholeGroup. Key priority runs as
            // follows: forced key, then the first queued chat line, then the repeat line, then a
            // general fallback.
            if ((mode == Modes.Single) || (mode == default) )
            {
                // Override with either a forced text key.
                // Or use the sim global greeting.
                string key = "";

                if (forcedTextKey == null)
                {
                    if (sim.saveData.simChatData.HasLines())
                    {
                        // The first queued line is removed once read, so each queued line is said
                        // only once.
                        key = sim.saveData.simChatData.lines[0].TextKey;
                        mode = sim.saveData.simChatData.lines[0].GetDialogueConversationType();

                        if (mode == Modes.Single)
                        {
                            // Preset one below lineID so DisplayNextLine's increment lands on it.
                            // For example, lineID 3 sets line to 2, and the first displayed line
                            // is 3.
                            line = sim.saveData.simChatData.lines[0].lineID - 1;
                        }

                        sim.saveData.simChatData.RemoveFirstLine();
                    }
                    else if (sim.saveData.simChatData.RepeatLine != null)
                    {
                        // The repeat line stays in place to be said again and is not reported to
                        // ScriptedSequenceManager.
                        logChatHistory = false;
                        key = sim.saveData.simChatData.RepeatLine.TextKey;
                        mode = sim.saveData.simChatData.RepeatLine.GetDialogueConversationType();

                        if (mode == Modes.Single)
                        {
                            line = sim.saveData.simChatData.RepeatLine.lineID - 1;
                        }
                    }
                    else
                    {
                        // Sims that cannot say general text fall back to the "Generic" group.
                        key = (sim.CanSayGeneralText()) ? "General" : "Generic";
                    }
                }
                else
                {
                    key = forcedTextKey;
                }

                // A sim-specific variant, formed as the sim's Name followed by the key, is
                // preferred when TextManager.AllText has it; otherwise the bare key is used.
                overrideKey = sim.Name + key;
                if (!TextManager.AllText.ContainsKey(overrideKey))
                {
                    overrideKey = key; //cross fingers.
                }
                forcedTextKeyForChatPurposes = key;

                // The conversions let DisplayNextLine's CustomSingle and group branches handle
                // these modes.
                if (mode == default)
                {
                    mode = Modes.CustomGroup;
                }
                if (mode == Modes.Single)
                {
                    mode = Modes.CustomSingle;
                }
            }

            // Prefers the caller's forced key over the key resolved from chat data.
            string keyToLog = (forcedTextKey != null) ? forcedTextKey : overrideKey;

            // History is recorded when forced or when the sim still has queued lines with this
            // key. The first queued line was already removed above, so only the remaining lines
            // count. A null sim makes the count comparison false.
            if (forceAddHistory || sim?.saveData.simChatData.lines.Count(l => l.TextKey == keyToLog) > 0)
            {
                GameStatePlayGame.saveData.PlayerData.ChatHistory.AddChat(Sim.UniqueID, new IngameTime(),
                    keyToLog,
                    singleLine: mode == Modes.Single || mode == Modes.CustomSingle,
                    chatSeed: sim.saveData.DailyChatSeed,
                    sim.GetCurrentAge(),
                    TextManager.GetRandomPersonalityFromKey(keyToLog, sim, sim.saveData.DailyChatSeed)
                    );
            }

            // A single line counts as 1. Groups take their size from TextManager; a count of 0
            // shows a missing-key message and leaves Update to go straight to options.
            if (mode == Modes.CustomSingle)
            {
                totalLines = 1;
            }
            else if (mode == Modes.CustomGroup || overrideKey != null)
            {
                totalLines = TextManager.GetGroupCount(overrideKey);
                if (totalLines == 0)
                {
                    box.SetText("No text found for key: " + overrideKey);
                }
            }
            else
            {
                totalLines = 1;
            }

            // Tells scripted sequences which key the sim spoke. This is skipped when a chat was
            // supplied, when replaying the repeat line, or when there is no sim.
            if (this.chat == null && logChatHistory && sim != null)
            {
                if (forcedTextKey != null)
                {
                    ScriptedSequenceManager.HandleCharacterSpoke(sim.UniqueID, forcedTextKey);
                }
                else
                {
                    ScriptedSequenceManager.HandleCharacterSpoke(sim.UniqueID, forcedTextKeyForChatPurposes);
                }
            }

            Appear();

            // Stored after Appear so Mode holds the converted value, such as CustomGroup, rather
            // than the value ResetForSetText set.
            this.Mode = mode;
            return this;
        }

        /// <summary>
        /// Chooses how to show the panel. While the root itself animates, it only becomes visible
        /// and rides along. If already visible, it queues a shake. Otherwise it pops in.
        /// </summary>
        private void Appear()
        {
            if (Root.Animating)
            {
                this.Visible = true;
                return;
            }

            if (Visible)
            {
                bounceOnNextUpdate = true;
                return;
            }

            AnimateIn(AnimationTypes.Pop, 1f, 1f, 0f);
        }

        /// <summary>
        /// Returns the conversation to a clean state so a reused instance can take new text. It
        /// drops options, callbacks, the item banner and the end mode, and sets line back to -1.
        /// </summary>
        private void ResetForSetText(Modes mode, DialogueBox.Colors color = DialogueBox.Colors.Neutral)
        {
            this.Mode = mode;
            HideOptions();
            box.BlockEnding = false;
            overrideKey = null;
            firstLineSaid = false;
            waitForNextLine = WAIT_FOR_NEXT_LINE_TIME;
            endMode = EndModes.CloseRoot;
            hideOnEnd = false;
            hasRunOnEnd = false;
            hasRunOnEndAuto = false;
            OnEnd = null;
            OnEndAuto = null;
            OnAfterHide = null;
            line = -1;
            itemOffer?.Hide();
            focusBrassCounter = false;

            box.ClearText();
            nextColor = color;

            // A hidden box can change colour at once. A visible one waits for DisplayNextLine so
            // the colour does not change before the new line.
            if (!box.Visible)
            {
                box.SetColor(nextColor);
            }
        }

        /// <summary>
        /// The panel hides once the conversation ends, and the action runs after the hide finishes.
        /// CloseRoot becomes Wait so the root is not closed, while a Custom end mode is kept.
        /// </summary>
        public DialogueConversation HideOnEnd(Action afterHideAction = null)
        {
            hideOnEnd = true;
            OnAfterHide = afterHideAction;
            if (endMode == EndModes.CloseRoot)
            {
                endMode = EndModes.Wait;
            }
            return this;
        }

        public DialogueConversation BlockEnding()
        {
            box.BlockEnding = true;
            return this;
        }

        public DialogueConversation FocusBrassCounter()
        {
            focusBrassCounter = true;
            return this;
        }

        public DialogueConversation ShowItem(ItemLookup item)
        {
            return ShowItem((int)item);
        }

        /// <summary>
        /// The banner is created once, placed 69 pixels above the box's top, and reused for later
        /// items.
        /// </summary>
        public DialogueConversation ShowItem(int item)
        {
            if (itemOffer == null)
            {
                itemOffer = new ItemOffer(this.box, new Point(0, -69)).Align(Aligns.AlignTop) as ItemOffer;
            }

            itemOffer.SetItem(item);
            itemOffer.Visible = true;

            return this;
        }

        /// <summary>
        /// Replaces any earlier end action rather than adding to it, unlike SetEndAutoAction.
        /// </summary>
        public DialogueConversation SetEndAction(Action action)
        {
            endMode = EndModes.Custom;
            OnEnd = action;
            return this;
        }

        public DialogueConversation SetEndAutoAction(Action action)
        {
            OnEndAuto += action;
            return this;
        }

        /// <summary>
        /// Each call adds one option hint to the box and keeps the root open by moving CloseRoot to
        /// Wait. Options stack 26 pixels apart from y = 6 at the box's right edge less 4, so the
        /// third sits at y = 58.
        /// </summary>
        public DialogueConversation AddOption(string option, Action action, OptionButtons optionButton, bool disabled = false, string substitute = null, bool important = false)
        {
            if (endMode == EndModes.CloseRoot)
            {
                endMode = EndModes.Wait;
            }

            UIManagerBase.Actions actionEnum;
            switch (optionButton)
            {
                case OptionButtons.AltAccept:
                    actionEnum = UIManagerBase.Actions.menu_accept_alt;
                    break;
                case OptionButtons.Other:
                    actionEnum = UIManagerBase.Actions.menu_accept_third;
                    break;
                case OptionButtons.Cancel:
                    actionEnum = UIManagerBase.Actions.menu_cancel;
                    break;
                default:
                    actionEnum = UIManagerBase.Actions.menu_accept;
                    break;
            }

            UI_ControlHint controlHint = new UI_ControlHint(box, new Point(box.Offset.Width - 4, 6 + options.Count * 26), option, actionEnum, substitute: substitute);
            controlHint.OnlyDrawIfCurrentRoot = false;
            controlHint.RenderQueuedTextBeforeThis = true;
            options.Add(controlHint);
            // Subscribed before the caller's action, so the multicast delegate disables every
            // option, and hides the panel under hideOnEnd, before the action runs.
            if (!OptionsAlwaysOn) controlHint.Activated += DisableOptions;

            controlHint.Activated += action;
            // Hidden until DisplayOptions animates it in, unless options are always on. Disabled
            // options use DisabledHidden.
            controlHint.Visible = OptionsAlwaysOn;
            controlHint.Disabled = disabled ? DisabledValues.DisabledHidden : DisabledValues.Enabled;
            controlHint.IgnoreParentPosition = false;

            // Move options to top of box
            for (int i = options.Count - 1; i >= 0; i--)
            {
                box.BringChildToTop(options[i]);
            }

            // Hard-code update from 3 to 4 options
            if (options.Count == 3)
            {
                foreach (UI_ControlHint _option in options)
                {
                    _option.Offset.Y = _option.OriginalOffset.Y;
                }
            }
            if (options.Count == 4)
            {
                foreach (UI_ControlHint _option in options)
                {
                    _option.Offset.Y = _option.OriginalOffset.Y - 10;
                }
            }

            // Important options get a marker sprite on the hint's label parent.
            if (important)
            {
                controlHint.miniIcon = new UISprite(controlHint.Label.Parent, "UI/Misc", "dialogue_option_important", new Point(21, 2));
            }

            return this;
        }

        public void SetOptionText(int index, string text)
        {
            options[index].SetText(text);
        }

        /// <summary>
        /// Does nothing when options are always on. Otherwise it destroys every hint and empties
        /// the list, so options from one SetText never carry into the next.
        /// </summary>
        public void HideOptions()
        {
            if (OptionsAlwaysOn) return;

            foreach (UI_ControlHint uiControlHint in options)
            {
                uiControlHint.Visible = false;
                uiControlHint.Destroy();
            }
            options.Clear();
            hasAttemptedToDisplayOptions = false;
        }

        /// <summary>
        /// Greys out every option rather than hiding it, then hides the panel if HideOnEnd was
        /// requested.
        /// </summary>
        public void DisableOptions()
        {
            foreach (UI_ControlHint uiControlHint in options)
            {
                uiControlHint.Disabled = DisabledValues.Disabled;
            }

            if (hideOnEnd)
            {
                Hide();
            }
        }

        /// <summary>
        /// Unlike DisableOptions, this hides the single option.
        /// </summary>
        public void DisableOption(int index)
        {
            options[index].Disabled = DisabledValues.DisabledHidden;
        }

        public void EnableOptions()
        {
            foreach (UI_ControlHint uiControlHint in options)
            {
                uiControlHint.Disabled = DisabledValues.Enabled;
            }
        }

        /// <summary>
        /// Runs each frame. The box slides up one pixel per frame toward its original Y, except in
        /// a root tagged GIFTING.
        /// </summary>
        protected override void Update()
        {
            if (Root.Tag != "GIFTING")
            {
                if (box.Offset.Y > box.OriginalOffset.Y)
                {
                    box.Offset.Y--;
                }
            }


            if (waitUntilThisIsTheOnlyRoot && Manager.CurrentRoot == Root)
            {
                waitUntilThisIsTheOnlyRoot = false;
                Root.AnimateRootDrop();
            }

            // Everything below waits while another root sits above this one.
            if (!Root.IsCurrentRootOrOverlay)
            {
                return;
            }

            if (bounceOnNextUpdate)
            {
                // A normal text speed shakes with strength 0.66; other speeds use 0.44.
                if (UILabel.SpeedSetting == UILabel.SpeedSettings.Normal)
                {
                    box.Shake(0.66f, ShakeModes.X);
                }
                else
                {
                    box.Shake(0.44f, ShakeModes.X);
                }

                bounceOnNextUpdate = false;
            }

            if (totalLines > 0)
            {
                if (!Animating && !Root.Animating)
                {
                    if (!firstLineSaid)
                    {
                        DisplayNextLine();
                    }

                    if (FinalLine)
                    {
                        // Fires once when the last line has finished typing, whether or not the
                        // box is blocked.
                        if (box.TypeWrittenAllTextAndWaitingForButton && !hasRunOnEndAuto)
                        {
                            if (OnEndAuto != null) OnEndAuto.Invoke();
                            hasRunOnEndAuto = true;
                        }

                        // The box blocks at its end only when DisplayNextLine set BlockEnding,
                        // such as a final line with options, or when BlockEnding was requested.
                        if (box.BlockedWaitingAtEnd && !hasRunOnEnd)
                        {
                            hasRunOnEnd = true;
                            if (OnEnd != null) OnEnd.Invoke();
                        }

                        // Once the end action has run, the player's ptm and the scripted sequences
                        // are updated each frame. Options are shown unless an item block was
                        // dropped recently.
                        if (hasRunOnEnd)
                        {
                            GameStatePlayGame.player.ptm.Update(GameStatePlayGame.player.eventsController);
                            ScriptedSequenceManager.Update();

                            if (!MainOverlay.ItemCollection.BlockDroppedRecently)
                            {
                                DisplayOptions();
                            }
                        }
                    }
                }
            }
            else
            {
                // With no lines to say, options appear straight away.
                DisplayOptions();
            }

            if (focusBrassCounter)
            {
                MainOverlay.BrassDisplay.FocusDown = true;
            }

            if (!Visible && !Root.Animating)
            {
                if (OnAfterHide != null)
                {
                    OnAfterHide.Invoke();
                    OnAfterHide = null;
                }
            }

            // Always-on options follow the box's vertical shake so they stay aligned with it.
            if (OptionsAlwaysOn)
            {
                foreach (UI_ControlHint option in options)
                {
                    option.Offset.Y = option.OriginalOffset.Y - box.ShakeOffset.Y;
                }
            }
        }

        /// <summary>
        /// The first attempt promotes waiting roots that contain a GenericReward and then returns,
        /// so rewards show before the options. The loop runs backward so RemoveAt does not skip
        /// entries. The next call finds no rewards and goes on to reveal the options.
        /// </summary>
        private void DisplayOptions()
        {
            if (!hasAttemptedToDisplayOptions)
            {
                // See if we need to open up the pending reward UI before the dialogue options go.
                bool addedARoot = false;
                for (int i = Manager.RootsToAddWhenNoRootsActive.Count - 1; i >= 0; i--)
                {
                    UIRoot lookat = Manager.RootsToAddWhenNoRootsActive[i];
                    GenericReward reward = lookat.FindElementOfType<GenericReward>();
                    if (reward != null)
                    {
                        Manager.AddRoot(lookat);
                        Manager.RootsToAddWhenNoRootsActive.RemoveAt(i);
                        addedARoot = true;
                    }
                }

                if (addedARoot)
                {
                    return;
                }
            }

            hasAttemptedToDisplayOptions = true;

            // Dialogue box going away. Show right dialogue options.
            if (OptionsAlwaysOn) return;

            for (int j = 0; j < options.Count; j++)
            {
                // At the SkipFlametomic speed, options appear at once with no animation.
                if (UILabel.SpeedSetting == UILabel.SpeedSettings.SkipFlametomic)
                {
                    options[j].Visible = true;
                    continue;
                }
                // Staggers the pop-in by index: option 0 uses factor 1 and delay 15, option 1 uses
                // 2 and 22, and option 2 uses 2 (capped by Math.Min) and 29, all scaled by the
                // speed setting.
                options[j].AnimateIn(AnimationTypes.Pop, 1.5f * UILabel.SpeedSettingValue, Math.Min(2, 1 + j) * UILabel.SpeedSettingValue, 15 + j * 7, true, null, "UI_Dialogue_Option");
            }
        }

        /// <summary>
        /// Animates out by default. Passing false hides the panel instantly.
        /// </summary>
        public void Hide(bool animate = true)
        {
            if (animate)
            {
                AnimateOut(AnimationTypes.Pop, 2f, 1f, 0f, false, false, true);
                return;
            }
            Visible = false;
        }

        /// <summary>
        /// Called as the box's end action. On the final line, while the root is current, it
        /// optionally hides and then applies endMode. Otherwise the first call starts a pause and
        /// clears the text, and later calls count the pause down.
        /// </summary>
        private void Next()
        {

            // If at the last line.
            if (FinalLine)
            {
                if (Root.IsCurrentRootOrOverlay)
                {
                    // Go through end mode
                    if (hideOnEnd)
                    {
                        Hide();
                    }

                    switch (endMode)
                    {
                        case EndModes.CloseRoot:
                            Manager.RequestCloseRoot();
                            break;
                        case EndModes.Custom:
                            // Switching to Wait and setting hasRunOnEnd makes the end action run
                            // once. It also lets Update go on to show options.
                            endMode = EndModes.Wait;
                            hasRunOnEnd = true;
                            if (OnEnd != null)
                            {
                                OnEnd.Invoke();
                            }
                            break;
                    }
                }
            }
            else
            {
                // Wait for next line... dramatic pause
                if (!waitingForNextLine)
                {
                    // Reloading to 20 means the next line appears on the 20th later call to Next
                    // made while not animating.
                    waitForNextLine = WAIT_FOR_NEXT_LINE_TIME;
                    waitingForNextLine = true;
                    box.Shake(0.66f, ShakeModes.X);
                    box.ClearText();
                    return;
                }

                // Wait until finished animating.
                if (!Animating)
                {
                    waitForNextLine--;

                    // Show the next line now.
                    if (waitForNextLine <= 0)
                    {
                        DisplayNextLine();
                    }
                }
            }
        }

        /// <summary>
        /// Advances to the next line and shows its text. A final line with options blocks the box's
        /// ending, so Update's end handling and options take over instead of Next.
        /// </summary>
        private void DisplayNextLine()
        {
            // There is another line to say after the button pressed.
            line++;
            firstLineSaid = true;

            // Set dialogue option button if final line
            if (FinalLine && options.Count > 0)
            {
                box.BlockEnding = true;
            }

            box.SetColor(nextColor);

            if (Mode == Modes.FullText)
            {
                box.SetText(fullText);
            }
            else
            {
                if (Mode == Modes.CustomSingle)
                {
                    if (totalLines > 1)
                    {
                        // Multi-line single mode picks the line by index. A one-line group picks
                        // at random, and baby talk is drawn without the sim.
                        box.SetText(TextManager.GiveMeSpecificTextFromGroup(overrideKey, line, sim));
                    }
                    else
                    {
                        if (overrideKey == BABY_TALK)
                        {
                            box.SetText(TextManager.GiveMeRandomTextFromGroup(overrideKey, null));
                        }
                        else
                        {
                            box.SetText(TextManager.GiveMeRandomTextFromGroup(overrideKey, sim));
                        }
                    }
                }
                else
                {
                    // Group and other modes read the current line index from the key through
                    // TextManager's fallback lookup.
                    box.SetText(TextManager.GiveMeTextWithFallbacks(overrideKey, null, line));
                }
            }

            // Cleared so the next call to Next starts a new pause instead of continuing the old
            // countdown.
            waitingForNextLine = false;
        }

        /// <summary>
        /// A banner placed above the dialogue box that shows one item's icon and name.
        /// </summary>
        class ItemOffer : UIElementBase
        {
            UIPickupableObject pickupable;
            UILabel label;
            ThreeSlice threeSlice;

            public ItemOffer(UIElementBase parent, Point offset) : base(parent, new Rectangle(offset, new Point()))
            {
                // The element itself has zero size. A three-slice banner holds the centred name
                // label, and the icon sits on a holder sprite with its quantity and stars hidden.
                threeSlice = new ThreeSlice(this, "UI/ThreeSlice", "banner_dialogueitem", new Point(0, 12), 32, null, 0).Align(UIElementBase.Aligns.AlignCenter) as ThreeSlice;
                label = new UILabel(threeSlice, "", new Point(0, 4), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Body).Align(Aligns.AlignCenter) as UILabel;
                UIElementBase backOfThing = new UISprite(this, "UI/Misc", "itemholder_newitem").Align(UIElementBase.Aligns.AlignTop);
                pickupable = new UIPickupableObject(backOfThing, new PickupableObject(), false, false) { DrawQuantity = UIPickupableObject.NumberModes.None, DrawStars = false }.Align(UIElementBase.Aligns.AlignTop) as UIPickupableObject;
            }

            public void SetItem(int itemId)
            {
                // Looks the item up by id in LootManager.FullItemLookup. The banner width is 64
                // plus the rendered name, so a 100-pixel name gives 164.
                pickupable.PickupableObject = LootManager.FullItemLookup[itemId];
                pickupable.AnimateIn(AnimationTypes.Pop, 1f, 1f, 0f);
                label.SetText(pickupable.PickupableObject.Name, false);
                threeSlice.Offset.Width = 64 + label.RenderedWidth;
                threeSlice.AnimateIn(AnimationTypes.Bounce, 1f, 1f, 0f);
            }

            /// <summary>
            /// Hides instantly with no animation. ResetForSetText uses it when new text is set.
            /// </summary>
            public void Hide()
            {
                Visible = false;
            }
        }
    }
}
