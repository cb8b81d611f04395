/*
 * Runs the player's hands each frame. While an object is held, it drives a SlotMappingThrowable
 * for that object and turns button or key presses into storing or using it. Otherwise it forwards
 * update and draw to the active combat or non-combat slot mapping, chosen by parent.CanDodge().
 * ActivatePickup and SetThrowableFromSlot start holding, Cleanup ends it, and each of these
 * reports the activity to the session log. A press is acted on only after a just-down edge has
 * been seen while holding; two flags track this, and Cleanup clears them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{ 
    public class Component_Action
    {
        public bool OverridePlayerDraw { get; set; }
        /// <summary>
        /// The object currently in hand, or null when nothing is held; HoldingObject and every
        /// holding branch below depend on it.
        /// </summary>
        public PickupableObject objInHands=null;
        /// <summary>
        /// The mapping that moves, draws and throws the held object; ActivatePickup and
        /// SetThrowableFromSlot replace it, and its count falls as copies are used.
        /// </summary>
        SlotMappingThrowable pickupThrowable = new SlotMappingThrowable();
        PlayerEntity parent;

        /// <summary>
        /// Set only by a just-down edge of the store input (right shoulder, E or right mouse) while
        /// holding; the store action waits for it, so input that began before the pickup is not
        /// acted on.
        /// </summary>
        bool startedButtonPressAfterPickup;
        /// <summary>
        /// The same guard for the use input (Y or R).
        /// </summary>
        bool startedYButtonPressAfterPickup;

        public bool HoldingObject
        {
            get { return objInHands != null; }
        }
        /// <summary>
        /// True for an object that is held but is not one of the inventory's pickups; only such
        /// objects go into the backpack on release, while an inventory item is simply let go.
        /// </summary>
        public bool HoldingLooseObject
        {
            get { return objInHands != null && !parent.Inventory.pickups.Contains(objInHands); }
        }
        public Component_Action(PlayerEntity player)
        {
            parent = player;
        }

        public SlotMappingThrowable PickupThrowable
        {
            get { return pickupThrowable; }
        }

        /// <summary>
        /// The held object can be eaten or has a use.
        /// </summary>
        internal bool CanUseHeldItem()
        {
            return objInHands != null && (objInHands.IsFood() || objInHands.HasUseProverb());
        }

        internal void Update()
        {
            OverridePlayerDraw = false;
            if (HoldingObject)
            {
                // The throwable is pointed at the held object again every frame, so its sprite
                // follows whatever objInHands currently is.
                pickupThrowable.associatedObject = objInHands;
                pickupThrowable.spriteIdx = pickupThrowable.associatedObject.spriteIdx;


                pickupThrowable.Update(parent);

                // The just-down edge arms the store action; the WasButtonPressed check below then
                // carries it out.
                if (BaseGame.IsButtonJustDown(Buttons.RightShoulder) || BaseGame.IsKeyJustDown(Keys.E) || BaseGame.mouseInput.MouseRightButtonJustPressed)
                {
                    startedButtonPressAfterPickup = true;
                }
                if (BaseGame.IsButtonJustDown(Buttons.Y) || BaseGame.IsKeyJustDown(Keys.R))
                {
                    startedYButtonPressAfterPickup = true;
                }
                // Storing is blocked while a minigame is active.
                if (startedButtonPressAfterPickup && !MiniGame.Active)
                {
                    if (BaseGame.WasButtonPressed(Buttons.RightShoulder) || BaseGame.WasKeyPressed(Keys.E, false) || BaseGame.mouseInput.mouseRightClickedOnScreen)                
                    {
                        if (HoldingLooseObject)
                        {
                           SoundManager.PlaySound("Backpack", -1); 
                            parent.StoreObject(objInHands,false);
                        }

                      
                        Cleanup();

                        // Returning here skips the use and throw checks for this frame.
                        return;
                        
                    }
                }
                 
                // Use is allowed unless demo mode and house prevention are both on.
                if (!GameStatePlayGame.DemoMode || !GameStatePlayGame.HousePreventionActive)
                {
                    if (startedYButtonPressAfterPickup && !MiniGame.Active)
                    {
                        if (BaseGame.WasButtonPressed(Buttons.Y) || BaseGame.WasKeyPressed(Keys.R, false))
                        {
                            
                            // Each use consumes one copy: from the inventory when the object came
                            // from it, otherwise from the throwable's own count.
                            parent.ReactToUse(objInHands);

                            if (!HoldingLooseObject)
                            {
                                parent.Inventory.RemoveOneItemOfID(objInHands);
                            }
                            else
                            {
                                pickupThrowable.ObjectCount--;

                            }

                            // When the last copy is gone the hands empty; otherwise ReplaceObject
                            // readies the next copy. Example: holding 3 loose apples, one use
                            // leaves ObjectCount at 2 with a replacement in hand.
                            if (pickupThrowable != null && pickupThrowable.ObjectCount == 0)
                            {
                                Cleanup();
                                return;
                            }
                            else
                            {
                                if (pickupThrowable != null)
                                {
                                    pickupThrowable.ReplaceObject(parent);
                                }
                            }


                            return;
                        }

                    }
                }

                // Once the throwable reports every copy thrown, the hands are emptied and the
                // mapping is taken out of the button slots if it is the active one.
                if (pickupThrowable.ThrownAllObjects)
                {
                    pickupThrowable.associatedObject = null;
                    pickupThrowable.ThrownAllObjects = false;
                    Cleanup();
                    if (parent.CanDodge() && parent.buttonSlots.ActiveCombatMapping == pickupThrowable || parent.buttonSlots.ActiveNonCombatMapping == pickupThrowable)
                    {
                        parent.buttonSlots.RemoveCurrentActiveMapping();
                    }
                }
            }
            else
            {
                // With nothing held, the combat mapping runs when the player can dodge and the
                // non-combat one otherwise; Draw and ShouldDrawBehindPlayer make the same choice.
                if (parent.CanDodge())
                {
                    if (parent.buttonSlots.ActiveCombatMapping != null)
                    {
                        parent.buttonSlots.ActiveCombatMapping.Update(parent);
                    }
                }
                else
                {
                    if (parent.buttonSlots.ActiveNonCombatMapping != null)
                    {
                        parent.buttonSlots.ActiveNonCombatMapping.Update(parent);
                    }
                }
            }
        }

        /// <summary>
        /// Ends holding: disarms both press guards, empties the hands and reports the activity
        /// again. pickupThrowable is kept, so GiveExtraMinigameThrow can still read its name and
        /// count.
        /// </summary>
        public void Cleanup()
        {
            startedYButtonPressAfterPickup = false;
            startedButtonPressAfterPickup = false;
            objInHands = null;
            parent.SetCurrentActivity();
        }
        
        internal void Draw(BaseGame game)
        {
            if (objInHands != null)
            {
                pickupThrowable.Draw(game, parent);

                // A light mapping is still drawn while an object is held.
                if (parent.buttonSlots.ActiveNonCombatMapping is SlotMappingLight)
                {
                    parent.buttonSlots.ActiveNonCombatMapping.Draw(game, parent);
                }
            }
            else
            {
                if (parent.CanDodge())
                {
                    if (parent.buttonSlots.ActiveCombatMapping != null)
                    {
                        parent.buttonSlots.ActiveCombatMapping.Draw(game, parent);
                    }
                }
                else
                {
                    if (parent.buttonSlots.ActiveNonCombatMapping != null)
                    {
                        parent.buttonSlots.ActiveNonCombatMapping.Draw(game, parent);
                    }
                }
            }
            // The global lantern is drawn in every state unless it is the active non-combat
            // mapping, in which case one of the branches above has already drawn it.
            if (parent.buttonSlots.globalLantern != null &&
                      parent.buttonSlots.ActiveNonCombatMapping != parent.buttonSlots.globalLantern)
            {
                parent.buttonSlots.globalLantern.Draw(game, parent);
            }

        }

        /// <summary>
        /// Takes an existing throwable from a button slot and holds its object; the count comes
        /// with the mapping.
        /// </summary>
        public void SetThrowableFromSlot(SlotMappingThrowable inthrowable)
        {
            pickupThrowable = inthrowable;
            objInHands = pickupThrowable.associatedObject;
            SetCurrentActivity();
        }
        /// <summary>
        /// Starts holding a world object as a new throwable with a count of one; momentum is
        /// cleared so the object stops moving once in hand.
        /// </summary>
        internal void ActivatePickup(PickupableObject objToPickup)
        {
            objInHands = objToPickup;
            objInHands.ClearMomentum();
            objInHands.CanSomeoneEat = true;
            pickupThrowable = new SlotMappingThrowable(objInHands.Name, objInHands.spriteIdx);
            pickupThrowable.ObjectCount = 1;

            SetCurrentActivity();
        }

        internal void DrawHUD(BaseGame game)
        {
            if (objInHands != null)
            {
                // The label shows the count only above one, e.g. Apple X 3, but just Apple for a
                // single object.
                string s = objInHands.Name + " X " + pickupThrowable.ObjectCount;
                if (pickupThrowable.ObjectCount == 1)
                {
                    s = objInHands.Name;
                }
                Vector2 size = GlobalFonts.GUIFont.MeasureString(s);

                // The box sits 190 px from the right edge and 40 px from the bottom and is 20 px
                // wider than the text; the text is centred on the box.
                game.DrawColoredRectangle(new Rectangle(BaseGame.GameWindowWidth - 190, BaseGame.GameWindowHeight - 40, (int)size.X + 20, 30), Color.Black * 0.6f);
                game.DrawOutlinedString(s, new Vector2(BaseGame.GameWindowWidth - 190 + ((int)size.X + 20) / 2, BaseGame.GameWindowHeight - 26), Color.White, Color.Black, true);
            }
        }

        internal bool ShouldDrawBehindPlayer()
        {
            // A held object always draws in front of the player.
            if (HoldingObject)
            {
                return false;
            }
            if (parent.CanDodge())
            {
                if (parent.buttonSlots.ActiveCombatMapping != null)
                {
                    return parent.buttonSlots.ActiveCombatMapping.ShouldDrawBehindPlayer() ;
                }
            }
            else
            {
                if (parent.buttonSlots.ActiveNonCombatMapping != null)
                {
                    return parent.buttonSlots.ActiveNonCombatMapping.ShouldDrawBehindPlayer();
                }
            }
            return false;
        }

        internal void SetCurrentActivity()
        {
            BaseGame.SessionLog.SetCurrentActivity("PlayerMode:Holding Object");
        }

        /// <summary>
        /// Gives one more orb. If orbs are already held, the count rises by one; otherwise a new
        /// orb is picked up and replaces whatever throwable was held.
        /// </summary>
        internal void GiveExtraMinigameThrow()
        {
            
            if (pickupThrowable.Name == "Orb" && pickupThrowable.ObjectCount > 0)
            {
                pickupThrowable.IncrementObjectCount();
            }
            else
            {
                PickupableObject objToPickup = LootManager.GetNewPickupableBasedOnName("Orb");
                objToPickup.Count = 1;
                objToPickup.ThrowResistance = 1f;
                ActivatePickup(objToPickup);
            }
          

        }

        /// <summary>
        /// Sets the count without emptying the hands, even when the new count is zero.
        /// </summary>
        internal void SetThrowableCount(int newCount)
        {
            if (pickupThrowable != null)
            {
                pickupThrowable.ObjectCount = newCount;

            }
        }
    }
}
