/*
 * Chooses an animation state for a character each update and plays it through one ActiveAnimation,
 * then draws that animation in several ways for gameplay, mirrors, mist and the editor. Every
 * state lookup, timing and anchor point comes from the first CharacterInfo in charInfos. Any
 * further entries are drawn as extra layers using the same state name. Update first advances the
 * running animation and then picks the next state. The choice runs from facing and movement,
 * through sleep, floating, riding and holding, then a permanent override, and finally a temporary
 * override, which wins when the first CharacterInfo has it. The CharacterInfo constructor or
 * SetAnimInfo must run before anything touches activeAnim.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor
{
    public class Component_Animation
    {

        /// <summary>
        /// Layered character data; index 0 drives state selection, timing and anchors, while later
        /// entries are only drawn, each at its own Offset, using whatever state index 0 chose.
        /// </summary>
        protected List<CharacterInfo> charInfos;

        /// <summary>
        /// Reports the looping flag of the animation that is currently playing.
        /// </summary>
        public bool ActiveAnimLoop { get { return activeAnim.looping; } }
        public static int SLEEP_ANIM_REPEAT_DELAY = 30;
        /// <summary>
        /// When true, GetDirection uses only the facing vector and never looks at the sim's
        /// destination.
        /// </summary>
        public static bool USE_FACING_ONLY = true;

        /// <summary>
        /// AnimationState.MAX means no override; every override check in this class compares
        /// against it.
        /// </summary>
        AnimationState temporaryOverrideAnimState = AnimationState.MAX;
        /// <summary>
        /// The setter is private; other code sets the override through TrySettingTempState,
        /// SetNewOverrideAnimState, SetTempState or PlayBarkAnim.
        /// </summary>
        public AnimationState TemporaryOverrideAnimState { get { return temporaryOverrideAnimState; } private set { temporaryOverrideAnimState = value; } }
        /// <summary>
        /// Replaces the naturally chosen state on every update until ClearPermanentAnimState runs;
        /// a valid temporary override still beats it, and unlike the temporary one it is never
        /// checked against the states the character has.
        /// </summary>
        public AnimationState PermanentOverrideAnimState = AnimationState.MAX;
        /// <summary>
        /// The last state handed to SetState; extra layers, anchor lookups and DrawMirrorOpposite
        /// all read it.
        /// </summary>
        public AnimationState stateToUse;

        public PaletteSwapInstance PaletteSwap;

        /// <summary>
        /// Looping flag used only while the temporary override is the chosen state.
        /// </summary>
        public bool LoopTempAnim = false;
        /// <summary>
        /// In the sim path, this keeps a finished temporary override in place so its last frame
        /// stays on screen; the player path ignores it when clearing.
        /// </summary>
        public bool HoldLastFrame = false;
        internal ActiveAnimation activeAnim;
        internal bool Visible = true; // Visibility of Component
        /// <summary>
        /// Added to the draw rectangle only in the sim Draw overload, and never to the extra
        /// layers.
        /// </summary>
        internal Point DrawOffset = Point.Zero;
        public int CharInfoCount { get { return charInfos.Count; } }

        /// <summary>
        /// StartFrame of the DOWN_IDLE animation captured in SetAnimInfo and passed to
        /// ActiveAnimation.SetState on every state change.
        /// </summary>
        private int defaultFrameToCompare;

        /// <summary>
        /// Leaves charInfos and activeAnim unassigned; the CharacterInfo constructor is the one
        /// that sets them up.
        /// </summary>
        public Component_Animation()
        {
        }

        /// <summary>
        /// The list must exist before SetAnimInfo, which clears it and builds activeAnim from this
        /// info.
        /// </summary>
        public Component_Animation(CharacterInfo inAnimInfo)
        {
            charInfos = new List<CharacterInfo>();
            SetAnimInfo(inAnimInfo);
        }

        public void AddPaletteSwap(string paletteSwapName)
        {
            PaletteSwap = new PaletteSwapInstance(paletteSwapName);
        }

        /// <summary>
        /// Null infos are ignored, so the layer count only grows for real entries.
        /// </summary>
        internal void AddAnimInfo(CharacterInfo characterInfo)
        {
            if (characterInfo != null)
            {
                charInfos.Add(characterInfo);
            }
        }

        /// <summary>
        /// Indices at or past the count are ignored; removing index 0 makes the next entry the one
        /// all state lookups use, while activeAnim keeps the body it was built with.
        /// </summary>
        internal void RemoveAnimInfo(int index)
        {
            if (charInfos.Count > index)
            {
                charInfos.RemoveAt(index);
            }
        }

        /// <summary>
        /// Replaces an existing slot only; an index at or past the count is ignored and nothing is
        /// appended.
        /// </summary>
        internal void SetAnimInfo(CharacterInfo characterInfo, int index)
        {
            if (charInfos.Count > index)
            {
                charInfos[index] = characterInfo;
            }
        }

        /// <summary>
        /// No bounds check, so an out-of-range index throws from the list indexer.
        /// </summary>
        internal CharacterInfo GetAnimInfo(int index)
        {
            return charInfos[index];
        }

        /// <summary>
        /// Writes the offset into the passed object itself, which the sim Draw later adds to the
        /// location of this layer; unlike the other overload there is no null check.
        /// </summary>
        internal void AddAnimInfo(CharacterInfo characterInfo, Point offset)
        {
            characterInfo.Offset = offset;
            charInfos.Add(characterInfo);
        }




        /// <summary>
        /// Drops every layer and rebuilds activeAnim from the new info's DOWN_IDLE state, looping,
        /// with its body copied over. Override states and custom timings are left as they were.
        /// </summary>
        internal void SetAnimInfo(CharacterInfo inAnimInfo)
        {
            charInfos.Clear();
            charInfos.Add(inAnimInfo);
            activeAnim = new ActiveAnimation(charInfos[0].TryGettingState(AnimationState.DOWN_IDLE), true);
            activeAnim.body = charInfos[0].body;
            defaultFrameToCompare = activeAnim.StartFrame;
        }

        /// <summary>
        /// Returns null on an empty list rather than throwing.
        /// </summary>
        public CharacterInfo GetFirstCharacterInfo()
        {
            if (charInfos.Count > 0)
            {
                return charInfos[0];
            }
            return null;
        }

        /// <summary>
        /// Picks a bark state from the facing direction. Any direction that is not LEFT, UP or
        /// DOWN, including NONE, becomes RIGHT_BARK. The state is not checked here; if the
        /// character lacks it, DetermineActiveAnim drops it on the next update. LoopTempAnim keeps
        /// its previous value.
        /// </summary>
        public void PlayBarkAnim(MovementComponent moveComp)
        {
            StickDirection direction = BaseGame.GetDirectionFromVector(moveComp.FacingDirection);


            if (direction == StickDirection.LEFT)
            {
                TemporaryOverrideAnimState = AnimationState.LEFT_BARK;
            }
            else if (direction == StickDirection.UP)
            {
                TemporaryOverrideAnimState = AnimationState.UP_BARK;
            }
            else if (direction == StickDirection.DOWN)
            {
                TemporaryOverrideAnimState = AnimationState.DOWN_BARK;
            }
            else
            {
                TemporaryOverrideAnimState = AnimationState.RIGHT_BARK;
            }
        }

        /// <summary>
        /// Anchor points are keyed by the frame index inside the current animation.
        /// </summary>
        internal bool DoesFrameHaveAnchorPoint()
        {
            return (activeAnim.AnchorPoints != null && activeAnim.AnchorPoints.ContainsKey(activeAnim.CurrentFrame));
        }

        /// <summary>
        /// Returns the first anchor listed for the current frame, or Point.Zero when there is none;
        /// GetAnchorPoint returns (-1, -1) in the same situation.
        /// </summary>
        internal Point GetCurrentFrameAnchorPoint()
        {
            if (!DoesFrameHaveAnchorPoint())
            {
                return Point.Zero;
            }
            return activeAnim.AnchorPoints[activeAnim.CurrentFrame][0];
        }

        /// <summary>
        /// Without USE_FACING_ONLY, the biased direction toward the destination aim is used unless
        /// it is NONE, opposite to facing, the sim is being ridden, or the sim already stands on
        /// its destination. For example, facing RIGHT with the aim UP gives UP, but facing RIGHT
        /// with the aim LEFT falls back to RIGHT.
        /// </summary>
        private static StickDirection GetDirection(ScriptSimBase sim)
        {
            if (USE_FACING_ONLY)
            {
                return BaseGame.GetDirectionFromVector(sim.moveComp.FacingDirection);
            }
            StickDirection direction = BaseGame.GetDirectionFromVector(sim.moveComp.FacingDirection);
            StickDirection directionFromVector = BaseGame.GetBiasedDirectionFromVector((sim.GetDestinationAim() - sim.moveComp.ActualCollision.Location).ToVector2());
            if (directionFromVector == StickDirection.NONE || BaseGame.IsOpposite(directionFromVector, direction) || sim.IsBeingRidden || (sim.Destination - sim.moveComp.ActualCollision.Location == Point.Zero))
            {
                directionFromVector = direction;
            }


            return directionFromVector;
        }

        /// <summary>
        /// Also resets LoopTempAnim; HoldLastFrame is left untouched.
        /// </summary>
        internal void ClearTempAnimState()
        {
            TemporaryOverrideAnimState = AnimationState.MAX;
            LoopTempAnim = false;
        }

        /// <summary>
        /// Also resets LoopTempAnim, which only matters for the temporary override.
        /// </summary>
        internal void ClearPermanentAnimState()
        {
            PermanentOverrideAnimState = AnimationState.MAX;
            LoopTempAnim = false;
        }

        /// <summary>
        /// Each step overwrites the last one, so priority rises in this order: direction with idle,
        /// walk or run; sleep; floating inflate; the permanent override; the temporary override.
        /// After SetState, a temporary override that has finished is dropped.
        /// </summary>
        private void DetermineActiveAnim(ScriptSimBase sim)
        {
            StickDirection direction = GetDirection(sim);
            bool looping = true;

            // While the global reverse flag is set, each cardinal direction is swapped for its
            // opposite; NONE passes through unchanged.
            if (GameStatePlayGame.ReverseSleepZPolarity)
            {
                if (direction == StickDirection.LEFT)
                {
                    direction = StickDirection.RIGHT;
                }
                else if (direction == StickDirection.RIGHT)
                {
                    direction = StickDirection.LEFT;
                }
                else if (direction == StickDirection.UP)
                {
                    direction = StickDirection.DOWN;
                }
                else if (direction == StickDirection.DOWN)
                {
                    direction = StickDirection.UP;
                }
            }

            // The default covers a NONE direction, which matches none of the branches below.
            stateToUse = AnimationState.DOWN_IDLE;
            if (direction == StickDirection.LEFT)
            {
                // && binds tighter than ||, so run is chosen when the sim is ridden with the
                // sprint animation on, or whenever SpeedBoost is positive. For example, not ridden
                // with SpeedBoost 0 gives LEFT_WALK, and a still sim gets LEFT_IDLE.
                stateToUse = (!sim.moveComp.MovedThisFrame ? AnimationState.LEFT_IDLE : (sim.IsBeingRidden && PlayerEntity.IsUsingSprintAnim() || sim.moveComp.SpeedBoost > 0 ? AnimationState.LEFT_RUN : AnimationState.LEFT_WALK));
            }
            else if (direction == StickDirection.RIGHT)
            {
                stateToUse = (!sim.moveComp.MovedThisFrame ? AnimationState.RIGHT_IDLE : (sim.IsBeingRidden && PlayerEntity.IsUsingSprintAnim() || sim.moveComp.SpeedBoost > 0 ? AnimationState.RIGHT_RUN : AnimationState.RIGHT_WALK));
            }
            else if (direction == StickDirection.UP)
            {
                stateToUse = (!sim.moveComp.MovedThisFrame ? AnimationState.UP_IDLE : (sim.IsBeingRidden && PlayerEntity.IsUsingSprintAnim() || sim.moveComp.SpeedBoost > 0 ? AnimationState.UP_RUN : AnimationState.UP_WALK));
            }
            else if (direction == StickDirection.DOWN)
            {
                stateToUse = (!sim.moveComp.MovedThisFrame ? AnimationState.DOWN_IDLE : (sim.IsBeingRidden && PlayerEntity.IsUsingSprintAnim() || sim.moveComp.SpeedBoost > 0 ? AnimationState.DOWN_RUN : AnimationState.DOWN_WALK));
            }

            //sleep overrides down idle
            if (!sim.moveComp.MovedThisFrame && sim.Sleeping)
            {
                // The bed pose is used only if the first info has it; otherwise SLEEP is used if
                // present; with neither, the idle state stays.
                if (sim.SleepingInBed && charInfos[0].animationStates.ContainsKey(AnimationState.SLEEPING_IN_BED_VERT))
                {
                    stateToUse = AnimationState.SLEEPING_IN_BED_VERT;
                }
                else if (charInfos[0].animationStates.ContainsKey(AnimationState.SLEEP))
                {
                    stateToUse = AnimationState.SLEEP;
                }
            }

            // Floating wins over sleep and movement, and plays once rather than looping.
            if (sim.floating && charInfos[0].animationStates.ContainsKey(AnimationState.INFLATE))
            {
                stateToUse = AnimationState.INFLATE;
                looping = false;
            }

            if (PermanentOverrideAnimState != AnimationState.MAX)
            {
                stateToUse = PermanentOverrideAnimState;
            }

            //Temporary override anim state
            if (TemporaryOverrideAnimState != AnimationState.MAX)
            {
                // A temporary override the character lacks is dropped here, so it isn't retried on
                // each update.
                if (charInfos[0].HasState(TemporaryOverrideAnimState))
                {
                    stateToUse = TemporaryOverrideAnimState;
                    looping = LoopTempAnim;
                }
                else
                {
                    TemporaryOverrideAnimState = AnimationState.MAX;
                }
            }

            // Called on every update with the chosen state, passing the current custom timings and
            // the default comparison frame.
            SetState(stateToUse, looping);

            //anim done, clear override
            if (TemporaryOverrideAnimState != AnimationState.MAX && activeAnim.Finished && !HoldLastFrame)
            {
                // With HoldLastFrame set, the finished override stays until ClearTempAnimState or
                // another override replaces it.
                TemporaryOverrideAnimState = AnimationState.MAX;
            }
        }

        /// <summary>
        /// Advances the animation with a null argument, so no keyframe handler runs.
        /// </summary>
        internal void UpdateActiveAnim()
        {
            activeAnim.Update(null);
        }

        /// <summary>
        /// Resets first so the jump starts from a clean animation.
        /// </summary>
        internal void SetActiveAnimFrame(int animFrameToHold)
        {
            activeAnim.Reset();
            activeAnim.FrameChange(animFrameToHold);
        }

        /// <summary>
        /// Records the state even when the first info lacks it, and passes on whatever
        /// TryGettingState returns.
        /// </summary>
        public void SetState(AnimationState state, bool looping)
        {
            stateToUse = state;
            activeAnim.SetState(charInfos[0].TryGettingState(state), looping, customTimings, defaultFrameToCompare);
        }

        /// <summary>
        /// Swaps the animation info without going through SetState, so stateToUse keeps its old
        /// value; the start frame is then taken from the new info.
        /// </summary>
        internal void DebugSetStateAndKeepPlaying(AnimationState forcedstate)
        {
            AnimationInfo info = charInfos[0].TryGettingState(forcedstate);
            activeAnim.DebugFlipState(info);
            activeAnim.SetStartFrame(info.StartFrame);
        }

        /// <summary>
        /// Looks for the first info by reference in the character list first. Failing that, it
        /// finds the character registered under the same name and returns that one's index. It
        /// returns -1 when neither is found.
        /// </summary>
        internal int GetCharacterID()
        {
            if (CharacterManager.Characters.IndexOf(charInfos[0]) != -1)
            {
                return CharacterManager.Characters.IndexOf(charInfos[0]);
            }
            else if (CharacterManager.CharacterLookup.ContainsKey(charInfos[0].Name))
            {
                return CharacterManager.Characters.IndexOf(CharacterManager.CharacterLookup[charInfos[0].Name]);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Advancing runs before the state is chosen, so a state picked now starts playing on the
        /// next update; keyframes are passed to the sim's handler.
        /// </summary>
        internal void Update(ScriptSimBase sim)
        {
            activeAnim.Update(sim.HandleKeyFrame);
            DetermineActiveAnim(sim);
        }

        /// <summary>
        /// Returns false and prints a message when there are no infos or the state is missing; a
        /// state with zero frames also returns false but prints nothing.
        /// </summary>
        internal bool HasFrames(AnimationState state)
        {
            if (charInfos.Count > 0)
            {
                if (charInfos[0].TryGettingState(state) != null)
                {
                    return charInfos[0].TryGettingState(state).TotalFrameCount > 0;
                }
            }

            Command.Print("No frame found for " + state.ToString() + " for character");
            return false;
        }

        /// <summary>
        /// Prints the same missing-frame message as HasFrames when the state is absent.
        /// </summary>
        internal bool HasState(AnimationState state)
        {
            if (charInfos.Count > 0)
            {
                if (charInfos[0].TryGettingState(state) != null)
                {
                    return true;
                }
            }

            Command.Print("No frame found for " + state.ToString() + " for character");
            return false;
        }

        /// <summary>
        /// Returns 0 for a missing state, the same value as a state with no frames.
        /// </summary>
        internal int GetFrames(AnimationState state)
        {
            if (charInfos.Count > 0 && charInfos[0].TryGettingState(state) != null)
            {
                return charInfos[0].TryGettingState(state).TotalFrameCount;
            }

            Command.Print("No frame found for " + state.ToString() + " for character");
            return 0;
        }

        /// <summary>
        /// A missing state returns 0, which can't be told apart from a real start frame of 0.
        /// </summary>
        internal int GetFirstFrame(AnimationState state)
        {
            if (charInfos.Count > 0)
            {
                if (charInfos[0].TryGettingState(state) != null)
                {
                    return charInfos[0].TryGettingState(state).StartFrame;
                }
            }

            Command.Print("No frame found for " + state.ToString() + " for character");
            return 0;
        }

        /// <summary>
        /// May return null for a missing state; an empty list throws.
        /// </summary>
        internal AnimationInfo GetAnimInfo(AnimationState state)
        {
            return charInfos[0].TryGettingState(state);
        }

        /// <summary>
        /// Uses the last chosen state together with the frame index of the running animation.
        /// </summary>
        internal Point GetCurrentAnchorPoint()
        {
            return GetAnchorPoint(stateToUse, GetAnimFrame());
        }

        /// <summary>
        /// Uses the temporary override state even when none is set, in which case the lookup uses
        /// AnimationState.MAX.
        /// </summary>
        internal Point GetOverriddenCurrentAnchorPoint()
        {
            return GetAnchorPoint(temporaryOverrideAnimState, GetAnimFrame());
        }

        /// <summary>
        /// Walks down through info, state, anchor table and frame, and returns the first point for
        /// that frame. Any missing level prints a message and returns (-1, -1).
        /// </summary>
        internal Point GetAnchorPoint(AnimationState state, int frame)
        {
            if (charInfos.Count > 0)
            {
                if (charInfos[0].TryGettingState(state) != null)
                {
                    if (charInfos[0].TryGettingState(state).AnchorPoints != null)
                    {
                        if (charInfos[0].TryGettingState(state).AnchorPoints.ContainsKey(frame))
                        {
                            return charInfos[0].TryGettingState(state).AnchorPoints[frame][0];
                        }
                    }
                }
            }

            Command.Print("No anchor point found for " + state.ToString() + " for frame " + frame);
            return new Point(-1, -1);
        }

        /// <summary>
        /// A missing state prints a message and reports no flip.
        /// </summary>
        internal bool IsFlippedHorizontally(AnimationState state)
        {
            if (charInfos.Count > 0)
            {
                if (charInfos[0].TryGettingState(state) != null)
                {
                    return charInfos[0].TryGettingState(state).HorizontalFlip;
                }
            }

            Command.Print("No frame found for " + state.ToString() + " for character");
            return false;
        }

        /// <summary>
        /// Passes the player's footstep timing into the animation update before choosing the next
        /// state.
        /// </summary>
        internal void Update(PlayerEntity playerEntity)
        {
            activeAnim.Update(playerEntity.FootstepTime);
            DetermineActiveAnim(playerEntity);
        }

        internal void ResetActiveAnim()
        {
            activeAnim.Reset();
        }

        internal bool HasMultipleCharacterComponents()
        {
            return charInfos.Count > 1;
        }



        /// <summary>
        /// Player rules differ from the sim rules. Automoving counts as movement. Running depends
        /// only on the sprint flag. Riding a floating mount gives a looping INFLATE whatever the
        /// direction. Riding beats holding. Holding only applies when the player is not shrunk. No
        /// direction reversal is done. For example, LEFT, moving, not sprinting, holding and not
        /// shrunk gives WALK_HOLD_LEFT.
        /// </summary>
        private void DetermineActiveAnim(PlayerEntity playerEntity)
        {
            StickDirection direction = BaseGame.GetDirectionFromVector(playerEntity.MovementComp.FacingDirection);
            bool looping = true;

            stateToUse = AnimationState.DOWN_IDLE;

            bool moved = playerEntity.MovementComp.MovedThisFrame || playerEntity.automoving;

            if (playerEntity.IsRidingFloating())
            {
                stateToUse = AnimationState.INFLATE;
            }
            else if (direction == StickDirection.LEFT)
            {
                stateToUse = (moved ? (PlayerEntity.IsUsingSprintAnim() ? AnimationState.LEFT_RUN : AnimationState.LEFT_WALK) : AnimationState.LEFT_IDLE);

                if (playerEntity.IsRiding())
                {
                    stateToUse = AnimationState.RIDE_LEFT;
                }
                else if (playerEntity.ActionComponent.HoldingObject && !playerEntity.IsShrunk)
                {
                    stateToUse = moved ? (PlayerEntity.IsUsingSprintAnim() ? AnimationState.RUN_HOLD_LEFT : AnimationState.WALK_HOLD_LEFT) : AnimationState.HOLD_LEFT;
                }
            }
            else if (direction == StickDirection.RIGHT)
            {
                stateToUse = (moved ? (PlayerEntity.IsUsingSprintAnim() ? AnimationState.RIGHT_RUN : AnimationState.RIGHT_WALK) : AnimationState.RIGHT_IDLE);

                if (playerEntity.IsRiding())
                {
                    stateToUse = AnimationState.RIDE_RIGHT;
                }
                else if (playerEntity.ActionComponent.HoldingObject && !playerEntity.IsShrunk)
                {
                    stateToUse = moved ? (PlayerEntity.IsUsingSprintAnim() ? AnimationState.RUN_HOLD_RIGHT : AnimationState.WALK_HOLD_RIGHT)  : AnimationState.HOLD_RIGHT;
                }
            }
            else if (direction == StickDirection.UP)
            {
                stateToUse = (moved ? (PlayerEntity.IsUsingSprintAnim() ? AnimationState.UP_RUN : AnimationState.UP_WALK) : AnimationState.UP_IDLE);

                if (playerEntity.IsRiding())
                {
                    stateToUse = AnimationState.RIDE_UP;
                }
                else if (playerEntity.ActionComponent.HoldingObject && !playerEntity.IsShrunk)
                {
                    stateToUse = moved ? (PlayerEntity.IsUsingSprintAnim() ? AnimationState.RUN_HOLD_UP : AnimationState.WALK_HOLD_UP) : AnimationState.HOLD_UP;
                }
            }
            else if (direction == StickDirection.DOWN)
            {
                stateToUse = (moved ? (PlayerEntity.IsUsingSprintAnim() ? AnimationState.DOWN_RUN : AnimationState.DOWN_WALK) : AnimationState.DOWN_IDLE);

                if (playerEntity.IsRiding())
                {
                    stateToUse = AnimationState.RIDE_DOWN;
                }
                else if (playerEntity.ActionComponent.HoldingObject && !playerEntity.IsShrunk)
                {
                    stateToUse = moved ? (PlayerEntity.IsUsingSprintAnim() ? AnimationState.RUN_HOLD_DOWN : AnimationState.WALK_HOLD_DOWN)  : AnimationState.HOLD_DOWN;
                }
            }

            //sleep overrides down idle
            if (!moved && playerEntity.sleeping && charInfos[0].animationStates.ContainsKey(AnimationState.SLEEP))
            {
                if (playerEntity.sleepingObj != null && charInfos[0].animationStates.ContainsKey(AnimationState.SLEEPING_IN_BED_VERT))
                {
                    stateToUse = AnimationState.SLEEPING_IN_BED_VERT;
                }
                else
                {
                    stateToUse = AnimationState.SLEEP;
                }
            }

            if (PermanentOverrideAnimState != AnimationState.MAX)
            {
                stateToUse = PermanentOverrideAnimState;
            }

            //Temporary override anim state
            if (TemporaryOverrideAnimState != AnimationState.MAX)
            {
                // As in the sim path, a missing temporary state is discarded rather than played.
                if (charInfos[0].HasState(TemporaryOverrideAnimState))
                {
                    stateToUse = TemporaryOverrideAnimState;
                    looping = LoopTempAnim;
                }
                else
                {
                    TemporaryOverrideAnimState = AnimationState.MAX;
                }
            }

            SetState(stateToUse, looping);

            // Runs after SetState so riding timings replace the custom ones just passed; while
            // sprinting, null is passed instead of the riding list.
            if (playerEntity.IsRiding())
            {
                activeAnim.SetCustomTimings(PlayerEntity.IsUsingSprintAnim() ? null : GetRidingTimings());
            }

            //anim done, clear override
            if (TemporaryOverrideAnimState != AnimationState.MAX && activeAnim.Finished)
            {
                // Unlike the sim path, custom timings are cleared too, and HoldLastFrame does not
                // keep the override.
                customTimings = null;
                TemporaryOverrideAnimState = AnimationState.MAX;
            }
        }

        /// <summary>
        /// Cached riding timings, built on first use.
        /// </summary>
        List<int> timings;
        /// <summary>
        /// Set through SetCustomAnimTimings and passed to every SetState; only a finished player
        /// temporary override clears it.
        /// </summary>
        List<int> customTimings;
        /// <summary>
        /// Builds a nine-entry list, each entry 9, once, and then returns the same list instance on
        /// every call, so anything that changes it changes all later riding.
        /// </summary>
        private List<int> GetRidingTimings()
        {
            if (timings == null)
            {
                timings = new List<int>();
                //walk
                timings.Add(9);//0

                timings.Add(9);
                timings.Add(9);
                timings.Add(9);
                timings.Add(9);

                timings.Add(9);
                timings.Add(9);
                timings.Add(9);
                timings.Add(9);
            }
            return timings;
        }

        /// <summary>
        /// Sets the override only when the first info has the state, leaving the current one
        /// untouched on false. The animation is not reset here, and HoldLastFrame keeps its value.
        /// </summary>
        internal bool TrySettingTempState(AnimationState newTempState, bool loopanim = false)
        {
            if (charInfos[0].HasState(newTempState))
            {
                TemporaryOverrideAnimState = newTempState;
                LoopTempAnim = loopanim;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns early when hidden or when no animation exists. The sibling palette is rebuilt on
        /// each draw.
        /// </summary>
        internal void Draw(BaseGame game, ScriptSimBase sim, Color spriteColor)
        {
            if (!Visible)
            {
                return;
            }
            if (activeAnim != null)
            {
                if (sim.IsNPC(NPCLookup.Sibling))
                {
                    SetupSiblingPalette(sim);                    
                }


                // While floating, a half-transparent black shadow is drawn at the ground location
                // unless the sim is dead, and then the sprite at the floating position. Extra
                // layers are not drawn in this case.
                if (sim.floating)
                {
                    if (!sim.Dead)
                    {
                        Rectangle shadowdrawpos = sim.moveComp.Location;
                        shadowdrawpos.X += DrawOffset.X;
                        shadowdrawpos.Y += DrawOffset.Y;
                        activeAnim.Draw(game, shadowdrawpos, Color.Black * 0.5f, PaletteSwap, true);
                    }

                    Rectangle floatdrawpos = sim.FloatingPosition;
                    floatdrawpos.X += DrawOffset.X;
                    floatdrawpos.Y += DrawOffset.Y;
                    activeAnim.Draw(game, floatdrawpos, spriteColor, PaletteSwap, true);
                }
                else
                {
                    Rectangle drawpos = sim.moveComp.Location;
                    drawpos.X += DrawOffset.X;
                    drawpos.Y += DrawOffset.Y;

                    if (sim.shakeHit > 0)
                    {
                        // shakeHit % 4 gives -2 for remainders 0 and 1 and +2 for 2 and 3. For
                        // example, 5 gives -2 and 6 gives +2, so successive values swing the
                        // sprite in pairs.
                        drawpos.X += sim.shakeHit % 4 < 2 ? -2 : 2;
                    }

                    activeAnim.Draw(game, drawpos, spriteColor, PaletteSwap, true);

                    // Extra layers sit at the ground location plus their own Offset, without
                    // DrawOffset, shake or palette swap.
                    if (charInfos.Count > 1)
                    {
                        for (int i = 1; i < charInfos.Count; i++)
                        {
                            AnimationInfo info = charInfos[i].TryGettingState(stateToUse);
                            activeAnim.DrawOtherState(game, info, new Rectangle(sim.moveComp.Location.Location + charInfos[i].Offset, sim.moveComp.Location.Size), spriteColor, null, true);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Creates a "Player" palette swap if none exists, then fills it from save data with the
        /// opposite gender to the player, the player's age, and the sibling's hair and skin
        /// colours.
        /// </summary>
        internal void SetupSiblingPalette(ScriptSimBase sim)
        {
            if (PaletteSwap == null)
            {
                PaletteSwap = new PaletteSwapInstance("Player");
            }

            GameSaveData saveData = GameStatePlayGame.saveData;
            PlayerEntity.SetCustomPaletteSwap(this.PaletteSwap, saveData.PlayerData.playerGender == Gender.Male ? Gender.Female : Gender.Male, GameStatePlayGame.player.Age, saveData.PlayerData.siblingHairColor, saveData.PlayerData.siblingSkinColor);
        }

        /// <summary>
        /// Checks the first entry for null rather than the list for emptiness, and returns the
        /// start frame of DOWN_IDLE.
        /// </summary>
        internal int GetDefaultSprite()
        {
            if (charInfos[0] != null)
            {
                AnimationInfo info = charInfos[0].TryGettingState(AnimationState.DOWN_IDLE);
                return info.StartFrame;
            }
            return 0;
        }

        /// <summary>
        /// Frame index relative to the start of the current animation.
        /// </summary>
        private int GetAnimFrame()
        {
            return activeAnim.CurrentFrame;
        }

        /// <summary>
        /// Absolute sprite index: a StartFrame of 40 with current frame 2 gives sprite 42.
        /// </summary>
        internal int GetSpriteForCurrentFrame()
        {
            return activeAnim.StartFrame + activeAnim.CurrentFrame;
        }

        internal void SetCurrentFrameBasedOnTicks(int ticks)
        {
            activeAnim.SetCurrentFrameBasedOnTicks(ticks);
        }

        /// <summary>
        /// Encodes the current horizontal flip as a byte, for example for saving or comparing.
        /// </summary>
        internal byte GetFlipState()
        {
            if (activeAnim.HorizontalFlip)
            {
                return (byte)AnimationSpriteFlipState.FLIP;
            }
            return (byte)AnimationSpriteFlipState.NORMAL;
        }

        internal void DrawPartial(BaseGame game, Rectangle location, Color playerColor, int mistHeight)
        {
            activeAnim.DrawPartial(game, location, playerColor, mistHeight);
        }

        /// <summary>
        /// Draws each layer's first DOWN_IDLE frame, flipped, with its height scaled by
        /// heightPercent. For example, 64 at 50 gives 32. The first layer that scales to zero
        /// height or less ends the whole loop. The two branches pass different clip rectangles: a
        /// 100-wide one with height heightPercent plus an extra true flag, or one from the expanded
        /// sprite's source width and half the scaled height.
        /// </summary>
        internal void DrawIdlePartial(BaseGame game, Rectangle location, Color playerColor, float heightPercent)
        {
            for (int i = 0; i < charInfos.Count; i++)
            {
                    AnimationInfo info = charInfos[i].TryGettingState(AnimationState.DOWN_IDLE);
                    Rectangle drawlocation = new Rectangle(location.Location + info.DrawOffset, location.Size);
                    drawlocation.Height = (int)(drawlocation.Height * heightPercent / 100);
                    if (drawlocation.Height <= 0)
                    {
                        return;
                    }
                    Rectangle sourceRect = SpriteSheets.GetSource(info.StartFrame, SpriteTypes.Expanded);


                    if (SpriteSheets.HasSpriteFrame(info.StartFrame, SpriteTypes.Expanded))
                    {
                        SpriteSheets.DrawFrame(info.StartFrame, SpriteTypes.Expanded, drawlocation, playerColor, 0f, null, SpriteEffects.FlipHorizontally, SeasonEnum.NONE, true, new Rectangle(new Point(0, 0), new Point(100, (int)(heightPercent))),true);
                    }
                    else
                    {
                        SpriteSheets.DrawFrame(info.StartFrame, SpriteTypes.Expanded, drawlocation, playerColor, 0f, null, SpriteEffects.FlipHorizontally, SeasonEnum.NONE, true, new Rectangle(new Point(0, 0), new Point(BaseGame.allSprites.expandedSprites[info.StartFrame].sourceSize.X, drawlocation.Height / 2)));
                    }
            }
        }

        /// <summary>
        /// Handles only the first layer. The source is cut by half the mist height and the
        /// destination by the full mist height; for example, a mistHeight of 20 trims 10 from the
        /// source and 20 from the destination. When a sprite frame exists, no clip rectangle is
        /// passed.
        /// </summary>
        internal void DrawFirstIdlePartial(BaseGame game, Rectangle location, Color playerColor, int mistHeight)
        {
            for (int i = 0; i < 1; i++)
            {
                {
                    AnimationInfo info = charInfos[i].TryGettingState(AnimationState.DOWN_IDLE);
                    Rectangle crectangle = new Rectangle(BaseGame.allSprites.GetExpandedSprite(info.StartFrame).sourcerect.Location, BaseGame.allSprites.GetExpandedSprite(info.StartFrame).sourcerect.Size);
                    Rectangle drawlocation = new Rectangle(location.Location + info.DrawOffset, location.Size);
                    crectangle.Height -= mistHeight / 2;
                    drawlocation.Height -= mistHeight;
                    if (drawlocation.Height <= 0)
                    {
                        return;
                    }
                    if (SpriteSheets.HasSpriteFrame(info.StartFrame, SpriteTypes.Expanded))
                    {
                        SpriteSheets.DrawFrame(info.StartFrame, SpriteTypes.Expanded, drawlocation, playerColor, 0f, null, SpriteEffects.FlipHorizontally,SeasonEnum.NONE, true, null,false, null);
                    }
                    else
                    {
                        SpriteSheets.DrawFrame(info.StartFrame, SpriteTypes.Expanded, drawlocation, playerColor, 0f, null, SpriteEffects.FlipHorizontally, SeasonEnum.NONE, true, crectangle, true);
                    }
                }
            }
        }

        /// <summary>
        /// No visibility check and no DrawOffset; extra layers are drawn at the same location
        /// without their Offset.
        /// </summary>
        internal void Draw(BaseGame game, Rectangle location, Color color)
        {
            activeAnim.Draw(game, location, color, PaletteSwap, true);

            if (charInfos.Count > 1)
            {
                for (int i = 1; i < charInfos.Count; i++)
                {
                    AnimationInfo info = charInfos[i].TryGettingState(stateToUse);
                    activeAnim.DrawOtherState(game, info, location, color, null, true);
                }
            }
        }

        internal SpriteFrame GetSpriteFrame()
        {
            return activeAnim.GetSpriteFrame();
        }

        /// <summary>
        /// Turns the flip flag into the MonoGame SpriteEffects value.
        /// </summary>
        internal SpriteEffects GetSpriteEffect()
        {
            if (activeAnim.HorizontalFlip)
            {
                return SpriteEffects.FlipHorizontally;
            }
            return SpriteEffects.None;
        }

        /// <summary>
        /// Up and down idle, walk and run swap with each other and are drawn flipped; any other
        /// state keeps its own pose and flip flag. The rectangle is shifted by (45, 20), and a
        /// point is derived from the player's position. For example, location (100, 100) gives temp
        /// (145, 120), and a player at (165, 100) gives X = 20 / 2 + 2 = 12 and Y = (int)(20 / 4f)
        /// - 4 = 1.
        /// </summary>
        internal void DrawMirrorOpposite(BaseGame game, Rectangle location, Color color)
        {
            AnimationState animStateToUse = AnimationState.MAX;
            bool flipState = true;
            if (stateToUse == AnimationState.UP_IDLE)
            {
                animStateToUse = AnimationState.DOWN_IDLE;
            }
            else if (stateToUse == AnimationState.DOWN_IDLE)
            {
                animStateToUse = AnimationState.UP_IDLE;
            }
            else if (stateToUse == AnimationState.UP_WALK)
            {
                animStateToUse = AnimationState.DOWN_WALK;
            }
            else if (stateToUse == AnimationState.DOWN_WALK)
            {
                animStateToUse = AnimationState.UP_WALK;
            }
            else if (stateToUse == AnimationState.UP_RUN)
            {
                animStateToUse = AnimationState.DOWN_RUN;
            }
            else if (stateToUse == AnimationState.DOWN_RUN)
            {
                animStateToUse = AnimationState.UP_RUN;
            }
            else
            {
                animStateToUse = stateToUse;
                flipState = IsFlippedHorizontally(animStateToUse);
            }

            AnimationInfo drawPoseInfo = charInfos[0].TryGettingState(animStateToUse);

            Rectangle temp = new Rectangle(location.X + 45, location.Y + 20, location.Width, location.Height);
            activeAnim.DrawMirrorMirror(game, drawPoseInfo, temp, new Point((GameStatePlayGame.player.MovementComp.Location.X - temp.X) / 2 + 2, (int)((temp.Y - GameStatePlayGame.player.MovementComp.Location.Y) / 4f) - 4), color, PaletteSwap, flipState,true);

        }

        internal void DrawInverted(BaseGame game, Rectangle location, Color color)
        {
            activeAnim.DrawInverted(game, location, color);
        }

        /// <summary>
        /// Draws every layer's first DOWN_IDLE frame at the same point.
        /// </summary>
        internal void EditorDraw(BaseGame game, Point loc)
        {
            for (int i = 0; i < charInfos.Count; i++)
            {
                AnimationInfo info = charInfos[i].TryGettingState(AnimationState.DOWN_IDLE);
                UI_Helpers.DrawExpandedSprite(game, info.StartFrame, loc, Color.White);
            }
        }

        /// <summary>
        /// Returns the expanded sprite for the given layer's first DOWN_IDLE frame; the index is
        /// not bounds-checked.
        /// </summary>
        internal Sprite GetEditorDrawSprite(int charInfoIndex)
        {
            AnimationInfo info = charInfos[charInfoIndex].TryGettingState(AnimationState.DOWN_IDLE);
            return BaseGame.allSprites.GetExpandedSprite(info.StartFrame);
        }

        /// <summary>
        /// For the sibling, this component's palette is rebuilt and the sprite batch restarted with
        /// the looked-up sim's palette before each layer. The plain batch is restored afterwards
        /// when the player has a palette swap. For MonsterShadow only the first layer is drawn.
        /// </summary>
        internal void EditorDraw(BaseGame game, Rectangle aiPos, int simID, bool forcecameratransform = false)
        {
            for (int i = 0; i < charInfos.Count; i++)
            {
                if (simID == (int)NPCLookup.Sibling)
                {
                    SetupSiblingPalette(SimManager.PermanentSimLookup[simID]);
                    Renderer.RestartSpriteBatch_PaletteSwap(SimManager.PermanentSimLookup[simID].AnimComp.PaletteSwap, forcecameratransform);
                }

                game.DrawSprite(GetEditorDrawSprite(i), aiPos, Color.White);

                if (GameStatePlayGame.player.animComponent.PaletteSwap != null && simID == (int)NPCLookup.Sibling)
                {
                    Renderer.RestartSpriteBatch(forcecameratransform);
                }
                if (simID == (int)NPCLookup.MonsterShadow)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Like the other editor draws, but with a tint and a flip byte applied to every layer.
        /// </summary>
        internal void EditorDraw(BaseGame game, Rectangle aiPos, Color color, byte flipstate)
        {
            for (int i = 0; i < charInfos.Count; i++)
            {
                AnimationInfo info = charInfos[i].TryGettingState(AnimationState.DOWN_IDLE);
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(info.StartFrame), aiPos, color, flipstate);
            }
        }

        /// <summary>
        /// Keeps the list reference, not a copy, and takes effect on the next SetState.
        /// </summary>
        internal void SetCustomAnimTimings(List<int> customTimings)
        {
            this.customTimings = customTimings;
        }

        /// <summary>
        /// Sets the override without checking the character has it and restarts the animation;
        /// LoopTempAnim keeps its value.
        /// </summary>
        internal void SetNewOverrideAnimState(AnimationState animationState)
        {
            TemporaryOverrideAnimState = animationState;
            ResetActiveAnim();
        }

        internal Point GetDrawOffset()
        {
            return activeAnim.GetDrawOffset();
        }

        /// <summary>
        /// True only when the animation has finished and HoldLastFrame is keeping it on its last
        /// frame.
        /// </summary>
        internal bool IsOnLastAnimFrame()
        {
            return activeAnim.Finished && HoldLastFrame;
        }

        internal void ReverseAnim()
        {
        }

        /// <summary>
        /// Applies the state at once, then resets and sets the reverse flag after the reset. The
        /// looping argument affects only this call, because later updates re-apply the override
        /// with LoopTempAnim.
        /// </summary>
        internal void SetTempState(AnimationState newState, bool looping, bool holdLastFrame, bool reverseAnim)
        {
            TemporaryOverrideAnimState = newState;
            SetState(newState, looping);
            activeAnim.Reset();
            activeAnim.SetReverse(reverseAnim);
            HoldLastFrame = holdLastFrame;
        }

        /// <summary>
        /// Same sequence for the permanent override. Later updates pass the looping value that
        /// DetermineActiveAnim computes, not this argument.
        /// </summary>
        internal void SetPermanentOverrideState(AnimationState newState, bool looping, bool holdLastFrame = false, bool reverseAnim = false)
        {
            PermanentOverrideAnimState = newState;
            SetState(newState, looping);
            activeAnim.Reset();
            activeAnim.SetReverse(reverseAnim);
            HoldLastFrame = holdLastFrame;
        }
    }
}
