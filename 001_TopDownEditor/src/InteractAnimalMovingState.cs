/*
 * Walks one side of an animal interaction to its stop point and switches the state machine to the
 * interaction state on arrival. If arrival takes too long, it ends the whole interaction instead.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    public class InteractAnimalMovingState : SimpleSimOrderStateBase
    {
        protected SimOrder_InteractAnimal _interact;
        /// <summary>
        /// Travel budget in milliseconds, so ten seconds.
        /// </summary>
        protected float _maxTravelTime = 10000;


        public InteractAnimalMovingState(ScriptSimBase sim, SimOrder order) : base(sim, order, "Moving")
        {
            _interact = order as SimOrder_InteractAnimal;
        }

        public override void Update(GameTime gameTime)
        {
            if (Sim.HasReachedDestination())
            {
                Parent.SetState<InteractAnimalInteractionState>();
            }
            else
            {
                _maxTravelTime -= (float)GameStatePlayGame.GameTime.ElapsedGameTime.TotalMilliseconds;

                // Ends through the controller's order, because EndInteraction does nothing when
                // called on the non-controller side.
                if(_maxTravelTime < 0){
                    if (_interact.IsController)
                    {
                        _interact.EndInteraction();
                    }
                    else
                    {
                        _interact.Partner.EndInteraction();
                    }
                }

            }
            
        }
    }
}
