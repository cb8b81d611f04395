/*
 * Manages a slot for a countable pickupable object that the player can throw or drop. Activate
 * hands the object to ActionComponent and syncs ObjectCount with the inventory. SpecificUpdate
 * waits until the throw input has been released once before it tracks pullback, and it also
 * handles the drop input. On release, ReactToChargeRelease works out strength from the base
 * pullback percent and the object's ThrowResistance, then places and throws the object.
 * ThrownObject turns it into debris or a map object, takes one off the count, and calls
 * ReplaceObject for the next one while any remain.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System.Diagnostics;
using System.Linq;

namespace TopDownEditor
{
    [DebuggerDisplay("Name:{Name} ObjCount:{ObjectCount}")]
    public class SlotMappingThrowable : SlotMappingBase
    {
        /// <summary>
        /// Both named constructors set the size from the sprite's source rectangle scaled by
        /// OBJECT_SCALE.
        /// </summary>
        Rectangle projectilePosition = new Rectangle(0, 0, 26, 26);

        private bool throwAttackInProgress;
        private float ObjectPullbackMax = 20;

        public bool ThrownAllObjects;
        public bool ObjectDestroyedOnThrow;
        private bool DetectHits;
        /// <summary>
        /// Scales the vertical arc term in GetRangedAttackChange.
        /// </summary>
        private int playerDropToFeet;

        /// <summary>
        /// Cleared by Activate and set once the trigger and Space are both up, so a throw held down
        /// from before activation does not count as a pullback or a release.
        /// </summary>
        private bool StartedHoldingWhenActive;

        public SlotMappingThrowable()
            : base()
        {
            Init();
        }

        public SlotMappingThrowable(string name, int inSprite)
            : base(name, inSprite)
        {
            Init();
            projectilePosition.Width = (int)(BaseGame.allSprites.GetExpandedSprite(inSprite).sourcerect.Width * SimplePickupableObject.OBJECT_SCALE);
            projectilePosition.Height = (int)(BaseGame.allSprites.GetExpandedSprite(inSprite).sourcerect.Height * SimplePickupableObject.OBJECT_SCALE);
        }

        public SlotMappingThrowable(PickupableObject objToPickup)
            : base(objToPickup.Name, objToPickup.spriteIdx)
        {
            Init();
            // Uses the given object directly, so Activate skips creating a new object by name.
            associatedObject = objToPickup;
            projectilePosition.Width = (int)(BaseGame.allSprites.GetExpandedSprite(spriteIdx).sourcerect.Width * SimplePickupableObject.OBJECT_SCALE);
            projectilePosition.Height = (int)(BaseGame.allSprites.GetExpandedSprite(spriteIdx).sourcerect.Height * SimplePickupableObject.OBJECT_SCALE);
        }

        internal override string GetRightBumperAction()
        {
            return "Drop";
        }

        internal override string GetRightTriggerAction()
        {
            return "Throw";
        }

        private void Init()
        {
            type = AbilityType.Throwable;
        }

        /// <summary>
        /// Ends any throw in progress and empties the shared player's hands, then refreshes the
        /// player's activity.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            throwAttackInProgress = false;
            GameStatePlayGame.player.ActionComponent.objInHands = null;
            GameStatePlayGame.player.SetCurrentActivity();
        }

        internal override void Activate(PlayerEntity parent)
        {
            // Only acts when the hands are empty, so activating again while holding something
            // changes nothing but the trace message.
            if (parent.ActionComponent.objInHands == null)
            {
                if(associatedObject == null)
                {
                    // With no object yet, one is built from the slot name and placed at
                    // projectilePosition; the count is seeded from the object only if the slot had
                    // none.
                    associatedObject = LootManager.GetNewPickupableBasedOnName(Name);
                    associatedObject.Location = new Rectangle(projectilePosition.X, projectilePosition.Y, projectilePosition.Width, projectilePosition.Height);

                    if (ObjectCount == 0)
                    {
                        ObjectCount = associatedObject.Count;
                    }
                }
                else
                {
                    // With an existing object, the count follows how many items of that UniqueID
                    // the inventory holds, which picks up items gained since the last activation.
                    int itemCount = GameStatePlayGame.player.Inventory.GetItemIDCount(associatedObject.UniqueID); 

                    //Player has picked up an item, update appropiately
                    if(ObjectCount != itemCount)
                    {
                        ObjectCount = itemCount;
                    }
                }
                StartedHoldingWhenActive = false;
                parent.ActionComponent.SetThrowableFromSlot(this);
            }
            Trace.WriteLine(Name + " activated");
        }

        protected override void SpecificUpdate(PlayerEntity parent)
        {
            if (IsSlotInactive(parent))
            {
                return;
            }

            if (throwAttackInProgress)
            {
                // The throw stays in progress for attackDuration after release, and pullback is
                // not tracked during that time.
                if (attackStart + attackDuration < BaseGame.gametime.TotalGameTime.TotalSeconds)
                {
                    throwAttackInProgress = false;
                }
            }
            else
            {
                if (!StartedHoldingWhenActive)
                {
                    //Only track the pullback once the throw input has been released after activation
                    if (BaseGame.currentGamePadState.Triggers.Right < PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY &&
                        BaseGame.IsKeyDown(Keys.Space)==false)
                    {                        
                        StartedHoldingWhenActive = true;
                    }
                }

                if (StartedHoldingWhenActive)
                {
                    // PullbackUpdate from the base class runs only after the release-then-hold
                    // condition above has been met.
                    PullbackUpdate();
                }
            }

            if (MiniGame.Active == false)
            {
                // Dropping works only outside a mini game. It places the object 15 units ahead and
                // 10 down (top-left, not centred), then counts it like a throw with no motion.
                if (BaseGame.WasButtonPressed(Buttons.RightShoulder) || BaseGame.WasKeyPressed(Keys.Q))
                {
                    Vector2 newLoc = parent.MovementComp.Centre + (parent.MovementComp.FacingDirection * 15);
                    newLoc.Y += 10;
                    projectilePosition.X = (int)newLoc.X;
                    projectilePosition.Y = (int)newLoc.Y;
                    associatedObject.UpdateLocation(projectilePosition.Location);
                    associatedObject.Drop(0, parent.MovementComp.Location.Height);
                    ThrownObject(parent, Vector2.Zero);
                }
            }
        }

        public override void Draw(BaseGame game, PlayerEntity parent)
        {
            if (IsSlotInactive(parent))
            {
                return;
            }
            if (GameStatePlayGame.DrawDebug)
            {
                // Debug text shows the raw right-trigger value and the base PullbackPercentTarget.
                game.DrawString(BaseGame.currentGamePadState.Triggers.Right.ToString(), new Vector2(parent.MovementComp.Location.X, parent.MovementComp.Location.Y + 50), Color.White);
                game.DrawString(PullbackPercentTarget.ToString(), new Vector2(parent.MovementComp.Location.X, parent.MovementComp.Location.Y), Color.White);
            }

            float angleDir = VectorMath.GetAngleForVectorInDegrees(parent.MovementComp.FacingDirection);

            if (throwAttackInProgress)
            {
                if (GameStatePlayGame.DrawDebug)
                {
                    game.DrawLine(Color.Red, parent.MovementComp.Centre, new Vector2(projectilePosition.X, projectilePosition.Y), 2f);
                }
            }
            else if (parent.playerMode != PlayerMode.InDodge)
            {
                // The held object is drawn 20 units above the centre, shifted back by the
                // pullback, and rotated to the facing minus 90 about its sprite's middle.
                Vector2 pullbackTranslation = new Vector2(0, -20);
                pullbackTranslation += parent.MovementComp.Centre + GetPullbackOfObject(parent);
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIdx),
                                new Rectangle((int)pullbackTranslation.X, (int)pullbackTranslation.Y, projectilePosition.Width, projectilePosition.Height),
                                Color.White,
                                angleDir - 90f,
                                BaseGame.allSprites.GetExpandedSprite(spriteIdx).GetMiddleOrigin());

                if (RightTriggerDownStart != -1)
                {
                    // Aim guide at six times the negated pullback. For example, with
                    // PullbackPercent 5 the pullback is -(2 + 5) along the facing, so the guide
                    // reaches 42 units ahead.
                    Vector2 vectorForArrow = parent.MovementComp.Centre - (GetPullbackOfObject(parent) * 6);
                    game.DrawLine(Color.Black * 0.40f, parent.MovementComp.Centre, vectorForArrow, 2);
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25088), vectorForArrow,
                                    Color.White * 0.40f, angleDir, new Vector2(16, 16));
                }
            }
        }

        private Vector2 GetPullbackOfObject(PlayerEntity parent)
        {
            // The base offset is 2 units behind the facing; while held, PullbackPercent from the
            // base class is added behind it.
            Vector2 pullback = parent.MovementComp.FacingDirection * -2;
            if (RightTriggerDownStart == -1)
            {
                return pullback;
            }

            return pullback + (-(parent.MovementComp.FacingDirection * (PullbackPercent)));
        }

        protected override void ReactToChargeRelease(PlayerEntity parent)
        {
            // Ignores a release with no object in hand or before the input was first released
            // after activation.
            if (IsSlotInactive(parent) || StartedHoldingWhenActive == false)
            {
                return;
            }

            // If no attack is in progress, start an attack.
            if (!throwAttackInProgress)
            {
                attackStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                throwAttackInProgress = true;
                // Notifies any listener on the player's ThrownObject callback before the throw is
                // applied.
                if (parent.ThrownObject != null)
                {
                    parent.ThrownObject(associatedObject);
                }
                
                playerStartAttackFacingDirection = parent.MovementComp.FacingDirection;
                // Strength scales with the base pullback percent and is then multiplied by the
                // object's ThrowResistance.
                AttackStrengthMultiplier = ((PullbackPercent / SlotMappingBase.PullbackWeirdMultiplierWithNoGreatUse) * 60);
                //Harder items fly farther, but only by few percent
                AttackStrengthMultiplier *= associatedObject.ThrowResistance;

                //Update the location of the obj in preperation to be dropped/Thrown
                Vector2 newLoc = parent.MovementComp.Centre + (parent.MovementComp.FacingDirection * 15);
                newLoc.Y += 10;
                // Centres the object's box on a point 15 units ahead and 10 below the player's
                // centre.
                projectilePosition.X = (int)newLoc.X - (projectilePosition.Width / 2);
                projectilePosition.Y = (int)newLoc.Y - (projectilePosition.Height / 2);
                associatedObject.UpdateLocation(projectilePosition.Location);

                // The throw receives the strength truncated to an int.
                associatedObject.Throw(parent.MovementComp.FacingDirection, (int)AttackStrengthMultiplier);
                // Called right at attackStart, so the change is the launch-time velocity;
                // ThrownObject uses it only for the debris angle.
                Vector2 changeForFrame = GetRangedAttackChange();
                ThrownObject(parent, changeForFrame);
                // Clears the base pullback so the next throw starts again from rest.
                ResetPullback();
            }
        }

        private bool IsSlotInactive(PlayerEntity parent)
        {
            // Inactive when no objects are left or the hands are empty; update, draw and release
            // all return early on this.
            return ObjectCount <= 0 || parent.ActionComponent.objInHands == null;
        }

        private void ThrownObject(PlayerEntity parent, Vector2 changeForFrame)
        {
            if (associatedObject != null)
            {
                if (ObjectDestroyedOnThrow)
                {
                   // Destroyed objects leave debris turned to the motion angle minus 90; others
                   // are added to the map as dynamic objects.
                   GameStatePlayGame.AddDebris(this.projectilePosition, VectorMath.ConvertAngleToRadians(VectorMath.GetAngleForVectorInDegrees(changeForFrame) - 90), spriteIdx);
                }
                else
                {
                     GameStatePlayGame.currentMap.AddDynamicGameObject(associatedObject);
                }
                //if slot is based on item in inventory, we gotta check that too
                if (!parent.Inventory.RemoveOneItemOfID(associatedObject) &&
                    !GameStatePlayGame.player.buttonSlots.RemoveOneOfItemType(associatedObject.UniqueID))
                {
                    //If we don't actually have an item in our inventory, it's a special item; reduce the number
                    ObjectCount--;
                }

                // ThrownAllObjects is set only when the count is exactly zero.
                if (ObjectCount == 0)
                {
                    ThrownAllObjects = true;
                }


                if (!ThrownAllObjects && !ObjectDestroyedOnThrow)
                {
                    // A new object is put in the hands only when some remain and the thrown one
                    // survives the throw.
                    ReplaceObject(parent);
                }
            }
        }

        public void ReplaceObject(PlayerEntity parent)
        {
            //attempt to get the item from our inventory
            PickupableObject removedobj = parent.Inventory.GetItemOfID(associatedObject.UniqueID);
            //if we couldnt, we are using us the special item. So let's default it's spawn (ie, Veridius Jade Dust)
            if (removedobj == null)
            {
                removedobj = new PickupableObject(associatedObject);
            }
            associatedObject = removedobj;
            parent.ActionComponent.objInHands = associatedObject;
        }

        /// <summary>
        /// Uses the same forward speed as the ranged slot, 10 - 4 times the elapsed fraction + 10
        /// times (strength - 1), plus a vertical term.
        /// </summary>
        private Vector2 GetRangedAttackChange()
        {
            Vector2 totalChange = new Vector2();
            float timeStamp = (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - attackStart) / attackDuration);
            float attackMultiplier = (float)((AttackStrengthMultiplier - 1) * 10);
            totalChange.X += (int)(playerStartAttackFacingDirection.X * (10 - (timeStamp * 4) + attackMultiplier));
            totalChange.Y += (int)(playerStartAttackFacingDirection.Y * (10 - (timeStamp * 4) + attackMultiplier));

            // In the first quarter of attackDuration, Y grows by the frame's share of half the
            // duration times playerDropToFeet, and after that it shrinks by the same amount. For
            // example, a 1/60 second frame with attackDuration 0.5 moves Y by playerDropToFeet/15.
            if (BaseGame.gametime.TotalGameTime.TotalSeconds - attackStart < attackDuration / 4)
            {
                float myfloat = (float)((BaseGame.gametime.ElapsedGameTime.TotalSeconds / (attackDuration / 2)) * playerDropToFeet);
                totalChange.Y += myfloat;
            }
            else
            {
                float myfloat = (float)((BaseGame.gametime.ElapsedGameTime.TotalSeconds / (attackDuration / 2)) * playerDropToFeet);
                totalChange.Y -= myfloat;
            }
            return totalChange;
        }
    }
}
