/*
 * Drives an inn bartender NPC each frame. Init looks up the inn in the sim's region, and Update
 * then branches on that shop and on ownsShop. ownsShop starts true and turns false once
 * CheckPlayerOwned finds the sim's home among the player's owned shops. When the inn exists and
 * ownsShop is false, the sim only idles at a relax point or at home. Otherwise it claims a work
 * point, opens the gate and sign, and serves queued drink orders from the first keg. The claimed
 * point is held through Occupy until InternalCleanup releases it.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_Bartender : SimOrder
    {
        /// <summary>
        /// The claimed spot: a work point from FindWorkPoint, or a relax point when the inn belongs
        /// to the player. It is released in InternalCleanup.
        /// </summary>
        private ScriptObject_LevelMarker workPoint;
        /// <summary>
        /// True while the sim has nothing left to hand out, so the next trip goes to the keg.
        /// </summary>
        private bool deliveredAllDrinks = true;
        private ScriptSim_NPC nPC;
        /// <summary>
        /// Starts true and is only ever set false, by CheckPlayerOwned. Nothing in this order sets
        /// it back to true.
        /// </summary>
        private bool ownsShop = true;

        private Shop associatedShop;
        /// <summary>
        /// Drinks still to hand out on the current round; one is taken off per served customer.
        /// </summary>
        private int carryingDrinks = 0;

        public override string ToString()
        {
            return $"Bartend {carryingDrinks} carrying drinks";
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.BARTENDER;
        }

        internal override int GetLevelForOrder()
        {
            // Falls back to level 2 when no inn was found in the sim's region. Otherwise the order
            // belongs to the inn's level.
            if (associatedShop == null)
            {
                return 2;
            }
            return associatedShop.LevelID;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            nPC = sim as ScriptSim_NPC;
            associatedShop = GameStatePlayGame.saveData.GetShopTypeInRegion(sim.GetAssociatedRegion(), ShopType.Inn);
            // When the inn is on the map being played but has no kegs, its OnEnterLevel(false)
            // runs here, as on entering the level.
            if (associatedShop != null && associatedShop.Kegs.Count == 0 && associatedShop.LevelID == GameStatePlayGame.GetCurrentMapID())
            {
                associatedShop.OnEnterLevel(false);
            }
        }

        internal override void AdjustToLevelLoad()
        {
            if (workPoint != null)
            {
                if (!sim.HasReachedDestination())
                {
                    // if we miss our destination, just jump to it. 
                    sim.JumpToDestination();
                }

                // Only a sim actually standing on its work point reopens the shop, and only while
                // ownsShop is still true.
                if (workPoint.Location.Intersects(sim.moveComp.Location))
                {
                    CheckPlayerOwned(sim);
                    if (ownsShop)
                    {
                        OpenShop(sim);
                    }
                }
            }
        }

        /// <summary>
        /// Clears ownsShop when the sim's home is one of the player's shops.
        /// </summary>
        private void CheckPlayerOwned(ScriptSimBase sim)
        {
            if (GameStatePlayGame.saveData.PlayerData.ShopsOwned.Contains(sim.AssociatedHome))
            {
                ownsShop = false;
            }
        }

        /// <summary>
        /// Opens a closed gate. If the sign is closed, it logs an OPENED_SHOP entry and marks the
        /// sign open. The log entry is written only on that closed-to-open change, so repeated
        /// calls add no duplicate entries.
        /// </summary>
        private void OpenShop(ScriptSimBase sim)
        {
            if (ownsShop)
            {
                InteractableObject gate = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Gate, sim.AssociatedHome);
                InteractableObject shopSignObj = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Sign, sim.AssociatedHome);

                if (gate != null && gate.Open == false)
                {
                    gate.ToggleGate(true, true);
                }
                


                if (shopSignObj != null && shopSignObj.Open == false)
                {
                    GameStatePlayGame.log.AddEntry(LogEntryType.OPENED_SHOP,(ushort)GameStatePlayGame.GetCurrentMapID(), (ushort)sim.AssociatedHome, int.MaxValue, int.MaxValue, int.MaxValue);
                    shopSignObj.Open = true;
                }

            }
        }

        public override void Update()
        {
            // Player-owned inn: the sim takes a relax point instead of working, and walks to its
            // home position when none is free.
            if (associatedShop != null && ownsShop == false)
            {
                if (workPoint == null)
                {
                    workPoint = GameStatePlayGame.FindRelaxPoint(sim);
                    if (workPoint != null)
                    {
                        workPoint.Occupy(sim);
                    }
                }

                if (workPoint == null)
                {
                    if (sim.GetHome(GameStatePlayGame.Overview) != null)
                    {
                        sim.Move(sim.GetHome(GameStatePlayGame.Overview).GetSimPosition(sim.UniqueID));
                    }
                }
                else
                {
                    sim.Move(workPoint.Location.Center);
                }
            }
            else
            {
                if (workPoint == null)
                {
                    // The shop is opened and the sim sent to the point only while ownsShop is
                    // true. The point is occupied either way.
                    workPoint = GameStatePlayGame.FindWorkPoint(sim);
                    if (workPoint != null)
                    {
                        CheckPlayerOwned(sim);
                        if (ownsShop)
                        {
                            OpenShop(sim);
                            sim.Move(workPoint.Location.Center);
                        }
                        workPoint.Occupy(sim);
                    }
                }
                else
                {
                    // Serving happens only while the oldest order has an orderer who still wants a
                    // drink. Otherwise the sim falls through to standing at its work point.
                    if (associatedShop != null && associatedShop.DrinkOrders.Count > 0 && associatedShop.DrinkOrders[0].orderer != null && associatedShop.DrinkOrders[0].orderer.StillWantsDrink())
                    {
                        // A new round starts from the keg once the last round is done and fewer
                        // than min(2, orders) drinks are carried. Touching the keg loads min(4,
                        // orders) drinks. For example, with 5 orders queued the sim picks up 4.
                        if (deliveredAllDrinks && carryingDrinks < Math.Min(2,associatedShop.DrinkOrders.Count))
                        {
                            if (associatedShop.Kegs[0].IntersectsSecondThing(sim.moveComp.Location))
                            {
                                carryingDrinks = Math.Min(4, associatedShop.DrinkOrders.Count);
                                deliveredAllDrinks = false;
                            }
                            else
                            {
                                sim.Move(associatedShop.Kegs[0].GetNavPoint());
                            }

                        }
                        else
                        {
                            // Walks to the oldest orderer. At the serve position the sim says the
                            // bartender line, hands one drink over and drops that order from the
                            // front of the queue.
                            sim.Move(associatedShop.DrinkOrders[0].orderer.GetServeDrinkPosition());

                            if (associatedShop.DrinkOrders[0].orderer.IsInPositionToServe(sim.moveComp.Location))
                            {
                                sim.talkComponent.AddDialogue(TextManager.Get("NPCInnBartender"), 2);
                                carryingDrinks--;
                                associatedShop.DrinkOrders[0].orderer.GivenDrink();
                                associatedShop.DrinkOrders.RemoveAt(0);
                            }

                            // Once the carried count reaches zero, the next Update heads back to
                            // the keg.
                            if (carryingDrinks == 0)
                            {
                                deliveredAllDrinks = true;
                            }
                        }
                    }
                    else
                    {
                        if (workPoint.Location.Intersects(sim.moveComp.Location))
                        {
                            if (!sim.Working)
                            {
                                sim.Working = true;
                            }
                        }
                        else
                        {
                            sim.Move(workPoint.Location.Center);
                        }
                    }

                    // If the inn has become player-owned, the order removes itself from the sim's
                    // orders.
                    if (associatedShop != null && associatedShop.IsPlayerOwned())
                    {
                        sim.BrainOrders.RemoveAndCleanup<SimOrder_Bartender>();
                    }
                }
            }
        }

        /// <summary>
        /// Frees the claimed point so another sim can take it, clears any permanent animation
        /// override by setting MAX, and ends the working state.
        /// </summary>
        protected override void InternalCleanup()
        {
            if (workPoint != null)
            {
                workPoint.Occupy(null);
                workPoint = null;
            }

            sim.AnimComp.PermanentOverrideAnimState = AnimationState.MAX;
            sim.Working = false;
        }
    }
}
