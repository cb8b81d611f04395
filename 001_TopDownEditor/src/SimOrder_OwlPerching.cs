/*
 * Moves an owl to its post and keeps it perched. The presence of a particular animal save entry
 * decides the target level and whether an item request is shown on arrival. If the sim is on the
 * target level, Init takes the map's OwlPost interactable and queues three steps: move to its nav
 * point, show the request when the entry is missing, then loop random perch animations. If Init
 * returns without building the state machine, Update cancels the order.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Entity;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class SimOrder_OwlPerching : SimOrder
    {
        /// <summary>
        /// The pool of perch animations; the loop state picks from it at random.
        /// </summary>
        public static List<AnimationState> OwlPerchAnimations = new List<AnimationState>() {
                AnimationState.SLEEP,
                AnimationState.SLEEPING_IN_BED_VERT,
                AnimationState.LEFT_BARK,
                AnimationState.RIGHT_BARK
        };

        public int TargetLevel;
        public InteractableObject Perch;

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            // This save entry sets TargetLevel here, and lower down it decides whether the item
            // request state is queued.
            var saveData = GameStatePlayGame.saveData.PlayerData.GetAnimal(114);
            if (saveData != null)
            {
                TargetLevel = GameStatePlayGame.WILLOWDOWNMAPID;
            }
            else
            {
                TargetLevel = GameStatePlayGame.EVERGREENID;
            }

            // If the sim is on another level, Init returns without building the state machine, and
            // the next Update cancels the order.
            if(sim.CurrentLevel != TargetLevel)
            {
                return;
            }

            // If several OwlPost objects are cached, the last one in the list becomes the perch.
            foreach (var interactObj in GameStatePlayGame.currentMap.CachedInteractableObjects)
            {
                if(interactObj.type == InteractType.OwlPost)
                {
                    Perch = interactObj;
                }
            }

            // A target level with no owl post cannot run the order, so it is cancelled.
            if(Perch == null)
            {
                Cancel();
                return;
            }

            StateMachine = new SimpleStateMachine(true);
            var navPoint = Perch.GetNavPoint();

            StateMachine.QueueState(new SimOrderState_MoveToDestination(sim, this, navPoint));
            if (saveData == null)
            {
                // Queued only when the animal's save entry is absent.
                StateMachine.QueueState(new SimOrderState_ShowItemRequest(sim, this, 35, 3));
            }
            StateMachine.QueueState(new SimOrderState_PlayRandomAnimationLoop(sim, this, OwlPerchAnimations));
            sim.SetStopByPlayerTarget(false);

            if (!StateMachine.Start())
            {
                Cancel();
            }
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Update()
        {
            // A null state machine means Init stopped early, so the order ends on its first
            // Update.
            if (StateMachine == null)
            {
                Cancel();
                return;
            }

            StateMachine?.Update(GameStatePlayGame.GameTime);
        }

        protected override void InternalCleanup()
        {
            sim.AnimComp.ClearTempAnimState();
            // Undoes the item request and restores the stop-by-player-target setting that Init
            // turned off.
            sim.CancelItemRequest();
            sim.SetStopByPlayerTarget(true);
        }

        internal override int GetLevelForOrder()
        {
            // GetLevelForOrder reports the level chosen in Init, which depends on the save entry.
            return TargetLevel;
        }

        public override string ToString()
        {
            return StateBasedToString();
        }
    }
}
