/*
 * Pairs an NPC with an animal for a short scripted exchange, giving each side its own order with
 * the NPC side as controller. SetPartner on the controller picks the lines from text keys and
 * fixes both stop points at the sims' current positions. Each order then runs a two-state machine
 * that walks to the stop point and then plays the lines. Only the controller can end the pair, and
 * it removes both orders together.
 */
using MonoProtoFramework;
using MonoProtoFramework.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class SimOrder_InteractAnimal : SimOrder
    {
        protected static System.Random _rng = new Random();

        internal Microsoft.Xna.Framework.Point StopDestination;
        /// <summary>
        /// True for any non-animal sim. It decides who picks the lines, who speaks them and who can
        /// end the interaction.
        /// </summary>
        internal bool IsController;
        internal SimOrder_InteractAnimal Partner;
        internal ScriptSimBase PartnerSim;
        internal AnimalType AnimalType;

        /// <summary>
        /// Filled only on the controller; the interaction state removes lines from its front.
        /// </summary>
        internal List<string> InteractionLines;

        protected List<AnimalInteractionType> _interactions;

        internal static float GlobalCooldownBaseTime = 2 * 60000; //2 minutes
        internal static float GlobalCooldownTimer = 0;

        internal int LineCount = 1;

        public SimOrder_InteractAnimal(ScriptSimBase sim, List<AnimalInteractionType> interactions)
        {
            this.sim = sim;
            _interactions = interactions;

            if (sim is ScriptSim_Animal)
            {
                IsController = false;
            }
            else
            {
                IsController = true;
            }

            // Both states are registered up front and the moving state starts at once, so every
            // order begins by walking.
            StateMachine = new SimpleStateMachine(true);
            StateMachine.RegisterState(new InteractAnimalMovingState(sim, this));
            StateMachine.RegisterState(new InteractAnimalInteractionState(sim, this));

            StateMachine.Start<InteractAnimalMovingState>();

        }

        /// <summary>
        /// On the controller, builds the line list and copies the animal type to the partner; on
        /// the animal side, it only links the partner. Returns false, after removing both orders,
        /// when no lines exist.
        /// </summary>
        internal bool SetPartner(SimOrder_InteractAnimal partner)
        {
            if (IsController)
            {
                ScriptSim_Animal animal = (partner.sim as ScriptSim_Animal);
                ScriptSim_NPC npc = (sim as ScriptSim_NPC);
                AnimalType = animal.animalType;
                partner.AnimalType = animal.animalType;
                bool like = npc.LikesAnimal(animal.animalType);

                InteractionLines = new List<string>();

                //pick interaction lines

                foreach(AnimalInteractionType inter in _interactions)
                {
                    bool keepAdding = false;
                    int count = 1;

                    // Tries numbered keys 1, 2, 3… for each interaction type and takes one random
                    // line per number. It stops at the first number that has neither a
                    // like/dislike-specific key nor a generic key.
                    while (!keepAdding)
                    {
                        List<Text> lines = TextManager.GetLinesByKey("NPCINTERACTANIMAL_" + inter.ToString().ToUpper() + "_" + AnimalType.ToString().ToUpper() + "_" + ((like) ? "LIKE" : "DISLIKE") + "_" + count);

                        if(lines == null)
                        {
                            lines = TextManager.GetLinesByKey("NPCINTERACTANIMAL_" + inter.ToString().ToUpper() + "_" + AnimalType.ToString().ToUpper() + "_" + count);
                        }

                        if(lines != null)
                        {
                            InteractionLines.Add(lines.GetRandomItem());
                        }
                        else
                        {
                            keepAdding = true;
                        }

                        count++;
                    }

                }

                //end if no lines can be found
                if(InteractionLines.Count <= 0)
                {
                    sim.BrainOrders.RemoveAndCleanup(this);
                    partner.sim.BrainOrders.RemoveAndCleanup(partner);
                    return false;
                }
                
            }

            Partner = partner;
            PartnerSim = partner.sim;

            // Both sims stop where they stand at pairing time.
            if (IsController)
            {
                StopDestination = sim.moveComp.Position.ToPoint();
                partner.StopDestination = partner.sim.moveComp.Position.ToPoint();
            }

            return true;
        }

        /// <summary>
        /// Only sets the destination from StopDestination, which SetPartner assigns; until then it
        /// holds the default point.
        /// </summary>
        public override void Init(ScriptSimBase sim, object inObject)
        {
            sim.Destination = StopDestination;
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        internal override int GetLevelForOrder()
        {
            return sim.CurrentLevel;
        }

        public override void Update()
        {
            StateMachine.Update(GameStatePlayGame.GameTime);
        }

        internal void EndInteraction()
        {
            // Calls on the non-controller do nothing, so the animal side goes through Partner.
            if (!IsController)
                return;

            sim.BrainOrders.RemoveAndCleanup(this);
            Partner.sim.BrainOrders.RemoveAndCleanup(Partner);
        }

        internal static List<AnimalInteractionType> GetInteractionTypes(ScriptSimBase sim1, ScriptSimBase sim2, int conversationLength = 1)
        {
            // Always a single General entry, whatever sims or length are passed.
            List<AnimalInteractionType> result = new List<AnimalInteractionType> { AnimalInteractionType.General };

            return result;            
        }

        public override string ToString()
        {
            if (Partner == null)
                return "Animal interaction with NULL [" + StateMachine.CurrentState.Name + "]";

            return "Animal interaction with " + Partner.sim.Name + " [" + StateMachine.CurrentState.Name + "]";
        }
    }
}
