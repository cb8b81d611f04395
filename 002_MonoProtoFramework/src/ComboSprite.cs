/*
 * Builds one drawing out of several sprite components, each stored at a location relative to the
 * combo's corner and drawn in list order. The components list is serialized, while
 * currentComponent, ignored by XML, is the editor's selection that the moving, sprite-changing,
 * reordering and removal methods act on. SetActualPosition or EditorDraw must run before Draw,
 * since they turn each relative location into the screen rectangle Draw uses. Most selection-based
 * methods first check that currentComponent is below the count, so a selection left stale by
 * removal does nothing.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace MonoProtoFramework
{
    /// <summary>
    /// A Combo sprite is a combination of several sprites.
    /// </summary>
    public class ComboSprite
    {
        /// <summary>
        /// Not reset by removals, so it can equal or exceed the count until another selection
        /// method runs.
        /// </summary>
        [XmlIgnore]
        public int currentComponent = 0;        
        public List<ComboSpriteComponent> components = new List<ComboSpriteComponent>();

        public ComboSprite()
        {

        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="comboSprite"></param>
        public ComboSprite(ComboSprite comboSprite)
        {
            // Each component is copied through its own copy constructor, which does not copy
            // sizes, so SetupSizeOfSprites runs afterwards to restore them.
            foreach(ComboSpriteComponent comp in comboSprite.components)
            {
                components.Add(new ComboSpriteComponent(comp));
            }
            SetupSizeOfSprites();
        }

        /// <summary>
        /// Size is taken from each component's ActualLocation size, so AdjustSizeToSprite must have
        /// run; the position of ActualLocation is not used.
        /// </summary>
        public Point GetSize()
        {
            Point size = Point.Zero;
            // Bounds start at zero, so the combo's corner is always inside the result and an empty
            // list gives (0,0). Components at (-10,0) 20 wide and (30,5) 10 wide give a width of
            // 40 - (-10) = 50.
            int left = 0;
            int right = 0;
            int up = 0;
            int down = 0;
            foreach (ComboSpriteComponent spritecomp in components)
            {
                if (spritecomp.RelativeLocation.X < left)
                {
                    left = spritecomp.RelativeLocation.X;
                }
                if (spritecomp.RelativeLocation.X + spritecomp.ActualLocation.Width > right)
                {
                    right = spritecomp.RelativeLocation.X + spritecomp.ActualLocation.Width;
                }
                if (spritecomp.RelativeLocation.Y < up)
                {
                    up = spritecomp.RelativeLocation.Y;
                }
                if (spritecomp.RelativeLocation.Y + spritecomp.ActualLocation.Height > down)
                {
                    down = spritecomp.RelativeLocation.Y + spritecomp.ActualLocation.Height;
                }
            }
            // Heights follow the same rule, from the lowest top edge, at most zero, to the
            // greatest bottom edge.
            size.X = right - left;
            size.Y = down - up;
            return size;
        }

        /// <summary>
        /// Put all the relative positions to the place they'd be in positive space
        /// </summary>
        internal void AdjustToPositiveRelativePositions()
        {
            // Starting from zero means only negative offsets cause a shift. Components at (-4,3)
            // and (2,-6) give smallest (-4,-6) and move to (0,9) and (6,0).
            Point smallest = Point.Zero;
            foreach(ComboSpriteComponent comp in components)
            {
                if (comp.RelativeLocation.X < smallest.X)
                {
                    smallest.X = comp.RelativeLocation.X;
                }
                if (comp.RelativeLocation.Y < smallest.Y)
                {
                    smallest.Y = comp.RelativeLocation.Y;
                }
            }
            // Only relative locations change; actual locations update on the next
            // SetActualLocation call.
            if (smallest != Point.Zero)
            {
                // shift every component to get everything in positive space
                foreach (ComboSpriteComponent comp in components)
                {
                    comp.RelativeLocation -= smallest;
                }
            }
        }

        /// <summary>
        /// The added component becomes the current one.
        /// </summary>
        public void AddComponent(ComboSpriteComponent newComponent, bool placeAtMousePos)
        {
            components.Add(newComponent);
            currentComponent = components.Count - 1;
            if (placeAtMousePos)
            {
                // The mouse position minus the editor's start point turns the screen position into
                // one relative to the combo's corner.
                components[currentComponent].RelativeLocation = BaseGame.MouseRelativePosition.Location - ComboSpriteEditor.comboSpriteStartPoint;
            }
        }
        public void Update()
        {

        }

        /// <summary>
        /// Later components are drawn after earlier ones, at the rectangles set by the last
        /// SetActualPosition or EditorDraw.
        /// </summary>
        public void Draw(BaseGame game)
        {
            foreach (ComboSpriteComponent comp in components)
            {
                comp.Draw(game);
            }
        }

        public void SetActualPosition(Point startPoint)
        {
            foreach (ComboSpriteComponent comp in components)
            {
                comp.SetActualLocation(startPoint);
            }
        }

        internal void SetupSizeOfSprites()
        {
            foreach (ComboSpriteComponent comp in components)
            {
                comp.AdjustSizeToSprite();
            }
        }

        /// <summary>
        /// Move the current component relative to the combo sprites location.
        /// </summary>
        /// <param name="move"></param>
        internal void MoveComponent(Point move)
        {
            MoveComponent(move.X, move.Y);
        }

        /// <summary>
        /// Move the current component relative to the combo sprites location.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        internal void MoveComponent(int x, int y)
        {
            // Both locations move together so the component and its outline show the new place
            // before actual locations are recomputed.
            if (components.Count > currentComponent)
            {
                components[currentComponent].RelativeLocation.X += x;
                components[currentComponent].ActualLocation.X += x;
                components[currentComponent].RelativeLocation.Y += y;
                components[currentComponent].ActualLocation.Y += y;
            }
        }

        /// <summary>
        /// mouseHighlight of -1 means no hovered component; purple outlines the current component,
        /// gold the hovered one and white the whole combo.
        /// </summary>
        internal void EditorDraw(BaseGame game, Point offset, int mouseHighlight)
        {
            foreach (ComboSpriteComponent comp in components)
            {
                // Actual locations are recomputed every frame from the given offset, so moves made
                // between frames appear at once.
                comp.SetActualLocation(offset);                
                comp.Draw(game);
            }
            if (components.Count > currentComponent && ComboSpriteEditor.ShowComponentOutline)
            {
                game.DrawRectOutline(Color.Purple, components[currentComponent].ActualLocation, 1);
            }
            if (components.Count > mouseHighlight && mouseHighlight != -1)
            {
                game.DrawRectOutline(Color.Gold, components[mouseHighlight].ActualLocation, 1);
            }
            // The overall outline starts at offset, so it fits the components only when no
            // relative location is negative, as AdjustToPositiveRelativePositions arranges.
            if (ComboSpriteEditor.ShowOverallOutline)
            {
                game.DrawRectOutline(Color.White, new Rectangle(offset, GetSize()),1);
            }
        }

        public override string ToString()
        {
            return components.Count + " components";
        }

        /// <summary>
        /// Change the sprite on the current component
        /// </summary>
        /// <param name="newSprite"></param>
        internal void ChangeSprite(int newSprite)
        {
            if (components.Count > currentComponent)
            {
                components[currentComponent].SpriteIdx = newSprite;
                components[currentComponent].AdjustSizeToSprite();
            }
        }

        /// <summary>
        /// Steps the selection by change and wraps at either end, e.g. with 3 components, 2 + 1
        /// goes to 0 and 0 - 1 goes to 2. A step past the end lands on 0 rather than wrapping by
        /// the remainder.
        /// </summary>
        internal void ChangeComponent(int change)
        {
            currentComponent += change;
            if (currentComponent >= components.Count)
            {
                currentComponent = 0;                
            }
            else if (currentComponent < 0)
            {
                // Math.Max keeps the selection at 0 when the list is empty.
                currentComponent = Math.Max(0, components.Count - 1);
            }
        }

        /// <summary>
        /// Retrieves the sprite index of the current component
        /// </summary>
        /// <returns></returns>
        internal int GetCurrentSprite()
        {
            if (components.Count > currentComponent)
            {
                return components[currentComponent].SpriteIdx;
            }
            // Returning 0 when nothing is selected looks the same as a component using sprite 0.
            return 0;
        }

        /// <summary>
        /// Moves the current component down in the list (drawing order)
        /// </summary>
        internal void MoveComponentDown()
        {
            // Moves the component one place later in the list, so it is drawn after its neighbour,
            // and keeps it selected; the last entry cannot move further.
            if (currentComponent >= 0 && currentComponent < components.Count - 1)
            {
                ComboSpriteComponent movecomp = components[currentComponent];
                components.RemoveAt(currentComponent);
                components.Insert(currentComponent + 1, movecomp);
                currentComponent++;
            }
        }

        /// <summary>
        /// Moves the current component up in the list (drawing order)
        /// </summary>
        internal void MoveComponentUp()
        {
            // The first entry cannot move earlier; the selection follows the moved component.
            if (currentComponent > 0 && currentComponent < components.Count)
            {
                ComboSpriteComponent movecomp = components[currentComponent];
                components.RemoveAt(currentComponent);
                components.Insert(currentComponent - 1, movecomp);
                currentComponent--;
            }
        }

        /// <summary>
        /// Select a sprite for editing
        /// </summary>
        /// <param name="newSelected"></param>
        internal void SelectComponent(int newSelected)
        {
            // Indices at or beyond the count are ignored and leave the selection unchanged.
            if (newSelected < components.Count)
            {
                currentComponent = newSelected;
            }
        }

        /// <summary>
        /// The selection index stays the same, so it then names the following component, or equals
        /// the count if the last one was removed.
        /// </summary>
        internal void RemoveCurrentComponent()
        {
            if (components.Count > currentComponent)
            {
                components.RemoveAt(currentComponent);
            }
        }

        /// <summary>
        /// Removes by index without changing the selection, so removing an earlier entry shifts
        /// which component the selection names.
        /// </summary>
        internal void RemoveComponent(int compToRemove)
        {
            if (components.Count > compToRemove)
            {
                components.RemoveAt(compToRemove);
            }
        }

        /// <summary>
        /// The size is refreshed because ActualLocation's size comes from the chosen sprite.
        /// </summary>
        internal void SetCurrentComponentSprite(int spriteidx)
        {
            if (components.Count > currentComponent)
            {
                components[currentComponent].SpriteIdx = spriteidx;
                components[currentComponent].AdjustSizeToSprite();
            }
        }
    }
}
