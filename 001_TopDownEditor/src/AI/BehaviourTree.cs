/*
 * Runs one behaviour tree for a sim. It holds the root, the active behaviours, the event
 * listeners, the functions, and a variable state seeded with the sim. Behaviours queue their
 * additions and removals, and Update applies both queues after iterating the active list, once
 * every BaseUpdateCooldown seconds. Update also services cancel and reset requests, dispatches
 * queued events to listeners, and restarts from the root when nothing is active or pending. Debug
 * flags let a paused tree advance one pass per step.
 */
namespace TopDownEditor.AI
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Microsoft.Xna.Framework;

    public class BehaviourTree
    {
        public BehaviourTreeData BaseData;
        public ScriptSimBase Sim;
        public Behaviour Root;
        public BehaviourTreeState State = new BehaviourTreeState();
        public List<Behaviour> ActiveBehaviours = new List<Behaviour>();
        public List<EventListener> EventListeners = new List<EventListener>();
        public List<Function> Functions = new List<Function>();
        /// <summary>
        /// These queues exist because Start and Stop are called from inside Update's loop, and
        /// changing ActiveBehaviours during that foreach would throw.
        /// </summary>
        public Queue<Behaviour> AddActiveQueue = new Queue<Behaviour>();
        public Queue<Behaviour> RemoveActiveQueue = new Queue<Behaviour>();
        public string SpecialDialogueKey;
        /// <summary>
        /// Seconds left until the next tick, reloaded from BaseUpdateCooldown. With a base of 0 the
        /// tree ticks every frame.
        /// </summary>
        public float UpdateCooldown;
        public float BaseUpdateCooldown;
        public Behaviour LastBehaviour;
        public Behaviour LastResetBehaviour; // Used for debug when resetting i.e. showing last active until reset.
        public Behaviour ShowActiveBehaviour;
        public bool IsDebugging;
        public bool IsDebuggingPaused;
        public bool IsDebuggingWaitingNextStep;
        public bool WasReset;
        /// <summary>
        /// Set by behaviours during a tick and serviced after the active loop, so the list is never
        /// cleared mid-iteration.
        /// </summary>
        public bool PendingReset;
        /// <summary>
        /// A behaviour whose Next should survive. After the loop, every other active or queued
        /// behaviour is reset and dropped.
        /// </summary>
        public Behaviour PendingCancelParallel;

		public BehaviourTree(
            BehaviourTreeData baseData,
            ScriptSimBase sim)
        {
            BaseData = baseData;
            Sim = sim;

            // Exposes the owning sim to tree variables under the key Sim.
            this.State.Variables["Sim"] = Sim;
        }

        public void AddRoot(Behaviour root)
        {
            Root = root;
        }

        public void AddActive(Behaviour behaviour)
        {
            AddActiveQueue.Enqueue(behaviour);
        }

        public void RemoveActive(Behaviour behaviour)
        {
            RemoveActiveQueue.Enqueue(behaviour);
        }

        public void Start()
        {
            Reset();
        }

        [Conditional("DEBUG")]
        public void StartDebugging()
        {
            IsDebugging = true;
            IsDebuggingPaused = true;
            IsDebuggingWaitingNextStep = true;
        }

        [Conditional("DEBUG")]
        public void StopDebugging()
        {
            IsDebugging = false;
            IsDebuggingPaused = false;
            IsDebuggingWaitingNextStep = false;
        }

        /// <summary>
        /// Clears the wait so the next tick updates every active behaviour. The wait is set again
        /// only when a behaviour is activated or the tree resets while paused.
        /// </summary>
        [Conditional("DEBUG")]
        public void DebuggingStepForward()
        {
            if (!IsDebugging ||
                !IsDebuggingPaused ||
                !IsDebuggingWaitingNextStep)
            {
                return;
            }

            IsDebuggingWaitingNextStep = false;
        }

        [Conditional("DEBUG")]
        public void ToggleDebuggingPaused()
        {
            if (!IsDebugging)
            {
                return;
            }

            IsDebuggingPaused = !IsDebuggingPaused;
            // Pausing also waits for a step; unpausing clears the wait so updates resume.
            IsDebuggingWaitingNextStep = IsDebuggingPaused;
        }

        public void Update()
        {
            // Restarts from the root once nothing is active or queued, keeping the last updated
            // behaviour for display. While paused, the display jumps to the root and waits for a
            // step.
            void CheckTreeReset()
            {
                if (ActiveBehaviours.Count == 0 && AddActiveQueue.Count == 0)
                {
                    LastResetBehaviour = LastBehaviour;
                    ShowActiveBehaviour = LastResetBehaviour;
                    Reset();

                    if (IsDebugging && IsDebuggingPaused)
                    {
                        ShowActiveBehaviour = Root;
                        IsDebuggingWaitingNextStep = true;
                    }
                }
            }

            // Counts frame seconds from the global game time. For example, a base of 0.5 at 60
            // frames per second ticks about every 30 frames.
            var delta = (float)GameStatePlayGame.GameTime.ElapsedGameTime.TotalSeconds;

            UpdateCooldown -= delta;

            if (UpdateCooldown <= 0.0f)
            {
                UpdateCooldown = BaseUpdateCooldown;

                foreach (var behaviour in ActiveBehaviours)
                {
                    if (ShowActiveBehaviour == null)
                        ShowActiveBehaviour = behaviour;

                    if (
                        !IsDebugging ||
                        !IsDebuggingPaused ||
                        !IsDebuggingWaitingNextStep
                    )
                    {
                        // Update may call Start or Stop, but these only enqueue changes, so the
                        // list being enumerated stays intact.
                        var status = behaviour.Update();

                        LastBehaviour = behaviour;

                        if (status == BehaviourStatus.InProgress)
                        {
                            ShowActiveBehaviour = behaviour;
                        }

                        // A cancel request ends the pass early, and behaviours after this one are
                        // not updated this tick.
                        if (PendingCancelParallel != null)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Skip updating when debugging
                    }
                }

                if (PendingCancelParallel != null)
                {
                    // Only the cancelling behaviour's Next, if it is already queued, survives. It
                    // is excluded from reset and re-queued after ClearBehaviours empties the
                    // queue.
                    Behaviour keep = null;
                    foreach (var behaviour in this.AddActiveQueue)
                    {
                        if (behaviour == PendingCancelParallel.Next)
                        {
                            keep = behaviour;
                            break;
                        }
                    }

                    this.ClearBehaviours(keep);

                    if (keep != null)
                    {
                        this.AddActiveQueue.Enqueue(keep);
                    }

                    this.PendingCancelParallel = null;
                }

                // Runs after cancel handling, so a reset requested in the same tick restarts from
                // the root and discards the kept behaviour.
                if (PendingReset)
                {
                    PendingReset = false;
                    Reset();
                }

                if (this is ScriptedEventTree eventTree)
                {
                    if (eventTree.PendingEventStepReset)
                    {
                        eventTree.ResetEventStep();
                        eventTree.PendingEventStepReset = false;
                    }
                }

                // When no listener takes an event, the tree may reset at once. For a
                // ScriptedEventTree this is the only place CheckTreeReset runs, because the call
                // at the end skips that type.
                if (State.Events.Count > 0)
                {
                    var processedEvent = CheckEventListeners();

                    if (processedEvent == false)
                    {
                        CheckTreeReset();
                    }
                }

                // Adds are applied before removes, so a behaviour in both queues ends up inactive.
                // Contains skips duplicates.
                while (AddActiveQueue.Count > 0)
                {
                    var behaviour = AddActiveQueue.Dequeue();

                    if (!ActiveBehaviours.Contains(behaviour))
                    {
                        ActiveBehaviours.Add(behaviour);

                        // While paused, each newly activated behaviour becomes the shown one and
                        // waits for a step.
                        if (IsDebugging && IsDebuggingPaused)
                        {
                            ShowActiveBehaviour = behaviour;
                            IsDebuggingWaitingNextStep = true;
                        }
                    }
                }

                while (RemoveActiveQueue.Count > 0)
                {
                    var behaviour = RemoveActiveQueue.Dequeue();

                    ActiveBehaviours.Remove(behaviour);
                }

                if (!(this is ScriptedEventTree))
                {
                    CheckTreeReset();
                }
            }
        }

        /// <summary>
        /// Starts at most one listener: the first in EventListeners order whose type and data match
        /// a queued event. That event is removed and passed to TriggeredBy before Start. The whole
        /// queue is then cleared if a listener fired or the root is not an EventListener, so
        /// unmatched events persist only under a listener root. Returns whether a listener fired.
        /// </summary>
        protected bool CheckEventListeners()
        {
            if (State.Events.Count == 0)
            {
                return false;
            }

            var processedEvent = false;

            foreach (var eventListener in EventListeners)
            {
                // The root listener of a scripted event tree is never triggered from here.
                if (
                    this is ScriptedEventTree &&
                    eventListener == Root
                )
                {
                    continue;
                }

                if (
                    State.TryFindEvent(
                        eventListener.Data.EventType,
                        out var ev,
                        eventListener.EventData
                    )
                )
                {
                    processedEvent = true;
                    State.Events.Remove(ev);
                    eventListener.TriggeredBy(ev);

                    eventListener.Start();
                    break;
                }
            }

            if (
                processedEvent ||
                !(Root is EventListener)
            )
            {
                State.Events.Clear();
            }

            return processedEvent;
        }

        /// <summary>
        /// Returns false without touching anything when no events are queued. Otherwise it drops
        /// active behaviours without resetting them, then dispatches.
        /// </summary>
        public bool InactiveScriptedEventProcessEventListeners()
        {
            if (State.Events.Count == 0)
            {
                return false;
            }

            ActiveBehaviours.Clear();
            var ret = CheckEventListeners();

            return ret;
        }

        /// <summary>
        /// Resets every active and queued behaviour except exclude, then empties both collections.
        /// RemoveActiveQueue is left as is.
        /// </summary>
        public void ClearBehaviours(Behaviour exclude = null)
        {
            foreach (var behaviour in ActiveBehaviours)
            {
                if (behaviour != exclude)
                {
                    behaviour.Reset();
                }
            }

            foreach (var behaviour in AddActiveQueue)
            {
                if (behaviour != exclude)
                {
                    behaviour.Reset();
                }
            }

            ActiveBehaviours.Clear();
            AddActiveQueue.Clear();
        }

        /// <summary>
        /// The root is reset to Startup before clearing because Start only acts in Startup, so the
        /// root re-enters ActiveBehaviours even if it was running.
        /// </summary>
        public void Reset()
        {
            Root.Reset();
            ClearBehaviours();
            Root.Start();
        }

        /// <summary>
        /// Checks the active list and the add queue, then recurses into Next and each child. For
        /// example, A with Next B reports true while B is queued, even after A has stopped.
        /// </summary>
        public bool IsBehaviourRunning(Behaviour behaviour)
        {
            if (behaviour == null)
            {
                return false;
            }

            foreach (var b in this.ActiveBehaviours)
            {
                if (b == behaviour)
                {
                    return true;
                }
            }

            foreach (var b in this.AddActiveQueue)
            {
                if (b == behaviour)
                {
                    return true;
                }
            }

            if (this.IsBehaviourRunning(behaviour.Next))
            {
                return true;
            }

            foreach (var c in behaviour.Children)
            {
                if (this.IsBehaviourRunning(c))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
