/*
 * Sends a sim to pray at a goddess statue, or failing that at its home's offering plinth.
 * AdjustToLevelLoad finds the target, and Init also calls it when the sim's level is the current
 * map. Update walks to the target's nav point and turns to face it. It then stays in PRAY for
 * good, saying a prayer line each time a countdown runs out.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_Worship : SimOrder
    {
        /// <summary>
        /// Updates until the next prayer line: the first comes after 100, later ones after 100 to
        /// 249.
        /// </summary>
        int PrayCount = 100;
        InteractableObject worshipHere;

        enum WorshipState
        {
            HEAD_TO_POINT,
            PRAY
        }

        WorshipState state;

        public SimOrder_Worship()
        {
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            if (GameStatePlayGame.GetCurrentMapID() == sim.AssociatedLevel)
            {
                AdjustToLevelLoad();
            }
        }


        public override SimActivity GetActivity()
        {
            return SimActivity.WORSHIP;
        }

        public override string ToString()
        {
            return "Worship";
        }

        internal override void AdjustToLevelLoad()
        {
            worshipHere = GameStatePlayGame.FindGoddessStatue();
            if (worshipHere == null)
            {
                worshipHere = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.OfferingPlinth, sim.AssociatedHome);
            }
        }

        internal override void DrawDebug(BaseGame game)
        {
            if (worshipHere != null)
            {
                // Debug view: a 4x4 plum square at the target's top-left corner, with a line to it
                // from the sim's centre.
                game.DrawColoredRectangle(new Rectangle(worshipHere.Location.Location, new Point(4, 4)), Color.Plum);
                game.DrawLine(Color.White, sim.moveComp.Centre, worshipHere.Location.Location.ToVector2());
            }
        }
        public override void Update()
        {
            switch (state)
            {
                case WorshipState.HEAD_TO_POINT:
                    // With no target the sim stays in this state and does nothing.
                    if (worshipHere != null)
                    {
                        sim.Move(worshipHere.GetNavPoint());
                        if (sim.HasReachedDestination())
                        {
                            sim.moveComp.TurnToFaceObject(worshipHere.Location.Center.ToVector2());
                            state = WorshipState.PRAY;
                        }
                    }

                    break;
                case WorshipState.PRAY:
                    PrayCount--;
                    if (PrayCount <= 0)
                    {
                        // The dialogue group follows the target: GoddessPrayer for a goddess
                        // statue, BrouniePrayer otherwise.
                        if (worshipHere.IsGoddessStatue())
                        {
                            sim.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup("GoddessPrayer", sim, true, ""), 2);
                        }
                        else
                        {
                            sim.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup("BrouniePrayer", sim, true, ""), 2);
                        }

                        PrayCount = BaseGame.randgenerator.Next(100, 250);
                    }

                    break;
            }
        }

    }
}
