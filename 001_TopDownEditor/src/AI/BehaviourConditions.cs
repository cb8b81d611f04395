/*
 * Holds the behaviour-tree condition leaves. Each one tests a single piece of game or tree state
 * and maps the result to Success or Failure. Each class pairs a constructor with a nested
 * BehaviourData subclass. The constructor passes the class's own BehaviourType tag and its data to
 * the Behaviour base, and keeps a typed reference in Data. BehaviourData carries the fields set in
 * the editor. Run reads global game state through GameStatePlayGame, SimManager and
 * AnnualCompetitionManager, or reads tree variables addressed by a name plus a shared flag through
 * TreeVariableManager. Every Run shown here returns only Success or Failure, never any other
 * status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Succeeds when GameStatePlayGame reports the grandmaster rep goal at the configured
    /// RepGoalLevel as complete, and fails otherwise.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsGrandmasterRepGoalComplete : Behaviour, IConditional
    {
        /// <summary>
        /// Typed view of the same object the base receives as BaseBehaviourData, so Run can read
        /// the condition's fields without casting.
        /// </summary>
        public IsGrandmasterRepGoalComplete.BehaviourData Data;

        /// <summary>
        /// The BehaviourType passed here must match the one the nested BehaviourData passes to its
        /// own base, since both tag the same condition.
        /// </summary>
        public IsGrandmasterRepGoalComplete(BehaviourTree tree, IsGrandmasterRepGoalComplete.BehaviourData data)
          : base(tree, BehaviourType.IsGrandmasterRepGoalComplete, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            return GameStatePlayGame.IsGrandmasterRepGoalComplete(this.Data.RepGoalLevel) ? BehaviourStatus.Success : BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The rep goal level to check.")]
            public int RepGoalLevel;

            public BehaviourData()
              : base(BehaviourType.IsGrandmasterRepGoalComplete)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds only while the tree's own sim is on screen, the player's lantern is on, and the
    /// lantern is focused on the sim's centre point.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsInLanternLight : Behaviour, IConditional
    {
        public IsInLanternLight.BehaviourData Data;

        public IsInLanternLight(BehaviourTree tree, IsInLanternLight.BehaviourData data)
          : base(tree, BehaviourType.IsInLanternLight, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The && chain stops at the first false test, so the lantern queries run only for sims
            // that are on screen. The point tested is the Center of the sim's Location rectangle,
            // converted from a Point to a Vector2.
            return this.Tree.Sim.IsOnScreen() && GameStatePlayGame.player.HasLanternOn() && GameStatePlayGame.player.IsLanternFocusedAtPoint(this.Tree.Sim.moveComp.Location.Center.ToVector2(), true) ? BehaviourStatus.Success : BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData()
              : base(BehaviourType.IsInLanternLight)
            {
            }
        }
    }

    /// <summary>
    /// Gathers NPCs chosen by Mode and keeps those within Distance of the tree's own sim.
    /// Optionally appends the matches to a list variable, and succeeds if at least one matched.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsNPCWithinDistance : Behaviour, IConditional
    {
        public IsNPCWithinDistance.BehaviourData Data;

        public IsNPCWithinDistance(BehaviourTree tree, IsNPCWithinDistance.BehaviourData data)
          : base(tree, BehaviourType.IsNPCWithinDistance, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Both working lists come from a shared pool. Each is cleared right after renting, so
            // the search starts empty whatever the pooled list held.
            List<ScriptSim_NPC> candidates = GlobalObjectPool<List<ScriptSim_NPC>>.Rent();
            candidates.Clear();
            List<ScriptSim_NPC> matches = GlobalObjectPool<List<ScriptSim_NPC>>.Rent();
            matches.Clear();
            bool anyFound;
            // Mode picks which sim collections feed the candidates. The two specific modes keep
            // only NPCs whose UniqueID equals SimID; the Any modes keep every ScriptSim_NPC. A
            // Mode value not listed leaves candidates empty, so Run fails.
            switch (this.Data.Mode)
            {
                case IsNPCWithinDistance.Mode.SpecificTempNPC:
                    foreach (ScriptSimBase temporarySim in SimManager.TemporarySims)
                    {
                        if (temporarySim is ScriptSim_NPC scriptSimNpc && scriptSimNpc.UniqueID == this.Data.SimID)
                            candidates.Add(scriptSimNpc);
                    }
                    break;
                case IsNPCWithinDistance.Mode.SpecificPermanentNPC:
                    foreach (ScriptSimBase permanentSim in SimManager.PermanentSims)
                    {
                        if (permanentSim is ScriptSim_NPC scriptSimNpc && scriptSimNpc.UniqueID == this.Data.SimID)
                            candidates.Add(scriptSimNpc);
                    }
                    break;
                // AnyNPC scans permanent sims before temporary ones, so matches appear in the list
                // variable in that order.
                case IsNPCWithinDistance.Mode.AnyNPC:
                    foreach (ScriptSimBase permanentSim in SimManager.PermanentSims)
                    {
                        if (permanentSim is ScriptSim_NPC scriptSimNpc2)
                            candidates.Add(scriptSimNpc2);
                    }
                    foreach (ScriptSimBase temporarySim in SimManager.TemporarySims)
                    {
                        if (temporarySim is ScriptSim_NPC scriptSimNpc2)
                            candidates.Add(scriptSimNpc2);
                    }
                    break;
                case IsNPCWithinDistance.Mode.AnyPermanentNPC:
                    foreach (ScriptSimBase permanentSim in SimManager.PermanentSims)
                    {
                        if (permanentSim is ScriptSim_NPC scriptSimNpc2)
                            candidates.Add(scriptSimNpc2);
                    }
                    break;
                case IsNPCWithinDistance.Mode.AnyTempNPC:
                    foreach (ScriptSimBase temporarySim in SimManager.TemporarySims)
                    {
                        if (temporarySim is ScriptSim_NPC scriptSimNpc2)
                            candidates.Add(scriptSimNpc2);
                    }
                    break;
            }
            // Skips the tree's own sim and keeps NPCs whose centre-to-centre distance is at most
            // Distance, inclusive. Example: own centre (0,0), NPC centre (30,40) gives distance
            // 50, which matches for Distance 50 but not for 49.9.
            foreach (ScriptSim_NPC scriptSimNpc in candidates)
            {
                if (scriptSimNpc != this.Tree.Sim && (double) Vector2.Distance(scriptSimNpc.moveComp.Location.Center.ToVector2(), this.Tree.Sim.moveComp.Location.Center.ToVector2()) <= (double) this.Data.Distance)
                    matches.Add(scriptSimNpc);
            }
            // The list variable is written only when something matched and ListVariableName is not
            // blank. AddRange appends, so entries already in the list stay and the new NPCs follow
            // them.
            if (matches.Count > 0 && !string.IsNullOrWhiteSpace(this.Data.ListVariableName))
            {
                List<object> variable = TreeVariableManager.GetVariable<List<object>>(this.Tree, this.Data.ListVariableName, this.Data.ListSharedVariable, false, false);
                variable.AddRange((IEnumerable<object>) matches);
            }
            // The result is read before the lists go back to the pool, because after Return
            // another user may clear or refill them.
            anyFound = matches.Count > 0;
            // There is no early return between renting and here, so both pooled lists are returned
            // on every path.
            GlobalObjectPool.Return<List<ScriptSim_NPC>>(candidates);
            GlobalObjectPool.Return<List<ScriptSim_NPC>>(matches);
            return !anyFound ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public enum Mode
        {
            AnyNPC, // 0x00000000
            AnyTempNPC, // 0x00000001
            AnyPermanentNPC, // 0x00000002
            SpecificTempNPC, // 0x00000003
            SpecificPermanentNPC, // 0x00000004
        }

        public class BehaviourData : BaseBehaviourData
        {
            /// <summary>
            /// Compared against the distance between Location centres, in the same units as those
            /// positions.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public IsNPCWithinDistance.Mode Mode;
            [EditorTooltip("MISSING.")]
            public float Distance;
            /// <summary>
            /// Read only by the SpecificTempNPC and SpecificPermanentNPC modes; the Any modes
            /// ignore it.
            /// </summary>
            [EditorTooltip("MISSING.")]
            [NPC]
            public int SimID;
            /// <summary>
            /// Leaving this empty or whitespace turns off writing matches to a variable; the
            /// condition result is unchanged.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public string ListVariableName;
            /// <summary>
            /// Passed with ListVariableName to pick between the tree's own variable and a shared
            /// one of the same name.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public bool ListSharedVariable;

            public BehaviourData()
              : base(BehaviourType.IsNPCWithinDistance)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the player is on the configured level and their collision box overlaps
    /// TriggerArea.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsPlayerInTrigger : Behaviour, IConditional
    {
        public IsPlayerInTrigger.BehaviourData Data;

        public IsPlayerInTrigger(BehaviourTree tree, IsPlayerInTrigger.BehaviourData data)
          : base(tree, BehaviourType.IsPlayerInTrigger, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The map check comes first, so the rectangle test runs only on the right level. XNA
            // Rectangle.Intersects uses strict comparisons, so a box that only touches an edge of
            // TriggerArea does not count.
            return GameStatePlayGame.GetCurrentMapID() == (int) this.Data.LevelID && GameStatePlayGame.player.MovementComp.ActualCollision.Intersects(this.Data.TriggerArea) ? BehaviourStatus.Success : BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            /// <summary>
            /// Cast to int and compared with GetCurrentMapID.
            /// </summary>
            public LevelLookup LevelID;
            /// <summary>
            /// Given in the same coordinate space as the player's ActualCollision rectangle.
            /// </summary>
            public Rectangle TriggerArea;

            public BehaviourData()
              : base(BehaviourType.IsPlayerInTrigger)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the permanent sim with SimID has no chat lines left, judged by its saved
    /// simChatData.HasNoLines.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsSimWithoutLines : Behaviour, IConditional
    {
        public IsSimWithoutLines.BehaviourData Data;

        public IsSimWithoutLines(BehaviourTree tree, IsSimWithoutLines.BehaviourData data)
          : base(tree, BehaviourType.IsSimWithoutLines, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The sim is looked up directly in PermanentSimLookup, so SimID must name a permanent
            // sim.
            return !SimManager.PermanentSimLookup[this.Data.SimID].saveData.simChatData.HasNoLines() ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            [NPC]
            public int SimID;

            public BehaviourData()
              : base(BehaviourType.IsSimWithoutLines)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the player's task manager reports at least one active task of taskType.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsTaskActive : Behaviour, IConditional
    {
        public IsTaskActive.BehaviourData Data;

        public IsTaskActive(BehaviourTree tree, IsTaskActive.BehaviourData data)
          : base(tree, BehaviourType.IsTaskActive, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // A count of zero or less fails, and any positive count succeeds.
            return GameStatePlayGame.player.ptm.GetActiveTasksOfType(this.Data.taskType) <= 0 ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Which task type to check?")]
            public TaskType taskType;

            public BehaviourData()
              : base(BehaviourType.IsTaskActive)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds once the Stopwatch stored in the named tree variable has run for at least Seconds.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsTimerElapsed : Behaviour, IConditional
    {
        public IsTimerElapsed.BehaviourData Data;

        public IsTimerElapsed(BehaviourTree tree, IsTimerElapsed.BehaviourData data)
          : base(tree, BehaviourType.IsTimerElapsed, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // A missing variable means no timer was started, so the condition fails rather than
            // creating one.
            if (!TreeVariableManager.HasVariable(this.Tree, this.Data.VariableName, this.Data.SharedVariable))
                return BehaviourStatus.Failure;
            Stopwatch variable = TreeVariableManager.GetVariable<Stopwatch>(this.Tree, this.Data.VariableName, this.Data.SharedVariable, false, false);
            // The comparison is inclusive. With Seconds 2.5, an elapsed time of 2.4 s fails and
            // 2.5 s succeeds. A stopped Stopwatch keeps its last Elapsed value, so its result no
            // longer changes.
            return variable.Elapsed.TotalSeconds < this.Data.Seconds ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;
            [EditorTooltip("MISSING.")]
            public bool SharedVariable;
            [EditorTooltip("MISSING.")]
            public float Seconds;

            public BehaviourData()
              : base(BehaviourType.IsTimerElapsed)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the named list variable is empty or does not exist at all.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class ListIsEmpty : Behaviour, IConditional
    {
        public ListIsEmpty.BehaviourData Data;

        public ListIsEmpty(BehaviourTree tree, ListIsEmpty.BehaviourData data)
          : base(tree, BehaviourType.ListIsEmpty, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // A missing variable counts as empty and succeeds, the opposite of IsTimerElapsed's
            // handling of a missing variable.
            if (!TreeVariableManager.HasVariable(this.Tree, this.Data.VariableName, this.Data.SharedVariable))
                return BehaviourStatus.Success;
            return !TreeVariableManager.ListEmpty(this.Tree, this.Data.VariableName, this.Data.SharedVariable) ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;
            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData()
              : base(BehaviourType.ListIsEmpty)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the player's event controller holds a CUTSCENE_FINISHED event for the
    /// configured cutscene, or for any cutscene when CutsceneID is InvalidCutscene.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class CutsceneJustFinished : Behaviour, IConditional
    {
        public CutsceneJustFinished.BehaviourData Data;

        public CutsceneJustFinished(BehaviourTree tree, CutsceneJustFinished.BehaviourData data)
          : base(tree, BehaviourType.CutsceneJustFinished, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // ContainsEvent returns the id stored with the event, or -1 when no such event is
            // present.
            int finishedCutsceneId = GameStatePlayGame.player.eventsController.ContainsEvent(EventType.CUTSCENE_FINISHED);
            // && binds tighter than ||, so this fails when there is no event, or when the ids
            // differ and no wildcard is set. Example: finished id 5 with CutsceneID 7 fails, with
            // 5 succeeds, and with InvalidCutscene succeeds.
            return finishedCutsceneId == -1 || finishedCutsceneId != (int) this.Data.CutsceneID && this.Data.CutsceneID != CutsceneID.InvalidCutscene ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public CutsceneID CutsceneID;

            public BehaviourData()
              : base(BehaviourType.CutsceneJustFinished)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when an event of EventType is present and its object id equals ObjectID, or for any
    /// object when ObjectID is -1.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class DetectedEvent : Behaviour, IConditional
    {
        public DetectedEvent.BehaviourData Data;

        public DetectedEvent(BehaviourTree tree, DetectedEvent.BehaviourData data)
          : base(tree, BehaviourType.DetectedEvent, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            int eventObjectId = GameStatePlayGame.player.eventsController.ContainsEvent(this.Data.EventType);
            // Same precedence as CutsceneJustFinished: -1 from ContainsEvent means no event and
            // fails. A stored id of 12 succeeds for ObjectID 12 or -1 and fails for 13.
            return eventObjectId == -1 || eventObjectId != this.Data.ObjectID && this.Data.ObjectID != -1 ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public int ObjectID;
            [EditorTooltip("MISSING.")]
            public EventType EventType;

            public BehaviourData()
              : base(BehaviourType.DetectedEvent)
            {
            }
        }
    }

    /// <summary>
    /// Reads a ScriptSim_Animal from the named variable and succeeds when its animalType equals
    /// AnimalType.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("Check if a variable holds an animal of a certain type.")]
    public class IsAnimalType : Behaviour, IConditional
    {
        public IsAnimalType.BehaviourData Data;

        public IsAnimalType(BehaviourTree tree, IsAnimalType.BehaviourData data)
          : base(tree, BehaviourType.IsAnimalType, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            ScriptSim_Animal variable = TreeVariableManager.GetVariable<ScriptSim_Animal>(this.Tree, this.Data.VariableName, this.Data.SharedVariable, true, true);
            // A null result, such as an unset variable, fails instead of being dereferenced.
            if (variable == null)
                return BehaviourStatus.Failure;
            return variable.animalType != this.Data.AnimalType ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The variable to get the animal from.")]
            public string VariableName;
            [EditorTooltip("A shared variable can be accessed in all AI and event trees.")]
            public bool SharedVariable;
            [EditorTooltip("The animal type you want to check for.")]
            public AnimalType AnimalType;

            public BehaviourData()
              : base(BehaviourType.IsAnimalType)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the competition of the configured type reports IsActive.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsAnnualCompetitionActive : Behaviour, IConditional
    {
        public IsAnnualCompetitionActive.BehaviourData Data;

        public IsAnnualCompetitionActive(BehaviourTree tree, IsAnnualCompetitionActive.BehaviourData data)
          : base(tree, BehaviourType.IsAnnualCompetitionActive, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            return AnnualCompetitionManager.GetCompetition(this.Data.Competition).IsActive ? BehaviourStatus.Success : BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Which competition to check?")]
            public AnnualCompetitionType Competition;

            public BehaviourData()
              : base(BehaviourType.IsAnnualCompetitionActive)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the competition exists and its IsCompleteValid flag is set.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsCompetitionCompleteValid : Behaviour, IConditional
    {
        public IsCompetitionCompleteValid.BehaviourData Data;

        public IsCompetitionCompleteValid(BehaviourTree tree, IsCompetitionCompleteValid.BehaviourData data)
          : base(tree, BehaviourType.IsCompetitionCompleteValid, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            AnnualCompetition competition = AnnualCompetitionManager.GetCompetition(this.Data.Competition);
            // A null competition short-circuits to Failure before IsCompleteValid is read.
            return competition != null && competition.IsCompleteValid ? BehaviourStatus.Success : BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Which competition to check?")]
            public AnnualCompetitionType Competition;

            public BehaviourData()
              : base(BehaviourType.IsCompetitionCompleteValid)
            {
            }
        }
    }

    /// <summary>
    /// Defers entirely to AnnualCompetitionManager's check of whether the player's entry for
    /// Competition is complete.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsCompetitionPlayerEntryComplete : Behaviour, IConditional
    {
        public IsCompetitionPlayerEntryComplete.BehaviourData Data;

        public IsCompetitionPlayerEntryComplete(BehaviourTree tree, IsCompetitionPlayerEntryComplete.BehaviourData data)
          : base(tree, BehaviourType.IsCompetitionPlayerEntryComplete, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            return !AnnualCompetitionManager.IsCompetitionPlayerEntryComplete(this.Data.Competition) ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Which competition to check?")]
            public AnnualCompetitionType Competition;

            public BehaviourData()
              : base(BehaviourType.IsCompetitionPlayerEntryComplete)
            {
            }
        }
    }

    /// <summary>
    /// Has no Data field because it needs no settings. It reads the "IsFollowing" entry straight
    /// from the tree's own state variables, not through TreeVariableManager.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsFollowingPlayer : Behaviour, IConditional
    {
        public IsFollowingPlayer(BehaviourTree tree, IsFollowingPlayer.BehaviourData data)
          : base(tree, BehaviourType.IsFollowingPlayer, (BaseBehaviourData) data)
        {
        }

        public override BehaviourStatus Run()
        {
            object followingValue;
            // An absent key means following was never set, which fails.
            if (!this.Tree.State.Variables.TryGetValue("IsFollowing", out followingValue))
                return BehaviourStatus.Failure;
            // The stored value is unboxed as bool, so whatever writes "IsFollowing" must store a
            // bool.
            return !(bool) followingValue ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData()
              : base(BehaviourType.IsFollowingPlayer)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the saved offering data reports Effect from Goddess as active.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsGoddessOfferingActive : Behaviour, IConditional
    {
        public IsGoddessOfferingActive.BehaviourData Data;

        public IsGoddessOfferingActive(BehaviourTree tree, IsGoddessOfferingActive.BehaviourData data)
          : base(tree, BehaviourType.IsGoddessOfferingActive, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            return !GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(this.Data.Goddess, this.Data.Effect) ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Which goddess does the effect come from?")]
            public Goddess Goddess;
            [EditorTooltip("Which effect to check for.")]
            public GoddessOffering.GoddessEffect Effect;

            public BehaviourData()
              : base(BehaviourType.IsGoddessOfferingActive)
            {
            }
        }
    }

    /// <summary>
    /// Reads a ScriptSim_Animal from the named variable and succeeds when the player's save data
    /// holds an animal with the same UniqueID.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsAnimalOwnedByPlayer : Behaviour, IConditional
    {
        public IsAnimalOwnedByPlayer.BehaviourData Data;

        public IsAnimalOwnedByPlayer(BehaviourTree tree, IsAnimalOwnedByPlayer.BehaviourData data)
          : base(tree, BehaviourType.IsAnimalOwnedByPlayer, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // GetOrAddVariable is used here, not GetVariable, so the lookup goes through the
            // get-or-add path of TreeVariableManager.
            ScriptSim_Animal orAddVariable = TreeVariableManager.GetOrAddVariable<ScriptSim_Animal>(this.Tree, this.Data.VariableName, this.Data.SharedVariable);
            return GameStatePlayGame.saveData.PlayerData.GetAnimal(orAddVariable.UniqueID) == null ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;
            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData()
              : base(BehaviourType.IsAnimalOwnedByPlayer)
            {
            }
        }
    }

    /// <summary>
    /// Compares the star rating of the PickupableObject in the named variable with StarRating using
    /// CompareType.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsPickupableObjectRating : Behaviour, IConditional
    {
        public IsPickupableObjectRating.BehaviourData Data;

        public IsPickupableObjectRating(BehaviourTree tree, IsPickupableObjectRating.BehaviourData data)
          : base(tree, BehaviourType.IsPickupableObjectRating, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            PickupableObject orAddVariable = TreeVariableManager.GetOrAddVariable<PickupableObject>(this.Tree, this.Data.VariableName, this.Data.SharedVariable);
            // The object's rating is the first value and the configured StarRating the second, so
            // the comparison reads as "object rating CompareType StarRating".
            return !TreeUtility.Compare(this.Data.CompareType, orAddVariable.StarRating, this.Data.StarRating) ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;
            [EditorTooltip("MISSING.")]
            public bool SharedVariable;
            [EditorTooltip("MISSING.")]
            public int StarRating;
            [EditorTooltip("MISSING.")]
            public CompareVariableType CompareType;

            public BehaviourData()
              : base(BehaviourType.IsPickupableObjectRating)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the PickupableObject in the named variable resolves to the configured ItemType
    /// through GetItemLookup.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsPickupableObjectType : Behaviour, IConditional
    {
        public IsPickupableObjectType.BehaviourData Data;

        public IsPickupableObjectType(BehaviourTree tree, IsPickupableObjectType.BehaviourData data)
          : base(tree, BehaviourType.IsPickupableObjectType, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            return TreeVariableManager.GetOrAddVariable<PickupableObject>(this.Tree, this.Data.VariableName, this.Data.SharedVariable).GetItemLookup() != this.Data.ItemType ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;
            [EditorTooltip("MISSING.")]
            public bool SharedVariable;
            [EditorTooltip("MISSING.")]
            public ItemLookup ItemType;

            public BehaviourData()
              : base(BehaviourType.IsPickupableObjectType)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds only when the sim's move component is neither waiting on a route nor holding a
    /// route to its destination.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsRouteFailed : Behaviour, IConditional
    {
        public IsRouteFailed.BehaviourData Data;

        public IsRouteFailed(BehaviourTree tree, IsRouteFailed.BehaviourData data)
          : base(tree, BehaviourType.IsRouteFailed, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // A route request still pending counts as not failed, so a tree polling this does not
            // react before pathing finishes.
            return this.Tree.Sim.moveComp.WaitingOnRoute || this.Tree.Sim.moveComp.HasRouteToDestination ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData()
              : base(BehaviourType.IsRouteFailed)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the permanent sim SimID has the chat line LineID available in its saved chat
    /// data.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsSimThingToSay : Behaviour, IConditional
    {
        public IsSimThingToSay.BehaviourData Data;

        public IsSimThingToSay(BehaviourTree tree, IsSimThingToSay.BehaviourData data)
          : base(tree, BehaviourType.IsSimThingToSay, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            return !SimManager.PermanentSimLookup[this.Data.SimID].saveData.simChatData.HasLine(this.Data.LineID) ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            [NPC]
            public int SimID;
            [EditorTooltip("MISSING.")]
            public string LineID;

            public BehaviourData()
              : base(BehaviourType.IsSimThingToSay)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the loaded map equals LevelID, or when CheckCurrentSim is set and it equals
    /// the tree's sim's own level.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsCurrentLevel : Behaviour, IConditional
    {
        public IsCurrentLevel.BehaviourData Data;

        public IsCurrentLevel(BehaviourTree tree, IsCurrentLevel.BehaviourData data)
          : base(tree, BehaviourType.IsCurrentLevel, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            int levelId = this.Data.LevelID;
            // With CheckCurrentSim set, LevelID is ignored and the test becomes whether the tree's
            // sim is on the map currently loaded.
            if (this.Data.CheckCurrentSim)
                levelId = this.Tree.Sim.CurrentLevel;
            return GameStatePlayGame.GetCurrentMapID() != levelId ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Check if the current level is this one.")]
            [Level]
            public int LevelID;
            [EditorTooltip("Check if the current sim is in the current level.")]
            public bool CheckCurrentSim;

            public BehaviourData()
              : base(BehaviourType.IsCurrentLevel)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the player reports being in the configured PlayerMode.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsPlayerMode : Behaviour, IConditional
    {
        public IsPlayerMode.BehaviourData Data;

        public IsPlayerMode(BehaviourTree tree, IsPlayerMode.BehaviourData data)
          : base(tree, BehaviourType.IsPlayerMode, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            return !GameStatePlayGame.player.IsPlayerMode(this.Data.PlayerMode) ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public PlayerMode PlayerMode;

            public BehaviourData()
              : base(BehaviourType.IsPlayerMode)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when the saved player data records that sandbox play has been entered.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("Check if the prologue is finished.")]
    public class IsSandbox : Behaviour, IConditional
    {
        public IsSandbox.BehaviourData Data;

        public IsSandbox(BehaviourTree tree, IsSandbox.BehaviourData data)
          : base(tree, BehaviourType.IsSandbox, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            return !GameStatePlayGame.saveData.PlayerData.EnteredSandbox ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData()
              : base(BehaviourType.IsSandbox)
            {
            }
        }
    }

    /// <summary>
    /// Succeeds when permanent sim SimID exists and the comparison between Rating and its current
    /// opinion rating holds.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsSimFriendshipRating : Behaviour, IConditional
    {
        public IsSimFriendshipRating.BehaviourData Data;

        public IsSimFriendshipRating(BehaviourTree tree, IsSimFriendshipRating.BehaviourData data)
          : base(tree, BehaviourType.IsSimFriendshipRating, (BaseBehaviourData) data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The ContainsKey test comes first, so an unknown SimID fails before the lookup. The
            // configured Rating is passed before the sim's CurrentRating, and both enums are
            // compared as ints, so the operator in Comparison applies in that order.
            return !SimManager.PermanentSimLookup.ContainsKey(this.Data.SimID) || !TriggerConditionBase.ComparisonCheck(this.Data.Comparison, (int) this.Data.Rating, (int) SimManager.PermanentSimLookup[this.Data.SimID].Opinion.CurrentRating) ? BehaviourStatus.Failure : BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            [NPC]
            public int SimID;
            [EditorTooltip("MISSING.")]
            public ValueComparison Comparison;
            [EditorTooltip("MISSING.")]
            public FriendshipRating Rating;

            public BehaviourData()
              : base(BehaviourType.IsSimFriendshipRating)
            {
            }
        }
    }
}
