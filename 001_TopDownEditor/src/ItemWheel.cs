/*
 * Shows a list of items as a carousel along a half circle, turned by input and snapped to a slot.
 * Rotation is kept in degrees in slotRotationOffset. Move changes it by a delta and clamps it a
 * quarter slot past either end. Settle, called once per frame, steps it one degree at a time to
 * the nearest slot and sets ItemIdx once it rests there. Draw places every visible item from that
 * same offset. ResolutionChange works out the centre and radius from the window and reads the
 * inverse flag, so it must run again after that flag changes.
 */
namespace TopDownEditor
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MonoProtoFramework;
    using System;
    using System.Collections.Generic;

    public class ItemWheel
    {
        private int Radius = 300;
        /// <summary>
        /// Number of slots spread across the half circle; the constructor replaces this default.
        /// </summary>
        private int DISPLAY_COUNT = 10;
        public bool Settling;
        /// <summary>
        /// Rotation of the last item's slot; SetMaxItem replaces this default, while MinRotation
        /// stays 0, the first item's slot.
        /// </summary>
        private float MaxRotation = 800;
        private float MinRotation;

        public int ItemIdx;
        /// <summary>
        /// Current rotation in degrees; item i sits at the top of the arc when this equals i *
        /// anglePerObject.
        /// </summary>
        private float slotRotationOffset;
        public Microsoft.Xna.Framework.Vector2 Centre;
        public float anglePerObject;
        /// <summary>
        /// Slot rotation that Settle is moving the offset towards.
        /// </summary>
        private float AutoMoveTowardsRotation;
        /// <summary>
        /// When set, the centre sits near the bottom of the window and items are drawn on the other
        /// half of the circle.
        /// </summary>
        private bool inverse;
        /// <summary>
        /// Default distance the centre is raised, used when ResolutionChange is given -1.
        /// </summary>
        private static int aboveCentreOffsetY = 120;

        /// <summary>
        /// count must be at least 2, or anglePerObject divides by zero. With 10 slots, each slot is
        /// 180/9 = 20 degrees.
        /// </summary>
        public ItemWheel(int count)
        {
            // ResolutionChange does not read DISPLAY_COUNT, so it may run before the count is
            // stored.
            ResolutionChange();
            DISPLAY_COUNT = count;
            anglePerObject = 180f/(DISPLAY_COUNT - 1);
        }

        public void SetMaxItem(int max)
        {
            // Last item index times the slot angle: with 20-degree slots and 5 items, MaxRotation
            // is 4 * 20 = 80.
            MaxRotation = max*anglePerObject - anglePerObject;
        }

        public void Settle()
        {
            // Rounds to the nearest slot: with 20-degree slots and an offset of 47, diff is 7, not
            // over 10, so the target is 40; at 53 it would be 60. Below zero C# % gives a negative
            // diff, so -3 rounds to 0.
            float diff = (slotRotationOffset % anglePerObject);
            if(diff > anglePerObject / 2)
            {
                AutoMoveTowardsRotation = (slotRotationOffset - diff) + anglePerObject;
            }
            else 
            {
                AutoMoveTowardsRotation = (slotRotationOffset - diff);
            }

            // Past either end the target becomes that end rather than the rounded slot.
            if(slotRotationOffset > MaxRotation)
            {
                AutoMoveTowardsRotation = MaxRotation;
            }
            if(slotRotationOffset < MinRotation)
            {
                AutoMoveTowardsRotation = MinRotation;
            }
            
            // Moves at most one degree per call; once the gap is one degree or less it snaps
            // exactly onto the target, so the equality test in the final branch can be met.
            if (slotRotationOffset > AutoMoveTowardsRotation)
            {
                Settling = true;
                if(slotRotationOffset - AutoMoveTowardsRotation > 1)
                {
                    slotRotationOffset -= 1;
                }
                else
                {
                    slotRotationOffset = AutoMoveTowardsRotation;
                }
            }
            else if (slotRotationOffset < AutoMoveTowardsRotation)
            {
                Settling = true;
                if (AutoMoveTowardsRotation - slotRotationOffset > 1)
                {
                    slotRotationOffset += 1;
                }
                else
                {
                    slotRotationOffset = AutoMoveTowardsRotation;
                }
            }
            else
            {
                // ItemIdx is only updated on the call after the offset has reached the target, and
                // Settling is cleared at the same time.
                ItemIdx = (int) (slotRotationOffset /anglePerObject);
                Settling = false;
            }

        }

        internal void Draw(BaseGame game, List<PickupableObject> itemsToShow, bool showCost, bool showSellPrice)
        {
            // This is how far the wheel sits between two slot boundaries.
            float ConversionToNice90DegSpace = slotRotationOffset % anglePerObject;
            // First index to try sits half the slot count before the slot below the offset: 10
            // slots of 20 degrees at offset 47 give ceil(40/20 - 5) = -3, so indices -3 to 6 are
            // tried; negative ones are skipped and the loop stops at the end of the list.
            int startWholeSlotIdx = (int)Math.Ceiling(((slotRotationOffset - ConversionToNice90DegSpace) / anglePerObject) - (DISPLAY_COUNT / 2.0f)); 
            for (int i = 0; i < DISPLAY_COUNT; i++)
            {
                int itemIdx = startWholeSlotIdx + i;
                if (itemIdx < 0)
                {
                    continue;
                }
                else if (itemsToShow.Count <= itemIdx)
                {
                    break;
                }
                // 180 is because we're drawing a half circle
                float actualAngle = (itemIdx * anglePerObject) - slotRotationOffset + 90;
                
                // Items more than half a slot outside 0 to 180 degrees are not drawn; the top of
                // the arc is 90, e.g. index 2 at offset 47 lands at 40 - 47 + 90 = 83.
                if(actualAngle < -anglePerObject/2 || actualAngle> 180+ anglePerObject/2)
                {
                    continue;
                }
                
                float differenceFrom90 = Math.Abs(90 - actualAngle);
                // Size grows from 40 at the arc's ends to 80 at the top: at 83 degrees it is 40 +
                // (int)(83/90 * 40) = 76.
                int itemSize = 40 + (int)(((90 - differenceFrom90)/90) * 40);

                Microsoft.Xna.Framework.Vector2 itemPos;

                // Subtracting 180 degrees puts the item on the other half of the circle, matching
                // the lowered centre.
                if(inverse)
                {
                    itemPos = VectorMath.GetPositionOnCircle(Centre, actualAngle - 180, Radius);
                }
                else
                {
                    itemPos = VectorMath.GetPositionOnCircle(Centre, actualAngle, Radius);
                }
                
                // Draw selected slot First
                if(differenceFrom90 == 0)
                {
                    // Only an item exactly at 90 degrees gets the backing, name and prices, which
                    // needs the offset to be a whole multiple of the slot angle. differenceFrom90
                    // is zero here, so the colour is Gold while Settling is set and MediumSeaGreen
                    // otherwise.
                    game.DrawSprite(BaseGame.allSprites.sprites[12], new Microsoft.Xna.Framework.Rectangle((int)itemPos.X - (itemSize / 2), (int)itemPos.Y - (itemSize / 2), itemSize, itemSize), (Settling || differenceFrom90 != 0) ? Microsoft.Xna.Framework.Color.Gold : Microsoft.Xna.Framework.Color.MediumSeaGreen);
                    game.DrawString(itemsToShow[itemIdx].Name, new Vector2(itemPos.X, itemPos.Y - itemSize - 18), Color.Black, true);
                    game.DrawSmallString(GameStatePlayGame.player.TraitDisplay(itemsToShow[itemIdx].trait), new Vector2(itemPos.X, itemPos.Y - itemSize + 2), Color.Black, true);

                    if (showCost)
                    {
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25087), new Rectangle((int)itemPos.X - 25, ((int)itemPos.Y - itemSize) + 5, 16, 16), Color.White);
                        // The cost turns red when the player's BrassCount is below it, and the
                        // owned count below it turns red when it is zero.
                        game.DrawSmallString(itemsToShow[itemIdx].Cost.ToString(), new Vector2(itemPos.X, itemPos.Y - itemSize + 15), GameStatePlayGame.player.BrassCount >= itemsToShow[itemIdx].Cost  ? Color.Black : Color.Red, true);

                        int hasItem = GameStatePlayGame.player.Inventory.GetItemIDCount(itemsToShow[itemIdx].UniqueID);
                        game.DrawSmallString("Have " + hasItem, new Vector2(itemPos.X, itemPos.Y + (itemSize / 2) + 30), hasItem > 0 ? Color.Black : Color.Red, true);
                    }
                    else if (showSellPrice)
                    {
                        game.DrawSmallString(itemsToShow[itemIdx].Cost.ToString(), new Vector2(itemPos.X, itemPos.Y - itemSize + 15), Color.Black, true);
                    }
                }


                // And draw Sprite overtop
                Sprite s = BaseGame.allSprites.GetExpandedSprite(itemsToShow[itemIdx].spriteIdx);
                // Drawn after the backing so it sits on top, centred on the slot by half its
                // source rectangle.
                game.DrawSprite(s, new Vector2(itemPos.X - (s.sourcerect.Width / 2), itemPos.Y - (s.sourcerect.Height / 2)), Color.White);
                
            }
    
            if(GameStatePlayGame.DrawDebug)
            {
                game.DrawString(slotRotationOffset.ToString(), new Vector2(BaseGame.GameWindowWidth / 2, 100), Color.Black, true);
            }
        }

        internal void ResolutionChange(int overroffset = -1)
        {
            // -1 means no override, so the default raise of 120 is used.
            int offset = overroffset == -1 ? aboveCentreOffsetY : overroffset;

            if(inverse)
            {
                Centre = new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth/2, BaseGame.GameWindowHeight - offset);
            }
            else
            {
                Centre = new Microsoft.Xna.Framework.Vector2(BaseGame.GameWindowWidth / 2, (BaseGame.GameWindowHeight / 2) - offset);
            }
            // Radius fits the window: at 1280 by 720 it is Math.Min(360, 426) = 360.
            Radius = Math.Min(BaseGame.GameWindowHeight / 2, BaseGame.GameWindowWidth / 3);
        }

        internal void Move(int delta)
        {
            slotRotationOffset += delta;
            // A quarter slot of overshoot is allowed past each end; with 20-degree slots the
            // offset stays between -5 and MaxRotation + 5 until Settle pulls it back.
            if(slotRotationOffset < MinRotation - (anglePerObject/4))
            {
                slotRotationOffset = MinRotation - (anglePerObject / 4);
            }
            else if(slotRotationOffset > MaxRotation + (anglePerObject / 4))
            {
                slotRotationOffset = MaxRotation + (anglePerObject / 4);
            }
        }

        internal void SetupForDroppingItems()
        {
            // inverse must be set before ResolutionChange, which reads it to place the centre.
            inverse = true;
            ResolutionChange();
        }
    }
}
