/*
 * Shows the sprites whose tags include the category chosen in a multi-choice control, laid out as
 * a scrollable, wrapping grid of thumbnails, and reports clicks on them. Setup builds the category
 * control once and positions the panel. After that, Update and Draw are called each frame and lay
 * out the grid with the same row-wrapping walk, so the hit rectangles tested in Update match what
 * Draw paints. Left and right clicks are passed out as sprite indices through two callbacks.
 * Pressing and holding on a thumbnail starts a drag, whose sprite PickedSprite reports once the
 * mouse leaves the panel. Changing category rebuilds the filtered list and scrolls back to the
 * top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
    public class SpritePicker
    {
        /// <summary>
        /// Panel area. ChangedResolution resets its X, Y and height, placing it 30 pixels below the
        /// category control.
        /// </summary>
        private Rectangle pickerStart = new Rectangle(500, 40, 250, BaseGame.GameWindowHeight);
        /// <summary>
        /// Indices into BaseGame.allSprites.sprites for the current category, in sprite order.
        /// InitialClickSprite and the loop index i in Update and Draw are positions in this list,
        /// not sprite indices.
        /// </summary>
        private List<int> FilteredSpriteList = new List<int>();
        /// <summary>
        /// Scroll step in pixels per update. runspeed is used instead while Shift is held.
        /// </summary>
        private int walkspeed = 8;
        private int runspeed = 16;
        /// <summary>
        /// Vertical scroll of the grid. 0 shows the first row at the panel top, and more negative
        /// values move the grid up.
        /// </summary>
        private int yOffset;
        internal GUIControlMultiChoice category;
        public Action<int> LeftClickedSprite;
        public Action<int> RightClickedSprite;
        /// <summary>
        /// Position in FilteredSpriteList of the thumbnail the left button went down on, or -1 when
        /// no drag is in progress.
        /// </summary>
        public int InitialClickSprite = -1;
        
        /// <summary>
        /// Rectangle of the thumbnail under the mouse. It is rebuilt each Update and left
        /// zero-sized when the mouse is over no thumbnail.
        /// </summary>
        private Rectangle highlightBox;

        /// <summary>
        /// True whenever the mouse X lies strictly between the panel's left and right edges,
        /// whatever its Y.
        /// </summary>
        public bool MouseInUse
        {
            get
            {
                return BaseGame.mouseInput.MousePosition.X > pickerStart.X && BaseGame.mouseInput.MousePosition.X < pickerStart.Right;
            }
        }

        /// <summary>
        /// Sprite index of the thumbnail being dragged, but only once the mouse has left the panel.
        /// While nothing is held, or the mouse is still over the panel, the result is -1.
        /// </summary>
        public int PickedSprite
        {
            get
            {
                if(InitialClickSprite == -1)
                    return -1;

                if (BaseGame.MouseRelativePosition.Intersects(pickerStart))
                    return -1;

                return FilteredSpriteList[InitialClickSprite];
            }
        }


        public SpritePicker()
        {
            
        }

        public void CategoryChanged()
        {
            RefreshFilteredSpriteList();
            yOffset = 0;
        }

        /// <summary>
        /// Only the first call builds the category control. The other members use category, so this
        /// has to run before Update, Draw or ChangedResolution.
        /// </summary>
        public void Setup(Point startPoint)
        {
            if (category == null)
            {
                category = new GUIControlMultiChoice(new Rectangle(startPoint.X, startPoint.Y, pickerStart.Width, 30), "Category", BaseGame.allSprites.tagNames.ToArray(), 7);
                category.ChoiceChanged += CategoryChanged;
                ChangedResolution(startPoint.X, startPoint.Y);
                RefreshFilteredSpriteList();
            }
        }

        public void ChangedResolution(int x, int y)
        {
            category.UpdateLocation(x, y);
            pickerStart.X = x;
            pickerStart.Y = y + 30;
            pickerStart.Height = BaseGame.GameWindowHeight;
        }

        public void Update()
        {
            category.Update();
            

            // Q or wheel up moves the grid down toward its first row. yOffset is capped at 0, so
            // the first row can't sit below the panel's top edge.
            if (BaseGame.IsKeyDown(Keys.Q) || BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                yOffset += BaseGame.IsShiftDown() ? runspeed : walkspeed;
                if (yOffset > 0)
                    yOffset = 0;
            }

            if (BaseGame.IsKeyDown(Keys.A) || BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                yOffset -= BaseGame.IsShiftDown() ? runspeed : walkspeed;
                
            }

            highlightBox.Width = 0;
            highlightBox.Height = 0;
            int yStart = pickerStart.Y + yOffset;
            int xStart = pickerStart.X;
            int maxHeightInRow = 0;
            // Releasing the button ends any drag before the hit tests below can start a new one.
            if(!BaseGame.mouseInput.mouseLeftPressed)
                InitialClickSprite = -1;

            for (int i = 0; i < FilteredSpriteList.Count; i++)
            {
                int thisSpriteWidth = BaseGame.allSprites.sprites[FilteredSpriteList[i]].sourcerect.Width;
                int thisSpriteHeight = BaseGame.allSprites.sprites[FilteredSpriteList[i]].sourcerect.Height;
                if (thisSpriteHeight > maxHeightInRow)
                    maxHeightInRow = thisSpriteHeight;

                // Rows scrolled fully above the panel are not hit-tested, but they are still
                // walked so the positions of later rows stay right.
                if (yStart + thisSpriteHeight > pickerStart.Y)
                {


                    Rectangle spriteRect = new Rectangle(xStart, yStart, thisSpriteWidth, thisSpriteHeight);

                    if (BaseGame.mouseInput.MousePosition.Intersects(spriteRect))
                    {
                        highlightBox = spriteRect;
                        if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown(Buttons.A))
                        {
                            InitialClickSprite = i;
                        }

                        if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed(Buttons.A))
                        {
                            if (LeftClickedSprite != null)
                                LeftClickedSprite(FilteredSpriteList[i]);
                        }

                        if (BaseGame.mouseInput.mouseRightClickedOnScreen || BaseGame.WasButtonPressed(Buttons.Y))
                        {
                            if (RightClickedSprite != null)
                                RightClickedSprite(FilteredSpriteList[i]);
                        }
                        
                    }
                }

                // Keeps the next thumbnail on this row only if one more of the same width would
                // still fit. For example, with X 500, right edge 750 and 32-pixel sprites, 500 +
                // 69 < 750, so the next one goes at 537. Otherwise the row wraps and moves down by
                // its tallest sprite plus a 5-pixel gap.
                if (xStart + (thisSpriteWidth * 2 + 5) < pickerStart.Right)
                {
                    xStart += thisSpriteWidth + 5;
                }
                else
                {
                    xStart = pickerStart.X;
                    yStart += (maxHeightInRow + 5);
                    maxHeightInRow = 0;
                }

                // Stops once the walk passes the panel bottom, so sprites further down are not
                // visited.
                if (yStart > pickerStart.Bottom)
                    break;
            }
        }

        /// <summary>
        /// Walks the same layout as Update, so any change to spacing or wrapping has to be made in
        /// both.
        /// </summary>
        public void Draw(BaseGame game)
        {
            int yStart = pickerStart.Y + yOffset;
            int xStart = pickerStart.X;
            int maxHeightInRow = 0;
            for (int i = 0; i < FilteredSpriteList.Count; i++)
            {
                int thisSpriteWidth = BaseGame.allSprites.sprites[FilteredSpriteList[i]].sourcerect.Width;
                int thisSpriteHeight = BaseGame.allSprites.sprites[FilteredSpriteList[i]].sourcerect.Height;
                if (thisSpriteHeight > maxHeightInRow)
                    maxHeightInRow = thisSpriteHeight;

                if (yStart + thisSpriteHeight > pickerStart.Y)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[FilteredSpriteList[i]], new Vector2(xStart, yStart), Color.White);
                }

                if (xStart + (thisSpriteWidth * 2 + 5) < pickerStart.Right)
                {
                    xStart += thisSpriteWidth + 5;
                }
                else
                {
                    xStart = pickerStart.X;
                    yStart += (maxHeightInRow + 5);
                    maxHeightInRow = 0;
                }

                if (yStart > pickerStart.Bottom)
                    break;
            }
            game.DrawRectOutline(Color.White, highlightBox);

            // The dragged sprite follows the mouse at twice its size.
            if (InitialClickSprite != -1)
            {
                Point pickedSpriteSize = BaseGame.allSprites.sprites[FilteredSpriteList[InitialClickSprite]].GetSize() * new Point(2);
                game.DrawSprite(BaseGame.allSprites.sprites[FilteredSpriteList[InitialClickSprite]], new Rectangle(BaseGame.MouseRelativePosition.Location, pickedSpriteSize), Color.White);
            }


            category.Draw(game);
        }

        /// <summary>
        /// Steps through the filtered list from currentSprite, wrapping at both ends: with [4, 7,
        /// 9], ChangeSprite(1, 9) gives 4 and ChangeSprite(-1, 4) gives 9. A sprite not in the list
        /// yields the first entry.
        /// </summary>
        public int ChangeSprite(int change, int currentSprite)
        {
            int idx = FilteredSpriteList.IndexOf(currentSprite);
            if (idx != -1)
            {
                idx += change;
                if (idx < 0)
                    idx = FilteredSpriteList.Count - 1;
                else if (idx >= FilteredSpriteList.Count)
                    idx = 0;

                return FilteredSpriteList[idx];
            }

            return FilteredSpriteList[0];
        }

        /// <summary>
        /// When the category text matches a tag name, keeps the sprites whose Tags hold that tag's
        /// index in tagNames. Otherwise every sprite is kept.
        /// </summary>
        public void RefreshFilteredSpriteList() 
        {
            FilteredSpriteList.Clear();
            for (int i = 0; i < BaseGame.allSprites.sprites.Count; i++)
            {
                if (BaseGame.allSprites.tagNames.IndexOf(category.CurrentOption) != -1)
                {
                    if (BaseGame.allSprites.sprites[i].Tags.Contains(BaseGame.allSprites.tagNames.IndexOf(category.CurrentOption)))
                        FilteredSpriteList.Add(i);
                }
                else
                    FilteredSpriteList.Add(i);
            }
        }
    }
}
