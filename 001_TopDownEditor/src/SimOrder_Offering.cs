/*
 * Has a sim fetch an item from a pantry and carry it to the home's offering plinth. Completing it
 * lowers the player's curse level by one and marks the plinth collected. Update does this by
 * walking on the current level, and HandleNewHourOutOfLevelOrder does it over two hours while the
 * sim is off the level. A plinth that already has a nonzero CollectLevel counts as an offering
 * made without an item, and the carried item is shown above the sim in Draw.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using System;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Overlays;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    public class SimOrder_Offering : SimOrder
    {
        InteractableObject thingToGetTo;
        InteractableObject offeringBowl;
        PickupableObject offering;

        /// <summary>
        /// Once true, both update paths stop.
        /// </summary>
        bool completedOffering;


        public override SimActivity GetActivity()
        {
            return SimActivity.OFFERING;
        }

        public override string ToString()
        {
            return ("Brounie Offering");
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            offeringBowl = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.OfferingPlinth, sim.AssociatedHome);
        }

        /// <summary>
        /// Takes an item on one hour and completes the offering on a later hour, so it needs at
        /// least two calls. When no plinth exists it keeps holding the item.
        /// </summary>
        internal override void HandleNewHourOutOfLevelOrder()
        {
            if (offeringBowl == null)
            {
                offeringBowl = GameStatePlayGame.FindInteractableOfTypeForHomeIDOnFarm(InteractType.OfferingPlinth, sim.AssociatedHome);
            }

            // A bowl at any nonzero CollectLevel counts as already done, with no item used.
            if (offeringBowl != null && offeringBowl.CollectLevel != 0)
            {
                completedOffering = true;
            }

            if (completedOffering)
            {
                return;
            }

            // GetLarderItemForOffering may return null, and then the next hour tries again.
            if (offering == null)
            {
                offering = GameStatePlayGame.GetLarderItemForOffering();
            }
            else if (offeringBowl != null)
            {
                CompleteOffering();
            }
        }

        internal override void FamilyOrderCompleteAwards()
        {
            FamilyOrders_Orders.OrderEffects[FamilyOrders_Orders.Orders.MakeOffering].RewardCompletion(sim, false);
        }

        public override void Update()
        {
            // The plinth was used before this order finished, so the NPC just keeps repeating the
            // already-made line.
            if (offeringBowl != null && offeringBowl.CollectLevel != 0 && !completedOffering)
            {
                sim.talkComponent.OverrideDialogue(TextManager.Get("NPCOfferingAlreadyMade"));
                return;
            }

            if (!completedOffering)
            {
                // The first update only finds a pantry anywhere on the level, not one tied to the
                // home; walking starts on the next update.
                if (thingToGetTo == null)
                {
                    thingToGetTo = GameStatePlayGame.FindInteractableOfType(InteractType.Pantry, false);
                }
                else
                {
                    if (offering != null && offeringBowl != null)
                    {
                        sim.Move(offeringBowl.GetNavPoint());
                        if (sim.HasReachedDestination())
                        {
                            CompleteOffering();
                        }
                    }
                    else if (thingToGetTo != null)
                    {
                        sim.Move(thingToGetTo.GetNavPoint());
                        // The item is fetched only on arrival at the pantry and only if none is
                        // held yet; the plinth is looked up again at the same moment.
                        if (sim.HasReachedDestination() && offering == null)
                        {
                            offering = GameStatePlayGame.GetLarderItemForOffering();
                            offeringBowl = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.OfferingPlinth, sim.AssociatedHome);

                            if (offering == null)
                            {
                                sim.talkComponent.OverrideDialogue(TextManager.Get("NPCLarderEmptyForOfferings"));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callers make sure offeringBowl is not null. Without an item, no curse change or quality
        /// is recorded, but the plinth is still set to CollectLevel 2 and the order still counts as
        /// done.
        /// </summary>
        void CompleteOffering()
        {
            if (offering != null)
            {
                GameStatePlayGame.saveData.PlayerData.AdjustCurseLevel(-1);
                GameStatePlayGame.saveData.PlayerData.LastOfferedQuality = offering.StarRating;
            }
            offeringBowl.HasCollectables = false;
            offeringBowl.CollectLevel = 2;
            completedOffering = true;
            offering = null;
        }


        /// <summary>
        /// Shows the carried item, either in the overhead UI or as sprites centred 55 pixels above
        /// the sim's top edge.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            base.Draw(game);

            if (offering != null)
            {
                if (Settings.OverlaySummaryNPC)
                {
                    sim.UIOverhead.SetItem(offering.UniqueID, UIOverhead.ItemDisplay.Normal);
                }
                else
                {
                    // Sin of seconds times 5, scaled by 4, makes the icon bob up and down by up to
                    // 4 pixels.
                    Point positionToDraw = new Point(sim.moveComp.Location.Center.X,
                        sim.moveComp.Location.Y - 55 + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5) * 4));

                    UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6183, positionToDraw);
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, offering.GetInGameSprite(), positionToDraw);
                }
            }
        }
    }
}
