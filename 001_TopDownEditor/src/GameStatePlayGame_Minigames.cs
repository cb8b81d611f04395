/*
 * Runs small scripted sequences. A MiniScriptedSequence holds an ordered list of ScriptedStep
 * objects. Each Update call runs the current step, whose condition fires its ScriptedActionCombo,
 * and moves CurrentStep forward once the step allows it. The sequence also answers questions about
 * its current step, such as whether an NPC is waiting for a gift and whether the player carries
 * that item, and writes itself out as a header line followed by the save strings of each step's
 * combos. ProverbSet turns three item IDs into display descriptions and inventory checks, and
 * MinigameCircle draws a pulsing ring of sprites around a fixed centre.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace TopDownEditor
{
    [System.Diagnostics.DebuggerDisplay("Sequence {Name}")]
    public class MiniScriptedSequence
    {
        /// <summary>
        /// The main character separates the name from the UID in a sequence line, and separates the
        /// actions within an action save string.
        /// </summary>
        public static char SEPARATE_MAIN_CHARACTER = '|';
        public static char SEPARATE_SUB_CHARACTER = ':';
        public int UID;
        /// <summary>
        /// Index into Steps of the step being run. Reaching Steps.Count marks the sequence
        /// Finished.
        /// </summary>
        public int CurrentStep;
        public int FileID;
        /// <summary>
        /// Name and Steps are left out of XML serialization. A deserialized sequence keeps only
        /// UID, CurrentStep, FileID and Finished, and starts with an empty Steps list.
        /// </summary>
        [XmlIgnore]
        [MonoProtoFramework.LinkedTag("Tag{0}")]
        public string Name;
        public bool Finished;
        [XmlIgnore]
        public List<ScriptedStep> Steps = new List<ScriptedStep>();

        public MiniScriptedSequence()
        {

        }
        public MiniScriptedSequence(string name, int uid)
        {
            Name = name;
            this.UID = uid;
        }

        /// <summary>
        /// Parses "name|uid", so "Gate|12" gives Name "Gate" and UID 12. The line must contain at
        /// least one separator, because split[1] is read.
        /// </summary>
        public MiniScriptedSequence(string line)
        {
            string[] split = line.Split(SEPARATE_MAIN_CHARACTER);
            Name = split[0];
            UID = UtilityFunctions.ParseInt(split[1]);
        }

        /// <summary>
        /// Debug text. Once CurrentStep is past the last step it reports " nothing", giving for
        /// example "Gate on step 3 waiting for  nothing" when there are 3 steps.
        /// </summary>
        public string CurrentInfo
        {
            get
            {
                return Name + " on step " + CurrentStep + " waiting for " +
                    (Steps.Count > CurrentStep ? Steps[CurrentStep].WaitingInfo() : " nothing");
            }
        }

        /// <summary>
        /// Runs one tick of the current step, then advances when that step reports CanMoveOn. With
        /// 3 steps, leaving step 2 sets CurrentStep to 3 and Finished to true. A null Steps list
        /// counts as finished at once. Steps[CurrentStep] is indexed without a range check, so
        /// CurrentStep must be a valid index when this is called.
        /// </summary>
        internal void Update()
        {
            if (Steps == null)
            {
                Finished = true;
                return;
            }

            Steps[CurrentStep].Update(UID);

            if (Steps[CurrentStep].CanMoveOn)
            {
                CurrentStep++;
                if (CurrentStep >= Steps.Count)
                {
                    Finished = true;
                }
            }
        }

        /// <summary>
        /// Writes the header "Name:&lt;name&gt;|&lt;uid&gt;". Then, for each step, it writes the
        /// condition line and the action line, skipping whichever is null. Terminate conditions are
        /// not written.
        /// </summary>
        internal void WriteToFile(System.IO.StreamWriter file)
        {
            file.WriteLine("Name:" + Name + SEPARATE_MAIN_CHARACTER + UID);
            for (int i = 0; i < Steps.Count; i++)
            {
                if (Steps[i].condition != null)
                    file.WriteLine(Steps[i].condition.GetSaveString());

                if (Steps[i].actions != null)
                    file.WriteLine(Steps[i].actions.GetSaveString());
            }
        }

        /// <summary>
        /// True when the current step exists and either has no condition or its condition holds.
        /// False for null or empty Steps, or when CurrentStep is past the end.
        /// </summary>
        internal bool AreConditionsMet()
        {
            return Steps != null && Steps.Count > 0 && CurrentStep < Steps.Count && (Steps[CurrentStep].condition == null
                                                                                      || Steps[CurrentStep].condition.IsConditionMet());
        }

        /// <summary>
        /// Works in the opposite sense for ending. A sequence with no step left counts as
        /// terminated, while a live step ends early only when it has a terminatecondition that
        /// holds.
        /// </summary>
        internal bool AreTerminationConditionsMet()
        {
            return Steps == null || Steps.Count == 0 || CurrentStep >= Steps.Count || (Steps[CurrentStep].terminatecondition != null
                                                                                      && Steps[CurrentStep].terminatecondition.IsConditionMet());
        }

        /// <summary>
        /// Appends a new ScriptedStep, built from each of the source's steps, after any steps this
        /// sequence already holds. The list is not cleared first.
        /// </summary>
        internal void Copy(MiniScriptedSequence sequence)
        {
            foreach (ScriptedStep item in sequence.Steps)
            {
                Steps.Add(new ScriptedStep(item));
            }
        }

        /// <summary>
        /// Only the first entry of the current step's condition list is examined. It must be a
        /// gifted-character condition naming this NPC. The player must then hold the item either
        /// loose or inside a container, with the item ID cast to ItemLookup for the container
        /// search.
        /// </summary>
        internal bool IsNPCWaitingForGiftPlayerHas(ScriptSim_NPC npc)
        {
            if (CurrentStep != -1 && Steps.Count > CurrentStep && npc != null && Steps[CurrentStep].condition != null && Steps[CurrentStep].condition.Conditions != null)
            {
                ScriptedConditionCharacterGifted sgc;
                if ((sgc = Steps[CurrentStep].condition.Conditions[0] as ScriptedConditionCharacterGifted) != null && sgc.PersonID == npc.UniqueID)
                {
                    if (GameStatePlayGame.player.Inventory.ContainsItemOfID(sgc.ItemID) ||
                        GameStatePlayGame.player.Inventory.ContainsContainerWithContents((ItemLookup)sgc.ItemID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as IsNPCWaitingForGiftPlayerHas without the inventory check, so it reports a
        /// pending gift even when the player lacks the item.
        /// </summary>
        internal bool IsNPCWaitingForGift(ScriptSim_NPC npc)
        {
            if (CurrentStep != -1 && Steps.Count > CurrentStep && npc != null && Steps[CurrentStep].condition != null && Steps[CurrentStep].condition.Conditions != null)
            {
                ScriptedConditionCharacterGifted sgc;
                if ((sgc = Steps[CurrentStep].condition.Conditions[0] as ScriptedConditionCharacterGifted) != null && sgc.PersonID == npc.UniqueID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the wanted item ID only when the player holds it, otherwise -1. The npc null
        /// check happens inside IsNPCWaitingForGiftPlayerHas.
        /// </summary>
        internal int GetGiftForNPC(ScriptSim_NPC npc)
        {
            if (CurrentStep != -1 && Steps.Count > CurrentStep && Steps[CurrentStep].condition != null && Steps[CurrentStep].condition.Conditions != null)
            {
                ScriptedConditionCharacterGifted sgc;
                if ((sgc = Steps[CurrentStep].condition.Conditions[0] as ScriptedConditionCharacterGifted) != null && IsNPCWaitingForGiftPlayerHas(npc))
                {
                    return sgc.ItemID;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the required item ID whether or not the player has it. Returns -1 when the
        /// current step is not a gift request for this NPC.
        /// </summary>
        internal int GetGiftRequiredForNPC(ScriptSim_NPC npc)
        {
            if (CurrentStep != -1 && Steps.Count > CurrentStep && Steps[CurrentStep].condition != null && Steps[CurrentStep].condition.Conditions != null)
            {
                ScriptedConditionCharacterGifted sgc;
                if ((sgc = Steps[CurrentStep].condition.Conditions[0] as ScriptedConditionCharacterGifted) != null && IsNPCWaitingForGift(npc))
                {
                    return sgc.ItemID;
                }
            }
            return -1;
        }

        /// <summary>
        /// Rewinds to the first step and clears each step's ActionsDone flag so its actions can
        /// fire again. Finished is left as it was.
        /// </summary>
        internal void ResetProgress()
        {
            CurrentStep = 0;
            for (int i = 0; i < Steps.Count; i++)
            {
                Steps[i].UndoActions();
            }
        }
    }

    /// <summary>
    /// One step of a sequence: an optional condition gating an action combo, plus an optional
    /// terminatecondition read by AreTerminationConditionsMet.
    /// </summary>
    public class ScriptedStep
    {
        public ScriptedConditionCombo condition;
        public ScriptedConditionCombo terminatecondition;
        public ScriptedActionCombo actions;
        /// <summary>
        /// Set once the actions have run, so they fire at most once until UndoActions clears it.
        /// </summary>
        bool ActionsDone;

        public ScriptedStep()
        {

        }
        /// <summary>
        /// Copies the three combos through their copy constructors. ScriptedActionCombo accepts a
        /// null source and yields an empty action list.
        /// </summary>
        public ScriptedStep(ScriptedStep item)
        {
            condition = new ScriptedConditionCombo(item.condition);
            terminatecondition = new ScriptedConditionCombo(item.terminatecondition);
            actions = new ScriptedActionCombo(item.actions);
        }

        /// <summary>
        /// A step whose condition sets RecheckConditionMet never moves on, even after acting. It
        /// stays current so Update keeps testing it.
        /// </summary>
        public bool CanMoveOn
        {
            get { return ActionsDone && (condition == null || !condition.RecheckConditionMet); }
        }

        /// <summary>
        /// First pass: when the condition holds, or there is none, the actions run once. Second
        /// pass: for a rechecking step whose condition no longer holds, ActionsDone is cleared so
        /// the actions run again the next time the condition holds. IsConditionMet can be evaluated
        /// twice in one tick.
        /// </summary>
        public void Update(int uid)
        {
            if (condition == null || condition.IsConditionMet())
            {
                if (!ActionsDone)
                {
                    CarryOutActions(uid);
                    ActionsDone = true;
                }
            }

            if (condition != null && !condition.IsConditionMet() && condition.RecheckConditionMet && ActionsDone)
            {
                UndoActions();
            }
        }

        internal void UndoActions()
        {
            ActionsDone = false;
        }

        private void CarryOutActions(int uid)
        {
            if (actions != null)
            {
                actions.DoStuff(uid);
            }
        }

        internal string WaitingInfo()
        {
            if (condition != null)
                return condition.WaitingInfo();
            return "Nothing";
        }

        /// <summary>
        /// Height for an editor listing: 30 per condition plus the action combo's own height. For
        /// example, two conditions and one say-line action give 60 + 60 = 120.
        /// </summary>
        internal int GetHeight()
        {
            int h = 0;
            if (condition != null)
            {
                for (int i = 0; i < condition.Conditions.Count; i++)
                {
                    h += 30;
                }
            }
            if (actions != null)
            {
                h += actions.GetHeight();
            }
            return h;
        }
    }

    /// <summary>
    /// Ordered group of actions that a step runs together.
    /// </summary>
    [ReflectAttribute]
    public class ScriptedActionCombo
    {
        public List<ScriptedActionBase> Actions = new List<ScriptedActionBase>();
        public ScriptedActionCombo()
        {

        }

        /// <summary>
        /// Rebuilds each action from its save info through ScriptedSequenceManager.GetActionToAdd,
        /// rather than adding the source's action objects directly.
        /// </summary>
        public ScriptedActionCombo(ScriptedActionCombo actions)
        {
            if (actions != null)
                foreach (ScriptedActionBase item in actions.Actions)
                {
                    Actions.Add(ScriptedSequenceManager.GetActionToAdd(item.GetSaveInfo()));
                }
        }

        /// <summary>
        /// Runs every action in list order, passing the owning sequence's UID.
        /// </summary>
        internal void DoStuff(int uid)
        {
            for (int i = 0; i < Actions.Count; i++)
            {
                Actions[i].DoStuff(uid);
            }
        }

        /// <summary>
        /// Produces "Act:" followed by each action's save info joined by '|', with no trailing
        /// separator. Actions A and B give "Act:A|B", and an empty list gives just "Act:".
        /// </summary>
        internal string GetSaveString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Act:");
            for (int i = 0; i < Actions.Count; i++)
            {
                sb.Append(Actions[i].GetSaveInfo());
                if (i < Actions.Count - 1)
                    sb.Append(MiniScriptedSequence.SEPARATE_MAIN_CHARACTER);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Say-line actions count 60 and all others 30, so one say-line plus two other actions give
        /// 120.
        /// </summary>
        internal int GetHeight()
        {
            int h = 0;
            for (int i = 0; i < Actions.Count; i++)
            {
                if (Actions[i] is ScriptedActionCharacterSayLine)
                {
                    h += 60;
                    continue;
                }
                h += 30;
            }
            return h;
        }
    }

    /// <summary>
    /// Three item IDs, where -1 means unset.
    /// </summary>
    public class ProverbSet
    {
        public int LocationProverb1 = -1;
        public int LocationProverb2 = -1;
        public int UseProverb = -1;

        public ProverbSet()
        {
            
        }
        /// <summary>
        /// Reads split[1] to split[3] and skips split[0]. The array must have at least four
        /// entries, with a leading field before the three IDs.
        /// </summary>
        public ProverbSet(string[] split)
        {
            LocationProverb1 = UtilityFunctions.ParseInt(split[1]);
            LocationProverb2 = UtilityFunctions.ParseInt(split[2]);
            UseProverb = UtilityFunctions.ParseInt(split[3]);
        }

        /// <summary>
        /// Comma-joined, for example "5,9,-1". It leaves out the leading field that the parsing
        /// constructor skips.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1},{2}", LocationProverb1, LocationProverb2, UseProverb);
        }

        /// <summary>
        /// Each Get method returns the item's display description, or an empty string when the ID,
        /// including -1, is not in the full item lookup.
        /// </summary>
        internal string GetLocationProverb1()
        {
            if (LootManager.FullItemLookup.ContainsKey(LocationProverb1))
            {
                return LootManager.FullItemLookup[LocationProverb1].DisplayDescription;
            }
            return "";
        }

        internal string GetLocationProverb2()
        {
            if (LootManager.FullItemLookup.ContainsKey(LocationProverb2))
            {
                return LootManager.FullItemLookup[LocationProverb2].DisplayDescription;
            }
            return "";
        }

        internal string GetUseProverb()
        {
            if (LootManager.FullItemLookup.ContainsKey(UseProverb))
            {
                return LootManager.FullItemLookup[UseProverb].DisplayDescription;
            }
            return "";
        }

        /// <summary>
        /// Each Has method rejects -1 before asking the inventory.
        /// </summary>
        internal bool HasLocationProverb1()
        {
            return LocationProverb1 != -1 && GameStatePlayGame.player.Inventory.ContainsItemOfID(LocationProverb1);
        }
        internal bool HasLocationProverb2()
        {
            return LocationProverb2 != -1 && GameStatePlayGame.player.Inventory.ContainsItemOfID(LocationProverb2);
        }
        internal bool HasUseProverb()
        {
            return UseProverb != -1 && GameStatePlayGame.player.Inventory.ContainsItemOfID(UseProverb);
        }
    }


    /// <summary>
    /// Decorative ring around a fixed centre. Update does nothing, so all motion comes from game
    /// time inside Draw.
    /// </summary>
    public class MinigameCircle
    {
        private int Radius = 50;
        private Vector2 Centre;

        public MinigameCircle(int x, int y)
        {
            Centre = new Vector2(x, y);
        }

        public void Update()
        {

        }

        /// <summary>
        /// Draws 21 spokes, since i runs from 0 to 20 inclusive, spaced sectionSize = 360 / 20 = 18
        /// apart, with four sprites each. buttonSize is reset to 14 per spoke and decremented
        /// first, so the sprites are 13, 12, 11 and 10 wide. The radius offset is j * size / 2, for
        /// example 2 * 11 / 2 = 11 at j = 2. The breathing factor swings between 0.85 and 1.15, and
        /// each outer sprite fades by 0.1 more. A faint blue sprite sits half a section further
        /// round at the same radius.
        /// </summary>
        public void Draw(BaseGame game)
        {
            int buttonPartitions = 20;
            int sectionSize = 360 / buttonPartitions;
            int buttonSize = 16;
            Sprite sprite = BaseGame.allSprites.GetExpandedSprite(26897);
            float breathingValue = 1f + ((float)Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds) * 0.15f);
            for (int i = 0; i <= buttonPartitions; i++)
            {
                buttonSize = 14;
                for (int j = 0; j < 4; j++)
                {
                    buttonSize--;
                    Vector2 circlePosition = VectorMath.GetPositionOnCircle(this.Centre, sectionSize * i, this.Radius + ((j * buttonSize) / 2));
                    Color clr = Vector2.Distance(circlePosition, BaseGame.MouseRelativePosition.Center.ToVector2()) < 15f ? Color.White : Color.White;
                    game.DrawSprite(sprite, new Rectangle((int)circlePosition.X - (buttonSize / 2), (int)circlePosition.Y - (buttonSize / 2), buttonSize, buttonSize), clr * (breathingValue - (j * 0.1f)));

                    if (j < 4)
                    {
                        circlePosition = VectorMath.GetPositionOnCircle(this.Centre, (sectionSize * i) + (sectionSize / 2), this.Radius + ((j * buttonSize) / 2));
                        clr = Color.Blue * 0.15f;
                        game.DrawSprite(sprite, new Rectangle((int)circlePosition.X - (buttonSize / 2), (int)circlePosition.Y - (buttonSize / 2), buttonSize, buttonSize), clr);
                    }
                }
            }
        }
    }
}
